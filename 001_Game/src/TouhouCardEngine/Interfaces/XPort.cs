using System;
using System.Linq;

namespace TouhouCardEngine.Interfaces
{
    /// <summary>
    /// 端口的扩展方法。
    /// </summary>
    public static class XPort
    {
        /// <summary>
        /// Position of the port among its node's inputs (or outputs, for an output port); -1 when
        /// the port has no node or is not on it.
        /// </summary>
        public static int GetPortIndex(this IPort port)
        {
            if (port?.node == null)
                return -1;
            var ports = port.isOutput ? port.node.outputPorts : port.node.inputPorts;
            int index = 0;
            foreach (var p in ports)
            {
                if (ReferenceEquals(p, port))
                    return index;
                index++;
            }
            return -1;
        }
        public static PortType GetPortType(this IPort port)
        {
            return port is ControlInput || port is ControlOutput ? PortType.Control : PortType.Value;
        }
    }
}
