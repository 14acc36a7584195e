using Xunit;

namespace Tests.Framework
{
    /// <summary>Job 4: texts by ID from the shipped tables, switched with the language.</summary>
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
    }
}
