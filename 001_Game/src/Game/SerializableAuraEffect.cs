/*
 * Stores a GeneratedAura as union case 3 of SerializableEffect and rebuilds it. The stored graph
 * is turned into an ActionGraph with the given node definer, and apply then copies the name and
 * properties onto the new aura.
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
    public class SerializableAuraEffect : SerializableEffect
    {
        public SerializableAuraEffect() : base() { }
        public SerializableAuraEffect(GeneratedAura effect) : base(effect) { }

        public override GeneratedEffect Deserialize(TouhouCardEngine.INodeDefiner nodeDefiner)
        {
            var effect = new GeneratedAura(graph.toActionGraph(nodeDefiner));

            apply(effect);

            return effect;
        }
    }
}
