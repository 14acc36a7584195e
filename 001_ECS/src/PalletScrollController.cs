/*
 * Feeds an EnhancedScroller from a list of rows, each row a list of pallets, with one cell per row
 * at a fixed height of 104. It keeps the chosen pallet name and passes it into every cell it
 * binds, so recycled rows re-highlight that pallet, and it forwards picks to ChangeName. Cells add
 * their lock callbacks to bools, which SetIntractable runs in turn.
 */
using System;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using SyvoZo;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

////<summary>
///料盘选择列表
///</summary>
public class PalletScrollController : MonoBehaviour, IEnhancedScrollerDelegate
{
    public delegate void SetIntractableDelegate(bool isEnable);

    public string ChosenItem { get; set; }
    public EnhancedScroller myScroller;
    public PalletCellView palletCellViewPrefab;
    private readonly ResLoader mResloader = new ResLoader();
    private List<List<PalletCellData>> _data = new List<List<PalletCellData>>();
    private SpriteAtlas mSpriteAtlas;
    [SerializeField] private ToggleGroup toggleGroup;
    public Action<string> ChangeName;
    public List<Action<bool>> bools = new();
    public event SetIntractableDelegate SetIntractableEvent;


    private void Awake()
    {
        // The scroller asks this object for counts, sizes and cells, so the delegate must be set
        // before any ReloadData.
        myScroller.Delegate = this;
    }

    //更新Ui 目前数据一次性加载全部
    public void SetData(List<List<PalletCellData>> data)
    {
        if (mSpriteAtlas == null)
        {
            // The atlas is loaded on the first SetData only and then reused for every later call.
            mSpriteAtlas = mResloader.LoadSync<SpriteAtlas>("SelectItems");
        }

        this._data = data;
        myScroller.ReloadData();
    }

    public void SetChoseName(string name)
    {
        ChosenItem = name;
        ChangeName?.Invoke(name);
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        var cell = scroller.GetCellView(palletCellViewPrefab) as PalletCellView;
        cell.SetData(_data[dataIndex], mSpriteAtlas, toggleGroup, ChosenItem, SetChoseName,bools);
        return cell;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 104;
    }

    public int GetNumberOfCells(EnhancedScroller scroller) => _data.Count;

    public void ClearUI()
    {
        _data = new List<List<PalletCellData>>();
        myScroller.ReloadData();
    }

    public void SetIntractable(bool isEnable)
    {
        foreach (var boolAction in bools)
        {
            boolAction?.Invoke(isEnable);
        }
    }
}
