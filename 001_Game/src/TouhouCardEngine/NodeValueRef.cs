using System;
using System.Threading.Tasks;

namespace TouhouCardEngine
{
    /// <summary>
    /// 对一个数值输出端口的引用，动作可以在流程中多次求它的值。
    /// </summary>
    public abstract class NodeValueRef
    {
        protected NodeValueRef(ValueOutput outputPort)
        {
            this.outputPort = outputPort;
        }
        public static NodeValueRef<T> FromType<T>(ValueOutput outputPort)
        {
            return new NodeValueRef<T>(outputPort);
        }
        /// <summary>
        /// T for a NodeValueRef&lt;T&gt; type, else null.
        /// </summary>
        internal static Type getValueType(Type type)
        {
            return type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(NodeValueRef<>) ?
                type.GetGenericArguments()[0] : null;
        }
        public ValueOutput outputPort { get; }
        /// <summary>
        /// The flow the reference was given to a node in; value evaluates in it.
        /// </summary>
        internal Flow flow { get; set; }
    }
    public class NodeValueRef<T> : NodeValueRef
    {
        public NodeValueRef(ValueOutput outputPort) : base(outputPort)
        {
        }
        /// <summary>
        /// Evaluates the referenced output in the flow; default(T) when nothing is referenced.
        /// </summary>
        public async Task<T> getValue(Flow flow)
        {
            if (outputPort == null)
                return default;
            return (T)flow.convertTo(await flow.env.game.getValue<object>(flow, outputPort), typeof(T));
        }
        /// <summary>
        /// Evaluates the referenced output again in the flow it was made in: in a new scope, so
        /// no value computed before in that scope is reused.
        /// </summary>
        public T value
        {
            get
            {
                flow.EnterScope();
                try
                {
                    return getValue(flow).GetAwaiter().GetResult();
                }
                finally
                {
                    flow.ExitScope();
                }
            }
        }
    }
}
