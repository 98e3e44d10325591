using System;
using System.Collections.Generic;
using System.Linq;

namespace TouhouCardEngine
{
    /// <summary>
    /// Random picks from collections, drawing on a seeded <see cref="RNG"/> or on a game's random
    /// numbers, so that they can be replayed.
    /// </summary>
    public static class RandomExtension
    {
        /// <summary>
        /// One element at random, or default(T) when there is none.
        /// </summary>
        public static T random<T>(this IEnumerable<T> collection, RNG rng)
        {
            return random(collection, (min, max) => rng.next(min, max));
        }
        public static T random<T>(this IEnumerable<T> collection, CardEngine game)
        {
            return random(collection, game.randomInt);
        }
        /// <summary>
        /// That many different elements at random, in random order; all of them when there are
        /// fewer.
        /// </summary>
        public static IEnumerable<T> randomTake<T>(this IEnumerable<T> collection, RNG rng, int count)
        {
            return randomTake(collection, (min, max) => rng.next(min, max), count);
        }
        public static IEnumerable<T> randomTake<T>(this IEnumerable<T> collection, CardEngine game, int count)
        {
            return randomTake(collection, game.randomInt, count);
        }
        /// <summary>
        /// All the elements in random order.
        /// </summary>
        public static IEnumerable<T> shuffle<T>(this IEnumerable<T> collection, CardEngine game)
        {
            var list = collection.ToList();
            return randomTake(list, game.randomInt, list.Count);
        }

        static T random<T>(IEnumerable<T> collection, Func<int, int, int> randomInt)
        {
            var list = collection as IList<T> ?? collection.ToList();
            if (list.Count == 0)
                return default;
            return list[randomInt(0, list.Count - 1)];
        }
        static IEnumerable<T> randomTake<T>(IEnumerable<T> collection, Func<int, int, int> randomInt, int count)
        {
            // A partial Fisher-Yates shuffle: the first count places get random elements.
            var list = collection.ToList();
            count = Math.Min(Math.Max(count, 0), list.Count);
            for (int i = 0; i < count; i++)
            {
                int j = randomInt(i, list.Count - 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
            return list.Take(count).ToArray();
        }
    }
}
