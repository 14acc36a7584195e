/*
 * Keeps a scrolling list of camera videos in step with CameraVideoSystem and manages which single
 * entry is selected. The scroller asks this delegate for a row count and for recycled cell views,
 * which are bound to the video data and the select, delete, play and stop handlers. Each handler
 * runs a chain of state checks and shows a tip and stops on the first one that fails. Selection
 * goes through SelectCameraVideoData, which toggles: choosing the current, already selected entry
 * closes it. The uid list must be refreshed before each ReloadData, since row indexes are read
 * from it.
 */
using System.Collections.Generic;
using CameraVideo;
using DG.Tweening;
using EnhancedUI.EnhancedScroller;
using QueryAPI;
using SyvoZo;
using UI.UIEvents;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

public class CameraVideoListScrollView : MonoBehaviour,IEnhancedScrollerDelegate,IController
{
    /// <summary>
    /// The scroller gets this component as its delegate in Awake.
    /// </summary>
    [SerializeField] public EnhancedScroller Scroller;

    [SerializeField] private CameraVideoCellView cellViewPrefab;
    [SerializeField] private PathInfoViewController pathInfoView;
    

    /// <summary>
    /// The one entry currently selected in this list, or null when there is none.
    /// </summary>
    [SerializeField] private CameraVideoData mCurSelectCameraVideoData;
    [SerializeField] private CameraVideoPropertyView mCurSelectCameraVideoPropertyView;


    /// <summary>
    /// Uids in row order, as CameraVideoSystem.GetList returned them; a row's dataIndex indexes
    /// this list.
    /// </summary>
    List<string> mCameraVideoUids = new List<string>();
    private void Awake()
    {
        Scroller.Delegate = this;
        // When a path camera record is added, the list is rebuilt and the new entry is selected by
        // its row index.
        this.RegisterEvent<WhenAddPathCameraRecordSuccess>(e =>
        {
            mCameraVideoUids = CameraVideoSystem.GetList();
            Scroller.ReloadData();
            var data = CameraVideoSystem.GetCameraVideoData(e.Uid);
            SelectCameraVideoData(data, mCameraVideoUids.IndexOf(data.uid));
        });
        // Only while an idle entry is selected, a left click that misses every UI element and hits
        // an object on the Floor layer deselects it, because reselecting the current selected
        // entry toggles it off.
        this.gameObject.UpdateAsObservable()
            .Where(_=>Input.GetMouseButtonDown(0) && mCurSelectCameraVideoData != null
                && mCurSelectCameraVideoData._Selected.Value && mCurSelectCameraVideoData._State.Value == CameraVideoState.Idle)
            .Subscribe(_ =>
            {
                var raycastResults = new List<RaycastResult>();
                PointerEventData eventData = new PointerEventData(EventSystem.current);
                eventData.position = Input.mousePosition;
                EventSystem.current.RaycastAll(eventData, raycastResults);

                // Any UI hit means the click landed on the interface, so the floor test is
                // skipped.
                if (raycastResults.Count > 0)
                {
                    return;
                }
                bool hit = Physics.Raycast(GameGizmos.Instance.MainCamera.ScreenPointToRay(Input.mousePosition),
                    out var _hit);
                if (hit && _hit.collider.gameObject.layer == LayerMask.NameToLayer("Floor"))
                {
                    Debug.Log($"Hit {_hit.collider.gameObject.name}");
                    SelectCameraVideoData(mCurSelectCameraVideoData, mCameraVideoUids.IndexOf(mCurSelectCameraVideoData.uid));
                }
            }).AddTo(this);
        
        // An outside request to check this list's selection state clears the selection the same
        // way as leaving the view.
        this.RegisterEvent <CheckCameraVideListViewSelectState>(_ =>
        {
            OnExit();
        });
    }

    /// <summary>
    /// True refreshes the rows from the system; false clears the selection.
    /// </summary>
    public void OnEnter(bool isOn)
    {
        if (isOn)
        {
            mCameraVideoUids=CameraVideoSystem.GetList();
            Scroller.ReloadData();
        }
        else
        {
            OnExit();
        }
            
    }

