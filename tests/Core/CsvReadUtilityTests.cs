/*
 * Writes a small GB2312 table to a temp file, reads it with ReadCsv, and checks titles, row count
 * and cells looked up by row index and title.
 */
using System.IO;
using System.Text;
using CsvReadUtility;
using UnityEngine;
using Xunit;

namespace Tests.Core
{
    public class CsvReadUtilityTests
    {
        [Fact]
        public void ReadsGb2312TableSkippingCommentsAndJoiningQuotedCells()
        {
            EngineHost.Reset();
            var file = Path.Combine(Path.GetTempPath(), $"csv-{Path.GetRandomFileName()}.csv");
            // The line starting with # is skipped, the next gives the titles, the quoted "甲,乙"
            // stays one cell, and the last row has empty cells.
            File.WriteAllText(file, "#说明,本行跳过\n名称,数量,备注\n木托盘,3,\"甲,乙\"\n货架,,\n", Encoding.GetEncoding("GB2312"));

            var table = CSVReadUtility.ReadCsv(file);

            Assert.NotNull(table);
            Assert.Equal(new[] { "名称", "数量", "备注" }, table.GetTitles());
            Assert.Equal(2, table.GetColun);
            Assert.Equal("木托盘", table.GetValue(0, "名称"));
            Assert.Equal("甲,乙", table.GetValue(0, "备注").Trim());
            Assert.Equal("", table.GetValue(1, "数量"));
            // Row 2 is past the two data rows, so the lookup gives null.
            Assert.Null(table.GetValue(2, "名称"));
        }

        [Fact]
        public void MissingFileGivesNull()
        {
            EngineHost.Reset();
            Assert.Null(CSVReadUtility.ReadCsv(Path.Combine(Path.GetTempPath(), "no-such-table.csv")));
        }
    }
}
