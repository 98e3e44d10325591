/*
 * Pairs one card reference with the number of copies a Deck holds; Deck changes count in place.
 */
using TouhouCardEngine;

namespace Game
{
    /// <summary>
    /// 卡组中的一种卡与它的张数
    /// </summary>
    public class DeckItem
    {
        public DefineReference cardRef;
        public int count;

        public DeckItem(DefineReference cardRef, int count)
        {
            this.cardRef = cardRef;
            this.count = count;
        }
    }
}
