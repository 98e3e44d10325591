/*
 * Attributes that mark action-node methods and their parameters for the card engine's node system.
 * THHActionMethodAttribute fills in the node define type from the id through
 * BuiltinActionDefineID.getNodeDefineType, and ObsoletedKeyMethodAttribute builds on it.
 * NodeParamEventTypeAttribute records an event type that toPortMeta hands on as an
 * EventTypePortMeta.
 */
using System.Linq;
using TouhouCardEngine;

namespace Game
{
    [System.AttributeUsage(System.AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public class THHActionMethodAttribute : ActionNodeMethodAttribute
    {
        public THHActionMethodAttribute(int id, string category, string editorName, params string[] obsoleteNames) : base(id, category, editorName, BuiltinActionDefineID.getNodeDefineType(id), obsoleteNames)
        {
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public class ObsoletedKeyMethodAttribute : THHActionMethodAttribute
    {
        /// <summary>
        /// The editor name is appended after any given obsolete names, so the base receives it both
        /// as the editor name and as the last obsolete name.
        /// </summary>
        public ObsoletedKeyMethodAttribute(int id, string category, string editorName, params string[] obsoleteNames) : base(id, category, editorName, obsoleteNames.Append(editorName).ToArray())
        {
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Parameter | System.AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false)]
    public class NodeParamEventTypeAttribute : NodeParamMetaAttribute
    {
        public NodeParamEventTypeAttribute(System.Type eventType)
        {
            this.eventType = eventType;
        }

        public System.Type eventType { get; }

        public override IPortMeta toPortMeta()
        {
            return new EventTypePortMeta(this);
        }
    }

    public class EventTypePortMeta : IPortMeta
    {
        public EventTypePortMeta(NodeParamEventTypeAttribute attr)
        {
            eventType = attr.eventType;
        }

        public System.Type eventType { get; }
    }
}
