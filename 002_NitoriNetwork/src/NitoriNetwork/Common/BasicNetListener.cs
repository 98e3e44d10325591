/*
 * Turns LiteNetLib's listener callbacks into protected hooks that subclasses override. Each
 * explicit interface method forwards to its protected counterpart. For connected and unconnected
 * packets, it first reads one int and casts it to CommandType, so every packet must start with
 * that int and the hook gets the reader just past it. On connect and disconnect, the hook runs
 * first and then the public event is raised. By default every connection request is accepted, and
 * errors and unconnected packets are only logged.
 */
using LiteNetLib;
using LiteNetLib.Utils;
using System;
using System.Net;
using System.Net.Sockets;
using TouhouCardEngine.Shared;

namespace NitoriNetwork.Common {
    [System.Obsolete("Use GRPC")]
    public abstract class BasicNetListener : INetEventListener {
        

        /// <summary>
        /// Sent as an int at the start of every packet. Declaration order gives RPCRequest the
        /// value 0 and RPCResponse the value 1, so reordering these changes the values on the wire.
        /// </summary>
        protected enum CommandType {
            RPCRequest,
            RPCResponse
        }

        /// <summary>
        /// May be null, because every call goes through ?. and a null logger only silences output.
        /// </summary>
        public IBasicLogger log { get; set; }

        protected virtual void OnConnectionRequest(ConnectionRequest request) {
            request.Accept();
        }
        void INetEventListener.OnConnectionRequest(ConnectionRequest request) {
            OnConnectionRequest(request);
        }

        protected virtual void OnNetworkError(IPEndPoint endPoint, SocketError socketError) {
            log?.logWarn($"NetworkError. EP: {endPoint.Address}:{endPoint.Port}, Error: {socketError}");
        }
        void INetEventListener.OnNetworkError(IPEndPoint endPoint, SocketError socketError) {
            OnNetworkError(endPoint, socketError);
        }

        protected virtual void OnNetworkLatencyUpdate(NetPeer peer, int latency) {
        }
        void INetEventListener.OnNetworkLatencyUpdate(NetPeer peer, int latency) {
            OnNetworkLatencyUpdate(peer, latency);
        }

        void INetEventListener.OnNetworkReceive(NetPeer peer, NetPacketReader reader, byte channelNumber, DeliveryMethod deliveryMethod) {
            // This consumes the first int of the payload. An int outside the enum still casts
            // without error and reaches the subclass as an undefined value.
            CommandType commandType = (CommandType)reader.GetInt();
            OnNetworkReceive(peer, reader, deliveryMethod, commandType);
        }
        protected abstract void OnNetworkReceive(NetPeer peer, NetPacketReader reader, DeliveryMethod deliveryMethod, CommandType type);

        protected virtual void OnNetworkReceiveUnconnected(IPEndPoint remoteEndPoint, NetPacketReader reader, UnconnectedMessageType messageType, CommandType type) {
            log?.log($"Received unhandled broadcast packet. EP: {remoteEndPoint}, Type: {messageType}.");
        }

        void INetEventListener.OnNetworkReceiveUnconnected(IPEndPoint remoteEndPoint, NetPacketReader reader, UnconnectedMessageType messageType) {
            CommandType commandType = (CommandType)reader.GetInt();
            OnNetworkReceiveUnconnected(remoteEndPoint, reader, messageType, commandType);
        }

        public event Action<NetPeer> PeerConnected;
        protected virtual void OnPeerConnected(NetPeer peer) {
            log?.log($"Peer {peer.Id} connected.");
        }
        void INetEventListener.OnPeerConnected(NetPeer peer) {
            // The subclass hook runs before external subscribers, so they see any state it sets up
            // for the peer.
            OnPeerConnected(peer);
            PeerConnected?.Invoke(peer);
        }

        public event Action<NetPeer, DisconnectInfo> PeerDisconnected;
        protected virtual void OnPeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo) {
            log?.log($"Peer {peer} disconnected.");
        }

        void INetEventListener.OnPeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo) {
            OnPeerDisconnected(peer, disconnectInfo);
            PeerDisconnected?.Invoke(peer, disconnectInfo);
        }
    }
}
