/*
 * Runs request/response RPC over LiteNetLib peers in both directions. An outgoing invoke registers
 * an operation in opList, sends the command, the operation ID and the serialized request, then
 * starts a timer that cancels the operation if it is still listed when the timeout ends. Incoming
 * requests run through ExecutorV3 and are answered under the same operation ID. Incoming responses
 * complete the pending operation that has that ID. A connection is accepted only if it presents
 * this listener's key.
 */
using LiteNetLib;
using LiteNetLib.Utils;
using System;
using System.Threading.Tasks;
using TouhouCardEngine.Shared;

namespace NitoriNetwork.Common {
    [Obsolete("use grpc")]
    public class RPCNetListener : BasicNetListener {

        /// <summary>
        /// Checked by AcceptIfKey on incoming connections and sent by RPCNetworking.Connect on
        /// outgoing ones, so both ends need the same key.
        /// </summary>
        protected string key { get; }
        protected OperationList opList { get; } = new OperationList();
        public RPCNetListener(string key = "") {
            this.key = key;
            this.ExecutorV3 = new RPCExecutorV3(this.log);
        }

       
        protected override void OnNetworkReceive(NetPeer peer, NetPacketReader reader, DeliveryMethod deliveryMethod, CommandType type) {
            switch (type) {
                case CommandType.RPCRequest:
                    // The handler reads the whole request before its first await, so the packet
                    // reader is no longer used once this call returns.
                    _ = onRPCRequestV3(peer, reader);
                    break;
                case CommandType.RPCResponse:
                    onRPCResponseV3(peer, reader);
                    break;
                default:
                    log?.log($"Unknown command {type}");
                    break;
            }
        }

        /// <summary>
        /// 处理 V3 版本的 RPC 请求
        /// </summary>
        private async Task onRPCRequestV3(NetPeer peer, NetPacketReader reader) {
            try {
                int opID = reader.GetInt();

                RPCResponseV3 resp = new RPCResponseV3();
                try {
                    var request = RPCRequestV3.Parse(reader);
                    log?.logTrace($"执行来自客户端{peer.Id}的远程调用{opID}，{request}");
                    resp = ExecutorV3.invoke(request);
                    // Null means the method declined to reply, so nothing is sent and the caller's
                    // operation is left to its timeout.
                    if (resp == null) {
                        return;
                    }
                    // If the method returned a Task, this awaits it and replaces Result with the
                    // task's value.
                    await resp.Wait();
                } catch (Exception ex) {
                    // A failure in parsing or waiting still produces a reply, and its result is
                    // the exception object itself.
                    resp = new RPCResponseV3(ex);
                    log?.logWarn($"执行来自客户端{peer.Id}的远程调用{opID}时发生异常：{ex}");
                }
                NetDataWriter writer = new NetDataWriter();
                // Packet layout: command, operation ID, then the result. onRPCResponseV3 reads the
                // ID and the result in that order after the base class has read the command.
                writer.Put((int)CommandType.RPCResponse); // 命令
                writer.Put(opID); // 操作ID
                resp.Write(writer);
                peer.Send(writer, DeliveryMethod.ReliableOrdered);
            } catch (Exception ex) {
                throw ex;
            }
        }

        /// <summary>
        /// 处理 V3 版本的 RPC 响应
        /// </summary>
        private void onRPCResponseV3(NetPeer peer, NetPacketReader reader) {
            int clientid = peer.Id;
            int opID = reader.GetInt();
            try {
                RPCResponseV3 resp = new RPCResponseV3(reader);
                log?.logTrace($"收到 RPC {opID} 结果");
                // False means no pending operation has this ID, for example because opTimeout has
                // already removed it, so the late result is dropped.
                if (!opList.SetResult(opID, resp.Result)) {
                    log?.log($"RPC {opID} 未找到。可能是未被请求或已超时。Peer：{clientid}");
                }
            } catch (Exception ex) {
                throw ex;
            }
        }

        public RPCExecutorV3 ExecutorV3 { get; }

        protected override void OnConnectionRequest(ConnectionRequest request) {
            request.AcceptIfKey(key);
        }

        /// <summary>
        /// 执行远程方法，返回指定类型的结果
        /// </summary>
        /// <param name="timeout">超时时间，单位为秒</param>
        public Task<T> invoke<T>(NetPeer peer, RPCRequestV3 request, int timeout = 10) {
            // Example: with the default timeout of 10, the operation is cancelled after 10000 ms
            // unless it is no longer in opList by then.
            var invoke = new RPCOperation<T>();
            opList.Add(invoke);
            NetDataWriter writer = new NetDataWriter();
            writer.Put((int)CommandType.RPCRequest);
            writer.Put(invoke.id);
            request.Write(writer);
            peer.Send(writer, DeliveryMethod.ReliableOrdered);
            log?.logTrace($"执行 RPC {invoke.id}: {request}");
            opTimeout(invoke, timeout);
            return invoke.task;
        }

        /// <summary>
        /// 执行远程方法，结果类型由请求的返回值类型决定
        /// </summary>
        /// <param name="timeout">超时时间，单位为秒</param>
        public Task invoke(NetPeer peer, RPCRequestV3 request, int timeout = 10) {
            // Example: Task<int> makes the operation wait for an int, a non-generic Task becomes
            // object, and a non-task type such as string is used unchanged.
            var type = request.ReturnType;
            if (typeof(Task).IsAssignableFrom(type)) {
                if (type.GenericTypeArguments.Length == 0) {
                    // 返回值是 Task，为 void
                    type = typeof(object);
                } else {
                    // 返回值是泛型的 Task<T>
                    type = type.GenericTypeArguments[0];
                }
            }
            var invoke = new RPCOperationGeneric(type);
            opList.Add(invoke);
            NetDataWriter writer = new NetDataWriter();
            writer.Put((int)CommandType.RPCRequest);
            writer.Put(invoke.id);
            request.Write(writer);
            peer.Send(writer, DeliveryMethod.ReliableOrdered);
            log?.logTrace($"执行 RPC {invoke.id}: {request}");
            opTimeout(invoke, timeout);
            return invoke.task;
        }

        /// <summary>
        /// Cancels only if the operation is still in opList after the delay. When Remove finds
        /// nothing, the timer ends silently.
        /// </summary>
        private async Task opTimeout(Operation invoke, float timeout) {
            // The timeout is in seconds and is converted to milliseconds; any fraction below one
            // millisecond is truncated.
            await Task.Delay((int)(timeout * 1000));
            if (opList.Remove(invoke)) {
                log?.log($"RPC {invoke.id} 超时");
                invoke.setCancel();
            }
        }
    }
}
