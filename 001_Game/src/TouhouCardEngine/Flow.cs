using System;
using System.Collections.Generic;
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
        }
        public FlowEnv env { get; }
        /// <summary>
        /// The innermost entered scope.
        /// </summary>
        public FlowScope scope { get; private set; }
        public FlowScope currentScope => scope;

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
        /// Sets the port's value in the current scope.
        /// </summary>
        public void setValue(ValueOutput port, object value)
        {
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
        public Task<T> getValue<T>(ValueInput input)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Runs the actions connected to the input in the given environment and returns the value
        /// they produce.
        /// </summary>
        public Task<T> getValue<T>(ControlInput input, Action<FlowEnv> setEnv)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Runs the actions connected to the input in the given environment and returns the
        /// condition they produce.
        /// </summary>
        public Task<bool> loadValue(ControlInput input, Action<FlowEnv> setEnv)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Evaluates the referenced value in the given environment.
        /// </summary>
        public Task<T> loadValue<T>(NodeValueRef<T> valueRef, Action<FlowEnv> setEnv)
        {
            throw new NotImplementedException();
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

        private readonly Dictionary<string, object> _flowVariables = new Dictionary<string, object>();
        private static readonly List<ParamConversion> _conversions = new List<ParamConversion>();
    }
}
