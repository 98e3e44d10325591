using System.Collections.Generic;

namespace TouhouCardEngine
{
    /// <summary>
    /// One level of a flow's scopes: the values set on output ports and the scope variables while
    /// it is entered.
    /// </summary>
    public class FlowScope
    {
        public FlowScope(FlowScope parentScope)
        {
            this.parentScope = parentScope;
        }
        public FlowScope parentScope { get; }
        /// <summary>
        /// Set when the actions still queued in this scope must not run.
        /// </summary>
        internal bool isTerminated { get; private set; }
        public void setScopeVariable(string name, object value)
        {
            _variables[name] = value;
        }
        /// <summary>
        /// Looks in this scope only, not in its parents.
        /// </summary>
        public bool tryGetScopeVariable(string name, out object value)
        {
            return _variables.TryGetValue(name, out value);
        }
        public void terminate()
        {
            isTerminated = true;
        }
        internal void setValue(ValueOutput port, object value)
        {
            _portValues[port] = value;
        }
        /// <summary>
        /// Looks in this scope, then in its parents.
        /// </summary>
        internal bool tryGetValue(ValueOutput port, out object value)
        {
            for (var scope = this; scope != null; scope = scope.parentScope)
            {
                if (scope._portValues.TryGetValue(port, out value))
                    return true;
            }
            value = null;
            return false;
        }

        private readonly Dictionary<string, object> _variables = new Dictionary<string, object>();
        private readonly Dictionary<ValueOutput, object> _portValues = new Dictionary<ValueOutput, object>();
    }
}
