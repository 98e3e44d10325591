/*
 * Client side of a room connection built on LiteNetLib. join sends the request as connection data
 * and waits until the host either calls rpcJoined or drops the connection. After that, the client
 * reaches host methods through invoke, and the host pushes changes through the rpc methods, which
 * update the cached room and raise matching events. The fields _joining and hostPeer, shared by
 * join, leave, rpcJoined and OnPeerDisconnected, decide whether a disconnect counts as a failed
 * join or a lost room.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using LiteNetLib;
using LiteNetLib.Utils;
using NitoriNetwork.Common;
using TouhouCardEngine.Shared;

namespace TouhouCardEngine
{
    /// <summary>
    /// 客户端所在房间的网络（局域网或在线房间）：加入房主的房间，向房主调用房间操作，
    /// 房主用rpc开头的方法通知房间的变化
    /// </summary>
    public abstract class ClientNetworking : Networking
    {
        public event Action<RoomData> onRoomDataChange;
        public event Action<string, object> onRoomPropChange;
        public event Action<RoomPlayerData[]> onPlayerDataChange;
        public event Action onGameStart;
        public event Func<int, byte[], Task> onReceiveData;
        public event Action<ChatMsg> onRecvChat;
        public event Action<int, CardPoolSuggestion> onSuggestCardPools;
        public event Action<CardPoolSuggestion, bool> onCardPoolsSuggestionAnwsered;

        /// <summary>
        /// 所在的房间，不在房间中时为null
        /// </summary>
        public RoomData room { get; protected set; }
        public int localPlayerId { get; protected set; }
        public RoomPlayerData localPlayer => room?.getPlayer(localPlayerId);
        /// <summary>
        /// 房主（房间服务器）的连接
        /// </summary>
        protected NetPeer hostPeer { get; set; }
        private TaskCompletionSource<bool> _joining;

        protected ClientNetworking(string name, ILogger logger = null) : base(name, logger)
        {
            // Each notification method is registered under its own name through nameof, so
            // renaming one changes the name it is registered under.
            foreach (var method in new[] { nameof(rpcJoined), nameof(rpcRoomData), nameof(rpcRoomProps), nameof(rpcPlayerProp), nameof(rpcGameStart),
                nameof(rpcReceiveData), nameof(rpcChat), nameof(rpcSuggestCardPools), nameof(rpcCardPoolsSuggestionAnwsered) })
                addRPCMethod(this, method);
        }

        /// <summary>
        /// 房主开始游戏
        /// </summary>
        public virtual Task GameStart() => invoke<object>("hostGameStart");

        /// <summary>
        /// 向房间中的其他玩家发送对局数据，房主转发后回复同样的数据
        /// </summary>
        public virtual Task<byte[]> Send(byte[] data) => invoke<byte[]>("hostSend", data);

        /// <summary>
        /// 连接房主并加入房间，房主拒绝时抛出带有原因的异常
        /// </summary>
        public async Task join(string address, int port, RoomJoinRequest request)
        {
            // The current connection is dropped first. The task source is created before
            // connecting so that the disconnect handler can fail this join.
            leave();
            var writer = new NetDataWriter();
            request.Write(writer);
            _joining = new TaskCompletionSource<bool>();
            hostPeer = net.Connect(address, port, writer);
            // Completes when rpcJoined sets the result, or throws the exception OnPeerDisconnected
            // sets with the host's reason.
            await _joining.Task;
        }

        /// <summary>
        /// 离开房间
        /// </summary>
        public virtual void leave()
        {
            // hostPeer and room are cleared before disconnecting, so the resulting disconnect no
            // longer matches hostPeer and OnPeerDisconnected ignores it. A deliberate leave
            // therefore raises no onRoomDataChange.
            var peer = hostPeer;
            hostPeer = null;
            room = null;
            peer?.Disconnect();
        }

        /// <summary>
        /// 在房主上调用房间操作
        /// </summary>
        public override Task<T> invoke<T>(string mehtod, params object[] args)
        {
            // Without a host connection, the call returns a faulted task instead of throwing right
            // away, so the error shows up when the caller awaits.
            if (hostPeer == null)
                return Task.FromException<T>(new InvalidOperationException("不在房间中"));
            return invoke<T>(hostPeer, mehtod, args);
        }

        [Obsolete("Use TypeHelper.GetType")]
        protected override Type getType(string typeName) => TypeHelper.getType(typeName);

        #region 房主的通知
        protected void rpcJoined(int playerId, RoomData room)
        {
            // The id is stored before rpcRoomData raises onRoomDataChange, so handlers already see
            // localPlayer resolved against the new room.
            localPlayerId = playerId;
            rpcRoomData(room);
            _joining?.TrySetResult(true);
        }

        protected void rpcRoomData(RoomData room)
        {
            this.room = room;
            onRoomDataChange?.Invoke(room);
        }

        protected void rpcRoomProps(string[] names, object[] values)
        {
            // Updates that arrive outside a room are dropped. All values are applied before any
            // event fires, so each onRoomPropChange handler sees the whole batch already in room,
            // with the value read back from propDict. One onRoomDataChange follows.
            if (room == null)
                return;
            for (int i = 0; i < names.Length; i++)
                room.setProp(names[i], ObjectProxy.TryConvertBack(values[i]));
            for (int i = 0; i < names.Length; i++)
                onRoomPropChange?.Invoke(names[i], room.propDict[names[i]]);
            onRoomDataChange?.Invoke(room);
        }

        protected void rpcPlayerProp(int playerId, string name, object value)
        {
            var player = room?.getPlayer(playerId);
            // Updates for a player not in the room are ignored. Handlers get a fresh array copy of
            // the player list.
            if (player == null)
                return;
            player.setProp(name, ObjectProxy.TryConvertBack(value));
            onPlayerDataChange?.Invoke(room.playerDataList.ToArray());
        }

        protected void rpcGameStart() => onGameStart?.Invoke();

        protected void rpcReceiveData(int playerId, byte[] data) => onReceiveData?.Invoke(playerId, data);

        protected void rpcChat(ChatMsg msg) => onRecvChat?.Invoke(msg);

        protected void rpcSuggestCardPools(int playerId, CardPoolSuggestion suggestion) => onSuggestCardPools?.Invoke(playerId, suggestion);

        protected void rpcCardPoolsSuggestionAnwsered(CardPoolSuggestion suggestion, bool agree) => onCardPoolsSuggestionAnwsered?.Invoke(suggestion, agree);
        #endregion

        #region 连接事件
        protected override void OnConnectionRequest(ConnectionRequest request)
        {
            // 客户端不接受连接
            request.Reject();
        }

        protected override void OnPeerConnected(NetPeer peer)
        {
            log?.logTrace($"{name} 已连接到 {peer}");
        }

        protected override void OnNetworkLatencyUpdate(NetPeer peer, int latency)
        {
        }

        protected override void OnNetworkError(IPEndPoint endPoint, SocketError socketError)
        {
            log?.logWarn($"{name} 网络错误：{endPoint} {socketError}");
        }

        /// <summary>
        /// 与房主断开时离开房间；还在加入时，加入失败并带上房主拒绝的原因
        /// </summary>
        protected override void OnPeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo)
        {
            // Disconnects from any peer other than the current host are ignored, including the
            // peer leave just dropped.
            if (peer != hostPeer)
                return;
            hostPeer = null;
            if (_joining != null && !_joining.Task.IsCompleted)
            {
                // The host's reason is read as UTF-8 text from the extra disconnect data when any
                // is present; otherwise the LiteNetLib disconnect reason name is used.
                string reason = disconnectInfo.AdditionalData != null && disconnectInfo.AdditionalData.AvailableBytes > 0
                    ? Encoding.UTF8.GetString(disconnectInfo.AdditionalData.GetRemainingBytes()) : disconnectInfo.Reason.ToString();
                _joining.TrySetException(new Exception(reason));
                return;
            }
            // Losing the host after joining clears the room and raises onRoomDataChange with null.
            if (room != null)
            {
                room = null;
                onRoomDataChange?.Invoke(null);
            }
        }
        #endregion
    }

    /// <summary>
    /// 在线房间的网络：加入服务器托管的房间
    /// </summary>
    public class OnlineNetworking : ClientNetworking
    {
        /// <summary>
        /// Adds no behavior of its own. ClientLogic treats any network that is not a LANNetworking
        /// as online.
        /// </summary>
        public OnlineNetworking(string name, ILogger logger = null) : base(name, logger)
        {
        }
    }
}
