/*
 * Declares the attack event's variables, the attacking card and its target, with the log name and
 * the text template that describes it.
 */
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A card attacks another.
    /// </summary>
    public class AttackEventDefine : THHEventDefine
    {
        public AttackEventDefine()
        {
            setVariables(var<Card>(VAR_CARD), var<Card>(VAR_TARGET));
        }
        protected override string template => "{0}的{1}攻击了{2}";
        protected override string logName => "攻击";
    }
}
