/*
 * Wraps any object as a type name plus its MessagePack bytes, so values of mixed types can cross
 * the wire, and rebuilds them on arrival. TryProxy wraps outgoing values and first recurses into
 * object arrays and Pair members. ConvertBack on the receiver deserializes and unwraps those same
 * nested spots through TryConvertBack.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using MessagePack;

namespace TouhouCardEngine
{
[MessagePackObject]
public class ObjectProxy
{
	[Key(0)]
	public string Type;
	[Key(1)]
	public byte[] Content;

	[SerializationConstructor]
	public ObjectProxy(string type, byte[] content)
	{
		this.Type = type;
		this.Content = content;
	}
	
	public ObjectProxy(object obj)
	{
		this.Type = obj.GetType().FullName;
		this.Content = MessagePackSerializer.Serialize(obj);
	}

	/// <summary>
	/// Maps a stored type name to the name that ConvertBack resolves instead.
	/// </summary>
	private static Dictionary<string, string> _renamedClassDict = new Dictionary<string, string>()
	{
		{ "Game.BuffReference", "TouhouCardEngine.BuffReference" }
	};

	/// <summary>
	/// Rewrites Type in place when it is in the rename map, and throws TypeNotFoundException if the
	/// name resolves to no type.
	/// </summary>
	public object ConvertBack()
	{
        if (_renamedClassDict.ContainsKey(Type))
            Type = _renamedClassDict[Type];
		Type type = NitoriNetwork.Common.TypeHelper.getType(Type);
		if (type == null) throw new NitoriNetwork.Common.TypeNotFoundException("无法找到类型：" + Type);
		var res = MessagePackSerializer.Deserialize(type, Content);
		if (res?.GetType() == typeof(object[]))
		{
			return ((object[])res).Select(o => TryConvertBack(o)).ToArray();
		}
		else if (res is Pair)
		{
			Pair pair = (Pair)res;
			pair.key = TryConvertBack(pair.key);
			pair.value = TryConvertBack(pair.value);
			return pair;
		}
		return res;
	}

	/// <summary>
	/// Besides real proxies, a two-element array of string and byte[] is rebuilt as a proxy,
	/// matching the field layout a proxy has when serialized; anything else is returned as is.
	/// </summary>
	public static object TryConvertBack(object obj)
	{
		if (obj is ObjectProxy objP)
		{
			return objP.ConvertBack();
		}
		else if (obj is object[] objArr &&
			objArr.Length == 2 &&
			objArr[0] is string typeText &&
			objArr[1] is byte[] bEle2)
		{
			return new ObjectProxy(typeText, bEle2).ConvertBack();
		}
		else return obj;
	}

	/// <summary>
	/// Example: object[] { 5, card } becomes a proxy of System.Object[] whose bytes hold 5 and a
	/// proxy of the card.
	/// </summary>
	public static object TryProxy(object obj)
	{
		if (obj == null) return obj;
		if (obj is ObjectProxy) return obj;
		if (isBuiltIn(obj.GetType())) return obj;
		if (obj.GetType() == typeof(object[]))
		{
			obj = ((object[])obj).Select(o => TryProxy(o)).ToArray();
		}
		else if (obj is Pair)
		{
			Pair pair = (Pair)obj;
			pair.key = TryProxy(pair.key);
			pair.value = TryProxy(pair.value);
			obj = pair;
		}
		return new ObjectProxy(obj);
	}

	private static bool isBuiltIn(Type type)
	{
		return type.IsPrimitive
		 || type == typeof(string)
		 || type == typeof(decimal)
		 || type == typeof(DateTime)
		 || type == typeof(DateTimeOffset)
		 || type == typeof(TimeSpan)
		 || type == typeof(Guid);
	}
}

[MessagePackObject]
public struct Pair : IEnumerable
    {
	    /// <summary>
	    /// Yields the pair's key, then its value, then stops; it holds a copy of the struct, so
	    /// later changes to the pair are not seen.
	    /// </summary>
	    private class PairEnumerator : IEnumerator
	    {
		    private int index = -1;
		    private Pair pair;

		    public PairEnumerator(Pair pair)
		    {
			    this.pair = pair;
		    }

		    public object Current
		    {
			    get
			    {
				    switch (index)
				    {
					    case 0:
						    return pair.key;
					    case 1:
						    return pair.value;
					    default:
						    return null;
				    }
			    }
		    }

		    public bool MoveNext()
		    {
			    ++index;
			    return index < 2;
		    }

		    public void Reset()
		    {
			    index = -1;
		    }
	    }

        [Key(0)]
		public object key;
        [Key(1)]
		public object value;

		public IEnumerator GetEnumerator()
        {
            return new PairEnumerator(this);
        }

        public override string ToString() => $"{key}:{value}";
    }
}
