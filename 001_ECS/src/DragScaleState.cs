/*
 * Scales a single selected entity with the transform gizmo's scale handle and records the change.
 * The scale handle, child 2 of the gizmo, is shown only while exactly one entity with model data
 * is selected. At that moment UpdateTransGizmos is pointed at a method that keeps the gizmo on
 * that entity during every fixed update; otherwise it points at an empty method. A drag runs
 * start, scale steps, then end. The start saves the scale into _oldScale and the end stores the
 * difference in the history.
 */
using ECS;
using SyvoZo;
using System;
using UnityEngine;
using static OperationHistoryMgr;

public class DragScaleState : IBaseState
{
    InteractionsSystem _interactionsSystem;
    AdsorptionSystem _adsorptionSystem;

    TransformGizmos _transformGizmos;
    Vector3 _oldScale;

    /// <summary>
    /// Must be assigned before the first fixed update; OnEnterState does this through
    /// Event_OnSelectdNumChanged.
    /// </summary>
    Action UpdateTransGizmos;

    public void OnInitialized()
    {
        _interactionsSystem=Coordinator.Instance.GetSystem<InteractionsSystem>();
        _adsorptionSystem = Coordinator.Instance.GetSystem<AdsorptionSystem>();

        _transformGizmos =GameGizmos.Instance.TransformGizmos;
        _transformGizmos.Call_BindTheScaleEvent(Event_DragScaleTheSelectedEntity);
    }
    public void OnEnterState(params string[] t_Value)
    {
        Event_OnSelectdNumChanged(_interactionsSystem.selectedEntities.Count);
        _transformGizmos.Call_BindTheOperateEvent(Event_TheStartOperation, Event_TheOverOperation);
        StatesManager.Instance._BoxSelectedState.OnEnterState();

        StatesManager.Instance.SortRaycaster.OnEnable();
    }

    public void OnUpdateState()
    {
        StatesManager.Instance.SortRaycaster.OnUpdate();
    }

    public void OnFixedUpdateState()
    {
        UpdateTransGizmos();
    }
    public void OnExitState()
    {
        StatesManager.Instance.SortRaycaster.OnDisable();

        StatesManager.Instance._BoxSelectedState.OnExitState();
        _transformGizmos.transform.GetChild(2).gameObject.SetActive(false);
        _transformGizmos.Call_CancelTheOperateEvent();
    }

    public StatesManager.E_StateType GetStateType()
    {
        return StatesManager.E_StateType.State_DragScale;
    }

    public void ApplyTheState(params string[] t_Value)
    {

    }
    public void Call_OnClickTheEntity(TransformComponent t_TransComp)
    {
        _interactionsSystem.OnEvent_MouseClick(t_TransComp);
    }

    //************EventCallBacks*************//
    //#region --EventCallBacks
    public void Event_OnSelectdNumChanged(int t_entitysNum)
    {
        if (t_entitysNum == 1)
        {
            foreach (var item in _interactionsSystem.selectedEntities.Values)
            {
                // int.TryParse sets the out value to 0 when parsing fails, so the initial 1000 is
                // overwritten either way.
                int _tableId = 1000;
                int.TryParse(item.Owner.ModelTableID, out _tableId);
                if (FBXModelSystem.GetData(_tableId)==null)
                {
                    // With no model data the loop breaks and falls through to hiding the scale
                    // handle and clearing the update.
                    break;
                }
                _transformGizmos.transform.GetChild(2).gameObject.SetActive(true);
                UpdateTransGizmos = UpdateTransformGizmos;
                return;
            }
        }

        _transformGizmos.transform.GetChild(2).gameObject.SetActive(false);
        UpdateTransGizmos = UpdateNull;
    }  
    private void UpdateNull()
    {

    }
    private void UpdateTransformGizmos()
    {
        foreach (var item in _interactionsSystem.selectedEntities.Values)
        {
            // Aligns the gizmo with the first selected entity's rotation and position, then
            // returns without visiting the others.
            GameGizmos.Instance.TransformGizmos.transform.rotation = item.Owner.ModelTrans.rotation;
            GameGizmos.Instance.TransformGizmos.Call_ResetBindTrandform(item.Owner.ModelTrans.position);
            return;
        }
    }
    private void Event_DragScaleTheSelectedEntity(Vector3 t_scaleOffset)
    {
        Vector3 _enti_scale;
        foreach (var item in _interactionsSystem.selectedEntities.Values)
        {
            // Each axis is multiplied by the step factor and floored at 0.01, so 0.02 × 0.25 =
            // 0.005 is raised to 0.01 and the scale never reaches zero or goes negative.
            _enti_scale = item.Scale.Value;
            _enti_scale.x *= t_scaleOffset.x;
            _enti_scale.x = Mathf.Max(0.01f, _enti_scale.x);

            _enti_scale.y *= t_scaleOffset.y;
            _enti_scale.y = Mathf.Max(0.01f, _enti_scale.y);

            _enti_scale.z *= t_scaleOffset.z;
            _enti_scale.z = Mathf.Max(0.01f, _enti_scale.z);

            item.Scale.Value = _enti_scale;
            // Only the first selected entity is scaled.
            break;
        }

        _interactionsSystem.UpdateTheEntityInfoToUI();
    }

    private void Event_TheStartOperation()
    {
        foreach(var item in _interactionsSystem.selectedEntities.Values)
        {
            _oldScale = item.Scale.Value;
            break;
        }
    }
    private void Event_TheOverOperation()
    {
        foreach(var item in _interactionsSystem.selectedEntities.Values)
        {
            // The history holds the offset, not the final value, so a scale from (1,1,1) to
            // (1.5,1,1) records (0.5,0,0).
            Vector3 _offset = item.Scale.Value - _oldScale;
            string _trans = GlobalMath.TransformVec3ToString(_offset);
            OperationHistoryMgr.Instance.SaveOperationDataToBin(E_OperationType.DragScale, environmentData: _trans);
            break;
        }
    }
    //#endregion
}
