/*
 * Provides remote procedure calls over a LiteNetLib NetManager, both as unconnected UDP messages
 * (to one endpoint or as a LAN broadcast) and over connected peers. Every packet starts with an
 * int PacketType; the explicit INetEventListener methods read it and route to virtual dispatchers,
 * which parse an RPCRequestV3, run it through the RPCExecutorV3 and send back an RPCResponseV3.
 * Calls to peers register an Operation in opList whose id travels after the packet type, so the
 * matching response can complete that operation's task. A timer removes and cancels the operation
 * if no reply comes within the manager's disconnect timeout. start must run before any send, and
 * update must be called regularly because callbacks only fire inside PollEvents.
 */
using LiteNetLib;
using LiteNetLib.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using TouhouCardEngine.Shared;

namespace NitoriNetwork.Common
{
    /// <summary>
    /// start passes this instance to the NetManager as its listener, so every LiteNetLib callback
    /// lands here; subclasses supply connection handling and the endpoint-less invoke.
    /// </summary>
    public abstract class Networking : INetEventListener, IDisposable
    {
        public string name { get; }
        /// <summary>
        /// False both before start has created a manager and after Dispose has cleared it.
        /// </summary>
        public bool isRunning
        {
            get
            {
                if (net == null) return false;
                return net.IsRunning;
            }
        }
        /// <summary>
        /// start only creates a manager when this is null, so a manager assigned beforehand keeps
        /// its own settings.
        /// </summary>
        public virtual NetManager net { get; set; }
        public ILogger log { get; protected set; }
        /// <summary>
        /// Operations still waiting for a reply; shared by startOperation, operationTimeout,
        /// getOperation and completeOperation.
        /// </summary>
        protected OperationList opList = new();
        protected Networking(string name, ILogger logger = null)
        {
            this.name = name;
            this.log = logger;
            
            this.executor = new RPCExecutorV3(logger);
        }

        void INetEventListener.OnNetworkReceiveUnconnected(IPEndPoint remoteEndPoint, NetPacketReader reader, UnconnectedMessageType messageType)
        {
            // The type is read first so the reader is positioned at the payload when the
            // dispatcher runs.
            var packetType = (PacketType)reader.GetInt();
            OnNetworkReceiveUnconnected(remoteEndPoint, reader, messageType, packetType);
        }
        void INetEventListener.OnConnectionRequest(ConnectionRequest request) => OnConnectionRequest(request);
        void INetEventListener.OnPeerConnected(NetPeer peer) => OnPeerConnected(peer);
        void INetEventListener.OnNetworkLatencyUpdate(NetPeer peer, int latency) => OnNetworkLatencyUpdate(peer, latency);
        /// <summary>
        /// The Task from OnNetworkReceive is discarded, so an awaited request keeps running after
        /// this callback returns.
        /// </summary>
        void INetEventListener.OnNetworkReceive(NetPeer peer, NetPacketReader reader, byte channelNumber, DeliveryMethod deliveryMethod) => OnNetworkReceive(peer, reader, (PacketType)reader.GetInt());
        void INetEventListener.OnNetworkError(IPEndPoint endPoint, SocketError socketError) => OnNetworkError(endPoint, socketError);
        void INetEventListener.OnPeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo) => OnPeerDisconnected(peer, disconnectInfo);

        /// <summary>
        /// invokeBroadcast sends one copy of the packet to each port in this list.
        /// </summary>
        public int[] broadcastPorts { get; set; } = { 9050 };

        /// <summary>
        /// Unconnected packets carry no operation id, so requests and responses here are not
        /// matched to a pending call.
        /// </summary>
        protected virtual void OnNetworkReceiveUnconnected(IPEndPoint remoteEndPoint, NetPacketReader reader, UnconnectedMessageType messageType, PacketType packetType)
        {
            switch (packetType)
            {
                case PacketType.rpcBroadcastRequest:
                    onReceiveRPCBroadcastRequest(remoteEndPoint, reader);
                    break;

                case PacketType.rpcBroadcastResponse:
                    onReceiveRPCBroadcastResponse(remoteEndPoint, reader);
                    break;

                case PacketType.rpcRequest:
                    onReceiveRPCRequest(remoteEndPoint, reader);
                    break;

                case PacketType.rpcResponse:
                    onReceiveRPCResponse(remoteEndPoint, reader);
                    break;

                default:
                    log?.log("消息类型不匹配");
                    break;

            }
        }

