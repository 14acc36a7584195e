/*
 * The tests drive the editor's goods spec tab through Player's UI helpers and check each step in
 * three places: the GoodSpeciModelMgr model, the cell views in the tab's scroller, and the JSON
 * file on disk. Save fills the add form's name and per-axis size inputs, then presses save. AddBtn
 * is pressed before each new spec so that the form holds no selection. The first test adds four
 * specs, edits one from its row, deletes another, and restarts. The second test checks that a spec
 * added after one row was opened and another deleted becomes a separate entry.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Files
{
    /// <summary>Job 5: goods specifications added with their typed sizes, edited and deleted from the editor's goods spec
    /// tab, shown three a row, kept in skuModel.json and read at the next start.</summary>
    public class GoodSpecTests
    {
        /// <summary>
        /// Every form path in the tests is appended to this prefix, so it must keep its trailing
        /// slash.
        /// </summary>
        const string Specs = "RightWindow/DevInfoView/GoodSpecView/";

        /// <summary>
        /// Takes at most three sizes, one per axis. Index i picks the i-th letter of "XYZ" to name
        /// the item, so a fourth value would throw IndexOutOfRangeException. Axes with no value are
        /// left untyped: Save("木箱", "60") types only into XItem.
        /// </summary>
        static void Save(string name, params string[] size)
        {
            Player.Type(Specs + "AddSkuView/nameInput", name);
            for (var i = 0; i < size.Length; i++) Player.Type(Specs + "AddSkuView/sizeItem/" + "XYZ"[i] + "Item/InputField (TMP)", size[i]);
            Player.Press(Specs + "AddSkuView/SaveBtn");
        }


        [Fact]
        public void SpecsAreAddedWithTheirTypedSizesEditedDeletedAndReadAtTheNextStart()
        {
            Player.OpenEditor();
            Player.Find<Toggle>("RightWindow/DevInfoView/Tabs/GoodSpecTog").isOn = true;
            Assert.False(Player.Find<Transform>("RightWindow/DevInfoView/PropertyView").gameObject.activeSelf);   // the other tab
            // The four entries cover a full size, a single axis, no size at all and another full
            // size, and four entries fill a row of three and start a second row.
            var specs = new[] { ("纸箱", new[] { "40", "30", "20" }), ("木箱", new[] { "60" }), ("周转箱", new string[0]), ("托盘", new[] { "120", "100", "15" }) };
            foreach (var (name, size) in specs)
            {
                Player.Press(Specs + "AddBtn");                                        // no selection: a new spec
                Save(name, size);
            }
            var mgr = UIArch.Interface.GetModel<GoodSpeciModelMgr>();
            // Sizes are compared as their formatted strings with two decimals, and untyped axes
            // read as zero: "60" in X alone gives "(60.00, 0.00, 0.00)".
            Assert.Equal(new[] { "(40.00, 30.00, 20.00)", "(60.00, 0.00, 0.00)", "(0.00, 0.00, 0.00)", "(120.00, 100.00, 15.00)" },
                mgr.GetAllModel().Select(m => m.GoodSize));                            // each the typed size, not the last one's
            var rows = Player.Find<GoodSpecSelectView>("RightWindow/DevInfoView/GoodSpecView").Scroller.GetComponentsInChildren<GoodSpecCellView>();
            // Each GoodSpecCellView is a row. The nameText labels of its GoodSpecRowCellView
            // children, joined with spaces, give three names for the first row and one for the
            // second.
            Assert.Equal(new[] { "纸箱 木箱 周转箱", "托盘" }, rows.Select(r => string.Join(" ", r.GetComponentsInChildren<GoodSpecRowCellView>().Select(c => c.transform.Find("nameText").GetComponent<TMP_Text>().text))));

            // Invoking onClick directly runs the button's listeners without simulated pointer
            // input; rowCellViews[1] of the first row is the second spec.
            rows[0].rowCellViews[1].transform.Find("EditBtn").GetComponent<Button>().onClick.Invoke();   // 木箱 in the form
            Assert.Equal("木箱", Player.Find<TMP_InputField>(Specs + "AddSkuView/nameInput").text);
            Assert.Equal("60", Player.Find<TMP_InputField>(Specs + "AddSkuView/sizeItem/XItem/InputField (TMP)").text);
            // Saving while the form holds a row's spec replaces that spec in place, which is why
            // 大木箱 is first in the model order asserted below.
            Save("大木箱", "60", "40", "40");
            rows[0].rowCellViews[0].transform.Find("DeleteBtn").GetComponent<Button>().onClick.Invoke(); // 纸箱
            Assert.Equal(new[] { "大木箱", "周转箱", "托盘" }, mgr.GetAllModel().Select(m => m.GoodName));
            Assert.Equal("(60.00, 40.00, 40.00)", mgr.GetAllModel()[0].GoodSize);
            var file = Path.Combine(Application.persistentDataPath, "UserData", "skuModel.json");
            // The file holds one JSON array entry per remaining spec: four added, one deleted,
            // three left.
            Assert.Equal(3, JArray.Parse(File.ReadAllText(file)).Count);

            // Restart builds a new model, so the model is fetched again instead of reusing mgr.
            Player.Restart();                                                          // the next start reads the file
            Assert.Equal(new[] { "大木箱", "周转箱", "托盘" }, UIArch.Interface.GetModel<GoodSpeciModelMgr>().GetAllModel().Select(m => m.GoodName));
        }

        [Fact]
        public void ANewSpecAfterAnOtherWasOpenedInTheFormIsAddedBesideIt()
        {
            Player.OpenEditor();
            Player.Find<Toggle>("RightWindow/DevInfoView/Tabs/GoodSpecTog").isOn = true;
            foreach (var name in new[] { "纸箱", "木箱" })
            {
                Player.Press(Specs + "AddBtn");
                Save(name, "40");
            }
            var row = Player.Find<GoodSpecSelectView>("RightWindow/DevInfoView/GoodSpecView").Scroller.GetComponentInChildren<GoodSpecCellView>();
            // Opening 纸箱 and then deleting 木箱 must leave no selection; otherwise the following
            // save would overwrite 纸箱.
            row.rowCellViews[0].transform.Find("EditBtn").GetComponent<Button>().onClick.Invoke();     // 纸箱 in the form, not saved
            row.rowCellViews[1].transform.Find("DeleteBtn").GetComponent<Button>().onClick.Invoke();   // 木箱 deleted: no selection
            Player.Press(Specs + "AddBtn");
            // No sizes are given, so all three axes stay untyped.
            Save("周转箱");
            // 纸箱 is kept unchanged and the new spec follows it as a separate entry.
            Assert.Equal(new[] { "纸箱", "周转箱" }, UIArch.Interface.GetModel<GoodSpeciModelMgr>().GetAllModel().Select(m => m.GoodName));
        }
    }
}
