/*
 * Forwards the double, single and hold streams to a UnityEvent with the InputWay and this instance
 * as T, disposing the subscriptions with the component. Run it after BindUp and BindHold have
 * assigned those streams.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

public class InputRx<T> : InputRx where T : InputRx
{
    public virtual void BindEvent(Component self, UnityEvent<InputWay, T> callEvent)
    {
        OnClick_Double.Subscribe(x =>
        {
            // A subclass passes itself as T, as MouseRx does; otherwise the cast yields null.
            callEvent?.Invoke(InputWay.Double, this as T);
        }).AddTo(self);

        OnClick_One.Subscribe(x =>
        {
            callEvent?.Invoke(InputWay.One, this as T);
        }).AddTo(self);

        OnClick_Hold.Subscribe(x =>
        {
            callEvent?.Invoke(InputWay.Hold, this as T);
        }).AddTo(self);
    }
}
