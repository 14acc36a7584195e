/*
 * The name is captured when the command is built and is written to the shared
 * GlobalConfig.SceneName value only when it executes.
 */
using SyvoZo;

namespace ComsAPI
{
    /// <summary>
    /// Names the open scene.
    /// </summary>
    public class SetGlobalSceneNameCom : AbstractCommand
    {
        private readonly string mSceneName;

        public SetGlobalSceneNameCom(string sceneName)
        {
            mSceneName = sceneName;
        }

        protected override void OnExecute()
        {
            GlobalConfig.SceneName.Value = mSceneName;
        }
    }
}
