/*
 * Checks two table paths: CsvReader loading CSV tables into cached DataTables, and ChangeScale
 * stretching a model along Z from that model's deformation CSV. The second test writes the CSV
 * into a throwaway table folder and builds a parent with two caps and a body. It runs one
 * deformation and checks where each child and the parent end up.
 */
using System.IO;
using System.Text;
using ChangeTransform;
using UnityEngine;
using Xunit;

namespace Tests.Files
{
    /// <summary>Job 7: the tables, 003's reader feeding the deformation parameters, and ChangeScale stretching a part by them.</summary>
    public class TableTests
    {
        [Fact]
        public void CsvReaderCachesEachTableKeyedById()
        {
            EngineHost.Reset();
            var reader = Singleton<CsvReader>.Instance;
            reader.OnFirstInitialized();
            var models = reader.ReadCsvFile(CsvReader.TableType.Models);
            // Rows.Find looks up by the table's primary key, so this passes only if the reader
            // made the Id column the key; "1" is key text, not a row index.
            Assert.Equal("堆垛机", models.Rows.Find("1")["NAME"]);
            // Assert.Same, not Equal: a second read of the same table type must return the cached
            // DataTable object, not a new parse.
            Assert.Same(models, reader.ReadCsvFile(CsvReader.TableType.Models));
            Assert.NotNull(reader.ReadCsvFile(CsvReader.TableType.TransformComponent).PrimaryKey[0]);
        }

        [Theory]
        [InlineData("0.9", 0.5f)]
        [InlineData("\"0.9\"", 0.5f)]                              // quoted, as a spreadsheet may write a cell
        [InlineData("0.9", 0f)]                                      // parts centred on the axes not resized
        public void AStretchedDuctMovesItsCapsScalesItsBodyBetweenThemAndShiftsForward(string bodyZThickness, float side)
        {
            EngineHost.Reset();
            var tables = GlobalData._TablePath;
            // A new random folder for each theory row, so no case reads another case's CSV.
            GlobalData._TablePath = Path.Combine(Path.GetTempPath(), "tables-" + Path.GetRandomFileName()) + "/";
            // Left set, this static field could serve parameters parsed from an earlier case's
            // folder instead of the CSV written below.
            LoadModelDeformationParameters.saveData = null;                // the tables read afresh, as at a start
            try
            {
                // the deformation table of the model "风管", in GB2312 as 003's reader reads it
                var folder = Path.Combine(GlobalData._TablePath, LoadModelDeformationParameters.path);
                Directory.CreateDirectory(folder);
                // The caps have every deformation flag FALSE. The body deforms on Z only and names
                // both caps, split by "|", as its Z end caps.
                File.WriteAllText(Path.Combine(folder, "风管.csv"),
                    "Name,XThickness,YThickness,ZThickness,ConversionRatio,XDeformation,YDeformation,ZDeformation,xAlgorithmName,yAlgorithmName,zAlgorithmName,XEndCapName,YEndCapName,ZEndCapName,xAlgorithm,yAlgorithm,zAlgorithm\n" +
                    "前盖,0.1,0.1,0.1,1,FALSE,FALSE,FALSE,null,null,null,null,null,null,null,null,null\n" +
                    "后盖,0.1,0.1,0.1,1,FALSE,FALSE,FALSE,null,null,null,null,null,null,null,null,null\n" +
                    "管身,0.5,0.5," + bodyZThickness + ",1,FALSE,FALSE,TRUE,null,null,null,null,null,前盖|后盖,null,null,null\n",
                    Encoding.GetEncoding("GB2312"));

                var duct = new GameObject("风管").transform;
                Transform Part(string name, float z)
                {
                    var part = new GameObject(name).transform;
                    part.SetParent(duct);
                    part.localPosition = new Vector3(side, side, z);
                    return part;
                }
                var front = Part("前盖", 1);
                var back = Part("后盖", -1);
                var body = Part("管身", 0);

                // Going by the assertions below, 2 is the duct's length along Z before the change
                // and 4 is the length after it.
                Singleton<ChangeScale>.Instance.ChangeDeformation(2, 4, true, duct, ChangeScale.AxisType.Z);

                // ChangeDataSave is filled from the body's table row; zEndCap keeps the caps in
                // the order the cell names them.
                var bodyData = body.GetComponent<ChangeDataSave>();
                Assert.True(bodyData.zDeformation);
                Assert.Equal(new[] { "前盖", "后盖" }, bodyData.zEndCap.ConvertAll(c => c.name));
                Assert.Equal(2f, front.localPosition.z, 4);               // fixed parts scale their place by 4/2
                Assert.Equal(-2f, back.localPosition.z, 4);
                // 1.8 and 3.8 are the lengths 2 and 4, each less the two caps' 0.1 thickness.
                Assert.Equal(3.8f / 1.8f, body.localScale.z, 4);          // the body spans the caps' inner faces
                Assert.Equal(0f, body.localPosition.z, 4);
                // 2.2 and 4.2 are each length plus both caps, so the growth is 2 and the parent
                // moves 1.
                Assert.Equal(1f, duct.localPosition.z, 4);                // half the growth (2.2 → 4.2) forward
            }
            finally
            {
                // Restored even when an assertion fails, so later tests read the usual tables.
                GlobalData._TablePath = tables;
            }
        }
    }
}
