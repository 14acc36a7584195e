/*
 * Holds settings shared across the whole process: the load mode flags, the launch module, the
 * observable scene name, the current project, and the play mode. The play mode's setter performs
 * the switch between editing and animator editing.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UniRx;
using ECS;
public class GlobalConfig
{
	public static bool HotUpdate = false;
	public static bool BundleMode = true;

	public static ModuleConfig launchModule = new ModuleConfig() { moduleName = "Scence1", moduleVersion = "202205091051", moduleUrl = "127.0.0.1" };

	public static StringReactiveProperty SceneName = new StringReactiveProperty("");
    public static ProjectData CurrentProject;

	private static PlayMode currentMode = PlayMode.Editor;
    public static PlayMode GetPlayMode { get => currentMode;
        set {
			// Only the two switches between Editor and AnimatorEditor have side effects. Each one
			// exits all running states before entering the new state. Any other assignment,
			// including setting the same value again, just stores it.
			if (currentMode == PlayMode.Editor)
            {
				if (value == PlayMode.AnimatorEditor)
                {
					Singleton<Coordinator>.Instance.GetSystem<InteractionsSystem>().RemoveAllEntityFromSelected();
					Singleton<StatesManager>.Instance.Call_ExitTheAllRunningState();
					Singleton<StatesManager>.Instance.Call_EnterTheTargetState(StatesManager.E_StateType.State_SimulateMotion);
				}
			}
			else if(currentMode == PlayMode.AnimatorEditor)
            {
				if(value == PlayMode.Editor)
                {
					Singleton<Coordinator>.Instance.GetSystem<MotionSimulationSystem>().ExitTheMotionSimulationSystem();

					Singleton<StatesManager>.Instance.Call_ExitTheAllRunningState();
					Singleton<StatesManager>.Instance.Call_EnterTheTargetState(StatesManager.E_StateType.State_DragMove);
				}
            }

			currentMode = value;


		}
    }
}
