using System;

namespace TouhouCardEngine
{
    /// <summary>
    /// 事件定义：事件名、子事件，以及事件发生前后可以读取的事件变量。
    /// cardPoolId为0的是内置事件。
    /// </summary>
    public abstract class EventDefine
    {
        protected EventDefine()
        {
            eventName = EventHelper.getName(GetType());
        }
        /// <summary>
        /// Declares the event's variables: the same names before and after it.
        /// </summary>
        protected void setVariables(params EventVariableInfo[] infos)
        {
            beforeVariableInfos = infos;
            afterVariableInfos = infos;
        }
        protected static EventVariableInfo var<T>(string name) => new EventVariableInfo(name, typeof(T));
        public EventReference getReference()
        {
            return new EventReference(cardPoolId, eventName);
        }
        /// <summary>
        /// The variables of the event at that time: before it happens, or after.
        /// </summary>
        public EventVariableInfo[] getVariableInfos(EventTriggerTimeType type)
        {
            return type == EventTriggerTimeType.before ? beforeVariableInfos : afterVariableInfos;
        }
        /// <summary>
        /// A copy of this define; the arrays are shared with it.
        /// </summary>
        public EventDefine cloneValue()
        {
            return (EventDefine)MemberwiseClone();
        }
        public override string ToString() => $"{eventName}{{{cardPoolId}}}";
        public long cardPoolId { get; set; }
        public string eventName { get; set; }
        /// <summary>
        /// Names the event had before; may be null.
        /// </summary>
        public string[] obsoleteNames { get; set; }
        public EventReference[] childrenEvents { get; set; }
        public EventVariableInfo[] beforeVariableInfos { get; set; }
        public EventVariableInfo[] afterVariableInfos { get; set; }
    }
    /// <summary>
    /// 卡池中的事件动作产生的事件的定义。
    /// </summary>
    public class GeneratedEventDefine : EventDefine
    {
        public GeneratedEventDefine(ActionReference actionReference)
        {
            this.actionReference = actionReference;
        }
        public ActionReference actionReference { get; }
    }
    /// <summary>
    /// 事件变量的名称与类型。
    /// </summary>
    public class EventVariableInfo
    {
        public EventVariableInfo()
        {
        }
        public EventVariableInfo(string name, Type type)
        {
            this.name = name;
            this.type = type;
        }
        public string name { get; set; }
        public Type type { get; set; }
    }
}
