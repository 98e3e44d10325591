/*
 * Defines the heal event: the healed card, the source of the heal, the amount asked for and the
 * amount actually restored.
 */
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Cards are healed.
    /// </summary>
    public class HealEventDefine : THHEventDefine
    {
        public const string VAR_HEAL_SOURCE = "治疗来源";
        /// <summary>
        /// Kept as its own variable beside VAR_VALUE, so the two amounts are stored apart.
        /// </summary>
        public const string VAR_HEALED = "实际治疗值";
        public HealEventDefine()
        {
            setVariables(var<Card>(VAR_CARD), var<Card>(VAR_HEAL_SOURCE), var<int>(VAR_VALUE), var<int>(VAR_HEALED));
        }
        protected override string template => "{1}恢复了{3}点生命值";
        protected override string logName => "治疗";
    }
}
