// The Unity stand-in's scenes and loop are shared state, as in Unity: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
