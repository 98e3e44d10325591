/*
 * Base of pending operations; subclasses complete one with a result, an exception or cancellation.
 */
using System;
using System.Threading;

namespace NitoriNetwork.Common
{
    /// <summary>
    /// 操作的非泛型基类，每个操作有自己唯一的id
    /// </summary>
    [Serializable]
    public abstract class Operation : IOperation
    {
        static int lastId = 0;
        public int id { get; }
        public string name { get; }
        protected Operation(string name)
        {
            // One shared counter for all operations; Interlocked keeps ids distinct when
            // operations are created on several threads at once.
            id = Interlocked.Increment(ref lastId);
            this.name = name;
        }
        public abstract void setResult(object obj);
        public abstract void setException(Exception e);
        public abstract void setCancel();
    }
}
