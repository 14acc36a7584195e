/*
 * Keeps one instance of each editor state, keyed by E_StateType and built once in OnInitialized,
 * plus a list of the states currently running. Enter and exit calls keep a base state in place. In
 * SceneEditor mode that is BoxSelected; in other modes it is ClickSelected. Certain states push
 * the base state out, and it returns once the running list is empty. OnUpdateState polls hotkeys
 * and then updates running states. OnFixedUpdateState ticks the raycaster first. Selection-count
 * and click notifications are forwarded to every running state.
 */
using ECS;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 状态管理器
/// </summary>
public class StatesManager : Singleton<StatesManager>
{
    //射线总管理
    public SortRaycaster SortRaycaster;

    /// <summary>
    /// 框选状态
    /// </summary>
    public BoxSelectedState _BoxSelectedState;

    /// <summary>
    /// 选中模型状态
    /// </summary>
    public SelectModelState _SelectModelState;

    //状态模式
    private Dictionary<E_StateType, IBaseState> states;
    /// <summary>
    /// Holds the states entered and not yet exited, in entry order. It stays null until
    /// OnInitialized, which the update methods check. A type is never added twice because entry
    /// skips a type already running.
    /// </summary>
    private List<IBaseState> runningStates;
    /// <summary>
    /// 管理器初始化
    /// </summary>
    public void OnInitialized()
    {
        // Each registered type maps to one state instance built and initialised here. For
        // E_StateType values never added, such as State_Combined or Light_Copy,
        // Call_EnterTheTargetState returns false and Call_GetTheTargetState returns null.
        states = new Dictionary<E_StateType, IBaseState>();
        runningStates = new List<IBaseState>(2);

        //射线总管理
        SortRaycaster = new SortRaycaster();
        SortRaycaster.OnInitialized();
        // The raycaster is enabled and aimed at the main camera here. Event_SwitchTheWindows
        // re-aims it whenever the camera finishes switching.
        SortRaycaster.OnEnable();
        //切换摄像机，重置射线源
        SortRaycaster.ResetTheEventCamera(GameGizmos.Instance.MainCamera);

        //==============
        //框选
        _BoxSelectedState = new BoxSelectedState();
        _BoxSelectedState.OnInitialized();
        states.Add(E_StateType.State_BoxSelected, _BoxSelectedState);
        EventManager.Instance.Register(EventManager.EventEnum.TheCameraFinishesSwitching,Event_SwitchTheWindows);

        //点选
        _SelectModelState = new SelectModelState();
        _SelectModelState.OnInitialized();
        states.Add(E_StateType.State_ClickSelected, _SelectModelState);
        //创建模型状态
        CreateModelState _CreateModelState = new CreateModelState();
        _CreateModelState.OnInitialized();
        states.Add(E_StateType.State_CreateModel, _CreateModelState);
        //拖动
        DragMoveState _DragMoveState = new DragMoveState();
        _DragMoveState.OnInitialized();
        states.Add(E_StateType.State_DragMove, _DragMoveState);
        //拖动旋转
        DragRotateState _DragRotateState = new DragRotateState();
        _DragRotateState.OnInitialized();
        states.Add(E_StateType.State_DragRotate, _DragRotateState);
        //拖动缩放
        DragScaleState _DragScaleState = new DragScaleState();
        _DragScaleState.OnInitialized();
        states.Add(E_StateType.State_DragScale, _DragScaleState);
        //删除
        DeleteEntityState _DeleteEntityState = new DeleteEntityState();
        _DeleteEntityState.OnInitialized();
        states.Add(E_StateType.State_Delete, _DeleteEntityState);
        //复制
        CopyEntityState _CopyEntityState = new CopyEntityState();
        _CopyEntityState.OnInitialized();
        states.Add(E_StateType.State_Copy, _CopyEntityState);
        //左对齐
        LeftAlignState _LeftAlignState = new LeftAlignState();
        _LeftAlignState.OnInitialized();
        states.Add(E_StateType.State_LeftAlign, _LeftAlignState);
        //中心对齐
        CenterAlignState _CenterAlignState = new CenterAlignState();
        _CenterAlignState.OnInitialized();
        states.Add(E_StateType.State_CenterAlign, _CenterAlignState);
        //右对齐
        RightAlignState _RightAlignState = new RightAlignState();
        _RightAlignState.OnInitialized();
        states.Add(E_StateType.State_RightAlign, _RightAlignState);
        //冻结
        FreezeEntitysState _FreezeEntitysState = new FreezeEntitysState();
        _FreezeEntitysState.OnInitialized();
        states.Add(E_StateType.State_Freeze, _FreezeEntitysState);
        //冻结其他
        FreezeOtherEntitysState _FreezeOtherEntitysState = new FreezeOtherEntitysState();
        _FreezeOtherEntitysState.OnInitialized();
        states.Add(E_StateType.State_FreezeOthers, _FreezeOtherEntitysState);
        //解除冻结
        UnfreezeEntitysState _UnfreezeEntitysState = new UnfreezeEntitysState();
        _UnfreezeEntitysState.OnInitialized();
        states.Add(E_StateType.State_Unfreeze, _UnfreezeEntitysState);
        //模拟运动
        SimulateMotionState _simulateMotionState = new SimulateMotionState();
        _simulateMotionState.OnInitialized();
        states.Add(E_StateType.State_SimulateMotion, _simulateMotionState);
        //隐藏选中
        HideEntitysState _HideEntitysState = new HideEntitysState();
        _HideEntitysState.OnInitialized();
        states.Add(E_StateType.State_HideEntitys, _HideEntitysState);
        //隐藏其他
        HideOtherEntitysState _HideOtherEntitysState = new HideOtherEntitysState();
        _HideOtherEntitysState.OnInitialized();
        states.Add(E_StateType.State_HideOtherEntitys, _HideOtherEntitysState);
        //激活所有实体
        ActivateAllEntitysState _ActivateAllEntitysState = new ActivateAllEntitysState();
        _ActivateAllEntitysState.OnInitialized();
        states.Add(E_StateType.State_ActivateAllEntitys, _ActivateAllEntitysState);

        // The hotkey tool is created last and is polled from OnUpdateState. Its InitializeHotkeys
        // caches the interactions system.
        _hotkeyTool = new HotkeyTool();
        _hotkeyTool.InitializeHotkeys();
    }

