using System;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using SyvoZo;
using UnityEngine;

/// <summary>
/// Grid of saved specifications shown as rows of three through EnhancedScroller.
/// </summary>
public class GoodSpecSelectView : MonoBehaviour, IEnhancedScrollerDelegate, IController
{
    public delegate void GoodSpecSelectViewDelegate(GoodSpecificationModel rowCellView);

    private List<GoodSpecificationModel> _models;
    private int _mNumberOfCellsPerRow = 3;
    public EnhancedScroller Scroller;
    [SerializeField] private GoodSpecCellView cellViewPrefab;

    [SerializeField] private AddSkuView mAddGoodSpecView;

    private GoodSpecificationModel _curModel;

    private void Awake()
    {
        Scroller.Delegate = this;
        this.RegisterEvent<GoodSpecModelCntChangeEvent>(data =>
        {
            // Selection is reset so the add button opens an empty form after any save or delete.
            _curModel = null;
            _models = this.GetModel<GoodSpeciModelMgr>().GetAllModel();
            Scroller.ReloadData();
        });
    }

    private void OnDisable()
    {
        // Closing this view also closes the edit form.
        mAddGoodSpecView.Hide();
    }

    public void OpenGoodSpecView(bool isOn)
    {
        if (isOn)
        {
            this.Show();
            // _models must be set before ReloadData, as GetNumberOfCells dereferences it.
            _models = this.GetModel<GoodSpeciModelMgr>().GetAllModel();
            Scroller.ReloadData();
            return;
        }
        
        this.Hide();
    }
    
    /// <summary>
    /// With no selection _curModel is null and the form opens for a new entry.
    /// </summary>
    public void OnClickOpenSkuView()
    {
        mAddGoodSpecView.OnEnter(_curModel);
    }

    private void OnClickRowCellView(GoodSpecificationModel model)
    {
        _curModel = model;
        OnClickOpenSkuView();
    }

    #region EnhancedScroller 重写方法

    //1.总共多少个
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        //this count is the data row count, not the total cell count
        return Mathf.CeilToInt((float)_models.Count / (float)_mNumberOfCellsPerRow);
    }

    //2.每个Cell的大小
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Fixed row height matching the cell prefab.
        return 115f;
    }

    //3.某index显示的cell
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        //first, we get a cell from the scroller by passing a prefab.
        //if the scroller finds one it can recycle it will do so, otherwise
        //it will create a new cell.
        GoodSpecCellView cellView = null;
        // Recycled cells may have been hidden, so each is shown again before filling.
        cellView = scroller.GetCellView(cellViewPrefab) as GoodSpecCellView;
        if (cellView)
        {
            cellView.Show();

            // in this example, we just pass the data to our cell's view which will update its UI
            cellView.SetData(_models, dataIndex * _mNumberOfCellsPerRow, OnClickRowCellView);
        }

        return cellView;
    }

    #endregion

    public IArchitecture GetArchitecture() => UIArch.Interface;
}
