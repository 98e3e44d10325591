using System;
using System.Collections;
using System.Collections.Generic;

namespace TouhouCardEngine
{
    /// <summary>
    /// A named, ordered pile of cards owned by a player (hand, deck, field, grave...), with an
    /// optional capacity.
    /// </summary>
    public class Pile : IEnumerable<Card>
    {
        /// <summary>
        /// A capacity below 1 means the pile has no limit.
        /// </summary>
        public Pile(string name, int capacity = -1)
        {
            this.name = name;
            this.capacity = capacity;
        }
        public string name { get; }
        public int capacity { get; }
        public Player owner { get; internal set; }
        public int count => _cards.Count;
        public bool isFull => capacity > 0 && _cards.Count >= capacity;
        public Card this[int index] => _cards[index];
        /// <summary>
        /// The index of the card in the pile, -1 when it is not in it.
        /// </summary>
        public int indexOf(Card card)
        {
            return _cards.IndexOf(card);
        }
        /// <summary>
        /// Puts the card at the index (at the end when the index is out of range).
        /// </summary>
        internal void insertValue(int index, Card card)
        {
            if (index < 0 || index > _cards.Count)
                index = _cards.Count;
            _cards.Insert(index, card);
        }
        internal bool removeValue(Card card)
        {
            return _cards.Remove(card);
        }
        public override string ToString() => $"{owner?.id}.{name}";
        public IEnumerator<Card> GetEnumerator()
        {
            return _cards.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        /// <summary>
        /// The cards of the pile, in order, as a new array.
        /// </summary>
        public static implicit operator Card[](Pile pile)
        {
            return pile?._cards.ToArray();
        }

        private readonly List<Card> _cards = new List<Card>();
    }
}
