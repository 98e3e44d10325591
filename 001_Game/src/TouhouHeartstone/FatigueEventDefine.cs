/*
 * Declares the fatigue event with the player and the damage amount. Like the damage event, the
 * value it reports is the damage amount, or null when no event arg is given.
 */
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A player takes fatigue damage.
    /// </summary>
    public class FatigueEventDefine : THHEventDefine
    {
        public const string VAR_DAMAGE = "伤害值";
        public FatigueEventDefine()
        {
            setVariables(var<Player>(VAR_PLAYER), var<int>(VAR_DAMAGE));
        }
        protected override string template => "{0}受到了{3}点疲劳伤害";
        protected override string logName => "疲劳";
        protected override object getValue(EventArg eventArg) => eventArg?.getVar(VAR_DAMAGE);
    }
}
