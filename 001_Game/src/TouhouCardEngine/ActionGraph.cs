using System;
using System.Collections.Generic;
using System.Linq;
using TouhouCardEngine.Interfaces;

namespace TouhouCardEngine
{
    /// <summary>
    /// 动作图：节点和节点之间的连线。
    /// </summary>
    public class ActionGraph
    {
        #region 节点
        /// <summary>
        /// A node that has no graph yet is given this one; a node that already belongs to another
        /// graph keeps it (copying nodes into a buffer graph relies on that).
        /// </summary>
        public void addNode(Node node)
        {
            if (node == null)
                return;
            if (node.graph == null)
                node.graph = this;
            _nodes.Add(node);
        }
        public void AddNodes(IEnumerable<Node> nodes)
        {
            foreach (var node in nodes)
            {
                addNode(node);
            }
        }
        /// <summary>
        /// Removes the node and every connection of this graph that touches it.
        /// </summary>
        public bool removeNode(Node node)
        {
            _connections.RemoveAll(c => c.source?.node == node || c.destination?.node == node);
            return _nodes.Remove(node);
        }
        public Node findNodeById(int id)
        {
            return _nodes.FirstOrDefault(n => n != null && n.id == id);
        }
        /// <summary>
        /// One more than the largest node id, or 1 for an empty graph.
        /// </summary>
        public int getUniqueNodeId()
        {
            return _nodes.Count > 0 ? _nodes.Max(n => n.id) + 1 : 1;
        }
        /// <summary>
        /// Creates an action node for define at the position, adds it and builds its ports.
        /// </summary>
        public ActionNode createActionNode(ActionDefine define, float posX, float posY)
        {
            var node = new ActionNode(getUniqueNodeId(), define)
            {
                posX = posX,
                posY = posY,
            };
            addNode(node);
            node.Define();
            return node;
        }
        /// <summary>
        /// Builds the ports of every node through the definer.
        /// </summary>
        public void DefineNodes(INodeDefiner definer)
        {
            foreach (var node in _nodes.ToArray())
            {
                definer.Define(node);
            }
        }
        /// <summary>
        /// Builds the entry and return nodes' ports from the generated action's inputs and outputs.
        /// </summary>
        public void DefineGeneratedActionDefine(GeneratedActionDefine define)
        {
            generatedActionDefine = define;
            foreach (var node in _nodes)
            {
                if (node is GeneratedActionEntryNode || node is GeneratedActionReturnNode)
                    node.Define();
            }
        }
        /// <summary>
        /// The generated action whose graph this is, or null.
        /// </summary>
        internal GeneratedActionDefine generatedActionDefine { get; set; }
        public IEnumerable<Node> nodes => _nodes;
        private List<Node> _nodes = new List<Node>();
        #endregion

        #region 连线
        public NodeConnection connect(IPort output, IPort input)
        {
            var connection = new NodeConnection(output, input);
            _connections.Add(connection);
            return connection;
        }
        public void addConnection(NodeConnection connection)
        {
            if (connection != null)
                _connections.Add(connection);
        }
        public void AddConnections(IEnumerable<NodeConnection> connections)
        {
            foreach (var connection in connections)
            {
                addConnection(connection);
            }
        }
        public bool disconnect(NodeConnection connection)
        {
            return _connections.Remove(connection);
        }
        /// <summary>
        /// Removes the connections between the two ports, whichever is given first.
        /// </summary>
        public bool disconnect(IPort a, IPort b)
        {
            return _connections.RemoveAll(c => isBetween(c, a, b)) > 0;
        }
        public bool isConnected(IPort a, IPort b)
        {
            return _connections.Any(c => isBetween(c, a, b));
        }
        public NodeConnection getConnection(IPort a, IPort b)
        {
            return _connections.FirstOrDefault(c => isBetween(c, a, b));
        }
        /// <summary>
        /// The connections of the node's ports, read from the graph the node belongs to.
        /// </summary>
        public NodeConnection[] getNodeConnections(Node node)
        {
            return node.inputPorts.Concat(node.outputPorts).SelectMany(p => p.connections).Distinct().ToArray();
        }
        private static bool isBetween(NodeConnection c, IPort a, IPort b)
        {
            return (ReferenceEquals(c.source, a) && ReferenceEquals(c.destination, b)) ||
                (ReferenceEquals(c.source, b) && ReferenceEquals(c.destination, a));
        }
        public IEnumerable<NodeConnection> connections => _connections;
        private List<NodeConnection> _connections = new List<NodeConnection>();
        #endregion

        #region 复制和引用
        /// <summary>
        /// A copy with copies of the nodes (their ports, default values and properties) and of the
        /// connections between them.
        /// </summary>
        internal ActionGraph clone()
        {
            var graph = new ActionGraph();
            var ports = new Dictionary<IPort, IPort>();
            foreach (var node in _nodes)
            {
                var copy = node.clone(graph);
                graph._nodes.Add(copy);
                foreach (var (port, portCopy) in node.inputPorts.Zip(copy.inputPorts).Concat(node.outputPorts.Zip(copy.outputPorts)))
                    ports[port] = portCopy;
            }
            IPort map(IPort port) => port != null && ports.TryGetValue(port, out var copy) ? copy : null;
            foreach (var c in _connections)
            {
                graph._connections.Add(c is InvalidNodeConnection i ?
                    new InvalidNodeConnection(map(i.source), i.srcPortName, i.srcNodeId, map(i.destination), i.destPortName, i.destNodeId, i.destParamIndex) :
                    new NodeConnection(map(c.source), map(c.destination)));
            }
            return graph;
        }
        /// <summary>
        /// Replaces the references that match (the actions of the nodes, the events of the entry
        /// nodes, and the input default values, also inside lists) with what replace returns.
        /// </summary>
        internal void replaceReference(Func<object, bool> match, Func<object, object> replace)
        {
            object replaced(object value)
            {
                if (value != null && match(value))
                    return replace(value);
                if (value is System.Collections.IList list && !list.IsReadOnly)
                {
                    for (int i = 0; i < list.Count; i++)
                        list[i] = replaced(list[i]);
                }
                return value;
            }
            foreach (var node in _nodes)
            {
                if (node is ActionNode actionNode && actionNode.defineRef != null)
                    actionNode.defineRef = replaced(actionNode.defineRef) as ActionReference;
                else if (node is EventEntryNode eventEntry && eventEntry.triggerTime?.defineRef != null)
                    eventEntry.triggerTime.defineRef = replaced(eventEntry.triggerTime.defineRef) as EventReference;
                foreach (var value in node.inputDefaultValues)
                    value.value = replaced(value.value);
            }
        }
        #endregion

        /// <summary>
        /// 未指定时使用的节点定义器。
        /// </summary>
        public static INodeDefiner defaultNodeDefiner { get; set; }
    }
}