    private HotkeyTool _hotkeyTool;

    /// <summary>
    /// InspectorName only changes the label Unity's inspector shows for each value; the code
    /// compares the values themselves.
    /// </summary>
    public enum E_StateType
    {
        [InspectorName("点选模型")] State_ClickSelected,
        [InspectorName("框选模型")] State_BoxSelected,
        [InspectorName("创建模型")] State_CreateModel,
        [InspectorName("绘制建筑物")] State_DrawConstruct,
        [InspectorName("拖动")] State_DragMove,
        [InspectorName("拖动旋转")] State_DragRotate,
        [InspectorName("删除")] State_Delete,
        [InspectorName("复制")] State_Copy,
        [InspectorName("左对齐")] State_LeftAlign,
        [InspectorName("中心对齐")] State_CenterAlign,
        [InspectorName("右对齐")] State_RightAlign,
        [InspectorName("冻结")] State_Freeze,
        [InspectorName("冻结其他")] State_FreezeOthers,
        [InspectorName("解除冻结")] State_Unfreeze,
        [InspectorName("成组")] State_Combined,
        [InspectorName("解组")] State_Uncombined,
        [InspectorName("运动模拟")] State_SimulateMotion,
        [InspectorName("绘制AGV路线")] State_DrawingAgvPath,
        [InspectorName("拖动缩放")] State_DragScale,
        [InspectorName("隐藏选中")] State_HideEntitys,
        [InspectorName("隐藏其他")] State_HideOtherEntitys,
        [InspectorName("激活所有实体")] State_ActivateAllEntitys,
        [InspectorName("实体复制")] Entity_Replication,
        [InspectorName("实体层复制")] Entity_Layer_Copy,
        [InspectorName("灯光复制")] Light_Copy,
    }
    /// <summary>
    /// 进入对应的状态
    /// </summary>
    /// <param name="t_stateType"></param>
    public bool Call_EnterTheTargetState(E_StateType t_stateType, params string[] value)
    {
        //try_catch捕获异常
        try
        {
            //正在运行的状态
            if (IsContainsTheStateInTheRunningStates(t_stateType)) return true;
            //如果是场景编辑模式，需要下沉状态机
            if (GlobalConfig.GetPlayMode == PlayMode.SceneEditor)
            {
                // In SceneEditor mode BoxSelected acts as the base state. Entering click-select,
                // model creation or any drag state exits it first, and Call_ExitTheTargetState
                // restores it once nothing else runs.
                switch (t_stateType)
                {
                    case E_StateType.State_ClickSelected:
                    case E_StateType.State_CreateModel:
                    case E_StateType.State_DragMove:
                    case E_StateType.State_DragRotate:
                    case E_StateType.State_DragScale:
                        Call_ExitTheTargetState(E_StateType.State_BoxSelected);
                        break;
                    default: break;
                }
            }
            else
            {
                // Other modes use ClickSelected as the base state, pushed out only by drag move or
                // drag rotate.
                switch (t_stateType)
                {
                    case E_StateType.State_DragMove:
                    case E_StateType.State_DragRotate:
                        Call_ExitTheTargetState(E_StateType.State_ClickSelected);
                        break;
                    default: break;
                }
            }

            //启动新的状态
            if (states.ContainsKey(t_stateType))
            {
                // OnEnterState runs before the state is added to runningStates, so a state that
                // throws on entry is not marked running. The base state may already have been
                // exited above.
                IBaseState state = states[t_stateType];
                state.OnEnterState(value);
                runningStates.Add(state);
                return true;
            }
            // Reached only for types never registered in OnInitialized.
            return false;
        }
        catch (System.Exception e)
        {
            SepLog.Log(LogCategory.Error, $"进入状态{t_stateType}失败：{e}");
            throw;
        }
    }
    /// <summary>
    /// 状态机的更新
    /// </summary>
    public void OnUpdateState()
    {
        // Before OnInitialized the list is null, so neither hotkeys nor states are updated.
        if (runningStates == null) return;
        //反向遍历集合->防止在状态中清除时造成的报错！
        //运行中的状态全部依次调用Update
        _hotkeyTool.UpdateHotkeys();
        // The index starts at the count taken before the loop, so a state appended during the loop
        // is not updated until the next frame.
        for (int i = runningStates.Count - 1; i > -1; i--)
        {
            runningStates[i].OnUpdateState();
        }
    }
    /// <summary>
    /// 状态机的物理更新
    /// </summary>
    public void OnFixedUpdateState()
    {
        //射线总管理
        SortRaycaster?.OnFixedUpdate();

        // The raycaster ticks first on each physics step, ahead of the running states.
        if (runningStates == null) return;
        //反向遍历集合->防止在状态中清除时造成的报错！
        //运行中的状态全部依次调用FixedUpdate
        for (int i = runningStates.Count - 1; i > -1; i--)
        {
            runningStates[i].OnFixedUpdateState();
        }
    }
    /// <summary>
    /// 退出对应的状态
    /// </summary>
    /// <param name="t_stateType"></param>
    public bool Call_ExitTheTargetState(E_StateType t_stateType)
    {
        try
        {
            //遍历运行中的状态，退出对应的状态 
            for (int i = 0; i < runningStates.Count; i++)
            {
                // Only the first running state of the given type is exited and removed. Exiting a
                // type that is not running removes nothing but can still trigger the base-state
                // restore below.
                if (runningStates[i].GetStateType().Equals(t_stateType))
                {
                    runningStates[i].OnExitState();
                    runningStates.RemoveAt(i);
                    break;
                }
            }
            // While any state is still running, the base state is not restored. Example in
            // SceneEditor: with BoxSelected running, entering DragMove exits it, leaving
            // [DragMove]. Exiting DragMove empties the list, so BoxSelected is entered and added
            // again.
            if (runningStates.Count > 0) return true;
            //如果是场景编辑模式，需要退出下沉的状态
            if (GlobalConfig.GetPlayMode == PlayMode.SceneEditor)
            {
                switch (t_stateType)
                {
                    case E_StateType.State_ClickSelected:
                    case E_StateType.State_CreateModel:
                    case E_StateType.State_DragMove:
                    case E_StateType.State_DragRotate:
                    case E_StateType.State_DragScale:
                        IBaseState temp1 = states[E_StateType.State_BoxSelected];
                        temp1.OnEnterState();
                        runningStates.Add(temp1);
                        break;
                    default: break;
                }
            }
            else
            {
                switch (t_stateType)
                {
                    case E_StateType.State_DragMove:
                    case E_StateType.State_DragRotate:
                        IBaseState temp1 = states[E_StateType.State_ClickSelected];
                        temp1.OnEnterState();
                        runningStates.Add(temp1);
                        break;
                    default: break;
                }
            }
            // Every path that does not throw returns true.
            return true;
        }
        catch (System.Exception e)
        {
            SepLog.Log(LogCategory.Error, $"退出状态{t_stateType}失败：{e}");
            throw;
        }
    }

