/*
 * Defines the event of a player's cards moving together, with the player and the moved cards as an
 * array.
 */
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Several cards move.
    /// </summary>
    public class MassMoveCardEventDefine : THHEventDefine
    {
        public const string VAR_MOVED_CARDS = "移动的卡牌";
        public MassMoveCardEventDefine()
        {
            setVariables(var<Player>(VAR_PLAYER), var<Card[]>(VAR_MOVED_CARDS));
        }
        protected override string logName => "群体移动卡牌";
    }
}
