/*
 * Turns a static method into an action define by reflection. The constructor reads each
 * parameter's ActionNodeParam attribute once and builds the input and output port defines from
 * them. run then builds one argument per parameter in parameter order, awaiting each before the
 * next, invokes the method and awaits it if it returns a task. Last, it writes the return value
 * and the out parameters to the node's outputs through the flow. Parameters without the attribute
 * get no port and are filled from the flow's environment instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace TouhouCardEngine
{
    /// <summary>
    /// 内置动作：一个标记了ActionNodeMethodAttribute的静态方法。
    /// 参数的端口以参数名命名：ActionNodeParam参数是数值输入（isOut、noInput和out参数是数值输出），
    /// ControlInput参数是控制输出（方法得到连在它上面的控制输入），返回值是"return"输出；
    /// 没有ActionNodeParam的CardEngine、Flow、ActionNode、Card、Buff、Effect、EventArg参数由流程给出。
    /// 不是函数的动作还有"enter"输入和"exit"输出。
    /// </summary>
    internal sealed class MethodActionDefine : ActionDefine
    {
        public MethodActionDefine(MethodInfo method, ActionNodeMethodAttribute attribute) : base(attribute.defineId, attribute.editorName, attribute.obsoleteNames)
        {
            _method = method;
            _parameters = method.GetParameters();
            _attributes = _parameters.Select(p => p.GetCustomAttribute<ActionNodeParamAttribute>()).ToArray();
            category = attribute.category;
            type = attribute.type;
            var obsolete = method.GetCustomAttribute<ObsoleteAttribute>();
            // An Obsolete attribute without a message still marks the define as obsolete, with an
            // empty message rather than null.
            obsoleteMsg = obsolete == null ? null : obsolete.Message ?? string.Empty;

            var controlOutputs = new List<PortDefine>();
            var valueOutputs = new List<PortDefine>();
            // Functions get neither an enter port nor an exit port; every other define type gets
            // both.
            if (type != NodeDefineType.Function)
            {
                _inputs.Add(enterPortDefine);
                controlOutputs.Add(exitPortDefine);
            }
            _returnType = getResultType(method.ReturnType);
            if (_returnType != null)
            {
                var returnAttribute = method.ReturnParameter.GetCustomAttribute<ActionNodeParamAttribute>();
                valueOutputs.Add(new PortDefine(_returnType, returnPortName, returnAttribute?.displayName, false, false, null, getMetas(method.ReturnParameter)));
            }
            for (int i = 0; i < _parameters.Length; i++)
            {
                var parameter = _parameters[i];
                var paramAttribute = _attributes[i];
                // A parameter without the attribute gets no port; run fills it by injection
                // instead.
                if (paramAttribute == null)
                    continue;
                // out and ref parameters have by-reference types, so the port carries the element
                // type; for example, out int gives an int port.
                var parameterType = parameter.ParameterType.IsByRef ? parameter.ParameterType.GetElementType() : parameter.ParameterType;
                var metas = getMetas(parameter);
                // A ControlInput parameter becomes a control output on the node; at run time the
                // method receives the input that is connected to it.
                if (parameterType == typeof(ControlInput))
                    controlOutputs.Add(new PortDefine(typeof(ControlOutput), parameter.Name, paramAttribute.displayName, false, false, null, metas));
                else if (parameter.IsOut || paramAttribute.isOut || paramAttribute.noInput)
                    valueOutputs.Add(new PortDefine(parameterType, parameter.Name, paramAttribute.displayName, false, false, null, metas));
                else if (isParams(paramAttribute) && parameterType.IsArray)
                    _inputs.Add(new PortDefine(parameterType.GetElementType(), parameter.Name, paramAttribute.displayName, true, paramAttribute.isConst, null, metas));
                else
                    _inputs.Add(new PortDefine(parameterType, parameter.Name, paramAttribute.displayName, false, paramAttribute.isConst, null, metas));
            }
            // Outputs end up as exit first if present, then ControlInput-derived control outputs
            // in parameter order, then the return port, then the other value outputs.
            _outputs.AddRange(controlOutputs);
            _outputs.AddRange(valueOutputs);
        }
        /// <summary>
        /// Calls the method with the node's inputs, awaits it when it is asynchronous, and sets
        /// its return value and out parameters on the node's outputs.
        /// </summary>
        public override async Task<ControlOutput> run(Flow flow, Node node)
        {
            // Arguments are awaited one at a time, so the node's inputs are evaluated in parameter
            // order.
            var args = new object[_parameters.Length];
            for (int i = 0; i < args.Length; i++)
            {
                args[i] = await getArgument(flow, node, _parameters[i], _attributes[i]);
            }
            object result;
            try
            {
                result = _method.Invoke(null, args);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the method's own exception with its original stack trace, not the
                // reflection wrapper. The bare throw after it is never reached; it only tells the
                // language that result is never read unassigned.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            if (result is Task task)
            {
                await task;
                // For Task<T> the Result property is read by reflection; a plain Task gives null.
                result = _method.ReturnType.IsGenericType ? _method.ReturnType.GetProperty(nameof(Task<object>.Result)).GetValue(task) : null;
            }
            if (_returnType != null)
                flow.setValue(node.getOutputPort<ValueOutput>(returnPortName), result);
            for (int i = 0; i < args.Length; i++)
            {
                // Only parameters declared out are copied back from args; ref parameters, and ones
                // marked isOut or noInput without being declared out, are not written here.
                if (_parameters[i].IsOut)
                    flow.setValue(node.getOutputPort<ValueOutput>(_parameters[i].Name), args[i]);
            }
            // Always looks up the exit port by name, including for functions, which define no exit
            // port.
            return node.getOutputPort<ControlOutput>(exitPortDefine.name);
        }
        private static async Task<object> getArgument(Flow flow, Node node, ParameterInfo parameter, ActionNodeParamAttribute attribute)
        {
            var type = parameter.ParameterType;
            if (attribute == null)
                return getInjected(flow, node, type);
            if (type == typeof(ControlInput))
                return node.getOutputPort<ControlOutput>(parameter.Name)?.getConnectedInputPort();
            if (type.IsByRef || attribute.isOut || attribute.noInput)
                return flow.convertTo(null, type.IsByRef ? type.GetElementType() : type);
            // For a NodeValueRef type, the method gets a reference built around the connected
            // output port instead of a value. The port is null when nothing is connected, and the
            // reference is given the flow.
            if (NodeValueRef.getValueType(type) != null)
            {
                var output = node.getInputPort<ValueInput>(parameter.Name)?.getConnectedOutputPort();
                var valueRef = (NodeValueRef)Activator.CreateInstance(type, output);
                valueRef.flow = flow;
                return valueRef;
            }
            if (isParams(attribute) && type.IsArray)
            {
                // Only extension ports that have a value count, so three ports with two filled
                // give an array of length 2, filled in port order.
                var ports = node.getParamInputPorts(parameter.Name).Where(p => p.hasValue()).ToArray();
                var array = Array.CreateInstance(type.GetElementType(), ports.Length);
                for (int i = 0; i < ports.Length; i++)
                {
                    array.SetValue(await flow.getValue(ports[i], type.GetElementType()), i);
                }
                return array;
            }
            var input = node.getInputPort<ValueInput>(parameter.Name);
            // The C# default value is used only when the port is missing or has no value;
            // otherwise flow.getValue converts the input to the parameter type.
            if (parameter.HasDefaultValue && (input == null || !input.hasValue()))
                return parameter.DefaultValue;
            return await flow.getValue(input, type);
        }
        private static object getInjected(Flow flow, Node node, Type type)
        {
            var env = flow.env;
            // The checks run top to bottom and use IsAssignableFrom, so a parameter typed object
            // matches this first check and receives the game.
            if (type.IsAssignableFrom(typeof(CardEngine)))
                return env.game;
            if (type == typeof(Flow))
                return flow;
            if (type == typeof(FlowEnv))
                return env;
            // A parameter of type Node or any subclass of it receives the running node.
            if (typeof(Node).IsAssignableFrom(type))
                return node;
            if (type == typeof(Card))
                return env.card;
            if (type.IsAssignableFrom(typeof(Buff)))
                return env.buff;
            if (type == typeof(Effect))
                return env.effect;
            if (type.IsAssignableFrom(typeof(EventArg)))
                return env.eventArg;
            // Any other type gets flow.convertTo's result for null.
            return flow.convertTo(null, type.IsByRef ? type.GetElementType() : type);
        }
        /// <summary>
        /// The type of the method's result: T for Task&lt;T&gt;, null for void and Task.
        /// </summary>
        private static Type getResultType(Type returnType)
        {
            // For example, Task<int> gives int, void and Task give null, and int gives int.
            if (returnType == typeof(void) || returnType == typeof(Task))
                return null;
            if (returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(Task<>))
                return returnType.GetGenericArguments()[0];
            return returnType;
        }
        /// <summary>
        /// A parameter whose ports the editor extends one value at a time.
        /// </summary>
        private static bool isParams(ActionNodeParamAttribute attribute)
        {
            // Any one of the three flags is enough.
            return attribute.isParams || attribute.show4Dots || attribute.isDynamicPorts;
        }
        private static IPortMeta[] getMetas(ParameterInfo parameter)
        {
            return parameter.GetCustomAttributes<NodeParamMetaAttribute>().Select(a => a.toPortMeta()).ToArray();
        }
        public override IEnumerable<PortDefine> inputDefines => _inputs;
        public override IEnumerable<PortDefine> outputDefines => _outputs;
        private const string returnPortName = "return";
        private readonly MethodInfo _method;
        private readonly ParameterInfo[] _parameters;
        private readonly ActionNodeParamAttribute[] _attributes;
        private readonly Type _returnType;
        private readonly List<PortDefine> _inputs = new List<PortDefine>();
        private readonly List<PortDefine> _outputs = new List<PortDefine>();
    }
}
