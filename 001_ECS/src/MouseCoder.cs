/*
 * Binds left, right and middle MouseRx handlers plus the scroll wheel to serializable UnityEvents.
 * Bind is called once with the owning component. It sets up each button's up, down and hold
 * predicates, which also require application focus and a pointer not over an EventSystem object.
 * Each button's clicks, holds and drags then go through onClick with the MouseRx that raised them,
 * whose flag tells the buttons apart. The scroll wheel is sampled every frame and passed to
 * onScroll with the mouse position.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class MouseCoder
{
    [SerializeField] private MouseRx mLeft = new MouseRx(MouseFlag.Left);
    [SerializeField] private MouseRx mRight = new MouseRx(MouseFlag.Right);
    [SerializeField] private MouseRx mMiddle = new MouseRx(MouseFlag.Middle);
    private IObservable<long> mScroll;

    public MouseClickEvent onClick;
    public MouseScrollEvent onScroll;

    private Vector3 curPos;
    private float scrollValue;

    [Serializable]
    public class MouseClickEvent : UnityEvent<InputWay, MouseRx>
    {
    }

    [Serializable]
    public class MouseScrollEvent : UnityEvent<Vector3,float>
    {
    }

    public void Bind(Component self)
    {
        BindLeftEvent(self);
        BindRightEvent(self);
        BindMiddleEvent(self);
        BindUpdateEvent(self);
    }

    private void BindLeftEvent(Component self)
    {
        // BindUp and BindHold must come before BindEvent, because they create the streams
        // BindEvent subscribes to.
        mLeft.BindUp     (self, _ => Input.GetMouseButtonUp(0)    && Application.isFocused && !InputUtils.IsTriggerOther);
        mLeft.BindDown   (self, _ => Input.GetMouseButtonDown(0)  && Application.isFocused && !InputUtils.IsTriggerOther);
        // GetMouseButton is also true on the press frame, so DoHold runs on that frame too.
        mLeft.BindHold(self, _     => Input.GetMouseButton(0)     && Application.isFocused && !InputUtils.IsTriggerOther);
        mLeft.BindEvent  (self, onClick);
    }

    private void BindRightEvent(Component self)
    {
        mRight.BindUp     (self, _ => Input.GetMouseButtonUp(1)   && Application.isFocused  && !InputUtils.IsTriggerOther);
        mRight.BindDown   (self, _ => Input.GetMouseButtonDown(1) && Application.isFocused  && !InputUtils.IsTriggerOther);
        mRight.BindHold   (self, _ => Input.GetMouseButton(1)     && Application.isFocused  && !InputUtils.IsTriggerOther);
        mRight.BindEvent  (self, onClick);
    }

    private void BindMiddleEvent(Component self)
    {
        mMiddle.BindUp     (self, _ =>  Input.GetMouseButtonUp(2)   && Application.isFocused && !InputUtils.IsTriggerOther);
        mMiddle.BindDown   (self, _ =>  Input.GetMouseButtonDown(2) && Application.isFocused  && !InputUtils.IsTriggerOther);
        mMiddle.BindHold   (self, _ =>  Input.GetMouseButton(2)     && Application.isFocused  && !InputUtils.IsTriggerOther);
        mMiddle.BindEvent  (self, onClick);
    }
    
    private void BindUpdateEvent(Component self)
    {
        var handle = Observable.EveryUpdate();
        
        handle.Subscribe(x =>
        {
            // Stores the mouse position and wheel value that the mScroll filter and onScroll read.
            curPos = Input.mousePosition;
            scrollValue = Input.GetAxis("Mouse ScrollWheel");
        });
        
        // A wheel value of 0.1 while focused and off UI raises onScroll with the current position
        // and 0.1.
        mScroll = handle.Where(_ => scrollValue != 0 && Application.isFocused && !InputUtils.IsTriggerOther);
        mScroll.Subscribe(xs =>
        {
            onScroll?.Invoke(curPos,scrollValue);
        }).AddTo(self);
    }

}
