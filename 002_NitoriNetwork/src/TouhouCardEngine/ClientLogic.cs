using System;
using System.Collections.Generic;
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

        /// <summary>
        /// 当前所在的房间，不在房间中时为null
        /// </summary>
        public RoomData room { get; private set; }
        /// <summary>
        /// 当前使用的网络（局域网或在线）
        /// </summary>
        public ClientNetworking curNetwork { get; private set; }
        public RoomPlayerData localPlayer { get; private set; }
        public bool isRoomOwner => room != null && localPlayer != null && room.ownerId == localPlayer.id;
        /// <summary>
        /// 当前网络的本地端口
        /// </summary>
        public int port => curNetwork.net.LocalPort;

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

        public void SwitchMode(bool isLAN)
        {
            throw new NotImplementedException();
        }

        public Task addAIPlayer()
        {
            throw new NotImplementedException();
        }

        public Task joinRoom(string roomId, string password)
        {
            throw new NotImplementedException();
        }

        public Task joinRoom(string address, int port, string password)
        {
            throw new NotImplementedException();
        }

        public Task createOnlineRoom(string name, string password, int rule)
        {
            throw new NotImplementedException();
        }

        public Task createLocalRoom(string playerName)
        {
            throw new NotImplementedException();
        }

        public void quitRoom()
        {
            throw new NotImplementedException();
        }

        public void refreshRoomList()
        {
            throw new NotImplementedException();
        }

        public void update()
        {
            curNetwork?.update();
        }

        public Task SetRoomProp(string name, object value)
        {
            throw new NotImplementedException();
        }

        public Task SetRoomPropBatch(List<KeyValuePair<string, object>> props)
        {
            throw new NotImplementedException();
        }

        public Task SetPlayerProp(string name, object value)
        {
            throw new NotImplementedException();
        }

        public Task SuggestCardPools(CardPoolSuggestion suggestion)
        {
            throw new NotImplementedException();
        }

        public Task AnwserCardPoolsSuggestion(int playerId, CardPoolSuggestion suggestion, bool agree)
        {
            throw new NotImplementedException();
        }

        public Task<bool> ResourceExistsAsync(ResourceType type, string id)
        {
            throw new NotImplementedException();
        }

        public Task<bool[]> ResourceBatchExistsAsync(Tuple<ResourceType, string>[] res)
        {
            throw new NotImplementedException();
        }

        public Task UploadResourceAsync(ResourceType type, string id, byte[] data)
        {
            throw new NotImplementedException();
        }

        public Task<byte[]> GetResourceAsync(ResourceType type, string id)
        {
            throw new NotImplementedException();
        }
    }
}
