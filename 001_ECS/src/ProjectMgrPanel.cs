/*
 * Lists every project in an EnhancedScroller and acts as its data source. mCurModels is the list
 * on screen; each search, sort or reload replaces it and then calls ReloadData, so
 * GetNumberOfCells and GetCellView read the new list. Cells report clicks back through
 * OnSceneMgrBtnClick and OnDelProjectDataBtnClick, which open the scene panel for a project or
 * delete it. mCurProjectData remembers which project the scene panel shows, so OnResume can find
 * it again after the list is rebuilt.
 */
using EnhancedUI.EnhancedScroller;
using SyvoZo;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 项目管理面板
/// </summary>
public class ProjectMgrPanel : BasePanel,IEnhancedScrollerDelegate, IController
{
    [SerializeField] EnhancedScroller mScroller;
    /// <summary>
    /// 数据单元视图
    /// </summary>
    [SerializeField] ProjectItemCellView mItemCellView;
    /// <summary>
    /// 项目创建时间排序标志
    /// </summary>
    [SerializeField] SortFlag mCreateTimeSort;
    /// <summary>
    /// 项目编辑时间排序标志
    /// </summary>
    [SerializeField] SortFlag mEditTimeSort;
    
    [SerializeField] NewProjectAddWindow mNewProjectAddWindow;

    bool mIsSetScale = false;

    [SerializeField] SceneMgrPanel mSceneMgrPanel;

    /// <summary>
    /// Project last opened in the scene panel; Reload builds new objects, so it is matched again by
    /// name.
    /// </summary>
    ProjectData mCurProjectData;

    // data to show
    private List<ProjectData> mCurModels = new List<ProjectData>();

    /// <summary>
    /// The sign is the current direction, positive ascending and negative descending; both start at
    /// 1, so the first click sorts descending.
    /// </summary>
    int mCreateTimeSortFlag = 1, mEditorTimeSortFlag = 1;

    public override void OnEnter()
    {
        base.OnEnter();

        if (mIsSetScale == false)
        {
            mIsSetScale = true;
        }
        
        // The delegate and the recycle hook are set once, on the first entry.
        if (mScroller.Delegate != this)
        {
            mScroller.Delegate = this;
            mScroller.cellViewWillRecycle = CellViewWillRecycle;
        }
        
        Reload();
    }

    public override void OnResume()
    {
        base.OnResume();
        Reload();
        if (mCurProjectData != null)
        {
            // If the project was deleted or renamed, no name matches, the result is null and the
            // scene panel is hidden.
            mCurProjectData = mCurModels.FirstOrDefault(item => item.ProjectName.Equals(mCurProjectData.ProjectName));
        }
        if (mCurProjectData != null)
        {
            mSceneMgrPanel.OnResume(mCurProjectData);
        }
        else
        {
            mSceneMgrPanel.Hide();
        }
    }

    /// <summary>
    /// 搜索输入框end edit
    /// </summary>
    public void OnSearchInputEndEdit(string text)
    {
        // Filtering works on a copy of the full list and keeps entries whose ProjectPath contains
        // the text as a case-sensitive substring, not the name. Empty text restores the full list
        // in ProjectSystem's order.
        var copyProjectDatas = ProjectSystem.GetProjectDatas().Copy();
        if (string.IsNullOrEmpty(text))
        {
            mCurModels = copyProjectDatas;
        }
        else
        {
            mCurModels = copyProjectDatas.Where(item=>item.ProjectPath.Contains(text)).ToList();
        }
        mScroller.ReloadData();
        // Only the toggles are reset; the two int flags keep the sign they were last clicked to.
        ResetSortFlag();
    }

    /// <summary>
    /// 点击添加新项目按钮
    /// </summary>
    public void OnClickAddNewProject()
    {
        mNewProjectAddWindow.Open(Reload);
    }

