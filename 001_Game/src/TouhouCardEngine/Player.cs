using System;
using System.Collections.Generic;
using System.Linq;

namespace TouhouCardEngine
{
    /// <summary>
    /// A player of the running game: its id, its named piles and its properties.
    /// </summary>
    public class Player
    {
        public Player(int id)
        {
            this.id = id;
        }
        public int id { get; }
        /// <summary>
        /// The player's pile named "Deck", or null.
        /// </summary>
        public Pile deck => getPile("Deck");
        /// <summary>
        /// The first pile with that name, or null.
        /// </summary>
        public Pile getPile(string name)
        {
            return _piles.FirstOrDefault(p => p.name == name);
        }
        /// <summary>
        /// Gives the pile to this player. A pile with the same name as one the player has is
        /// refused.
        /// </summary>
        public void addPile(CardEngine game, Pile pile)
        {
            if (pile == null)
                throw new ArgumentNullException(nameof(pile));
            if (getPile(pile.name) != null)
                throw new InvalidOperationException($"player {id} already has a pile named {pile.name}");
            pile.owner = this;
            _piles.Add(pile);
        }
        /// <summary>
        /// The property's value, or null when it is not set.
        /// </summary>
        internal IEnumerable<Pile> getPiles() => _piles;
        internal bool removePile(Pile pile)
        {
            return _piles.Remove(pile);
        }
        public override string ToString() => $"Player({id})";
        public object getProp(string propName)
        {
            if (propName != null && _props.TryGetValue(propName, out var value))
                return value;
            return null;
        }
        public void setProp(CardEngine game, string propName, object value)
        {
            _props[propName] = value;
        }

        private readonly List<Pile> _piles = new List<Pile>();
        private readonly Dictionary<string, object> _props = new Dictionary<string, object>();
    }
}
