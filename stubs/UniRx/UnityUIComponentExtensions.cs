// Stand-in for UniRx: the UI widgets' events as observables; a value widget gives its current value first.
using System;
using System.Reactive;
using UnityEngine.UI;
using RxObservable = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class UnityUIComponentExtensions
    {
        public static IObservable<Unit> OnClickAsObservable(this Button button) => button.onClick.AsObservable();

        public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle) => RxObservable.Create<bool>(observer =>
        {
            observer.OnNext(toggle.isOn);
            return toggle.onValueChanged.AsObservable().Subscribe(observer);
        });

        public static IObservable<float> OnValueChangedAsObservable(this Slider slider) => RxObservable.Create<float>(observer =>
        {
            observer.OnNext(slider.value);
            return slider.onValueChanged.AsObservable().Subscribe(observer);
        });
    }
}
