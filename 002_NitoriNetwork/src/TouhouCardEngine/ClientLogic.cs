/*
 * Front end for room play that owns one ClientNetworking at a time, either a LANNetworking or an
 * OnlineNetworking, and replaces it in SwitchMode. Joining and creating switch to the needed mode
 * first, which can drop the room the client was in. Online lookups and room creation go through
 * ServerClient, and LAN rooms found by broadcast land in the same room list. Room, player, card
 * pool and resource operations go to the host as named invoke calls, and the network's events are
 * re-raised as this class's events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NitoriNetwork.Common;
using TouhouCardEngine.Shared;

namespace TouhouCardEngine
{
    /// <summary>
    /// 房间客户端：在局域网与在线房间之间切换，创建、加入、退出房间，转发房间事件
    /// </summary>
    public class ClientLogic : IRoomClient
    {
        public event Action<LobbyRoomDataList> onRoomListChange;
        public event Action onGameStart;
        public event Action<RoomPlayerData[]> OnRoomPlayerDataListChanged;
        public event Action<RoomData> OnRoomDataChange;
        public event Action<string, object> PostRoomPropChange;
        public event Func<int, byte[], Task> OnReceiveData;
        public event Action<ChatMsg> OnRecvChat;
        public event Action<int, CardPoolSuggestion> OnSuggestCardPools;
        public event Action<CardPoolSuggestion, bool> OnCardPoolsSuggestionAnwsered;

        private string _name;
        private int[] _ports;
        private ServerClient _serverClient;
        private ILogger _logger;
        private IResourceProvider _resProvider;
        private LobbyRoomDataList _roomList = new LobbyRoomDataList();
        /// <summary>
        /// 局域网中本机玩家的ID，在线房间中使用服务器上的用户ID
        /// </summary>
        private int _localId = new Random().Next(1, int.MaxValue);

        /// <summary>
        /// 当前所在的房间，不在房间中时为null
        /// </summary>
        public RoomData room => curNetwork?.room;
        /// <summary>
        /// 当前使用的网络（局域网或在线）
        /// </summary>
        public ClientNetworking curNetwork { get; private set; }
        public RoomPlayerData localPlayer => curNetwork?.localPlayer;
        /// <summary>
        /// False when not in a room or when the local player is not found in it; otherwise compares
        /// the room's owner id with the local player's id.
        /// </summary>
        public bool isRoomOwner => room != null && localPlayer != null && room.ownerId == localPlayer.id;
        /// <summary>
        /// 当前网络的本地端口
        /// </summary>
        public int port => curNetwork.net.LocalPort;

        /// <summary>
        /// Only stores its arguments. No network exists until SwitchMode runs, so every member that
        /// dereferences curNetwork needs a SwitchMode call first.
        /// </summary>
        public ClientLogic(string name, int[] ports, ServerClient serverClient, ILogger logger, IResourceProvider resProvider)
        {
            _name = name;
            _ports = ports;
            _serverClient = serverClient;
            _logger = logger;
            _resProvider = resProvider;
        }

        public RoomPlayerData getLocalPlayerData()
        {
            return localPlayer;
        }

        /// <summary>
        /// 切换到局域网或在线网络，切换时离开当前的房间。局域网依次尝试使用配置的端口
        /// </summary>
        public void SwitchMode(bool isLAN)
        {
            // Staying in the same mode keeps the existing network and its room. The test reads as
            // (curNetwork is LANNetworking) == isLAN, because 'is' binds tighter than '=='.
            if (curNetwork != null && curNetwork is LANNetworking == isLAN)
                return;
            // A LAN network may be hosting a room itself, so that room is destroyed before the old
            // network leaves and is disposed.
            if (curNetwork is LANNetworking oldLan)
                oldLan.DestroyRoom();
            curNetwork?.leave();
            curNetwork?.Dispose();
            _roomList.Clear();
            ClientNetworking network;
            if (isLAN)
            {
                var lan = new LANNetworking(_name, _logger) { resProvider = _resProvider };
                lan.onRoomFound += onLANRoomFound;
                network = lan;
            }
            else
                network = new OnlineNetworking(_name, _logger);
            // The lambdas read this class's events when they fire, so handlers added to
            // ClientLogic after the switch still get the network's events.
            network.onRoomDataChange += r => OnRoomDataChange?.Invoke(r);
            network.onRoomPropChange += (n, v) => PostRoomPropChange?.Invoke(n, v);
            network.onPlayerDataChange += p => OnRoomPlayerDataListChanged?.Invoke(p);
            network.onGameStart += () => onGameStart?.Invoke();
            network.onReceiveData += (id, data) => OnReceiveData?.Invoke(id, data);
            network.onRecvChat += m => OnRecvChat?.Invoke(m);
            network.onSuggestCardPools += (id, s) => OnSuggestCardPools?.Invoke(id, s);
            network.onCardPoolsSuggestionAnwsered += (s, a) => OnCardPoolsSuggestionAnwsered?.Invoke(s, a);
            curNetwork = network;
            // For LAN, each configured port is tried in order and the first port start accepts is
            // kept. If none is accepted, or no ports are configured, start() runs without a port,
            // as it always does online. Example: with ports {7777, 7778}, if start(7777) returns
            // false, 7778 is used.
            if (isLAN && _ports != null)
            {
                network.broadcastPorts = _ports;
                foreach (var p in _ports)
                {
                    if (network.start(p))
                        return;
                }
            }
            network.start();
        }

        /// <summary>
        /// 房主向房间加入一个AI玩家
        /// </summary>
        public Task addAIPlayer()
        {
            return curNetwork.invoke<object>("hostAddAIPlayer");
        }

        /// <summary>
        /// 加入服务器上的在线房间
        /// </summary>
        public async Task joinRoom(string roomId, string password)
        {
            SwitchMode(false);
            // The server's room list is searched by RoomID. A missing room throws
            // KeyNotFoundException after the switch to online mode has already happened.
            var lobby = Array.Find(await _serverClient.GetRoomListAsync(), r => r.RoomID == roomId) ?? throw new KeyNotFoundException("房间不存在：" + roomId);
            await joinOnline(lobby, password);
        }

        /// <summary>
        /// 加入局域网中指定地址与端口的房间
        /// </summary>
        public Task joinRoom(string address, int port, string password)
        {
            SwitchMode(true);
            // The LAN player name is the configured name with the local id appended, so "P" with
            // id 42 gives "P42". Room id and session are sent empty.
            var player = new RoomPlayerData(_localId, _name + _localId, RoomPlayerType.Player);
            return curNetwork.join(address, port, new RoomJoinRequest(string.Empty, password ?? string.Empty, string.Empty, player));
        }

        /// <summary>
        /// 创建房间：局域网中由本机作为房主，在线时由服务器创建房间后加入
        /// </summary>
        public async Task createOnlineRoom(string name, string password, int rule)
        {
            // A client already in LAN mode hosts a two-player LAN room itself, storing name,
            // password and rule as room properties. Only otherwise does it switch online, have the
            // server create the room, and join it with the same password.
            if (curNetwork is LANNetworking lan)
            {
                var room = new RoomData { maxPlayerCount = 2 };
                room.setProp("RoomName", name);
                room.setProp(LANNetworking.PROP_ROOM_PASSWORD, password);
                room.setProp("RoomMode", rule);
                lan.CreateRoom(room, new RoomPlayerData(_localId, _name + _localId, RoomPlayerType.Player));
                return;
            }
            SwitchMode(false);
            await joinOnline(await _serverClient.CreateRoomAsync(name, password, rule), password);
        }

        /// <summary>
        /// 创建只有本机玩家的局域网房间，如人机对战
        /// </summary>
        public Task createLocalRoom(string playerName)
        {
            // SwitchMode(true) leaves curNetwork as a LANNetworking, which makes the cast valid.
            SwitchMode(true);
            ((LANNetworking)curNetwork).CreateRoom(new RoomData(), new RoomPlayerData(_localId, playerName, RoomPlayerType.Player));
            return Task.CompletedTask;
        }

        public void quitRoom()
        {
            curNetwork?.leave();
        }

        /// <summary>
        /// 刷新房间列表，结果由onRoomListChange通知：局域网中广播寻找房间，在线时向服务器获取
        /// </summary>
        public async void refreshRoomList()
        {
            // Emptying the list first drops rooms that are gone. In LAN mode, results arrive later
            // one at a time through onLANRoomFound.
            _roomList.Clear();
            if (curNetwork is LANNetworking lan)
            {
                lan.findRooms();
                return;
            }
            // An async void method can't pass failures to its caller, so server errors are logged
            // as warnings and onRoomListChange is not raised.
            try
            {
                foreach (var room in await _serverClient.GetRoomListAsync())
                    _roomList[room.RoomID] = room;
                onRoomListChange?.Invoke(_roomList);
            }
            catch (Exception e)
            {
                _logger?.logWarn($"获取房间列表失败：{e}");
            }
        }

        public void update()
        {
            curNetwork?.update();
        }

        public Task SetRoomProp(string name, object value)
        {
            return SetRoomPropBatch(new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>(name, value) });
        }

        public Task SetRoomPropBatch(List<KeyValuePair<string, object>> props)
        {
            // Names and values travel as two parallel arrays of equal length, where index i pairs
            // name i with value i. Each value passes through ObjectProxy.TryProxy, and
            // rpcRoomProps applies ObjectProxy.TryConvertBack to the values it receives.
            return curNetwork.invoke<object>("hostSetRoomProps", props.Select(p => p.Key).ToArray(), props.Select(p => ObjectProxy.TryProxy(p.Value)).ToArray());
        }

        public Task SetPlayerProp(string name, object value)
        {
            return curNetwork.invoke<object>("hostSetPlayerProp", name, ObjectProxy.TryProxy(value));
        }

        public Task SuggestCardPools(CardPoolSuggestion suggestion)
        {
            return curNetwork.invoke<object>("hostSuggestCardPools", suggestion);
        }

        public Task AnwserCardPoolsSuggestion(int playerId, CardPoolSuggestion suggestion, bool agree)
        {
            return curNetwork.invoke<object>("hostAnwserCardPoolsSuggestion", playerId, suggestion, agree);
        }

        /// <summary>
        /// 向房间中的其他玩家发送聊天消息
        /// </summary>
        public Task sendChat(string message)
        {
            return curNetwork.invoke<object>("hostChat", message);
        }

        public Task<bool> ResourceExistsAsync(ResourceType type, string id)
        {
            return curNetwork.invoke<bool>("hostResourceExists", ResourceTypeHelper.GetString(type), id);
        }

        public Task<bool[]> ResourceBatchExistsAsync(Tuple<ResourceType, string>[] res)
        {
            // Each tuple's type and id are split into two parallel arrays. The host's bool array
            // is returned unchanged.
            return curNetwork.invoke<bool[]>("hostResourceBatchExists", res.Select(r => ResourceTypeHelper.GetString(r.Item1)).ToArray(), res.Select(r => r.Item2).ToArray());
        }

        public Task UploadResourceAsync(ResourceType type, string id, byte[] data)
        {
            return curNetwork.invoke<object>("hostUploadResource", ResourceTypeHelper.GetString(type), id, data);
        }

        /// <summary>
        /// 房主没有这个资源时抛出FileNotFoundException
        /// </summary>
        public async Task<byte[]> GetResourceAsync(ResourceType type, string id)
        {
            // A null reply from the host becomes a FileNotFoundException that carries the id.
            return await curNetwork.invoke<byte[]>("hostGetResource", ResourceTypeHelper.GetString(type), id) ?? throw new FileNotFoundException("房间中没有该资源", id);
        }

        private Task joinOnline(LobbyRoomData lobby, string password)
        {
            // 服务器按会话填写玩家的ID与名字
            var player = new RoomPlayerData(0, _name, RoomPlayerType.Player);
            // A missing session or password is sent as an empty string rather than null.
            return curNetwork.join(lobby.IP, lobby.Port, new RoomJoinRequest(lobby.RoomID, password ?? string.Empty, _serverClient.Session ?? string.Empty, player));
        }

        private void onLANRoomFound(LobbyRoomData room)
        {
            // Entries are keyed by RoomID, so a room announced again replaces its earlier entry
            // instead of being listed twice. Every find raises onRoomListChange with the whole
            // list.
            _roomList[room.RoomID] = room;
            onRoomListChange?.Invoke(_roomList);
        }
    }
}
