using System;

namespace Game
{
    /// <summary>
    /// 表示在雪花生成器中发生错误时抛出的异常
    /// </summary>
    public class SnowflakeException : Exception
    {
        /// <summary>
        /// 使用指定的错误信息初始化本类的一个新实例
        /// </summary>
        /// <param name="message">解释异常原因的错误信息</param>
        public SnowflakeException(string message) : base(message) { }
    }
}
