using EnhancedScrollerDemos.ExpandingCells;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Scroller delegate for the device-type list; only one row is expanded at a time.
/// </summary>
public class DeviceListVision2 : MonoBehaviour, IEnhancedScrollerDelegate
{
    [SerializeField]
    private TextMeshProUGUI sheBeiZongShu;
    [SerializeField]
    private TextMeshProUGUI shebeiYunXing;
    [SerializeField]
    private TextMeshProUGUI GuZhangSheBei;

    public PopWindow popWindow;
    public delegate void OnClickChildButton(string uid);

    public event OnClickChildButton OnClick;
    public void OnEnterWindow(bool isOn)
    {

        if (isOn)
        {
            popWindow.OpenWindow();
            return;
        }
        popWindow.CloseWindow();
    }
    public void OnClickSerch()
    {
        Debug.Log(inputField.text);
        // The placeholder prompt text counts as an empty search and just reopens the first row.
        if (inputField.text == null || inputField.text == "请输入设备名称或者编号" || inputField.text.Length == 0)
        {
            OpenOne();
            return;
        }


        var content = inputField.text;

        List<BaseEquipment> allFlatEquipment = new List<BaseEquipment>();

        // Replacing _data before ReloadData means the scroller only ever sees the new rows.
        _data = new EnhancedUI.SmallList<DeviceData>();
        scroller.ClearAll();
        HashSet<string> strings2 = new HashSet<string>();
        foreach (var item in allFlatEquipment)
        {
        }

        foreach (var item in strings2)
        {
            DeviceData data1 = new DeviceData(item);
            _data.Add(data1);
        }
        scroller.ReloadData();

    }

    
    /// <summary>
    /// 设备列表
    /// </summary>
    public EnhancedScroller scroller;

    public EnhancedScrollerCellView cellViewPrefab;
    SmallList<DeviceData> _data;
    List<string> allTypes;

