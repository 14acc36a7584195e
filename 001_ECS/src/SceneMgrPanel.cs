/*
 * Shows the scenes of one project as a grid in an EnhancedScroller, mNumberOfCellsPerRow scenes to
 * a row, with this panel as the data source. Show and OnResume bind a project and sort its scenes
 * by change time, search narrows mCurModels by scene name, and each change ends with ReloadData.
 * Entering, creating or deleting a scene goes through ProjectSystem, BinaryFileManager and
 * GlobalConfig, and entering or creating a scene pushes UIModelInterfacePanel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EnhancedUI.EnhancedScroller;
using SyvoZo;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UniRx;

public class SceneMgrPanel : MonoBehaviour,IEnhancedScrollerDelegate,IController
{
    [SerializeField] EnhancedScroller mScroller;
    [SerializeField] SceneCellView mSceneCellViewPrefab;

    // data to show
    private List<SceneData> mCurModels = new List<SceneData>();

    /// <summary>
    /// 每行单元格数量
    /// </summary>
    int mNumberOfCellsPerRow = 5;

    private ProjectData mProjectData;

    private void Awake()
    {
        // Set in Awake so the delegate is in place before any ReloadData call.
        mScroller.Delegate = this;
        mScroller.cellViewWillRecycle = CellViewWillRecycle;
    }

    public void OnResume(ProjectData data)
    {
        // Rows are built from mCurModels alone, so setting mProjectData after ReloadData does not
        // change what is shown.
        mCurModels = data.scenetDatas.OrderBy(item => item.ChangeTime).ToList();
        mScroller.ReloadData();
        mProjectData = data;
    }

    public void Show(ProjectData model)
    {
        mProjectData = model;
        mCurModels = mProjectData.scenetDatas.OrderBy(item => item.ChangeTime).ToList();
        gameObject.Show();
        mScroller.ReloadData();
    }

    /// <summary>
    /// 点击关闭按钮
    /// </summary>
    public void OnClickCloseBtn()
    {
        gameObject.Hide();
    }

    /// <summary>
    /// 点击新场景按钮
    /// </summary>
    public void OnClickNewSceneBtn()
    {
        OpenModelInterfacePanel();
    }

    private async void OpenModelInterfacePanel()
    {
        // The panel push is awaited first; only then is the event raised, the current project set
        // and the new scene created.
        await UIArch.Interface.GetSystem<UISystem>().PushPanel<UIModelInterfacePanel>();
        
        Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.TheSelectedEntityNumIsChanged , 0);
        GlobalConfig.CurrentProject = mProjectData;
        // Random.Range with ints excludes the upper bound, so GetRandomCodeOnlyNum receives 3, 4
        // or 5.
        int random = UnityEngine.Random.Range(3, 6);
        GlobalConfig.SceneName.Value = ("未命名" + MathUtil.GetRandomCodeOnlyNum(random));
        Singleton<BinaryFileManager>.Instance.CreateTheNewScene(GlobalConfig.SceneName.Value);
    }

    /// <summary>
    /// 搜索输入框end edit
    /// </summary>
    public void OnSearchInputEndEdit(string text)
    {
        var copyProjectDatas = mProjectData.scenetDatas.Copy();
        if (string.IsNullOrEmpty(text))
        {
            mCurModels = copyProjectDatas;
        }
        else
        {
            // Case-sensitive substring match on the scene name; empty text restores all scenes in
            // stored order, without the change-time sort.
            mCurModels = copyProjectDatas.Where(item=>item.GetSceneName().Contains(text)).ToList();
        }
        mScroller.ReloadData();
    }

    /// <summary>
    /// 进入场景回调
    /// </summary>
    private void OnEnterSceneCallback(SceneData sceneData)
    {
        // The scene file is read before GlobalConfig is updated and the panel pushed; this push is
        // not awaited.
        Singleton<BinaryFileManager>.Instance.ReadTheScenesDataByBin(sceneData.ScenePath);
        
        GlobalConfig.CurrentProject = mProjectData;
        GlobalConfig.SceneName.Value = sceneData.GetSceneName();
        UIArch.Interface.GetSystem<UISystem>().PushPanel<UIModelInterfacePanel>();
    }

    /// <summary>
    /// 删除回调
    /// </summary>
    private void OnDelCallback(SceneData sceneData)
    {
        this.SendMsgTipCom(() =>
        {
            if (ProjectSystem.DeleteScene(sceneData))
            {
                // After a deletion the project is fetched again from ProjectSystem, and its scene
                // list is shown as returned, without the change-time sort or any search filter.
                mProjectData = ProjectSystem.UpdateProjectData(mProjectData);
                this.SendMsgTipCom((int)MsgTipCode.DeletedSuccessfully, ShowStyleEnum.Tips);
                mCurModels = mProjectData.scenetDatas;
                mScroller.ReloadData();
            }
            else
            {
                this.SendMsgTipCom((int)MsgTipCode.DeletedFailed, ShowStyleEnum.OutlineRed);
            }
        }, 5093);
    }

    void CellViewWillRecycle(EnhancedScrollerCellView cellView)
    {
        (cellView as SceneCellView)?.WillRecycle();
    }

    #region 展示实例数据流程

    /// <summary>
    /// 总条目数
    /// </summary>
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        // The row count rounds up: 12 scenes at 5 per row give 3 rows.
        return Mathf.CeilToInt(((float) mCurModels.Count / (float) mNumberOfCellsPerRow));
    }

    /// <summary>
    /// 单元视图尺寸：行预制体的高度
    /// </summary>
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return mSceneCellViewPrefab.GetComponent<RectTransform>().rect.height;
    }

    /// <summary>
    /// 获取CellView单元视图
    /// </summary>
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        var cellView = scroller.GetCellView(mSceneCellViewPrefab) as SceneCellView;

        if (cellView)
        {
            // Names the row by the scene indices it covers; dataIndex 2 gives "Cell 10 to 14" even
            // when fewer scenes remain.
            cellView.name = "Cell " + (dataIndex * mNumberOfCellsPerRow).ToString() + " to " +
                            (dataIndex * mNumberOfCellsPerRow + mNumberOfCellsPerRow - 1).ToString();
            cellView.UpdateUI(ref mCurModels,
                dataIndex * mNumberOfCellsPerRow,
                OnEnterSceneCallback,
                OnDelCallback);
        }

        return cellView;
    }
    #endregion

    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }
}
