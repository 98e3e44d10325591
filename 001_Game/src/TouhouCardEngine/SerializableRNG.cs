using System;
using MessagePack;

namespace TouhouCardEngine
{
    /// <summary>
    /// The saved state of an <see cref="RNG"/>.
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class SerializableRNG
    {
        [Key(0)] public uint state;

        public SerializableRNG()
        {
        }
        public SerializableRNG(RNG rng)
        {
            state = rng.state;
        }
        /// <summary>
        /// A generator that goes on from the saved state.
        /// </summary>
        public RNG toRNG()
        {
            return new RNG(1) { state = state };
        }
    }
}
