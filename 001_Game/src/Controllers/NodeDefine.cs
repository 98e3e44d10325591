/*
 * Wraps either an action definition or an event definition with its trigger time type, so a node
 * can read its category and ports the same way in both cases. Each constructor sets only its own
 * fields and leaves the other definition null. Every getter checks the action definition first and
 * returns null, or an empty string, when neither definition is set.
 */
using System;
using System.Linq;

namespace Controllers
{
    public class NodeDefine
    {
        public TouhouCardEngine.ActionDefine actionDefine;
        public TouhouCardEngine.EventDefine eventDefine;
        public TouhouCardEngine.EventTriggerTimeType eventTriggerType;
        public NodeDefine(TouhouCardEngine.ActionDefine actionDef)
        {
            this.actionDefine = actionDef;
        }
        public NodeDefine(TouhouCardEngine.EventDefine eventDef, TouhouCardEngine.EventTriggerTimeType triggerType)
        {
            this.eventDefine = eventDef;
            this.eventTriggerType = triggerType;
        }
        /// <summary>
        /// Only actions can be obsolete. Any non-null obsoleteMsg marks the action as obsolete,
        /// even an empty one.
        /// </summary>
        public bool isObsolete()
        {
            return actionDefine != null && actionDefine.obsoleteMsg != null;
        }
        /// <summary>
        /// Actions report their own category, or an empty string if they have none. All event
        /// entries share one fixed category string.
        /// </summary>
        public string getCategory()
        {
            if (actionDefine != null)
            {
                return actionDefine.category ?? string.Empty;
            }
            else if (eventDefine != null)
            {
                return "事件入口";
            }
            return string.Empty;
        }
        /// <summary>
        /// For events, null variable infos are skipped. The pattern match also fails when
        /// getVariableInfos returns null, which then falls through to null.
        /// </summary>
        public Type[] getOutputTypes()
        {
            if (actionDefine != null)
                return actionDefine.outputDefines.Select(d => d.type).ToArray();
            else if (eventDefine?.getVariableInfos(eventTriggerType) is TouhouCardEngine.EventVariableInfo[] variableInfos)
                return variableInfos.Where(v => v != null).Select(v => v.type).ToArray();
            return null;
        }
        /// <summary>
        /// An event entry has exactly one input, the passive entry's condition port.
        /// </summary>
        public TouhouCardEngine.PortDefine[] getInputDefines()
        {
            if (actionDefine != null)
                return actionDefine.inputDefines.ToArray();
            else if (isEventEntry())
                return new[]
                {
                    TouhouCardEngine.PassiveEntryNode.conditionPortDefine
                };
            return null;
        }
        /// <summary>
        /// An event entry puts the action port first, followed by one value port per variable, with
        /// the variable's type and name. For example, two variables give three outputs, with the
        /// action port at index 0.
        /// </summary>
        public TouhouCardEngine.PortDefine[] getOutputDefines()
        {
            if (actionDefine != null)
            {
                return actionDefine.outputDefines.ToArray();
            }
            else if (isEventEntry())
            {
                return eventDefine.getVariableInfos(eventTriggerType).Select(v => TouhouCardEngine.PortDefine.Value(v.type, v.name))
                    .Prepend(TouhouCardEngine.PassiveEntryNode.actionPortDefine).ToArray();
            }
            return null;
        }
        public bool isEventEntry()
        {
            return eventDefine != null;
        }
        /// <summary>
        /// Builds a new value on each call from the stored event definition and trigger type.
        /// </summary>
        public TouhouCardEngine.EventTriggerTime getEventTriggerTime()
        {
            return new TouhouCardEngine.EventTriggerTime(eventDefine, eventTriggerType);
        }
    }
}
