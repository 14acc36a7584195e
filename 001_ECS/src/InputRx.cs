/*
 * Turns per-frame predicates into press timing and click streams with UniRx. BindDown, BindUp and
 * BindHold each filter EveryUpdate by the given predicate and call DoDown, DoUp or DoHold on
 * matching frames, tying those subscriptions to the component's lifetime. BindUp also assigns
 * OnClick_One and OnClick_Double, and BindHold assigns OnClick_Hold, so both must run before
 * anything subscribes to those streams.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Events;


[Serializable]
public class InputRx
{
    /// <summary>
    /// Only DoHold recomputes this flag, so after a long press it stays true through the release
    /// and keeps that release out of the click streams.
    /// </summary>
    [NoModify,SerializeField] protected bool isHold  = false;
    [NoModify] public float startTime;
    [NoModify] public float endTime;
    [NoModify] public float holdTime;

    [SerializeField,Range(0.15f,0.25f)] protected float clickInterval = 0.2f;
    [SerializeField,Range(0.1f,0.5f)] protected float holdInterval = 0.15f;
    public IObservable<IList<long>> OnClick_One;
    public IObservable<IList<long>> OnClick_Double;
    public IObservable<long> OnClick_Hold;
    
    public void BindDown(Component self,Func<long,bool> value)
    {
        Observable.EveryUpdate().Where(value).Subscribe(x =>
        {
            DoDown();
        }).AddTo(self);
    }

    public void BindUp(Component self,Func<long,bool> value)
    {
        var stream = Observable.EveryUpdate().Where(value);
        stream.Subscribe(x =>
        {
            DoUp();
        }).AddTo(self);

        // Up frames are collected until none arrives for clickInterval seconds. Two releases 0.15
        // s apart with an interval of 0.2 emit one list of 2, a double click; three fast releases
        // give 3, which matches neither stream.
        IObservable<IList<long>> handle = stream.Buffer(stream.Throttle(TimeSpan.FromSeconds(clickInterval)));
        
        CheckOneOrDouble(handle);
    }

    public void BindHold(Component self,Func<long,bool> value)
    {
        var stream = Observable.EveryUpdate().Where(value);
        stream.Subscribe(_ =>
        {
            DoHold();
        }).AddTo(self);

        CheckHold(stream);
    }
    
    
    protected virtual void CheckOneOrDouble(IObservable<IList<long>> handle)
    {
        OnClick_Double = handle.Where(x => x.Count == 2 && !isHold);
        OnClick_One    = handle.Where(x => x.Count == 1 && !isHold);
    }
    
    protected virtual void CheckHold(IObservable<long> stream)
    {
        OnClick_Hold = stream.Where(x => isHold);
    }
    
    protected virtual void DoUp()
    {
        endTime = Time.realtimeSinceStartup;
        holdTime = 0;
    }

    protected virtual void DoDown()
    {
        startTime = Time.realtimeSinceStartup;
        endTime = Time.realtimeSinceStartup;
        holdTime = 0;
    }

    protected virtual void DoHold()
    {
        holdTime = Time.realtimeSinceStartup -  startTime;
        // With holdInterval 0.15, a press held 0.2 s since DoDown sets isHold.
        isHold = holdTime >= holdInterval;
    }
}
