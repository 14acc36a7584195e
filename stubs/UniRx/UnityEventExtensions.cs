// Stand-in for UniRx: a UnityEvent as an observable (a listener added on Subscribe, removed on Dispose).
using System;
using System.Reactive;
using UnityEngine.Events;
using RxObservable = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class UnityEventExtensions
    {
        public static IObservable<Unit> AsObservable(this UnityEvent unityEvent) => RxObservable.Create<Unit>(observer =>
        {
            UnityAction handler = () => observer.OnNext(Unit.Default);
            unityEvent.AddListener(handler);
            return System.Reactive.Disposables.Disposable.Create(() => unityEvent.RemoveListener(handler));
        });

        public static IObservable<T> AsObservable<T>(this UnityEvent<T> unityEvent) => RxObservable.Create<T>(observer =>
        {
            UnityAction<T> handler = observer.OnNext;
            unityEvent.AddListener(handler);
            return System.Reactive.Disposables.Disposable.Create(() => unityEvent.RemoveListener(handler));
        });
    }
}
