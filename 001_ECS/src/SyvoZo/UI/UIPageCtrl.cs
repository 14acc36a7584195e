using System;
using TMPro;
using UnityEngine;

namespace SyvoZo
{
    /// <summary>
    /// Pager over a list: pages are one-based, and every change of page is sent to the listeners.
    /// </summary>
    public class UIPageCtrl : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI mPageText;

        private int mPageCount = 1;
        private int mCurPage = 1;
        private Action<int> mOnPageChange;

        /// <summary>
        /// Sets the page count from the item count; the current page is kept where it still exists.
        /// </summary>
        public void Init(int totalCount, int countPerPage)
        {
            mPageCount = Math.Max(1, (totalCount + countPerPage - 1) / countPerPage);
            mCurPage = Math.Min(mCurPage, mPageCount);
            ShowPage();
        }

        public void AddLinter(Action<int> onPageChange)
        {
            mOnPageChange += onPageChange;
        }

        public void OnFirstBtnClick() => GoToPage(1);

        public void OnPreBtnClick() => GoToPage(mCurPage - 1);

        public void OnNextBtnClick() => GoToPage(mCurPage + 1);

        public void OnLastBtnClick() => GoToPage(mPageCount);

        private void GoToPage(int page)
        {
            mCurPage = Math.Clamp(page, 1, mPageCount);
            ShowPage();
            mOnPageChange?.Invoke(mCurPage);
        }

        private void ShowPage()
        {
            if (mPageText != null)
            {
                mPageText.text = $"{mCurPage}/{mPageCount}";
            }
        }
    }
}
