/*
 * Turns mouse input into hover, click and drag events for 3D objects, separate from the UI
 * raycaster. Each FixedUpdate casts a ray from the mouse, first against the Axis mask and then the
 * model mask, and sends PointerEnter and PointerExit when the hovered trigger changes. A left
 * press latches that hovered target; drag events then go to its EventTrigger if it was hit on the
 * first mask, otherwise to the global EventManager drag events. OnInitialized must run, and
 * ResetTheEventCamera must supply a camera, before any ray is cast.
 */
using EditorMode.Model;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class SortRaycaster
{
    /// <summary>
    /// Null until ResetTheEventCamera is called; while null, ComputeRayAndDistance fails and no
    /// raycast happens.
    /// </summary>
    protected Camera eventCamera;
    /// <summary>
    /// 射线的最大检测距离
    /// </summary>
    private int m_MaxRayDistance = 500;
    /// <summary>
    /// 获取UI的层级
    /// </summary>
    private int eventMask_First;
    /// <summary>
    /// 设置可点击物体的层级
    /// </summary>
    private int eventMask_Next;
    /// <summary>
    /// Holds Raycast_MulLayer or Raycast_SingleLayer, as chosen by SetRaycasterType; it is called
    /// once per FixedUpdate while not dragging.
    /// </summary>
    private Action<Vector3> Raycaster_Action;
    private PointerEventData eventData;
    /// <summary>
    /// 保存射线检测信息
    /// </summary>
    private RaycastHit hitInfo;

    /// <summary>
    /// EventTrigger of the object currently under the mouse, or null when nothing is hit or the hit
    /// object has no trigger.
    /// </summary>
    private EventTrigger hitEventTrigger;

    private bool _isPress;
    private bool _isDraging;
    /// <summary>
    /// 是否是点击的UI，或都Axis之类的elements
    /// </summary>
    private bool _isClickFirstObj;
    /// <summary>
    /// 记录本次是否有点击有第一层的Object被点击
    /// </summary>
    private bool _isCheckFirstLayerObj;
    private EventTrigger clickEventTrigger;

    private Vector2 _mousePressPos ;
    /// <summary>
    /// 负责计算鼠标是否发生抖动
    /// </summary>
    private float _mousePosSub;

    public void OnInitialized()
    {
        eventMask_First = (1 << LayerMask.NameToLayer("Axis"));
        // Both the Model and Outline bits are set, so objects on either layer are hit by the
        // second cast.
        eventMask_Next = (1 << LayerMask.NameToLayer("Model")) | (1 << LayerMask.NameToLayer("Outline"));
        Raycaster_Action = Raycast_MulLayer;
    }
    public void OnEnable()
    {
        _isPress = false;
        _isDraging = false;
        _isClickFirstObj = false;
    }
    public void OnDisable()
    {
        if (_isPress)
        {
            _isPress = false;
            if (_isDraging)
            {
                if(_isClickFirstObj)
                {
                    InvokeEvent(clickEventTrigger, EventTriggerType.EndDrag);
                }
                else
                {
                    Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.MouseEndDrag, null);
                }
                _isDraging = false;
            }
        }
        if (hitEventTrigger != null)
        {
            InvokeEvent(hitEventTrigger, EventTriggerType.PointerExit);
            hitEventTrigger = null;
        }
    }

    public void OnUpdate()
    {
        // While the button is held, press handling runs even over UI, so a drag that crosses a
        // panel still ends normally.
        if (_isPress)
        {
            Update_MouseLeftEvent();
            return;
        }

        if (EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            _isPress = true;
            // The press target comes from the latest FixedUpdate raycast rather than a fresh cast,
            // so it is whatever was hovered at that step.
            _isClickFirstObj = _isCheckFirstLayerObj;
            clickEventTrigger = hitEventTrigger;
            _mousePressPos = Input.mousePosition;
            return;
        }

        // Right click is raised on release, and only when the left button is not held and the
        // pointer is not over UI.
        if (Input.GetMouseButtonUp(1))
        {
            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.RightMouseClick, null);
        }
    }

    /// <summary>
    /// 物理引擎的定帧射线检测
    /// </summary>
    public void OnFixedUpdate()
    {
        //判断物体如果是处于拖拽状态则停留在当前物体上的物体按键持续进入与退出响应
        //如果是检测到物体进行拖拽，物体会跳出射线检测范围，导致针对物体不停的抖动与持续响应
        if (_isDraging)
        {
            return;
        }

        if (EventSystem.current.IsPointerOverGameObject())
        {
            if (hitEventTrigger != null)
            {
                InvokeEvent(hitEventTrigger, EventTriggerType.PointerExit);
                hitEventTrigger = null;
            }

            return;
        }

        Raycaster_Action(Input.mousePosition);
    }
    private void Update_MouseLeftEvent()
    {
        if (Input.GetMouseButtonUp(0))
        {
            // Unity's object-to-bool conversion also treats a trigger destroyed since the press as
            // absent, which falls through to the global events.
            if (clickEventTrigger)
            {
                if (_isDraging)
                {
                    if (_isClickFirstObj)
                    {
                        InvokeEvent(clickEventTrigger, EventTriggerType.EndDrag);
                    }
                    else
                    {
                        Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.MouseEndDrag, null);
                    }
                    _isDraging = false;
                }
                else
                {
                    // A release with no accepted movement counts as a click on the pressed
                    // trigger, even if the mouse has since left that object.
                    InvokeEvent(clickEventTrigger, EventTriggerType.PointerClick);
                }
            }
            else if (_isDraging)
            {
                Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.MouseEndDrag, null);
                _isDraging = false;
            }
            else
            {
                Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.MouseClick, null);
            }

            _isPress = false;
            return;
        }

        Update_MousePosChanged();
    }

    private void Update_MousePosChanged()
    {
        // Manhattan distance in pixels from the last recorded position. Example: press at
        // (100,100) with the mouse now at (102,101) gives 2 + 1 = 3, which counts as movement; at
        // (101,101) the sum is 2 and is ignored as jitter.
        _mousePosSub = Mathf.Abs(Input.mousePosition.x - _mousePressPos.x) + Mathf.Abs(Input.mousePosition.y - _mousePressPos.y);

        //说明没有抖动
        if (_mousePosSub >= 3f)
        {
            // The reference point moves with each accepted step, so the 3-pixel threshold applies
            // per step, not to the total distance from the press.
            _mousePressPos = Input.mousePosition;

            if (_isDraging)  
            {
                if (_isClickFirstObj)
                {
                    InvokeEvent(clickEventTrigger, EventTriggerType.Drag);
                }
                else
                {
                    Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.MouseDraging, null);
                }
            }
            else
            {
                if (_isClickFirstObj)
                {
                    // The first accepted move only begins the drag; Drag or MouseDraging follow
                    // from the next accepted move.
                    _isDraging = true;
                    InvokeEvent(clickEventTrigger, EventTriggerType.BeginDrag);
                }
                else
                {
                    _isDraging = true;
                    Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.MouseStartDrag, null);
                }
            }

        }
    }

    private void FixedUpdate_MouseRightEvent()
    {

    }
    /// <summary>
    /// 射线检测
    /// </summary>
    /// <param name="eventPosition"></param>
    /// <param name="ray">射线</param>
    /// <returns></returns>
    protected bool ComputeRayAndDistance(Vector3 eventPosition, ref Ray ray)
    {
        if (eventCamera == null)
        {
            return false;
        }

        // A mouse position outside the camera's pixel rectangle produces no ray, which leaves the
        // current hover state unchanged.
        if (!eventCamera.pixelRect.Contains(eventPosition))
        {
            return false;
        }

        ray = eventCamera.ScreenPointToRay(eventPosition);
        return true;
    }
    private void Raycast_MulLayer(Vector3 eventPosition)
    {
        Ray ray = new Ray();
        //生成射线
        if (!ComputeRayAndDistance(eventPosition, ref ray))
        {
            return;
        }


        // The first mask takes priority: when it hits, the model mask is not tested, so an Axis
        // object wins whatever its distance compared with a model.
        _isCheckFirstLayerObj = Physics.Raycast(ray, out hitInfo, m_MaxRayDistance, eventMask_First);

        if (_isCheckFirstLayerObj)
        {
            CheckTheMouseEnterAndExitEvent();
            return;
        }

        if (Physics.Raycast(ray, out hitInfo, m_MaxRayDistance, eventMask_Next))
        {
            CheckTheMouseEnterAndExitEvent();
            return;
        }

        // Nothing hit on either mask, so the previous hover target gets PointerExit.
        if (hitEventTrigger != null)
        {
            InvokeEvent(hitEventTrigger, EventTriggerType.PointerExit);
            hitEventTrigger = null;
        }
    }

    private void Raycast_SingleLayer(Vector3 eventPosition)
    {
        Ray ray = new Ray();
        //生成射线
        if (!ComputeRayAndDistance(eventPosition, ref ray))
        {
            return;
        }

        if (Physics.Raycast(ray, out hitInfo, m_MaxRayDistance, eventMask_Next))
        {
            CheckTheMouseEnterAndExitEvent();
            return;
        }

        if (hitEventTrigger != null)
        {
            InvokeEvent(hitEventTrigger, EventTriggerType.PointerExit);
            hitEventTrigger = null;
        }
    }

    private void InvokeEvent(EventTrigger t_eventTrigger,EventTriggerType eventType)
    {
        if(t_eventTrigger == null)
        {
            return;
        }

        foreach (var item in t_eventTrigger.triggers)
        {
            if (item.eventID == eventType)
            {
                // Every entry with the matching eventID fires, with null as the event data, so
                // handlers cannot rely on the BaseEventData argument.
                item.callback.Invoke(null);
            }   
        }
    }

    private void CheckTheMouseEnterAndExitEvent()
    {
        GameObject hitObj = hitInfo.collider.gameObject;

        if (hitEventTrigger != null)
        {
            // Staying on the same object sends nothing, so PointerEnter fires once per entry into
            // an object, not on every FixedUpdate.
            if (hitEventTrigger.gameObject.GetInstanceID() == hitObj.GetInstanceID())
            {
                return;
            }
            InvokeEvent(hitEventTrigger, EventTriggerType.PointerExit);
        }

        var temp_trigger = hitObj.GetComponent<EventTrigger>();
        if (temp_trigger != null)
        {
            InvokeEvent(temp_trigger, EventTriggerType.PointerEnter);
        }

        // Stored even when null, so moving onto an object without a trigger ends hovering of the
        // previous one and no PointerExit is resent later.
        hitEventTrigger = temp_trigger;
    }

    public void ResetTheFirstRayCheckLayer(int t_layer)
    {
        // The argument is used directly as a layer mask, not as a layer index.
        eventMask_First = t_layer;
    }

    public void ResetTheLastRayCheckLayer(int t_layer)
    {
        eventMask_Next = t_layer;
    }
    public int GetTheLastRayCheckLayer()
    {
        return eventMask_Next;
    }

    public void SetRaycasterType(bool t_IsMulLayer)
    {
        if (t_IsMulLayer)
        {
            Raycaster_Action = Raycast_MulLayer;
        }
        else
        {
            Raycaster_Action = Raycast_SingleLayer;
        }
    }

    public void ResetTheEventCamera(Camera t_camera)
    {
        eventCamera = t_camera;
    }

}
