using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using LiteNetLib;
using TouhouCardEngine.Shared;

namespace TouhouCardEngine
{
    /// <summary>
    /// 局域网房间的网络，房主同时是房间的服务器
    /// </summary>
    public class LANNetworking : ClientNetworking
    {
        public LANNetworking(string name, ILogger logger = null) : base(name, logger)
        {
        }

        /// <summary>
        /// 房主解散房间
        /// </summary>
        public void DestroyRoom()
        {
            throw new NotImplementedException();
        }

        public override Task GameStart()
        {
            throw new NotImplementedException();
        }

        public override Task<byte[]> Send(byte[] data)
        {
            throw new NotImplementedException();
        }

        public override Task<T> invoke<T>(string mehtod, params object[] args)
        {
            throw new NotImplementedException();
        }

        [Obsolete("Use TypeHelper.GetType")]
        protected override Type getType(string typeName)
        {
            throw new NotImplementedException();
        }

        protected override void OnConnectionRequest(ConnectionRequest request)
        {
            throw new NotImplementedException();
        }

        protected override void OnPeerConnected(NetPeer peer)
        {
            throw new NotImplementedException();
        }

        protected override void OnNetworkLatencyUpdate(NetPeer peer, int latency)
        {
            throw new NotImplementedException();
        }

        protected override void OnNetworkError(IPEndPoint endPoint, SocketError socketError)
        {
            throw new NotImplementedException();
        }

        protected override void OnPeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo)
        {
            throw new NotImplementedException();
        }
    }
}
