// Stand-in for UniTask (Cysharp.Threading.Tasks), which no registry serves: UniTask and UniTask<T>
// as async return types, Delay and NextFrame on the player loop's clock, and awaiting a web request.
// Continuations run on the player loop.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace Cysharp.Threading.Tasks
{
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        internal readonly Task task;

        public UniTask(Task task) { this.task = task; }

        public bool IsCompleted => task == null || task.IsCompleted;
        public TaskAwaiter GetAwaiter() => (task ?? Task.CompletedTask).GetAwaiter();

        public static UniTask Delay(int millisecondsDelay) => new UniTask(PlayerLoop.Delay(millisecondsDelay / 1000.0));
        public static UniTask Delay(TimeSpan delay) => new UniTask(PlayerLoop.Delay(delay.TotalSeconds));
        public static UniTask NextFrame() => new UniTask(PlayerLoop.NextFrame());
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        internal readonly Task<T> task;

        public UniTask(Task<T> task) { this.task = task; }

        /// <summary>
        /// A default UniTask&lt;T&gt; holds no task, so reading this or awaiting it throws a
        /// NullReferenceException, unlike UniTask, where a default value counts as completed with a
        /// default result.
        /// </summary>
        public bool IsCompleted => task.IsCompleted;
        public TaskAwaiter<T> GetAwaiter() => task.GetAwaiter();
    }

    public struct AsyncUniTaskMethodBuilder
    {
        private AsyncTaskMethodBuilder inner;

        public static AsyncUniTaskMethodBuilder Create() => new AsyncUniTaskMethodBuilder { inner = AsyncTaskMethodBuilder.Create() };
        public UniTask Task => new UniTask(inner.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => inner.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => inner.SetStateMachine(stateMachine);
        public void SetResult() => inner.SetResult();
        public void SetException(Exception exception) => inner.SetException(exception);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        private AsyncTaskMethodBuilder<T> inner;

        public static AsyncUniTaskMethodBuilder<T> Create() => new AsyncUniTaskMethodBuilder<T> { inner = AsyncTaskMethodBuilder<T>.Create() };
        public UniTask<T> Task => new UniTask<T>(inner.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => inner.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => inner.SetStateMachine(stateMachine);
        public void SetResult(T result) => inner.SetResult(result);
        public void SetException(Exception exception) => inner.SetException(exception);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    /// <summary>
    /// Awaiting a request goes on at once and never throws, even when the send failed, unlike
    /// UniTask, which waits for the answer and throws UnityWebRequestException for a connection or
    /// protocol error.
    /// </summary>
    public static class UnityAsyncExtensions
    {
        /// <summary>The request has its answer once sent, so awaiting it goes on at once.</summary>
        public static TaskAwaiter<UnityWebRequest> GetAwaiter(this UnityWebRequestAsyncOperation operation) =>
            Task.FromResult(operation.webRequest).GetAwaiter();
    }
}
