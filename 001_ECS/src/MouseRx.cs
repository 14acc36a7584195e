/*
 * Mouse button handler that adds drag detection to the click and hold streams. DoDown records the
 * start position and clears isDrag, and each held frame measures movement to set curPos, dragDelta
 * and isDrag. OnClick_Drag then emits on every held frame once the mouse has moved, and a drag
 * also keeps the release out of the single and double click streams.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class MouseRx : InputRx<MouseRx>
{
    [NoModify]
    public MouseFlag flag;
    
    /// <summary>
    /// Only DoDown clears this flag, so it stays true from the first movement until the next press.
    /// </summary>
    [NoModify, SerializeField] protected bool isDrag = false;
    protected Vector3 dragPos;
    [NoModify] public Vector3 dragDelta;
    
    [NoModify] public Vector3 startPos;
    [NoModify] public Vector3 curPos;

    public IObservable<long> OnClick_Drag;
    public MouseRx() {}
    /// <summary>
    /// 有参构造函数
    /// </summary>
    /// <param name="flag"></param>
    public MouseRx(MouseFlag flag)
    {
        this.flag = flag;
    }
    
    public override void BindEvent(Component self,UnityEvent<InputWay,MouseRx> callEvent)
    {
        base.BindEvent(self,callEvent);

        OnClick_Drag.Subscribe(x =>
        {
            callEvent?.Invoke(InputWay.Drag, this);
        }).AddTo(self);
    }

    protected override void CheckOneOrDouble(IObservable<IList<long>> handle)
    {
        OnClick_Double = handle.Where(x => x.Count == 2 && (!isHold && !isDrag));
        OnClick_One    = handle.Where(x => x.Count == 1 && (!isHold && !isDrag));
    }

    protected override void CheckHold(IObservable<long> steam)
    {
        base.CheckHold(steam);
        OnClick_Drag = steam.Where(x => isDrag);
    }
    
    protected override void DoDown()
    {
        base.DoDown();
        
        startPos = Input.mousePosition;
        curPos =  startPos;
        dragPos = startPos;
        isDrag = false;
    }

    protected override void DoUp()
    {
        base.DoUp();
    }

    protected override void DoHold()
    {
        base.DoHold();
        curPos = Input.mousePosition;
        
        // Moving from (100,100) to (103,104) gives a distance of 5, so dragDelta is (3,4,0); a
        // still frame afterwards gives a zero delta, but isDrag stays true.
        bool moved = Vector3.Distance(curPos,dragPos) >= 0.01f;
        isDrag = isDrag || moved;
        dragDelta = moved ? curPos - dragPos : Vector3.zero;
        dragPos = curPos;
    }
}
