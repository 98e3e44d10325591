/*
 * Defines the shackle event, which carries only the shackled card.
 */
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A card is shackled.
    /// </summary>
    public class ShackleEventDefine : THHEventDefine
    {
        public ShackleEventDefine()
        {
            setVariables(var<Card>(VAR_CARD));
        }
        protected override string template => "{1}被禁锢了";
        protected override string logName => "禁锢";
    }
}
