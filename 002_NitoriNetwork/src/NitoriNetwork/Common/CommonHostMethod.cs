/*
 * Builds and sends rpcRequest packets to a set of LiteNetLib peers, and reads their fields back.
 * Every request packet has the same layout: an int packet type, an int request ID, an int client
 * ID, then a length-prefixed byte payload. SendRequest starts a new request from raw data,
 * SendRequestForwarder relays one already received, and ParseRequest reads the three fields after
 * the packet type.
 */
using LiteNetLib;
using LiteNetLib.Utils;
using System;
using System.Collections.Generic;
using TouhouCardEngine.Shared;

namespace NitoriNetwork.Common
{
    public static class CommonHostMethod
    {
        /// <summary>
        /// The reader must already be past the packet type int, so it starts at the request ID; the
        /// fields are copied into a new packet unchanged.
        /// </summary>
        public static void SendRequestForwarder(this Networking nw, IEnumerable<NetPeer> peers, NetPacketReader reader)
        {
            try
            {
                var requestID = reader.GetInt();
                var clientID = reader.GetInt();
                var content = reader.GetBytesWithLength();

                NetDataWriter writer = new();
                writer.Put((int)PacketType.rpcRequest);
                writer.Put(requestID);
                writer.Put(clientID);
                writer.PutBytesWithLength(content);

                nw.log?.logTrace($"{nw.name} 转发来自客户端 {clientID} 的数据: {Convert.ToBase64String(content)}");

                // The one writer buffer is sent to each peer; ReliableOrdered keeps requests in
                // order per peer.
                foreach (var peer in peers) peer.Send(writer, DeliveryMethod.ReliableOrdered);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public static void SendRequest(this Networking nw, IEnumerable<NetPeer> peers, int id, int requestID, byte[] data)
        {
            try
            {
                NetDataWriter writer = new();
                writer.Put((int)PacketType.rpcRequest);
                writer.Put(requestID);
                // The id argument goes into the client ID slot, after the request ID.
                writer.Put(id);
                writer.PutBytesWithLength(data);

                foreach (var peer in peers) peer.Send(writer, DeliveryMethod.ReliableOrdered);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Reads in the same order the senders write, so it expects the reader to be past the
        /// packet type.
        /// </summary>
        public static byte[] ParseRequest(this NetPacketReader reader, out int clientID, out int requestID)
        {
            requestID = reader.GetInt();
            clientID = reader.GetInt();
            return reader.GetBytesWithLength();
        }

    }
}
