using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A card is discarded from the hand.
    /// </summary>
    public class DiscardEventDefine : THHEventDefine
    {
        public DiscardEventDefine()
        {
            setVariables(var<Player>(VAR_PLAYER), var<Card>(VAR_CARD));
        }
        protected override string template => "{0}弃掉了{1}";
        protected override string logName => "弃牌";
    }
}
