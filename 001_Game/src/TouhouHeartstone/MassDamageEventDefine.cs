/*
 * Defines the event of one source dealing damage to several cards at once.
 */
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Several cards take damage.
    /// </summary>
    public class MassDamageEventDefine : THHEventDefine
    {
        public const string VAR_DAMAGE_SOURCE = "伤害来源";
        public const string VAR_DAMAGE = "伤害值";
        public MassDamageEventDefine()
        {
            // The damage is a single int that applies to every card in the array.
            setVariables(var<Card[]>(VAR_CARD), var<Card>(VAR_DAMAGE_SOURCE), var<int>(VAR_DAMAGE));
        }
        protected override string logName => "群体伤害";
    }
}
