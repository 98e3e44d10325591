/*
 * Adds the game logic type under key 3 to the base rule logic fields. Deserialize builds a
 * GeneratedRuleGameLogic of that type and lets the base fill method copy the id, name and graph.
 */
using System;
using MessagePack;
using TouhouCardEngine;
using TouhouHeartstone;

namespace Game
{
    /// <summary>
    /// 可序列化的游戏规则逻辑
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class SerializableGeneratedRuleGameLogic : SerializableGeneratedRuleLogic
    {
        [Key(3)]
        public GameRuleLogicType logicType;

        public SerializableGeneratedRuleGameLogic()
        {
        }

        public SerializableGeneratedRuleGameLogic(GeneratedRuleGameLogic logic) : base(logic)
        {
            logicType = logic.logicType;
        }

        public override GeneratedRuleLogic Deserialize(INodeDefiner definer)
        {
            return fill(new GeneratedRuleGameLogic(logicType), definer);
        }
    }
}
