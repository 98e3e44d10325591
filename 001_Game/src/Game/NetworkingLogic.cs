/*
 * Puts a ClientLogic room client and a ServerClient web API behind one object that the game uses
 * for accounts, rooms and workshop content. The constructor builds both, then subscribes private
 * handlers to the ClientLogic events. Each handler re-raises the matching public event, except
 * incoming room data, which is first MessagePack-deserialized into INetworkData. Account calls go
 * to ServerClient and cache the current user in userInfo, which drives Logined, isGuest and
 * AccountIsValid; room calls go to ClientLogic and track isInitialRoomOwner. Through the explicit
 * IClient members, game messages are serialized, sent over the current network, and the reply is
 * deserialized.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TouhouHeartstone;
using TouhouCardEngine.Interfaces;
using TouhouCardEngine;
using NitoriNetwork.Common;
using UnityEngine;

namespace Game
{
    public class NetworkingLogic : IClient
    {
        public event Action<RoomPlayerData[]> OnPlayerDataChange;

        public event Action<RoomData> OnRoomDataChange;

        public event Action<string, object> PostRoomPropChange;

        public event Action onGameStart;

        public event Action<ChatMsg> OnRecvChat;

        public event Action<int, CardPoolSuggestion> OnSuggestCardPools;

        public event Action<CardPoolSuggestion, bool> OnCardPoolsSuggestionAnwsered;

        public event Func<int, object, Task> onReceive;

        public event Action<LobbyRoomDataList> onRoomListChange;

        //网络模块=========
        ClientLogic clientLogic;

        /// <summary>
        /// CurrentRoom and the other room properties read ClientLogic on every access, so they
        /// follow SwitchMode and room joins without any caching here.
        /// </summary>
        public RoomData CurrentRoom => clientLogic.room;

        //网络模块=========

        public bool isLan => clientLogic.curNetwork is LANNetworking;
        /// <summary>
        /// isRoomOwner is ClientLogic's live value, while isInitialRoomOwner only records whether
        /// this client created the room.
        /// </summary>
        public bool isLanHost => isLan && isRoomOwner;

        /// <summary>
        /// Becomes true only after CreateRoom finishes and false after either JoinRoom;
        /// CreateLocalRoom leaves it unchanged. ClearRoom uses it to decide whether to destroy a
        /// LAN room.
        /// </summary>
        public bool isInitialRoomOwner { get; private set; } = false;

        public bool isRoomOwner => clientLogic.isRoomOwner;

        public bool RoomIsValid => CurrentRoom != null;

        public int Port => clientLogic.port;

        public RoomPlayerData localPlayer => clientLogic.localPlayer;

        public PublicBasicUserInfo UserInfo => userInfo;

        /// <summary>
        /// Logined is true for guests too. AccountIsValid also excludes guests, so a guest session
        /// counts as logged in but not as a full account.
        /// </summary>
        public bool AccountIsValid => userInfo != null && !isGuest;
        public bool Logined => userInfo!=null;

        public ServerClient ServerClient { get; private set; }
        public IRoomClient roomClient => clientLogic;  

        /// <summary>
        /// A cached user whose UID is 1000000000 or more is treated as a guest. With no cached
        /// user, isGuest is false.
        /// </summary>
        public bool isGuest { get => userInfo != null && userInfo.UID >= 1000000000; }

        private PublicBasicUserInfo userInfo;

        /// <summary>
        /// The IClient id is the local room player's id, so reading it needs a current room player.
        /// </summary>
        int IClient.id => localPlayer.id;

        /// <summary>
        /// ports may be null and is passed to ClientLogic unchanged. The event subscriptions are
        /// made once here and this class never removes them.
        /// </summary>
        public NetworkingLogic(string serverUri, string version, IResourceProvider resProvider, int[] ports = null)
        {
            Debug.Log("Init server uri: " + serverUri);
            ServerClient = new ServerClient(serverUri, version, new ULogger("ServerAPI"));

            clientLogic = new ClientLogic("Player.", ports, ServerClient, new ULogger("LAN"), resProvider);
            clientLogic.onRoomListChange += LocalLanLogic_onRoomListChange;
            clientLogic.onGameStart += onGameStartEvtHandler;
            clientLogic.OnRoomPlayerDataListChanged += roomPlayerDataChangeEvtHandler;
            clientLogic.OnRoomDataChange += roomDataChangeEvtHandler;
            clientLogic.PostRoomPropChange += roomPropChangeEvtHandler;
            clientLogic.OnReceiveData += roomReceiveEvtHandler;
            clientLogic.OnRecvChat += roomReceiveChatEvtHandler;
            clientLogic.OnSuggestCardPools += roomReceiveCardPoolSuggestionHandler;
            clientLogic.OnCardPoolsSuggestionAnwsered += roomReceiveCardPoolSuggestionAnwserHandler;
        }
        /// <summary>
        /// Tries two routes in order and returns true at the first one that works: first the cached
        /// session through LoginByKratosAsync, then Steam.
        /// </summary>
        public async Task<bool> AutoLogin()
        {
            bool loginSuccess = false;
            try
            {
                bool autoLoginSuccess = await ServerClient.LoginByKratosAsync();
                if (autoLoginSuccess)
                {
                    // updateUserInfo catches its own exceptions, so the login counts as successful
                    // here even if fetching user info failed and userInfo kept its old value.
                    await updateUserInfo();
                    loginSuccess = true;
                }
            }
            catch (NetClientException ex)
            {
                // Only NetClientException is caught for the token step. Any other exception from
                // it propagates out of AutoLogin without the Steam route being tried.
                Debug.Log(string.Format("使用缓存的token自动登录失败: {0}", ex));
            }
            if (loginSuccess)
            {
                return true;
            }
            try
            {
                // Every exception from the Steam route is caught and logged, and the result stays
                // false.
                var success = await steamLogin();
                if (success)
                {
                    loginSuccess = true;
                }
            }
            catch (Exception ex)
            {
                Debug.Log(string.Format("Steam自动登录失败: {0}", ex));
            }
            return loginSuccess;
        }

        public async Task<string> GetEULAAndPrivacyPolicy()
        {
            string eula = await ServerClient.GetEULAAsync();
            string policy = await ServerClient.GetPrivacyPolicyAsync();
            // The two texts are fetched one after another and joined with a single newline.
            return eula + "\n" + policy;
        }

        public async Task logout()
        {
            if (ServerClient == null)
            {
                return;
            }
            // clearUserInfo runs only after LogoutKratos returns; if that call throws, the cached
            // user is kept.
            await ServerClient.LogoutKratos();
            clearUserInfo();
        }

        public void clearUserInfo()
        {
            userInfo = null;
        }

        /// <summary>
        /// A non-empty session string from the password login counts as a first success, and
        /// LoginByKratosAsync must then also succeed before user info is loaded. A null or empty
        /// session returns false.
        /// </summary>
        public async Task<bool> login(string email, string password)
        {
            var session = await ServerClient.LoginViaPassword(email, password);
            if (!string.IsNullOrEmpty(session))
            {
                var success = await ServerClient.LoginByKratosAsync();
                if (success)
                {
                    await updateUserInfo();
                    return true;
                }
            }
            return false;
        }
        public Task register(AccountInfo account)
        {
            
            // Returns ServerClient's task directly, so errors surface to whoever awaits it. The
            // account's uid and guest fields are not sent.
            var result = ServerClient.RegisterViaPassword(account.mail, account.password, account.nickName, account.language);
            return result;
        }

        public Task<byte[]> getCaptchaImage()
        {
            return ServerClient.GetCaptchaImageAsync();
        }

        public PublicBasicUserInfo GetUserInfo(int uid)
        {
            return ServerClient.GetUserInfo(uid, false);
        }

        /// <summary>
        /// Unlike updateUserInfo, the user info fetch here is not wrapped in a try, so its
        /// exceptions reach the caller.
        /// </summary>
        public async Task<bool> GuestLogin()
        {
            var success = await ServerClient.GuestLoginAsync();
            if (success)
            {
                userInfo = await ServerClient.GetUserInfoAsync();
            }
            return success;
        }

        public async Task ChangeUserNickname(string nick)
        {
            await ServerClient.ChangeUserInfoAsync(nick);
            // After the change, userInfo is reloaded so that the cached fields match the server.
            userInfo = await ServerClient.GetUserInfoAsync();
        }

        public async Task ChangeUserPassword(string newPass)
        {
            await ServerClient.ChangePassword(newPass);
            userInfo = await ServerClient.GetUserInfoAsync();
        }

        public Task<bool> recoverRequest(string mail)
        {
            return ServerClient.RecoveryRequest(mail);
        }

        public RoomPlayerData GetSelfInfo()
        {
            return clientLogic.getLocalPlayerData();
        }

        #region Room相关====================================

        public void SwitchMode(bool isLAN)
        {
            clientLogic.SwitchMode(isLAN);
        }

        public Task AddAIPlayer()
        {
            return clientLogic.addAIPlayer();
        }

        public void RemovePlayer(int uid)
        {
        }

        public async Task JoinRoom(string roomID, string password="")
        {
            await clientLogic.joinRoom(roomID, password);
            // The flag is reset only after the join completes; if joinRoom throws, the flag keeps
            // its old value.
            isInitialRoomOwner = false;
        }

        public async Task JoinRoom(string addr, int port, string password="")
        {
            await clientLogic.joinRoom(addr, port, password);
            isInitialRoomOwner = false;
        }

        public async Task CreateRoom(string name="", string password = "", int rule = 0)
        {
            //创建房间
            await clientLogic.createOnlineRoom(name, password, rule);
            // A fresh HearthstoneOption supplies the default values, which are written as room
            // props keyed by the RoomDataPropName.Option names.
            HearthstoneOption option = new TouhouHeartstone.HearthstoneOption();
            // Timeouts are cast to int to match RoomDataPropName, which reads them with
            // getOption<int>. SortedPlayers is not written here, so getSortedPlayers returns null
            // until something sets it.
            await roomClient.SetRoomPropBatch(
                new List<KeyValuePair<string, object>> {
                    new KeyValuePair<string, object>(RoomDataPropName.Option.RandomSeed.ToString(), option.randomSeed),
                    new KeyValuePair<string, object>(RoomDataPropName.Option.Shuffle.ToString(), option.shuffle),
                    new KeyValuePair<string, object>(RoomDataPropName.Option.StartGem.ToString(), option.startGem),
                    new KeyValuePair<string, object>(RoomDataPropName.Option.TimeoutForInitReplace.ToString(), (int)option.timeoutForInitReplace),
                    new KeyValuePair<string, object>(RoomDataPropName.Option.TimeoutForTurn.ToString(), (int)option.timeoutForTurn),
                    new KeyValuePair<string, object>(RoomDataPropName.Option.CardPools.ToString(), option.cardPools),
                }
            );
            // Set only after both the room creation and the prop batch have succeeded.
            isInitialRoomOwner = true;
        }

        public async Task CreateLocalRoom(string playerName)
        {
            await clientLogic.createLocalRoom(playerName);
        }

        public void ClearRoom()
        {
            // QuitRoom runs first, so the local player leaves before the LAN room is destroyed.
            // Only the client that created a LAN room destroys it.
            QuitRoom();            
            if (clientLogic.curNetwork is LANNetworking lanNetwork && isInitialRoomOwner)
            {
                lanNetwork.DestroyRoom();
            }
        }

        public void QuitRoom()
        {
            // The local player's props are cleared before leaving, so localPlayer must be non-null
            // here, or this throws NullReferenceException.
            localPlayer.propDict.Clear();
            clientLogic.quitRoom();
        }
        #endregion

        /// <summary>
        /// Sends a chat message to the other players of the room; they get it through OnRecvChat.
        /// </summary>
        public Task SendChat(string message)
        {
            return clientLogic.sendChat(message);
        }

        public Task StartGame()
        {
            // Uses whichever network ClientLogic currently holds, LAN or online.
            return clientLogic.curNetwork.GameStart();
        }
        public void ReloadRoomList()
        {
            clientLogic.refreshRoomList();
        }

        public async Task<bool> steamLogin()
        {
            // Returns false without contacting the server when SteamManager is not valid.
            // Otherwise it follows the same session-then-LoginByKratosAsync steps as login.
            if (!SteamManager.isValid)
            {
                return false;
            }
            var ticket = await SteamManager.getAuthTicketForWebApi();
            var session = await ServerClient.LoginViaSteam(SteamManager.client, ticket);
            if (!string.IsNullOrEmpty(session))
            {
                var success = await ServerClient.LoginByKratosAsync();
                if (success)
                {
                    await updateUserInfo();
                    return true;
                }
            }
            return false;
        }

        public async Task steamRegister(string email, string nickname, string language)
        {
            // A fresh Web API ticket is fetched for each call and sent together with
            // SteamManager.client.
            var ticket = await SteamManager.getAuthTicketForWebApi();
            await ServerClient.RegisterViaSteam(SteamManager.client, ticket, email, nickname, language);
        }

        public async Task<bool> linkSteam()
        {
            var ticket = await SteamManager.getAuthTicketForWebApi();
            return await ServerClient.LinkSteam(SteamManager.client, ticket);
        }

        public async Task<bool> unlinkSteam()
        {
            return await ServerClient.UnlinkSteam();
        }

        public async Task<bool> isAccountSteamLinked()
        {
            // Guests get false without any request being made.
            if (isGuest)
            {
                return false;
            }
            try
            {
                var info = await ServerClient.Kratos.WhoAmI();
                // The account counts as linked when the WhoAmI identity carries a non-empty public
                // steamid. A null anywhere along the null-conditional chain counts as not linked,
                // and exceptions are logged and give false.
                return !(string.IsNullOrEmpty(info?.identity?.metadata_public?.steamid));
            }
            catch (Exception ex)
            {
                Debug.LogError($"获取帐号状态失败：{ex}");
            }
            return false;
        }

        public void initCookie()
        {
            // The cookie store lives in a file named token under Unity's persistentDataPath.
            var session = System.IO.Path.Combine(Application.persistentDataPath, "token");
            ServerClient.InitCookie(session);
        }

        /// <summary>
        /// These workshop, comment and rating methods pass their arguments unchanged to
        /// ServerClient and return its task, so errors and paging limits come from ServerClient.
        /// </summary>
        public Task<WorkshopCardPoolInfo[]> getWorkshopUserCardPool(int uid, int offset, int limit, string sorting)
        {
            return ServerClient.WorkshopGetUserCardPools(uid, offset, limit, sorting);
        }
        public Task<WorkshopCardPoolInfo[]> getWorkshopPageCardPool(int offset, int limit, string keywords, string sorting)
        {
            return ServerClient.WorkshopSearchCardPools(offset, limit, keywords, sorting);
        }
        public Task<WorkshopCardPoolInfo> getWorkshopCardPool(long id, int version)
        {
            return ServerClient.WorkshopGetCardPool(id, version);
        }
        public Task<byte[]> getWorkshopResource(string type, string id)
        {
            return ServerClient.WorkshopGetResourceAsync(type, id);
        }

        public Task<string[]> uploadWorkshopCardPool(string desc, byte[] data)
        {
            return ServerClient.WorkshopUploadAsync(desc, data);
        }

        public Task uploadWorkshopResource(string type, string id, byte[] data)
        {
            return ServerClient.WorkshopUploadResourceAsync(type, id, data);
        }

        public Task<bool> deleteWorkshopCardPool(long id, int version)
        {
            return ServerClient.WorkshopDeleteCardPool(id, version);
        }

        public Task<WorkshopCardPoolReview[]> getWorkshopCardPoolReviews(long id, int version)
        {
            return ServerClient.WorkshopGetCardPoolReviews(id, version);
        }

        public Task<bool[]> areCardPoolsUploadedToWorkshop(params long[] cardPoolsId)
        {
            return ServerClient.AreCardPoolsUploadedToWorkshop(cardPoolsId);
        }

        public Task<string> getWorkshopEULA()
        {
            return ServerClient.WorkshopGetEULA();
        }
        
        public Task<WorkshopCardPoolComment[]> getWorkshopCardPoolComments(long cardPoolId, int offset, int count)
        {
            return ServerClient.getWorkshopCardPoolComments(cardPoolId, offset, count);
        }
        public Task postWorkshopCardPoolComment(long cardPoolId, string comment, bool positive)
        {
            return ServerClient.postWorkshopCardPoolComment(cardPoolId, comment, positive);
        }
        public Task<WorkshopCardComment[]> getWorkshopCardComments(long cardPoolId, int cardId, int offset, int count)
        {
            return ServerClient.getWorkshopCardComments(cardPoolId, cardId, offset, count);
        }
        public Task postWorkshopCardComment(long cardPoolId, int cardId, string comment)
        {
            return ServerClient.postWorkshopCardComment(cardPoolId, cardId, comment);
        }

        public Task<WorkshopCardPoolRating> getCardPoolRating(long id)
        {
            return ServerClient.GetCardPoolRating(id);
        }
        public Task rateCardPoolCards(long id, string parameters)
        {
            return ServerClient.RateCardPoolCards(id, parameters);
        }
        public Task<WorkshopCardPoolRating> getCardRating(long poolId, int id)
        {
            return ServerClient.GetCardRating(poolId, id);
        }
        public Task setCardRating(long poolId, int id, bool value)
        {
            return ServerClient.SetCardRating(poolId, id, value);
        }
        public Task<int> getMyCardRating(long poolId, int id)
        {
            return ServerClient.GetMyCardRating(poolId, id);
        }

        public void update()
        {
            // Delegates to ClientLogic.update and does nothing else.
            clientLogic.update();
        }

        public void setServerAddress(string address)
        {
            ServerClient.SetClientBaseUri(address);
            // userInfo is cleared, so Logined and AccountIsValid stay false until a new login
            // against the new address.
            clearUserInfo();
        }

        public async Task<bool> NewKratosClient()
        {
            try
            {
               // Any exception is logged as an error and turned into false.
               return await ServerClient.NewKratosClient();
            }
            catch (Exception ex)
            {
                Debug.LogError($"Kratos初始化失败：{ex}");
            }
            return false;
        }

        public void setLanguage(string language)
        {
            ServerClient.SetLanguage(language);
        }

        public async Task updateUserInfo()
        {
            try
            {
                // Exceptions are logged as warnings and swallowed, leaving userInfo unchanged, so
                // callers cannot tell from this method whether the refresh worked.
                userInfo = await ServerClient.GetUserInfoAsync();
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"获取用户信息发生异常：{ex}");
            }
        }

        #region 内部实现
        private void LocalLanLogic_onRoomListChange(LobbyRoomDataList obj)
        {
            onRoomListChange?.Invoke(obj);
        }

        private void roomPlayerDataChangeEvtHandler(RoomPlayerData[] obj)
        {
            OnPlayerDataChange?.Invoke(obj);
        }

        private void roomDataChangeEvtHandler(RoomData obj)
        {
            OnRoomDataChange?.Invoke(obj);
        }

        private void roomPropChangeEvtHandler(string key, object value)
        {
            PostRoomPropChange?.Invoke(key, value);
        }

        private Task roomReceiveEvtHandler(int clientID, byte[] data)
        {
            // The bytes must be a MessagePack encoding that the serializer can read as
            // INetworkData; otherwise Deserialize throws before any handler runs.
            TouhouHeartstone.INetworkData obj = MessagePack.MessagePackSerializer.Deserialize<TouhouHeartstone.INetworkData>(data);
            // With no subscriber, the null-conditional gives a null Task. With several
            // subscribers, only the last handler's Task is returned.
            return onReceive?.Invoke(clientID, obj);
        }

        private void onGameStartEvtHandler()
        {
            onGameStart?.Invoke();
        }

        private void roomReceiveChatEvtHandler(ChatMsg obj)
        {
            OnRecvChat?.Invoke(obj);
        }
        private void roomReceiveCardPoolSuggestionHandler(int playerId, CardPoolSuggestion suggestion)
        {
            OnSuggestCardPools?.Invoke(playerId, suggestion);
        }
        private void roomReceiveCardPoolSuggestionAnwserHandler(CardPoolSuggestion suggestion, bool agree)
        {
            OnCardPoolsSuggestionAnwsered?.Invoke(suggestion, agree);
        }

        /// <summary>
        /// Only INetworkData values are accepted; anything else throws ArgumentException before
        /// anything is sent.
        /// </summary>
        async Task<T> IClient.send<T>(T obj)
        {
            if (obj is INetworkData networkData)
            {
                byte[] sendData = MessagePack.MessagePackSerializer.Serialize(networkData);
                byte[] recvData = await clientLogic.curNetwork.Send(sendData);
                // The reply is read back as INetworkData and cast to T, so a reply of another type
                // throws InvalidCastException. Task.FromResult only wraps a value that is already
                // available.
                return (T)await Task.FromResult(MessagePack.MessagePackSerializer.Deserialize<INetworkData>(recvData));
            }
            throw new ArgumentException("要发送接收的数据必须是INetworkData");
        }
        #endregion
    }

    [Serializable]
    public class AccountInfo
    {
        public string password;
        public string mail;
        public string nickName;
        public string language;
        public int uid;
        public bool guest;

        /// <summary>
        /// This mail-less constructor passes null for mail and is the only one that sets guest; the
        /// others leave guest false.
        /// </summary>
        public AccountInfo(string password, string nickName, string language, int uid, bool guest = false) : this(password, null, nickName, language, uid)
        {
            this.guest = guest;
        }

        /// <summary>
        /// In this form, uid is 0.
        /// </summary>
        public AccountInfo(string password, string mail, string nickName, string language) : this(password, mail, nickName, language, 0)
        {
        }

        public AccountInfo(string password, string mail, string nickName, string language, int uid)
        {
            this.password = password;
            this.mail = mail;
            this.nickName = nickName;
            this.language = language;
            this.uid = uid;
        }
    }
}
