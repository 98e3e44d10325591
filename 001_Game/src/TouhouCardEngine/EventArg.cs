using System.Collections.Generic;
using System.Linq;

namespace TouhouCardEngine
{
    /// <summary>
    /// One happening event: its define, its variables, the event it happened in, and the events
    /// that happened while it was resolved (before and after its action).
    /// </summary>
    public class EventArg : IEventArg
    {
        public EventDefine define { get; internal set; }
        public IEventArg parent { get; internal set; }
        public EventState state { get; internal set; }
        /// <summary>
        /// Events raised before this event's action ran.
        /// </summary>
        public List<IEventArg> beforeChildrenEvents { get; } = new List<IEventArg>();
        /// <summary>
        /// Events raised after this event's action ran.
        /// </summary>
        public List<IEventArg> afterChildrenEvents { get; } = new List<IEventArg>();
        /// <summary>
        /// Id of the graph node whose action raised this event.
        /// </summary>
        public int flowNodeId { get; internal set; }
        public bool isCanceled { get; set; }
        public int repeatTime { get; set; }

        /// <summary>
        /// The children raised before the action, then those raised after it.
        /// </summary>
        public IEnumerable<IEventArg> getAllChildEvents()
        {
            return beforeChildrenEvents.Concat(afterChildrenEvents);
        }
        /// <summary>
        /// The variable's value, or null when the event has no such variable.
        /// </summary>
        public object getVar(string varName)
        {
            if (varName != null && _variables.TryGetValue(varName, out var value))
                return value;
            return null;
        }
        /// <summary>
        /// The variable's value when it is a T, otherwise default(T).
        /// </summary>
        public T getVar<T>(string varName)
        {
            if (getVar(varName) is T t)
                return t;
            return default;
        }
        /// <summary>
        /// Sets the variable; only the game's rules change a happening event's variables.
        /// </summary>
        public bool hasVar(string varName)
        {
            return varName != null && _variables.ContainsKey(varName);
        }
        internal void setVar(string varName, object value)
        {
            _variables[varName] = value;
        }
        internal IEnumerable<KeyValuePair<string, object>> getVars() => _variables;
        /// <summary>
        /// Number of changes recorded when the event started and when it ended (-1 while it runs).
        /// </summary>
        internal int startChangeIndex { get; set; }
        internal int endChangeIndex { get; set; } = -1;
        /// <summary>
        /// Set once the event's action has run: events raised from then on are its after-children.
        /// </summary>
        internal bool isActionDone { get; set; }
        public override string ToString() => $"{define?.eventName}({string.Join(",", _variables.Select(p => p.Key + "=" + p.Value))})";
        private readonly Dictionary<string, object> _variables = new Dictionary<string, object>();
    }
}
