/*
 * Aligns the selected entities on the smallest x position among them. Entering saves an
 * AlignEntity history entry tagged "0" and then applies the align. The align marks the scene
 * changed and rewrites each x. It then reports each moved entity to the motion and adsorption
 * systems and refreshes the gizmo.
 */
using ECS;
using SyvoZo;
using UnityEngine;
using static OperationHistoryMgr;

public class LeftAlignState : IBaseState
{
    ECS.InteractionsSystem _interactionsSystem;
    ECS.AdsorptionSystem _adsorptionSystem;
    ECS.MotionSimulationSystem _motionSimulationSystem;


    public void OnInitialized()
    {
        _interactionsSystem=Coordinator.Instance.GetSystem<InteractionsSystem>();
        _motionSimulationSystem=Coordinator.Instance.GetSystem<ECS.MotionSimulationSystem>();
        _adsorptionSystem = Coordinator.Instance.GetSystem<AdsorptionSystem>();
    }

    public void OnEnterState(params string[] t_Value)
    {
        OperationHistoryMgr.Instance.SaveOperationDataToBin(E_OperationType.AlignEntity, environmentData: "0");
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
        return StatesManager.E_StateType.State_LeftAlign;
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
        // Starts at int.MaxValue so that any real x is smaller; for x values 300, 120 and 450 the
        // loop ends with 120.
        int _x = int.MaxValue;
        foreach (var item in Coordinator.Instance.GetSystem<InteractionsSystem>().selectedEntities.Values)
        {
            if (item.Position.Value.x < _x)
            {
                _x=item.Position.Value.x;
            }
        }
        Vector3Int _pos = Vector3Int.zero;
        foreach (var item in Coordinator.Instance.GetSystem<InteractionsSystem>().selectedEntities.Values)
        {
            // Only x changes; y and z are copied from the existing position.
            _pos = item.Position.Value;
            _pos.x = _x;
            item.Position.Value = _pos;
        }

        // Runs only after every x is set, so each entity is reported to the motion system and
        // auto-bound once, in selection order, against the already aligned layout.
        foreach (var item in Coordinator.Instance.GetSystem<InteractionsSystem>().selectedEntities.Values)
        {
            _motionSimulationSystem.Call_TheEntityIsChange(item.Owner.ID);
            _adsorptionSystem.Call_StartDragMove(item.Owner);
            _adsorptionSystem.Call_OnAutoBind();
        }
        StatesManager.Instance.Call_UpdateTheTransformGizmosActive();
    }  
}
