/*
 * Wraps a node's constant string in a typed proxy, with equality, hashing, == and the string
 * conversion all working on the wrapped value. MessagePackObject(false) with Key(0) serializes the
 * value under integer key 0.
 */
using MessagePack;
using System;

namespace TouhouCardEngine
{
    /// <summary>
    /// 节点常量字符串的代理，子类用类型区分字符串的含义（牌堆名、关键词……）。
    /// </summary>
    [Serializable]
    [MessagePackObject(false)]
    public abstract class NodeConstProxyString : INodeConstProxy<string>
    {
        #region 属性
        [Key(0)]
        public string value { get; set; }
        #endregion

        #region 构造函数
        public NodeConstProxyString(string value) { this.value = value; }
        #endregion

        #region 重写相等和哈希
        public override bool Equals(object obj)
        {
            // Proxies of different subclasses with the same value count as equal; a proxy holding
            // "Hand" also equals the string "Hand".
            if (obj is INodeConstProxy<string> proxy)
                return string.Equals(this.value, proxy.value);
            if (obj is string str)
                return string.Equals(this.value, str);
            return false;
        }
        /// <summary>
        /// Matches the bare string's hash, so proxies equal to a string hash alike.
        /// </summary>
        public override int GetHashCode() { return this.value?.GetHashCode() ?? 0; }
        #endregion

        #region 运算符
        /// <summary>
        /// A proxy whose value is null compares equal to null.
        /// </summary>
        public static bool operator ==(NodeConstProxyString lhs, NodeConstProxyString rhs)
        {
            // Subclass is ignored here too; two null proxies, a null proxy and a proxy holding
            // null all compare equal.
            return string.Equals(lhs?.value, rhs?.value);
        }
        public static bool operator !=(NodeConstProxyString lhs, NodeConstProxyString rhs) { return !(lhs == rhs); }
        public static implicit operator string(NodeConstProxyString proxy)
        {
            // A null proxy converts to a null string rather than throwing.
            return proxy?.value;
        }
        #endregion

        #region 转换
        public override string ToString() { return this.value; }
        #endregion
    }
}