    bool _lastPadderActive;
    float _lastPadderSize;
    public string PanelName;
    public ToggleGroup toggleGroup;
    public Button searchBtn;
    public TMP_InputField inputField;
    /// <summary>
    /// Large look-ahead keeps off-screen cell views alive so GetCellViewAtDataIndex below finds
    /// them.
    /// </summary>
    void Start()
    {
        scroller.Delegate = this;

        scroller.lookAheadBefore = 1000f;
        scroller.lookAheadAfter = 1000f;
        _data = new SmallList<DeviceData>();

    }
    /// <summary>
    /// 加载数据
    /// </summary>
    public void LoadData(object obj)
    {

        // Anything other than a List<string> leaves the current rows in place but still reloads.
        var data = obj as List<string>;
        if (data != null)
        {
            
            allTypes = data;
            // Both the total and running counts use mDeviceMap, while the rows come from the list
            // passed in.
            sheBeiZongShu.text = GameMode.Instance.mDeviceMap.Keys.Count.ToString();
            shebeiYunXing.text = GameMode.Instance.mDeviceMap.Keys.Count.ToString();
            GuZhangSheBei.text = "0";
            FillData(data);
        }


        scroller.ReloadData();
    }
    void FillData(List<string> allDevs)
    {
        // Empty or null input keeps the previous rows rather than clearing them.
        if (allDevs == null || allDevs.Count == 0)
        {
            return;
        }
        _data = new SmallList<DeviceData>();
        foreach (var devType in allDevs)
        {
            DeviceData data1 = new DeviceData(devType);

            _data.Add(data1);
        }


    }
    public void OnClickChildBtn(string model)
    {
        Debug.Log(model);
        OnClick?.Invoke(model);
    }
    /// <summary>
    /// Toggles the pressed row, collapses every other row, then resizes while keeping the pressed
    /// row at the same spot on screen.
    /// </summary>
    void InitializeTween(int dataIndex, int cellViewIndex)
    {
        _data[dataIndex].isExpanded = !_data[dataIndex].isExpanded;
        EnhancedScrollerDemos.ExpandingCells.DeviceCellView dataCell = scroller.GetCellViewAtDataIndex(dataIndex) as EnhancedScrollerDemos.ExpandingCells.DeviceCellView;

        for (int i = 0; i < _data.Count; i++)
        {
            var cellView = scroller.GetCellViewAtDataIndex(i) as EnhancedScrollerDemos.ExpandingCells.DeviceCellView;
            if (i != dataIndex)
            {
                _data[i].isExpanded = false;
                // Assumes every data index has a live cell view; the large look-ahead set in Start
                // is what keeps that true.
                cellView.OnClose();

            }
            else cellView.CalculateYValue();
        }


        // get the scroll position of the cell view that was pressed (this is before resizing)
        float scrollPosition = scroller.GetScrollPositionForCellViewIndex(cellViewIndex, EnhancedScroller.CellViewPositionEnum.Before);

        // calculate how far off the cell is from the top of the scroller (this is so we can return it so that it appears in the exact same spot after resizing)
        float scrollOffset = scrollPosition - scroller.ScrollPosition;

        // turn off all looping while we update the sizes
        scroller.IgnoreLoopJump(true);

        // update our sizes that we adjust in the GetCellViewSize functions.
        // this will trigger a refresh of the scroll positions which will stop the current tween
        scroller.ReloadData();

        // recalculate where the scroll position should be after the cells have resized
        scrollPosition = scroller.GetScrollPositionForCellViewIndex(cellViewIndex, EnhancedScroller.CellViewPositionEnum.Before);

        // go to the scroll position but subtract the offset so that the cell that was pressed appears in the same spot on the scroller
        scroller.SetScrollPositionImmediately(scrollPosition - scrollOffset);

        // turn looping back on after we have repositioned everything
        scroller.IgnoreLoopJump(false);

        // bail if we are not tweening
        if (_data[dataIndex].tweenType == EnhancedUI.EnhancedScroller.Tween.TweenType.immediate) return;

        // store the current state of the last padder. when using the minHeight, we have to make
        // sure that at the end of the tween we set it back to its original size.
        _lastPadderActive = scroller.LastPadder.IsActive();
        // Saved here and put back in TweenEnd, because TweenUpdated changes minHeight every frame.
        _lastPadderSize = scroller.LastPadder.minHeight;

        // adjust the size of the padder at the end of the scroller by the size
        // of the cell. This will make sure that if the cell is expanding, it is
        // pushing up from the bottom (either through the padder, or simply by
        // elongating the scroller),
        // if the cell is collapsing, it is removing from the bottom (through the padder
        // or by shrinking the scroller) so that the content space is always filled.
        if (_data[dataIndex].isExpanded) scroller.LastPadder.minHeight += _data[dataIndex].SizeDifference;
        else scroller.LastPadder.minHeight -= _data[dataIndex].SizeDifference;

        scroller.LastPadder.gameObject.SetActive(true);


        dataCell.BeginTween();

    }
    public void CloseAll()
    {
        _data = new SmallList<DeviceData>();
        scroller.ReloadData();
    }
    /// <summary>
    /// Expands the first row whose cell accepts the click, and stops there; with one row or none it
    /// does nothing.
    /// </summary>
    public void OpenOne()
    {
        if (_data.Count > 1)
        {
            for (int i = 0; i < _data.Count; i++)
            {
                if ((scroller.GetCellViewAtDataIndex(i) as DeviceCellView).OnClickOne()) return;
            }
        }

    }
    void TweenUpdated(int dataIndex, int cellViewIndex, float newValue, float delta)
    {
        // Moves the padder against the cell's growth so the total content height stays the same
        // during the tween.
        scroller.LastPadder.minHeight -= delta;
    }

    void TweenEnd(int dataIndex, int cellViewIndex)
    {
        scroller.LastPadder.gameObject.SetActive(_lastPadderActive);
        scroller.LastPadder.minHeight = _lastPadderSize;

    }

    #region EnhancedScroller Handlers

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return _data.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return _data[dataIndex].Size;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        DeviceCellView cellView = scroller.GetCellView(cellViewPrefab) as EnhancedScrollerDemos.ExpandingCells.DeviceCellView;
        cellView.name = "Cell " + dataIndex.ToString();

        cellView.SetData(_data[dataIndex], dataIndex, _data[dataIndex].collapsedSize, _data[dataIndex].expandedSize, InitializeTween, TweenUpdated, TweenEnd, OnClickChildBtn,toggleGroup);

        return cellView;
    }

    #endregion

}
