using System;
using System.Collections.Generic;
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
        }
        /// <summary>
        /// Tells apart two buffs of the same define on one card.
        /// </summary>
        public int instanceID { get; }
        public BuffDefine define { get; }
        public IEnumerable<Effect> getEffects()
        {
            throw new NotImplementedException();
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
        public bool isPropInvisibleTo(string propName, Player player)
        {
            return _invisibleProps.Contains((propName, player));
        }
        public Task<EventArg> setPropInvisibleTo(CardEngine game, string propName, Player player, bool invisible)
        {
            throw new NotImplementedException();
        }

        private readonly Dictionary<string, object> _props = new Dictionary<string, object>();
        private readonly HashSet<(string, Player)> _invisibleProps = new HashSet<(string, Player)>();
    }
}
