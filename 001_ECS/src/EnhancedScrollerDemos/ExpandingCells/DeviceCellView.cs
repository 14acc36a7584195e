using System;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace EnhancedScrollerDemos.ExpandingCells
{
    /// <summary>
    /// One device type of the device list: a header that expands to a row per device of that type.
    /// </summary>
    public class DeviceCellView : EnhancedScrollerCellView
    {
        [SerializeField] private TextMeshProUGUI headerText;
        [SerializeField] private TextMeshProUGUI countText;
        [SerializeField] private Toggle headerToggle;
        [SerializeField] private Transform content;
        [SerializeField] private CellChild childPrefab;
        [SerializeField] private float childHeight = 34;

        private DeviceData mData;
        private Action<int, int> mInitializeTween;
        private Action<int, int, float, float> mUpdateTween;
        private Action<int, int> mEndTween;
        private Action<string> mOnClickChild;
        private readonly List<CellChild> mChildren = new List<CellChild>();

        private List<BaseEquipment> Devices => GameMode.Instance.mDevMap.TryGetValue(mData.devType, out var list) ? list : new List<BaseEquipment>();

        public void SetData(DeviceData data, int dataIndex, float collapsedSize, float expandedSize, Action<int, int> initializeTween,
            Action<int, int, float, float> updateTween, Action<int, int> endTween, Action<string> onClickChild, ToggleGroup group)
        {
            mData = data;
            this.dataIndex = dataIndex;
            mData.collapsedSize = collapsedSize;
            mData.expandedSize = expandedSize;
            mInitializeTween = initializeTween;
            mUpdateTween = updateTween;
            mEndTween = endTween;
            mOnClickChild = onClickChild;
            headerText.text = data.devType;
            countText.text = Devices.Count.ToString();
            headerToggle.group = group;
            headerToggle.onValueChanged.RemoveAllListeners();
            headerToggle.SetIsOnWithoutNotify(data.isExpanded);
            // Turning a header on asks the list to expand it; the group turning the others off is left to the list.
            headerToggle.onValueChanged.AddListener(isOn =>
            {
                if (isOn)
                {
                    OnClickOne();
                }
            });
            ShowChildren(data.isExpanded);
        }

        /// <summary>
        /// The header's click: the list expands this row (or collapses it when open). False when the cell shows no data.
        /// </summary>
        public bool OnClickOne()
        {
            if (mData == null)
            {
                return false;
            }
            mInitializeTween?.Invoke(dataIndex, cellIndex);
            return true;
        }

        /// <summary>
        /// The pressed row: its expanded height fits its devices, up to DeviceData.MaxExpandedSize, and its rows show while open.
        /// </summary>
        public void CalculateYValue()
        {
            mData.expandedSize = Mathf.Min(mData.collapsedSize + Devices.Count * childHeight, DeviceData.MaxExpandedSize);
            headerToggle.SetIsOnWithoutNotify(mData.isExpanded);
            ShowChildren(mData.isExpanded);
        }

        public void OnClose()
        {
            headerToggle.SetIsOnWithoutNotify(false);
            ShowChildren(false);
        }

        /// <summary>
        /// The scroller's tweens are immediate: the row takes its new size at once.
        /// </summary>
        public void BeginTween()
        {
            var size = mData.Size;
            mUpdateTween?.Invoke(dataIndex, cellIndex, size, mData.isExpanded ? mData.SizeDifference : -mData.SizeDifference);
            mEndTween?.Invoke(dataIndex, cellIndex);
        }

        private void ShowChildren(bool show)
        {
            foreach (var child in mChildren)
            {
                Destroy(child.gameObject);
            }
            mChildren.Clear();
            content.gameObject.SetActive(show);
            if (!show)
            {
                return;
            }
            foreach (var equipment in Devices)
            {
                var child = Instantiate(childPrefab, content, false);
                child.gameObject.SetActive(true);
                child.SetData(mOnClickChild, equipment.selfObj.name, 0);
                mChildren.Add(child);
            }
        }
    }
}
