// The Unity stand-in's scenes and loop are shared state, as in Unity: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class Lan
    {
        /// <summary>
        /// The game holds its LAN port for the process's life; a test's scenes let theirs go as they end.
        /// </summary>
        public static void close()
        {
            foreach (var manager in UnityEngine.Object.FindObjectsOfType<Game.NetworkingManager>(true))
                (manager.logic?.roomClient as TouhouCardEngine.ClientLogic)?.curNetwork?.Dispose();
        }
    }
}
