using System;
using System.Linq;
using MessagePack;
using TouhouCardEngine;

namespace Game
{
    /// <summary>
    /// 可序列化动作节点。The ignored fields are the older layout, read only from old json files:
    /// inputs and branches there hold the ids of other nodes of the same list.
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class SerializableActionNode : SerializableNode
    {
        [Key(5)]
        public ActionReference defineRef;
        [IgnoreMember]
        public string defineName;
        [IgnoreMember, Obsolete]
        public SerializableActionValueRef[] inputs;
        [IgnoreMember, Obsolete]
        public object[] consts;
        [IgnoreMember, Obsolete]
        public int[] branches;

        public SerializableActionNode()
        {
        }

        public SerializableActionNode(ActionNode node) : base(node)
        {
            defineRef = node.defineRef;
            defineName = node.defineName;
        }

        public ActionNode ToActionNode(ActionGraph graph)
        {
            var node = new ActionNode()
            {
                id = id,
                posX = posX,
                posY = posY,
                defineRef = defineRef,
                defineName = defineName,
            };
            InitNode(node, graph, inputDefaultValues?.Select(dv => dv.deserialize()));
            return node;
        }

        public override Node ToNode(ActionGraph graph)
        {
            return ToActionNode(graph);
        }
    }
}
