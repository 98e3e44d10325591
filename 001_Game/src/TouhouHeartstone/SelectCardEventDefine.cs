using System.Linq;
using System.Threading.Tasks;
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A player chooses one of some cards.
    /// </summary>
    public class SelectCardEventDefine : THHEventDefine
    {
        public const string VAR_SELECTED = "所选卡牌";
        public const string VAR_REVEALED = "明牌";
        public SelectCardEventDefine()
        {
            setVariables(var<Player>(VAR_PLAYER), var<Card[]>(VAR_CARD), var<Card>(VAR_SELECTED), var<bool>(VAR_REVEALED));
        }
        protected override string logName => "选择卡牌";
        /// <summary>
        /// The player chooses one of count cards taken at random among the cards (all of them when
        /// count is not less than their number nor more than 0).
        /// </summary>
        public static Task<EventArg> doEvent(CardEngine game, Player player, Card[] cards, int count)
        {
            cards = cards?.Where(c => c != null).ToArray() ?? new Card[0];
            if (count > 0 && count < cards.Length)
                cards = cards.randomTake(game, count).ToArray();
            return game.doEvent<SelectCardEventDefine>(async arg =>
            {
                var options = arg.getVar<Card[]>(VAR_CARD);
                if (options.Length == 0 || player == null)
                    return;
                var request = new DiscoverRequest() { playersId = new[] { player.id }, cardIdArray = options.Select(c => c.id).ToArray() };
                var response = await THHGame.askRequest(game, request, THHGame.getRequestTimeout(game));
                arg.setVar(VAR_SELECTED, game.getCard((response as DiscoverResponse)?.cardId ?? 0));
            }, (VAR_PLAYER, player), (VAR_CARD, cards), (VAR_SELECTED, null), (VAR_REVEALED, false));
        }
    }
}
