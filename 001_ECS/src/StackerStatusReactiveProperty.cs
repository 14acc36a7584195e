/*
 * Serializable ReactiveProperty of StackerStatus. Both constructors pass straight through to the
 * base class.
 */
using System;
using UniRx;

[Serializable]
public class StackerStatusReactiveProperty : ReactiveProperty<StackerStatus>
{
    public StackerStatusReactiveProperty()
    {
    }

    public StackerStatusReactiveProperty(StackerStatus initialValue) : base(initialValue)
    {
    }
}
