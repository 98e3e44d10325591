/*
 * Defines a graph node that filters an input array by a boolean condition port. run calls
 * runAction, stores the filtered array on the "return" output, and continues through "exit". For
 * each item, runAction writes the item to the "element" output, enters a scope, and evaluates
 * whatever output is connected to "condition", keeping the item when the result is true. A null
 * input gives an empty array, and an unconnected condition returns the input unchanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TouhouCardEngine
{
    public class WhereActionDefine : ActionDefine
    {
        public const string defName = "Where";
        public WhereActionDefine() : base(111012, "筛选")
        {
            type = NodeDefineType.围;
            inputs = new PortDefine[]
            {
                PortDefine.Value(typeof(object[]),"array","集合"),
                PortDefine.Value(typeof(NodeValueRef<bool>),"condition","条件")
            };
            outputs = new PortDefine[]
            {
                PortDefine.Value(typeof(object),"element","元素"),
                PortDefine.Value(typeof(object[]),"return","匹配的集合")
            };
            category = "集合运算";
        }

        public override async Task<ControlOutput> run(Flow flow, Node node)
        {
            //先获取筛选后的集合
            var arr = await runAction(flow, node);
            //然后将匹配的集合写入输出端口。
            flow.setValue(node.getOutputPort<ValueOutput>("return"), arr);
            //继续流程
            return node.getOutputPort<ControlOutput>("exit");
        }

        async Task<object[]> runAction(Flow flow, Node node)
        {
            ValueInput array = node.getInputPort<ValueInput>("array");

            object[] arr = await flow.getValue<object[]>(array);
            // A null input becomes an empty array rather than null, so "return" always receives an
            // array.
            if (arr == null) return Array.Empty<object>();
            ValueInput condition = node.getInputPort<ValueInput>("condition");
            ValueOutput element = node.getOutputPort<ValueOutput>("element");
            // If the node has no "condition" port, the ?. operator leaves this null, and it is
            // treated the same as an unconnected condition.
            ValueOutput conditionConnectedOutputPort = condition?.getConnectedOutputPort();
            if (conditionConnectedOutputPort == null)
            {
                //条件端口没连接数值，那将视作无条件通过，直接返回原始列表。
                return arr;
            }
            // The reference points at the connected output, so it is evaluated again for each item
            // rather than read once.
            NodeValueRef<bool> conditionRef = NodeValueRef.FromType<bool>(conditionConnectedOutputPort);

            var lst = new List<object>();
            foreach (var v in arr)
            {
                // The current item is written before the condition is evaluated, so a condition
                // wired to "element" tests this item. For example, [1,2,3] with "element > 1"
                // yields [2,3].
                flow.setValue(element, v);
                flow.EnterScope();
                if (await conditionRef.getValue(flow))
                    lst.Add(v);
                // Each EnterScope is matched by this ExitScope before the next item is processed.
                flow.ExitScope();
            }

            // Kept items stay in their input order.
            return lst.ToArray();
        }
        /// <summary>
        /// Set only in the constructor; the override below exposes it as this node's input
        /// definitions.
        /// </summary>
        public PortDefine[] inputs { get; }
        public override IEnumerable<PortDefine> inputDefines => inputs;

        /// <summary>
        /// Set only in the constructor; the override below exposes it as this node's output
        /// definitions.
        /// </summary>
        public PortDefine[] outputs { get; }
        public override IEnumerable<PortDefine> outputDefines => outputs;
    }
}
