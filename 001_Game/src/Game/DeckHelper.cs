/*
 * Expands a deck's card pools into the full set it needs, adding each pool's transitive
 * dependencies from CardManager; a HashSet drops duplicates.
 */
using System.Collections.Generic;
using System.Linq;
using TouhouHeartstone;

namespace Game
{
	public static class DeckHelper
	{
		public static long[] getFullCardPools(this Deck deck, CardManager cardManager)
		{
			var pools = deck.getCardPools();
			HashSet<long> fullPoolSet = new HashSet<long>();
			foreach (var poolId in pools)
			{
				fullPoolSet.Add(poolId);
				foreach (var pool in poolId.GetCardPoolDependencies(cardManager))
				{
					fullPoolSet.Add(pool);
				}
			}
			return fullPoolSet.ToArray();
		}
	}
}
