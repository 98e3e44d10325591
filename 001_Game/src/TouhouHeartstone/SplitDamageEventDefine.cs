/*
 * Defines the event of a source's damage being split among several cards, with the cards, the
 * source and the damage value.
 */
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Damage is split among cards.
    /// </summary>
    public class SplitDamageEventDefine : THHEventDefine
    {
        public const string VAR_DAMAGE_SOURCE = "伤害来源";
        public const string VAR_DAMAGE = "伤害值";
        public SplitDamageEventDefine()
        {
            setVariables(var<Card[]>(VAR_CARD), var<Card>(VAR_DAMAGE_SOURCE), var<int>(VAR_DAMAGE));
        }
        protected override string logName => "分配伤害";
    }
}
