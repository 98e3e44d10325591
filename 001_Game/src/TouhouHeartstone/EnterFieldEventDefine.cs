/*
 * Declares the event of a card entering a player's field, holding the player, the card and the int
 * position it takes there.
 */
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A card enters the field.
    /// </summary>
    public class EnterFieldEventDefine : THHEventDefine
    {
        public const string VAR_POSITION = "位置";
        public EnterFieldEventDefine()
        {
            setVariables(var<Player>(VAR_PLAYER), var<Card>(VAR_CARD), var<int>(VAR_POSITION));
        }
        protected override string template => "{1}进入了{0}的战场";
        protected override string logName => "入场";
    }
}
