/*
 * Declares the card-use event: the player, the card, a position and a target array.
 */
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A player uses a card.
    /// </summary>
    public class UseEventDefine : THHEventDefine
    {
        /// <summary>
        /// Key under which the position variable is stored and read.
        /// </summary>
        public const string VAR_POSITION = "位置";
        public UseEventDefine()
        {
            setVariables(var<Player>(VAR_PLAYER), var<Card>(VAR_CARD), var<int>(VAR_POSITION), var<Card[]>(VAR_TARGETS));
        }
        protected override string template => "{0}使用了{1}";
        protected override string logName => "使用卡牌";
    }
}
