/*
 * Keeps pile items in a dense list while callers address them by logical positions that may
 * contain gaps, recorded as logical indices in emptyPositions. Inserting subtracts the gaps before
 * a position to find the list index; removing adds gaps back to find the logical slot, then closes
 * it.
 */
using System.Collections.Generic;
using System.Linq;

namespace Game.BattleTable
{
public static class PileInsertHelper
{
	public static void insertItem<T>(List<T> pileItems, List<int> emptyPositions, int position, T item)
	{
		// Example: items [a,b], no gaps, insert at 4 records gaps 2 and 3 and puts the item at
		// index 2; a later insert at 2 goes to index 2 and removes gap 2.
		int insertPosition = getInsertPosition(pileItems, emptyPositions, position);
		pileItems.Insert(insertPosition, item);
		addToEmpty(emptyPositions, position);
	}

	public static bool removeItem<T>(List<T> pileItems, List<int> emptyPositions, T pileItem)
	{
		int itemRealPosition = getItemRealPosition(pileItems, emptyPositions, pileItem);
		if (pileItems.Remove(pileItem))
		{
			removeFromEmpty(emptyPositions, itemRealPosition);
			return true;
		}
		return false;
	}

	private static void addToEmpty(List<int> emptyPositions, int position)
	{
		if (emptyPositions.Remove(position))
		{
			return;
		}
		for (int i = 0; i < emptyPositions.Count; i++)
		{
			if (emptyPositions[i] > position)
			{
				// Inserting before a gap consumes the first listed gap after it, so items beyond
				// that gap keep their logical positions.
				emptyPositions.RemoveAt(i);
				break;
			}
		}
	}

	private static void removeFromEmpty(List<int> emptyPositions, int position)
	{
		// Removal closes the item's logical slot, so every later gap moves down by one.
		emptyPositions.Remove(position);
		for (int i = 0; i < emptyPositions.Count; i++)
		{
			int gap = emptyPositions[i];
			if (position < gap)
			{
				emptyPositions[i] = gap - 1;
			}
		}
	}

	/// <summary>
	/// The result is not meaningful when the item is absent. Callers only use it
	/// when Remove succeeds.
	/// </summary>
	private static int getItemRealPosition<T>(List<T> pileItems, List<int> emptyPositions, T item)
	{
		int real = pileItems.IndexOf(item);
		// Ascending order matters: each gap at or before the running position pushes it one
		// further, e.g. index 2 with gaps [2,3] becomes 4.
		foreach (int pos in emptyPositions.OrderBy((int p) => p))
		{
			if (pos <= real)
			{
				real++;
			}
		}
		return real;
	}

	private static int getInsertPosition<T>(List<T> pileItems, List<int> emptyPositions, int position)
	{
		int gapsBefore = emptyPositions.Where((int pos) => pos < position).Count();
		int insertPosition = position - gapsBefore;
		if (insertPosition > pileItems.Count)
		{
			insertPosition = pileItems.Count;
			for (int i = pileItems.Count + gapsBefore; i < position; i++)
			{
				emptyPositions.Add(i);
			}
		}
		return insertPosition;
	}
}
}
