/*
 * Drives a pagination bar made of a fixed set of numbered toggles, previous/next buttons, a jump
 * field and a total-count label. UpdatePage is the entry point: on its first call it collects the
 * toggles under pageGroup and wires every control. It then shows as many toggles as there are
 * pages and labels them. All navigation, whether a toggle, the previous/next buttons or the jump
 * button, ends in ShowPageNumbers. That method clamps the page, relabels the toggles, stores
 * allPageSave and nowPageSave for later clicks, and raises onPageChange. The public helpers at the
 * end turn record counts and page numbers into page totals and item offsets.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MainInterfaceUI
{
    public class UI_PageControl : MonoBehaviour
    {
        public TMP_InputField jumpPage;
        public Button jumpButton;
        public Transform pageGroup;
        public TMP_Text TotalEntries;
        Button lastPage;
        Button nextPage;
        RectTransform TotalPos;
        /// <summary>
        /// Page toggles in hierarchy order under pageGroup. Their count sets how many page numbers
        /// fit in the bar.
        /// </summary>
        List<Toggle> pageButton = new List<Toggle>();
        /// <summary>
        /// Page count and current page from the last ShowPageNumbers call, after clamping.
        /// Next/previous and toggle clicks navigate from these.
        /// </summary>
        int allPageSave;
        int nowPageSave;
        /// <summary>
        /// Page typed in the jump field, clamped to 1..allPageSave. It is used only when the jump
        /// button is clicked.
        /// </summary>
        int jumpPageSave;
        /// <summary>
        /// Raised with the current page after every refresh, including the one started by
        /// UpdatePage.
        /// </summary>
        public OnPageChange onPageChange;

        /// <summary>
        /// 更新页码
        /// </summary>
        /// <param name="allPage">总页数</param>
        /// <param name="nowPage">当前页码</param>
        public void UpdatePage(int allPage, int nowPage, int TotalEntri)
        {
            Debug.Log("打开:" + nowPage + " / " + allPage + " ( " + TotalEntri);
            // The toggle list is built once, so later calls skip the wiring and don't add
            // listeners twice.
            if (pageButton == null || pageButton.Count < 1)
            {
                //初始化
                GetPageButton();
            }

            //显示页数
            ShowButton(allPage);
            //刷新页码
            ShowPageNumbers(allPage, nowPage);
            
            //显示总条数
            TotalEntries.text = "<color=#2A2A2A>共</color>  <color=#00A43D>" + TotalEntri + "</color>  <color=#2A2A2A>条</color>";
        }

        /// <summary>
        /// 初始化
        /// </summary>
        void GetPageButton()
        {
            if (TotalPos == null)
            {
                // The total-count label's grandparent is the rect whose size SetTotalPos matches
                // to the page group.
                TotalPos = TotalEntries.transform.parent.parent.GetComponent<RectTransform>();
            }
            // Children named "Last" and "Next" become the previous and next buttons, and every
            // child carrying a Toggle joins pageButton.
            for (int i = 0; i < pageGroup.childCount; i++)
            {
                if (lastPage == null && pageGroup.GetChild(i).name == "Last")
                {
                    lastPage = pageGroup.GetChild(i).GetComponent<Button>();
                    lastPage.onClick.AddListener(() =>
                    {
                        NextOrLastButtonClick(false);
                    });
                }
                if (nextPage == null && pageGroup.GetChild(i).name == "Next")
                {
                    nextPage = pageGroup.GetChild(i).GetComponent<Button>();
                    nextPage.onClick.AddListener(() =>
                    {
                        NextOrLastButtonClick(true);
                    });
                }

                //添加到列表
                if (pageGroup.GetChild(i).GetComponent<Toggle>() != null)
                {
                    Toggle t = pageGroup.GetChild(i).GetComponent<Toggle>();
                    pageButton.Add(t);
                }
            }

            jumpPage.onEndEdit.AddListener(OnJumpPageSetOver);
            jumpButton.onClick.AddListener(OnJumpPageButtonClick);

            for (int i = 0; i < pageButton.Count; i++)
            {
                if (pageButton[i] != null)
                {
                    // Copy of i, so each listener keeps its own index.
                    int t = i;
                    //监听
                    pageButton[t].onValueChanged.AddListener((a) =>
                   {
                       // The handler reads the toggle's label when it fires, so the page it opens
                       // follows whatever ShowPageNumbers last wrote there.
                       OnToggleValueChange(pageButton[t].isOn, pageButton[t].GetComponentInChildren<TMP_Text>().text);
                   });
                }
            }
        }

        /// <summary>
        /// 显示按钮
        /// </summary>
        /// <param name="allPage"></param>
        void ShowButton(int allPage)
        {
            // Hides every toggle, then shows the first min(allPage, toggle count): with 7 toggles
            // and 3 pages, toggles 0–2 are shown.
            for (int i = 0; i < pageButton.Count; i++)
            {
                pageButton[i].gameObject.SetActive(false);
            }

            //隐藏页数
            int allShowPage = 0;
            if (allPage > pageButton.Count)
            {
                allShowPage = pageButton.Count;
            }
            else
            {
                allShowPage = allPage;
            }
            for (int i = 0; i < allShowPage; i++)
            {
                pageButton[i].gameObject.SetActive(true);
            }
        }

        IEnumerator SetTotalPos()
        {
            // The group size is copied one fixed-update step later, not in the same frame the
            // toggles change.
            yield return new WaitForFixedUpdate();
            TotalPos.sizeDelta = pageGroup.GetComponent<RectTransform>().sizeDelta;
        }

        void SetToggleInformation(Toggle t, string info)
        {
            if (t != null && info != null)
            {
                t.GetComponentInChildren<TMP_Text>().text = info;
                // The "..." placeholder can't be clicked. ShowPageNumbers makes all toggles
                // interactable again before relabeling.
                if (info == "...")
                {
                    t.interactable = false;
                }
            }
        }

        void SetNexrOrLastButton(int allPage, int nowPage)
        {
            // Next is disabled on the last page and Previous on page 1, so with a single page both
            // are disabled.
            if (nowPage == allPage)
            {
                nextPage.interactable = false;
            }
            else
            {
                nextPage.interactable = true;
            }

            if (nowPage == 1)
            {
                lastPage.interactable = false;
            }
            else
            {
                lastPage.interactable = true;
            }
        }


        /// <summary>
        /// 显示页码
        /// </summary>
        /// <param name="allPage"></param>
        /// <param name="nowPage"></param>
        void ShowPageNumbers(int allPage, int nowPage)
        {
            // A page count of zero or less is treated as one page, so the clamp below has a valid
            // range.
            if (allPage <= 0)
            {
                allPage = 1;
            }

            for (int i = 0; i < pageButton.Count; i++)
            {
                pageButton[i].interactable = true;
            }

            nowPage = Mathf.Clamp(nowPage, 1, allPage);
            jumpPage.text = nowPage.ToString();
            int pageIndex = 0;
            ShowButton(allPage);
            allPageSave = allPage;
            nowPageSave = nowPage;

            // Chooses one of four layouts, traced below with 7 toggles and 20 pages where the
            // pages overflow. When all pages fit, the toggles show 1..allPage and the current
            // toggle is nowPage - 1.
            if (allPage <= pageButton.Count)
            {
                for (int i = 0; i < allPage; i++)
                {
                    SetToggleInformation(pageButton[i], (i + 1).ToString());
                }
                pageIndex = nowPage - 1;
            }
            else if (nowPage <= pageButton.Count - 3)
            {
                for (int i = 0; i < pageButton.Count; i++)
                {
                    SetToggleInformation(pageButton[i], (i + 1).ToString());
                    if (nowPage == i + 1)
                    {
                        pageIndex = i;
                    }
                }
                SetToggleInformation(pageButton[pageButton.Count - 1], allPage.ToString());
                SetToggleInformation(pageButton[pageButton.Count - 2], "...");
            }
            else if (nowPage > allPage - pageButton.Count)
            {
                for (int i = 0; i < pageButton.Count; i++)
                {
                    SetToggleInformation(pageButton[i], (allPage - pageButton.Count + i + 1).ToString());
                    if (nowPage == allPage - pageButton.Count + i + 1)
                    {
                        pageIndex = i;
                    }
                }
            }
            else
            {
                for (int i = 0; i < pageButton.Count; i++)
                {
                    SetToggleInformation(pageButton[i], (nowPage + i).ToString());
                }
                pageIndex = 0;

                SetToggleInformation(pageButton[pageButton.Count - 1], allPage.ToString());
                SetToggleInformation(pageButton[pageButton.Count - 2], "...");
            }
            if (pageIndex < 0)
            {
                pageButton[0].interactable = false;
                // The toggle is turned on without firing its listener, so ShowPageNumbers is not
                // re-entered.
                pageButton[0].SetIsOnWithoutNotify(true);
            }
            else
            {
                pageButton[pageIndex].interactable = true;
                pageButton[pageIndex].SetIsOnWithoutNotify(true);
            }

            SetNexrOrLastButton(allPage, nowPage);
            onPageChange?.Invoke(nowPage);
            StartCoroutine(SetTotalPos());
        }


        void OnJumpPageSetOver(string value)
        {
            int index = 0;
            // A null value keeps the current page and leaves the field text unchanged.
            if (value == null)
            {
                jumpPageSave = index = nowPageSave;
                return;
            }
            // Numbers are clamped to the page range, so "99" with 20 pages becomes 20. Anything
            // unparsable falls back to the current page, and the field is then rewritten with the
            // result.
            if (int.TryParse(value, out index))
            {
                jumpPageSave = Mathf.Clamp(index, 1, allPageSave);
            }
            else
            {
                jumpPageSave = index = nowPageSave;
            }
            jumpPage.text = jumpPageSave.ToString();
        }

        void OnToggleValueChange(bool isOn, string text)
        {
            // Only a toggle being switched on navigates. A "..." label fails to parse and is
            // ignored.
            if (isOn)
            {

                int index = 0;
                if (int.TryParse(text, out index))
                {
                    ShowPageNumbers(allPageSave, index);
                }
            }
        }

        void NextOrLastButtonClick(bool isNext)
        {
            int value = 0;

            if (isNext)
            {
                value = 1;
            }
            else
            {
                value = -1;
            }
            // Steps one page. ShowPageNumbers clamps the result, so stepping past either end stays
            // on the end page.
            ShowPageNumbers(allPageSave, nowPageSave + value);
        }

        void OnJumpPageButtonClick()
        {
            ShowPageNumbers(allPageSave, jumpPageSave);
        }

        /// <summary>
        /// 计算总页数
        /// </summary>
        /// <param name="index">记录的总数</param>
        /// <param name="onePage">每一页的数量</param>
        /// <returns></returns>
        public int CalculatePageNumbers(int index, int onePage)
        {
            // Ceiling division: 45 records at 10 per page give 5 pages, 40 give 4 and 0 give 0.
            // onePage must not be zero.
            if (index % onePage != 0)
            {
                return (index / onePage) + 1;
            }
            else
            {
                return index / onePage;
            }
        }

        public int GetFirstItem(int page, int onePage)
        {
            // Zero-based index of a page's first item, with pages below 1 treated as page 1: page
            // 3 at 10 per page gives 20.
            return ((page <= 0 ? 1 : page) - 1) * onePage;
        }

        /// <summary>
        /// 计算数据ID
        /// </summary>
        /// <param name="currentNumber">当前页码</param>
        /// <param name="onePage">每一页的数量</param>
        /// <param name="buttonNum">按钮数量</param>
        /// <returns></returns>
        public int GetProjectID(int currentNumber, int onePage, int buttonNum)
        {
            // Adds the offset within the page to the page's first item: page 3, 10 per page and
            // buttonNum 4 give 24.
            return GetFirstItem(currentNumber, onePage) + buttonNum;
        }
        void Start()
        {

        }
    }
}
