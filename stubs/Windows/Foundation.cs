// Stand-in for Windows.Foundation (IAsyncOperation<T>, TypedEventHandler): an asynchronous
// operation is a finished or running Task whose result the caller awaits (see
// System.Runtime.WindowsRuntime's GetAwaiter).
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

[assembly: InternalsVisibleTo("System.Runtime.WindowsRuntime")]

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);

    public interface IAsyncOperation<TResult>
    {
        TResult GetResults();
    }

    internal class AsyncOperation<TResult> : IAsyncOperation<TResult>
    {
        private readonly Task<TResult> _task;

        public AsyncOperation(Task<TResult> task) { _task = task; }

        public AsyncOperation(TResult result) : this(System.Threading.Tasks.Task.FromResult(result)) { }

        public Task<TResult> Task => _task;

        public TResult GetResults() => _task.Result;
    }
}
