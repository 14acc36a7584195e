/*
 * Model-select panel. It builds a flat list of models and a list of cell entries from
 * AnalysisModeEX.modelButtonData and serves them to an EnhancedScroller as its delegate. Each root
 * key becomes a header, each subclass under it another header, and each subclass's models become
 * rows of three; every entry's StartIndex points into the flat model list, which row cells read
 * from. Header clicks open or fold groups by flipping IsShow, then reload the scroller without
 * moving the clicked header. Row clicks enter or leave a StatesManager state. Search and a reload
 * event rebuild both lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using DG.Tweening;
using EnhancedUI.EnhancedScroller;
using UniRx;
using UniRx.Triggers;
using MainInterfaceUI;
using SyvoZo;
using UI.UIEvents;

[Serializable]
public class CellViewTypeModel
{
    /// <summary>
    /// Built with the same value as StartIndex.
    /// </summary>
    public int Key;
    /// <summary>
    /// 0 for a header and 1 for a row of up to three models; the scroller gives them 60 and 88
    /// units of size.
    /// </summary>
    public int Type;
    /// <summary>
    /// Position in mData of the entry's first element: the root or subclass marker for a header,
    /// the row's first model for a row.
    /// </summary>
    public int StartIndex;
    public string RootName;
    /// <summary>
    /// Stays null on root headers, which is how HeadCellViewSelected tells the two kinds of header
    /// apart.
    /// </summary>
    public string SubClass;
    public BoolReactiveProperty TreeIsOpen = new BoolReactiveProperty(false);
    /// <summary>
    /// Only entries with IsShow are counted and served, so the scroller's dataIndex always indexes
    /// that visible subset.
    /// </summary>
    public bool IsShow;
    /// <summary>
    /// Set only on root headers, whose cells then show an icon and selection marker.
    /// </summary>
    public bool IsSuperRoot;
}

public class UIModelSelectScrollView : MonoBehaviour, IEnhancedScrollerDelegate, IController
{
    public delegate void UIModelHeadCellViewSelectedDelegate(UIModelSelectHeadView rowCellView);
    public delegate void UIModelSelectedDelegate(UIModelSelectRowCellView rowCellView);

    public EnhancedScroller Scroller;
    [SerializeField] private EnhancedScrollerCellView mHeaderView;
    [SerializeField] private EnhancedScrollerCellView mItemView;
    /// <summary>
    /// Models per row; both the row count and the StartIndex steps in InitDataSource depend on it.
    /// </summary>
    private int mNumberOfCellsPerRow = 3;

    /// <summary>
    /// Flat list: for each root one marker, then for each sorted subclass one marker followed by
    /// copies of its models.
    /// </summary>
    private List<ModelButtonData> mData = new List<ModelButtonData>();
    /// <summary>
    /// Cell entries in display order, whether currently shown or not.
    /// </summary>
    private List<CellViewTypeModel> mCellViewTypeList = new List<CellViewTypeModel>();

    private SpriteAtlas mSelectItems;
    private SpriteAtlas mHeadCellIcons;

    private ResLoader mResloader = new ResLoader();

    /// <summary>
    /// Holds the mouse-up watcher of the current selection; clearing it stops the watcher.
    /// </summary>
    private CompositeDisposable mDisposable = new CompositeDisposable();

    /// <summary>
    /// The row cell currently selected, or null; GetStateId reads its model.
    /// </summary>
    private UIModelSelectRowCellView mTargetRowCellView;

    /// <summary>
    /// The search field's text: only the models whose names hold it are listed, with their headers
    /// open; an empty text lists them all, folded.
    /// </summary>
    private string mSearchText = string.Empty;

    void Start()
    {
        mSelectItems = mResloader.LoadSync<SpriteAtlas>("SelectItems");
        mHeadCellIcons = mResloader.LoadSync<SpriteAtlas>("HeadCellIcon");

        AnalysisModeEX.UpdateModeButtonData(); //模型选择界面需要更新modelButtonData，不然不会更新模型选择界面数据
        InitDataSource();

        // Assigned after InitDataSource so both lists exist before the scroller asks this delegate
        // for cells.
        Scroller.Delegate = this;
        this.RegisterEvent<ComsAPI.OnReloadModelSelectScrollViewEvent>(_ =>
        {
            InitDataSource();
            Scroller.ReloadData();
        });

        //当指引通知需求展示模型界面时回调
        this.RegisterEvent<ModelInterfacePanelShowGuideEvent>(_ =>
        {
            // Data index 0 is the first root header; it is opened only while closed, because
            // OnSelected toggles, and only if that cell currently exists.
            if (Scroller.GetCellViewAtDataIndex(0) is UIModelSelectHeadView headView)
                if (!headView.TargetTypeModel.TreeIsOpen.Value)
                    headView.OnSelected();
        });
    }

    private void InitDataSource()
    {
        //添加自定义设备
        if (!FBXModelSystem.isInit)
            FBXModelSystem.OnInit();
        // mData is replaced outright, while the entry list is cleared and refilled further down.
        mData = new List<ModelButtonData>();
        var customModels = FBXModelSystem.GetModelList();
        // Custom models get their own root key while any exist; the key is removed when there are
        // none.
        if (customModels.Count > 0)
            AnalysisModeEX.modelButtonData.Set("自定义模型库", customModels, true);
        else
            AnalysisModeEX.modelButtonData.Remove("自定义模型库");

        // Roots without a listed model are skipped; the second pass applies the same filter, so
        // both lists see the same roots in the same order.
        foreach (var modelRootKV in AnalysisModeEX.modelButtonData.Where(row => row.Value.Any(IsListed)))
        {
            var modelRoot = modelRootKV.Value;
            // Root marker built from the first model's class, name and type; it fills one slot of
            // mData.
            mData.Add(new ModelButtonData()
            {
                IsTreeRoot = true,
                FirstClass = modelRoot.First().FirstClass,
                modelName = modelRoot.First().modelName,
                modelType = modelRoot.First().modelType,
            });

            var modelSubClassDict = new Dictionary<string, List<ModelButtonData>>();
            foreach (var item in modelRoot)
            {
                // ID 65 and the models the search leaves out are left out here and in the second
                // pass, so the index arithmetic stays aligned.
                if (!IsListed(item)) continue;
                if (!modelSubClassDict.ContainsKey(item.subClass))
                    modelSubClassDict.Add(item.subClass, new List<ModelButtonData>());
                modelSubClassDict[item.subClass].Add(item);
            }
            // Subclasses are sorted by name, and the second pass sorts the same keys the same way,
            // keeping both lists in step.
            var sortList = modelSubClassDict.Keys.ToList().
                          OrderBy(subKey => subKey);
            foreach (var modelKey in sortList.ToList())
            {
                var modelSub = modelSubClassDict[modelKey];
                mData.Add(new ModelButtonData()
                {
                    IsTreeRoot = true,
                    FirstClass = modelSub.First().FirstClass,
                    modelName = modelSub.First().modelName,
                    modelType = modelSub.First().modelType,
                    subClass = modelSub.First().subClass
                });
                foreach (var subModel in modelSub)
                {
                    mData.Add(subModel.Copy());
                }
            }
        }


        mCellViewTypeList.Clear();
        var index = 0;
        // While searching, every entry starts open and shown; otherwise only root headers show,
        // all folded.
        var searching = mSearchText.Length > 0;
        foreach (var row in AnalysisModeEX.modelButtonData.Where(row => row.Value.Any(IsListed)))
        {
            mCellViewTypeList.Add(new CellViewTypeModel
            {
                IsSuperRoot = true,
                Type = 0,
                StartIndex = index,
                RootName = row.Key,
                IsShow = true,
                TreeIsOpen = new BoolReactiveProperty(searching),
                Key = index
            });
            // Each header takes the one mData slot of its marker.
            index++;

            var modelSubClassDict = new Dictionary<string, List<ModelButtonData>>();
            foreach (var item in row.Value)
            {
                if (!IsListed(item)) continue;//排除场景
                if (!modelSubClassDict.ContainsKey(item.subClass))
                    modelSubClassDict.Add(item.subClass, new List<ModelButtonData>());
                modelSubClassDict[item.subClass].Add(item);
            }
            var sortList = modelSubClassDict.Keys.
                OrderBy(subKey => subKey);
            foreach (var modelKey in sortList)
            {
                var modelSub = modelSubClassDict[modelKey];
                mCellViewTypeList.Add(new CellViewTypeModel
                {
                    Type = 0,
                    StartIndex = index,
                    RootName = row.Key,
                    SubClass = modelKey,
                    IsShow = searching,
                    TreeIsOpen = new BoolReactiveProperty(searching),
                    Key = index
                });
                index++;

                var cellViewCount = modelSub.Count;
                // Row count rounds up; for example, 7 models give 3 rows.
                var rowCellNums = Mathf.CeilToInt((float)cellViewCount / mNumberOfCellsPerRow);
                for (int i = 0; i < rowCellNums; i++)
                {
                    mCellViewTypeList.Add(new CellViewTypeModel
                    {
                        Type = 1,
                        StartIndex = index,
                        RootName = row.Key,
                        SubClass = modelKey,
                        IsShow = searching,
                        Key = index
                    });
                    // index moves past the models each row holds: 3 for a full row, and for the
                    // last row the remainder, or 3 when the count divides evenly. With 7 models
                    // starting at 10, rows start at 10, 13 and 16, and index ends at 17, just past
                    // the seventh model.
                    if (i == rowCellNums - 1)
                    {
                        var remainder = cellViewCount % mNumberOfCellsPerRow;
                        index += remainder == 0 ? mNumberOfCellsPerRow : remainder;
                    }
                    else
                        index += mNumberOfCellsPerRow;
                }

            }
        }
    }

    /// <summary>
    /// Excludes ID 65 and any model whose name lacks the search text, compared case-sensitively; an
    /// empty text is contained in every name.
    /// </summary>
    private bool IsListed(ModelButtonData item) => item.ID != 65 && item.modelName.Contains(mSearchText);

    /// <summary>
    /// Lists the models whose names hold the text (all of them for an empty text).
    /// </summary>
    public void Search(string text)
    {
        // Every header cell hears the search field, so a repeated text is already listed.
        if (text == mSearchText)
            return;
        mSearchText = text;
        // Rebuilding resets every open and shown state, so groups opened by hand fold again when
        // the search is cleared.
        InitDataSource();
        Scroller.ReloadData();
    }

    private void HeadCellViewSelected(UIModelSelectHeadView cellView)
    {
        var targetType = cellView.TargetTypeModel;
        // The toggle comes first; its new value drives what is shown or hidden below.
        targetType.TreeIsOpen.Value = !targetType.TreeIsOpen.Value;

        // For a subclass header, only rows with the same SubClass follow its state; headers keep
        // their visibility.
        if (targetType.SubClass != null)
        {
            //点击的是Root下的SubClass
            foreach (var type in mCellViewTypeList.Where(data => data.SubClass == targetType.SubClass && data.Type != 0))
                type.IsShow = targetType.TreeIsOpen.Value;
        }
        else
        {
            //点击的是RootClass
            foreach (var type in mCellViewTypeList.Where(data => data.RootName == targetType.RootName && data != targetType))
            {
                // Every other entry of the root, headers and rows alike, takes the root's new
                // state, so opening a root opens all its subclasses and closing it hides them all.
                type.TreeIsOpen.Value = targetType.TreeIsOpen.Value;
                type.IsShow = type.TreeIsOpen.Value;
            }
        }
        // The data is reloaded while the clicked header is kept at the same place on screen.
        ReloadLockPos(Scroller, cellView.cellIndex);
    }

    private void CellViewSelected(UIModelSelectRowCellView cellView)
    {
        if (mTargetRowCellView != null)
        {
            // The previous selection's state is left first; GetStateId still reads the old cell at
            // this point.
            Singleton<StatesManager>.Instance.Call_ExitTheTargetState(GetStateId());
            mDisposable.Clear();
        }
        // Pressing the selected cell again only deselects it.
        if (mTargetRowCellView == cellView)
        {
            EventSystem.current.SetSelectedGameObject(null);
            mTargetRowCellView = null;
            return;
        }
        mTargetRowCellView = cellView;
        // Models with an ID above 999 enter the state with their modePath and are not entered at
        // all without one; the others enter with their modelName.
        if (mTargetRowCellView.TargetModel.ID > 999)
        {
            if (string.IsNullOrEmpty(mTargetRowCellView.TargetModel.modePath))
                return;
            if (Singleton<StatesManager>.Instance.Call_EnterTheTargetState(GetStateId(), mTargetRowCellView.TargetModel.ID.ToString(), mTargetRowCellView.TargetModel.modePath))
            {
                // After 200 ms, each frame checks for a left-button release outside any UI object,
                // which leaves the state and clears the selection. A release within 200 ms of the
                // selecting press is not seen.
                Observable.Timer(TimeSpan.FromMilliseconds(200)).Subscribe(a =>
                {
                    gameObject.UpdateAsObservable()
                        .Where(_ => (Input.GetMouseButtonUp(0) && !EventSystem.current.IsPointerOverGameObject()))
                        .Subscribe(_ =>
                       {
                           // Nothing is done if the selection was already cleared.
                           if (!mTargetRowCellView)
                               return;
                           Singleton<StatesManager>.Instance.Call_ExitTheTargetState(GetStateId());
                           mTargetRowCellView = null;
                           mDisposable.Clear();
                       })
                        .AddTo(mDisposable);
                });
            }
        }
        else
        {
            if (Singleton<StatesManager>.Instance.Call_EnterTheTargetState(GetStateId(), mTargetRowCellView.TargetModel.ID.ToString(), mTargetRowCellView.TargetModel.modelName))
            {
                Observable.Timer(TimeSpan.FromMilliseconds(200)).Subscribe(a =>
                {
                    gameObject.UpdateAsObservable()
                        .Where(_ => (Input.GetMouseButtonUp(0) && !EventSystem.current.IsPointerOverGameObject()))
                        .Subscribe(_ =>
                        {
                            if (!mTargetRowCellView) return;
                            Singleton<StatesManager>.Instance.Call_ExitTheTargetState(GetStateId());
                            mTargetRowCellView = null;
                            mDisposable.Clear();
                        })
                        .AddTo(mDisposable);
                });
            }

        }
    }

    private StatesManager.E_StateType GetStateId()
    {
        var state = StatesManager.E_StateType.State_CreateModel;
        // A negative ID picks the draw-construct state and every other ID the create-model state;
        // a selected cell is required.
        if (mTargetRowCellView.TargetModel.ID < 0)
            state = StatesManager.E_StateType.State_DrawConstruct;
        return state;
    }

    private void ReloadLockPos(EnhancedScroller scroller, int index)
    {
        // Records the header's offset from the current scroll position; for example, a header at
        // 300 with the scroll at 120 gives 180.
        float value = scroller.GetScrollPositionForCellViewIndex(index, EnhancedScroller.CellViewPositionEnum.Before);
        float endValue = value - scroller.ScrollPosition;

        // Loop jumps are suspended for the reload and repositioning, then allowed again.
        scroller.IgnoreLoopJump(true);
        scroller.ReloadData();
        value = scroller.GetScrollPositionForCellViewIndex(index, EnhancedScroller.CellViewPositionEnum.Before);
        // The scroll is set to the header's new position minus the saved offset: if the header now
        // sits at 340, the scroll becomes 160, keeping it 180 below the top.
        scroller.SetScrollPositionImmediately(value - endValue);
        scroller.IgnoreLoopJump(false);
    }

    #region EnhancedScroller methods

    /// <summary>
    /// This tells the scroller the number of cells that should have room allocated.
    /// </summary>
    /// <param name="scroller">The scroller that is requesting the data size</param>
    /// <returns>The number of cells</returns>
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        // Counts only shown entries; each call walks the whole entry list.
        return mCellViewTypeList.Where(d => d.IsShow).Count();
    }

    /// <summary>
    /// This returns the height of the row cell.
    /// </summary>
    /// <param name="scroller">The scroller requesting the cell size</param>
    /// <param name="dataIndex">The index of the data that the scroller is requesting</param>
    /// <returns>The size of the cell</returns>
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // dataIndex counts shown entries only, so the filtered list is indexed, not
        // mCellViewTypeList itself.
        var dataList = mCellViewTypeList.Where(data => data.IsShow).ToList();
        switch (dataList[dataIndex].Type)
        {
            case 0:
                return 60f;
            default:
                return 88f;
        }
    }

    /// <summary>
    /// Gets the cell to be displayed. You can have numerous cell types, allowing variety in your list. 
    /// Some examples of this would be headers, footers, and other grouping cells.
    /// </summary>
    /// <param name="scroller">The scroller requesting the cell</param>
    /// <param name="dataIndex">The index of the data that the scroller is requesting</param>
    /// <param name="cellIndex">The index of the list.  This will likely be different from the dataIndex if the scroller is looping</param>
    /// <returns>The cell for the scroller to use</returns>
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        var showList = mCellViewTypeList.Where(data => data.IsShow).ToList();

        EnhancedScrollerCellView cellView = null;
        // Headers come from the header prefab and rows from the item prefab, both reused by the
        // scroller.
        cellView = scroller.GetCellView(showList[dataIndex].Type == 0 ? mHeaderView : mItemView);
        cellView.Show();
        var startIndex = showList[dataIndex].StartIndex;
        if (cellView is UIModelSelectCellView cell)
        {
            // Row cells get the whole mData plus the row's StartIndex; for StartIndex 13 the cell
            // is named "Cell 13 to 15".
            cellView.name = "Cell " + startIndex + " to " + (startIndex + mNumberOfCellsPerRow - 1);
            cell.SetData(mData, startIndex, mSelectItems, CellViewSelected);
        }
        else
        {
            cellView.name = "Cell Root" + startIndex;
            var headView = cellView as UIModelSelectHeadView;
            // Header cells get their entry itself and report clicks to HeadCellViewSelected.
            headView?.SetData(showList[dataIndex], mHeadCellIcons, HeadCellViewSelected);
        }
        return cellView;
    }
    #endregion
    public IArchitecture GetArchitecture()
    {
        return Architecture<UIArch>.Interface;
    }
}
