/*
 * Pending-operation wrappers over TaskCompletionSource. Operation<T> completes a Task<T> directly.
 * OperationGeneric builds a TaskCompletionSource for an element type known only at runtime and
 * drives it through reflection. Both take an untyped result object, turn null into the default
 * result, reject values of the wrong type, and ignore cancellation once the task has finished.
 */
using System;
using System.Threading.Tasks;

namespace NitoriNetwork.Common {
    [Serializable]
    public class Operation<T> : Operation, IOperation {
        public Task<T> task {
            get {
                return tcs.Task;
            }
        }

        protected TaskCompletionSource<T> tcs { get; } = new TaskCompletionSource<T>();

        public Operation(string name) : base(name) { }

        /// <summary>
        /// Example for Operation&lt;int&gt;: null completes with 0, a boxed 5 completes with 5, and
        /// a string throws InvalidCastException and leaves the task pending.
        /// </summary>
        public override void setResult(object obj) {
            if (obj is null) {
                tcs.SetResult(default(T));
            } else if (obj is T r) {
                tcs.SetResult(r);
            } else {
                throw new InvalidCastException();
            }
        }

        public override void setException(Exception e) {
            tcs.SetException(e);
        }

        public override void setCancel() {
            // Cancel does nothing on a finished task, so a timeout that fires after a result has
            // arrived does not throw.
            if (tcs.Task.IsCompleted || tcs.Task.IsFaulted || tcs.Task.IsCanceled) { return; }
            tcs.SetCanceled();
        }
    }
    
    [Serializable]
    public class OperationGeneric : Operation, IOperation {
        protected object tcs { get; }
        protected Type tcsType { get; }
        protected Type eleType { get; }
        public Task task
        {
            get
            {
                // Reads TaskCompletionSource<T>.Task through reflection and exposes the Task<T>
                // only as its non-generic base.
                return (Task)tcsType.GetProperty("Task").GetGetMethod().Invoke(tcs, null);
            }
        }

        public OperationGeneric(string name, Type elementType) : base(name) {
            this.eleType = elementType;
            // Example: elementType int gives TaskCompletionSource<int>. A null result then
            // completes with 0, because reflection passes null to a value-type parameter as its
            // default.
            this.tcsType = typeof(TaskCompletionSource<>).MakeGenericType(elementType);
            this.tcs = Activator.CreateInstance(tcsType);
        }

        public override void setResult(object obj) {
            if (obj is null) {
                tcsType.GetMethod("SetResult").Invoke(tcs, new object[] { null });
            } else if (eleType.IsInstanceOfType(obj)) {
                tcsType.GetMethod("SetResult").Invoke(tcs, new object[] { obj });
            } else {
                throw new InvalidCastException();
            }
        }

        public override void setException(Exception e) {
            // The parameter types pick the single-exception overload, since SetException also has
            // an IEnumerable<Exception> overload and a lookup by name alone would be ambiguous.
            tcsType.GetMethod("SetException", new Type[] { typeof(Exception) }).Invoke(tcs, new object[] { e });
        }

        public override void setCancel() {
            if (task.IsCompleted || task.IsFaulted || task.IsCanceled) { return; }
            // Type.EmptyTypes selects the parameterless SetCanceled by its signature.
            tcsType.GetMethod("SetCanceled", Type.EmptyTypes).Invoke(tcs, null);
        }
    }
}
