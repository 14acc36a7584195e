// Stand-in for UniRx.Triggers: hidden components that hand the event system's pointer and drag messages on as streams.
using System;
using System.Reactive.Subjects;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    [DisallowMultipleComponent]
    public class ObservablePointerClickTrigger : ObservableTriggerBase, IPointerClickHandler
    {
        Subject<PointerEventData> onPointerClick;

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData) => onPointerClick?.OnNext(eventData);

        public IObservable<PointerEventData> OnPointerClickAsObservable() => onPointerClick ??= new Subject<PointerEventData>();

        protected override void RaiseOnCompletedOnDestroy() => onPointerClick?.OnCompleted();
    }

    [DisallowMultipleComponent]
    public class ObservablePointerDownTrigger : ObservableTriggerBase, IPointerDownHandler
    {
        Subject<PointerEventData> onPointerDown;

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData) => onPointerDown?.OnNext(eventData);

        public IObservable<PointerEventData> OnPointerDownAsObservable() => onPointerDown ??= new Subject<PointerEventData>();

        protected override void RaiseOnCompletedOnDestroy() => onPointerDown?.OnCompleted();
    }

    [DisallowMultipleComponent]
    public class ObservableEndDragTrigger : ObservableTriggerBase, IEndDragHandler
    {
        Subject<PointerEventData> onEndDrag;

        void IEndDragHandler.OnEndDrag(PointerEventData eventData) => onEndDrag?.OnNext(eventData);

        public IObservable<PointerEventData> OnEndDragAsObservable() => onEndDrag ??= new Subject<PointerEventData>();

        protected override void RaiseOnCompletedOnDestroy() => onEndDrag?.OnCompleted();
    }
}
