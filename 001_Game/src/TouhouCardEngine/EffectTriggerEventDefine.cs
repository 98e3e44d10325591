using System;
using System.Threading.Tasks;

namespace TouhouCardEngine
{
    /// <summary>
    /// An effect of a card or of a buff is used.
    /// </summary>
    public class EffectTriggerEventDefine : EventDefine
    {
        /// <summary>
        /// Uses the effect without checking its trigger conditions.
        /// </summary>
        public static Task<EventArg> doEvent(CardEngine game, Card card, Buff buff, Effect effect, EventArg eventArg, Card[] targets)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Uses the effect when its trigger conditions are met; null otherwise.
        /// </summary>
        public static Task<EventArg> doEventIfValid(CardEngine game, Card card, Buff buff, Effect effect, EventArg eventArg, Card[] targets)
        {
            throw new NotImplementedException();
        }
    }
}
