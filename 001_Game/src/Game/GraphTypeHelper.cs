/*
 * Holds a shared GraphEqualityComparer with no selector, and its init registers the five Game
 * parameter conversions with Flow so flows can convert between these types.
 */
using System.Collections.Generic;
using TouhouCardEngine;
using static Game.GraphEqualityComparer;

namespace Game
{
	public static class GraphTypeHelper
	{
		public static readonly IEqualityComparer<object> graphEqualityComparer = new GraphEqualityComparer();

		public static void init()
		{
			Flow.addConversion(new CardDefineConversion());
			Flow.addConversion(new BuffDefineConversion());
			Flow.addConversion(new EventReferenceConversion());
			Flow.addConversion(new NodeConstProxyConversion());
			Flow.addConversion(new CollectionConversion());
		}
	}
}
