using System;
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// 事件规则的入口节点：在触发时机触发。
    /// </summary>
    public class EventRuleEntryNode : Node
    {
        public EventRuleEntryNode(EventTriggerTime triggerTime)
        {
            this.triggerTime = triggerTime;
        }
        public void setEventDefine(EventDefine define, EventTriggerTimeType type)
        {
            eventDefine = define;
            triggerTime = new EventTriggerTime(define, type);
        }
        /// <summary>
        /// Builds the action output and one output per event variable.
        /// </summary>
        public override void Define()
        {
            throw new NotImplementedException();
        }
        public EventTriggerTime triggerTime { get; private set; }
        private EventDefine eventDefine;
    }
    /// <summary>
    /// 游戏规则的入口节点，logicType说明规则在游戏的哪个阶段执行。
    /// </summary>
    public class GameRuleEntryNode : Node
    {
        public GameRuleEntryNode(int id, GameRuleLogicType logicType) : base(id)
        {
            this.logicType = logicType;
        }
        /// <summary>
        /// Builds the ports of the logic type.
        /// </summary>
        public override void Define()
        {
            throw new NotImplementedException();
        }
        public GameRuleLogicType logicType { get; }
    }
}
