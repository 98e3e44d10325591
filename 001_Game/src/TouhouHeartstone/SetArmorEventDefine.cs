/*
 * Defines the armor-change event of a card, which keeps both the old armor value and the new one.
 */
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// The armor of a card changes.
    /// </summary>
    public class SetArmorEventDefine : THHEventDefine
    {
        public const string VAR_OLD_VALUE = "原值";
        public SetArmorEventDefine()
        {
            // Both values are kept, so the size of the change can be worked out from the event.
            setVariables(var<Card>(VAR_CARD), var<int>(VAR_OLD_VALUE), var<int>(VAR_VALUE));
        }
        protected override string template => "{1}的护甲变为{3}";
        protected override string logName => "护甲改变";
    }
}
