using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using SyvoZo;
using TMPro;
using UnityEngine;
using Xunit;
using Tests.Framework;

namespace Tests.Files
{
    /// <summary>Job 5: goods specifications added, edited and deleted from their views, kept in skuModel.json.</summary>
    public class GoodSpecTests
    {
        [Fact]
        public void SpecsSavedFromTheViewsAreShownThreeARowKeptInSkuJsonAndReadAtTheNextStart()
        {
            EngineHost.Reset();
            var mgr = UIArch.Interface.GetModel<GoodSpeciModelMgr>();
            var file = (string)typeof(GoodSpeciModelMgr).GetMethod("GetFullPath", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mgr, null);
            foreach (var old in mgr.GetAllModel().ToList()) mgr.DeleteModel(old);

            // the grid prefab: one row of three spec cells; the view with its scroller and form
            var row = new GameObject("row").AddComponent<GoodSpecCellView>();
            row.rowCellViews = Enumerable.Range(0, 3).Select(i =>
            {
                var cell = new GameObject("spec" + i).AddComponent<GoodSpecRowCellView>();
                cell.transform.SetParent(row.transform);
                Prefabs.Fill(cell);
                return cell;
            }).ToArray();
            var go = new GameObject("specs");
            go.SetActive(false);
            var view = go.AddComponent<GoodSpecSelectView>();
            view.Set("cellViewPrefab", row);
            Prefabs.Fill(view);
            var form = view.Get<AddSkuView>("mAddGoodSpecView");
            Prefabs.Fill(form);
            foreach (var axis in new[] { "XItem", "YItem", "ZItem" })          // the size field's three steppers
            {
                var node = new GameObject(axis).AddComponent<Vector3ItemNode>();
                node.transform.SetParent(form.Get<Vector3Item>("sizeItem").transform);
                new GameObject("InputField (TMP)").AddComponent<TMP_InputField>().transform.SetParent(node.transform);
            }
            go.SetActive(true);
            view.OpenGoodSpecView(true);

            void Save(string name)
            {
                form.Get<TMP_InputField>("nameInput").text = name;
                form.SaveSku();
            }
            GoodSpecRowCellView Cell(int row, int slot) => ((GoodSpecCellView)view.Scroller.GetCellViewAtDataIndex(row)).rowCellViews[slot];
            string Name(GoodSpecRowCellView cell) => cell.Get<TextMeshProUGUI>("nameText").text;

            foreach (var name in new[] { "纸箱", "木箱", "周转箱", "托盘" })
            {
                view.OnClickOpenSkuView();                                     // no selection: a new spec
                Save(name);
            }
            Assert.Equal(2, view.GetNumberOfCells(view.Scroller));
            Assert.Equal(new[] { "纸箱", "木箱", "周转箱" }, Enumerable.Range(0, 3).Select(i => Name(Cell(0, i))));
            Assert.Equal("托盘", Name(Cell(1, 0)));                           // the second row starts at the fourth spec
            Assert.False(Cell(1, 1).gameObject.activeSelf);

            Cell(0, 1).OnEditBtnClick();                                      // edit 木箱 in the form
            Save("大木箱");
            Cell(0, 0).OnDeleteBtnClick();                                    // delete 纸箱
            Assert.Equal(new[] { "大木箱", "周转箱", "托盘" }, mgr.GetAllModel().Select(m => m.GoodName));
            Assert.Equal(3, JArray.Parse(File.ReadAllText(file)).Count);

            // the next start reads the file
            Application.persistentDataPath = Path.GetDirectoryName(Path.GetDirectoryName(file));
            IModel next = new GoodSpeciModelMgr();
            next.Init();
            var reread = ((GoodSpeciModelMgr)next).GetAllModel();
            Assert.Equal(new[] { "大木箱", "周转箱", "托盘" }, reread.Select(m => m.GoodName));
            Assert.Equal(Vector3.zero.ToString(), reread[0].GoodSize);
            Assert.Same(reread[0], ((GoodSpeciModelMgr)next).GetModelByID(reread[0].Id));
        }
    }
}
