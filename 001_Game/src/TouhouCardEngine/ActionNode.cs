/*
 * An action graph node that runs one action define. It keeps the define object and its card pool
 * and id reference side by side, builds its ports from the define's input and output port defines,
 * and finds its two control ports by fixed names.
 */
namespace TouhouCardEngine
{
    /// <summary>
    /// 执行一个动作定义的节点。defineRef指向动作定义，defineName是旧版数据只按名称引用动作时的名称。
    /// </summary>
    public class ActionNode : Node
    {
        public ActionNode()
        {
        }
        /// <summary>
        /// The constructor stores both the define and its reference. A null define leaves defineRef
        /// null, and Define then builds no ports.
        /// </summary>
        public ActionNode(int id, ActionDefine define) : base(id)
        {
            this.define = define;
            defineRef = define?.getReference();
        }
        /// <summary>
        /// Builds the ports from define: the enter/exit control ports and one port per port define.
        /// </summary>
        public override void Define()
        {
            // A node made by the parameterless constructor builds nothing here until define is
            // set.
            if (define != null)
                definePorts(define.inputDefines, define.outputDefines);
        }
        public ControlInput getEnterPort()
        {
            return getInputPort<ControlInput>(enterPortName);
        }
        public ControlOutput getExitPort()
        {
            return getOutputPort<ControlOutput>(exitPortName);
        }
        /// <summary>
        /// Prints the reference, not the define, so a node with id 3 that points at built-in define
        /// 112004 shows as ActionNode(3,{0,112004}).
        /// </summary>
        public override string ToString() => $"{GetType().Name}({id},{defineRef})";
        private const string enterPortName = "enter";
        private const string exitPortName = "exit";
        public ActionDefine define { get; set; }
        public ActionReference defineRef { get; set; }
        public string defineName { get; set; }
    }
}
