/*
 * Defines the event of several cards entering the field for a player, with the player and the
 * moved cards as an array.
 */
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Several cards enter the field.
    /// </summary>
    public class MassEnterFieldEventDefine : THHEventDefine
    {
        public const string VAR_MOVED_CARDS = "移动的卡牌";
        public MassEnterFieldEventDefine()
        {
            setVariables(var<Player>(VAR_PLAYER), var<Card[]>(VAR_MOVED_CARDS));
        }
        protected override string logName => "群体入场";
    }
}
