/*
 * Exception for a reference whose define cannot be found, with or without a message.
 */
using System;

namespace TouhouCardEngine
{
    /// <summary>
    /// 找不到引用指向的定义。
    /// </summary>
    public class UnknowDefineException : Exception
    {
        public UnknowDefineException()
        {
        }
        public UnknowDefineException(string message) : base(message)
        {
        }
    }
}
