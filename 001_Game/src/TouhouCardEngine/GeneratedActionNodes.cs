using System.Linq;

namespace TouhouCardEngine
{
    /// <summary>
    /// 生成动作的入口节点，输出动作的输入参数。
    /// </summary>
    public class GeneratedActionEntryNode : Node
    {
        /// <summary>
        /// Builds the exit control port and one value output per input of the action its graph
        /// belongs to.
        /// </summary>
        public override void Define()
        {
            var inputs = graph?.generatedActionDefine?.inputDefines.Where(d => d.GetPortType() == PortType.Value) ?? Enumerable.Empty<PortDefine>();
            definePorts(null, inputs.Select(d => new PortDefine(d.isParams ? d.type?.MakeArrayType() : d.type, d.name, d.displayName, false, false))
                .Prepend(ActionDefine.exitPortDefine));
        }
        public ControlOutput getExitPort()
        {
            return getOutputPort<ControlOutput>("exit");
        }
    }
    /// <summary>
    /// 生成动作的返回节点，接收动作的输出。
    /// </summary>
    public class GeneratedActionReturnNode : Node
    {
        /// <summary>
        /// Builds one value input per output of the action its graph belongs to.
        /// </summary>
        public override void Define()
        {
            definePorts(graph?.generatedActionDefine?.outputDefines.Where(d => d.GetPortType() == PortType.Value), null);
        }
    }
}
