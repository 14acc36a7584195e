using System.Collections.Generic;
using System.IO;
using System.Linq;
using MainInterfaceUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
    /// <summary>The pager of the list windows: its sliding window of page numbers and its page arithmetic.</summary>
    public class PagerTests
    {
        /// <summary>The pager's prefab part: a page group of seven labelled toggles between "Last" and "Next", a jump field and button, the total text two levels down.</summary>
        internal static UI_PageControl MakePager(int toggles = 7)
        {
            var root = new GameObject("Pager", typeof(RectTransform));
            var pager = root.AddComponent<UI_PageControl>();
            pager.pageGroup = new GameObject("PageGroup", typeof(RectTransform)).transform;
            pager.pageGroup.SetParent(root.transform, false);
            var group = pager.pageGroup.gameObject.AddComponent<ToggleGroup>();
            new GameObject("Last", typeof(RectTransform)).AddComponent<Button>().transform.SetParent(pager.pageGroup, false);
            for (var i = 0; i < toggles; i++)
            {
                var toggle = new GameObject("Page" + i, typeof(RectTransform)).AddComponent<Toggle>();
                toggle.transform.SetParent(pager.pageGroup, false);
                new GameObject("Label", typeof(RectTransform)).AddComponent<TextMeshProUGUI>().transform.SetParent(toggle.transform, false);
                toggle.group = group;
            }
            new GameObject("Next", typeof(RectTransform)).AddComponent<Button>().transform.SetParent(pager.pageGroup, false);
            var total = new GameObject("Total", typeof(RectTransform));
            total.transform.SetParent(root.transform, false);
            var inner = new GameObject("Inner", typeof(RectTransform));
            inner.transform.SetParent(total.transform, false);
            pager.TotalEntries = new GameObject("TotalText", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
            pager.TotalEntries.transform.SetParent(inner.transform, false);
            pager.jumpPage = new GameObject("Jump", typeof(RectTransform)).AddComponent<TMP_InputField>();
            pager.jumpButton = new GameObject("JumpBtn", typeof(RectTransform)).AddComponent<Button>();
            return pager;
        }

        internal static string Labels(UI_PageControl pager) => string.Join(" ",
            pager.pageGroup.GetComponentsInChildren<Toggle>().Select(t => t.GetComponentInChildren<TMP_Text>().text));

        static Toggle On(UI_PageControl pager) => pager.pageGroup.GetComponentsInChildren<Toggle>().Single(t => t.isOn);

        static Button Named(UI_PageControl pager, string name) => pager.pageGroup.Find(name).GetComponent<Button>();

        [Fact]
        public void PagesSlideThroughStartMiddleAndEndWindowsAndReportTheClampedPage()
        {
            EngineHost.Reset();
            var pager = MakePager();
            var pages = new List<int>();
            pager.onPageChange = pages.Add;

            pager.UpdatePage(20, 3, 200);
            Assert.Equal("1 2 3 4 5 ... 20", Labels(pager));
            Assert.Equal("3", On(pager).GetComponentInChildren<TMP_Text>().text);
            Assert.False(pager.pageGroup.GetComponentsInChildren<Toggle>()[5].interactable);   // "..." can't be chosen
            Assert.Contains("200", pager.TotalEntries.text);
            Assert.Equal(3, pages.Last());

            Named(pager, "Next").onClick.Invoke();
            Named(pager, "Next").onClick.Invoke();                                                 // page 5 leaves the start window
            Assert.Equal("5 6 7 8 9 ... 20", Labels(pager));
            Assert.Equal("5", On(pager).GetComponentInChildren<TMP_Text>().text);

            pager.pageGroup.GetComponentsInChildren<Toggle>()[2].isOn = true;                      // the toggle labelled 7
            Assert.Equal(7, pages.Last());
            Assert.Equal("7 8 9 10 11 ... 20", Labels(pager));

            pager.jumpPage.onEndEdit.Invoke("99");                                                 // a jump past the end is clamped
            Assert.Equal("20", pager.jumpPage.text);
            pager.jumpButton.onClick.Invoke();
            Assert.Equal("14 15 16 17 18 19 20", Labels(pager));
            Assert.Equal(20, pages.Last());
            Assert.False(Named(pager, "Next").interactable);
            Assert.True(Named(pager, "Last").interactable);

            EngineHost.Step();                                                                     // the total's box takes the group's size
        }

        [Fact]
        public void FewPagesShowOneTogglePerPageAndBothEndsDisabled()
        {
            EngineHost.Reset();
            var pager = MakePager();
            pager.UpdatePage(0, 5, 0);                                                             // no entries still shows page 1
            var shown = pager.pageGroup.GetComponentsInChildren<Toggle>(true).Where(t => t.gameObject.activeSelf).ToList();
            Assert.Single(shown);
            Assert.Equal("1", shown[0].GetComponentInChildren<TMP_Text>().text);
            Assert.False(Named(pager, "Next").interactable);
            Assert.False(Named(pager, "Last").interactable);

            pager.UpdatePage(3, 2, 25);
            Assert.Equal(3, pager.pageGroup.GetComponentsInChildren<Toggle>(true).Count(t => t.gameObject.activeSelf));
        }

        [Fact]
        public void AListWindowShowsThePagersPageAndActsOnTheEntryInTheClickedSlot()
        {
            EngineHost.Reset();
            LoadDataToDataSave.defaultPath = Path.Combine(Path.GetTempPath(), "ui-" + Path.GetRandomFileName()) + "/";
            Directory.CreateDirectory(LoadDataToDataSave.defaultPath);             // the catalogue's folder, as loading it leaves it
            var project = new ProjectManagementInterfaceData("0001", "一号库");
            for (var i = 1; i <= 12; i++) project.interfaces.Add(new InterfaceManagementData(i.ToString("0000"), "界面" + i));
            project.UseInformation = new UseSceneAndInterface { interfaces = project.interfaces.ToList() };   // all published
            DataSave.projectManagementInterfaceDatas = new List<ProjectManagementInterfaceData> { project };
            DataSave.projectIndex = 0;

            var list = new GameObject("Interfaces", typeof(RectTransform)).AddComponent<UI_InterfaceManagementInt>();
            Tests.Framework.Prefabs.Fill(list);
            list.uiPage = MakePager();
            list.group = new GameObject("Group", typeof(RectTransform)).transform;
            list.group.SetParent(list.transform, false);
            for (var slot = 0; slot < 5; slot++)                                  // five rows a page
            {
                var row = new GameObject("Row" + slot, typeof(RectTransform));
                row.transform.SetParent(list.group, false);
                new GameObject("Name").AddComponent<TextMeshProUGUI>().transform.SetParent(row.transform, false);
                var buttons = new GameObject("Buttons").transform;
                buttons.SetParent(row.transform, false);
                foreach (var name in new[] { "Editor", "Preview", "Apply" })
                {
                    var button = new GameObject(name).AddComponent<Button>();
                    button.transform.SetParent(buttons, false);
                    new GameObject("Text").AddComponent<TextMeshProUGUI>().transform.SetParent(button.transform, false);
                }
            }
            string Shown() => string.Join(",", Enumerable.Range(0, 5).Select(i => list.group.GetChild(i))
                .Where(r => r.gameObject.activeSelf).Select(r => r.Find("Name").GetComponent<TMP_Text>().text.Split('：')[1]));

            list.OpenWindow();
            Assert.Equal("1 2 3", Labels(list.uiPage));
            Assert.Equal("界面1,界面2,界面3,界面4,界面5", Shown());
            Named(list.uiPage, "Next").onClick.Invoke();
            Named(list.uiPage, "Next").onClick.Invoke();
            Assert.Equal("界面11,界面12", Shown());                                 // the last page's rows only

            var apply = list.group.GetChild(1).Find("Buttons/Apply").GetComponent<Button>();
            apply.onClick.Invoke();                                                // use the interface in the second row
            Assert.Equal("0012", project.UseInformation.useInterface.ID);
            Assert.False(apply.interactable);
            Assert.Equal("已使用", apply.GetComponentInChildren<TMP_Text>().text);
            Assert.Contains("\"0012\"", File.ReadAllText(LoadDataToDataSave.defaultPath + "PrjectManage.json"));
        }

        [Fact]
        public void PageArithmeticGivesCeilingPagesAndFirstItems()
        {
            var pager = new GameObject("Pager").AddComponent<UI_PageControl>();
            Assert.Equal(3, pager.CalculatePageNumbers(25, 10));
            Assert.Equal(2, pager.CalculatePageNumbers(20, 10));
            Assert.Equal(20, pager.GetFirstItem(3, 10));
            Assert.Equal(0, pager.GetFirstItem(0, 10));
            Assert.Equal(24, pager.GetProjectID(3, 10, 4));
        }
    }
}
