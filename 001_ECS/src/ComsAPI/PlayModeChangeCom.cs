using SyvoZo;

namespace ComsAPI
{
    /// <summary>
    /// The model editor panel's mode toggles: 0 scene editing, 1 path editing.
    /// </summary>
    public class PlayModeChangeCom : AbstractCommand
    {
        private readonly int mPlayMode;

        public PlayModeChangeCom(int playMode)
        {
            mPlayMode = playMode;
        }

        protected override void OnExecute()
        {
            GlobalConfig.GetPlayMode = (PlayMode)mPlayMode;
        }
    }
}
