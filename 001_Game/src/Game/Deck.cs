/*
 * Keeps a player's deck as a master card reference plus one DeckItem per distinct card, identified
 * by card pool id and define id, with a copy count. Cards are added one at a time and merge into
 * an existing item with the same pool and define id. toDefRefArray expands the items back into one
 * entry per copy, optionally with the master card first, and the array constructor reads that
 * layout back. getCardPools gathers the distinct pool ids of the master card and all cards.
 */
using System.Collections.Generic;
using System.Linq;
using TouhouCardEngine;

namespace Game
{
    /// <summary>
    /// 玩家的卡组：角色卡与每种卡的张数
    /// </summary>
    public class Deck
    {
        public int id;
        public string name;
        public DefineReference masterCardRef;
        /// <summary>
        /// As long as cards go in through addCard, this holds at most one item per card, in the
        /// order each card first appeared.
        /// </summary>
        public List<DeckItem> cardList = new List<DeckItem>();

        public Deck()
        {
        }

        public Deck(DefineReference masterCardRef, IEnumerable<DefineReference> cards)
        {
            this.masterCardRef = masterCardRef;
            // Each reference goes through addCard, so duplicates merge: references A, B, A give
            // items A×2 and B×1.
            addCards(cards);
        }

        /// <summary>
        /// 从toDefRefArray(true)的结果构造，第一项是角色卡
        /// </summary>
        public Deck(DefineReference[] defRefs) : this(defRefs[0], defRefs.Skip(1))
        {
        }

        public void addCard(DefineReference cardRef)
        {
            // Items are matched by pool id and define id values, so two separate DefineReference
            // objects naming the same card count as one card.
            var item = findItem(cardRef.cardPoolId, cardRef.defineId);
            if (item != null)
                item.count++;
            else
                cardList.Add(new DeckItem(cardRef, 1));
        }

        public void addCards(IEnumerable<DefineReference> cardRefs)
        {
            foreach (var cardRef in cardRefs)
            {
                addCard(cardRef);
            }
        }

        /// <summary>
        /// 移除一张，张数为0时移除这一项
        /// </summary>
        public void removeCard(DeckItem item)
        {
            item.count--;
            if (item.count <= 0)
                cardList.Remove(item);
        }

        public int getCardCount()
        {
            return cardList.Sum(i => i.count);
        }

        public int getCardCount(long cardPoolId, int defineId)
        {
            // A card the deck doesn't hold gives 0.
            return findItem(cardPoolId, defineId)?.count ?? 0;
        }

        /// <summary>
        /// 角色卡与卡组中的卡所在的卡池，不重复
        /// </summary>
        public long[] getCardPools()
        {
            var refs = cardList.Select(i => i.cardRef);
            // The master card's pool is included only when a master card is set.
            if (masterCardRef != null)
                refs = refs.Prepend(masterCardRef);
            return refs.Select(r => r.cardPoolId).Distinct().ToArray();
        }

        /// <summary>
        /// 每张卡一项，张数为n的卡重复n次；includeMaster时第一项是角色卡
        /// </summary>
        public DefineReference[] toDefRefArray(bool includeMaster)
        {
            var list = new List<DefineReference>();
            if (includeMaster)
                list.Add(masterCardRef);
            foreach (var item in cardList)
            {
                // An item with count 2 adds the same reference twice.
                for (int i = 0; i < item.count; i++)
                {
                    list.Add(item.cardRef);
                }
            }
            return list.ToArray();
        }

        private DeckItem findItem(long cardPoolId, int defineId)
        {
            return cardList.Find(i => i.cardRef.cardPoolId == cardPoolId && i.cardRef.defineId == defineId);
        }
    }
}
