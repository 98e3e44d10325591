/*
 * Encodes any object in a LiteNetLib packet as its type's full name followed by length-prefixed
 * MessagePack bytes, and decodes it by resolving that name through TypeHelper. Null is written as
 * the empty string alone, with no byte block. The readers stop after an empty name, which keeps
 * reading and writing aligned.
 */
using LiteNetLib.Utils;
using MessagePack;
using MessagePack.Resolvers;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using System;
using System.Text;

namespace NitoriNetwork.Common {
    public static class NetDataExtension {
        /// <summary>
        /// 写入 object，除了可以处理基本类型外，多新增了 <see cref="TypeInfo"/>
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="obj"></param>
        public static void WriteNetData(this object obj, NetDataWriter writer) {
            if (obj == null) {
                writer.Put(string.Empty);
                return;
            }
            writer.Put(obj.GetType().FullName);
            writer.PutBytesWithLength(MessagePackSerializer.Serialize(obj));
        }

        /// <summary>
        /// 读取 object，除了可以处理基本类型外，多新增了 <see cref="TypeInfo"/>
        /// </summary>
        /// <returns>类型名可能为null，需要注意判断</returns>
        public static (string typeName, byte[] bytes) GetSerializedObject(this NetDataReader reader) {
            var tn = reader.GetString();

            // Only the name is consumed for null, matching the writer, so the next field is read
            // from the right position.
            if (string.IsNullOrEmpty(tn)) {
                return (null, Array.Empty<byte>());
            }
            var dataBytes = reader.GetBytesWithLength();
            return (tn, dataBytes);
        }

        /// <summary>
        /// 读取 object，除了可以处理基本类型外，多新增了 <see cref="TypeInfo"/>
        /// </summary>
        /// <returns>可能为null，需要注意判断</returns>
        public static object GetObject(this NetDataReader reader) {
            var (tn, dataBytes) = GetSerializedObject(reader);

            if (string.IsNullOrEmpty(tn)) {
                return (null);
            }
            Type type = Common.TypeHelper.getType(tn);
            // The byte block has already been read at this point, so the reader stays aligned with
            // the packet even when this throws.
            if (type is null) {
                throw new TypeNotFoundException("无法找到类型：" + tn);
            }
            return MessagePackSerializer.Deserialize(type, dataBytes);
        }
    }
}
