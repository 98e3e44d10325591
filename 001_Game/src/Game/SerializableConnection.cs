using System;
using MessagePack;
using TouhouCardEngine;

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
            sourceNodeId = connection.source?.node?.id ?? 0;
            sourcePortName = connection.source?.name;
            destNodeId = connection.destination?.node?.id ?? 0;
            destPortName = connection.destination?.name;
            destParamIndex = (connection.destination as ValueInput)?.paramIndex ?? -1;
        }

        /// <summary>
        /// 在图中找到两端的端口并连接；找不到时返回null
        /// </summary>
        public NodeConnection ToNodeConnection(ActionGraph graph)
        {
            throw new NotImplementedException();
        }
    }
}
