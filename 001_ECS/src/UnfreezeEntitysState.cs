/*
 * A one-shot state that, on entry, sets GlobalData.isChanged and makes every entity known to the
 * interactions system interactable again. Its update, exit, click and selection hooks do nothing.
 */
using ECS;
using UnityEngine;
using static StatesManager;
/// <summary>
/// 解除冻结实体状态
/// </summary>
public class UnfreezeEntitysState : IBaseState
{
    private InteractionsSystem _interactionsSystem;

    public void OnInitialized()
    {
        //实体交互
        _interactionsSystem = Coordinator.Instance.GetSystem<ECS.InteractionsSystem>();
    }

    public void OnEnterState(params string[] t_Value)
    {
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

    public E_StateType GetStateType()
    {
        return E_StateType.State_Unfreeze;
    }
    /// <summary>
    /// 执行状态
    /// </summary>
    public void ApplyTheState(params string[] t_Value)
    {
        GlobalData.isChanged = true;
        // This covers every entity the interactions system holds, not only the selected ones.
        foreach (var item in _interactionsSystem.Entities.Values)
        {
            item.CanInteractions = true;
        }
    }

    public void Call_OnClickTheEntity(TransformComponent t_TransComp) { }

    public void Event_OnSelectdNumChanged(int t_entitysNum)
    {
    }
}
