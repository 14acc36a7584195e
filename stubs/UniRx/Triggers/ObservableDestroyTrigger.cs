// Stand-in for UniRx.Triggers: tells of its object's OnDestroy and disposes what AddTo gave it.
using System;
using System.Reactive;
using System.Reactive.Subjects;
using UnityEngine;
using RxObservable = System.Reactive.Linq.Observable;

namespace UniRx.Triggers
{
    [DisallowMultipleComponent]
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        bool calledDestroy;
        Subject<Unit> onDestroy;
        CompositeDisposable disposablesOnDestroy;

        public bool IsCalledOnDestroy => calledDestroy;

        void OnDestroy()
        {
            if (calledDestroy) return;
            calledDestroy = true;
            disposablesOnDestroy?.Dispose();
            onDestroy?.OnNext(Unit.Default);
            onDestroy?.OnCompleted();
        }

        public IObservable<Unit> OnDestroyAsObservable()
        {
            if (this == null || calledDestroy) return RxObservable.Return(Unit.Default);
            return onDestroy ??= new Subject<Unit>();
        }

        public void AddDisposableOnDestroy(IDisposable disposable)
        {
            if (calledDestroy)
            {
                disposable.Dispose();
                return;
            }
            (disposablesOnDestroy ??= new CompositeDisposable()).Add(disposable);
        }
    }
}
