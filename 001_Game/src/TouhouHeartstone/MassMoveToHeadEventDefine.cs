using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Several cards move to the delay area.
    /// </summary>
    public class MassMoveToHeadEventDefine : THHEventDefine
    {
        public const string VAR_MOVED_CARDS = "移动的卡牌";
        public MassMoveToHeadEventDefine()
        {
            setVariables(var<Player>(VAR_PLAYER), var<Card[]>(VAR_MOVED_CARDS));
        }
        protected override string logName => "群体移动至延迟区";
    }
}
