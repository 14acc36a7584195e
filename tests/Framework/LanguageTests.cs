/*
 * The first test switches MultiLanguageSystem between Chinese and English and reads texts by ID.
 * The second opens the editor and switches the language through the title bar's options, checking
 * a view caption, the model library's class headers and one shelf row's name. While switching it
 * collects log messages that report a missing text ID. Headers, Rows and ClickClass come from
 * ModelLibraryTests through the static using. The last steps check that the legacy sub-classes and
 * an imported model's row keep their raw names. Choose is internal so other test classes can
 * switch the language the same way.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using static Tests.Screens.ModelLibraryTests;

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
            // An ID missing from the table gives null rather than an exception.
            Assert.Null(languages.GeTextData(1));                    // an ID the table lacks
        }

        [Fact]
        public void TheEditorsLabelsFollowTheLanguageChosenInItsOptions()
        {
            Player.OpenEditor();
            Player.Press("TitleBar/CameraViews/TopViewBtn");                      // the small views' captions: the free and left views
            var caption = Player.Find<TMPro.TMP_Text>("ViewWin/smallScreenImgFrame/Caption");
            Assert.Equal("透视图", caption.text);
            // The labels are read again on each call, so they reflect the language chosen just
            // before.
            string[] labels() => Headers.Select(h => h.Get<TextMeshProUGUI>("mNameText").text).ToArray();
            ClickClass("存储类");                                                   // the shelves opened
            // One engine step lets the opened class build its rows before they are read.
            EngineHost.Step();
            // Picks the single row whose model has ID 35; Single fails if that row is missing or
            // repeated.
            TMP_Text shelf() => Rows.Single(r => r.TargetModel.ID == 35).NameText;
            Assert.Equal(new[] { "仓储设备类", "存储类", "货架", "物料基础类", "土建设施类" }, labels());
            Assert.Equal("堆垛机货架", shelf().text);

            var errors = new List<string>();
            // Only messages starting with the two missing-data prefixes are collected; any other
            // log is ignored.
            Application.LogCallback onLog = (text, _, type) => { if (text.StartsWith("不存在id") || text.StartsWith("为获取到正确数据")) errors.Add(text); };
            Application.logMessageReceived += onLog;
            try
            {
                Choose("EnglishBtn");
                Assert.Equal("Perspective", caption.text);
                Assert.Equal(new[] { "Warehouse equipment", "Storage", "Shelves", "Materials", "Civil facilities" }, labels());
                Assert.Equal("Stacker crane shelves", shelf().text);
                Choose("ChineseBtn");
                Assert.Equal(new[] { "仓储设备类", "存储类", "货架", "物料基础类", "土建设施类" }, labels());
                Assert.Equal("堆垛机货架", shelf().text);
            }
            finally { Application.logMessageReceived -= onLog; }
            Assert.Empty(errors);                                                   // no text ID missing, none 0

            ClickClass("仓储设备类");
            EngineHost.Step();
            Choose("EnglishBtn");                                                   // the legacy catalogue's sub-classes keep their raw names
            Assert.Contains("输送类", labels());
            Assert.Contains("搬运类", labels());

            ClickClass("仓储设备类");
            Tests.Files.CustomModelTests.Import("chair.fbx", "椅子");                 // an imported model, shown in a row that showed a table's model
            ClickClass("自定义模型库");
            EngineHost.Step();
            Choose("ChineseBtn");
            // After switching back to Chinese, the imported model's row shows the name given at
            // import.
            Assert.Equal("椅子", Rows.Single().NameText.text);
        }

        /// <summary>
        /// Opens the options menu, then the language list, then presses the named language's
        /// button, in that order.
        /// </summary>
        internal static void Choose(string language)
        {
            Player.Press("TitleBar/OptionsBtn");
            Player.Press("TitleBar/Options/LanguageBtn");
            Player.Press("TitleBar/Options/Languages/" + language);
        }
    }
}
