/*
 * Defines the event of adding one buff define to several cards, with the target cards, the define
 * and the buffs that result.
 */
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A buff is added to several cards.
    /// </summary>
    public class MassAddBuffEventDefine : THHEventDefine
    {
        public const string VAR_BUFF_DEFINE = "增益定义";
        public const string VAR_BUFFS = "增益";
        public MassAddBuffEventDefine()
        {
            // Cards and buffs are both arrays, while the define is a single one for all targets.
            setVariables(var<Card[]>(VAR_CARD), var<BuffDefine>(VAR_BUFF_DEFINE), var<Buff[]>(VAR_BUFFS));
        }
        protected override string logName => "群体添加增益";
    }
}