        /// <summary>
        /// Only rpcRequest yields a real task, because that handler waits for the result before
        /// replying.
        /// </summary>
        protected virtual Task OnNetworkReceive(NetPeer peer, NetPacketReader reader, PacketType type)
        {
            switch (type)
            {
                case PacketType.rpcRequest:
                    return onReceiveRPCRequest(peer, reader);


                case PacketType.rpcResponse:
                    onReceiveRPCResponse(peer, reader);
                    break;

                case PacketType.rpcBroadcastRequest:
                    onReceiveRPCBroadcastRequest(peer, reader);
                    break;

                case PacketType.rpcBroadcastResponse:
                    onReceiveRPCBroadcastResponse(peer, reader);
                    break;

                default:
                    log?.logTrace(name + "可能未处理数据包类型：" + type);
                    break;
            }
            
            return Task.CompletedTask;
        }

        #region operations

        /// <summary>
        /// The operation is added before the timer starts. DisconnectTimeout is in milliseconds and
        /// divided as an integer, so the default 60000 gives a 60 s timeout, while anything under
        /// 1000 gives 0 s. Requires net to be non-null.
        /// </summary>
        protected void startOperation(Operation operation, Action onTimeout)
        {
            opList.Add(operation);
            _ = operationTimeout(operation, net.DisconnectTimeout / 1000, onTimeout);
        }

        protected async Task operationTimeout(Operation operation, float timeout, Action onTimeout)
        {
            await Task.Delay((int)(timeout * 1000));

            // Removal by id succeeds only while the operation is still pending; completeOperation
            // removes it first, so a finished call is neither reported nor cancelled.
            if (opList.Remove(operation.id))  //如果在超时时间内任务未完成
            {
                onTimeout?.Invoke(); //通知超时
                operation.setCancel();  //告知任务执行者回复超时
            }
        }

        /// <summary>
        /// Returns null when no pending operation has this id, for example after a timeout.
        /// </summary>
        protected Operation getOperation(int id)
        {
            return opList.FirstOrDefault(o => o.id == id);
        }

        /// <summary>
        /// Exact type match, so subclasses of the given type are not found.
        /// </summary>
        protected Operation getOperation(Type type)
        {
            return opList.FirstOrDefault(o => o.GetType() == type);
        }

        /// <summary>
        /// Matches subclasses as well; the first pending match is returned.
        /// </summary>
        protected T getOperation<T>() where T : Operation
        {
            return opList.FirstOrDefault(o => o is T) as T;
        }

        /// <summary>
        /// A remote failure arrives as an ExceptionSerializer and is rebuilt so the caller's task
        /// faults instead of completing with it. The operation leaves opList afterwards, which
        /// makes a later timeout do nothing.
        /// </summary>
        protected void completeOperation(Operation operation, object result)
        {
            if (result is Exception exception)
            {
                operation.setException(exception);
            }
            else if (result is ExceptionSerializer exceptionSerializer)
            {
                operation.setException(exceptionSerializer.ToException());
            }
            else
            {
                operation.setResult(result);
            }
            opList.Remove(operation);
        }
        #endregion


