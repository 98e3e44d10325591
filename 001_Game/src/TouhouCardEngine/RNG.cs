using System;

namespace TouhouCardEngine
{
    /// <summary>
    /// A seeded random number generator (xorshift32): the same seed gives the same numbers on
    /// every machine, and its state can be saved and restored.
    /// </summary>
    public class RNG
    {
        public RNG(int seed)
        {
            // xorshift must not start from 0.
            state = seed != 0 ? (uint)seed : 0x9E3779B9u;
        }
        /// <summary>
        /// A number from 0 to int.MaxValue.
        /// </summary>
        public int next()
        {
            state ^= state << 13;
            state ^= state >> 17;
            state ^= state << 5;
            return (int)(state & int.MaxValue);
        }
        /// <summary>
        /// A number from min to max, both included.
        /// </summary>
        public int next(int min, int max)
        {
            if (max < min)
                throw new ArgumentOutOfRangeException(nameof(max), $"{max} is less than {min}");
            long range = (long)max - min + 1;
            return (int)(min + next() % range);
        }

        internal uint state { get; set; }
    }
}
