/*
 * Holds one RPC result and serializes it with NetDataExtension. Wait unwraps a Task result in
 * place, so what gets written is the task's value and not the task.
 */
using LiteNetLib.Utils;
using System.Threading.Tasks;

namespace NitoriNetwork.Common {
    /// <summary>
    /// V3 版本的 RPC 会将参数全部序列化，包括 DataBaseObject
    /// </summary>
    public class RPCResponseV3 {
        /// <summary>
        /// 调用结果
        /// </summary>
        public object Result { get; private set; }

        /// <param name="result">如果为 void 则使用 null</param>
        public RPCResponseV3(object result) {
            Result = result;
        }

        public RPCResponseV3(NetDataReader reader) {
            Result = reader.GetObject();
        }

        public RPCResponseV3() { }

        public void Write(NetDataWriter writer) {
            Result.WriteNetData(writer);
        }

        public void Read(NetDataReader reader) {
            Result = reader.GetObject();
        }

        /// <summary>
        /// Example: a Task&lt;int&gt; completed with 7 leaves Result 7, and a non-generic Task
        /// leaves null. A faulted task rethrows at the await and leaves Result unchanged.
        /// </summary>
        public async Task Wait() {
            if (Result != null) {
                if (Result is Task task) {
                    await task;
                    if (!Result.GetType().IsGenericType) {
                        Result = null;
                        return;
                    }

                    // 解析 Task.Result
                    try {
                        var resultTask = Result.GetType().GetProperty("Result")?.GetValue(Result);
                        // A value of type VoidTaskResult means the task had no result, so it
                        // becomes null. A null value makes GetType throw, which the catch also
                        // turns into null.
                        if (resultTask.GetType().FullName == "System.Threading.Tasks.VoidTaskResult") {
                            Result = null;
                        } else {
                            Result = resultTask;
                        }
                    } catch {
                        Result = null;
                    }
                }
            }
        }
    }
}
