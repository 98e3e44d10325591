/*
 * A NetClientException that also keeps each message from the login service's error reply.
 */
using System.Net;

namespace NitoriNetwork.Common
{
    /// <summary>
    /// 登录服务回复的错误，可能同时带有多条消息
    /// </summary>
    public class KratosNetworkException : NetClientException
    {
        public KratosMessage[] Messages { get; }

        public KratosNetworkException(string message, HttpStatusCode statusCode, KratosMessage[] messages) : base(message, statusCode)
        {
            Messages = messages;
        }
    }
}
