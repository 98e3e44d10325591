/*
 * Compares graph values so that a BuffDefine equals a BuffReference, and a CardDefine equals a
 * DefineReference, by comparing the define's own reference in either argument order. An optional
 * selector maps both values before any comparison. GetHashCode likewise hashes a define by its
 * reference rather than by itself.
 */
using System;
using System.Collections.Generic;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;

namespace Game
{
	public class GraphEqualityComparer : IEqualityComparer<object>
	{
		private readonly Func<object, object> _selector;

		public GraphEqualityComparer(Func<object, object> selector = null)
		{
			_selector = selector;
		}

		public bool Equals(object x, object y)
		{
			if (_selector != null)
			{
				x = _selector(x);
				y = _selector(y);
			}

			// A null x is equal only to a null y.
			if (x == null)
			{
				return y == null;
			}

			if (GetSpecific2Types(x, y, out BuffDefine xBuff, out BuffReference yBuff))
			{
				return xBuff.getDefineRef() == yBuff;
			}

			if (GetSpecific2Types(x, y, out CardDefine xCard, out DefineReference yCard))
			{
				return xCard.getDefineRef() == yCard;
			}

			return x.Equals(y);
		}

		public int GetHashCode(object obj)
		{
			if (_selector != null)
			{
				obj = _selector(obj);
			}
			if (obj is CardDefine card)
			{
				return card.getDefineRef().GetHashCode();
			}
			if (obj is BuffDefine buff)
			{
				return buff.getDefineRef().GetHashCode();
			}

			return obj.GetHashCode();
		}


		/// <summary>
		/// Tries x as T1 with y as T2, then the swapped pair, so Equals works whichever side holds
		/// the define.
		/// </summary>
		private bool GetSpecific2Types<T1, T2>(object x, object y, out T1 t1, out T2 t2)
		{
			if (x is T1 a && y is T2 b)
			{
				t1 = a;
				t2 = b;
				return true;
			}
			if (y is T1 c && x is T2 d)
			{
				t1 = c;
				t2 = d;
				return true;
			}
			t1 = default;
			t2 = default;
			return false;
		}
	}
}
