/*
 * Carries the HTTP status code of a failed server call so callers can branch on it, e.g. on
 * Unauthorized.
 */
using System;
using System.Net;

namespace NitoriNetwork.Common
{
    /// <summary>
    /// 访问服务器的HTTP接口失败时抛出，带有服务器回复的HTTP状态码
    /// </summary>
    public class NetClientException : Exception
    {
        public HttpStatusCode StatusCode { get; }

        public NetClientException(string message, HttpStatusCode statusCode, string content = null) : base(message)
        {
            StatusCode = statusCode;
        }
    }
}
