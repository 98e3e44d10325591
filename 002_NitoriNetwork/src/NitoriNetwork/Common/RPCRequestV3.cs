/*
 * Describes one remote call as a method name, an argument array and an expected return type, and
 * moves it through a packet. Only the name and the arguments are written. ReturnType stays with
 * the sender, where RPCNetListener uses it to choose the result type, and it is null on a parsed
 * request.
 */
using LiteNetLib.Utils;
using System;
using System.Linq;
using System.Text;

namespace NitoriNetwork.Common {
    /// <summary>
    /// V3 版本的 RPC 会将参数全部序列化，包括 DataBaseObject
    /// </summary>
    public class RPCRequestV3 {
        /// <summary>
        /// 返回值类型。
        /// <para>
        /// 若为 void 则返回 null
        /// </para>
        /// <para>
        /// 若为 Task&lt;void&gt; 则返回 null
        /// </para>
        /// <para>
        /// 若为 Task 则返回 null
        /// </para>
        /// </summary>
        public Type ReturnType { get; private set; }

        /// <summary>
        /// 调用的方法名
        /// </summary>
        public string MethodName { get; private set; }

        /// <summary>
        /// 调用的参数
        /// </summary>
        public object[] Arguments { get; private set; }

        public RPCRequestV3(Type returnType, string method, params object[] args) {
            ReturnType = returnType;
            MethodName = method;
            Arguments = args;
        }

        /// <summary>
        /// 若不检查返回值，可使用此构造函数
        /// </summary>
        public RPCRequestV3(string method, params object[] args) : this(typeof(void), method, args) { }

        private RPCRequestV3() { }

        /// <summary>
        /// Layout: method name, argument count, then each argument as a type name plus MessagePack
        /// bytes. A null argument is written as an empty name only.
        /// </summary>
        public void Write(NetDataWriter writer) {
            writer.Put(MethodName);
            writer.Put(Arguments.Length);
            foreach (var v in Arguments) {
                v.WriteNetData(writer);
            }
        }

        public void Read(NetDataReader reader) {
            MethodName = reader.GetString();
            int length = reader.GetInt();
            Arguments = new object[length];
            for (int i = 0; i < length; i++) {
                // Each argument is decoded from its own type name, so the receiver gets concrete
                // values, or null, whatever the called method's parameter types are.
                Arguments[i] = reader.GetObject();
            }
        }

        public static RPCRequestV3 Parse(NetDataReader reader) {
            RPCRequestV3 request = new RPCRequestV3();
            try {
                request.Read(reader);
                return request;
            } catch (Exception e) {
                // Adds the method name read so far to the error; it is null if reading the name
                // itself failed.
                throw new Exception($"RPC {request.MethodName} 解析失败", e);
            }
        }

        public override string ToString() {
            // Example: a request for Add with arguments 1 and null, whose ReturnType is void,
            // prints as System.Void Add(Int32 1,  ).
            return $"{ReturnType?.FullName} {MethodName}({string.Join(", ", Arguments.Select(a => $"{a?.GetType().Name} {a}"))})";
        }
    }
}
