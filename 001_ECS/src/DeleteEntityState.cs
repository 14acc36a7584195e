/*
 * Deletes every selected entity. On entry, if any selected entity is in a motion path, a tip is
 * shown whose callback first passes the selected entities to MotionSimulationSystem; otherwise
 * deletion proceeds at once. Both routes record a DeleteEntitys history entry before ApplyTheState
 * destroys the entities.
 */
using ECS;
using SyvoZo;
using System.Collections.Generic;

public class DeleteEntityState : IBaseState,IController
{
    private InteractionsSystem _interactionsSystem;
    private DeformationSystem _deformationSystem;

    public void OnInitialized()
    {
        _interactionsSystem = Singleton<Coordinator>.Instance.GetSystem<InteractionsSystem>();
        _deformationSystem = Singleton<Coordinator>.Instance.GetSystem<DeformationSystem>();
    }

    public void OnEnterState(params string[] t_Value)
    {
        // With nothing selected there is nothing to delete or record.
        if (_interactionsSystem.selectedEntities.Count == 0)
        {
            return;
        }
        var t_MotionSimulationSystem = Singleton<Coordinator>.Instance.GetSystem<MotionSimulationSystem>();
        // The scan stops at the first entity found in a motion path, and deletion then waits for
        // the tip's callback instead of running here.
        foreach (uint t_entityID in _interactionsSystem.selectedEntities.Keys)
        {
            if (t_MotionSimulationSystem.Call_WhetherTheEntityIsInTheMotionPath(t_entityID))
            {
                MsgTipExtends.SendMsgTipCom(this, RemoveTheMotionPathOfAllSelectedEntities, 20031);
                Singleton<StatesManager>.Instance.SortRaycaster.OnDisable();
                Singleton<StatesManager>.Instance.SortRaycaster.OnEnable();
                return;
            }
        }

        // History is saved while the entities still exist, before ApplyTheState destroys them.
        Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.DeleteEntitys, null, null);
        ApplyTheState();
    }

    /// <summary>
    /// 删除所有选中实体的运动路径、
    /// 详情：点击确定((动作仿真中存在与选中实体相关的运动路径数据)，是否删除所有与选中实体相关的运动路径？)
    /// </summary>
    private void RemoveTheMotionPathOfAllSelectedEntities()
    {
        var t_MotionSimulationSystem = Singleton<Coordinator>.Instance.GetSystem<MotionSimulationSystem>();
        foreach (uint t_entityID in _interactionsSystem.selectedEntities.Keys)
        {
            // Each selected entity goes to MotionSimulationSystem, followed by the same
            // save-then-delete order as OnEnterState.
            t_MotionSimulationSystem.Call_TheEntityIsChange(t_entityID);
        }
        Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.DeleteEntitys, null, null);
        ApplyTheState();
    }

    public void OnUpdateState()
    {
    }
    public void OnFixedUpdateState()
    { }

    public void OnExitState()
    { }

    public StatesManager.E_StateType GetStateType()
    {
        return StatesManager.E_StateType.State_Delete;
    }

    public void ApplyTheState(params string[] t_Value)
    {
        if (_interactionsSystem.selectedEntities.Count == 0)
        {
            return;
        }
        GlobalData.isChanged = true;
        //先禁用射线的检测，删除选中的实体后重新检测一次射线
        Singleton<StatesManager>.Instance.SortRaycaster.OnDisable();
        // The values are copied first, so the components stay reachable after the selection is
        // cleared.
        List<TransformComponent> t_list = new List<TransformComponent>(_interactionsSystem.selectedEntities.Values);
        _interactionsSystem.RemoveAllEntityFromSelected();
        for (int i = t_list.Count - 1; i > -1; i--)
        {
            // Deformation data is reset through the component before its owner entity is
            // destroyed.
            _deformationSystem.ResetTheDeformationData(t_list[i]);
            Singleton<Coordinator>.Instance.DestroyEntity(t_list[i].Owner);
        }
        t_list.Clear();
        t_list = null;
        // The count sent is 0 because the selection was emptied above.
        Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.TheSelectedEntityNumIsChanged, 0);
        Singleton<StatesManager>.Instance.SortRaycaster.OnEnable();
    }

    public void Call_OnClickTheEntity(TransformComponent t_transC)
    { }

    public void Event_OnSelectdNumChanged(int t_entitysNum)
    { }

    public IArchitecture GetArchitecture()
    {
        return Architecture<UIArch>.Interface;
    }
}
