/*
 * Records where a node with an obsolete action sits: which kind of define contains it, and that
 * define's id. It is built through one factory per kind, and each factory sets the kind and passes
 * its argument through unchanged.
 */
namespace Game
{
    /// <summary>
    /// 节点存在过期动作信息
    /// </summary>
    public struct ObsoleteNodeHintInfo
    {
        /// <summary>
        /// 节点在卡牌效果中
        /// </summary>
        public static ObsoleteNodeHintInfo card(int cardId)
        {
            // Each factory sets both fields, so a default-constructed value is left with type 0
            // and defineId 0, which no factory call itself produces unless passed id 0.
            return new ObsoleteNodeHintInfo()
            {
                type = ObsoleteNodeHintType.Card,
                defineId = cardId,
            };
        }

        /// <summary>
        /// 节点在BUFF效果中
        /// </summary>
        public static ObsoleteNodeHintInfo buff(int buffId)
        {
            return new ObsoleteNodeHintInfo()
            {
                type = ObsoleteNodeHintType.Buff,
                defineId = buffId,
            };
        }

        /// <summary>
        /// 节点在自定义动作中
        /// </summary>
        public static ObsoleteNodeHintInfo action(int actionId)
        {
            return new ObsoleteNodeHintInfo()
            {
                type = ObsoleteNodeHintType.Action,
                defineId = actionId,
            };
        }

        /// <summary>
        /// 节点在自定义规则中
        /// </summary>
        public static ObsoleteNodeHintInfo rule(int ruleId)
        {
            return new ObsoleteNodeHintInfo()
            {
                type = ObsoleteNodeHintType.Rule,
                defineId = ruleId,
            };
        }

        /// <summary>
        /// 定义类型
        /// </summary>
        public ObsoleteNodeHintType type;
        
        /// <summary>
        /// 定义ID
        /// </summary>
        public int defineId;
    }
}
