/*
 * Sends REST requests to the login service and maps its JSON replies onto BSON-annotated model
 * classes. The session token is not stored here: each request reads it through the getSession
 * delegate, so a token set later by the owner is used without rebuilding the client. A request
 * that gets no HTTP reply throws NetClientException, and a reply with a failing status throws
 * KratosNetworkException carrying the service's messages.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using RestSharp;

namespace NitoriNetwork.Common
{
    /// <summary>
    /// 登录服务（Kratos）的客户端，会话令牌由ServerClient保管
    /// </summary>
    public class KratosClient
    {
        private RestClient _client;
        private Func<string> _getSession;

        public KratosClient(string baseUri, Func<string> getSession)
        {
            _client = new RestClient(baseUri);
            _getSession = getSession;
        }

        /// <summary>
        /// 获取当前会话的信息
        /// </summary>
        public Task<KratosSession> WhoAmI()
        {
            return request<KratosSession>(Method.GET, "sessions/whoami");
        }

        /// <summary>
        /// 向登录服务发送请求，body以JSON发送。失败时抛出带有服务器消息的KratosNetworkException
        /// </summary>
        internal async Task<T> request<T>(Method method, string resource, object body = null)
        {
            var request = new RestRequest(resource, method);
            var session = _getSession();
            if (!string.IsNullOrEmpty(session))
                request.AddHeader("X-Session-Token", session);
            if (body != null)
                request.AddParameter("application/json", body.ToJson(body.GetType()), ParameterType.RequestBody);
            var response = await _client.ExecuteAsync(request);
            if (response.ResponseStatus != ResponseStatus.Completed)
                throw new NetClientException(response.ErrorMessage, response.StatusCode, response.Content);
            if (!response.IsSuccessful)
            {
                // An unparsable error body makes tryRead return null, so an empty array is used
                // and the message falls back to the HTTP status text; two messages "a" and "b"
                // become "a; b".
                var messages = tryRead<KratosError>(response.Content)?.messages ?? new KratosMessage[0];
                string message = messages.Length > 0 ? string.Join("; ", messages.Select(m => m.text)) : response.StatusDescription;
                throw new KratosNetworkException(message, response.StatusCode, messages);
            }
            // An empty body or T of object yields default without parsing, which lets callers that
            // ignore the reply use request<object> against endpoints with empty responses.
            return string.IsNullOrEmpty(response.Content) || typeof(T) == typeof(object) ? default : BsonSerializer.Deserialize<T>(response.Content);
        }

        /// <summary>
        /// Every parse failure is swallowed so that an unreadable error body still produces a
        /// KratosNetworkException instead of a parser exception.
        /// </summary>
        private static T tryRead<T>(string json) where T : class
        {
            try
            {
                return BsonSerializer.Deserialize<T>(json);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// 登录服务的会话，登录时带有会话令牌
    /// </summary>
    [Serializable, BsonIgnoreExtraElements]
    public class KratosSession
    {
        [BsonIgnoreIfNull]
        public string token;
        public KratosIdentity identity;
    }

    /// <summary>
    /// 登录服务的身份
    /// </summary>
    [Serializable, BsonIgnoreExtraElements]
    public class KratosIdentity
    {
        public KratosIdentityMetadata metadata_public;
    }

    /// <summary>
    /// 身份的公开元数据
    /// </summary>
    [Serializable, BsonIgnoreExtraElements]
    public class KratosIdentityMetadata
    {
        public string steamid;
    }

    /// <summary>
    /// 登录服务回复的一条消息
    /// </summary>
    [Serializable, BsonIgnoreExtraElements]
    public class KratosMessage
    {
        public string text;
    }

    /// <summary>
    /// 登录服务回复的错误
    /// </summary>
    [BsonIgnoreExtraElements]
    public class KratosError
    {
        public KratosMessage[] messages;
    }
}
