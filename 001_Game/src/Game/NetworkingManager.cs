/*
 * Wraps a NetworkingLogic object for the game. onAwake builds it from the account server address,
 * build version, cache manager and port list. It then subscribes to the logic's room, player,
 * card-pool suggestion and game-start events and raises them again as this class's own events,
 * while Update calls logic.update every frame. start, which needs onAwake to have run, creates a
 * Kratos client, sends the current language and begins the auto-login sequence. Most account calls
 * first pass through handleKratosInitException, which creates that client when it is missing or
 * throws. Server error texts are turned into translated messages, first by exact lookup in one
 * table and then by regex lookup in another.
 */
using BJSYGameCore;
using CustomBuilder;
using MukioI18n;
using NitoriNetwork.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TouhouCardEngine;
using UI;
using UnityEngine;

namespace Game
{
    public class NetworkingManager : Manager
    {
        /// <summary> 远程房间数据变更 </summary>
        public event Action<RoomData> onRoomDataChanged;
        /// <summary> 远程房间一个属性值变更 </summary>
        public event Action<string, object> onRoomPropChanged;
        /// <summary> 收到卡池建议 </summary>
        public event Action<int, CardPoolSuggestion> onReceiveCardPoolSuggestion;
        /// <summary> 收到卡池建议的回复 </summary>
        public event Action<CardPoolSuggestion, bool> onReceiveCardPoolSuggestionAnwser;
        /// <summary> 大厅房间列表发生变更（变更的话，服务器自动推送） </summary>
        public event Action<LobbyRoomDataList> onRoomListChanged;
        /// <summary> 发起自动登陆 </summary>
        public event Action onAutoLogin;
        /// <summary> 自动登录完成 </summary>
        public event Action<bool> onAutoLoginFinished;

        /// <summary>
        /// Handed to the NetworkingLogic constructor in onAwake and returned unchanged by getPorts.
        /// </summary>
        [Header("配置")]
        [SerializeField]
        private int[] _ports = { 32900, 32901, 32902 };

        /// <summary>
        /// Only this address feeds serverBaseUri; the snapshot and test addresses are not read
        /// anywhere in this class. The environment variable GAME_SERVER_URI, when set, replaces the
        /// default (e.g. http://127.0.0.1:5000 for the stand-in server).
        /// </summary>
        [Tooltip("正式服务器地址")]
        [SerializeField]
        private string _accountServerBaseUri = Environment.GetEnvironmentVariable("GAME_SERVER_URI") ?? "https://serv.cardgame.example";

        [Tooltip("快照服务器地址")]
        [SerializeField]
        private string _snapshotAccountServerBaseUri = "https://snap.serv.cardgame.example";

        [Tooltip("测试服务器地址")]
        [SerializeField]
        private string _testAccountServerBaseUri = "https://test.serv.cardgame.example";

        /// <summary>
        /// 服务器反馈的错误信息到翻译用key的一一对映表
        /// </summary>
        public static Dictionary<string, string> _netErrorMsgMap = new Dictionary<string, string>()
        {
            [ERROR_MSG_EMAIL_OR_PASSWORD_WRONG] = "邮箱或密码错误",
            [ERROR_MSG_PASSWORD_NULL] = "密码不能为空",
            [ERROR_MSG_ACCOUNT_REGISTERED] = ERROR_TRANSLATION_ACCOUNT_REGISTERED,
            [ERROR_MSG_CANNOT_UNLINK] = ERROR_TRANSLATION_CANNOT_UNLINK,
        };
        /// <summary>
        /// 服务器反馈的错误信息到翻译用key的一一对映表
        /// </summary>
        public static Dictionary<string, string> _regexErrorMsgMap = new Dictionary<string, string>
        {
            [ERROR_MSG_REGEX_INVALID_EMAIL] = ERROR_TRANSLATION_INVALID_EMAIL,
            [ERROR_MSG_REGEX_INVALID_VALUE] = ERROR_TRANSLATION_INVALID_VALUE,
            [ERROR_MSG_REGEX_LENGTH_TOO_SHORT] = ERROR_TRANSLATION_LENGTH_TOO_SHORT,
            [ERROR_MSG_REGEX_PASSWORD_LENGTH] = ERROR_TRANSLATION_PASSWORD_LENGTH,
        };

