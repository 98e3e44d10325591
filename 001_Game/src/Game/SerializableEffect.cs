/*
 * Abstract base for stored effects: it holds the name, a proxied property dictionary and the
 * graph. Each subclass rebuilds its own effect type from the graph and then calls apply.
 */
using MessagePack;
using System.Collections.Generic;
using Tags;
using TouhouCardEngine;
using TouhouHeartstone;

namespace Game
{
    /// <summary>
    /// MessagePack writes these union tags into the data to pick the subclass, so changing a number
    /// breaks reading of effects that were already stored.
    /// </summary>
    [System.Serializable]
    [MessagePackObject]
    [Union(0, typeof(SerializablePassiveEffect))]
    [Union(1, typeof(SerializableActiveEffect))]
    [Union(2, typeof(SerializableEventEffect))]
    [Union(3, typeof(SerializableAuraEffect))]
    public abstract class SerializableEffect
    {
        [Key(0)]
        public string name;
        [Key(1)]
        public Dictionary<string, object> propDict;
        [Key(2)]
        public SerializableActionNodeGraph graph;
        public abstract GeneratedEffect Deserialize(INodeDefiner definer);

        public SerializableEffect() { }
        /// <summary>
        /// Properties go through SerializeHelper.ProxyPropDict, and a null effect.graph makes the
        /// graph constructor throw ArgumentNullException.
        /// </summary>
        public SerializableEffect(GeneratedEffect effect)
        {
            name = effect.name;
            propDict = SerializeHelper.ProxyPropDict(effect.propDict);
            graph = new SerializableActionNodeGraph(effect.graph);
        }
        /// <summary>
        /// Restores only the name and the unproxied properties, because the graph already went into
        /// the subclass's constructor.
        /// </summary>
        protected void apply(GeneratedEffect effect)
        {
            effect.name = name;
            effect.propDict = SerializeHelper.UnproxyPropDict(propDict);
        }
    }
}
