/*
 * Defines the event of a player revealing a card, with a flag that says whether to play an
 * animation.
 */
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A card is revealed.
    /// </summary>
    public class RevealEventDefine : THHEventDefine
    {
        public const string VAR_PLAY_ANIMATION = "播放动画";
        public RevealEventDefine()
        {
            setVariables(var<Player>(VAR_PLAYER), var<Card>(VAR_CARD), var<bool>(VAR_PLAY_ANIMATION));
        }
        protected override string template => "{0}揭示了{1}";
        protected override string logName => "揭示";
    }
}
