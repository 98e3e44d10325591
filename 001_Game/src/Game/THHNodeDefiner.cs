/*
 * Gives a node its ports by first attaching the definition it refers to, then calling the node's
 * own Define. The two delegates passed to the constructor do the lookups: one finds an action
 * definition by reference or name, the other finds an event definition by reference. Either
 * delegate may be null; that lookup is then skipped, and Define still runs.
 */
using TouhouCardEngine;
using TouhouHeartstone;

namespace Game
{
    /// <summary>
    /// 用查找动作定义与事件定义的委托来定义节点的端口
    /// </summary>
    public class THHNodeDefiner : INodeDefiner
    {
        private ActionDefineFinder _actionDefineFinder;
        private EventTriggerTimeFinder _eventDefineFinder;

        public THHNodeDefiner(ActionDefineFinder actionDefineFinder, EventTriggerTimeFinder eventDefineFinder)
        {
            _actionDefineFinder = actionDefineFinder;
            _eventDefineFinder = eventDefineFinder;
        }

        /// <summary>
        /// Finds the define of an action node (by reference, or by name for old data) and the
        /// event of an event entry, then builds the node's ports.
        /// </summary>
        public void Define(Node node)
        {
            switch (node)
            {
                case ActionNode actionNode:
                    var define = _actionDefineFinder?.Invoke(actionNode.defineRef, actionNode.defineName);
                    if (define != null)
                    {
                        actionNode.define = define;
                        // Data that had only a name gets the found definition's reference; an
                        // existing reference is kept.
                        actionNode.defineRef ??= define.getReference();
                    }
                    break;
                // Event entries without a trigger time match no case and go straight to
                // node.Define.
                case EventEntryNode eventEntry when eventEntry.triggerTime != null:
                    var eventDefine = _eventDefineFinder?.Invoke(eventEntry.triggerTime.defineRef);
                    if (eventDefine != null)
                        eventEntry.setEventDefine(eventDefine, eventEntry.triggerTime.type);
                    break;
                case EventRuleEntryNode eventRuleEntry when eventRuleEntry.triggerTime != null:
                    var ruleEventDefine = _eventDefineFinder?.Invoke(eventRuleEntry.triggerTime.defineRef);
                    if (ruleEventDefine != null)
                        eventRuleEntry.setEventDefine(ruleEventDefine, eventRuleEntry.triggerTime.type);
                    break;
            }
            node.Define();
        }
    }
}
