using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TouhouCardEngine
{
    /// <summary>
    /// A buff added to a card: an instance of a buff define, with its own properties.
    /// </summary>
    public class Buff : IBuff
    {
        public Buff(int instanceID, BuffDefine define)
        {
            this.instanceID = instanceID;
            this.define = define;
            if (define is GeneratedBuffDefine generated)
            {
                foreach (var prop in generated.propDict)
                    _props[prop.Key] = prop.Value;
            }
            // A modifier that reads a buff property starts from the modifier's own value.
            foreach (var modifier in getPropModifiers())
            {
                if (modifier.relatedPropName != null && !_props.ContainsKey(modifier.relatedPropName))
                {
                    if (modifier is PropModifier<int> i)
                        _props[modifier.relatedPropName] = i.defaultValue;
                    else if (modifier is PropModifier<object> o)
                        _props[modifier.relatedPropName] = o.defaultValue;
                }
            }
        }
        /// <summary>
        /// Tells apart two buffs of the same define on one card.
        /// </summary>
        public int instanceID { get; }
        public BuffDefine define { get; }
        /// <summary>
        /// The card the buff is on, or null.
        /// </summary>
        public Card card { get; internal set; }
        public IEnumerable<Effect> getEffects()
        {
            return define is GeneratedBuffDefine generated ? generated.effectList : Enumerable.Empty<Effect>();
        }
        internal IEnumerable<PropModifier> getPropModifiers()
        {
            return define is GeneratedBuffDefine generated ? generated.propModifierList : Enumerable.Empty<PropModifier>();
        }
        /// <summary>
        /// The property's value, or null when it is not set.
        /// </summary>
        public object getProp(string propName)
        {
            if (propName != null && _props.TryGetValue(propName, out var value))
                return value;
            return null;
        }
        internal void setPropValue(string propName, object value)
        {
            _props[propName] = value;
        }
        public bool isPropInvisibleTo(string propName, Player player)
        {
            return _invisibleProps.Contains((propName, player));
        }
        public Task<EventArg> setPropInvisibleTo(CardEngine game, string propName, Player player, bool invisible)
        {
            return game.doEvent<ChangeBuffPropVisibilityEventDefine>(arg =>
            {
                if (arg.getVar<bool>(ChangeBuffPropVisibilityEventDefine.VAR_INVISIBLE))
                    _invisibleProps.Add((propName, player));
                else
                    _invisibleProps.Remove((propName, player));
                return Task.CompletedTask;
            }, (ChangeBuffPropVisibilityEventDefine.VAR_BUFF, this), (ChangeBuffPropVisibilityEventDefine.VAR_PROP_NAME, propName),
            (ChangeBuffPropVisibilityEventDefine.VAR_PLAYER, player), (ChangeBuffPropVisibilityEventDefine.VAR_INVISIBLE, invisible));
        }
        public override string ToString() => $"Buff({instanceID},{define})";

        private readonly Dictionary<string, object> _props = new Dictionary<string, object>();
        private readonly HashSet<(string, Player)> _invisibleProps = new HashSet<(string, Player)>();
    }
}