        #region 网络信息

        /// <summary>
        /// Created once in onAwake. Every wrapper below dereferences it through logic, so none of
        /// them can run before onAwake.
        /// </summary>
        private NetworkingLogic _logic;

        /// <summary>获取主管理器</summary>
        public MainManager main => getManager<MainManager>();
        /// <summary>获取资源管理器</summary>
        public CacheManager cacheManager => main.cache;
        /// <summary>获取游戏部分管理器</summary>
        public GameManager gameManager => main.game;
        /// <summary>获取网络逻辑对象</summary>
        public NetworkingLogic logic => _logic;
        /// <summary>获取远程房间客户端</summary>
        public IRoomClient roomClient => logic.roomClient;
        /// <summary>获取局域网服务器端口</summary>
        private int LANPort => logic.Port;
        /// <summary>
        /// Read only in onAwake when the logic is built, so editing _accountServerBaseUri
        /// afterwards does not move an existing NetworkingLogic. SetServerAddr goes through
        /// logic.setServerAddress instead.
        /// </summary>
        private string serverBaseUri => _accountServerBaseUri;
        /// <summary>
        /// Passed to NetworkingLogic together with the server address when it is constructed.
        /// </summary>
        private string version => BuildInformation.Instance.Version;

        /// <summary>
        /// 在应用开始时启动登录序列
        /// </summary>
        /// <returns></returns>
        public async Task start()
        {
            // Awaited first so the client exists before the language is set and auto-login is
            // checked. Its bool result is ignored here, and validateKratos tries again whenever
            // ServerClient.Kratos is still null.
            await _logic.NewKratosClient();
            setLanguage(main.lang.getLanguage());
            // Not awaited, so start completes when the sequence reaches its first pending await.
            // The auto-login outcome reaches callers only through onAutoLoginFinished.
            startSequence();
        }

