using System;
using System.Collections.Generic;
using System.Linq;

namespace TouhouCardEngine
{
    /// <summary>
    /// 主动效果的入口节点：触发条件、目标检测器（每个检测器一个目标输出和一个目标条件输入）、动作输出和标签。
    /// </summary>
    public class ActiveEntryNode : Node
    {
        public ActiveEntryNode(int id) : base(id)
        {
        }
        /// <summary>
        /// Builds the condition and tags inputs, the action output, and the target output and
        /// target condition input of every target checker.
        /// </summary>
        public override void Define()
        {
            var outputs = new List<PortDefine> { PassiveEntryNode.actionPortDefine };
            for (int i = 0; i < targetCheckerList.Count; i++)
            {
                outputs.Add(new PortDefine(typeof(Card), getTargetPortName(i), "目标{0}", false, false, new[] { (i + 1).ToString() }));
            }
            definePorts(new[] { PassiveEntryNode.conditionPortDefine, EntryNodePorts.tagsPortDefine, targetConditionPortDefine },
                outputs, d => targetCheckerList.Count);
        }

        #region 目标
        public void AddTargetChecker(TargetChecker checker)
        {
            targetCheckerList.Add(checker);
        }
        public void InsertTargetChecker(int index, TargetChecker checker)
        {
            targetCheckerList.Insert(index, checker);
        }
        public void RemoveTargetChecker(int index)
        {
            targetCheckerList.RemoveAt(index);
        }
        public static string getTargetPortName(int index)
        {
            return "target" + index;
        }
        /// <summary>
        /// The target condition input of checker index (a params port, one per checker), or null
        /// when the node has no such port.
        /// </summary>
        public ValueInput getTargetConditionPort(int index)
        {
            return getParamInputPort(targetConditionPortDefine.name, index);
        }
        private static readonly PortDefine targetConditionPortDefine = PortDefine.Value(typeof(bool), "targetCondition", "目标{0}的条件", true);
        /// <summary>
        /// One entry per target checker, in order; null where the port does not exist (yet).
        /// </summary>
        public ValueInput[] getTargetConditionPorts()
        {
            return Enumerable.Range(0, targetCheckerList.Count).Select(i => getTargetConditionPort(i)).ToArray();
        }
        public List<TargetChecker> targetCheckerList { get; private set; } = new List<TargetChecker>();
        internal override Node clone(ActionGraph graph)
        {
            var copy = (ActiveEntryNode)base.clone(graph);
            copy.targetCheckerList = targetCheckerList.Select(c => new TargetChecker(c.targetType, c.errorTip)).ToList();
            return copy;
        }
        #endregion

