/*
 * Declares the charge event of a card, holding the card and its value before and after the charge,
 * under its own log name.
 */
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A card is charged.
    /// </summary>
    public class BeChargedEventDefine : THHEventDefine
    {
        public const string VAR_OLD_VALUE = "原值";
        public BeChargedEventDefine()
        {
            setVariables(var<Card>(VAR_CARD), var<int>(VAR_OLD_VALUE), var<int>(VAR_VALUE));
        }
        protected override string logName => "蓄力";
    }
}
