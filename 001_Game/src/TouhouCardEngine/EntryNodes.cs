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
        /// Builds the condition input, the action output, and the target output and target
        /// condition input of every target checker.
        /// </summary>
        public override void Define()
        {
            throw new NotImplementedException();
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
        private static string getTargetConditionPortName(int index)
        {
            return "targetCondition" + index;
        }
        /// <summary>
        /// The target condition input of checker index, or null when the node has no such port.
        /// </summary>
        public ValueInput getTargetConditionPort(int index)
        {
            return getInputPort<ValueInput>(getTargetConditionPortName(index));
        }
        /// <summary>
        /// One entry per target checker, in order; null where the port does not exist (yet).
        /// </summary>
        public ValueInput[] getTargetConditionPorts()
        {
            return Enumerable.Range(0, targetCheckerList.Count).Select(i => getTargetConditionPort(i)).ToArray();
        }
        public List<TargetChecker> targetCheckerList { get; } = new List<TargetChecker>();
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
            return getInputDefaultValue<string[]>(EntryNodePorts.tags) ?? Array.Empty<string>();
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
        /// Builds the condition input and the action output.
        /// </summary>
        public override void Define()
        {
            throw new NotImplementedException();
        }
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
            return getInputDefaultValue<string[]>(EntryNodePorts.tags) ?? Array.Empty<string>();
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
        /// Builds the condition input, the action output and one output per event variable.
        /// </summary>
        public override void Define()
        {
            throw new NotImplementedException();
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
        /// Builds the aura's ports: the update action, the affected card condition and the buff.
        /// </summary>
        public override void Define()
        {
            throw new NotImplementedException();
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
    }
}
