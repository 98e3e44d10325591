/*
 * Carries an aura entry node through MessagePack, and the constructor copies only base node data.
 * ToActionNode builds a new AuraEntryNode with the stored id and position, restores input defaults
 * via InitNode, then applies any legacy pile and range lists.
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
    /// 可序列化光环入口节点
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class SerializableAuraEntryNode : SerializableNode
    {
        [IgnoreMember, Obsolete] public Dictionary<string, object> consts;
        [IgnoreMember, Obsolete] public string[] piles;
        [IgnoreMember, Obsolete] public string[] ranges;

        public SerializableAuraEntryNode()
        {
        }

        public SerializableAuraEntryNode(AuraEntryNode entryNode) : base(entryNode)
        {
        }

        public AuraEntryNode ToActionNode(ActionGraph graph)
        {
            var entryNode = new AuraEntryNode
            {
                id = id,
                posX = posX,
                posY = posY
            };
            // Stored input defaults win. Only when they are null are the legacy consts entries
            // used, each as an InputDefaultValue with index -1.
            var inputValues = inputDefaultValues?.Select(dv => dv.deserialize()) ??
                              consts?.Select(c => new InputDefaultValue(c.Key, -1, c.Value));
            InitNode(entryNode, graph, inputValues);

            // MessagePack skips piles and ranges, so they are applied only when present.
            if (this.piles != null)
            {
                entryNode.setPiles(this.piles);
            }

            if (this.ranges != null)
            {
                entryNode.setRanges(this.ranges);
            }

            return entryNode;
        }

        public override Node ToNode(ActionGraph graph)
        {
            return ToActionNode(graph);
        }

    }
}
