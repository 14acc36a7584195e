/*
 * Freezes the selected entities. Entering the state first saves a history entry and then applies
 * the freeze. The freeze marks the scene changed, makes every selected entity non-interactive and
 * clears the selection. The update, exit and click members do nothing, so all the work happens on
 * entry.
 */
using ECS;
using SyvoZo;
using UnityEngine;
using static OperationHistoryMgr;

public class FreezeEntitysState : IBaseState
{
    InteractionsSystem _interactionsSystem;
    public void OnInitialized()
    {
        _interactionsSystem = Coordinator.Instance.GetSystem<InteractionsSystem>();
    }
    public void OnEnterState(params string[] t_Value)
    {
        OperationHistoryMgr.Instance.SaveOperationDataToBin(E_OperationType.FreezeEntitys);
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
        return StatesManager.E_StateType.State_Freeze;
    }

    public void ApplyTheState(params string[] t_Value)
    {
        GlobalData.isChanged = true;
        foreach (var item in _interactionsSystem.selectedEntities.Values)
        {
            item.CanInteractions = false;
        }
        // The selection is cleared only after the loop, because the loop iterates over the
        // selection itself.
        _interactionsSystem.RemoveAllEntityFromSelected();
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
}
