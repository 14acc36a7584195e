/*
 * Hides every entity outside the selection. Entering applies the change first and then saves the
 * history entry. Entities that are not selected lose interaction and have their model GameObject
 * deactivated. The selected ones and the selection itself stay unchanged.
 */
using ECS;
using SyvoZo;
using UnityEngine;

public class HideOtherEntitysState : IBaseState
{
    InteractionsSystem _uiInteractionsSystem;
    public void OnInitialized()
    {
        _uiInteractionsSystem=Coordinator.Instance.GetSystem<InteractionsSystem>();
    }

    public void OnEnterState(params string[] t_Value)
    {
        ApplyTheState();
        OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.HideOtherEntitys);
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
        return StatesManager.E_StateType.State_HideOtherEntitys;
    }

    public void ApplyTheState(params string[] t_Value)
    {
        GlobalData.isChanged = true;
        foreach (var item in _uiInteractionsSystem.Entities.Values)
        {
            if (!_uiInteractionsSystem.selectedEntities.ContainsKey(item.Owner.ID))
            {
                // The interaction flag is cleared only if it is set, but the model is deactivated
                // for every non-selected entity, even one that was already frozen.
                if (item.CanInteractions)
                {
                    item.CanInteractions = false;
                }
                item.Owner.ModelTrans.gameObject.SetActive(false);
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
