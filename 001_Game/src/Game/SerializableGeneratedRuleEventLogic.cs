/*
 * Adds the event trigger time under key 3 to the base rule logic fields. Deserialize builds a
 * GeneratedRuleEventLogic with that time and lets the base fill method copy the id, name and
 * graph.
 */
using System;
using MessagePack;
using TouhouCardEngine;
using TouhouHeartstone;

namespace Game
{
    /// <summary>
    /// 可序列化的事件规则逻辑
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class SerializableGeneratedRuleEventLogic : SerializableGeneratedRuleLogic
    {
        [Key(3)]
        public EventTriggerTime triggerTime;

        public SerializableGeneratedRuleEventLogic()
        {
        }

        public SerializableGeneratedRuleEventLogic(GeneratedRuleEventLogic logic) : base(logic)
        {
            triggerTime = logic.triggerTime;
        }

        public override GeneratedRuleLogic Deserialize(INodeDefiner definer)
        {
            return fill(new GeneratedRuleEventLogic(triggerTime), definer);
        }
    }
}
