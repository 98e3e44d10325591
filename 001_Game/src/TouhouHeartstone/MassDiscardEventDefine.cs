/*
 * Defines the event of discarding several cards, which carries only the cards as an array.
 */
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Several cards are discarded.
    /// </summary>
    public class MassDiscardEventDefine : THHEventDefine
    {
        public MassDiscardEventDefine()
        {
            setVariables(var<Card[]>(VAR_CARD));
        }
        protected override string logName => "群体弃牌";
    }
}
