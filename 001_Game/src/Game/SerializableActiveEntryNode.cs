/*
 * Converts an active entry node of the action graph to and from a MessagePack form. The
 * constructor copies base node data plus the target checker list. ToActionNode builds a fresh
 * ActiveEntryNode and restores its input defaults through the shared InitNode step, then adds tags
 * and target checkers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using TouhouCardEngine;
using TouhouHeartstone;

namespace Game
{
    /// <summary>
    /// 可序列化主动触发入口节点
    /// </summary>
    [MessagePackObject]
    public class SerializableActiveEntryNode : SerializableNode
    {
        [IgnoreMember, Obsolete] public string[] tags;
        [IgnoreMember, Obsolete] public Dictionary<string, object> consts;
        [Key(5)] public List<SerializableTargetChecker> targetCheckerList = new List<SerializableTargetChecker>();

        public SerializableActiveEntryNode()
        {
        }

        public SerializableActiveEntryNode(ActiveEntryNode activeEntry) : base(activeEntry)
        {
            // Wraps each engine target checker in its serializable form, keeping list order.
            this.targetCheckerList = activeEntry.targetCheckerList.ConvertAll(t => new Game.SerializableTargetChecker(t));
        }

        public ActiveEntryNode ToActionNode(ActionGraph graph)
        {
            var entryNode = new ActiveEntryNode(id)
            {
                posX = posX,
                posY = posY
            };

            // Prefers the stored input defaults. When they are null, each entry of the legacy
            // consts dictionary becomes an InputDefaultValue with index -1, and null is passed on
            // if both are absent.
            var inputValues = inputDefaultValues?.Select(dv => dv.deserialize()) ??
                              consts?.Select(c => new InputDefaultValue(c.Key, -1, c.Value));
            InitNode(entryNode, graph, inputValues);

            // Guarantees a condition input, so a node saved without one gets true.
            if (!entryNode.hasInputDefaultValue("condition"))
            {
                entryNode.setInputDefaultValue("condition", true);
            }

            if (this.tags != null)
            {
                entryNode.setTags(this.tags);
            }

            // Checkers are converted back and added in stored order.
            foreach (var targetChecker in this.targetCheckerList)
            {
                var tc = targetChecker.toTargetChecker();
                entryNode.AddTargetChecker(tc);
            }

            return entryNode;
        }

        public override Node ToNode(ActionGraph graph)
        {
            return ToActionNode(graph);
        }
    }
}
