/*
 * Converts the engine's typed collections of pile names, keywords, card tags and card references
 * into other flow parameter types. canConvert and convert test the target type in the same order:
 * arrays first, then string, then DefineReference or CardDefine from card references. A
 * single-value target takes only the first element, and any unmatched pair yields null.
 */
using System;
using System.Linq;
using TouhouCardEngine;
using TouhouHeartstone;

namespace Game
{
	public class CollectionConversion : TouhouCardEngine.ParamConversion
    {
		public override bool canConvert(Type from, Type to)
		{
			if (typeof(Array).IsAssignableFrom(to))
			{
				return typeof(PileNameCollection).IsAssignableFrom(from)
					|| typeof(KeywordCollection).IsAssignableFrom(from)
					|| typeof(CardTagCollection).IsAssignableFrom(from)
					|| typeof(CardReferenceCollection).IsAssignableFrom(from);
			}
			if (typeof(string).IsAssignableFrom(to))
			{
				return typeof(PileNameCollection).IsAssignableFrom(from)
					|| typeof(KeywordCollection).IsAssignableFrom(from)
					|| typeof(CardTagCollection).IsAssignableFrom(from);
			}
			// A card reference collection is the only source for a single DefineReference or
			// CardDefine target. Array and string targets have already returned above and never
			// reach this check.
			return (typeof(DefineReference).IsAssignableFrom(to) || typeof(CardDefine).IsAssignableFrom(to)) && typeof(CardReferenceCollection).IsAssignableFrom(from);
		}
		public override object convert(TouhouCardEngine.Flow flow, object input, Type to)
		{
			if (typeof(Array).IsAssignableFrom(to))
			{
				switch (input)
				{
					case PileNameCollection pileNameColl:
						return pileNameColl.ToArray();
					case KeywordCollection keywordColl:
						return keywordColl.ToArray();
					case CardTagCollection cardTagColl:
						return cardTagColl.ToArray();
					case CardReferenceCollection cardRefColl:
						return cardRefColl.ToArray();
				}
			}
			else if (typeof(string).IsAssignableFrom(to))
			{
				switch (input)
				{
					case PileNameCollection pileNameColl:
						// An empty collection gives null here. For example, keywords [a, b]
						// converted to string give a.
						return pileNameColl.FirstOrDefault();
					case KeywordCollection keywordColl:
						return keywordColl.FirstOrDefault();
					case CardTagCollection cardTagColl:
						return cardTagColl.FirstOrDefault();
				}
			}
			else if (typeof(DefineReference).IsAssignableFrom(to))
			{
				if (input is CardReferenceCollection cardRefColl)
				{
					return cardRefColl.FirstOrDefault();
				}
			}
			else if (typeof(CardDefine).IsAssignableFrom(to))
			{
				if (input is CardReferenceCollection cardRefColl)
				{
					// The first reference is resolved through the flow's game, and the result is
					// null when there is no game.
					return flow.env.game?.getDefine(cardRefColl.FirstOrDefault());
				}
			}
	
			return null;
		}
	}
}
