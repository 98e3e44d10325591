/*
 * Owns a LiteNetLib NetManager that uses this listener for its callbacks. It starts the manager on
 * a given port or one the system picks, then polls events forever on a thread-pool task, pausing
 * 10 ms between polls. An exception during polling is logged and polling goes on. Outgoing
 * connections send the listener's key.
 */
using LiteNetLib;
using System;
using System.Threading;
using System.Threading.Tasks;
using TouhouCardEngine.Shared;

namespace NitoriNetwork.Common {
    /// <summary>
    /// RPC通信
    /// </summary>
    [Obsolete("use grpc")]
    public class RPCNetworking : RPCNetListener {

        private NetManager server { get; }

        public int Port => server.LocalPort;

        /// <summary>
        /// Throws when NetManager.Start reports failure, so a constructed instance has always
        /// started. Peers are dropped after 10000 ms of silence.
        /// </summary>
        public RPCNetworking(int port, IBasicLogger logger = null, string key = "") : base(key) {
            log = logger;
            server = new NetManager(this) {
                DisconnectTimeout = 10000
            };
            if (!server.Start(port)) {
                log?.logError("无法启动RPC服务器");
                throw new Exception("无法启动RPC服务器");
            }
            log?.log("RPC服务器已启动");
            Task.Run(PollEvent);
        }

        /// <summary>
        /// Starting without a port lets the system choose one, and Port reports which port was
        /// picked.
        /// </summary>
        public RPCNetworking(IBasicLogger logger = null, string key = "") : base(key) {
            log = logger;
            server = new NetManager(this) {
                DisconnectTimeout = 10000
            };
            if (!server.Start()) {
                log?.logError("无法启动RPC服务器");
                throw new Exception("无法启动RPC服务器");
            }
            log?.log("RPC服务器已启动");
            Task.Run(PollEvent);
        }

        public NetPeer Connect(string host, int port) {
            return server.Connect(host, port, key);
        }

        private void PollEvent() {
            while (true) {
                try {
                    // PollEvents delivers queued network events to the listener hooks, so those
                    // hooks run on this loop.
                    server.PollEvents();
                } catch (Exception ex) {
                    log?.logError("PullEvent时出现异常: " + ex);
                }
                Thread.Sleep(10);
            }
        }
    }
}
