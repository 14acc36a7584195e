// Stand-in for Addressables' AsyncOperationHandle<T>: a handle on work the loop runs in its next frame; awaited through Task.
using System;
using System.Threading.Tasks;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    public struct AsyncOperationHandle<TObject>
    {
        readonly TaskCompletionSource<TObject> m_Source;
        AsyncOperationHandle(TaskCompletionSource<TObject> source) { m_Source = source; }

        // the work runs on the loop's thread, with the continuations posted to the loop
        internal static AsyncOperationHandle<TObject> Later(Func<TObject> work)
        {
            var source = new TaskCompletionSource<TObject>(TaskCreationOptions.RunContinuationsAsynchronously);
            EngineHost.Context.Post(_ =>
            {
                try { source.TrySetResult(work()); }
                catch (Exception e) { Debug.LogException(e); source.TrySetException(e); }
            }, null);
            return new AsyncOperationHandle<TObject>(source);
        }

        public bool IsValid() => m_Source != null;
        public bool IsDone => m_Source != null && m_Source.Task.IsCompleted;
        public AsyncOperationStatus Status => !IsDone ? AsyncOperationStatus.None : m_Source.Task.IsCompletedSuccessfully ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
        public TObject Result => Status == AsyncOperationStatus.Succeeded ? m_Source.Task.Result : default;
        public Task<TObject> Task => m_Source.Task;
    }
}
