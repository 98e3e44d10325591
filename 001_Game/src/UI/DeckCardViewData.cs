using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Game;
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
        public static Task<DeckCardViewData[]> fromDeck(Deck deck, MainManager game, IEnumerable<ICardPoolReference> poolSet = null)
        {
            throw new NotImplementedException();
        }
    }
}
