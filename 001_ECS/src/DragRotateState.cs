/*
 * Rotates the selected entities with the transform gizmo's rotate handle and records the finished
 * drag. OnInitialized binds the per-step rotate callback once. Each OnEnterState binds the start
 * and end callbacks and OnExitState cancels them, so a drag runs start, any number of rotate
 * steps, then end. The fields _aroundAxis and _aroundAngle carry the last axis and the summed
 * angle from the steps to the end callback. The end callback lets the adsorption system snap the
 * result and then writes the transforms back into the components.
 */
using ECS;
using SyvoZo;
using System;
using UnityEngine;

public class DragRotateState : IBaseState,IController  
{
    private InteractionsSystem _interactionsSystem;
    private AdsorptionSystem _adsorptionSystem;

    private TransformGizmos _transformGizmos;
    private Transform _firstEntityObj;
    private Vector3 _aroundAxis;
    /// <summary>
    /// Sum of the integer angles of the current drag, reset to 0 when a drag starts; steps of 30
    /// and -10 leave 20.
    /// </summary>
    private int _aroundAngle;

    public void OnInitialized()
    {
        _interactionsSystem=Coordinator.Instance.GetSystem<InteractionsSystem>();
        _adsorptionSystem=Coordinator.Instance.GetSystem<AdsorptionSystem>();

        _transformGizmos=GameGizmos.Instance.TransformGizmos;
        _transformGizmos.Call_BindTheRotateEvent(Event_DragRotateTheSelectedEntity);
    }
    public void OnEnterState(params string[] t_Value)
    {
        // Syncs child 1 of the gizmo with any selection that already exists when the state is
        // entered.
        Event_OnSelectdNumChanged(_interactionsSystem.selectedEntities.Count);
        _transformGizmos.Call_BindTheOperateEvent(Event_TheStartOperation,Event_TheOverOperation);
        StatesManager.Instance._BoxSelectedState.OnEnterState();

        StatesManager.Instance.SortRaycaster.OnEnable();
    }

    public void OnUpdateState()
    {
        StatesManager.Instance.SortRaycaster.OnUpdate();
    }

    public void OnFixedUpdateState()
    {

    }
    public void OnExitState()
    {
        StatesManager.Instance.SortRaycaster.OnDisable();

        StatesManager.Instance._BoxSelectedState.OnExitState();
        // Hides child 1 of the gizmo, which Event_OnSelectdNumChanged may have shown.
        _transformGizmos.transform.GetChild(1).gameObject.SetActive(false);
        _transformGizmos.Call_CancelTheOperateEvent();
    }

    public StatesManager.E_StateType GetStateType()
    {
        return StatesManager.E_StateType.State_DragRotate;
    }

    public void ApplyTheState(params string[] t_Value)
    {

    }
    public void Call_OnClickTheEntity(TransformComponent t_TransComp)
    {
        // Two separate checks on the play mode; in any other mode the click does nothing.
        if (GlobalConfig.GetPlayMode==PlayMode.Editor)
        {
            _interactionsSystem.OnEvent_MouseClick(t_TransComp);
        }
        if (GlobalConfig.GetPlayMode == PlayMode.AnimatorEditor)
        {
            Coordinator.Instance.GetSystem<MotionSimulationSystem>().Call_ClickTheEntity(t_TransComp);
            CameraVideo.CameraVideoSystem.ChoseCameraEntity(t_TransComp);
        }
    }

