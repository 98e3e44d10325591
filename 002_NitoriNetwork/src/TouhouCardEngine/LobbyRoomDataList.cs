/*
 * A room table keyed by room id that forwards every IDictionary member to one private Dictionary,
 * adding no behavior of its own. Keys compare with the default case-sensitive string comparer, and
 * a null key throws.
 */
using System;
using System.Collections.Generic;

namespace TouhouCardEngine
{
    public class LobbyRoomDataList : IDictionary<String, LobbyRoomData>
{
	private Dictionary<String, LobbyRoomData> rooms = new Dictionary<String, LobbyRoomData>();

	public ICollection<string> Keys => ((IDictionary<string, LobbyRoomData>)rooms).Keys;

	public ICollection<LobbyRoomData> Values => ((IDictionary<string, LobbyRoomData>)rooms).Values;

	public int Count => ((ICollection<KeyValuePair<string, LobbyRoomData>>)rooms).Count;

	public bool IsReadOnly => ((ICollection<KeyValuePair<string, LobbyRoomData>>)rooms).IsReadOnly;

	/// <summary>
	/// Reading a missing id throws KeyNotFoundException; writing adds the room or replaces the one
	/// stored under that id.
	/// </summary>
	public LobbyRoomData this[String id]
	{
		get => rooms[id];
		set => rooms[id] = value;
	}

	/// <summary>
	/// Throws ArgumentException if the id is already present; use the indexer to overwrite.
	/// </summary>
	public void Add(string key, LobbyRoomData value)
	{
		((IDictionary<string, LobbyRoomData>)rooms).Add(key, value);
	}

	public bool ContainsKey(string key)
	{
		return ((IDictionary<string, LobbyRoomData>)rooms).ContainsKey(key);
	}

	public bool Remove(string key)
	{
		return ((IDictionary<string, LobbyRoomData>)rooms).Remove(key);
	}

	/// <summary>
	/// Lookup that returns false and a null room instead of throwing when the id is absent.
	/// </summary>
	public bool TryGetValue(string key, out LobbyRoomData value)
	{
		return ((IDictionary<string, LobbyRoomData>)rooms).TryGetValue(key, out value);
	}

	public void Add(KeyValuePair<string, LobbyRoomData> item)
	{
		((ICollection<KeyValuePair<string, LobbyRoomData>>)rooms).Add(item);
	}

	public void Clear()
	{
		((ICollection<KeyValuePair<string, LobbyRoomData>>)rooms).Clear();
	}

	/// <summary>
	/// Matches only when the id exists and the stored room equals the given one under the default
	/// equality comparer.
	/// </summary>
	public bool Contains(KeyValuePair<string, LobbyRoomData> item)
	{
		return ((ICollection<KeyValuePair<string, LobbyRoomData>>)rooms).Contains(item);
	}

	public void CopyTo(KeyValuePair<string, LobbyRoomData>[] array, int arrayIndex)
	{
		((ICollection<KeyValuePair<string, LobbyRoomData>>)rooms).CopyTo(array, arrayIndex);
	}

	public bool Remove(KeyValuePair<string, LobbyRoomData> item)
	{
		return ((ICollection<KeyValuePair<string, LobbyRoomData>>)rooms).Remove(item);
	}

	public IEnumerator<KeyValuePair<string, LobbyRoomData>> GetEnumerator()
	{
		return ((IEnumerable<KeyValuePair<string, LobbyRoomData>>)rooms).GetEnumerator();
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return ((System.Collections.IEnumerable)rooms).GetEnumerator();
	}
}
}
