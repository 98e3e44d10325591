/*
 * Exceptions for an unknown type while deserializing a packet and for a remote method that
 * declines to reply.
 */
using System;

namespace NitoriNetwork.Common
{
    /// <summary>
    /// 反序列化时找不到数据包中的类型
    /// </summary>
    public class TypeNotFoundException : Exception
    {
        public TypeNotFoundException(string message) : base(message) { }
    }
    /// <summary>
    /// 远程方法抛出此异常表示拒绝回复这次调用
    /// </summary>
    public class RPCDontResponseException : Exception
    {
    }
}
