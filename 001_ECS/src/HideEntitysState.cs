/*
 * Hides the selected entities. Entering saves a history entry and then marks the scene changed.
 * For each selected entity it removes interaction and deactivates the model GameObject, then it
 * clears the selection. The other members are empty.
 */
using ECS;
using SyvoZo;
using UnityEngine;

public class HideEntitysState : IBaseState
{
    InteractionsSystem _interactionsSystem;
    public void OnInitialized()
    {
        _interactionsSystem = Coordinator.Instance.GetSystem<InteractionsSystem>();
    }
    public void OnEnterState(params string[] t_Value)
    {
        OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.HideEntitys);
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
        return StatesManager.E_StateType.State_HideEntitys;
    }

    public void ApplyTheState(params string[] t_Value)
    {
        GlobalData.isChanged = true;
        foreach (var item in _interactionsSystem.selectedEntities.Values)
        {
            item.CanInteractions = false;
            // Unity neither renders nor updates an inactive GameObject, so the model stays hidden
            // until something activates it again.
            item.Owner.ModelTrans.gameObject.SetActive(false);
        }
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