        protected abstract void OnConnectionRequest(ConnectionRequest request);
        protected abstract void OnPeerConnected(NetPeer peer);
        protected abstract void OnNetworkLatencyUpdate(NetPeer peer, int latency);
        protected abstract void OnNetworkError(IPEndPoint endPoint, SocketError socketError);
        protected abstract void OnPeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo);

        #region rpcMethod
        protected RPCExecutorV3 executor { get; }
        /// <summary>
        /// The cast selects the MethodExecutor overload that takes a MethodInfo.
        /// </summary>
        public void addRPCMethod(object target, MethodInfo method) => ((MethodExecutor)executor).addMethod(target, method);
        /// <summary>
        /// Looks up public or non-public instance methods by name; GetMethod throws
        /// AmbiguousMatchException if the name is overloaded.
        /// </summary>
        public void addRPCMethod(object target, string methodName) => addRPCMethod(target, target.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance));
        public void addRPCMethod(object target, Type t) => executor.addMethod(target, t);
        public void addRPCMethod(Type t) => addRPCMethod(null, t);
        public System.Reflection.MethodInfo getRPCMethod(string name, params object[] args) => executor.getMethod(name, args);
        #endregion

        #region invoke
        /// <summary>
        /// Enables unconnected and broadcast receiving, a 60 s disconnect timeout and a 5 s ping
        /// interval; port 0 lets the system choose a free port, which is then logged.
        /// </summary>
        public virtual bool start(int port = 0)
        {
            if (net == null) net = new(this) { UnconnectedMessagesEnabled = true, BroadcastReceiveEnabled = true, DisconnectTimeout = 60000, PingInterval = 5000 };
            if (net.Start(port))
            {
                log?.log(name + "初始化成功，本地端口：" + net.LocalPort);
                return true;
            }
            else
            {
                log?.logError(name + "初始化失败");
                return false;
            }
        }

        /// <summary>
        /// All event handling, including response matching and operation completion, runs on the
        /// thread that calls this.
        /// </summary>
        public void update()
        {
            net.PollEvents();
        }
        /// <summary>
        /// Clears net, so isRunning becomes false and a later start builds a new manager.
        /// </summary>
        public void Dispose()
        {
            if (net != null)
            {
                net.Stop();
                net = null;
            }
        }

        public void invoke(IPEndPoint ip, string method, params object[] args)
        {
            invoke(ip, PacketType.rpcRequest, method, args);
        }

        /// <summary>
        /// No operation is registered and no task returned; any reply only raises
        /// onInvokeUnconnectedResponse.
        /// </summary>
        public void invoke(IPEndPoint ip, PacketType packetType, string method, params object[] args)
        {

            string msg = name + "远程调用" + method + "(" + string.Join(",", args.Select(a => a?.GetType()?.Name)) + ")";
            log?.logTrace(msg);

            NetDataWriter writer = new();
            writer.Put((int)packetType);
            var request = new RPCRequestV3(method, args);
            request.Write(writer);
            net.SendUnconnectedMessage(writer, ip);
        }

        /// <summary>
        /// The operation is registered before sending so a fast reply can find it. The returned
        /// task ends with the reply, a rebuilt remote exception, or cancellation on timeout.
        /// </summary>
        public Task<T> invoke<T>(NetPeer peer, string method, params object[] args)
        {
            string msg = name + "远程调用" + method + "(" + string.Join(",", args.Select(a => a?.GetType()?.Name)) + ")";
            log?.logTrace(msg);

            RPCOperation<T> operation = new();

            startOperation(operation, () => log?.logWarn(msg + "超时"));

            // Packet layout: packet type, operation id, then the serialized request.
            peer.Send(createRPCRequestWriter(operation, method, args), DeliveryMethod.ReliableOrdered);

            return operation.task;
        }

        public abstract Task<T> invoke<T>(string mehtod, params object[] args);

        [Obsolete("Use TypeHelper.GetType")]
        protected abstract Type getType(string typeName);

        /// <summary>
        /// Writes id 0, and the receiver echoes it back; onReceiveRPCResponse drops that reply when
        /// no pending operation has id 0.
        /// </summary>
        public void notify(NetPeer peer, string method, params object[] args)
        {
            string msg = name + "远程通知" + method + "(" + string.Join(",", args.Select(a => a?.GetType()?.Name)) + ")";
            log?.logTrace(msg);
            peer.Send(createRPCRequestWriter(method, args), DeliveryMethod.ReliableOrdered);
        }

        /// <summary>
        /// One operation covers every peer and each request carries its id, so the task completes
        /// only after all peers answer; one silent peer makes the whole call time out. peers is
        /// enumerated again on each response, so it should not change meanwhile.
        /// </summary>
        public Task<Dictionary<NetPeer, T>> invokeAll<T>(IEnumerable<NetPeer> peers, string method, params object[] args)
        {

            string msg = name + "远程广播调用" + method + "(" + string.Join(",", args.Select(a => a?.GetType()?.Name)) + ")等待全部回复";
            log?.logTrace(msg);

            var operation = new PRCAllOperation<T>(peers);

            startOperation(operation, () => log?.log(msg + "超时"));

            foreach (var peer in peers)
            {
                NetDataWriter writer = new();
                writer.Put((int)PacketType.rpcRequest);
                writer.Put(operation.id);

                var request = new RPCRequestV3(method, args);
                request.Write(writer);

                peer.Send(writer, DeliveryMethod.ReliableOrdered);
            }

            return operation.task;
        }




        /// <summary>
        /// Replies from any host that answers surface through onInvokeBroadcastResponse, not as a
        /// task.
        /// </summary>
        public void invokeBroadcast(string method, params object[] args)
        {

            string msg = name + "广播远程调用" + method + "(" + string.Join(",", args.Select(a => a?.GetType()?.Name)) + ")";
            log?.logTrace(msg);

            NetDataWriter writer = new();
            writer.Put((int)PacketType.rpcBroadcastRequest);
            var request = new RPCRequestV3(method, args);
            request.Write(writer);
            for (int i = 0; i < broadcastPorts.Length; i++)
                net.SendBroadcast(writer, broadcastPorts[i]);
        }
        #endregion

        #region invokeResponse
        /// <summary>
        /// A null response means the call produced nothing to send, so no reply goes out.
        /// </summary>
        private void onReceiveRPCRequest(IPEndPoint ip, NetPacketReader reader)
        {
            log?.logTrace(name + "收到远程调用请求");
            var result = executeRPCRequest(ip, null, reader);
            if (result == null) return;

            net.SendUnconnectedMessage(createRPCResponseWriter(PacketType.rpcResponse, result), ip);
        }

        /// <summary>
        /// The operation id precedes the request in the packet, so it must be read before the
        /// request is parsed.
        /// </summary>
        private async Task onReceiveRPCRequest(NetPeer peer, NetPacketReader reader)
        {
            log?.logTrace(name + "收到远程调用请求");

            var opId = reader.GetInt();
            var result = executeRPCRequest(null, peer, reader);
            if (result == null) return;

            // The reply is sent only after the response's Wait finishes, and it echoes opId so the
            // caller can match it.
            await result.Wait();
            peer.Send(createRPCResponseWriter(PacketType.rpcResponse, opId, result), DeliveryMethod.ReliableOrdered);
        }

        private void onReceiveRPCBroadcastRequest(IPEndPoint ip, NetPacketReader reader)
        {
            log?.logTrace(name + "收到广播远程调用请求");
            var result = executeRPCRequest(ip, null, reader);
            if (result == null) return;

            net.SendUnconnectedMessage(createRPCResponseWriter(PacketType.rpcBroadcastResponse, result), ip);
        }

        /// <summary>
        /// Broadcast replies carry no operation id and are sent without waiting.
        /// </summary>
        private void onReceiveRPCBroadcastRequest(NetPeer peer, NetPacketReader reader)
        {
            log?.logTrace(name + "收到广播远程调用请求");
            var result = executeRPCRequest(null, peer, reader);
            if (result == null) return;

            peer.Send(createRPCResponseWriter(PacketType.rpcBroadcastResponse, result), DeliveryMethod.ReliableOrdered);
        }

        /// <summary>
        /// Any exception from parsing or invoking becomes a response carrying an
        /// ExceptionSerializer, so the caller gets a failure rather than a timeout. A non-null
        /// endPoint selects the endpoint overload, otherwise the peer one.
        /// </summary>
        private RPCResponseV3 executeRPCRequest(IPEndPoint endPoint, NetPeer peer, NetPacketReader reader)
        {
            try
            {
                RPCRequestV3 request = RPCRequestV3.Parse(reader);
                if (endPoint != null)
                    return invokeRPCMethod(endPoint, request);
                else
                    return invokeRPCMethod(peer, request);
            }
            catch (Exception ex)
            {
                log?.logWarn($"{name} 执行远程广播请求时出现错误：{ex}");
                return new RPCResponseV3(new ExceptionSerializer(ex));
            }
        }

        protected NetDataWriter createRPCRequestWriter(Operation operation, string method, object[] args)
        {
            NetDataWriter writer = new();
            writer.Put((int)PacketType.rpcRequest);
            writer.Put(operation.id);

            var request = new RPCRequestV3(method, args);
            request.Write(writer);

            return writer;
        }

        /// <summary>
        /// Shares the request packet layout so the receiver reads the id the same way.
        /// </summary>
        protected NetDataWriter createRPCRequestWriter(string method, object[] args)
        {
            NetDataWriter writer = new();
            writer.Put((int)PacketType.rpcRequest);
            writer.Put(0); // 通知不等待回复，没有对应的操作

            var request = new RPCRequestV3(method, args);
            request.Write(writer);

            return writer;
        }

        protected NetDataWriter createRPCResponseWriter(PacketType packetType, RPCResponseV3 result)
        {
            NetDataWriter writer = new();
            writer.Put((int)packetType);
            result.Write(writer);

            return writer;
        }

        /// <summary>
        /// Matches the request layout: type, echoed operation id, then the response.
        /// </summary>
        protected NetDataWriter createRPCResponseWriter(PacketType packetType, int opId, RPCResponseV3 result)
        {
            NetDataWriter writer = new();
            writer.Put((int)packetType);
            writer.Put(opId);
            result.Write(writer);

            return writer;
        }

        [Obsolete("Use RPCRequestV3")]
        protected virtual object invokeRPCMethod(IPEndPoint ip, string methodName, object[] args)
        {
            return executor.invokeMethod(methodName, args);
        }

        [Obsolete("Use RPCRequestV3")]
        protected virtual object invokeRPCMethod(NetPeer peer, string methodName, object[] args)
        {
            return executor.invokeMethod(methodName, args);
        }

        /// <summary>
        /// Virtual hooks let subclasses use the sender; the base versions ignore it.
        /// </summary>
        protected virtual RPCResponseV3 invokeRPCMethod(IPEndPoint ip, RPCRequestV3 request)
        {
            return executor.invoke(request);
        }

        protected virtual RPCResponseV3 invokeRPCMethod(NetPeer peer, RPCRequestV3 request)
        {
            return executor.invoke(request);
        }

        public event Action<object> onInvokeUnconnectedResponse;

        /// <summary>
        /// The raw result is passed on, so a remote failure reaches subscribers as an
        /// ExceptionSerializer.
        /// </summary>
        private void onReceiveRPCResponse(IPEndPoint ip, NetDataReader reader)
        {

            var response = new RPCResponseV3(reader);
            onInvokeUnconnectedResponse?.Invoke(response.Result);
        }

        /// <summary>
        /// The id is read before the response body because it was written first.
        /// </summary>
        private void onReceiveRPCResponse(NetPeer peer, NetDataReader reader)
        {
            var opid = reader.GetInt();
            var response = new RPCResponseV3(reader);

            var operation = getOperation(opid);
            // Null when the operation timed out or the request was a notification.
            if (operation == null) return; // 操作已超时或不需要回复

            if (operation is IRPCAllOperation opAll)
            {
                // addResult throws for a peer outside the call or a result of the wrong type.
                opAll.addResult(peer, response.Result);
                if (opAll.isAllResponsed())
                {
                    completeOperation(operation, opAll.getResults());
                }
            }
            else
            {
                completeOperation(operation, response.Result);
            }
        }

        public event Action<object> onInvokeBroadcastResponse;
        private void onReceiveRPCBroadcastResponse(IPEndPoint ip, NetDataReader reader)
        {

            var response = new RPCResponseV3(reader);
            onInvokeBroadcastResponse?.Invoke(response.Result);
        }

        private void onReceiveRPCBroadcastResponse(NetPeer peer, NetDataReader reader)
        {
            // No operation id is read, matching the broadcast response layout.
            var response = new RPCResponseV3(reader);
            onInvokeBroadcastResponse?.Invoke(response.Result);
        }
        #endregion
    }

    /// <summary>
    /// Single-reply operation used by invoke to a peer.
    /// </summary>
    class RPCOperation<T> : Operation<T>
    {
        public RPCOperation() : base("invoke") { }
    }

    /// <summary>
    /// Collects one result per peer for invokeAll and reports when every peer has answered.
    /// </summary>
    class PRCAllOperation<T> : Operation<Dictionary<NetPeer, T>>, IRPCAllOperation
    {
        private IEnumerable<NetPeer> _peers;
        private Dictionary<NetPeer, T> _results;
        public PRCAllOperation(IEnumerable<NetPeer> peers) : base("invokeAll")
        {
            _peers = peers;
            _results = new Dictionary<NetPeer, T>();
        }

        /// <summary>
        /// A null result is stored as default(T); a second reply from the same peer overwrites the
        /// first.
        /// </summary>
        public void addResult(NetPeer peer, object obj)
        {
            if (!_peers.Contains(peer))
                throw new KeyNotFoundException("广播调用" + id + "中不包括Peer" + peer.Id);
            if (obj == null)
                _results[peer] = default;
            else if (obj is T result)
                _results[peer] = result;
            else
                throw new InvalidCastException();


        }

        public bool isAllResponsed()
        {
            // With an empty peer list nothing is sent, so no response arrives to trigger this
            // check and the call ends by timeout.
            return _peers.All(p => _results.ContainsKey(p));
        }

        public object getResults()
        {
            // Returns the dictionary itself, which becomes the task result through
            // completeOperation.
            return _results;
        }
    }

    class RPCOperationGeneric : OperationGeneric
    {
        /// <summary>
        /// Builds an operation labelled invoke for the given type.
        /// </summary>
        public RPCOperationGeneric(Type t) : base("invoke", t) { }
    }

    class RPCBroadcastOperation<T> : Operation<T>
    {
        /// <summary>
        /// Labelled invokeBroadcast.
        /// </summary>
        public RPCBroadcastOperation() : base("invokeBroadcast") { }
    }

}