    /// <summary>
    /// The property view is closed even when nothing is selected; the system is only told to close
    /// an entry whose selected flag is still set.
    /// </summary>
    void OnExit()
    {
        mCurSelectCameraVideoPropertyView.OnClose();
        if (mCurSelectCameraVideoData == null)
        {
            return;
        }
        if(mCurSelectCameraVideoData._Selected.Value)
        {
            CameraVideoSystem.CloseCameraVideoData(mCurSelectCameraVideoData);
        }
        mCurSelectCameraVideoData = null;
    }
    /// <summary>
    /// Checks run in order and the first failure shows its tip. Play then targets the current
    /// selection, so a clicked entry is selected first if nothing is selected or if it is another
    /// entry that is not already selected.
    /// </summary>
    void OnClickPlay(CameraVideoCellView cellView)
    {
        if (!CameraVideoSystem.IsChoseAllIdle(cellView.CurModel.uid))
        {
            this.SendMsgTipCom(20048,ShowStyleEnum.WinText);
            return;
        }
        //判断正在编辑路径
        if(this.SendQuery(new QueryMotionSimulationSystemHavePathEditor()).Result)
        {
            this.SendMsgTipCom(20049,ShowStyleEnum.WinText);
            return;
        }
        //判断有没有正在走原始路径的自由相机
        if(!this.SendQuery(new QueryFreeCameraRecordIsIdle()).Result)
        {
            this.SendMsgTipCom(20050,ShowStyleEnum.WinText);
            return;
        }
        //判断正在执行的相机视频
        if(!this.SendQuery(new QueryCameraVideoStateIsAllIdle()).Result)
        {
            this.SendMsgTipCom(20051,ShowStyleEnum.WinText);
            return;
        }
        if (mCurSelectCameraVideoData != null &&
            mCurSelectCameraVideoData._State.Value!=CameraVideoState.Idle)
        {
            this.SendMsgTipCom(20052,ShowStyleEnum.WinText);
            return;
        }

        if (mCurSelectCameraVideoData == null || (mCurSelectCameraVideoData != cellView.CurModel&&!cellView.CurModel._Selected.Value))
        {
            SelectCameraVideoData(cellView.CurModel, cellView.dataIndex);
        }

        if (mCurSelectCameraVideoData == null)
        {
            Debug.LogError("播放相机路径失败,mCurSelectCameraVideoData is null");
            return;
        }
        // A false return from PlayCameraPathList means playback did not start, and a tip is shown.
        if (!CameraVideoSystem.PlayCameraPathList(mCurSelectCameraVideoData.uid))
        {
            this.SendMsgTipCom(20053,ShowStyleEnum.WinText);
        }
    }

    /// <summary>
    /// Stop only acts when the clicked entry's state is Play.
    /// </summary>
    void OnClickStopPlay(CameraVideoCellView cellView)
    {
        if (cellView.CurModel._State.Value == CameraVideoState.Play)
        {
            CameraVideoSystem.StopCameraPathAni();
        }
    }

    /// <summary>
    /// After the checks, the free camera view is told to check its state, then the entry is toggled
    /// through SelectCameraVideoData.
    /// </summary>
    void OnClickSelect(CameraVideoCellView cellView)
    {
        if (!CameraVideoSystem.IsChoseAllIdle(cellView.CurModel.uid))
        {
            this.SendMsgTipCom(20054,ShowStyleEnum.WinText);
            return;
        }
        //判断正在编辑路径
        if(this.SendQuery(new QueryMotionSimulationSystemHavePathEditor()).Result)
        {
            this.SendMsgTipCom(20049,ShowStyleEnum.WinText);
            return;
        }
        //判断正在执行的相机视频
        if (mCurSelectCameraVideoData != null &&
            mCurSelectCameraVideoData._State.Value != CameraVideoState.Idle)
        {
            this.SendMsgTipCom(20049,ShowStyleEnum.WinText);
            return;
        }
        if(!this.SendQuery(new QueryFreeCameraRecordIsIdle()).Result)
        {
            this.SendMsgTipCom(20050,ShowStyleEnum.WinText);
            return;
        }
        this.SendEvent<CheckFreeCameraViewEvent>();
        SelectCameraVideoData(cellView.CurModel, cellView.dataIndex);
    }

