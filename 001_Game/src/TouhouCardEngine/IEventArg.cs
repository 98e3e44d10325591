namespace TouhouCardEngine
{
    public interface IEventArg
    {
        EventDefine define { get; }
        IEventArg parent { get; }
        EventState state { get; }
        T getVar<T>(string varName);
    }
}
