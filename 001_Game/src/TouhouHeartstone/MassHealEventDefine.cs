/*
 * Defines the event of one source healing several cards by one shared amount.
 */
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Several cards are healed.
    /// </summary>
    public class MassHealEventDefine : THHEventDefine
    {
        public const string VAR_HEAL_SOURCE = "治疗来源";
        public MassHealEventDefine()
        {
            // Unlike the single heal event, this event keeps no actually-healed amount.
            setVariables(var<Card[]>(VAR_CARD), var<Card>(VAR_HEAL_SOURCE), var<int>(VAR_VALUE));
        }
        protected override string logName => "群体治疗";
    }
}
