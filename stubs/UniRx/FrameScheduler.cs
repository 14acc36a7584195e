// Stand-in for UniRx: the main-thread scheduler; timed work runs in the frame loop on the engine's Time.time, so runs repeat.
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using UnityEngine;

namespace UniRx
{
    internal sealed class FrameScheduler : IScheduler
    {
        public static readonly FrameScheduler Instance = new FrameScheduler();

        static readonly DateTimeOffset Epoch = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);

        readonly List<Item> queue = new List<Item>();
        long sequence;

        public DateTimeOffset Now => Epoch + TimeSpan.FromSeconds(Time.time);

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
            => Schedule(state, TimeSpan.Zero, action);

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
            => Schedule(state, dueTime - Now, action);

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var item = new Item
            {
                Due = Time.time + Math.Max(0, dueTime.TotalSeconds),
                Order = sequence++,
                Run = () => action(this, state),
            };
            lock (queue) queue.Add(item);
            _ = MainThreadDispatcher.Instance;
            return item;
        }

        // Runs every item that is due, the earliest first; an item scheduled on the way that is due runs too.
        // Time.time is a float sum of frame steps, so a due time is met within a tenth of a millisecond.
        internal void Run()
        {
            double now = Time.time + 1e-4;
            while (true)
            {
                Item next = null;
                lock (queue)
                {
                    foreach (var item in queue)
                        if (item.Due <= now && (next == null || item.Due < next.Due || (item.Due == next.Due && item.Order < next.Order)))
                            next = item;
                    if (next == null) return;
                    queue.Remove(next);
                }
                next.Execute();
            }
        }

        internal void Clear()
        {
            lock (queue) queue.Clear();
        }

        sealed class Item : IDisposable
        {
            public double Due;
            public long Order;
            public Func<IDisposable> Run;
            IDisposable result;
            bool disposed;

            public void Execute()
            {
                if (disposed) return;
                try { result = Run(); }
                catch (Exception e) { Debug.LogException(e); }
                if (disposed) result?.Dispose();
            }

            public void Dispose()
            {
                if (disposed) return;
                disposed = true;
                lock (Instance.queue) Instance.queue.Remove(this);
                result?.Dispose();
            }
        }
    }
}
