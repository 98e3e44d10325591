namespace NitoriNetwork.Common {
    public class RPCRequestV3<T> : RPCRequestV3 {
        /// <summary>
        /// Takes ReturnType from T and passes the name and arguments through.
        /// </summary>
        public RPCRequestV3(string method, params object[] args) : base(typeof(T), method, args) { }
    }
}
