using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TouhouCardEngine.Histories;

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
        /// The card's own value of the property when it has one, otherwise its define's, changed by
        /// the property modifiers of its buffs.
        /// </summary>
        public object getProp(CardEngine game, string propName)
        {
            return PropModifierHelper.getProp(define, _props, _buffs, propName);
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
        /// Sets the card's own value of the property, recording the change in the game's history.
        /// </summary>
        internal void setPropValue(CardEngine game, string propName, object value)
        {
            bool had = _props.TryGetValue(propName, out var old);
            game?.recordChange(new CardPropChange(this, propName, had, old));
            _props[propName] = value;
        }
        internal void clearProps(CardEngine game)
        {
            foreach (var name in _props.Keys.ToArray())
            {
                game?.recordChange(new CardPropChange(this, name, true, _props[name]));
                _props.Remove(name);
            }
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
            return game.doEvent<ChangeCardPropVisibilityEventDefine>(arg =>
            {
                if (arg.getVar<bool>(ChangeCardPropVisibilityEventDefine.VAR_INVISIBLE))
                    _invisibleProps.Add((propName, player));
                else
                    _invisibleProps.Remove((propName, player));
                return Task.CompletedTask;
            }, (ChangeCardPropVisibilityEventDefine.VAR_CARD, this), (ChangeCardPropVisibilityEventDefine.VAR_PROP_NAME, propName),
            (ChangeCardPropVisibilityEventDefine.VAR_PLAYER, player), (ChangeCardPropVisibilityEventDefine.VAR_INVISIBLE, invisible));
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
        internal void setVisibleValue(Player player, bool visible)
        {
            if (visible)
                _visibleTo.Add(player);
            else
                _visibleTo.Remove(player);
        }
        public Task<EventArg> setCardVisibleTo(CardEngine game, Player player, bool visible)
        {
            return game.doEvent<ChangeCardVisibilityEventDefine>(arg =>
            {
                if (arg.getVar<bool>(ChangeCardVisibilityEventDefine.VAR_VISIBLE))
                    _visibleTo.Add(player);
                else
                    _visibleTo.Remove(player);
                return Task.CompletedTask;
            }, (ChangeCardVisibilityEventDefine.VAR_CARD, this), (ChangeCardVisibilityEventDefine.VAR_PLAYER, player), (ChangeCardVisibilityEventDefine.VAR_VISIBLE, visible));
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
        internal void addBuffValue(CardEngine game, Buff buff)
        {
            game?.recordChange(new CardBuffChange(this, buff, true, _buffs.Count));
            buff.card = this;
            _buffs.Add(buff);
        }
        internal bool removeBuffValue(CardEngine game, Buff buff)
        {
            int index = _buffs.IndexOf(buff);
            if (index < 0)
                return false;
            game?.recordChange(new CardBuffChange(this, buff, false, index));
            _buffs.RemoveAt(index);
            return true;
        }
        #endregion

        #region Effects
        /// <summary>
        /// The effects of the define (unless the card is silenced) and of each buff, with the buff
        /// each belongs to.
        /// </summary>
        internal IEnumerable<BuffEffectPair> getEffectPairs(CardEngine game)
        {
            if (!getProp<bool>(game, "silence"))
            {
                foreach (var effect in define?.getEffects() ?? Array.Empty<Effect>())
                    yield return new BuffEffectPair(null, effect);
            }
            foreach (var buff in _buffs.ToArray())
            {
                foreach (var effect in buff.getEffects())
                    yield return new BuffEffectPair(buff, effect);
            }
        }
        /// <summary>
        /// The passive effects and auras active now, as the game last updated them.
        /// </summary>
        internal List<BuffEffectPair> activeEffects { get; } = new List<BuffEffectPair>();
        #endregion

        /// <summary>
        /// Turns the card into another define; a reset also clears its own properties and buffs.
        /// </summary>
        public Task<EventArg> setDefine(CardEngine game, CardDefine define, bool isReset)
        {
            return game.doEvent<SetCardDefineEventDefine>(async arg =>
            {
                var newDefine = arg.getVar<CardDefine>(SetCardDefineEventDefine.VAR_DEFINE);
                if (newDefine == null)
                    return;
                setDefineValue(game, newDefine);
                if (arg.getVar<bool>(SetCardDefineEventDefine.VAR_IS_RESET))
                {
                    clearProps(game);
                    foreach (var buff in getBuffs())
                        removeBuffValue(game, buff);
                }
                await game.updateCardEffects(this);
            }, (SetCardDefineEventDefine.VAR_CARD, this), (SetCardDefineEventDefine.VAR_DEFINE, define), (SetCardDefineEventDefine.VAR_IS_RESET, isReset));
        }
        internal void setDefineValue(CardEngine game, CardDefine define)
        {
            game?.recordChange(new CardDefineChange(this, this.define));
            this.define = define;
        }
        public override string ToString() => $"Card({id},{define})";

        private readonly Dictionary<string, object> _props = new Dictionary<string, object>();
        private readonly HashSet<(string, Player)> _invisibleProps = new HashSet<(string, Player)>();
        private readonly HashSet<Player> _visibleTo = new HashSet<Player>();
        private readonly List<Buff> _buffs = new List<Buff>();
    }
}
