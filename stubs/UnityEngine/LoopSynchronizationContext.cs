// Stand-in for Unity's UnitySynchronizationContext: async continuations posted from any thread run on the loop's thread, at the end of a frame.
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine
{
    public sealed class LoopSynchronizationContext : SynchronizationContext
    {
        readonly ConcurrentQueue<(SendOrPostCallback d, object state)> m_Queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback d, object state) => m_Queue.Enqueue((d, state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread.ManagedThreadId == EngineHost.MainThreadId) { d(state); return; }
            using (var done = new ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        internal bool HasWork => !m_Queue.IsEmpty;

        // runs what was posted before the drain began; what those post runs next frame
        internal void Drain()
        {
            for (int n = m_Queue.Count; n > 0 && m_Queue.TryDequeue(out var w); n--)
                Lifecycle.Call(() => w.d(w.state), null);
        }
    }
}
