/*
 * Polls the editor's hotkeys once per frame and turns them into camera-switch, save and undo
 * events, one-shot state changes, or a 90-degree rotation of the selection. Nothing is polled
 * while a text input field has focus. A camera-view hotkey or save ends the poll for that frame.
 * Rotation is refused when a selected entity lies in a motion path; otherwise each model turns
 * around the transform gizmo, is written back to its components and is recorded in the operation
 * history.
 */
using EditorMode;
using ECS;
using SyvoZo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HotkeyTool:IController
{

    /// <summary>
    /// Set in InitializeHotkeys. Select-all tolerates it being unset, but the rotation and
    /// motion-path loops use it directly, so InitializeHotkeys must run before a rotation hotkey is
    /// handled.
    /// </summary>
    private InteractionsSystem _interactionsSystem;
    public void InitializeHotkeys()
    {
        _interactionsSystem=Coordinator.Instance.GetSystem<InteractionsSystem>();
    }


    /// <summary>
    /// Returns true only when the selected UI object carries a legacy InputField or a
    /// TMP_InputField that is focused. With no EventSystem or no selection it returns false, so
    /// hotkeys stay live.
    /// </summary>
    bool QueryIsInputFocused()
    {
        bool isFocused = false; 
        if (EventSystem.current == null)
        {
            return false;
        }
        
        // 获取当前选中的游戏对象
        GameObject selectedObject = EventSystem.current.currentSelectedGameObject;
        
        // 如果没有选中任何对象，则UI元素未被选中
        if (selectedObject == null)
        {
            isFocused = false;
        }
        else
        {
            // 检查是否选中了输入框组件
            if (selectedObject.TryGetComponent<InputField>(out var input))
            {
                // 检查是否处于输入框的编辑模式（即是否有焦点）
                if (input.isFocused)
                {
                    isFocused = true;
                }
            }

            // TextMeshPro的InputField，类似地进行检查
            if (selectedObject.TryGetComponent<TMPro.TMP_InputField>(out var tmpInput))
            {
                if (tmpInput.isFocused)
                {
                    isFocused = true;
                }
            }
        }

        // 如果没有选中输入框，则认为UI元素没有焦点
        return isFocused;
    }
    
    
    public void  UpdateHotkeys()
    {
        // Typing into a focused text field must not fire editor shortcuts, so the whole poll is
        // skipped for that frame.
        if (QueryIsInputFocused())
        {
            return;
        }
        // The three view hotkeys are exclusive and each returns at once, so no other hotkey is
        // checked in a frame that switches the camera.
        if (EditorMode.HotKeyManager.InstanceMain.CheckInput(HotKey.顶视图))
        {
            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.RequestSwitchCamera,1);
            return;
        }
        else if (EditorMode.HotKeyManager.InstanceMain.CheckInput(HotKey.三维视图))
        {
            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.RequestSwitchCamera, (int)CameraPosEnum.Free);
            return;
        }
        else if (EditorMode.HotKeyManager.InstanceMain.CheckInput(HotKey.侧视图))
        {
            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.RequestSwitchCamera, 2);
            return;
        }
        if (EditorMode.HotKeyManager.InstanceMain.CheckInput(HotKey.删除))
        {
            // The state is entered and exited in the same frame as a one-shot action. The exit
            // matters because Call_EnterTheTargetState skips a type that is still running.
            Singleton<StatesManager>.Instance.Call_EnterTheTargetState(StatesManager.E_StateType.State_Delete);
            Singleton<StatesManager>.Instance.Call_ExitTheTargetState(StatesManager.E_StateType.State_Delete);
        }
        if (EditorMode.HotKeyManager.InstanceMain.CheckInput(HotKey.模型旋转))
        {
            // Rotation is ignored while the create-model state is running.
            if (!Singleton<StatesManager>.Instance.Call_TheStateIsRunning(StatesManager.E_StateType.State_CreateModel))
                Event_TheStartOperation();
        }
        if (EditorMode.HotKeyManager.InstanceMain.CheckInput(HotKey.文件_保存))
        {
            // Returning here means the copy, select-all and undo checks below are not reached in a
            // frame that saves.
            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.SaveTheProject,null);
            return;
        }
        // Outside AnimatorEditor mode only the first matching hotkey of this else-if chain acts.
        // Undo sends -1 and redo sends 1 through the same UndoAction event.
        if (GlobalConfig.GetPlayMode != PlayMode.AnimatorEditor)
        {
            if (EditorMode.HotKeyManager.InstanceMain.CheckInput(HotKey.复制))
            {
                Singleton<StatesManager>.Instance.Call_EnterTheTargetState(StatesManager.E_StateType.State_Copy);
                Singleton<StatesManager>.Instance.Call_ExitTheTargetState(StatesManager.E_StateType.State_Copy);
            }
            else if (EditorMode.HotKeyManager.InstanceMain.CheckInput(HotKey.文件_全选))
            {
                _interactionsSystem?.SelectAllEntity();
            }
            else if (EditorMode.HotKeyManager.InstanceMain.CheckInput(HotKey.文件_上一步))
            {
                Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.UndoAction,-1);
            }
            else if (EditorMode.HotKeyManager.InstanceMain.CheckInput(HotKey.文件_下一步))
            {
                Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.UndoAction,1);
            }
        }
    }
    // 模型旋转
    private void Event_TheStartOperation()
    {
        MotionSimulationSystem _MotionSimulationSystem = Coordinator.Instance.GetSystem<MotionSimulationSystem>();
        //检测有没有实体在运动路径中

        foreach (var item in _interactionsSystem.selectedEntities.Keys)
        {
            if (_MotionSimulationSystem.Call_WhetherTheEntityIsInTheMotionPath(item))
            {
                //提示消息
                this.SendMsgTipCom(RemoveTheMotionPathOfAllSelectedEntities, 20031);
                //重置rayCaster
                Singleton<StatesManager>.Instance.SortRaycaster.OnDisable();
                Singleton<StatesManager>.Instance.SortRaycaster.OnEnable();
 
                return;
            }
        }
        TransformGizmos _TransformGizmos = GameGizmos.Instance.TransformGizmos;
        AdsorptionSystem _AdsorptionSystem = Coordinator.Instance.GetSystem<AdsorptionSystem>();
        _AdsorptionSystem.Call_StartDragMove();
        var temp_notRotatedPositions = Vector3Int.zero;

        foreach (var item in _interactionsSystem.selectedEntities.Values)
        {
            // Each model turns 90 degrees about world up around the gizmo position. Its components
            // then get the new Euler angles and the position in hundredths, e.g. x = 1.234 gives
            // RoundToInt(123.4) = 123.
            item.Owner.ModelTrans.RotateAround(_TransformGizmos.transform.position, Vector3.up, 90);
            item.EulerAngles.Value = GlobalMath.TransformVec3ToVec3Int(item.Owner.ModelTrans.localEulerAngles);
            temp_notRotatedPositions.x = Mathf.RoundToInt(item.Owner.ModelTrans.position.x * 100);
            temp_notRotatedPositions.y = Mathf.RoundToInt(item.Owner.ModelTrans.position.y * 100);
            temp_notRotatedPositions.z = Mathf.RoundToInt(item.Owner.ModelTrans.position.z * 100);
            item.Position.Value = temp_notRotatedPositions;
        }
        _AdsorptionSystem.Call_OnAutoBind();

        // The history record stores the rotation as the axis string followed by ",90".
        string t_EA = GlobalMath.TransformVec3ToString(Vector3.up) + "," + 90;
        OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.DragRotate, null,  t_EA);
    }
    /// <summary>
    /// 清除所有选中实体的运动路线
    /// </summary>
    private void RemoveTheMotionPathOfAllSelectedEntities()
    {
        // Runs as the tip's callback and passes every selected entity key to the motion simulation
        // system's Call_TheEntityIsChange.
        MotionSimulationSystem _MotionSimulationSystem = Coordinator.Instance.GetSystem<MotionSimulationSystem>();
        foreach (var item in _interactionsSystem.selectedEntities.Keys)
        {
            _MotionSimulationSystem.Call_TheEntityIsChange(item);
        }
    }

    /// <summary>
    /// 获取架构
    /// </summary>
    /// <returns></returns>
    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }
}