    //************EventCallBacks*************//
    //#region --EventCallBacks
    public void Event_OnSelectdNumChanged(int t_entitysNum)
    {
        if (t_entitysNum == 0)
        {
            _transformGizmos.transform.GetChild(1).gameObject.SetActive(false);
            return;
        }

        _transformGizmos.transform.GetChild(1).gameObject.SetActive(true);
        StatesManager.Instance.Call_UpdateTheTransformGizmosActive();
    }  
    private void Event_DragRotateTheSelectedEntity(Vector3 t_rotateAxis,int t_angle)
    {
        _aroundAxis =t_rotateAxis;
        
        foreach (var item in _interactionsSystem.selectedEntities.Values)
        {
            // RotateAround pivots each model about the gizmo's world position, so a group turns as
            // one rigid set rather than each model about its own centre.
            item.Owner.ModelTrans.RotateAround(_transformGizmos.transform.position, t_rotateAxis, t_angle);
        }
        _aroundAngle += t_angle;
        // Pushes the changed transforms to the UI after every step, not only when the drag ends.
        _interactionsSystem.UpdateTheEntityInfoToUI();
    }
    private void Event_TheStartOperation()
    {
        _aroundAngle = 0;
        var _motionSimulationSystem = Coordinator.Instance.GetSystem<MotionSimulationSystem>();
        foreach (var item in _interactionsSystem.selectedEntities.Keys)
        {
            // Stops at the first selected entity found in a motion path: one message tip is sent
            // with RemoveTheMotionPathOfAllSelectedEntities as its callback, and the raycaster is
            // restarted by disabling it and then enabling it.
            if (_motionSimulationSystem.Call_WhetherTheEntityIsInTheMotionPath(item))
            {
                MsgTipExtends.SendMsgTipCom(this, RemoveTheMotionPathOfAllSelectedEntities, 20031);

                StatesManager.Instance.SortRaycaster.OnDisable();
                StatesManager.Instance.SortRaycaster.OnEnable();
                return;
            }
        }
    }
    private void RemoveTheMotionPathOfAllSelectedEntities()
    {
        var _motionSimulationSystem = Coordinator.Instance.GetSystem<MotionSimulationSystem>();
        foreach (var item in _interactionsSystem.selectedEntities.Keys)
        {
            // Notifies the motion simulation system for every selected entity, not only the one
            // that was found in a path.
            _motionSimulationSystem.Call_TheEntityIsChange(item);
        }
    }
    private void Event_TheOverOperation()
    {
        // A drag with no net rotation, such as +10 then -10, ends here without snapping and
        // without a history entry.
        if (Mathf.Abs(_aroundAngle) == 0)
        {
            return;
        }
        //因为算法原因,旋转后需要触发移动才能让绑定找到另一个地面.
        _adsorptionSystem.Call_StartDragMove();

        Vector3 _pos = Vector3.zero;
        int _intEangle =0;
        // The gizmo position is passed as both arguments; only the angle written into _intEangle
        // is used afterwards, as an extra rotation about the same axis.
        _adsorptionSystem.Call_CalculateTheNewDragVec3(_transformGizmos.transform.position, _transformGizmos.transform.position, ref _pos,ref _intEangle);
        Vector3Int _vec3int = Vector3Int.zero;
        foreach (var item in _interactionsSystem.selectedEntities.Values)
        {
            item.Owner.ModelTrans.RotateAround(_transformGizmos.transform.position, _aroundAxis, _intEangle);
            // Writes the model's final rotation and position back into the components, so they
            // match the transform the drag moved.
            item.EulerAngles.Value= GlobalMath.TransformVec3ToVec3Int(item.Owner.ModelTrans.localEulerAngles);
            // Position is stored in integer hundredths of a unit, so x = 1.234 becomes 123 and x =
            // 2.5 becomes 250.
            _vec3int.x = Mathf.RoundToInt(item.Owner.ModelTrans.position.x * 100);
            _vec3int.y = Mathf.RoundToInt(item.Owner.ModelTrans.position.y*100);
            _vec3int.z = Mathf.RoundToInt(item.Owner.ModelTrans.position.z * 100);
            item.Position.Value = _vec3int;
        }
        _aroundAngle += _intEangle;
        _adsorptionSystem.Call_OverDragMove();
        // Only a net turn larger than 1 in absolute value is saved; the record is the axis string,
        // a comma and the summed angle, so a 45-degree drag stores the axis followed by ",45".
        if (Mathf.Abs(_aroundAngle) > 1)
        {
            string _trans = GlobalMath.TransformVec3ToString(_aroundAxis) + "," + _aroundAngle;
            OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.DragRotate, environmentData: _trans);
        }
    }
    //#endregion

    public IArchitecture GetArchitecture()
    {
        // Returns the UI architecture instance that the IController interface asks for.
        return Architecture<UIArch>.Interface;
    }
}
