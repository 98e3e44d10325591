using System;
using System.Collections.Generic;
using TouhouCardEngine.Histories;

namespace TouhouCardEngine
{
    /// <summary>
    /// A copy of a card as it was at one moment: its define, owner, pile, position in the pile, its
    /// own properties and its buffs. Later changes of the card don't change the snapshot; the
    /// game's history can revert it to an earlier moment.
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
            _buffs = new List<Buff>(card.getBuffs());
        }
        /// <summary>
        /// The card this is a snapshot of.
        /// </summary>
        public Card card { get; }
        public int id { get; }
        public CardDefine define { get; private set; }
        public Player owner { get; private set; }
        public Pile pile { get; private set; }
        /// <summary>
        /// Index of the card in its pile, -1 when it was in no pile.
        /// </summary>
        public int position { get; private set; }
        public Buff[] getBuffs() => _buffs.ToArray();
        /// <summary>
        /// The card's own value of the property at that moment when it had one, otherwise its
        /// define's, changed by the modifiers of the buffs it had.
        /// </summary>
        public object getProp(CardEngine game, string propName)
        {
            return PropModifierHelper.getProp(define, _props, _buffs, propName);
        }
        public T getProp<T>(CardEngine game, string propName)
        {
            if (getProp(game, propName) is T t)
                return t;
            return default;
        }

        #region Revert
        internal void revertProp(string propName, bool hadValue, object oldValue)
        {
            if (hadValue)
                _props[propName] = oldValue;
            else
                _props.Remove(propName);
        }
        internal void revertPile(Pile oldPile, int oldPosition, Player oldOwner)
        {
            pile = oldPile;
            position = oldPosition;
            owner = oldOwner;
        }
        internal void revertDefine(CardDefine oldDefine)
        {
            define = oldDefine;
        }
        internal void revertBuff(Buff buff, bool added, int index)
        {
            if (added)
                _buffs.Remove(buff);
            else
                _buffs.Insert(Math.Min(index, _buffs.Count), buff);
        }
        #endregion

        private readonly Dictionary<string, object> _props;
        private readonly List<Buff> _buffs;
    }
}