    /// <summary>
    /// 点击创建时间排序标志
    /// </summary>
    public void OnClickCreateTimeSortFlag()
    {
        // Example: the flag goes from 1 to -1, the down toggle is set, and the shown list,
        // filtered or not, is sorted newest first. The next click returns it to ascending.
        mCreateTimeSortFlag *= -1;
        mCreateTimeSort.SetTogIsOn(mCreateTimeSortFlag >= 0);
        var copy = mCurModels.Copy();
        mCurModels = mCreateTimeSortFlag > 0
            ? copy.OrderBy(item => item.CreateTime).ToList()
            : copy.OrderByDescending(item => item.CreateTime).ToList();
        mScroller.ReloadData();
    }

    /// <summary>
    /// 点击编辑时间排序标志
    /// </summary>
    public void OnClickEditorTimeSortFlag()
    {
        mEditorTimeSortFlag *= -1;
        mEditTimeSort.SetTogIsOn(mEditorTimeSortFlag >= 0);
        var copy = mCurModels.Copy();
        mCurModels = mEditorTimeSortFlag > 0
            ? copy.OrderBy(item => item.LastTime).ToList()
            : copy.OrderByDescending(item => item.LastTime).ToList();
        mScroller.ReloadData();
    }

    /// <summary>
    /// 重置排序标志
    /// </summary>
    private void ResetSortFlag()
    {
        mEditTimeSort.SetTogIsOn(true);
        mCreateTimeSort.SetTogIsOn(true);
    }

    #region 处理数据加载相关

    /// <summary>
    /// 场景管理按钮点击
    /// </summary>
    private void OnSceneMgrBtnClick(ProjectItemCellView cellView)
    {
        mSceneMgrPanel.Show(cellView.ProjectData);
        mCurProjectData = cellView.ProjectData;
    }
    
    /// <summary>
    /// 删除工程数据按钮点击
    /// </summary>
    private void OnDelProjectDataBtnClick(ProjectItemCellView cellView)
    {
        // The deletion runs inside the lambda passed with text entry 5092 to SendMsgTipCom. When
        // it runs, it deletes by project name, reports the result and reloads.
        this.SendMsgTipCom(() =>
        {
            var isDeleteSucceed = ProjectSystem.DeleteProject(cellView.ProjectData.ProjectName);
            this.SendMsgTipCom(
                isDeleteSucceed ? (int)MsgTipCode.DeletedSuccessfully : (int)MsgTipCode.DeletedFailed, ShowStyleEnum.Tips);
            Reload();
        }, this.GetSystem<MultiLanguageSystem>().GeTextData(5092).Content);
    }

    /// <summary>
    /// 重加载数据
    /// </summary>
    void Reload()
    {
        // Restarts from ProjectSystem's full list in ascending creation time, dropping any search
        // filter or other sort.
        mCurModels = ProjectSystem.GetProjectDatas().OrderBy(item => item.CreateTime).ToList();
        mScroller.ReloadData();
        ResetSortFlag();
    }

    void CellViewWillRecycle(EnhancedScrollerCellView cellView)
    {
        (cellView as ProjectItemCellView)?.WillRecycle();
    }

    #endregion

    #region 展示实例数据流程

    /// <summary>
    /// 总条目数
    /// </summary>
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return mCurModels.Count;
    }

    /// <summary>
    /// 单元视图尺寸：单元预制体的高度
    /// </summary>
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Every row has the prefab's height, whatever the dataIndex.
        return mItemCellView.GetComponent<RectTransform>().rect.height;
    }

    /// <summary>
    /// 获取CellView单元视图
    /// </summary>
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        // EnhancedScroller reuses a recycled view of this prefab or creates one; each binding
        // passes this panel's handlers.
        var cellView = scroller.GetCellView(mItemCellView) as ProjectItemCellView;

        if (cellView)
        {
            cellView.UpdateUI(mCurModels[dataIndex],
                OnSceneMgrBtnClick,
                OnDelProjectDataBtnClick);
        }

        return cellView;
    }
    #endregion

    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }
}
