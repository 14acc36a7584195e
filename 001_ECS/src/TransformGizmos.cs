/*
 * A gizmo that turns drags on its axis children into move, rotate and scale callbacks supplied by
 * its user. On Start it finds AxisItem components on its grandchildren, initializes each with the
 * shader and highlight color, and routes their pointer and drag events through EventManager. The
 * Call_Add methods forward offsets and angles to whichever delegates were bound last, so the
 * matching delegate must be bound before they run. In each FixedUpdate it rescales itself from the
 * main camera to keep a similar on-screen size.
 */
using UnityEngine;

public class TransformGizmos : MonoBehaviour
{
    /// <summary>
    /// 当前控件是否处于操作中
    /// </summary>
    public bool _IsOperateGizmos;

    /// <summary>
    /// 如果要修改，movetrandoform的颜色时
    /// 请在挂载完成该脚本时，修改shader，而不要在过程中动态修改
    /// 这样能最大化的降低性能消耗
    /// </summary>
    public Shader axisShader = null;
    /// <summary>
    /// 点击交换轴向时产生的临时颜色
    /// </summary>
    public Color click_Color;
    private Color tem_Color;

    /// <summary>
    /// 旋转轴笔刷
    /// </summary>
    private Material t_Mat;
    private MeshRenderer t_MeshR;

    /// <summary>
    /// 移动或者改变旋转时需要调用的委托
    /// </summary>
    private System.Action<Vector3> _moveAction;
    private System.Action<Vector3, int> _rotateAction;
    private System.Action<Vector3> _scaleAction;

    /// <summary>
    /// Optional start and end hooks. Call_StartTheOperate and Call_OverTheOperate check them for
    /// null, and Call_CancelTheOperateEvent clears both.
    /// </summary>
    private System.Action _startOperateAction, _overOperateAction;

    /// <summary>
    /// The uniform scale applied in every FixedUpdate, recomputed just before use by
    /// UpdateRunningCamera.
    /// </summary>
    float gizmosScaleAmount = 1;//gizmos轴的缩放所需距离

