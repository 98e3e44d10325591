/*
 * Wraps an array of card pool infos for MessagePack transfer, and ToString joins each pool's text
 * with "; " after every entry.
 */
using System;

namespace TouhouCardEngine
{
    [System.Serializable, MessagePack.MessagePackObject]
public class CardPoolSuggestion
{
	[MessagePack.Key(0)]
	public CardPoolInfoPack[] cardPools;

	public CardPoolSuggestion(CardPoolInfoPack[] cardPoolsInfo)
	{
		cardPools = cardPoolsInfo;
	}

	override
	public String ToString(){
		String result = String.Empty;
		foreach (var pool in cardPools) {
			result += pool.ToString() + "; ";
		}
		return result;
	}
}
}
