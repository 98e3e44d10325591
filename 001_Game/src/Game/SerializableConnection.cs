/*
 * Stores a graph connection by node ids and port names, so it can be saved apart from the nodes.
 * ToNodeConnection rebuilds the connection in a graph whose nodes already exist by finding both
 * ends through those ids and names.
 */
using System;
using MessagePack;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;

namespace Game
{
    /// <summary>
    /// 可序列化的节点连线：两端的节点id与端口名，参数端口另有下标（-1表示不是参数端口）
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class SerializableConnection
    {
        [Key(0)]
        public int sourceNodeId;
        [Key(1)]
        public string sourcePortName;
        [Key(2)]
        public int destNodeId;
        [Key(3)]
        public string destPortName;
        [Key(4)]
        public int destParamIndex = -1;

        public SerializableConnection()
        {
        }

        public SerializableConnection(NodeConnection connection)
        {
            // A connection with a missing end stores node id 0 and a null port name for that end.
            sourceNodeId = connection.source?.node?.id ?? 0;
            sourcePortName = connection.source?.name;
            destNodeId = connection.destination?.node?.id ?? 0;
            destPortName = connection.destination?.name;
            // Only a ValueInput destination has a paramIndex. Any other destination stores -1, and
            // ToNodeConnection treats -1 as a plain input port.
            destParamIndex = (connection.destination as ValueInput)?.paramIndex ?? -1;
        }

        /// <summary>
        /// 在图中找到两端的端口并连接；找不到节点时返回null。A missing port gives an
        /// InvalidNodeConnection that keeps both ends' ids and names, so migration steps can still
        /// rewire it. A params input is extended up to the stored index.
        /// </summary>
        public NodeConnection ToNodeConnection(ActionGraph graph)
        {
            var sourceNode = graph.findNodeById(sourceNodeId);
            var destNode = graph.findNodeById(destNodeId);
            if (sourceNode == null || destNode == null)
                return null;
            IPort source = sourceNode.getOutputPort(sourcePortName);
            IPort destination;
            if (destParamIndex < 0)
            {
                destination = destNode.getInputPort(destPortName);
            }
            else
            {
                // Extends the params port one step at a time until the stored index exists or
                // extension returns null. For example, index 2 on a node that has only index 0
                // extends twice and then finds the port.
                while (destNode.getParamInputPort(destPortName, destParamIndex) == null && destNode.extendParamsPort(destPortName) != null) { }
                destination = destNode.getParamInputPort(destPortName, destParamIndex);
            }
            if (source == null || destination == null)
                return new InvalidNodeConnection(source, sourcePortName, sourceNodeId, destination, destPortName, destNodeId, destParamIndex);
            return new NodeConnection(source, destination);
        }
    }
}
