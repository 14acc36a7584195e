using Game.Utility.general;

namespace SyvoZo
{
    /// <summary>
    /// Window settings read at start: the aspect ratio of the saved resolution, 16:9 when none is
    /// saved.
    /// </summary>
    public class AppSetting : AbstractModel
    {
        public float AspectRatio = 16.0f / 9;

        public static AppSetting LoadSetting()
        {
            var setting = new AppSetting();
            if (ResolutionPrefs.IsSaveResolution())
            {
                setting.AspectRatio = (float)ResolutionPrefs.GetResolutionWidth() / ResolutionPrefs.GetResolutionHeight();
            }
            return setting;
        }

        protected override void OnInit()
        {
        }
    }
}
