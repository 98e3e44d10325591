/*
 * Wraps a generated action entry node for MessagePack, storing only base node data.
 * ToGeneratedEntryNode rebuilds the node with the stored id and position and hands it to InitNode
 * without input defaults, and ToNode forwards to it.
 */
using System;
using MessagePack;
using TouhouCardEngine;
using TouhouHeartstone;

namespace Game
{
    [Serializable]
    [MessagePackObject]
    public class SerializableGeneratedEntryNode : SerializableNode
    {
        public SerializableGeneratedEntryNode()
        {
        }

        public SerializableGeneratedEntryNode(GeneratedActionEntryNode node) : base(node)
        {
        }

        public GeneratedActionEntryNode ToGeneratedEntryNode(ActionGraph graph)
        {
            var entryNode = new GeneratedActionEntryNode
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
