/*
 * Handles plain click selection. Entering enables the sort raycaster and registers two event
 * listeners, which OnExitState removes again, and each frame updates the raycaster. Depending on
 * the play mode, a click on an entity goes either to the interaction system or to the motion and
 * camera systems. A click that hits no entity clears the selection in the editor, or the camera
 * choice in the animator editor.
 */
using ECS;
using SyvoZo;
using UnityEngine;

public class SelectModelState : IBaseState
{
    public void OnInitialized()
    {
    }
    public void OnEnterState(params string[] t_Value)
    {
        StatesManager.Instance.SortRaycaster.OnEnable();

        EventManager.Instance.Register(EventManager.EventEnum.TheCameraFinishesSwitching, Event_SwitchTheWindows);
        EventManager.Instance.Register(EventManager.EventEnum.MouseClick, Event_MouseClickNullEntity);
    }

    public void OnUpdateState()
    {
        StatesManager.Instance.SortRaycaster.OnUpdate();
    }

    public void OnFixedUpdateState()
    {

    }
    public void OnExitState()
    {
        EventManager.Instance.RemoveListener(EventManager.EventEnum.TheCameraFinishesSwitching, Event_SwitchTheWindows);
        EventManager.Instance.RemoveListener(EventManager.EventEnum.MouseClick, Event_MouseClickNullEntity);
    }

    public StatesManager.E_StateType GetStateType()
    {
        return StatesManager.E_StateType.State_ClickSelected;
    }

    public void ApplyTheState(params string[] t_Value)
    {

    }
    public void Call_OnClickTheEntity(TransformComponent t_TransComp)
    {
        // Any play mode other than these two ignores the click.
        switch (GlobalConfig.GetPlayMode)
        {
            case PlayMode.Editor:
                Coordinator.Instance.GetSystem<InteractionsSystem>().OnEvent_MouseClick(t_TransComp);
                break;
            case PlayMode.AnimatorEditor:
                Coordinator.Instance.GetSystem<MotionSimulationSystem>().Call_ClickTheEntity(t_TransComp);
                CameraVideo.CameraVideoSystem.ChoseCameraEntity(t_TransComp);
                break;
        }
    }

    //************EventCallBacks*************//
    //#region --EventCallBacks
    public void Event_OnSelectdNumChanged(int t_entitysNum)
    {

    }
    private void Event_MouseClickNullEntity(object t_obj)
    {
        switch (GlobalConfig.GetPlayMode)
        {
            case PlayMode.Editor:
                var _inSys = Coordinator.Instance.GetSystem<InteractionsSystem>();
                // With nothing selected it returns before saving, so clicks on empty space add no
                // history entries.
                if (_inSys.selectedEntities.Count==0)
                {
                    return;
                }
                // The history entry is saved before the selection is cleared.
                OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.NullSelected);
                _inSys.RemoveAllEntityFromSelected();
                break;
            case PlayMode.AnimatorEditor:
                CameraVideo.CameraVideoSystem.ChoseCameraEntity(null);
                break;
        }
    }
    private void Event_SwitchTheWindows(object t_obj)
    {
        // After a camera switch the raycaster is disabled, and this state enables it again only on
        // its next OnEnterState.
        StatesManager.Instance.SortRaycaster.OnDisable();
    }
    //#endregion
}
