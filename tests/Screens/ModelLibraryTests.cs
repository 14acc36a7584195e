using System.IO;
using System.Linq;
using MainInterfaceUI;
using UnityEngine;
using Xunit;

namespace Tests.Screens
{
    /// <summary>Job 3: the model catalogue read from model.csv, grouped by classification.</summary>
    public class ModelLibraryTests
    {
        [Fact]
        public void TheCatalogueGroupsTheTableByClassificationInIdOrder()
        {
            var rows = File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "Tables", "model.csv"))
                .Skip(1).Where(l => l.Trim().Length > 0).Select(l => l.Split(',')).OrderBy(r => r[0], System.StringComparer.Ordinal).ToList();   // the table is keyed by its ID text
            Singleton<CsvReader>.Instance.OnFirstInitialized();                  // as GameGizmos starts the tables
            AnalysisModeEX.UpdateModeButtonData();

            Assert.Equal(rows.Select(r => r[4]).Distinct(), AnalysisModeEX.modelButtonData.Keys);
            foreach (var group in AnalysisModeEX.modelButtonData)
            {
                Assert.Equal(rows.Where(r => r[4] == group.Key).Select(r => int.Parse(r[0])), group.Value.Select(m => m.ID));
                Assert.All(group.Value, m => Assert.Equal(group.Key, m.FirstClass));
            }

            var belt = AnalysisModeEX.GetModelButtonDataById("8");
            Assert.Equal("直线输送线", belt.modelName);
            Assert.Equal("输送线", belt.subClass);
            Assert.Equal("equipment", belt.modelType);
            Assert.True(belt.CanMove);
            Assert.False(AnalysisModeEX.GetModelButtonDataById("65").CanMove);
            Assert.Null(AnalysisModeEX.GetModelButtonDataById("99999"));
        }
    }
}
