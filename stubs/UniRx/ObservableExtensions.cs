// Stand-in for UniRx: Subscribe with delegates (System.Reactive's ObservableExtensions does the work).
using System;

namespace UniRx
{
    // Each overload ends in an unused optional flag, so where a file also imports System, whose
    // ObservableExtensions has the same overloads, the compiler takes that one instead of calling both ambiguous.
    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, bool _ = false)
            => System.ObservableExtensions.Subscribe(source, onNext);

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, bool _ = false)
            => System.ObservableExtensions.Subscribe(source, onNext, onError);

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted, bool _ = false)
            => System.ObservableExtensions.Subscribe(source, onNext, onCompleted);

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted, bool _ = false)
            => System.ObservableExtensions.Subscribe(source, onNext, onError, onCompleted);
    }
}
