using System;

namespace TouhouCardEngine
{
    /// <summary>
    /// 生成动作的入口节点，输出动作的输入参数。
    /// </summary>
    public class GeneratedActionEntryNode : Node
    {
        /// <summary>
        /// Builds the exit control port and one value output per input of the action.
        /// </summary>
        public override void Define()
        {
            throw new NotImplementedException();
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
        /// Builds one value input per output of the action.
        /// </summary>
        public override void Define()
        {
            throw new NotImplementedException();
        }
    }
}
