/*
 * Freezes every entity that is not selected. Entering the state applies the freeze first and then
 * saves the history entry, the reverse order of FreezeEntitysState. The selection is left as it
 * is, and every other member is empty.
 */
using ECS;
using SyvoZo;
using UnityEngine;

public class FreezeOtherEntitysState : IBaseState
{
    InteractionsSystem _uiInteractionsSystem;
    public void OnInitialized()
    {
        _uiInteractionsSystem = Coordinator.Instance.GetSystem<InteractionsSystem>();
    }

    public void OnEnterState(params string[] t_Value)
    {
        ApplyTheState();
        OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.FreezeOtherEntitys);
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
        return StatesManager.E_StateType.State_FreezeOthers;
    }

    public void ApplyTheState(params string[] t_Value)
    {
        GlobalData.isChanged = true;
        foreach (var item in _uiInteractionsSystem.Entities.Values)
        {
            // Entities are matched by owner ID against the keys of the selection map; selected
            // ones keep their current interaction flag.
            if (!_uiInteractionsSystem.selectedEntities.ContainsKey(item.Owner.ID))
            {
                // Only entities that are still interactive are changed; already frozen ones are
                // left untouched.
                if (item.CanInteractions)
                {
                    item.CanInteractions = false;
                }
            }
        }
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
