/*
 * Serializes an event entry node by keeping its trigger time under key 5 beside the base node
 * data. ToActionNode first resolves the trigger time and builds an EventEntryNode with the stored
 * id and position. It then restores input defaults through InitNode, ensures a condition input
 * exists, and reapplies any legacy tags and piles.
 */
using MessagePack;
using System;
using System.Collections.Generic;
using System.Linq;
using TouhouCardEngine;
using TouhouHeartstone;

namespace Game
{
    /// <summary>
    /// 可序列化事件入口节点
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class SerializableEventEntryNode : SerializableNode
    {
        [IgnoreMember, Obsolete] public Dictionary<string, object> consts;
        [Key(5)] public EventTriggerTime triggerTime;
        [IgnoreMember, Obsolete] public long eventCardPoolId;
        [IgnoreMember, Obsolete] public string eventName;
        [IgnoreMember, Obsolete] public string[] tags;
        [IgnoreMember, Obsolete] public string[] piles;

        public SerializableEventEntryNode()
        {
        }

        public SerializableEventEntryNode(EventEntryNode eventEntryNode) : base(eventEntryNode)
        {
            triggerTime = eventEntryNode.triggerTime;
        }

        public PassiveEntryNode ToActionNode(ActionGraph graph)
        {
            EventTriggerTime triggerTime;
            // A missing trigger time is looked up from the legacy card pool id and event name
            // instead; MessagePack does not fill either of those fields.
            if (this.triggerTime != null)
            {
                triggerTime = this.triggerTime;
            }
            else
            {
                triggerTime = EventTriggerTime.fromName(eventCardPoolId, eventName);
            }

            var entryNode = new EventEntryNode(triggerTime)
            {
                id = id,
                posX = posX,
                posY = posY
            };
            // Uses stored input defaults, or else the legacy consts as InputDefaultValue entries
            // with index -1.
            var inputValues = inputDefaultValues?.Select(dv => dv.deserialize()) ??
                              consts?.Select(c => new InputDefaultValue(c.Key, -1, c.Value));
            InitNode(entryNode, graph, inputValues);

            // A node with no stored condition gets true.
            if (!entryNode.hasInputDefaultValue("condition"))
            {
                entryNode.setInputDefaultValue("condition", true);
            }

            if (this.tags != null)
            {
                entryNode.setTags(this.tags);
            }

            if (this.piles != null)
            {
                entryNode.setPiles(this.piles);
            }

            return entryNode;
        }

        public override Node ToNode(ActionGraph graph)
        {
            return ToActionNode(graph);
        }
    }
}
