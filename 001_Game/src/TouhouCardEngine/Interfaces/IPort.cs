using System;
using System.Collections.Generic;

namespace TouhouCardEngine.Interfaces
{
    /// <summary>
    /// 节点上的一个端口，输入或输出，数值或控制。
    /// </summary>
    public interface IPort
    {
        string name { get; }
        Node node { get; }
        PortDefine define { get; }
        bool isOutput { get; }
        /// <summary>
        /// The connections of the graph the port's node belongs to that start or end at this port.
        /// </summary>
        IEnumerable<NodeConnection> connections { get; }
        bool canConnectTo(IPort other);
    }
    /// <summary>
    /// 数值端口（ValueInput和ValueOutput）。
    /// </summary>
    public interface IValuePort : IPort
    {
    }
}
