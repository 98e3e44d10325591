/*
 * Lets one instance either host a LAN room as that room's server or join another host's room as a
 * client through the base class. Hosting starts with CreateRoom. An incoming connection goes
 * through OnConnectionRequest, which decodes the request and runs checkJoinRequest, and then
 * through OnPeerConnected, which seats the player and sends the room out. Remote calls land in the
 * private host methods registered in the constructor. invokeRPCMethod records the calling peer so
 * `caller` knows who acted, and toPlayers sends the outcome to the remote peers and to the local
 * player. hostedRoom and _peerPlayers are the shared state, and leave and DestroyRoom tear it
 * down.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using LiteNetLib;
using NitoriNetwork.Common;
using TouhouCardEngine.Shared;

namespace TouhouCardEngine
{
    /// <summary>
    /// 局域网房间的网络，房主同时是房间的服务器：接受加入请求，执行房间操作并通知房间中的玩家。
    /// 不是房主时与在线房间一样作为客户端加入其他房主的房间
    /// </summary>
    public class LANNetworking : ClientNetworking
    {
        /// <summary>
        /// 房间密码所在的房间属性
        /// </summary>
        public const string PROP_ROOM_PASSWORD = "RoomPass";

        /// <summary>
        /// 局域网中找到房间时，房间的IP与端口为回复者的地址
        /// </summary>
        public event Action<LobbyRoomData> onRoomFound;

        /// <summary>
        /// 房主读写房间资源（卡池、图片、音效）的位置
        /// </summary>
        public IResourceProvider resProvider { get; set; }
        /// <summary>
        /// 作为房主托管的房间，不是房主时为null
        /// </summary>
        public RoomData hostedRoom { get; private set; }
        /// <summary>
        /// CreateRoom replaces this with a fresh value, and hostGetLobbyRoomData reports it in
        /// broadcast replies.
        /// </summary>
        public string roomId { get; private set; } = Guid.NewGuid().ToString();
        /// <summary>
        /// An entry is added when a connection is accepted, before the player enters
        /// hostedRoom.playerDataList in OnPeerConnected. A pending peer therefore already blocks
        /// duplicate ids, but toPlayers skips it until it is seated.
        /// </summary>
        private Dictionary<NetPeer, RoomPlayerData> _peerPlayers = new Dictionary<NetPeer, RoomPlayerData>();
        /// <summary>
        /// 正在执行的远程调用来自的连接，本地调用时为null
        /// </summary>
        private NetPeer _caller;

        public LANNetworking(string name, ILogger logger = null) : base(name, logger)
        {
            // Every non-public instance method of this class whose name starts with "host" becomes
            // remotely callable. Renaming such a method, or adding one with that prefix, changes
            // what peers can invoke.
            foreach (var method in typeof(LANNetworking).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic).Where(m => m.Name.StartsWith("host")))
                addRPCMethod(this, method);
        }

        /// <summary>
        /// 作为房主创建房间并开始接受加入。localPlayer为null时只作为房间的服务器
        /// </summary>
        public void CreateRoom(RoomData room, RoomPlayerData localPlayer)
        {
            // Leaving first exits any room joined as a client. DestroyRoom then disconnects the
            // peers of a previously hosted room before the new room replaces it.
            leave();
            DestroyRoom();
            hostedRoom = room;
            roomId = Guid.NewGuid().ToString();
            // With no local player, room stays null, so invoke and leave treat this instance as
            // outside the room. If the given ownerId matches no player, the first peer to connect
            // becomes the owner.
            if (localPlayer != null)
            {
                room.playerDataList.Add(localPlayer);
                room.ownerId = localPlayer.id;
                localPlayerId = localPlayer.id;
                this.room = room;
            }
        }

        /// <summary>
        /// 房主解散房间
        /// </summary>
        public void DestroyRoom()
        {
            if (hostedRoom == null)
                return;
            // Iterates over a copy so the dictionary can change during the disconnects, and Clear
            // afterwards guarantees that no peers remain.
            foreach (var peer in _peerPlayers.Keys.ToArray())
                peer.Disconnect();
            _peerPlayers.Clear();
            if (room == hostedRoom)
                room = null;
            hostedRoom = null;
        }

        /// <summary>
        /// 房主离开时房间由剩下的玩家继续使用，没有其他玩家时解散
        /// </summary>
        public override void leave()
        {
            // Clients, and hosts that serve a room without sitting in it, use the base behaviour.
            if (hostedRoom == null || room != hostedRoom)
            {
                base.leave();
                return;
            }
            // hostedRoom stays set, so this instance keeps serving the remaining peers.
            // onPlayersChanged hands ownership on if the local player owned the room.
            hostedRoom.playerDataList.Remove(localPlayer);
            room = null;
            if (_peerPlayers.Count == 0)
            {
                DestroyRoom();
                return;
            }
            onPlayersChanged();
        }

        /// <summary>
        /// 向局域网广播，寻找房间。结果由onRoomFound通知
        /// </summary>
        public void findRooms() => invokeBroadcast(nameof(hostGetLobbyRoomData));

        /// <summary>
        /// 房主在本地执行房间操作，否则在房主上调用
        /// </summary>
        public override Task<T> invoke<T>(string mehtod, params object[] args)
        {
            // A host sitting in its own room runs the call directly instead of sending it over the
            // network. The result comes back as an already completed Task.
            if (hostedRoom == null || room != hostedRoom)
                return base.invoke<T>(mehtod, args);
            try
            {
                // _caller is null during a local call, so `caller` resolves to the local player.
                return Task.FromResult((T)executor.invokeMethod(mehtod, args));
            }
            catch (TargetInvocationException e)
            {
                // The reflective call wraps the method's exceptions, so the inner exception is
                // unwrapped and callers see the method's own exception.
                return Task.FromException<T>(e.InnerException);
            }
        }

        [Obsolete("Use TypeHelper.GetType")]
        protected override Type getType(string typeName) => TypeHelper.getType(typeName);

        /// <summary>
        /// 检查加入请求，返回拒绝的原因，接受时返回null。可以替换请求中的玩家数据
        /// </summary>
        protected virtual string checkJoinRequest(ref RoomJoinRequest request)
        {
            // If the property is missing, password stays null. A null or empty password skips the
            // check.
            hostedRoom.tryGetProp(PROP_ROOM_PASSWORD, out string password);
            if (!string.IsNullOrEmpty(password) && password != request.roomPassword)
                return "房间密码错误";
            int id = request.player.id;
            // Checks both players already seated and connections that were accepted but are not
            // seated yet.
            if (hostedRoom.getPlayer(id) != null || _peerPlayers.Values.Any(p => p.id == id))
                return "该玩家已在房间中";
            return null;
        }

        protected override void OnConnectionRequest(ConnectionRequest request)
        {
            // When not hosting, every incoming connection is refused.
            if (hostedRoom == null)
            {
                request.Reject();
                return;
            }
            RoomJoinRequest join;
            try
            {
                // If the data cannot be parsed, a warning is logged and the request is rejected
                // without a reason.
                join = new RoomJoinRequest(request.Data);
            }
            catch (Exception e)
            {
                log?.logWarn($"{name} 无法读取加入请求：{e}");
                request.Reject();
                return;
            }
            string refusal = checkJoinRequest(ref join);
            if (refusal != null)
            {
                // The refusal text reaches the joiner as UTF-8 bytes in the reject data.
                request.Reject(Encoding.UTF8.GetBytes(refusal));
                return;
            }
            // Accept returns the peer. The player is only recorded here and joins the room list in
            // OnPeerConnected.
            _peerPlayers[request.Accept()] = join.player;
        }

        protected override void OnPeerConnected(NetPeer peer)
        {
            // Connections that were not accepted as host, such as this instance's own connection
            // to another host, go to the base handler.
            if (hostedRoom == null || !_peerPlayers.TryGetValue(peer, out var player))
            {
                base.OnPeerConnected(peer);
                return;
            }
            hostedRoom.playerDataList.Add(player);
            // If the owner is no longer in the list, or never was, the joining player takes
            // ownership.
            if (hostedRoom.getPlayer(hostedRoom.ownerId) == null)
                hostedRoom.ownerId = player.id;
            // The joiner receives its id and the full room. Everyone else gets the refreshed room,
            // with the joiner excluded by reference.
            notify(peer, nameof(rpcJoined), player.id, hostedRoom);
            toPlayers(p => p != player, nameof(rpcRoomData), hostedRoom);
        }

        protected override void OnNetworkLatencyUpdate(NetPeer peer, int latency)
        {
        }

        protected override void OnNetworkError(IPEndPoint endPoint, SocketError socketError)
        {
            base.OnNetworkError(endPoint, socketError);
        }

        protected override void OnPeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo)
        {
            // Remove both drops the entry and returns its player. Disconnects of peers not held
            // here go to the base handler.
            if (hostedRoom == null || !_peerPlayers.Remove(peer, out var player))
            {
                base.OnPeerDisconnected(peer, disconnectInfo);
                return;
            }
            hostedRoom.playerDataList.Remove(player);
            onPlayersChanged();
        }

        protected override RPCResponseV3 invokeRPCMethod(NetPeer peer, RPCRequestV3 request)
        {
            // The finally block resets _caller even if the handler throws, so a later local call
            // is not attributed to this peer.
            _caller = peer;
            try
            {
                return base.invokeRPCMethod(peer, request);
            }
            finally
            {
                _caller = null;
            }
        }

        protected override void OnNetworkReceiveUnconnected(IPEndPoint remoteEndPoint, LiteNetLib.NetPacketReader reader, UnconnectedMessageType messageType, PacketType packetType)
        {
            // Handles replies to findRooms. The replying host reports an empty IP, so the address
            // is taken from the sender's endpoint. Other unconnected packets go to the base
            // handler.
            if (packetType == PacketType.rpcBroadcastResponse)
            {
                if (new RPCResponseV3(reader).Result is LobbyRoomData data)
                {
                    data.SetIP(remoteEndPoint.Address.ToString(), remoteEndPoint.Port);
                    onRoomFound?.Invoke(data);
                }
                return;
            }
            base.OnNetworkReceiveUnconnected(remoteEndPoint, reader, messageType, packetType);
        }

        #region 房主的房间操作
        /// <summary>
        /// This is the player for the current remote peer, the local player for a local call, or
        /// null if the peer has no entry.
        /// </summary>
        private RoomPlayerData caller => _caller == null ? localPlayer : _peerPlayers.GetValueOrDefault(_caller);

        /// <summary>
        /// 通知房间中符合条件的玩家，本地玩家直接执行
        /// </summary>
        private void toPlayers(Func<RoomPlayerData, bool> filter, string method, params object[] args)
        {
            // Iterates over a copy, and notifies a peer only if its player is seated and passes
            // the filter. For example, in OnPeerConnected the joiner is already seated but is
            // excluded by the filter.
            foreach (var pair in _peerPlayers.ToArray())
            {
                if (hostedRoom.playerDataList.Contains(pair.Value) && filter(pair.Value))
                    notify(pair.Key, method, args);
            }
            // The local player counts only when this host sits in the hosted room. Its handler
            // runs directly through the executor instead of through a notification.
            var local = room == hostedRoom ? localPlayer : null;
            if (local != null && filter(local))
                executor.invokeMethod(method, args);
        }

        /// <summary>
        /// 玩家离开后，房主不在房间中时由第一个玩家成为房主
        /// </summary>
        private void onPlayersChanged()
        {
            // Ownership falls to the first Player-type entry in list order, skipping AI and Guest
            // players, or becomes 0 if there is none. For example, [AI -1, Guest 5, Player 7]
            // gives owner 7.
            if (hostedRoom.getPlayer(hostedRoom.ownerId) == null)
                hostedRoom.ownerId = hostedRoom.playerDataList.FirstOrDefault(p => p.type == RoomPlayerType.Player)?.id ?? 0;
            toPlayers(p => true, nameof(rpcRoomData), hostedRoom);
        }

        private void hostSetRoomProps(string[] names, object[] values)
        {
            // Values arrive wrapped and are unwrapped before being stored, then wrapped again for
            // the broadcast. Names and values are paired by index over the names.
            values = values.Select(ObjectProxy.TryConvertBack).ToArray();
            for (int i = 0; i < names.Length; i++)
                hostedRoom.setProp(names[i], values[i]);
            toPlayers(p => true, nameof(rpcRoomProps), names, values.Select(ObjectProxy.TryProxy).ToArray());
        }

        private void hostSetPlayerProp(string name, object value)
        {
            var player = caller;
            value = ObjectProxy.TryConvertBack(value);
            player.setProp(name, value);
            toPlayers(p => true, nameof(rpcPlayerProp), player.id, name, ObjectProxy.TryProxy(value));
        }

        private void hostAddAIPlayer()
        {
            // AI players get negative ids based on how many AI players exist. With none the new id
            // is -1, and with two it is -3.
            int id = -1 - hostedRoom.playerDataList.Count(p => p.type == RoomPlayerType.AI);
            hostedRoom.playerDataList.Add(new RoomPlayerData(id, "AI", RoomPlayerType.AI));
            toPlayers(p => true, nameof(rpcRoomData), hostedRoom);
        }

        private void hostGameStart() => toPlayers(p => true, nameof(rpcGameStart));

        private byte[] hostSend(byte[] data)
        {
            var sender = caller;
            // The data goes to everyone except the sender, and is also returned to the sender as
            // the call's result.
            toPlayers(p => p != sender, nameof(rpcReceiveData), sender.id, data);
            return data;
        }

        private void hostChat(string message)
        {
            var sender = caller;
            // The message carries the sender's id and name and is not echoed back to the sender.
            toPlayers(p => p != sender, nameof(rpcChat), new ChatMsg(sender.id, sender.name, message));
        }

        private void hostSuggestCardPools(CardPoolSuggestion suggestion)
        {
            int playerId = caller.id;
            // Forwards the suggestion only to the current owner, tagged with the suggesting
            // player's id.
            toPlayers(p => p.id == hostedRoom.ownerId, nameof(rpcSuggestCardPools), playerId, suggestion);
        }

        private void hostAnwserCardPoolsSuggestion(int playerId, CardPoolSuggestion suggestion, bool agree)
        {
            // Routes the owner's answer to the player with the given id.
            toPlayers(p => p.id == playerId, nameof(rpcCardPoolsSuggestionAnwsered), suggestion, agree);
        }

        private bool hostResourceExists(string type, string id) => resProvider.ResourceInfo(type, id, out _);

        /// <summary>
        /// Types and ids are paired by index, giving one result per type.
        /// </summary>
        private bool[] hostResourceBatchExists(string[] types, string[] ids) => types.Select((t, i) => hostResourceExists(t, ids[i])).ToArray();

        private void hostUploadResource(string type, string id, byte[] data)
        {
            // The stream is opened with the expected length and disposed when the method ends.
            using var stream = resProvider.OpenWriteResource(type, id, data.Length);
            stream.Write(data, 0, data.Length);
        }

        /// <summary>
        /// 没有这个资源时返回null
        /// </summary>
        private byte[] hostGetResource(string type, string id)
        {
            try
            {
                using var stream = resProvider.OpenReadResource(type, id);
                using var memory = new MemoryStream();
                stream.CopyTo(memory);
                return memory.ToArray();
            }
            catch (FileNotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        /// 回复局域网中寻找房间的广播，不是房主时不回复
        /// </summary>
        private LobbyRoomData hostGetLobbyRoomData()
        {
            // This exception keeps a non-host silent instead of replying to the broadcast.
            if (hostedRoom == null)
                throw new RPCDontResponseException();
            // Missing properties leave their defaults: null for the name and password, and 0 for
            // the mode.
            hostedRoom.tryGetProp("RoomName", out string roomName);
            hostedRoom.tryGetProp(PROP_ROOM_PASSWORD, out string password);
            hostedRoom.tryGetProp("RoomMode", out int mode);
            // The IP is left empty because the receiver fills it in from the reply's source
            // address. The port is this host's local port.
            return new LobbyRoomData(string.Empty, net.LocalPort, roomId, hostedRoom.ownerId, hostedRoom.maxPlayerCount, hostedRoom.playerDataList.Count, roomName, password, mode).ToMaskedData();
        }
        #endregion
    }
}