        public ValueInput getTriggerCondtionValuePort()
        {
            return getInputPort<ValueInput>(EntryNodePorts.condition);
        }
        public ControlOutput getActionOutputPort()
        {
            return getOutputPort<ControlOutput>(EntryNodePorts.action);
        }
        public string[] getTags()
        {
            return EntryNodePorts.getTags(this);
        }
        public void setTags(params string[] tags)
        {
            setInputDefaultValue(EntryNodePorts.tags, tags);
        }
    }
    /// <summary>
    /// 被动效果的入口节点：触发条件、动作输出、标签和生效的牌堆。
    /// </summary>
    public class PassiveEntryNode : Node
    {
        /// <summary>
        /// Builds the condition, tags and piles inputs, and the action, enable and disable outputs.
        /// </summary>
        public override void Define()
        {
            definePorts(inputDefines, new[] { actionPortDefine, onEnablePortDefine, onDisablePortDefine });
        }
        protected static PortDefine[] inputDefines { get; } = new[] { conditionPortDefine, EntryNodePorts.tagsPortDefine, EntryNodePorts.pilesPortDefine };
        protected static PortDefine onEnablePortDefine { get; } = PortDefine.Value(typeof(ControlOutput), "onEnableAction", "生效时");
        protected static PortDefine onDisablePortDefine { get; } = PortDefine.Value(typeof(ControlOutput), "onDisableAction", "失效时");
        public ValueInput getTriggerCondtionValuePort()
        {
            return getInputPort<ValueInput>(EntryNodePorts.condition);
        }
        public ControlOutput getActionOutputPort()
        {
            return getOutputPort<ControlOutput>(EntryNodePorts.action);
        }
        public string[] getTags()
        {
            return EntryNodePorts.getTags(this);
        }
        public void setTags(params string[] tags)
        {
            setInputDefaultValue(EntryNodePorts.tags, tags);
        }
        /// <summary>
        /// The stored piles value as it is (an array, or a list after some loads).
        /// </summary>
        public object getPiles()
        {
            return getInputDefaultValue(EntryNodePorts.piles);
        }
        public void setPiles(string[] piles)
        {
            setInputDefaultValue(EntryNodePorts.piles, piles);
        }
        public static PortDefine conditionPortDefine { get; } = PortDefine.Value(typeof(bool), EntryNodePorts.condition, "条件");
        public static PortDefine actionPortDefine { get; } = PortDefine.Value(typeof(ControlOutput), EntryNodePorts.action, "动作");
    }
    /// <summary>
    /// 事件效果的入口节点：在触发时机（某事件发生前或发生后）触发，输出事件变量。
    /// </summary>
    public class EventEntryNode : PassiveEntryNode
    {
        public EventEntryNode(EventTriggerTime triggerTime)
        {
            this.triggerTime = triggerTime;
        }
        public void setEventDefine(EventDefine define, EventTriggerTimeType type)
        {
            eventDefine = define;
            triggerTime = new EventTriggerTime(define, type);
        }
        /// <summary>
        /// Builds the passive entry's ports, with one output per event variable after the action.
        /// </summary>
        public override void Define()
        {
            var outputs = EntryNodePorts.getEventVariableDefines(eventDefine, triggerTime?.type ?? EventTriggerTimeType.after)
                .Prepend(actionPortDefine).Append(onEnablePortDefine).Append(onDisablePortDefine);
            definePorts(inputDefines, outputs);
        }
        internal override Node clone(ActionGraph graph)
        {
            var copy = (EventEntryNode)base.clone(graph);
            if (triggerTime != null)
                copy.triggerTime = new EventTriggerTime(triggerTime.defineRef, triggerTime.type);
            return copy;
        }
        public EventTriggerTime triggerTime { get; private set; }
        private EventDefine eventDefine;
    }
    /// <summary>
    /// 光环效果的入口节点：光环生效的牌堆和影响的范围。
    /// </summary>
    public class AuraEntryNode : Node
    {
        /// <summary>
        /// Builds the aura's ports: the affected card condition, the buff and the piles and ranges
        /// inputs; the update action output, then the card being checked.
        /// </summary>
        public override void Define()
        {
            definePorts(new[]
            {
                PortDefine.Value(typeof(bool), "affectCondition", "影响条件"),
                PortDefine.Value(typeof(BuffDefine), "getAuraBuffDefine", "光环增益"),
                EntryNodePorts.pilesPortDefine,
                new PortDefine(typeof(PileNameCollection), EntryNodePorts.ranges, "影响范围", false, true),
            }, new[]
            {
                PortDefine.Value(typeof(ControlOutput), "updateAction", "更新时"),
                PortDefine.Value(typeof(Card), "card", "卡牌"),
            });
        }
        public void setPiles(string[] piles)
        {
            setInputDefaultValue(EntryNodePorts.piles, piles);
        }
        public void setRanges(string[] ranges)
        {
            setInputDefaultValue(EntryNodePorts.ranges, ranges);
        }
    }
    internal static class EntryNodePorts
    {
        public const string condition = "condition";
        public const string action = "action";
        public const string tags = "tags";
        public const string piles = "piles";
        public const string ranges = "ranges";
        public static readonly PortDefine tagsPortDefine = new PortDefine(typeof(EffectTagCollection), tags, "标签列表", false, true);
        public static readonly PortDefine pilesPortDefine = new PortDefine(typeof(PileNameCollection), piles, "生效区域", false, true);
        /// <summary>
        /// The stored tags, an array or a tag collection.
        /// </summary>
        public static string[] getTags(Node node)
        {
            return (node.getInputDefaultValue(tags) as IEnumerable<string>)?.ToArray() ?? Array.Empty<string>();
        }
        /// <summary>
        /// One output per variable of the event at the time; none for an unknown event.
        /// </summary>
        public static IEnumerable<PortDefine> getEventVariableDefines(EventDefine define, EventTriggerTimeType type)
        {
            return (define?.getVariableInfos(type) ?? Array.Empty<EventVariableInfo>())
                .Where(v => v != null).Select(v => PortDefine.Value(v.type, v.name));
        }
    }
}
