// Stand-in for UniRx: Subscribe with delegates (System.Reactive's ObservableExtensions does the work).
using System;

namespace UniRx
{
    // The overload ends in an unused optional flag, so where a file also imports System, whose
    // ObservableExtensions has the same overload, the compiler takes that one instead of calling both ambiguous.
    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, bool _ = false)
            => System.ObservableExtensions.Subscribe(source, onNext);
    }
}
