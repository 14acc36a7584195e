// Stand-in for UniRx: the hidden object whose Update drives the frame-based observables and the frame scheduler.
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Subjects;
using UnityEngine;

namespace UniRx
{
    internal sealed class MainThreadDispatcher : MonoBehaviour
    {
        static MainThreadDispatcher instance;

        readonly List<Action> updateListeners = new List<Action>();
        Subject<Unit> applicationQuit;

        // Created on first use, again after the engine's Reset destroyed it.
        public static MainThreadDispatcher Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("MainThreadDispatcher");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<MainThreadDispatcher>();
                }
                return instance;
            }
        }

        public IDisposable AddUpdate(Action action)
        {
            updateListeners.Add(action);
            return System.Reactive.Disposables.Disposable.Create(() => updateListeners.Remove(action));
        }

        public IObservable<Unit> OnApplicationQuitAsObservable() => applicationQuit ??= new Subject<Unit>();

        void Update()
        {
            foreach (var action in updateListeners.ToArray())
            {
                try { action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            FrameScheduler.Instance.Run();
        }

        void OnApplicationQuit()
        {
            applicationQuit?.OnNext(Unit.Default);
            applicationQuit?.OnCompleted();
        }

        void OnDestroy()
        {
            if (instance != this) return;
            instance = null;
            updateListeners.Clear();
            FrameScheduler.Instance.Clear();
        }
    }
}
