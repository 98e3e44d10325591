/*
 * Models a graph edge as a pair of port references. The invalid variant also keeps node ids, port
 * names and a param index as plain values, so a link whose ports could not be matched can still be
 * described and shown.
 */
using TouhouCardEngine.Interfaces;

namespace TouhouCardEngine
{
    /// <summary>
    /// 图中的一条连线，从输出端口（source）到输入端口（destination）。
    /// </summary>
    public class NodeConnection
    {
        /// <summary>
        /// Nothing here checks direction or type; PortConnections.canConnect does that, and the
        /// ports' canConnectTo calls it.
        /// </summary>
        public NodeConnection(IPort source, IPort destination)
        {
            this.source = source;
            this.destination = destination;
        }
        public override string ToString() => $"{source} -> {destination}";
        public IPort source { get; }
        public IPort destination { get; }
    }
    /// <summary>
    /// 无法连上的连线（端口不存在或不匹配），保存两端的节点ID和端口名，以便之后修复或提示。
    /// 节点ID为0、参数序号为-1表示未知。
    /// </summary>
    public class InvalidNodeConnection : NodeConnection
    {
        public InvalidNodeConnection(IPort source, string srcPortName, int srcNodeId, IPort destination, string destPortName, int destNodeId, int destParamIndex) : base(source, destination)
        {
            this.srcPortName = srcPortName;
            this.srcNodeId = srcNodeId;
            this.destPortName = destPortName;
            this.destNodeId = destNodeId;
            this.destParamIndex = destParamIndex;
        }
        /// <summary>
        /// The output is built from the stored ids and names rather than from the ports, with
        /// -x-&gt; marking the broken link, e.g. "3.out -x-&gt; 7.value[-1]".
        /// </summary>
        public override string ToString() => $"{srcNodeId}.{srcPortName} -x-> {destNodeId}.{destPortName}[{destParamIndex}]";
        public string srcPortName { get; }
        public int srcNodeId { get; }
        public string destPortName { get; }
        public int destNodeId { get; }
        public int destParamIndex { get; }
    }
}
