using System.Collections.Generic;
using System.Linq;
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
            definePorts(null, EntryNodePorts.getEventVariableDefines(eventDefine, triggerTime?.type ?? EventTriggerTimeType.after)
                .Prepend(PassiveEntryNode.actionPortDefine));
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
        /// Builds the ports of the logic type: the action output, and the player of the logics
        /// that run for a player entering or leaving.
        /// </summary>
        public override void Define()
        {
            var outputs = new List<PortDefine> { PassiveEntryNode.actionPortDefine };
            if (logicType == GameRuleLogicType.PlayerEnter || logicType == GameRuleLogicType.PlayerExit)
                outputs.Add(PortDefine.Value(typeof(Player), "player", "玩家"));
            definePorts(null, outputs);
        }
        public GameRuleLogicType logicType { get; }
    }
}
