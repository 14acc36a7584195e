/*
 * Runs motion simulation. While the state is active, each frame updates the sort raycaster and
 * then the animator system's motion, and each fixed update steps the animator's fixed motion
 * update. Entry enables the raycaster and registers a camera-switch listener, which exit removes.
 * Entity clicks are ignored.
 */
using ECS;
using SyvoZo;
using UnityEngine;

public class SimulateMotionState : IBaseState
{
    private AnimatorSystem _animatorSystem;

    public void OnInitialized()
    {
        _animatorSystem=Coordinator.Instance.GetSystem<ECS.AnimatorSystem>();
    }
    public void OnEnterState(params string[] t_Value)
    {
        StatesManager.Instance.SortRaycaster.OnEnable();
        EventManager.Instance.Register(EventManager.EventEnum.TheCameraFinishesSwitching, Event_SwitchTheWindows);
    }

    public void OnUpdateState()
    {
        StatesManager.Instance.SortRaycaster.OnUpdate();
        // The raycaster is updated before the animator in each frame.
        _animatorSystem.UpdateTheMotionAnimator();
    }

    public void OnFixedUpdateState()
    {
        _animatorSystem.FixedUpdateTheMotionAnimator();
    }
    public void OnExitState()
    {
        EventManager.Instance.RemoveListener(EventManager.EventEnum.TheCameraFinishesSwitching, Event_SwitchTheWindows);
    }

    public StatesManager.E_StateType GetStateType()
    {
        return StatesManager.E_StateType.State_SimulateMotion;
    }

    public void ApplyTheState(params string[] t_Value)
    {

    }

    public void Call_OnClickTheEntity(TransformComponent t_TransComp)
    {

    }

    //************EventCallBacks*************//
    //#region --EventCallBacks
    public void Event_OnSelectdNumChanged(int t_entitysNum)
    {

    }
    private void Event_SwitchTheWindows(object t_obj)
    {
        // A camera switch disables the raycaster until the next OnEnterState, while the animator
        // keeps updating.
        StatesManager.Instance.SortRaycaster.OnDisable();
    }
    //#endregion
}
