/// <summary>
/// Defines the calls a state object answers: initialize, enter with string arguments, per-frame and
/// fixed-step updates, exit, report its StatesManager type, apply arguments, and react to an entity
/// click or a change in the selected count.
/// </summary>
public interface IBaseState
{
    void OnInitialized();
    void OnEnterState(params string[] t_Value);
    void OnUpdateState();
    void OnFixedUpdateState();
    void OnExitState();
    StatesManager.E_StateType GetStateType();
    void ApplyTheState(params string[] t_Value);
    void Call_OnClickTheEntity(ECS.TransformComponent t_TransComp);
    void Event_OnSelectdNumChanged(int t_entitysNum);
}

/// <summary>
/// SceneEditor, Scene and EditorMode all equal Editor, so a switch can list only one of them as a
/// case. ToString on Editor may give any of the four names.
/// </summary>
public enum PlayMode
{
    Editor = 0,
    AnimatorEditor = 1,
    Preview = 2,
    Unload = 3,
    Load = 4,
    // Older names of the scene editing mode.
    SceneEditor = Editor,
    Scene = Editor,
    EditorMode = Editor,
}
