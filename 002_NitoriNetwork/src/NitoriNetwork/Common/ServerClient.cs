using System;
using System.Threading.Tasks;
using TouhouCardEngine.Shared;

namespace NitoriNetwork.Common
{
    /// <summary>
    /// 游戏服务器的HTTP接口客户端：账号、云端卡组、创意工坊、版本与协议文本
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
        /// <summary>
        /// 登录服务的客户端，创建失败时为null
        /// </summary>
        public KratosClient Kratos { get; private set; }

        public ServerClient(string baseUri, string version, ILogger logger = null)
        {
            _baseUri = baseUri;
            _version = version;
            _logger = logger;
        }

        public Task<bool[]> AreCardPoolsUploadedToWorkshop(long[] cardPoolIds)
        {
            throw new NotImplementedException();
        }

        public Task ChangePassword(string newPassword)
        {
            throw new NotImplementedException();
        }

        public Task ChangeUserInfoAsync(string nickname)
        {
            throw new NotImplementedException();
        }

        public Task<byte[]> GetCaptchaImageAsync()
        {
            throw new NotImplementedException();
        }

        public Task<WorkshopCardPoolRating> GetCardPoolRating(long cardPoolId)
        {
            throw new NotImplementedException();
        }

        public Task<WorkshopCardPoolRating> GetCardRating(long cardPoolId, int cardId)
        {
            throw new NotImplementedException();
        }

        public Task<string> GetEULAAsync()
        {
            throw new NotImplementedException();
        }

        public Task<ClientUpdateInfo> GetLatestUpdateAsync()
        {
            throw new NotImplementedException();
        }

        public Task<int> GetMyCardRating(long cardPoolId, int cardId)
        {
            throw new NotImplementedException();
        }

        public Task<string> GetPrivacyPolicyAsync()
        {
            throw new NotImplementedException();
        }

        public Task<DeckDataItem[]> GetUserDecksAsync()
        {
            throw new NotImplementedException();
        }

        public PublicBasicUserInfo GetUserInfo(int uid, bool useCache)
        {
            throw new NotImplementedException();
        }

        public Task<PublicBasicUserInfo> GetUserInfoAsync()
        {
            throw new NotImplementedException();
        }

        public Task<WorkshopCardComment[]> getWorkshopCardComments(long cardPoolId, int cardId, int offset, int count)
        {
            throw new NotImplementedException();
        }

        public Task<WorkshopCardPoolComment[]> getWorkshopCardPoolComments(long cardPoolId, int offset, int count)
        {
            throw new NotImplementedException();
        }

        public Task<bool> GuestLoginAsync()
        {
            throw new NotImplementedException();
        }

        public void InitCookie(string path)
        {
            throw new NotImplementedException();
        }

        public Task<bool> LinkSteam(string client, string ticket)
        {
            throw new NotImplementedException();
        }

        public Task<bool> LoginByKratosAsync()
        {
            throw new NotImplementedException();
        }

        public Task<string> LoginViaPassword(string email, string password)
        {
            throw new NotImplementedException();
        }

        public Task<string> LoginViaSteam(string client, string ticket)
        {
            throw new NotImplementedException();
        }

        public Task LogoutKratos()
        {
            throw new NotImplementedException();
        }

        public Task<bool> NewKratosClient()
        {
            throw new NotImplementedException();
        }

        public Task postWorkshopCardComment(long cardPoolId, int cardId, string comment)
        {
            throw new NotImplementedException();
        }

        public Task postWorkshopCardPoolComment(long cardPoolId, string comment)
        {
            throw new NotImplementedException();
        }

        public Task RateCardPoolCards(long cardPoolId, string parameters)
        {
            throw new NotImplementedException();
        }

        public Task<bool> RecoveryRequest(string email)
        {
            throw new NotImplementedException();
        }

        public Task RegisterViaPassword(string email, string password, string nickname, string language)
        {
            throw new NotImplementedException();
        }

        public Task RegisterViaSteam(string client, string ticket, string email, string nickname, string language)
        {
            throw new NotImplementedException();
        }

        public Task SetCardRating(long cardPoolId, int cardId, bool value)
        {
            throw new NotImplementedException();
        }

        public void SetClientBaseUri(string uri)
        {
            _baseUri = uri;
        }

        public void SetLanguage(string language)
        {
            _language = language;
        }

        public Task SetUserDecksAsync(DeckDataItem[] decks)
        {
            throw new NotImplementedException();
        }

        public Task<bool> UnlinkSteam()
        {
            throw new NotImplementedException();
        }

        public Task<bool> WorkshopDeleteCardPool(long cardPoolId, int version)
        {
            throw new NotImplementedException();
        }

        public Task<WorkshopCardPoolInfo> WorkshopGetCardPool(long cardPoolId, int version)
        {
            throw new NotImplementedException();
        }

        public Task<WorkshopCardPoolReview[]> WorkshopGetCardPoolReviews(long cardPoolId, int version)
        {
            throw new NotImplementedException();
        }

        public Task<string> WorkshopGetEULA()
        {
            throw new NotImplementedException();
        }

        public Task<byte[]> WorkshopGetResourceAsync(string type, string id)
        {
            throw new NotImplementedException();
        }

        public Task<WorkshopCardPoolInfo[]> WorkshopGetUserCardPools(int uid, int offset, int limit, string sorting)
        {
            throw new NotImplementedException();
        }

        public Task<WorkshopCardPoolInfo[]> WorkshopSearchCardPools(int offset, int limit, string keywords, string sorting)
        {
            throw new NotImplementedException();
        }

        public Task<string[]> WorkshopUploadAsync(string desc, byte[] data)
        {
            throw new NotImplementedException();
        }

        public Task WorkshopUploadResourceAsync(string type, string id, byte[] data)
        {
            throw new NotImplementedException();
        }

    }
}
