// Stand-in for Windows.Foundation (Windows Runtime): the asynchronous operation types that the
// platform code awaits or turns into tasks. An operation starts when it is awaited or turned into a
// task, so that the token of AsTask reaches the work itself.
using System.Runtime.CompilerServices;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);

    public interface IAsyncAction
    {
        Task AsTask(CancellationToken cancellationToken = default);
        TaskAwaiter GetAwaiter();
    }

    public interface IAsyncOperation<TResult>
    {
        Task<TResult> AsTask(CancellationToken cancellationToken = default);
        TaskAwaiter<TResult> GetAwaiter();
    }

    public sealed class AsyncOperation<TResult> : IAsyncOperation<TResult>, IAsyncAction
    {
        private readonly Func<CancellationToken, Task<TResult>> _work;

        public AsyncOperation(Func<CancellationToken, Task<TResult>> work)
        {
            _work = work;
        }

        public Task<TResult> AsTask(CancellationToken cancellationToken = default) => _work(cancellationToken);

        Task IAsyncAction.AsTask(CancellationToken cancellationToken) => AsTask(cancellationToken);

        public TaskAwaiter<TResult> GetAwaiter() => AsTask().GetAwaiter();

        TaskAwaiter IAsyncAction.GetAwaiter() => ((Task)AsTask()).GetAwaiter();
    }
}
