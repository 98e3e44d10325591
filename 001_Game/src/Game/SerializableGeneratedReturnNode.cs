/*
 * Wraps a generated action return node for MessagePack with only base node data. The method named
 * ToGeneratedEntryNode builds a GeneratedActionReturnNode with the stored id and position and runs
 * InitNode without input defaults.
 */
using System;
using MessagePack;
using TouhouCardEngine;

namespace Game
{
    [Serializable]
    [MessagePackObject]
    public class SerializableGeneratedReturnNode : SerializableNode
    {
        public SerializableGeneratedReturnNode()
        {
        }

        public SerializableGeneratedReturnNode(GeneratedActionReturnNode node) : base(node)
        {
        }

        public GeneratedActionReturnNode ToGeneratedEntryNode(ActionGraph graph)
        {
            var entryNode = new GeneratedActionReturnNode
            {
                id = id,
                posX = posX,
                posY = posY
            };

            InitNode(entryNode, graph, null);
            return entryNode;
        }

        public override Node ToNode(ActionGraph graph)
        {
            return ToGeneratedEntryNode(graph);
        }
    }
}
