using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Game;
using TouhouCardEngine;
using TouhouCardEngine.Shared;

namespace UI
{
    /// <summary>
    /// What a row of a deck's card list shows.
    /// </summary>
    public struct DeckCardViewData
    {
        public string name;
        public string cost;
        public int count;
        public Sprite image;

        /// <summary>
        /// Makes the rows of a deck's card list, in the order the list shows them, reading the
        /// cards from the given card-pool set (the local card pools when null). A null deck gives
        /// no rows.
        /// </summary>
        public static async Task<DeckCardViewData[]> fromDeck(Deck deck, MainManager game, IEnumerable<ICardPoolReference> poolSet = null)
        {
            if (deck == null)
                return Array.Empty<DeckCardViewData>();
            var items = poolSet == null ? await game.card.orderDeckItemsByLocalPools(deck.cardList) :
                await game.card.orderDeckItemsByPoolsInEnv(deck.cardList, poolSet);
            var rows = new DeckCardViewData[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                var cardRef = items[i].cardRef;
                var poolRef = poolSet == null ? game.card.getLocalCardPoolReference(cardRef.cardPoolId) :
                    game.card.getCardPoolReferenceInEnv(cardRef.cardPoolId, poolSet);
                var card = game.card.getCardDefine(poolRef, cardRef.defineId);
                rows[i] = new DeckCardViewData
                {
                    name = game.card.getCardName(poolRef, cardRef.defineId),
                    cost = card != null ? card.getCost().ToString() : "?",
                    count = items[i].count,
                    image = await game.card.loadCardImage(poolRef, cardRef.defineId),
                };
            }
            return rows;
        }
    }
}
