/*
 * Logging contracts: four levels of message output, and an ILogger that adds nothing but is the
 * type the networking code accepts.
 */
namespace TouhouCardEngine.Shared
{
    /// <summary>
    /// 日志接口，按级别输出信息
    /// </summary>
    public interface IBasicLogger
    {
        void log(string msg);
        void logTrace(string msg);
        void logWarn(string msg);
        void logError(string msg);
    }
    /// <summary>
    /// 游戏与网络使用的日志
    /// </summary>
    public interface ILogger : IBasicLogger
    {
    }
}
