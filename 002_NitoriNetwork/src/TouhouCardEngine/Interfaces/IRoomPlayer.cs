/*
 * A room player whose named properties are read by generic type and written as objects.
 */
namespace TouhouCardEngine.Interfaces
{
    /// <summary>
    /// 房间中的玩家，带有可以同步的属性
    /// </summary>
    public interface IRoomPlayer
    {
        bool hasProp(string name);
        T getProp<T>(string name);
        void setProp(string name, object value);
    }
}
