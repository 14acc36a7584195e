using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Framework
{
    /// <summary>Job 4: texts by ID from the shipped tables, switched with the language.</summary>
    public class LanguageTests
    {
        [Fact]
        public void ItemShowsTheShippedTextAndFollowsTheLanguage()
        {
            Fresh.Scene();
            var languages = UIArch.Interface.GetSystem<MultiLanguageSystem>();
            var label = new GameObject("Label", typeof(TextMeshProUGUI)).AddComponent<LanguageItem>();
            EngineHost.Step();                                       // Start listens for language changes

            label.SetID(20116);
            Assert.Equal("创建成功", label.GetComponent<TextMeshProUGUI>().text);
            languages.SetLanguage(Language.Language_EN);
            Assert.Equal("Created", label.GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("Dongle found, logging in", languages.GeTextData(20139).Content);
            languages.SetLanguage(Language.Language_CN);
            Assert.Equal("创建成功", label.GetComponent<TextMeshProUGUI>().text);
            Assert.Null(languages.GeTextData(1));                    // an ID the table lacks
        }
    }
}
