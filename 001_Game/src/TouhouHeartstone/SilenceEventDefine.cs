/*
 * Defines the seal (silence) event of a single card, which carries only that card.
 */
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Cards are sealed (silenced).
    /// </summary>
    public class SilenceEventDefine : THHEventDefine
    {
        public SilenceEventDefine()
        {
            setVariables(var<Card>(VAR_CARD));
        }
        protected override string template => "{1}被封印了";
        protected override string logName => "封印";
    }
}
