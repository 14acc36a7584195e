using Game.Utility.general;
using Tests.Legacy;
using UnityEngine;
using Xunit;

namespace Tests.Framework
{
    /// <summary>Job 6: the resolution chosen by the legacy menu title's restore button is saved, and read at the next start.</summary>
    public class AppSettingTests
    {
        const string Restore = "Title/buttonsGroup/FullScreen";

        [Fact]
        public void RestoreSavesTheResolutionThatTheNextStartReads()
        {
            FrontEnd.BehindLogin();                                  // the title is up over the project window
            Screen.width = 1600;
            Assert.False(ResolutionPrefs.IsSaveResolution());

            FrontEnd.Press(Restore);                                 // a window half the screen's width; the full size, 16:9, is saved
            Assert.Equal((1600, 900), (ResolutionPrefs.GetResolutionWidth(), ResolutionPrefs.GetResolutionHeight()));
            Assert.Equal((800, 450, false), (Screen.width, Screen.height, Screen.fullScreen));
            FrontEnd.Press(Restore);                                 // back to full screen at the saved resolution
            Assert.Equal((1600, 900, true), (Screen.width, Screen.height, Screen.fullScreen));

            FrontEnd.BehindLogin(restart: true);
            FrontEnd.Press(Restore);                                 // a window of half the saved resolution
            Assert.Equal((800, 450, false), (Screen.width, Screen.height, Screen.fullScreen));
        }
    }
}
