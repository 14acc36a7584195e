using Xunit;

namespace Tests.Framework
{
    /// <summary>Job 4: texts by ID from the shipped tables, switched with the language, and the labels showing them relabelled.</summary>
    public class LanguageTests
    {
        [Fact]
        public void TextsByIdComeFromTheShippedTableOfTheLanguage()
        {
            Player.Start();
            var languages = UIArch.Interface.GetSystem<MultiLanguageSystem>();
            Assert.Equal("创建成功", languages.GeTextData(20116).Content);
            languages.SetLanguage(Language.Language_EN);
            Assert.Equal("Created", languages.GeTextData(20116).Content);
            Assert.Equal("Dongle found, logging in", languages.GeTextData(20139).Content);
            languages.SetLanguage(Language.Language_CN);
            Assert.Equal("创建成功", languages.GeTextData(20116).Content);
            Assert.Null(languages.GeTextData(1));                    // an ID the table lacks
        }

        [Fact]
        public void TheEditorsLabelsFollowTheLanguageChosenInItsOptions()
        {
            Player.OpenEditor();
            Player.Press("TitleBar/CameraViews/TopViewBtn");                      // the small views' captions: the free and left views
            var caption = Player.Find<TMPro.TMP_Text>("ViewWin/smallScreenImgFrame/Caption");
            Assert.Equal("透视图", caption.text);
            Player.Press("TitleBar/OptionsBtn");
            Player.Press("TitleBar/Options/LanguageBtn");
            Player.Press("TitleBar/Options/Languages/EnglishBtn");
            Assert.Equal("Perspective", caption.text);
        }
    }
}
