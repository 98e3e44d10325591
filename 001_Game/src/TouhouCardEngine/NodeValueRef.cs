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
        public ValueOutput outputPort { get; }
    }
    public class NodeValueRef<T> : NodeValueRef
    {
        public NodeValueRef(ValueOutput outputPort) : base(outputPort)
        {
        }
        /// <summary>
        /// Evaluates the referenced output in the flow.
        /// </summary>
        public Task<T> getValue(Flow flow)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Evaluates the referenced output again in the flow it was made in.
        /// </summary>
        public T value => throw new NotImplementedException();
    }
}