    /// <summary>
    /// 退出所有的状态
    /// </summary>
    public bool Call_ExitTheAllRunningState()
    {
        try
        {
            //遍历所有的状态，退出运行中的状态
            for (int i = runningStates.Count - 1; i > -1; i--)
            {
                runningStates[i].OnExitState();
                runningStates.RemoveAt(i);
            }
            return true;
        }
        catch (System.Exception e)
        {
            SepLog.Log(LogCategory.Error, $"退出所有状态失败：{e}");
            throw;
        }
        
    }
    /// <summary>
    /// 获取目标状态
    /// </summary>
    /// <param name="t_stateType"></param>
    /// <returns></returns>
    public IBaseState Call_GetTheTargetState(E_StateType t_stateType)
    {
        IBaseState state = null;
        // Returns null for a type with no registered state.
        states.TryGetValue(t_stateType, out state);
        return state;
    }
    /// <summary>
    /// 目标状态正在运行
    /// </summary>
    /// <param name="t_stateType"></param>
    /// <returns></returns>
    public bool Call_TheStateIsRunning(E_StateType t_stateType)
    {
        // Matches by the type each running state reports, the same check as
        // IsContainsTheStateInTheRunningStates.
        foreach (var item in runningStates)
        {
            if (item.GetStateType().Equals(t_stateType)) return true;
        }
        return false;
    }