    private void Start()
    {
        InitializedGizmos();
    }
    private void FixedUpdate()
    {
        UpdateRunningCamera();
        // Because this runs in FixedUpdate, the size follows the camera at the physics step rate
        // rather than once per rendered frame.
        transform.localScale = Vector3.one * gizmosScaleAmount;
    }
    /// <summary>
    /// 初始化控件
    /// </summary>
    public void InitializedGizmos()
    {
        AxisItem t_Axis = null;
        // Only grandchildren are searched; an AxisItem on a direct child or at a deeper level is
        // not picked up.
        for (int i = 0; i < transform.childCount; i++)
        {
            for (int j = 0; j < transform.GetChild(i).childCount; j++)
            {
                t_Axis = transform.GetChild(i).GetChild(j).GetComponent<AxisItem>();
                if (t_Axis != null)
                {
                    t_Axis.InitializedAxis(this, axisShader,click_Color);

                    BindEventToTrans(t_Axis);
                }
            }
        }
        _IsOperateGizmos = false;

        // Stays at 1 until the next FixedUpdate recomputes it from the camera.
        gizmosScaleAmount = 1;
    }
    /// <summary>
    /// 跟随物体大小缩放类轴的大小
    /// </summary>
    protected void UpdateRunningCamera()
    {
        if (!GameGizmos.Instance.MainCamera.orthographic)
        {
            // Perspective: scale = FOV × distance × 0.003. For example, an FOV of 60 at 10 units
            // away gives 60 × 10 × 0.003 = 1.8.
            gizmosScaleAmount = GameGizmos.Instance.MainCamera.fieldOfView * GetDistanceCameraToObj() * 0.003F;
        }
        else
        {
            // Orthographic: distance does not change the apparent size, so only orthographicSize
            // is used; a size of 5 gives 5 × 0.2 = 1.
            gizmosScaleAmount = GameGizmos.Instance.MainCamera.orthographicSize * 0.2f;
        }
    }
    /// <summary>
    /// 计算摄像机和物体的距离
    /// </summary>
    /// <returns></returns>
    private float GetDistanceCameraToObj()
    {
        return Vector3.Distance(GameGizmos.Instance.MainCamera.transform.position, this.transform.position);
    }
    /// <summary>
    /// 统一绑定拖拽事件
    /// </summary>
    /// <param name="t_AxisItem"></param>
    private void BindEventToTrans(AxisItem t_AxisItem)
    {
        Singleton<EventManager>.Instance.ResetTheEventTrigger(t_AxisItem.gameObject, UnityEngine.EventSystems.EventTriggerType.PointerEnter, t_AxisItem.Event_MouseEnterAxisTrans);

        Singleton<EventManager>.Instance.ResetTheEventTrigger(t_AxisItem.gameObject, UnityEngine.EventSystems.EventTriggerType.BeginDrag, t_AxisItem.Event_MouseBeginDragAxisTrans);

        Singleton<EventManager>.Instance.ResetTheEventTrigger(t_AxisItem.gameObject, UnityEngine.EventSystems.EventTriggerType.Drag, t_AxisItem.Event_MouseDragingAxisTrans);

        Singleton<EventManager>.Instance.ResetTheEventTrigger(t_AxisItem.gameObject, UnityEngine.EventSystems.EventTriggerType.EndDrag, t_AxisItem.Event_MouseEndDragAxisTrans);

        Singleton<EventManager>.Instance.ResetTheEventTrigger(t_AxisItem.gameObject, UnityEngine.EventSystems.EventTriggerType.PointerExit, t_AxisItem.Event_MouseExitAxisTrans);
    }
    /// <summary>
    /// 控件受拖拽时，会调用的移动事件和改变旋转事件
    /// </summary>
    public void Call_BindTrandformEvent(System.Action<Vector3> t_moveAction, System.Action<Vector3, int> t_rotateAction)
    {
        // The scale delegate is left as it was.
        _moveAction = t_moveAction;
        _rotateAction = t_rotateAction;
    }
    /// <summary>
    /// 绑定拖拽移动事件
    /// </summary>
    /// <param name="t_moveAction"></param>
    public void Call_BindTheDragMoveEvent(System.Action<Vector3> t_moveAction)
    {
        _moveAction = t_moveAction;
    }
    /// <summary>
    /// 绑定旋转事件
    /// </summary>
    /// <param name="t_rotateAction"></param>
    public void Call_BindTheRotateEvent(System.Action<Vector3, int> t_rotateAction)
    {
        _rotateAction = t_rotateAction;
    }
    /// <summary>
    /// 绑定缩放事件
    /// </summary>
    /// <param name="t_scaleAction"></param>
    public void Call_BindTheScaleEvent(System.Action<Vector3> t_scaleAction)
    {
        _scaleAction = t_scaleAction;
    }
    /// <summary>
    /// 当该控件拖拽时重置拖拽轴的位置
    /// </summary>
    /// <param name="t_centerPos"></param>
    public void Call_ResetBindTrandform(Vector3 t_centerPos)
    {
        // Moves only the gizmo; the move delegate is not called.
        transform.position = t_centerPos;
    }
    /// <summary>
    /// 绑定拖拽事件和初始拖拽轴的位置
    /// </summary>
    /// <param name="t_moveAction"></param>
    /// <param name="t_rotateAction"></param>
    /// <param name="t_centerPos"></param>
    public void Call_BindTrandformEvent(System.Action<Vector3> t_moveAction, System.Action<Vector3, int> t_rotateAction, Vector3 t_centerPos)
    {
        _moveAction = t_moveAction;
        _rotateAction = t_rotateAction;
        Call_ResetBindTrandform(t_centerPos);
    }
    /// <summary>
    /// 调用拖拽AXis自身移动的委托
    /// </summary>
    /// <param name="t_Offset"></param>
    public void Call_AddOffsetToTransformGizmos(Vector3 t_Offset)
    {
        // The gizmo shifts first, then the same offset goes to the move delegate, so the bound
        // object moves by the same amount as the gizmo.
        this.transform.position += t_Offset;
        _moveAction(t_Offset);
    }
    /// <summary>
    /// 调用拖拽Rotate旋转AXis自身的委托
    /// </summary>
    /// <param name="t_Axis"></param>
    /// <param name="t_Angle"></param>
    public void Call_AddRotateToTransformGizmos(Vector3 t_Axis, int t_Angle)
    {
        // Unlike the move path, the gizmo itself is not rotated; only the delegate receives the
        // axis and angle.
        _rotateAction(t_Axis, t_Angle);
    }
    /// <summary>
    /// 调用AXis拖拽缩放的委托
    /// </summary>
    /// <param name="t_Offset"></param>
    public void Call_AddScaleOffsetToTransformGizmos(Vector3 t_Offset) { _scaleAction(t_Offset); }

    /// <summary>
    /// 这个是绑定开始与结束的按钮；让AXis轴开始/结束显示是参与操作的委托
    /// </summary>
    /// <param name="t_startOp"></param>
    /// <param name="t_overOp"></param>
    public void Call_BindTheOperateEvent(System.Action t_startOp, System.Action t_overOp)
    {
        // Replaces any earlier pair of hooks.
        _startOperateAction = t_startOp;
        _overOperateAction = t_overOp;
    }

    /// <summary>
    /// 提程中断操作
    /// </summary>
    public void Call_CancelTheOperateEvent()
    {
        // Only the hooks are cleared; _IsOperateGizmos keeps its current value.
        _startOperateAction = null;
        _overOperateAction = null;
    }
    /// <summary>
    /// 开始控件的参与操作
    /// </summary>
    public void Call_StartTheOperate()
    {
        // The flag is set before the hook runs, so the hook already sees the gizmo as in
        // operation.
        _IsOperateGizmos = true;
        if (_startOperateAction != null)
        {
            _startOperateAction();
        }
    }
    /// <summary>
    /// 结束控件的参与操作
    /// </summary>
    public void Call_OverTheOperate()
    {
        _IsOperateGizmos = false;
        if (_overOperateAction != null)
        {
            _overOperateAction();
        }
    }
}
