/*
 * Stores a GeneratedActiveEffect as union case 1 of SerializableEffect and rebuilds it. The stored
 * graph is turned into an ActionGraph with the given definer, and apply then copies the name and
 * properties onto the new effect.
 */
using MessagePack;
using Tags;
using TouhouCardEngine;
using TouhouHeartstone;
using static Tags.ZoneTag.Deck;
using static Tags.ZoneTag.Graveyard;
using static Tags.ZoneTag.Library;
using static Tags.ZoneTag.Void;

namespace Game
{
    [System.Serializable]
    [MessagePackObject]
    public class SerializableActiveEffect : SerializableEffect
    {
        public SerializableActiveEffect() : base() { }
        public SerializableActiveEffect(GeneratedActiveEffect effect) : base(effect) { }

        public override GeneratedEffect Deserialize(INodeDefiner definer)
        {
            var effect = new GeneratedActiveEffect(graph.toActionGraph(definer));
            apply(effect);
            return effect;
        }
    }
}
