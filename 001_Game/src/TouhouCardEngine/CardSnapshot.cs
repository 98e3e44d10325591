using System;
using System.Collections.Generic;
using TouhouCardEngine.Histories;

namespace TouhouCardEngine
{
    /// <summary>
    /// A copy of a card as it was at one moment: its define, owner, pile, position in the pile and
    /// its own properties. Later changes of the card don't change the snapshot.
    /// </summary>
    public class CardSnapshot : ICardData, IChangeable
    {
        public CardSnapshot(Card card)
        {
            this.card = card ?? throw new ArgumentNullException(nameof(card));
            id = card.id;
            define = card.define;
            owner = card.owner;
            pile = card.pile;
            position = pile != null ? pile.indexOf(card) : -1;
            _props = card.copyProps();
        }
        /// <summary>
        /// The card this is a snapshot of.
        /// </summary>
        public Card card { get; }
        public int id { get; }
        public CardDefine define { get; }
        public Player owner { get; }
        public Pile pile { get; }
        /// <summary>
        /// Index of the card in its pile, -1 when it was in no pile.
        /// </summary>
        public int position { get; }
        /// <summary>
        /// The card's own value of the property at that moment when it had one, otherwise its
        /// define's.
        /// </summary>
        public object getProp(CardEngine game, string propName)
        {
            if (propName == null)
                return null;
            if (_props.TryGetValue(propName, out var value))
                return value;
            return define?.getProp<object>(propName);
        }
        public T getProp<T>(CardEngine game, string propName)
        {
            if (getProp(game, propName) is T t)
                return t;
            return default;
        }

        private readonly Dictionary<string, object> _props;
    }
}
