/*
 * Aligns the selected entities on the largest x position among them. Entering saves an AlignEntity
 * history entry tagged "2" and then applies the align. The align marks the scene changed and sets
 * every selected x to that maximum. It then reports each entity to the motion system, starts a
 * drag move and auto-binds it, and finally refreshes the gizmo.
 */
using ECS;
using SyvoZo;
using System;
using UnityEngine;
using static OperationHistoryMgr;

public class RightAlignState : IBaseState
{
    InteractionsSystem _interactionsSystem;
    AdsorptionSystem _adsorptionSystem;
    MotionSimulationSystem _motionSimulationSystem;

    public void OnInitialized()
    {
        _interactionsSystem=Coordinator.Instance.GetSystem<InteractionsSystem>();
        _motionSimulationSystem=Coordinator.Instance.GetSystem<MotionSimulationSystem>();
        _adsorptionSystem = Coordinator.Instance.GetSystem<AdsorptionSystem>();
    }

    public void OnEnterState(params string[] t_Value)
    {
        OperationHistoryMgr.Instance.SaveOperationDataToBin(E_OperationType.AlignEntity, environmentData: "2");
        ApplyTheState();
    }

    public void OnUpdateState()
    {

    }

    public void OnFixedUpdateState()
    {

    }
    public void OnExitState()
    {

    }

    public StatesManager.E_StateType GetStateType()
    {
        return StatesManager.E_StateType.State_RightAlign;
    }

    public void ApplyTheState(params string[] t_Value)
    {
        GlobalData.isChanged = true;
        ApplyTheAlign();
    }
    public void Call_OnClickTheEntity(TransformComponent t_TransComp)
    {

    }

    //************EventCallBacks*************//
    //#region --EventCallBacks
    public void Event_OnSelectdNumChanged(int t_entitysNum)
    {

    }
    //#endregion

    private void ApplyTheAlign()
    {
        // Starts at Int32.MinValue so that any real x is larger; for x values 300, 120 and 450 the
        // loop ends with 450.
        int _x = Int32.MinValue;
        foreach (var item in Coordinator.Instance.GetSystem<InteractionsSystem>().selectedEntities.Values)
        {
            if (item.Position.Value.x > _x)
            {
                _x = item.Position.Value.x;
            }
        }
        Vector3Int _pos = Vector3Int.zero;
        foreach (var item in Coordinator.Instance.GetSystem<InteractionsSystem>().selectedEntities.Values)
        {
            // Copies the whole position so that y and z survive; only x is replaced.
            _pos=item.Position.Value;
            _pos.x = _x;
            item.Position.Value = _pos;
        }

        // This pass follows the position pass, so every entity has its new x before any binding
        // starts.
        foreach (var item in Coordinator.Instance.GetSystem<InteractionsSystem>().selectedEntities.Values)
        {
            _motionSimulationSystem.Call_TheEntityIsChange(item.Owner.ID);
            _adsorptionSystem.Call_StartDragMove(item.Owner);
            _adsorptionSystem.Call_OnAutoBind();
        }

        StatesManager.Instance.Call_UpdateTheTransformGizmosActive();
    }
}
