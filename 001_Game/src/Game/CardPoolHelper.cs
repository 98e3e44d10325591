/*
 * Walks card-pool dependency graphs in both directions: it collects the pools a pool transitively
 * depends on, or the pools that transitively depend on it. Some methods take pool ids resolved
 * through a CardManager's local pool info. Others take CardPoolInfoPack values, matched against a
 * given set by reference comparison. Each walk uses a local recursive function and a HashSet of
 * results, and it expands a pool only when that pool is newly added to the set. The starting pool
 * appears in the result only if a cycle leads back to it, and results are arrays in no particular
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using TouhouCardEngine;
using TouhouCardEngine.Shared;

namespace Game
{
	public static class CardPoolHelper
	{
		public static long[] GetCardPoolDependencies(this long id, CardManager cardManager)
		{
			HashSet<long> dependencies = new HashSet<long>();

			void addCardPoolDeps(long poolId)
			{
				var pool = cardManager.getLocalCardPoolInfo(poolId);
				if (pool != null && pool.dependencyRefs != null)
				{
					foreach (CardPoolReference d in pool.dependencyRefs)
					{
						// Add returns false for an id already recorded, which stops cycles.
						// Example: starting at A, where A depends on B and B on A, B is added and
						// expanded, then A is added and expanded, then B is refused, giving {B,
						// A}.
						if (dependencies.Add(d.cardPoolId))
						{
							addCardPoolDeps(d.cardPoolId);
						}
					}
				}
			}
			addCardPoolDeps(id);

			return dependencies.ToArray();
		}

		public static long[] GetDependedCardPools(this long id, CardManager cardManager, IEnumerable<long> cardPoolFullSet)
		{
			HashSet<long> pools = new HashSet<long>();

			void addDependedCardPool(long poolId)
			{
				// Every newly found pool triggers a scan of the whole full set, and ids with no
				// local pool info are skipped.
				foreach (long d in cardPoolFullSet)
				{
					var pool = cardManager.getLocalCardPoolInfo(d);
					if (pool != null && pool.dependencyRefs != null)
					{
						// This is the reverse direction: a pool counts when one of its dependency
						// refs names the pool being expanded.
						if (pool.dependencyRefs.Any(p => p.cardPoolId == poolId))
						{
							if (pools.Add(d))
							{
								addDependedCardPool(d);
							}
						}
					}
				}
			}
			addDependedCardPool(id);

			return pools.ToArray();
		}

		public static CardPoolInfoPack[] GetDependencies(this CardPoolInfoPack pack, CardManager cardManager)
		{
			HashSet<CardPoolInfoPack> dependencies = new HashSet<CardPoolInfoPack>();

			void addCardPoolDeps(CardPoolInfoPack pool)
			{
				if (pool != null && pool.dependencies != null)
				{
					foreach (CardPoolReference d in pool.dependencies)
					{
						// Each reference is resolved through the manager and wrapped in a fresh
						// pack, so whether a pool seen before is recognised depends on how
						// CardPoolInfoPack compares for equality.
						var poolInfo = cardManager.getCardPoolInfo(d);
						if (poolInfo != null)
						{
							var p = poolInfo.ToCardPoolInfoPack();
							if (dependencies.Add(p))
							{
								addCardPoolDeps(p);
							}
						}
					}
				}
			}
			addCardPoolDeps(pack);

			return dependencies.ToArray();
		}

		public static CardPoolInfoPack[] GetDependenciesInSet(this CardPoolInfoPack pack, IEnumerable<CardPoolInfoPack> cardPoolFullSet)
		{
			HashSet<CardPoolInfoPack> dependencies = new HashSet<CardPoolInfoPack>();

			void addCardPoolDeps(CardPoolInfoPack pool)
			{
				if (pool != null && pool.dependencies != null)
				{
					foreach (var poolRef in pool.dependencies)
					{
						// Find pool info references
						var poolInfo = cardPoolFullSet.FirstOrDefault(p => CardPoolReferenceHelper.CompareCardPool(p, poolRef));
						// The first pack in the set that matches the reference is used, and
						// references with no match in the set are skipped.
						if (poolInfo != null)
						{
							if (dependencies.Add(poolInfo))
							{
								addCardPoolDeps(poolInfo);
							}
						}
					}
				}
			}
			addCardPoolDeps(pack);

			return dependencies.ToArray();
		}

		public static CardPoolInfoPack[] GetDependedCardPools(this CardPoolInfoPack pool, IEnumerable<CardPoolInfoPack> cardPoolFullSet)
		{
			HashSet<CardPoolInfoPack> pools = new HashSet<CardPoolInfoPack>();

			void addCardPoolDeps(CardPoolInfoPack poolPack)
			{
				foreach (var p in cardPoolFullSet)
				{
					// Detect dependencies
					if (p.dependencies != null && p.dependencies.Any(r => CardPoolReferenceHelper.CompareCardPool(poolPack, r)))
					{
						// Add circle detection
						if (pools.Contains(p))
						{
							continue;
						}

						if (pools.Add(p))
						{
							addCardPoolDeps(p);
						}
					}
				}
			}
			addCardPoolDeps(pool);

			return pools.ToArray();
		}

		public static CardPoolInfoPack[] GetDependencies(this IEnumerable<CardPoolInfoPack> pools, CardManager cardManager)
		{
			HashSet<CardPoolInfoPack> dependencies = new HashSet<CardPoolInfoPack>();
			// The result is the union of each pack's dependencies, with duplicates merged by the
			// set; the input packs themselves appear only if one depends on another.
			foreach (var pack in pools)
			{
				foreach (var p in pack.GetDependencies(cardManager))
				{
					dependencies.Add(p);
				}
			}

			return dependencies.ToArray();
		}

		public static CardPoolInfoPack ToCardPoolInfoPack(this CardPoolInfo info)
		{
			// A null dependencyRefs becomes an empty array, so the pack's dependencies are never
			// null.
			return new CardPoolInfoPack(info.cardPoolId, info.cardPoolNameKey, info.editTime, info.dependencyRefs ?? new CardPoolReference[] { });
		}
	}
}
