/*
 * Wraps a long constant in an abstract MessagePack-serializable base whose only registered union
 * subtype is CardPoolIDProxy. Equality, hashing, text and implicit conversion all go through the
 * wrapped value.
 */
using MessagePack;
using System;
using System.Runtime.CompilerServices;
using TouhouCardEngine;

namespace Game
{
    [MessagePackObject(false)]
    [Union(0, typeof(CardPoolIDProxy))]
    public abstract class NodeConstProxyLong : INodeConstProxy<long>
    {
        #region 属性
        [Key(0)]
        public long value { get; set; }
        #endregion

        #region 构造函数
        public NodeConstProxyLong(long value) { this.value = value; }
        #endregion

        #region 重写相等和哈希
        public override bool Equals(object obj)
        {
            // Any INodeConstProxy<long> with the same value counts as equal, even one of another
            // class. A boxed long is also compared directly; other types fall to long.Equals,
            // which is false for them.
            if (obj is INodeConstProxy<long> proxy)
                return this.value.Equals(proxy.value);
            if (obj is long id)
                return this.value.Equals(id);
            return this.value.Equals(obj);
        }
        public override int GetHashCode() { return this.value.GetHashCode(); }
        #endregion

        #region 运算符
        public static bool operator ==(NodeConstProxyLong lhs, NodeConstProxyLong rhs)
        {
            // Two nulls compare equal, and null never equals a non-null proxy, without calling
            // Equals on null.
            return object.ReferenceEquals(lhs, null) ? object.ReferenceEquals(rhs, null) : lhs.Equals(rhs);
        }
        public static bool operator !=(NodeConstProxyLong lhs, NodeConstProxyLong rhs) { return !(lhs == rhs); }
        public static implicit operator long(NodeConstProxyLong proxy)
        {
            // A null proxy converts to 0, so it becomes the same long as a proxy holding 0.
            if (proxy == null) return 0;
            return proxy.value;
        }
        #endregion

        #region 转换
        public override string ToString() { return this.value.ToString(); }
        #endregion
    }
}
