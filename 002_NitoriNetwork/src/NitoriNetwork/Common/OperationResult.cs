/*
 * Reads and writes a request ID followed by an optional object. The object is written as its
 * type's full name plus a JSON string from the MongoDB BSON driver. An empty name stands for null
 * and has no JSON field after it, and ParseInvoke expects exactly the layout Write produces.
 */
using LiteNetLib.Utils;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using System;

namespace NitoriNetwork.Common {
    [System.Obsolete("不再使用此封装，请直接使用reqID和obj")]
    public class OperationResult {
        public int requestID;
        public object obj;
    }

    public static class OperationResultExt {
        [System.Obsolete]
        public static OperationResult ParseInvoke(LiteNetLib.NetPacketReader reader) {
            var res = new OperationResult {
                requestID = reader.GetInt()
            };
            var tn = reader.GetString();
            if (!string.IsNullOrEmpty(tn)) {
                Type type;
                // An unresolved name throws TypeLoadException here, and the JSON text is then left
                // unread in the packet.
                if (TypeHelper.tryGetType(tn, out type)) {
                    var json = reader.GetString();
                    res.obj = BsonSerializer.Deserialize(json, type);
                } else {
                    throw new TypeLoadException("无法识别的类型" + tn);
                }
            } else {
                res.obj = null;
            }
            return res;
        }

        [System.Obsolete]
        public static void Write(this OperationResult result, NetDataWriter writer) {
            writer.Put(result.requestID);
            if (result.obj != null) {
                writer.Put(result.obj.GetType().FullName);
                writer.Put(result.obj.ToJson());
            } else {
                writer.Put(string.Empty);
            }
        }
    }
}
