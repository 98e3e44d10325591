/*
 * Declares the single read-only value that a proxy type wraps.
 */
namespace TouhouCardEngine
{
    /// <summary>
    /// 节点常量的代理，包装一个值并用类型说明它的含义。
    /// </summary>
    public interface INodeConstProxy<T>
    {
        T value { get; }
    }
}
