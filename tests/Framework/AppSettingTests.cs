using Game.Utility.general;
using SyvoZo;
using UnityEngine;
using Xunit;

namespace Tests.Framework
{
    /// <summary>Job 6: the resolution chosen by restoring the window is saved, and read at the next start.</summary>
    public class AppSettingTests
    {
        [Fact]
        public void RestoreSavesTheResolutionThatTheNextStartReads()
        {
            Player.Start();
            Screen.width = 1600;
            Assert.False(ResolutionPrefs.IsSaveResolution());
            Assert.Equal(16f / 9, AppSetting.LoadSetting().AspectRatio);

            var window = UIArch.Interface.GetUtility<AppSettingUtility>();
            window.OnClickRestore();                                 // to a window half the screen's width, 16:9
            Assert.True(ResolutionPrefs.IsSaveResolution());
            Assert.Equal((800, 450), (ResolutionPrefs.GetResolutionWidth(), ResolutionPrefs.GetResolutionHeight()));

            window.OnClickRestore();                                 // back to full screen at the saved resolution
            Assert.Equal(800, Screen.width);
            Assert.True(Screen.fullScreen);
            ResolutionPrefs.SaveResolution(1280, 1024);
            Assert.Equal(1280f / 1024, AppSetting.LoadSetting().AspectRatio);
        }
    }
}
