using System.Collections.Generic;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;

namespace Game.BattleTable
{
    /// <summary>
    /// The data of an event as it was when the event started: the variables its define declares
    /// for before the event are copied at once, any other one the first time it is read.
    /// </summary>
    public class EventAnimStartData
    {
        private readonly Dictionary<string, object> _vars = new Dictionary<string, object>();

        public EventAnimStartData(IEventArg eventArg)
        {
            this.eventArg = eventArg;
            var infos = eventArg.define?.getVariableInfos(EventTriggerTimeType.before);
            if (infos != null)
            {
                foreach (EventVariableInfo info in infos)
                    _vars[info.name] = eventArg.getVar(info.name);
            }
        }

        public IEventArg eventArg { get; }

        public T getVar<T>(string varName)
        {
            if (!_vars.TryGetValue(varName, out object value))
            {
                value = eventArg.getVar(varName);
                _vars[varName] = value;
            }
            return value is T t ? t : default;
        }

        /// <summary>
        /// A new value handed on by a SetEventVar event.
        /// </summary>
        internal void setVar(string varName, object value)
        {
            _vars[varName] = value;
        }
    }
}
