using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TouhouCardEngine
{
    /// <summary>
    /// A card of the running game: its id, its define, where it is, its buffs and its own
    /// properties.
    /// </summary>
    public class Card : ICardData
    {
        public Card(int id, CardDefine define)
        {
            this.id = id;
            this.define = define;
        }
        public int id { get; }
        public CardDefine define { get; private set; }
        public Player owner { get; internal set; }
        public Pile pile { get; internal set; }

        #region Properties
        /// <summary>
        /// The card's own value of the property when it has one, otherwise its define's.
        /// </summary>
        public object getProp(CardEngine game, string propName)
        {
            if (propName == null)
                return null;
            if (_props.TryGetValue(propName, out var value))
                return value;
            return define?.getProp<object>(propName);
        }
        /// <summary>
        /// The property's value when it is a T, otherwise default(T).
        /// </summary>
        public T getProp<T>(CardEngine game, string propName)
        {
            if (getProp(game, propName) is T t)
                return t;
            return default;
        }
        /// <summary>
        /// Whether the player is kept from seeing that property of this card.
        /// </summary>
        public bool isPropInvisibleTo(string propName, Player player)
        {
            return _invisibleProps.Contains((propName, player));
        }
        public Task<EventArg> setPropInvisibleTo(CardEngine game, string propName, Player player, bool invisible)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// A copy of the card's own properties, for a snapshot.
        /// </summary>
        internal Dictionary<string, object> copyProps()
        {
            return new Dictionary<string, object>(_props);
        }
        #endregion

        #region Visibility
        public bool isCardVisibleTo(Player player)
        {
            return _visibleTo.Contains(player);
        }
        public Task<EventArg> setCardVisibleTo(CardEngine game, Player player, bool visible)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Buffs
        public Buff[] getBuffs()
        {
            return _buffs.ToArray();
        }
        public bool hasBuff(BuffDefine buffDefine)
        {
            return _buffs.Any(b => b.define == buffDefine);
        }
        #endregion

        public Task<EventArg> setDefine(CardEngine game, CardDefine define, bool isReset)
        {
            throw new NotImplementedException();
        }

        private readonly Dictionary<string, object> _props = new Dictionary<string, object>();
        private readonly HashSet<(string, Player)> _invisibleProps = new HashSet<(string, Player)>();
        private readonly HashSet<Player> _visibleTo = new HashSet<Player>();
        private readonly List<Buff> _buffs = new List<Buff>();
    }
}
