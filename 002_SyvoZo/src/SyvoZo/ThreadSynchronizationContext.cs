/*
 * Dispatcher that treats the thread that first creates its static Instance as the main thread.
 * Post runs work immediately when called on that thread and queues it otherwise, while PostNext
 * always queues. Update drains the queue on the calling thread and logs and skips any action that
 * throws. Queued work runs only when Update is called, so Update must be called regularly from the
 * main thread.
 */
using System;
using System.Threading;
using System.Collections.Concurrent;
using UnityEngine;

namespace SyvoZo
{
    /// <summary>
    /// 开线程不能使用new Thread()会卡顿
    /// Thread thread = new Thread(delegate ()
    /// {
    ///    //里面写主线程会卡死
    /// });
    /// thread.Start();
    /// </summary>
    public class ThreadSynchronizationContext : SynchronizationContext
    {
        /// <summary>
        /// The static initializer runs on whichever thread first touches the class, so first access
        /// must come from the main thread.
        /// </summary>
        public static ThreadSynchronizationContext Instance { get; } = new ThreadSynchronizationContext(Thread.CurrentThread.ManagedThreadId);

        private readonly int mainThreadID;

        public ThreadSynchronizationContext(int threadId)
        {
            mainThreadID = threadId;
        }

        private readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

        private Action currentAction;

        public void Update()
        {
            while (true)
            {
                // Keeps dequeuing until the queue is empty, including actions enqueued while it
                // drains.
                if (!this.queue.TryDequeue(out this.currentAction))
                {
                    return;
                }

                try
                {
                    this.currentAction();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }
        //线程会执行
        public override void Post(SendOrPostCallback callback, object state)
        {
            this.Post(() => callback(state));
        }

        //线程会执行
        public void Post(Action action)
        {
            //当前线程ID == 主线程ID
            if (Thread.CurrentThread.ManagedThreadId == this.mainThreadID)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
                return;
            }

            this.queue.Enqueue(action);
        }

        public void PostNext(Action action)
        {
            this.queue.Enqueue(action);
        }
    }
}
