using System;
using System.Linq;
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// Asks the players to choose which of their starting cards they replace.
    /// </summary>
    [Serializable]
    public class InitReplaceRequest : Request
    {
        internal override bool isValidResponse(int playerId, IResponse response) => response is InitReplaceResponse;
        /// <summary>
        /// Keeps the whole starting hand.
        /// </summary>
        internal override IResponse getDefaultResponse() => new InitReplaceResponse() { playerId = playersId.FirstOrDefault(), cardsId = new int[0] };
    }

    /// <summary>
    /// Asks the players to choose one of some cards (by id) or card defines (by reference).
    /// </summary>
    [Serializable]
    public class DiscoverRequest : Request
    {
        public string title { get; set; }
        public int[] cardIdArray { get; set; }
        /// <summary>
        /// When set, the choice is among card defines rather than cards.
        /// </summary>
        public DefineReference[] cardRefArray { get; set; }
        internal override bool isValidResponse(int playerId, IResponse response)
        {
            if (!(response is DiscoverResponse discover))
                return false;
            return cardRefArray != null ? cardRefArray.Contains(discover.cardDefRef) : cardIdArray?.Contains(discover.cardId) == true;
        }
        /// <summary>
        /// Chooses the first card.
        /// </summary>
        internal override IResponse getDefaultResponse() => new DiscoverResponse()
        {
            playerId = playersId.FirstOrDefault(),
            cardId = cardIdArray?.FirstOrDefault() ?? 0,
            cardDefRef = cardRefArray?.FirstOrDefault(),
        };
    }

    /// <summary>
    /// Asks, during a turn, the current player what it does (use a card, attack, end the turn or
    /// surrender); the other players may only surrender.
    /// </summary>
    [Serializable]
    public class FreeActRequest : Request
    {
        public int currentPlayerId { get; set; }
        internal override bool isValidResponse(int playerId, IResponse response)
        {
            if (response is SurrenderResponse)
                return true;
            return playerId == currentPlayerId && (response is UseResponse || response is AttackResponse || response is TurnEndResponse);
        }
        /// <summary>
        /// Ends the turn.
        /// </summary>
        internal override IResponse getDefaultResponse() => new TurnEndResponse() { playerId = currentPlayerId };
    }
}
