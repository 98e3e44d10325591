/*
 * Caches one CardDescriptor per card id, and UI code reads card state through it.
 * updateCardDescriptor refreshes an existing entry in place or creates one, while
 * getCardDescriptor only reads and returns null for cards never described. The token and keyword
 * caches used by the description helpers are declared here too.
 */
using System.Collections.Generic;
using TouhouCardEngine;
using Card = TouhouCardEngine.Card;
using TouhouCardEngine.Interfaces;
using UI;

namespace Game.BattleTable
{
    public partial class BattleTableManager
    {
        #region Card Descriptors

        private Dictionary<int, CardDescriptor> _descriptors = new Dictionary<int, CardDescriptor>();
        private Dictionary<CardDefine, CardDefine[]> _cardTokenDict = new Dictionary<CardDefine, CardDefine[]>();
        private Dictionary<CardDefine, string[]> _cardKeywordsDict = new Dictionary<CardDefine, string[]>();

        /// <summary>
        /// card must be non-null; only its id is read.
        /// </summary>
        public CardDescriptor getCardDescriptor(Card card)
        {
            return getCardDescriptor(card.id);
        }

        public CardDescriptor getCardDescriptor(int id)
        {
            if (_descriptors.TryGetValue(id, out CardDescriptor desc))
            {
                return desc;
            }

            return null;
        }

        public CardDescriptor updateCardDescriptor(ICardData cardData)
        {
            if (cardData == null)
            {
                return null;
            }

            if (_descriptors.TryGetValue(cardData.id, out CardDescriptor desc))
            {
                desc.Update(game, cardData);
                return desc;
            }

            desc = new CardDescriptor(game, cardData);
            _descriptors.Add(cardData.id, desc);
            return desc;
        }

        #endregion
    }
}
