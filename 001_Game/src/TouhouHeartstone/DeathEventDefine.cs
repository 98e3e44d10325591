/*
 * Declares the death event, which holds only the dying card, with its log name and the template
 * used to describe it.
 */
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Cards die or are destroyed.
    /// </summary>
    public class DeathEventDefine : THHEventDefine
    {
        public DeathEventDefine()
        {
            setVariables(var<Card>(VAR_CARD));
        }
        protected override string template => "{1}死亡了";
        protected override string logName => "死亡";
    }
}
