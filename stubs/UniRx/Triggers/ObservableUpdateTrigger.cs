// Stand-in for UniRx.Triggers: tells of its object's Update.
using System;
using System.Reactive;
using System.Reactive.Subjects;
using UnityEngine;

namespace UniRx.Triggers
{
    [DisallowMultipleComponent]
    public class ObservableUpdateTrigger : ObservableTriggerBase
    {
        Subject<Unit> update;

        void Update() => update?.OnNext(Unit.Default);

        public IObservable<Unit> UpdateAsObservable() => update ??= new Subject<Unit>();

        protected override void RaiseOnCompletedOnDestroy() => update?.OnCompleted();
    }
}
