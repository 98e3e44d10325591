/*
 * Serializes a game rule entry node as base node data plus its logic type under key 5.
 * ToActionNode passes id and logic type to the constructor, sets the position and finishes with
 * InitNode.
 */
using MessagePack;
using TouhouCardEngine;
using TouhouHeartstone;

namespace Game
{
    /// <summary>
    /// 可序列化游戏规则入口节点
    /// </summary>
    [MessagePackObject]
    public class SerializableGameRuleEntryNode : SerializableNode
    {
        [Key(5)] public GameRuleLogicType logicType;

        public SerializableGameRuleEntryNode()
        {
        }

        public SerializableGameRuleEntryNode(GameRuleEntryNode entryNode) : base(entryNode)
        {
            logicType = entryNode.logicType;
        }

        public GameRuleEntryNode ToActionNode(ActionGraph graph)
        {
            var entryNode = new GameRuleEntryNode(id, logicType)
            {
                posX = posX,
                posY = posY
            };
            // Null here means no input defaults are supplied.
            InitNode(entryNode, graph, null);

            return entryNode;
        }

        public override Node ToNode(ActionGraph graph)
        {
            return ToActionNode(graph);
        }
    }
}