        /// <summary>
        /// 初始化Cookie，失败时弹出错误提示
        /// </summary>
        /// <returns></returns>
        public bool initCookie()
        {
            try
            {
                _logic.initCookie();
                return true;
            }
            catch (Exception e)
            {
                // The raw exception text is shown in a confirm dialog and also logged. Returning
                // false tells the caller to stop its flow.
                main.ui.dialog.ShowConfirm(main.lang._("错误"), e.Message, null);
                Debug.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// 翻译网络层的错误信息
        /// </summary>
        /// <param name="exception"></param>
        /// <returns></returns>
        public string translateNetErrorMessage(Exception exception)
        {
            // A Kratos exception can carry several messages; any other exception is translated by
            // its single Message.
            if(exception is KratosNetworkException knne)
            {
                //存在多个message的情况，把它们都翻译了之后用分号分割
                IEnumerable<string> strs = knne.Messages.Select(m => m.text)
                                           //翻译重复的话取第一个，重复只在开发阶段出现，我们只处理正常情况
                                           .Distinct()
                                           .Select(t => translateNetErrorMessage(t));

                // Builds a left fold. For texts A, A, B, Distinct leaves A and B, and the result
                // is the separator template applied to (tA, tB), giving "tA；tB". A third text C
                // gives the template applied to ("tA；tB", tC). While retStr is still empty, any
                // translation replaces it, so an empty translation adds nothing.
                string retStr = string.Empty;
                foreach(string str in strs)
                {
                    if (string.IsNullOrEmpty(retStr))
                        retStr = str;
                    else
                        retStr = main.lang._(ERROR_TRANSLATION_SEPERATOR_TEMPLATE, retStr, str);
                }
                // Empty when the exception carries no messages.
                return retStr;
            }
            else
            {
                return translateNetErrorMessage(exception.Message);
            }
        }

        //一开始各种翻译异常都采用的try-catch，但程序体一大之后臭到怀疑人生。这边决定先投机取巧翻译错误消息，后期有空再处理
        public string translateNetErrorMessage(string message)
        {
            // The whole server text must match a key exactly (the default comparer is
            // case-sensitive). The mapped value is a translation key passed to main.lang._.
            if(_netErrorMsgMap.TryGetValue(message, out string key))
                return main.lang._(key);
            // Tried after the exact table. A message matching neither table is returned as is, so
            // the UI shows the server's own text.
            if (tryTranslateRegexError(message, out string retStr))
                return retStr;

            return message;
        }

        public bool tryTranslateRegexError(string message, out string translated)
        {
            // The first pattern, in the dictionary's enumeration order, whose Regex.Match succeeds
            // anywhere in the message is used; the patterns are not anchored.
            foreach (var pair in _regexErrorMsgMap)
            {
                Match match = Regex.Match(message, pair.Key);
                if (match.Success)
                {
                    // Group 0 is the whole match and is skipped, so the capture groups become
                    // format arguments in order. For example, "length must be >= 8, but got 3"
                    // gives {0}=8 and {1}=3 for the length template.
                    translated = main.lang._(pair.Value, match.Groups.Cast<Group>().Skip(1).Select(g => g.Value).ToArray());
                    return true;
                }
            }
            // With no matching pattern the out value is null and the result false, so
            // translateNetErrorMessage falls back to the raw text.
            translated = null;
            return false;
        }

        /// <summary>
        /// 设置语言，本地和服务器都会设置
        /// </summary>
        public void setLanguage(string language)
        {
            // Turns culture tags into lower case with underscores, e.g. "zh-CN" becomes "zh_cn",
            // before passing them to the logic.
            logic.setLanguage(language.Replace('-', '_').ToLower());
        }

        /// <summary>
        ///  获取验证码图片
        /// </summary>
        public async Task<Sprite> getCaptchaImage()
        {
            // The 512×512 size is only a starting point, because Texture2D.LoadImage replaces the
            // size and pixels with those of the decoded image.
            Texture2D texture = new Texture2D(512, 512);
            try
            {
                // Only NetClientException is caught and turned into a null sprite; any other
                // exception from the fetch propagates to the caller.
                texture.LoadImage(await logic.getCaptchaImage());
            }
            catch (NetClientException ncE)
            {
                Debug.LogWarning(ncE.Message);
                return null;
            }


            // The rect covers the whole loaded texture. A pivot of Vector2.zero puts the sprite's
            // origin at its bottom-left corner.
            Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.zero);
            return sprite;
        }

        public Task<ClientUpdateInfo> getLatestVersion()
        {
            return logic.ServerClient.GetLatestUpdateAsync();
        }

        /// <summary>
        /// 直接开始远程游戏
        /// </summary>
        public void StartRemoteGame()
        {
            logic.StartGame();
        }

        /// <summary>
        /// 检查异常是否是由于认证失败。
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public bool checkExceptionUnauthorized(Exception e)
        {
            // Anything that is not a NetClientException, including null, yields false. Only HTTP
            // 401 yields true.
            var netEx = e as NetClientException;
            if (netEx == null)
                return false;

            return netEx.StatusCode == HttpStatusCode.Unauthorized;
        }

        /// <summary>创建公开远程房间</summary>
        /// <returns></returns>
        public Task createRoom(string name = "", string password = "", int rule = 0)
        {
            // The default empty name and password and rule 0 are forwarded unchanged.
            return logic.CreateRoom(name, password, rule);
        }

        /// <summary>创建本地房间</summary>
        public Task createLocalRoom(string playerName)
        {
            return logic.CreateLocalRoom(playerName);
        }

        /// <summary>加入远程房间</summary>
        /// <returns></returns>
        public Task joinRoom(string roomID, string password = "")
        {
            return logic.JoinRoom(roomID, password);
        }

        /// <summary>加入指定IP和端口的房间</summary>
        /// <returns></returns>
        public Task joinRoom(string addr, int port, string password = "")
        {
            return logic.JoinRoom(addr, port, password);
        }

        /// <summary>
        /// 设置服务器地址，不要前缀https://，但要有端口比如255.255.255.255:6000
        /// 后缀不用（从https开始全都不用）
        /// </summary>
        /// <param name="addr"></param>
        /// <returns></returns>
        public async Task SetServerAddr(string addr)
        {
            logic.setServerAddress(addr);
            // Rerunning start after the address change creates a new Kratos client, sends the
            // language again and restarts auto-login, raising onAutoLogin and onAutoLoginFinished
            // once more.
            await start(); //索性直接重连一次
        }

        /// <summary>
        /// 解析地址，对IP地址直解，对域名转换成IPV4地址
        /// </summary>
        /// <returns></returns>
        public void parseAddress(string addr, int defaultPort, out string ip, out int port)
        {
            Uri ipUri = new Uri("http://" + addr);

            // Only DNS names are resolved; IP literals are taken from Host as written.
            if (ipUri.HostNameType == UriHostNameType.Dns)
            {
                //如果是dns，到地址簿里翻译下adress，考虑到极少数清空下IPV6反而有活，（虽然也不知道我们的服务器有没有），建议的话还是用IPV4吧
                ip = Dns.GetHostAddresses(ipUri.Host).FirstOrDefault(e => e.AddressFamily == AddressFamily.InterNetwork)?.ToString();
            }
            else
            {
                ip = ipUri.Host;
            }

            // Without an explicit port, Uri reports http's default of 80, and 80 is mapped to
            // defaultPort. So "host" gives defaultPort and "host:32901" gives 32901, but an
            // explicit ":80" is also replaced by defaultPort.
            port = ipUri.Port != 80 ? ipUri.Port : defaultPort;
        }

        /// <summary>
        /// 获取地址列表
        /// </summary>
        /// <returns></returns>
        public string[] getAddresses()
        {
            // Collects IPv4 unicast addresses from each adapter that is up, not receive-only and
            // not loopback. Each one is paired with LANPort, e.g. "<address>:32900" when the port
            // is 32900. The array is empty when no adapter qualifies.
            var list = new List<string>();
            foreach (var adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (!adapter.IsReceiveOnly && adapter.OperationalStatus == OperationalStatus.Up && adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    foreach (UnicastIPAddressInformation ip in adapter.GetIPProperties().UnicastAddresses)
                    {
                        if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            list.Add(string.Format("{0}:{1}", ip.Address.ToString(), LANPort));
                        }
                    }
            }
            return list.ToArray();
        }

        /// <summary>
        /// 获取端口列表
        /// </summary>
        /// <returns></returns>
        public int[] getPorts()
        {
            // Returns the serialized array itself, so a caller that changes an element changes
            // this field.
            return _ports;
        }

        /// <summary>
        /// 更新用户信息
        /// </summary>
        /// <returns></returns>
        public Task updateUserInfo()
        {
            return logic.updateUserInfo();
        }

        /// <summary>
        /// 清除用户登陆数据
        /// </summary>
        public void clearUserInfo()
        {
            logic.clearUserInfo();
        }

        public async Task register(AccountInfo accountInfo)
        {
            // Like the other calls that await handleKratosInitException, this throws a
            // NetClientException with the translated init-failure text, before any request, when
            // no Kratos client can be made.
            await handleKratosInitException();
            await logic.register(accountInfo);
        }

        public async Task<bool> login(string email, string password)
        {
            await handleKratosInitException();
            return await logic.login(email, password);
        }
        
        public Task<bool> guestLogin()
        {
            // Unlike login, the guest login is not preceded by a Kratos client check.
            return logic.GuestLogin();
        }

        public async Task logout()
        {
            await logic.logout();
        }

        public async Task<bool> recoverRequest(string mail)
        {
            await handleKratosInitException();
            return await logic.recoverRequest(mail);
        }

        public Task changeUserNickname(string nickname)
        {
            return logic.ChangeUserNickname(nickname);
        }

        public async Task changeUserPassword(string newPass)
        {
            await handleKratosInitException();
            await logic.ChangeUserPassword(newPass);
        }

        public void loadRememberAccount(out bool rememberUserName, out string userName)
        {
            // The flag is stored as an int, 1 or 0, under RememberAccount. The saved UserName is
            // returned only when the flag is set; otherwise userName is null.
            rememberUserName = PlayerPrefs.GetInt("RememberAccount", 0) > 0;
            userName = rememberUserName ? PlayerPrefs.GetString("UserName", null) : null;
        }


        public void saveRememberAccount(bool rememeberUserName)
        {
            // Writes only the flag. The name is written separately by saveRememberedAccount, so
            // clearing the flag leaves the old UserName in PlayerPrefs.
            PlayerPrefs.SetInt("RememberAccount", rememeberUserName ? 1 : 0);
        }

        public void saveRememberedAccount(string userName)
        {
            PlayerPrefs.SetString("UserName", userName);
        }


        public PublicBasicUserInfo getUserInfo(int uid)
        {
            // Synchronous: returns whatever the logic currently holds for this uid.
            return logic.GetUserInfo(uid);
        }

        public async Task steamRegister(string email, string nickname, string language)
        {
            await handleKratosInitException();
            await logic.steamRegister(email, nickname, language);
        }

        public async Task<bool> steamLogin()
        {
            await handleKratosInitException();
            return await logic.steamLogin();
        }

        public async Task<bool> unlinkSteam()
        {
            await handleKratosInitException();
            return await logic.unlinkSteam();
        }

        public async Task<bool> linkSteam()
        {
            await handleKratosInitException();
            return await logic.linkSteam();
        }

        public async Task<bool> isAccountSteamLinked()
        {
            // Returns false instead of throwing when no Kratos client can be obtained, so callers
            // cannot tell that case from an unlinked account.
            if (!await validateKratos())
                return false;

            return await logic.isAccountSteamLinked();
        }

        /// <summary>
        /// 从网络上获取用户上传的卡池，以及分页卡池的排序与关键词搜索
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="offset"></param>
        /// <param name="limit"></param>
        /// <returns></returns>
        public Task<WorkshopCardPoolInfo[]> getWorkshopUserCardPools(int uid, int offset, int limit, string sorting)
        {
            // Offset, limit and the sorting string are passed through unchanged; the
            // searchWorkshopPageCardPools call below adds keywords.
            return logic.getWorkshopUserCardPool(uid, offset, limit, sorting);
        }
        public Task<WorkshopCardPoolInfo[]> searchWorkshopPageCardPools(int offset, int limit, string keywords, string sorting)
        {
            return logic.getWorkshopPageCardPool(offset, limit, keywords, sorting);
        }

        /// <summary>
        /// 获取工坊的卡池包信息
        /// </summary>
        /// <param name="id"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public Task<WorkshopCardPoolInfo> getWorkshopCardPool(long id, int version)
        {
            return logic.getWorkshopCardPool(id, version);
        }

        /// <summary>
        /// 获取卡池的材料
        /// </summary>
        /// <param name="type"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public Task<byte[]> getWorkshopResource(string type, string id)
        {
            return logic.getWorkshopResource(type, id);
        }

        /// <summary>
        /// 上传卡池
        /// </summary>
        public Task<string[]> uploadWorkshopCardPool(string desc, byte[] data)
        {
            return logic.uploadWorkshopCardPool(desc, data);
        }

        /// <summary>
        /// 上传卡池材料
        /// </summary>
        public Task uploadWorkshopResource(string type, string id, byte[] data)
        {
            return logic.uploadWorkshopResource(type, id, data);
        }

        /// <summary>
        /// 从网络上删除一个卡池
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Task<bool> deleteWorkshopCardPool(long id, int version)
        {
            return logic.deleteWorkshopCardPool(id, version);
        }


        /// <summary>
        /// 获取指定卡池的评阅
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Task<WorkshopCardPoolReview[]> getWorkshopCardPoolReviews(long id, int version)
        {
            return logic.getWorkshopCardPoolReviews(id, version);
        }

        /// <summary>
        /// 指定卡池id组，将卡池是否已上传到服务器返回
        /// </summary>
        /// <param name="cardPoolsId"></param>
        /// <returns></returns>
        public Task<bool[]> areCardPoolsUploadedToWorkshop(params long[] cardPoolsId)
        {
            return logic.areCardPoolsUploadedToWorkshop(cardPoolsId);
        }

        /// <summary>
        /// 获取服务器注册时的EULA，无用户信息
        /// </summary>
        /// <returns></returns>
        public Task<string> getWorkshopEULA()
        {
            return logic.getWorkshopEULA();
        }

        /// <summary>
        /// 指定卡池，获取用户评论
        /// </summary>
        /// <param name="cardPoolId"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public Task<WorkshopCardPoolComment[]> getWorkshopCardPoolComments(long cardPoolId, int offset, int count)
        {
            return logic.getWorkshopCardPoolComments(cardPoolId, offset, count);
        }

        /// <summary>
        /// 指定卡池，发送用户评论，需要登录
        /// </summary>
        /// <param name="cardPoolId"></param>
        /// <param name="comment"></param>
        /// <param name="positive">是否好评</param>
        /// <returns></returns>
        public Task postWorkshopCardPoolComment(long cardPoolId, string comment, bool positive)
        {
            return logic.postWorkshopCardPoolComment(cardPoolId, comment, positive);
        }


        /// <summary>
        /// 指定卡片，获取用户评论
        /// </summary>
        /// <param name="cardPoolId"></param>
        /// <param name="cardId"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public Task<WorkshopCardComment[]> getWorkshopCardComments(long cardPoolId, int cardId, int offset, int count)
        {
            return logic.getWorkshopCardComments(cardPoolId, cardId, offset, count);
        }

        /// <summary>
        /// 指定卡片，发送用户评论，需要登录
        /// </summary>
        /// <param name="cardPoolId"></param>
        /// <param name="cardId"></param>
        /// <param name="comment"></param>
        /// <returns></returns>
        public Task postWorkshopCardComment(long cardPoolId, int cardId, string comment)
        {
            return logic.postWorkshopCardComment(cardPoolId, cardId, comment);
        }

        /// <summary>
        /// 指定卡池，获取用户打分
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Task<WorkshopCardPoolRating> getCardPoolRating(long id)
        {
            return logic.getCardPoolRating(id);
        }

        /// <summary>
        /// 指定卡池，提交用户打分
        /// </summary>
        /// <param name="id"></param>
        /// <param name="parameters"></param>
        public Task rateCardPoolCards(long id, string parameters)
        {
            return logic.rateCardPoolCards(id, parameters);
        }

        /// <summary>
        /// 指定卡片，获取用户打分
        /// </summary>
        /// <param name="poolId"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public Task<WorkshopCardPoolRating> getCardRating(long poolId, int id)
        {
            return logic.getCardRating(poolId, id);
        }

        /// <summary>
        /// 指定卡片，对卡片进行打分
        /// </summary>
        /// <param name="poolId"></param>
        /// <param name="id"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public Task setCardRating(long poolId, int id, bool value)
        {
            return logic.setCardRating(poolId, id, value);
        }

        /// <summary>
        /// 指定卡片，获取当前用户基于该卡的打分
        /// </summary>
        /// <param name="poolId"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public Task<int> getMyCardRating(long poolId, int id)
        {
            return logic.getMyCardRating(poolId, id);
        }

        protected override void onAwake()
        {
            base.onAwake();
            // Builds the logic before anything else uses it and hands the same instance to
            // GameManager.nwLogic, so game code and this manager share one connection state.
            _logic = new NetworkingLogic(serverBaseUri, version, cacheManager, _ports);
            gameManager.nwLogic = logic;
            // The logic events are attached here once and are not removed anywhere in this class.
            logic.onRoomListChange += NetworkingLogic_onRoomListChange;
            logic.OnRoomDataChange += NetworkingLogic_OnRoomDataChange;
            logic.PostRoomPropChange += NetworkingLogic_PostRoomPropChange;
            logic.OnPlayerDataChange += NetworkingLogic_OnPlayerDataChange;
            logic.onGameStart += Logic_onGameStart;
            logic.OnSuggestCardPools += NetworkingLogic_OnSuggestCardPools;
            logic.OnCardPoolsSuggestionAnwsered += NetworkingLogic_OnCardPoolsSuggestionAnwsered;
            // Game end is observed on GameManager rather than on the logic; the handler clears the
            // remote room.
            gameManager.onGameEnd += Logic_onGameEnd;
        }

        protected void Start()
        {
        }

        protected void Update()
        {
            // Drives the logic every frame; this relies on onAwake having already created _logic.
            logic.update();
        }

        private void Logic_onGameStart()
        {
            // Passes the logic's CurrentRoom as it stands at the moment the start event fires.
            gameManager.startRemoteGame(logic.CurrentRoom);
        }

        private void Logic_onGameEnd()
        {
            // The room is cleared only while RoomIsValid holds, so a game end without a valid room
            // changes nothing.
            if (logic.RoomIsValid)
                logic.ClearRoom();
        }

        private void NetworkingLogic_OnCardPoolsSuggestionAnwsered(CardPoolSuggestion suggestion, bool agree)
        {
            onReceiveCardPoolSuggestionAnwser?.Invoke(suggestion, agree);
        }

        private void NetworkingLogic_OnPlayerDataChange(RoomPlayerData[] obj)
        {
            // The player array is ignored. The whole current room is sent again through
            // setRoomData, so onRoomDataChanged subscribers also see player changes.
            setRoomData(logic.CurrentRoom);
        }

        private void NetworkingLogic_OnRoomDataChange(RoomData obj)
        {
            setRoomData(obj);
        }

        private void NetworkingLogic_onRoomListChange(LobbyRoomDataList obj)
        {
            onRoomListChanged?.Invoke(obj);
        }

        private void NetworkingLogic_OnSuggestCardPools(int playerId, CardPoolSuggestion suggestion)
        {
            onReceiveCardPoolSuggestion?.Invoke(playerId, suggestion);
        }

        private void NetworkingLogic_PostRoomPropChange(string key, object value)
        {
            onRoomPropChanged?.Invoke(key, value);
        }

        private async Task startSequence()
        {
            // onAutoLogin fires before any check.
            onAutoLogin?.Invoke();
            bool autoLoginSuccess = false;

            // When no Kratos client can be obtained, onAutoLoginFinished fires with false without
            // AutoLogin being called; otherwise it fires with AutoLogin's result.
            if (await validateKratos())
                autoLoginSuccess = await logic.AutoLogin();

            onAutoLoginFinished?.Invoke(autoLoginSuccess);
        }

        private void setRoomData(RoomData room)
        {
            // Logged on every room or player update before subscribers are notified.
            Debug.Log("更新房间信息");
            onRoomDataChanged?.Invoke(room);
        }

        private async Task<bool> validateKratos()
        {
            // With no ServerClient, this returns false without trying to build anything. An
            // existing Kratos client is reused; otherwise NewKratosClient's result decides.
            if (logic.ServerClient == null)
                return false;
            if (logic.ServerClient.Kratos != null)
                return true;

            return await logic.NewKratosClient();
        }
        
        private async Task handleKratosInitException()
        {
            // No HTTP request takes place, so HttpStatusCode.OK is passed and
            // checkExceptionUnauthorized reports false for this exception. The message is the
            // translated init-failure text, which matches neither error table.
            if(!await validateKratos())
                throw new NetClientException(main.lang._(NETWORK_KRATOS_INIT_FAILED), HttpStatusCode.OK, "");
        }

        /// <summary>
        /// 服务器初始化失败时的错误提示
        /// </summary>
        [TranslateMsg("服务器初始化失败时的错误提示")]
        public const string NETWORK_KRATOS_INIT_FAILED = "网络初始化失败，请检查网络连接";
        /// <summary>
        /// These full server texts are looked up exactly by _netErrorMsgMap. Any change in the
        /// server's wording makes the lookup miss, and the untranslated text is shown.
        /// </summary>
        public const string ERROR_MSG_EMAIL_OR_PASSWORD_WRONG = "The provided credentials are invalid, check for spelling mistakes in your password or username, email address, or phone number.";
        public const string ERROR_MSG_PASSWORD_NULL = "Property password is missing.";
        public const string ERROR_MSG_ACCOUNT_REGISTERED = "An account with the same identifier (email, phone, username, ...) exists already.";
        public const string ERROR_MSG_CANNOT_UNLINK = "can not unlink OpenID Connect connection because it is the last remaining first factor credential";
        /// <summary>
        /// These are the regex patterns for _regexErrorMsgMap, and their capture groups fill {0}
        /// and {1} of the paired templates in order. Any text matching the email pattern also
        /// matches the general invalid-value pattern.
        /// </summary>
        public const string ERROR_MSG_REGEX_INVALID_EMAIL = "\"(.+?)\" is not valid \"email\"";
        public const string ERROR_MSG_REGEX_INVALID_VALUE = "\"(.+?)\" is not valid \"(.+?)\"";
        public const string ERROR_MSG_REGEX_LENGTH_TOO_SHORT = "length must be >= ([0-9]+), but got ([0-9]+)";
        /// <summary>
        /// A verbatim string, so \. matches the literal period at the end of the sentence.
        /// </summary>
        public const string ERROR_MSG_REGEX_PASSWORD_LENGTH = @"The password must be at least ([0-9]+) characters long, but got ([0-9]+)\.";
        /// <summary>
        /// The TranslateMsg text is a note for translators. The constant itself is the source
        /// string given to main.lang._.
        /// </summary>
        [TranslateMsg("网络错误")]
        public const string ERROR_TRANSLATION_ACCOUNT_REGISTERED = "该帐号已被注册";
        [TranslateMsg("网络错误")]
        public const string ERROR_TRANSLATION_CANNOT_UNLINK = "无法解绑帐号，必须先为该账号设置密码";
        [TranslateMsg("网络错误，{0}为输入的内容")]
        public const string ERROR_TRANSLATION_INVALID_EMAIL = "\"{0}\"不是有效的邮箱";
        [TranslateMsg("网络错误，{0}为输入的内容，{1}为值类型")]
        public const string ERROR_TRANSLATION_INVALID_VALUE = "\"{0}\"不是有效的\"{1}\"";
        [TranslateMsg("网络错误，{0}为最短长度，{1}为目前长度")]
        public const string ERROR_TRANSLATION_LENGTH_TOO_SHORT = "长度至少为{0}（目前为{1}）";
        [TranslateMsg("网络错误，{0}为最短密码长度，{1}为目前长度")]
        public const string ERROR_TRANSLATION_PASSWORD_LENGTH = "密码长度至少为{0}（目前为{1}）";
        /// <summary>
        /// Joins two messages at a time; translateNetErrorMessage applies it repeatedly to chain
        /// more than two.
        /// </summary>
        [TranslateMsg("网络错误分割符模板，{0}和{1}都为错误信息")]
        public const string ERROR_TRANSLATION_SEPERATOR_TEMPLATE = "{0}；{1}";
        #endregion
    }
}
