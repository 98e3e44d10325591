/*
 * A single-method contract, called with the node whose ports should be built.
 */
namespace TouhouCardEngine
{
    /// <summary>
    /// 为节点找到它的定义并按定义建立端口。
    /// </summary>
    public interface INodeDefiner
    {
        void Define(Node node);
    }
}