    /// <summary>
    /// The index must address mCameraVideoUids; the uid at that index is what the system chooses or
    /// closes. Otherwise the move simulation view is told to check its selection, this entry
    /// becomes current and its properties are shown.
    /// </summary>
    void SelectCameraVideoData(CameraVideoData cameraVideoData,int index)
    {
        if (mCurSelectCameraVideoData == cameraVideoData && cameraVideoData._Selected.Value)
        {
            CameraVideoSystem.CloseCameraVideoData(mCameraVideoUids[index]);
            mCurSelectCameraVideoData = null;
            mCurSelectCameraVideoPropertyView.OnClose();
            return;
        }
        this.SendEvent<CheckSimMoveViewSelectState>();
        mCurSelectCameraVideoData = cameraVideoData;
        CameraVideoSystem.ChoseCameraVideoData(mCameraVideoUids[index]);
        mCurSelectCameraVideoPropertyView.OnEnter(mCurSelectCameraVideoData);
    }

    void OnClickDel(CameraVideoCellView cellView)
    {
        //判断正在编辑路径
        if(this.SendQuery(new QueryMotionSimulationSystemHavePathEditor()).Result)
        {
            this.SendMsgTipCom(20049,ShowStyleEnum.WinText);
            return;
        }
        //判断有没有正在走原始路径的自由相机
        if(!this.SendQuery(new QueryFreeCameraRecordIsIdle()).Result)
        {
            this.SendMsgTipCom(20050,ShowStyleEnum.WinText);
            return;
        }
        //路径播放中时提示
        if (cellView.CurModel._State.Value!=CameraVideoState.Idle)
        {
            this.SendMsgTipCom(20055,ShowStyleEnum.WinText);
            return;
        }
        // The model is captured now, so the confirmation callback removes the entry that was
        // clicked even if the scroller reuses this cell view for another row before the user
        // confirms.
        var delModel = cellView.CurModel;
        // Removal happens only inside the confirmation callback; the list is then refreshed, and
        // the selection is cleared if the removed entry was the one selected.
        this.SendMsgTipCom(() =>
        {
            CameraVideoSystem.RemoveCameraVideoData(delModel.uid);
            mCameraVideoUids=CameraVideoSystem.GetList();
            
            Scroller.ReloadData();
            
            if (mCurSelectCameraVideoData == delModel)
            {
                mCurSelectCameraVideoData = null;
                mCurSelectCameraVideoPropertyView.OnClose();
            }
        },20045);
    }
    
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return mCameraVideoUids.Count;
    }

    /// <summary>
    /// Every row has the same fixed size of 24.
    /// </summary>
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 24;
    }

    /// <summary>
    /// A cell is taken from the scroller's recycle pool for the prefab. A null cast result is
    /// returned as null, and each reused cell is rebound to the data for its row.
    /// </summary>
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        CameraVideoCellView cellView = null;
        cellView = scroller.GetCellView(cellViewPrefab) as CameraVideoCellView;

        if (cellView == null)
            return null;
        cellView.Show();
        
        cellView.UpdateUI(CameraVideoSystem.GetCameraVideoData(mCameraVideoUids[dataIndex]),
            OnClickSelect, OnClickDel, OnClickPlay,OnClickStopPlay);

        return cellView;
    }
    /// <summary>
    /// The shapes of the per-cell callbacks, each receiving the clicked cell view.
    /// </summary>
    public delegate void CameraVideoListViewSelectDelegate(CameraVideoCellView cellView);

    public delegate void CameraVideoListViewDelDelegate(CameraVideoCellView cellView);

    public delegate void CameraVideoListViewPlayDelegate(CameraVideoCellView cellView);

    public delegate void CameraVideoListViewStopPlayDelegate(CameraVideoCellView cellView);

    public delegate void SimulatedMoveViewEditorDelegate(CameraVideoCellView cellView);
    /// <summary>
    /// Returns the UIArch architecture that this controller's events, queries and tips go through.
    /// </summary>
    public IArchitecture GetArchitecture()
    {
        return Architecture<UIArch>.Interface;
    }
}
