// Stand-in for UniRx: Observable's factories and operators, handed on to System.Reactive; time runs on the engine's frame loop.
using System;
using System.Collections.Generic;
using System.Reactive;
using RxObservable = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class Observable
    {
        // Each frame's Update, counting from 0.
        public static IObservable<long> EveryUpdate() => RxObservable.Create<long>(observer =>
        {
            long count = 0;
            return MainThreadDispatcher.Instance.AddUpdate(() => observer.OnNext(count++));
        });

        public static IObservable<long> Timer(TimeSpan dueTime) => RxObservable.Timer(dueTime, FrameScheduler.Instance);

        public static IObservable<long> Interval(TimeSpan period) => RxObservable.Interval(period, FrameScheduler.Instance);

        public static IObservable<Unit> OnceApplicationQuit() => MainThreadDispatcher.Instance.OnApplicationQuitAsObservable();

        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) => RxObservable.Skip(source, count);

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => RxObservable.Where(source, predicate);

        public static IObservable<IList<T>> Buffer<T, TWindowBoundary>(this IObservable<T> source, IObservable<TWindowBoundary> windowBoundaries)
            => RxObservable.Buffer(source, windowBoundaries);

        public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime) => RxObservable.Throttle(source, dueTime, FrameScheduler.Instance);
    }
}
