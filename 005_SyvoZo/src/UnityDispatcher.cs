using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace SyvoZo
{
    /// <summary>
    /// Runs actions handed in from any thread on the main thread, in its Update. Current is false
    /// until Init has made it.
    /// </summary>
    public class UnityDispatcher : MonoBehaviour
    {
        public static UnityDispatcher Current { get; private set; }

        private readonly ConcurrentQueue<Action> mActions = new ConcurrentQueue<Action>();

        /// <summary>
        /// Call on the main thread.
        /// </summary>
        public static void Init()
        {
            if (Current) return;
            var go = new GameObject(nameof(UnityDispatcher));
            DontDestroyOnLoad(go);
            Current = go.AddComponent<UnityDispatcher>();
        }

        public void BeginInvoke(Action action)
        {
            mActions.Enqueue(action);
        }

        private void Update()
        {
            while (mActions.TryDequeue(out var action))
            {
                action();
            }
        }
    }
}