    /// <summary>
    /// 所有正在运行的状态，选中的实体数量改变
    /// </summary>
    /// <param name="t_entitysNum"></param>
    public void Call_OnSelectdNumChanged(int t_entitysNum)
    {

        //遍历所有的状态，执行对应的状态
        foreach (var state in runningStates.ToArray())
        {
            if (runningStates.Contains(state))
                state.Event_OnSelectdNumChanged(t_entitysNum);
        }
    }
    /// <summary>
    /// 所有正在运行的状态，点击了某个实体
    /// </summary>
    /// <param name="t_TransComp"></param>
    public void Call_OnClickTheEntity(TransformComponent t_TransComp)
    {

        //遍历所有的状态，执行对应的状态
        foreach (var state in runningStates.ToArray())
        {
            if (runningStates.Contains(state))
                state.Call_OnClickTheEntity(t_TransComp);
        }
    }
    /// <summary>
    /// 更新变换工具箱激活
    /// </summary>
    public void Call_UpdateTheTransformGizmosActive()
    {
        InteractionsSystem _InteractionsSystem = Coordinator.Instance.GetSystem<ECS.InteractionsSystem>();

        // These bounds are passed by ref, together with each selected entity's position, to
        // GlobalMath.GetTheBoundRectByCenter. With nothing selected they stay at the float
        // extremes, and since float.MinValue is -float.MaxValue, the centre works out to (0,0,0).
        Vector3 v3Min = Vector3.one * float.MaxValue;
        Vector3 v3Max = Vector3.one * float.MinValue;

        foreach (var item in _InteractionsSystem.selectedEntities.Values)
        {
            GlobalMath.GetTheBoundRectByCenter(item.Owner.ModelTrans.position, ref v3Max, ref v3Min);
        }
        // The gizmo goes to the bounds' midpoint, e.g. min (0,0,0) and max (2,0,4) give (1,0,2),
        // and its rotation is reset to identity first.
        var v3Original = (v3Min + v3Max) * 0.5f;
        GameGizmos.Instance.TransformGizmos.transform.rotation = Quaternion.identity;
        GameGizmos.Instance.TransformGizmos.Call_ResetBindTrandform(v3Original);
    }

    //是否包含指定的状态
    private bool IsContainsTheStateInTheRunningStates(E_StateType t_stateType)
    {
        // Guards Call_EnterTheTargetState so a type that is already running is not entered twice.
        foreach (var item in runningStates)
        {
            if (item.GetStateType() == t_stateType)
                return true;
        }
        return false;
    }

    /// <summary>
    /// 切换完摄像机，就重置射线源
    /// </summary>
    /// <param name="t_obj"></param>
    private void Event_SwitchTheWindows(object t_obj)
    {
        // The event argument is ignored; the raycaster is pointed at whatever GameGizmos reports
        // as the main camera after the switch.
        SortRaycaster.ResetTheEventCamera(GameGizmos.Instance.MainCamera);
    }
}
