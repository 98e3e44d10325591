/*
 * Tests remote calls between two Networking instances talking over loopback through LiteNetLib.
 * The constructor registers Host's methods on the server and add on the client, starts both, and
 * runs a background loop that polls both instances and queues any exception they throw into
 * pollErrors. It then connects the client and waits up to 5 s for the connection. Each test calls
 * through the client, checks the result, the error text or Host.notified, and then asserts that
 * polling raised nothing. Dispose stops the loop before disposing both instances.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using LiteNetLib;
using MessagePack;
using NitoriNetwork.Common;
using Xunit;

namespace Tests.NitoriNetwork
{
    /// <summary>
    /// The RPC job: two Networking instances on 127.0.0.1, one calling the other's registered methods.
    /// </summary>
    public class RPCTests : IDisposable
    {
        class PeerNetworking : Networking
        {
            public PeerNetworking(string name) : base(name) { }
            /// <summary>
            /// Accepts every connection request unconditionally, so the client's connect with an
            /// empty key is not refused here.
            /// </summary>
            protected override void OnConnectionRequest(ConnectionRequest request) => request.Accept();
            protected override void OnPeerConnected(NetPeer peer) { }
            protected override void OnNetworkLatencyUpdate(NetPeer peer, int latency) { }
            protected override void OnNetworkError(IPEndPoint endPoint, SocketError socketError) { }
            protected override void OnPeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo) { }
            /// <summary>
            /// The overload without a peer throws, and every call in these tests names its peer
            /// explicitly.
            /// </summary>
            public override Task<T> invoke<T>(string mehtod, params object[] args) => throw new NotSupportedException();
            protected override Type getType(string typeName) => TypeHelper.getType(typeName);
        }

        public class Host
        {
            /// <summary>
            /// ping writes this as notifications arrive while the test thread reads it in
            /// SpinUntil, so volatile keeps each read current.
            /// </summary>
            public volatile string notified;
            public Networking caller;
            public int add(int a, int b) => a + b;
            /// <summary>
            /// Calls add back on the server's first peer, which is the client and also registered
            /// add. The reply is received only because relay returns a task instead of blocking the
            /// polling that delivers it.
            /// </summary>
            public Task<int> relay(int a, int b) => caller.invoke<int>(caller.net.FirstPeer, nameof(add), a, b);
            public int fail() => throw new InvalidOperationException("boom");
            public int slow()
            {
                // Blocks for 3 s so that the caller gives up before the reply is sent.
                Thread.Sleep(3000);
                return 1;
            }
            /// <summary>
            /// Its parameter type serializes but cannot be read back, so the server fails while
            /// parsing this request, before take runs.
            /// </summary>
            public int take(Unreadable value) => 0;
            public void ping(string text) => notified = text;
        }

        /// <summary>Serializes, but its reader throws, so the request can't be parsed on arrival.</summary>
        [MessagePackObject]
        public class Unreadable
        {
            [Key(0)]
            public int value;
            public Unreadable() { }
            [SerializationConstructor]
            public Unreadable(int value) => throw new InvalidDataException();
            public class InvalidDataException : Exception { }
        }

        readonly PeerNetworking server = new PeerNetworking("server");
        readonly PeerNetworking client = new PeerNetworking("client");
        readonly Host host = new Host();
        /// <summary>
        /// Collects exceptions that escape update on the polling thread, and every test asserts
        /// that it is empty.
        /// </summary>
        readonly ConcurrentQueue<Exception> pollErrors = new ConcurrentQueue<Exception>();
        readonly CancellationTokenSource stop = new CancellationTokenSource();
        readonly NetPeer peer;

        public RPCTests()
        {
            foreach (var name in new[] { nameof(Host.add), nameof(Host.relay), nameof(Host.fail), nameof(Host.slow), nameof(Host.take), nameof(Host.ping) })
                server.addRPCMethod(host, name);
            client.addRPCMethod(host, nameof(Host.add));
            host.caller = server;
            Assert.True(server.start());
            // Replaces the client's NetManager before start, with the client as its listener and a
            // 2000 ms disconnect timeout.
            client.net = new NetManager(client) { DisconnectTimeout = 2000 };
            Assert.True(client.start());
            // One thread polls both ends about every 5 ms; catching per round keeps the loop alive
            // after a failure so the failure can be asserted on.
            Task.Run(() =>
            {
                while (!stop.IsCancellationRequested)
                {
                    try
                    {
                        server.update();
                        client.update();
                    }
                    catch (Exception e)
                    {
                        pollErrors.Enqueue(e);
                    }
                    Thread.Sleep(5);
                }
            });
            peer = client.net.Connect("127.0.0.1", server.net.LocalPort, string.Empty);
            Assert.True(SpinWait.SpinUntil(() => peer.ConnectionState == ConnectionState.Connected, 5000));
        }

        public void Dispose()
        {
            // Cancels the loop, then sleeps longer than one round's 5 ms pause so that polling has
            // stopped before the instances are disposed.
            stop.Cancel();
            Thread.Sleep(20);
            client.Dispose();
            server.Dispose();
        }

        [Fact]
        public async Task InvokeReturnsTheMethodsResult()
        {
            // WaitAsync bounds each call so that a lost reply fails the test instead of hanging
            // it.
            Assert.Equal(5, await client.invoke<int>(peer, nameof(Host.add), 2, 3).WaitAsync(TimeSpan.FromSeconds(10)));
            // a method that awaits a call back to its caller leaves the polling free for the reply
            Assert.Equal(5, await client.invoke<int>(peer, nameof(Host.relay), 2, 3).WaitAsync(TimeSpan.FromSeconds(5)));
            Assert.Empty(pollErrors);
        }

        [Fact]
        public async Task ErrorsReachTheCaller()
        {
            // ThrowsAnyAsync accepts any exception type; only the message must carry the remote
            // text.
            var thrown = await Assert.ThrowsAnyAsync<Exception>(() => client.invoke<int>(peer, nameof(Host.fail)).WaitAsync(TimeSpan.FromSeconds(10)));
            Assert.Contains("boom", thrown.Message);
            // A request that the receiver can't read is answered with the error, not left unanswered.
            thrown = await Assert.ThrowsAnyAsync<Exception>(() => client.invoke<int>(peer, nameof(Host.take), new Unreadable()).WaitAsync(TimeSpan.FromSeconds(10)));
            // The error returned for an unreadable request names the method that was called.
            Assert.Contains(nameof(Host.take), thrown.Message);
            Assert.Empty(pollErrors);
        }

        [Fact]
        public void NotifyArrives()
        {
            client.notify(peer, nameof(Host.ping), "hello");
            Assert.True(SpinWait.SpinUntil(() => host.notified == "hello", 5000));
            Assert.Empty(pollErrors);
        }

        [Fact]
        public void BroadcastWithANullArgumentArrives()
        {
            // Setting a non-null value first makes the arrival of the null argument observable.
            host.notified = "before";
            client.broadcastPorts = new[] { server.net.LocalPort };
            client.invokeBroadcast(nameof(Host.ping), (string)null);
            Assert.True(SpinWait.SpinUntil(() => host.notified == null, 5000));
            Assert.Empty(pollErrors);
        }

        [Fact]
        public async Task ReplyAfterTimeoutIsIgnored()
        {
            var late = client.invoke<int>(peer, nameof(Host.slow));
            // The call is expected to be cancelled by invoke's own timeout; the 10 s WaitAsync
            // would instead fail with a TimeoutException.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => late.WaitAsync(TimeSpan.FromSeconds(10)));
            // Gives the late reply time to arrive, so the checks below show it raised nothing and
            // the connection still answers.
            Thread.Sleep(1500);
            Assert.Empty(pollErrors);
            Assert.Equal(3, await client.invoke<int>(peer, nameof(Host.add), 1, 2).WaitAsync(TimeSpan.FromSeconds(10)));
        }
    }
}
