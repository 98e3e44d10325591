using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TouhouCardEngine
{
    /// <summary>
    /// One run through an action graph: its environment, its nested scopes holding the values of
    /// output ports, and its flow variables.
    /// </summary>
    public class Flow
    {
        public Flow(FlowEnv env)
        {
            this.env = env;
            scope = new FlowScope(null);
            _flowVariables = new Dictionary<string, object>();
        }
        /// <summary>
        /// A flow that runs inside a scope of another: it reads the values of that scope and its
        /// parents, keeps its own values in a new scope, and shares the flow variables.
        /// </summary>
        internal Flow(Flow parent, FlowEnv env, FlowScope parentScope)
        {
            this.env = env;
            scope = new FlowScope(parentScope);
            _flowVariables = parent._flowVariables;
            currentNode = parent.currentNode;
        }
        public FlowEnv env { get; }
        /// <summary>
        /// The innermost entered scope.
        /// </summary>
        public FlowScope scope { get; private set; }
        public FlowScope currentScope => scope;
        /// <summary>
        /// The action node whose define is running in this flow now.
        /// </summary>
        internal ActionNode currentNode { get; set; }
        /// <summary>
        /// Set when the current scope or one of its parents was terminated: the actions still
        /// queued there must not run.
        /// </summary>
        internal bool isTerminated
        {
            get
            {
                for (var s = scope; s != null; s = s.parentScope)
                {
                    if (s.isTerminated)
                        return true;
                }
                return false;
            }
        }

        #region Conversions
        /// <summary>
        /// Adds a conversion every flow may use to turn a value into the type a port needs.
        /// </summary>
        public static void addConversion(ParamConversion conversion)
        {
            if (conversion == null)
                throw new ArgumentNullException(nameof(conversion));
            _conversions.Add(conversion);
        }
        /// <summary>
        /// Converts a value with the first added conversion that can turn its type into the given one.
        /// </summary>
        public bool tryConvert(object value, Type to, out object result)
        {
            var conversion = value == null ? null : _conversions.Find(c => c.canConvert(value.GetType(), to));
            result = conversion?.convert(this, value, to);
            return conversion != null;
        }
        internal static bool canConvert(Type from, Type to)
        {
            return _conversions.Exists(c => c.canConvert(from, to));
        }
        /// <summary>
        /// The value as the type a port or parameter needs: itself when it is one, else through a
        /// conversion, element by element for arrays, or as a number or enum. A value that cannot
        /// be converted, and null, give the type's default.
        /// </summary>
        internal object convertTo(object value, Type to)
        {
            if (to == null || to == typeof(void))
                return value;
            if (value == null || to.IsInstanceOfType(value))
                return value ?? (to.IsValueType ? Activator.CreateInstance(to) : null);
            if (tryConvert(value, to, out var converted) && (converted == null || to.IsInstanceOfType(converted)))
                return converted;
            if (to.IsArray && value is System.Collections.IEnumerable items && !(value is string))
            {
                var list = new List<object>();
                foreach (var item in items)
                    list.Add(convertTo(item, to.GetElementType()));
                var array = Array.CreateInstance(to.GetElementType(), list.Count);
                for (int i = 0; i < list.Count; i++)
                    array.SetValue(list[i], i);
                return array;
            }
            var type = Nullable.GetUnderlyingType(to) ?? to;
            if (value is IConvertible && (type.IsPrimitive || type.IsEnum || type == typeof(string)))
            {
                try
                {
                    return type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type);
                }
                catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException || e is ArgumentException)
                {
                }
            }
            return to.IsValueType ? Activator.CreateInstance(to) : null;
        }
        #endregion

        #region Scopes
        /// <summary>
        /// Enters a new scope inside the current one and returns it.
        /// </summary>
        public FlowScope EnterScope()
        {
            scope = new FlowScope(scope);
            return scope;
        }
        /// <summary>
        /// Leaves the current scope; the values set in it are dropped. The outermost scope is never
        /// left.
        /// </summary>
        public void ExitScope()
        {
            if (scope.parentScope == null)
                throw new InvalidOperationException("no entered scope to exit");
            scope = scope.parentScope;
        }
        #endregion

        #region Values
        /// <summary>
        /// Sets the port's value in the current scope; a missing port (null) holds none.
        /// </summary>
        public void setValue(ValueOutput port, object value)
        {
            if (port != null)
                scope.setValue(port, value);
        }
        /// <summary>
        /// The value set on the port in the current scope or an outer one, or null.
        /// </summary>
        public object getValue(ValueOutput port)
        {
            if (port != null && scope.tryGetValue(port, out var value))
                return value;
            return null;
        }
        /// <summary>
        /// The value set on the port when it is a T, otherwise default(T).
        /// </summary>
        public T getValue<T>(ValueOutput port)
        {
            if (getValue(port) is T t)
                return t;
            return default;
        }
        /// <summary>
        /// Evaluates what is connected to the input and returns its value as a T.
        /// </summary>
        public async Task<T> getValue<T>(ValueInput input)
        {
            return (T)await getValue(input, typeof(T));
        }
        /// <summary>
        /// The value of what is connected to the input, else the node's default value for it, as
        /// the type.
        /// </summary>
        internal async Task<object> getValue(ValueInput input, Type type)
        {
            if (input == null)
                return convertTo(null, type);
            var output = input.getConnectedOutputPort();
            object value = output != null ?
                await env.game.getValue<object>(this, output) :
                input.node?.getInputDefaultValue(input.name, input.paramIndex);
            return convertTo(value, type);
        }
        /// <summary>
        /// Runs the actions connected to the input in the given environment and returns the value
        /// they produce.
        /// </summary>
        public async Task<T> getValue<T>(ControlInput input, Action<FlowEnv> setEnv)
        {
            var flow = createChildFlow(setEnv);
            await env.game.runActions(flow, input);
            return (T)convertTo(flow.getValue(input?.output), typeof(T));
        }
        /// <summary>
        /// Runs the actions connected to the input in the given environment and returns the
        /// condition they produce.
        /// </summary>
        public Task<bool> loadValue(ControlInput input, Action<FlowEnv> setEnv)
        {
            return getValue<bool>(input, setEnv);
        }
        /// <summary>
        /// Evaluates the referenced value in the given environment.
        /// </summary>
        public Task<T> loadValue<T>(NodeValueRef<T> valueRef, Action<FlowEnv> setEnv)
        {
            return valueRef.getValue(createChildFlow(setEnv));
        }
        /// <summary>
        /// A flow in a new scope inside the current one, with an environment that setEnv may
        /// change; the element it binds goes to the element output of the running node.
        /// </summary>
        private Flow createChildFlow(Action<FlowEnv> setEnv)
        {
            var childEnv = env.copy();
            setEnv?.Invoke(childEnv);
            var flow = new Flow(this, childEnv, scope);
            if (childEnv.hasElement && currentNode != null)
            {
                var value = childEnv.element;
                var port = currentNode.getOutputPort<ValueOutput>("element") ??
                    currentNode.getOutputPorts<ValueOutput>().FirstOrDefault(p => p.name != "return" && p.define?.type != null && value != null && p.define.type.IsInstanceOfType(value));
                if (port != null)
                    flow.setValue(port, value);
            }
            return flow;
        }
        #endregion

        #region Flow variables
        public void setFlowVariable(string name, object value)
        {
            _flowVariables[name] = value;
        }
        /// <summary>
        /// The variable's value, or null when it was never set.
        /// </summary>
        public object getFlowVariable(string name)
        {
            if (name != null && _flowVariables.TryGetValue(name, out var value))
                return value;
            return null;
        }
        #endregion

        private readonly Dictionary<string, object> _flowVariables;
        private static readonly List<ParamConversion> _conversions = new List<ParamConversion>();
    }
}
