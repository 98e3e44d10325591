/*
 * Declares the damage event with the damaged card, the card that caused the damage and the damage
 * amount. The value it reports to its base class is the damage amount, or null when no event arg
 * is given.
 */
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Cards take damage.
    /// </summary>
    public class DamageEventDefine : THHEventDefine
    {
        public const string VAR_DAMAGE_SOURCE = "伤害来源";
        public const string VAR_DAMAGE = "伤害值";
        public DamageEventDefine()
        {
            setVariables(var<Card>(VAR_CARD), var<Card>(VAR_DAMAGE_SOURCE), var<int>(VAR_DAMAGE));
        }
        protected override string template => "{1}受到了{3}点伤害";
        protected override string logName => "伤害";
        protected override object getValue(EventArg eventArg) => eventArg?.getVar(VAR_DAMAGE);
    }
}
