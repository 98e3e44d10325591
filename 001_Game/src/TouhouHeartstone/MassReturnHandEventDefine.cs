/*
 * Defines the event of several of a player's cards returning to the hand, with the player and the
 * moved cards as an array.
 */
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Several cards return to the hand.
    /// </summary>
    public class MassReturnHandEventDefine : THHEventDefine
    {
        public const string VAR_MOVED_CARDS = "移动的卡牌";
        public MassReturnHandEventDefine()
        {
            setVariables(var<Player>(VAR_PLAYER), var<Card[]>(VAR_MOVED_CARDS));
        }
        protected override string logName => "群体移回手牌";
    }
}
