/*
 * Serializes an event rule entry node as base node data plus its trigger time under key 5. It
 * rebuilds the node with the same id, position and trigger time.
 */
using MessagePack;
using System;
using TouhouCardEngine;
using TouhouHeartstone;

namespace Game
{
    /// <summary>
    /// 可序列化事件规则入口节点
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class SerializableEventRuleEntryNode : SerializableNode
    {
        [Key(5)] public EventTriggerTime triggerTime;

        public SerializableEventRuleEntryNode()
        {
        }

        public SerializableEventRuleEntryNode(EventRuleEntryNode eventEntryNode) : base(eventEntryNode)
        {
            triggerTime = eventEntryNode.triggerTime;
        }

        public EventRuleEntryNode ToActionNode(ActionGraph graph)
        {
            var entryNode = new EventRuleEntryNode(triggerTime)
            {
                id = id,
                posX = posX,
                posY = posY
            };
            // Passes null for input defaults: this node type has no consts fallback and gets no
            // condition default.
            InitNode(entryNode, graph, null);

            return entryNode;
        }

        public override Node ToNode(ActionGraph graph)
        {
            return ToActionNode(graph);
        }
    }
}
