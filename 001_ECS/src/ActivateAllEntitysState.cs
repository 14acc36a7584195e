/*
 * State that, on entry, shows again every entity in the interaction system whose model is hidden
 * and which cannot be interacted with, and lets it be interacted with. OnInitialized must run
 * first to fetch the system from the coordinator, and the update, exit and event hooks do nothing.
 */
using ECS;

/// <summary>
/// 全部实体激活显示状态
/// </summary>
public sealed class ActivateAllEntitysState : IBaseState
{
    //交互逻辑系统
    private InteractionsSystem         _interactionsSystem;

    public void OnInitialized()
    {
        _interactionsSystem = Singleton<Coordinator>.Instance.GetSystem<InteractionsSystem>();
    }

    public void OnEnterState(params string[] t_Value)
    {
        // The entry arguments are not passed on, so ApplyTheState runs with an empty array.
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

    public StatesManager.E_StateType GetStateType   ()
    {
        return StatesManager.E_StateType.State_ActivateAllEntitys;
    }

    /// <summary>
    /// 应用状态逻辑
    /// </summary>
    /// <param name="t_Value"></param>
    public void                 ApplyTheState(params string[] t_Value)
    {
        GlobalData.isChanged = true;
        foreach (var item in _interactionsSystem.Entities.Values)
        {
            // Both conditions must hold, so an entity that is hidden but still interactive, or
            // visible but not interactive, is left as it is.
            if (!item.CanInteractions && ! item.Owner.ModelTrans.gameObject.activeSelf)
            {
                item.Owner.ModelTrans.gameObject.SetActive(true);
                item.CanInteractions = true;
            }
               
        }
    }


#region Event相关

    /// <summary>
    /// 调用点击实体事件
    /// </summary>
    /// <param name="t_TransComp"></param>
    public void Call_OnClickTheEntity(TransformComponent t_TransComp)
    {
      
    }

    /// <summary>
    /// 选择改变时调用
    /// </summary>
    /// <param name="t_entitysNum"></param>
    public void Event_OnSelectdNumChanged(int t_entitysNum)
    {
    }

#endregion
}
