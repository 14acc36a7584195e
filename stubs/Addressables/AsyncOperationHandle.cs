// Stand-in for Addressables' AsyncOperationHandle<T>: a handle on work the loop runs in its next frame; awaited through Task.
using System;
using System.Threading.Tasks;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    public struct AsyncOperationHandle<TObject>
    {
        readonly TaskCompletionSource<TObject> m_Source;
        readonly Func<TObject> m_Work;
        AsyncOperationHandle(TaskCompletionSource<TObject> source, Func<TObject> work) { m_Source = source; m_Work = work; }

        // the work runs on the loop's thread, with the continuations posted to the loop, unless WaitForCompletion runs it first
        internal static AsyncOperationHandle<TObject> Later(Func<TObject> work)
        {
            var handle = new AsyncOperationHandle<TObject>(new TaskCompletionSource<TObject>(TaskCreationOptions.RunContinuationsAsynchronously), work);
            EngineHost.Context.Post(_ => handle.Run(), null);
            return handle;
        }

        void Run()
        {
            if (m_Source.Task.IsCompleted) return;
            try { m_Source.TrySetResult(m_Work()); }
            catch (Exception e) { Debug.LogException(e); m_Source.TrySetException(e); }
        }

        /// <summary>Does the work now, on the calling thread, and gives its result.</summary>
        public TObject WaitForCompletion() { Run(); return Result; }

        public bool IsValid() => m_Source != null;
        public bool IsDone => m_Source != null && m_Source.Task.IsCompleted;
        public AsyncOperationStatus Status => !IsDone ? AsyncOperationStatus.None : m_Source.Task.IsCompletedSuccessfully ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
        public TObject Result => Status == AsyncOperationStatus.Succeeded ? m_Source.Task.Result : default;
        public Task<TObject> Task => m_Source.Task;
    }
}
