using System.Collections.Generic;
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
