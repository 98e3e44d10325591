/*
 * Defines the trap-trigger event, which carries only the triggered card.
 */
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A trap triggers.
    /// </summary>
    public class SecretTriggerEventDefine : THHEventDefine
    {
        public SecretTriggerEventDefine()
        {
            setVariables(var<Card>(VAR_CARD));
        }
        /// <summary>
        /// The template has placeholders for arguments that the base class supplies.
        /// </summary>
        protected override string template => "{1}被触发了";
        protected override string logName => "陷阱触发";
    }
}
