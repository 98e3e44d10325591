/*
 * An envelope that pairs a ResultCode and a message with a typed payload. The constructors chain,
 * so each longer one sets only its extra field, and the parameterless one means success.
 */
using System;

namespace NitoriNetwork.Common {
    [Serializable]
    public class ExecuteResult<T> : IExecuteResult {
        /// <summary>
        /// 额外数据，附带其他信息。
        /// <para>类型在对应的方法中有说明。</para>
        /// </summary>
        public T result;

        public ExecuteResult() : this(ResultCode.Success) { }
        public ExecuteResult(ResultCode code) {
            this.code = code;
        }
        public ExecuteResult(ResultCode code, string message) : this(code) {
            this.message = message;
        }

        public ExecuteResult(ResultCode code, string message, T result) : this(code, message) {
            this.result = result;
        }

        public ResultCode code { get; set; }

        public string message { get; set; }
    }

    /// <summary>
    /// 操作结果
    /// </summary>
    [Serializable]
    public class ExecuteResult : ExecuteResult<string> {
        /// <summary>
        /// Fixes the payload type to string. With no arguments the code is Success, and message and
        /// result stay null.
        /// </summary>
        public ExecuteResult() : base(ResultCode.Success) { }

        public ExecuteResult(ResultCode code) : base(code) { }

        public ExecuteResult(ResultCode code, string message) : base(code, message) { }

        public ExecuteResult(ResultCode code, string message, string result) : base(code, message, result) { }
    }
}
