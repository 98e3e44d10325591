/*
 * Pending operations guarded by a lock on the inner list. SetResult finds and removes an operation
 * by id under the lock, then completes it after releasing the lock, so completion code never runs
 * while the list is locked.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace NitoriNetwork.Common
{
    /// <summary>
    /// 正在等待回复的操作列表，可以在接收线程和调用线程中同时使用
    /// </summary>
    public class OperationList : IEnumerable<Operation>
    {
        readonly List<Operation> _operations = new List<Operation>();
        public void Add(Operation operation)
        {
            lock (_operations)
                _operations.Add(operation);
        }
        public bool Remove(Operation operation)
        {
            lock (_operations)
                return _operations.Remove(operation);
        }
        public bool Remove(int id)
        {
            lock (_operations)
                return _operations.RemoveAll(o => o.id == id) > 0;
        }
        /// <summary>
        /// 完成并移除指定id的操作，若结果是异常则以异常完成
        /// </summary>
        /// <returns>操作是否存在</returns>
        public bool SetResult(int id, object result)
        {
            Operation operation;
            lock (_operations)
            {
                operation = _operations.FirstOrDefault(o => o.id == id);
                if (operation == null)
                    return false;
                _operations.Remove(operation);
            }
            // A serialized exception sent in place of a result fails the operation instead of
            // handing the wrapper to the waiting caller.
            if (result is ExceptionSerializer exception)
                operation.setException(exception.ToException());
            else
                operation.setResult(result);
            return true;
        }
        public IEnumerator<Operation> GetEnumerator()
        {
            lock (_operations)
                return _operations.ToList().GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
