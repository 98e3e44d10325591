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
        private readonly Dictionary<string, object> _variables = new Dictionary<string, object>();
    }
}
