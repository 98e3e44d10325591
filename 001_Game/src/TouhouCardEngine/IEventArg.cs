namespace TouhouCardEngine
{
    /// <summary>
    /// A happening event as the views and the history see it.
    /// </summary>
    public interface IEventArg
    {
        EventDefine define { get; }
        IEventArg parent { get; }
        EventState state { get; }
        bool isCanceled { get; }
        object getVar(string varName);
        T getVar<T>(string varName);
    }
}
