/*
 * Defines the four port classes. Each belongs to a node and refers to its PortDefine, and none of
 * them stores connections. Connections are found on demand in the owning node's graph by reference
 * identity, so a port without a node or graph has none. Every canConnectTo passes the output side
 * first to PortConnections.canConnect, which checks direction, kind and, for value ports, whether
 * the types can convert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TouhouCardEngine.Interfaces;

namespace TouhouCardEngine
{
    /// <summary>
    /// 数值输入端口。可变参数（params）的每一个参数都是一个端口，paramIndex是它在参数中的序号，
    /// 不是可变参数的端口paramIndex为-1。
    /// </summary>
    public class ValueInput : IValuePort
    {
        /// <summary>
        /// paramIndex stays -1 unless the port is one slot of a params input.
        /// </summary>
        public ValueInput(Node node, PortDefine define, int paramIndex = -1)
        {
            this.node = node;
            this.define = define;
            this.paramIndex = paramIndex;
        }
        /// <summary>
        /// Connected, or given an input default value on its node.
        /// </summary>
        public bool hasValue()
        {
            // The default lookup uses this port's own name and index, so params port 2 needs a
            // default stored under index 2.
            return connections.Any() || (node != null && node.hasInputDefaultValue(name, paramIndex));
        }
        public ValueOutput getConnectedOutputPort()
        {
            // Returns null when nothing is connected; with several connections, the first in the
            // graph's order wins.
            return connections.Select(c => c.source).OfType<ValueOutput>().FirstOrDefault();
        }
        public PortType GetPortType() => PortType.Value;
        /// <summary>
        /// The arguments are swapped so that the output comes first; when other is not an output,
        /// the result is false.
        /// </summary>
        public bool canConnectTo(IPort other) => PortConnections.canConnect(other, this);
        public override string ToString() => PortConnections.toString(this);
        public string name => define?.name;
        public Node node { get; }
        /// <summary>
        /// The setter is internal so that Node.findPort can give a reused port a new define.
        /// </summary>
        public PortDefine define { get; internal set; }
        public int paramIndex { get; }
        public bool isOutput => false;
        public IEnumerable<NodeConnection> connections => PortConnections.of(this);
    }
    /// <summary>
    /// 数值输出端口。
    /// </summary>
    public class ValueOutput : IValuePort
    {
        public ValueOutput(Node node, PortDefine define)
        {
            this.node = node;
            this.define = define;
        }
        public PortType GetPortType() => PortType.Value;
        /// <summary>
        /// Here this port is already the output side, so the arguments keep their order.
        /// </summary>
        public bool canConnectTo(IPort other) => PortConnections.canConnect(this, other);
        public override string ToString() => PortConnections.toString(this);
        public string name => define?.name;
        public Node node { get; }
        public PortDefine define { get; internal set; }
        public bool isOutput => true;
        public IEnumerable<NodeConnection> connections => PortConnections.of(this);
    }
    /// <summary>
    /// 控制输入端口，流程从这里进入节点。
    /// </summary>
    public class ControlInput : IPort
    {
        public ControlInput(Node node, PortDefine define)
        {
            this.node = node;
            this.define = define;
        }
        public PortType GetPortType() => PortType.Control;
        public bool canConnectTo(IPort other) => PortConnections.canConnect(other, this);
        public override string ToString() => PortConnections.toString(this);
        /// <summary>
        /// The value output that carries the result of the actions entered through this port.
        /// </summary>
        public ValueOutput output => node?.getOutputPorts<ValueOutput>().FirstOrDefault();
        public string name => define?.name;
        public Node node { get; }
        public PortDefine define { get; internal set; }
        public bool isOutput => false;
        public IEnumerable<NodeConnection> connections => PortConnections.of(this);
    }
    /// <summary>
    /// 控制输出端口，流程从这里离开节点。
    /// </summary>
    public class ControlOutput : IPort
    {
        public ControlOutput(Node node, PortDefine define)
        {
            this.node = node;
            this.define = define;
        }
        public ControlInput getConnectedInputPort()
        {
            // Returns null when nothing is connected; with several targets, only the first in the
            // graph's order is returned.
            return connections.Select(c => c.destination).OfType<ControlInput>().FirstOrDefault();
        }
        public PortType GetPortType() => PortType.Control;
        public bool canConnectTo(IPort other) => PortConnections.canConnect(this, other);
        public override string ToString() => PortConnections.toString(this);
        public string name => define?.name;
        public Node node { get; }
        public PortDefine define { get; internal set; }
        public bool isOutput => true;
        public IEnumerable<NodeConnection> connections => PortConnections.of(this);
    }
    internal static class PortConnections
    {
        public static IEnumerable<NodeConnection> of(IPort port)
        {
            // A port without a node, or whose node has no graph, gets an empty sequence.
            var graph = port.node?.graph;
            if (graph == null)
                return Enumerable.Empty<NodeConnection>();
            // The filter is lazy and scans every connection of the graph each time it is
            // enumerated. Reference equality means a cloned port does not match, even with the
            // same node id and name.
            return graph.connections.Where(c => ReferenceEquals(c.source, port) || ReferenceEquals(c.destination, port));
        }
        /// <summary>
        /// An output connects to an input of the same kind; value ports also need convertible types.
        /// </summary>
        public static bool canConnect(IPort output, IPort input)
        {
            // The first argument must be the output and the second the input; reversed or null
            // ports fail.
            if (output == null || input == null || !output.isOutput || input.isOutput)
                return false;
            if (output.GetPortType() != input.GetPortType())
                return false;
            // Control ports of matching kind always connect, with no type check.
            if (output.GetPortType() == PortType.Control)
                return true;
            // A missing define gives a null type, and CanTypeConvert returns false for null.
            return PortDefine.CanTypeConvert(output.define?.type, input.define?.type);
        }
        /// <summary>
        /// Yields "nodeId.portName", e.g. "5.target", or ".target" when the port has no node.
        /// </summary>
        public static string toString(IPort port) => $"{port.node?.id}.{port.name}";
    }
}
