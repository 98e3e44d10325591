/*
 * Defines the faith-duel event, where a player's card is compared with the opponent's card and the
 * result is kept as a win flag. In descriptions, the player's card is the event's card and the
 * opponent's card is its only target.
 */
using Game;
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A faith duel: the players reveal cards and compare them.
    /// </summary>
    public class RevealDuelEventDefine : THHEventDefine
    {
        public const string VAR_SELF_CARD = "己方卡牌";
        public const string VAR_OPPONENT_CARD = "对方卡牌";
        public const string VAR_WIN = "是否胜利";
        public RevealDuelEventDefine()
        {
            setVariables(var<Player>(VAR_PLAYER), var<Card>(VAR_SELF_CARD), var<Card>(VAR_OPPONENT_CARD), var<bool>(VAR_WIN));
        }
        protected override string template => "{0}进行了信仰对决";
        protected override string logName => "信仰对决";
        public override DescribableCard getCard(CardEngine game, EventArg eventArg, Player viewer)
        {
            // When eventArg is null, this gives null and no lookup is made.
            var card = eventArg?.getVar<Card>(VAR_SELF_CARD);
            return card == null ? null : new DescribableCard(card);
        }
        public override DescribableCard[] getTargets(CardEngine game, EventArg eventArg, Player viewer)
        {
            var card = eventArg?.getVar<Card>(VAR_OPPONENT_CARD);
            // Gives an empty array, never null, when there is no opponent card, and one target
            // otherwise.
            return card == null ? new DescribableCard[0] : new[] { new DescribableCard(card) };
        }
    }
}
