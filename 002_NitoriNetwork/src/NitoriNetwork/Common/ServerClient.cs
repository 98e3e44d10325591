/*
 * HTTP client of the game server and, through a KratosClient, of the login service. Game server
 * calls go through request, which adds session, language and version headers, then call, which
 * unwraps the ExecuteResult reply, and send, which turns failures into a logged
 * NetClientException. The token lives in Session and setSession persists it to the file given to
 * InitCookie; KratosClient reads it through a delegate. Login-service methods need NewKratosClient
 * to have succeeded first, and SetClientBaseUri drops that client along with the user cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using RestSharp;
using TouhouCardEngine;
using TouhouCardEngine.Shared;

namespace NitoriNetwork.Common
{
    /// <summary>
    /// 游戏服务器的HTTP接口客户端：账号、云端卡组、创意工坊、版本与协议文本。
    /// 登录后的会话令牌保存在InitCookie指定的文件中，供下次自动登录
    /// </summary>
    public class ServerClient
    {
        /// <summary>
        /// 服务器地址
        /// </summary>
        private string _baseUri;
        /// <summary>
        /// 客户端版本
        /// </summary>
        private string _version;
        /// <summary>
        /// 向服务器请求时使用的语言
        /// </summary>
        private string _language;
        private ILogger _logger;
        private RestClient _client;
        private string _cookiePath;
        /// <summary>
        /// Public user info by uid, filled by GetUserInfo and cleared whenever the base address
        /// changes.
        /// </summary>
        private Dictionary<int, PublicBasicUserInfo> _userCache = new Dictionary<int, PublicBasicUserInfo>();
        /// <summary>
        /// 登录服务的客户端，创建失败时为null
        /// </summary>
        public KratosClient Kratos { get; private set; }
        /// <summary>
        /// 当前的会话令牌，未登录时为null
        /// </summary>
        public string Session { get; private set; }

        public ServerClient(string baseUri, string version, ILogger logger = null)
        {
            _version = version;
            _logger = logger;
            // Sets _baseUri and _client; Kratos stays null until NewKratosClient succeeds.
            SetClientBaseUri(baseUri);
        }

        public Task<bool[]> AreCardPoolsUploadedToWorkshop(long[] cardPoolIds)
        {
            return call<bool[]>(Method.POST, "api/workshop/uploaded", cardPoolIds);
        }

        public Task ChangePassword(string newPassword)
        {
            // Goes to the login service, not the game server; a null password is sent as an empty
            // string, and this throws if NewKratosClient has not succeeded.
            return kratos.request<object>(Method.POST, "self-service/settings", new BsonDocument { { "method", "password" }, { "password", newPassword ?? string.Empty } });
        }

        public Task ChangeUserInfoAsync(string nickname)
        {
            return call<string>(Method.PUT, "api/user/me", new BsonDocument("nickname", nickname));
        }

        public async Task<byte[]> GetCaptchaImageAsync()
        {
            // Returns the reply's raw bytes, skipping the ExecuteResult parsing that call would
            // do.
            return (await send(request(Method.GET, "api/captcha"))).RawBytes;
        }

        public Task<WorkshopCardPoolRating> GetCardPoolRating(long cardPoolId)
        {
            return call<WorkshopCardPoolRating>(Method.GET, $"api/workshop/pools/{cardPoolId}/rating");
        }

        public Task<WorkshopCardPoolRating> GetCardRating(long cardPoolId, int cardId)
        {
            return call<WorkshopCardPoolRating>(Method.GET, $"api/workshop/pools/{cardPoolId}/cards/{cardId}/rating");
        }

        public Task<string> GetEULAAsync()
        {
            return call<string>(Method.GET, "api/texts/eula");
        }

        public Task<ClientUpdateInfo> GetLatestUpdateAsync()
        {
            return call<ClientUpdateInfo>(Method.GET, "api/update/latest");
        }

        /// <summary>
        /// 1为好评，-1为差评，0为未评价
        /// </summary>
        public Task<int> GetMyCardRating(long cardPoolId, int cardId)
        {
            return call<int>(Method.GET, $"api/workshop/pools/{cardPoolId}/cards/{cardId}/my-rating");
        }

        public Task<string> GetPrivacyPolicyAsync()
        {
            return call<string>(Method.GET, "api/texts/privacy");
        }

        public Task<DeckDataItem[]> GetUserDecksAsync()
        {
            return call<DeckDataItem[]>(Method.GET, "api/decks");
        }

        /// <summary>
        /// 同步获取其他用户的公开信息，useCache时优先使用已获取过的信息
        /// </summary>
        public PublicBasicUserInfo GetUserInfo(int uid, bool useCache)
        {
            if (useCache && _userCache.TryGetValue(uid, out var cached))
                return cached;
            // Blocks the caller until the reply arrives. The result is cached even when useCache
            // is false, so the next cached lookup sees this newest fetch.
            var info = call<PublicBasicUserInfo>(Method.GET, $"api/users/{uid}").GetAwaiter().GetResult();
            _userCache[uid] = info;
            return info;
        }

        public Task<PublicBasicUserInfo> GetUserInfoAsync()
        {
            return call<PublicBasicUserInfo>(Method.GET, "api/user/me");
        }

        public Task<WorkshopCardComment[]> getWorkshopCardComments(long cardPoolId, int cardId, int offset, int count)
        {
            return call<WorkshopCardComment[]>(Method.GET, $"api/workshop/pools/{cardPoolId}/cards/{cardId}/comments?offset={offset}&count={count}");
        }

        public Task<WorkshopCardPoolComment[]> getWorkshopCardPoolComments(long cardPoolId, int offset, int count)
        {
            return call<WorkshopCardPoolComment[]>(Method.GET, $"api/workshop/pools/{cardPoolId}/comments?offset={offset}&count={count}");
        }

        public async Task<bool> GuestLoginAsync()
        {
            // The game server replies with a token for a new guest; setSession stores and persists
            // it, and a null or empty token reports failure.
            setSession(await call<string>(Method.POST, "api/user/guest"));
            return !string.IsNullOrEmpty(Session);
        }

        /// <summary>
        /// 指定保存会话令牌的文件，文件存在时读取其中的令牌
        /// </summary>
        public void InitCookie(string path)
        {
            _cookiePath = path;
            // The token is only read, not checked; LoginByKratosAsync is the step that validates
            // it with the server. Trimming removes whitespace such as a trailing newline.
            if (File.Exists(path))
                Session = File.ReadAllText(path).Trim();
        }

        public async Task<bool> LinkSteam(string client, string ticket)
        {
            await kratos.request<object>(Method.POST, "self-service/settings", new BsonDocument { { "method", "steam" }, { "client", client }, { "ticket", ticket } });
            return true;
        }

        /// <summary>
        /// 用保存的会话登录游戏服务器。没有会话或会话已失效时返回false
        /// </summary>
        public async Task<bool> LoginByKratosAsync()
        {
            // Without a token there is nothing to validate, so no request is sent.
            if (string.IsNullOrEmpty(Session))
                return false;
            try
            {
                await call<PublicBasicUserInfo>(Method.POST, "api/user/login");
                return true;
            }
            catch (NetClientException e) when (e.StatusCode == HttpStatusCode.Unauthorized)
            {
                setSession(null);
                return false;
            }
        }

        public Task<string> LoginViaPassword(string email, string password)
        {
            // A null email or password is sent as an empty string so the body always carries both
            // fields.
            return login(new BsonDocument { { "method", "password" }, { "identifier", email ?? string.Empty }, { "password", password ?? string.Empty } });
        }

        public Task<string> LoginViaSteam(string client, string ticket)
        {
            return login(new BsonDocument { { "method", "steam" }, { "client", client }, { "ticket", ticket } });
        }

        public async Task LogoutKratos()
        {
            // Cleared only after the logout request succeeds; if it throws, Session and the file
            // stay as they were.
            await kratos.request<object>(Method.DELETE, "self-service/logout");
            setSession(null);
        }

        /// <summary>
        /// 创建登录服务的客户端并确认服务可用，不可用时抛出异常且Kratos保持为null
        /// </summary>
        public async Task<bool> NewKratosClient()
        {
            // The delegate reads Session at each request, so later logins are seen by this client.
            // Kratos is assigned only after the health check returns, so a failed check leaves it
            // null and the login-service methods keep throwing.
            var client = new KratosClient(_baseUri + "/kratos/", () => Session);
            await client.request<object>(Method.GET, "health/alive");
            Kratos = client;
            return true;
        }

        public Task postWorkshopCardComment(long cardPoolId, int cardId, string comment)
        {
            return call<string>(Method.POST, $"api/workshop/pools/{cardPoolId}/cards/{cardId}/comments", new BsonDocument("comment", comment));
        }

        public Task postWorkshopCardPoolComment(long cardPoolId, string comment, bool positive)
        {
            return call<string>(Method.POST, $"api/workshop/pools/{cardPoolId}/comments", new BsonDocument { { "comment", comment }, { "positive", positive } });
        }

        /// <summary>
        /// parameters形如“卡牌ID:True,卡牌ID:False”，True为好评
        /// </summary>
        public Task RateCardPoolCards(long cardPoolId, string parameters)
        {
            return call<string>(Method.POST, $"api/workshop/pools/{cardPoolId}/ratings", new BsonDocument("parameters", parameters));
        }

        public async Task<bool> RecoveryRequest(string email)
        {
            await kratos.request<object>(Method.POST, "self-service/recovery", new BsonDocument("email", email));
            return true;
        }

        public Task RegisterViaPassword(string email, string password, string nickname, string language)
        {
            return kratos.request<object>(Method.POST, "self-service/registration", new BsonDocument { { "method", "password" }, { "password", password ?? string.Empty }, { "traits", traits(email, nickname, language) } });
        }

        public Task RegisterViaSteam(string client, string ticket, string email, string nickname, string language)
        {
            return kratos.request<object>(Method.POST, "self-service/registration", new BsonDocument { { "method", "steam" }, { "client", client }, { "ticket", ticket }, { "traits", traits(email, nickname, language) } });
        }

        public Task SetCardRating(long cardPoolId, int cardId, bool value)
        {
            return call<string>(Method.PUT, $"api/workshop/pools/{cardPoolId}/cards/{cardId}/rating", new BsonDocument("value", value));
        }

        public void SetClientBaseUri(string uri)
        {
            // 没有协议前缀的地址（如“1.2.3.4:6000”）使用https
            _baseUri = (uri.Contains("://") ? uri : "https://" + uri).TrimEnd('/');
            _client = new RestClient(_baseUri);
            // The old login-service client still targets the previous address, so it is dropped
            // and NewKratosClient must be called again.
            Kratos = null;
            _userCache.Clear();
        }

        public void SetLanguage(string language)
        {
            _language = language;
        }

        public Task SetUserDecksAsync(DeckDataItem[] decks)
        {
            return call<string>(Method.PUT, "api/decks", decks);
        }

        public async Task<bool> UnlinkSteam()
        {
            await kratos.request<object>(Method.POST, "self-service/settings", new BsonDocument("method", "unlink_steam"));
            return true;
        }

        public Task<bool> WorkshopDeleteCardPool(long cardPoolId, int version)
        {
            return call<bool>(Method.DELETE, $"api/workshop/pools/{cardPoolId}/{version}");
        }

        public Task<WorkshopCardPoolInfo> WorkshopGetCardPool(long cardPoolId, int version)
        {
            return call<WorkshopCardPoolInfo>(Method.GET, $"api/workshop/pools/{cardPoolId}/{version}");
        }

        public Task<WorkshopCardPoolReview[]> WorkshopGetCardPoolReviews(long cardPoolId, int version)
        {
            return call<WorkshopCardPoolReview[]>(Method.GET, $"api/workshop/pools/{cardPoolId}/{version}/reviews");
        }

        public Task<string> WorkshopGetEULA()
        {
            return call<string>(Method.GET, "api/texts/workshop-eula");
        }

        public async Task<byte[]> WorkshopGetResourceAsync(string type, string id)
        {
            return (await send(request(Method.GET, $"api/workshop/resources/{type}/{Uri.EscapeDataString(id)}"))).RawBytes;
        }

        public Task<WorkshopCardPoolInfo[]> WorkshopGetUserCardPools(int uid, int offset, int limit, string sorting)
        {
            // A null sorting becomes empty, and EscapeDataString keeps characters such as & or
            // spaces from breaking the query string.
            return call<WorkshopCardPoolInfo[]>(Method.GET, $"api/workshop/users/{uid}/pools?offset={offset}&limit={limit}&sorting={Uri.EscapeDataString(sorting ?? string.Empty)}");
        }

        public Task<WorkshopCardPoolInfo[]> WorkshopSearchCardPools(int offset, int limit, string keywords, string sorting)
        {
            return call<WorkshopCardPoolInfo[]>(Method.GET, $"api/workshop/pools?offset={offset}&limit={limit}&keywords={Uri.EscapeDataString(keywords ?? string.Empty)}&sorting={Uri.EscapeDataString(sorting ?? string.Empty)}");
        }

        /// <summary>
        /// 上传卡池文件。desc为卡池信息（WorkshopCardPoolInfo）的JSON，返回服务器上还缺少的资源（“类型/ID”），
        /// 用WorkshopUploadResourceAsync逐个上传
        /// </summary>
        public Task<string[]> WorkshopUploadAsync(string desc, byte[] data)
        {
            var request = this.request(Method.POST, "api/workshop/pools");
            request.AddParameter("desc", desc);
            // The pool file goes up as a multipart form file named data, beside the desc form
            // field.
            request.AddFile("data", data, "data");
            return call<string[]>(request);
        }

        public Task WorkshopUploadResourceAsync(string type, string id, byte[] data)
        {
            var request = this.request(Method.PUT, $"api/workshop/resources/{type}/{Uri.EscapeDataString(id)}");
            // The bytes are the raw request body, and send is used directly, so no ExecuteResult
            // is parsed from the reply.
            request.AddParameter("application/octet-stream", data, ParameterType.RequestBody);
            return send(request);
        }

        /// <summary>
        /// 服务器上的在线房间列表，密码被遮盖
        /// </summary>
        public Task<LobbyRoomData[]> GetRoomListAsync()
        {
            return call<LobbyRoomData[]>(Method.GET, "api/rooms");
        }

        /// <summary>
        /// 在服务器上创建在线房间，返回房间的地址与端口
        /// </summary>
        public Task<LobbyRoomData> CreateRoomAsync(string name, string password, int rule)
        {
            // The rule argument is sent in the field named mode.
            return call<LobbyRoomData>(Method.POST, "api/rooms", new BsonDocument { { "name", name ?? string.Empty }, { "password", password ?? string.Empty }, { "mode", rule } });
        }

        #region 内部实现
        /// <summary>
        /// Every login-service call goes through this, so using one before NewKratosClient succeeds
        /// throws a NetClientException with status 0 instead of a null reference.
        /// </summary>
        private KratosClient kratos => Kratos ?? throw new NetClientException("登录服务未初始化", 0);

        private static BsonDocument traits(string email, string nickname, string language)
        {
            return new BsonDocument { { "email", email ?? string.Empty }, { "nickname", nickname ?? string.Empty }, { "language", language ?? string.Empty } };
        }

        private async Task<string> login(BsonDocument body)
        {
            var session = await kratos.request<KratosSession>(Method.POST, "self-service/login", body);
            // A null reply or one without a token sets Session to null and deletes the saved file,
            // so the method then returns null.
            setSession(session?.token);
            return Session;
        }

        /// <summary>
        /// 设置会话令牌并写入会话文件，null时删除文件
        /// </summary>
        private void setSession(string session)
        {
            Session = session;
            // Without InitCookie the token is kept only in memory.
            if (string.IsNullOrEmpty(_cookiePath))
                return;
            if (string.IsNullOrEmpty(session))
            {
                // File.Delete does not throw for a missing file in an existing directory.
                File.Delete(_cookiePath);
                return;
            }
            // WriteAllText fails if the folder does not exist, so it is created first; a relative
            // path is resolved against the working directory.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_cookiePath)));
            File.WriteAllText(_cookiePath, session);
        }

        private RestRequest request(Method method, string resource, object body = null)
        {
            var request = new RestRequest(resource, method);
            // Each header is added only when it has a value, so a request made before login
            // carries no session header.
            if (!string.IsNullOrEmpty(Session))
                request.AddHeader("X-Session-Token", Session);
            if (!string.IsNullOrEmpty(_language))
                request.AddHeader("Accept-Language", _language);
            if (!string.IsNullOrEmpty(_version))
                request.AddHeader("X-Client-Version", _version);
            if (body != null)
                request.AddParameter("application/json", body.ToJson(body.GetType()), ParameterType.RequestBody);
            return request;
        }

        private Task<T> call<T>(Method method, string resource, object body = null)
        {
            return call<T>(request(method, resource, body));
        }

        /// <summary>
        /// 服务器的回复是ExecuteResult，返回其中的result
        /// </summary>
        private async Task<T> call<T>(IRestRequest request)
        {
            // ConfigureAwait(false)：GetUserInfo在主线程上同步等待时不会死锁
            var response = await send(request).ConfigureAwait(false);
            // The body must parse as ExecuteResult<T>; one that does not match throws from the
            // deserializer.
            return BsonSerializer.Deserialize<ExecuteResult<T>>(response.Content).result;
        }

        /// <summary>
        /// 发送请求，失败时抛出带有服务器错误信息与状态码的NetClientException
        /// </summary>
        private async Task<IRestResponse> send(IRestRequest request)
        {
            var response = await _client.ExecuteAsync(request).ConfigureAwait(false);
            if (response.ResponseStatus == ResponseStatus.Completed && response.IsSuccessful)
                return response;
            // The transport error text is used when present, otherwise the HTTP status text; a
            // message in the server's ExecuteResult body overrides both.
            string message = response.ErrorMessage ?? response.StatusDescription;
            try
            {
                // A failing body may be empty or not an ExecuteResult, so parse errors are ignored
                // and the earlier message is kept.
                message = BsonSerializer.Deserialize<ExecuteResult<string>>(response.Content).message ?? message;
            }
            catch (Exception)
            {
            }
            // Logged before throwing so the failure is recorded even if a caller swallows the
            // exception; e.g. GET api/rooms answered with 404 logs the method, the resource, 404
            // and the message.
            _logger?.logWarn($"{request.Method} {request.Resource} 失败：{(int)response.StatusCode} {message}");
            throw new NetClientException(message, response.StatusCode, response.Content);
        }
        #endregion
    }
}
