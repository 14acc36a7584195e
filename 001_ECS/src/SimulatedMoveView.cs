/*
 * Lists the motion-simulation paths held by MotionSimulationSystem in an EnhancedScroller, one row
 * per path, and sends each row's select, play, stop and delete clicks to that system. Before
 * acting, each handler runs guard queries and shows a centered tip if the action is not allowed.
 * The view tracks one current path in _curSelectPathInfo and opens PathInfoViewController for it.
 * That path is cleared in several ways: a click that hits no UI, a CheckSimMoveViewSelectState
 * event, leaving the view, or deleting the path. After the path list changes, _motionPathInfos is
 * pointed at the system's list again and ReloadData rebuilds the rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ECS;
using EnhancedUI.EnhancedScroller;
using SyvoZo;
using UI.UIEvents;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 模拟运动的界面
/// </summary>
public class SimulatedMoveView : MonoBehaviour,IEnhancedScrollerDelegate,IController
{
    /// <summary>
    /// Data behind the scroller rows. It starts empty so GetNumberOfCells works before any reload,
    /// and it is later replaced with the system's own list reference rather than a copy.
    /// </summary>
    private List<MotionSimulationSystem.MotionPathInfo> _motionPathInfos = new List<MotionSimulationSystem.MotionPathInfo>();
    public EnhancedScroller Scroller;
    [SerializeField]
    private SimulatedMoveCellView cellViewPrefab;
    [SerializeField]
    private AddSimPathView addSimPathView;
    
    /// <summary>
    /// 选中路径后的操作界面
    /// </summary>
    [SerializeField]
    private PathInfoViewController pathInfoView;
    
    // 当前选中的路径
    [SerializeField]
    private MotionSimulationSystem.MotionPathInfo _curSelectPathInfo =null;
    
    /// <summary>
    /// 触发选中回调
    /// </summary>
    /// <param name="cellView"></param>
    public delegate void SimulatedMoveViewSelectDelegate(SimulatedMoveCellView cellView);

    /// <summary>
    /// 触发删除回调
    /// </summary>
    /// <param name="cellView"></param>
    public delegate void SimulatedMoveViewDelDelegate(SimulatedMoveCellView cellView);
    public delegate void SimulatedMoveViewStopPlayDelegate(SimulatedMoveCellView cellView);

    /// <summary>
    /// 触发编辑回调
    /// </summary>
    /// <param name="cellView"></param>
    public delegate void SimulatedMoveViewEditorDelegate(SimulatedMoveCellView cellView);
    
    /// <summary>
    /// 触发播放回调
    /// </summary>
    /// <param name="cellView"></param>
    public delegate void SimulatedMoveViewPlayDelegate(SimulatedMoveCellView cellView);
    
    private void Awake()
    {
        // This must be set before any ReloadData, because the scroller calls back into
        // GetNumberOfCells and GetCellView to build its rows.
        Scroller.Delegate = this;
        // After a new path is saved: clear the camera-video list selection, refresh the rows from
        // the system, make the new path current, open its info panel, and switch straight into
        // editing it.
        addSimPathView.AddSaveSuccessEvent((pathInfo) =>
        {
            this.SendEvent<CheckCameraVideListViewSelectState>();

            var system = Singleton<Coordinator>.Instance.GetSystem<MotionSimulationSystem>();
            if (system._MotionInfos != null)
            {
                _motionPathInfos = system._MotionInfos;
            }
            
            Scroller.ReloadData();

            _curSelectPathInfo = pathInfo;
            pathInfoView.OnEnter(pathInfo);
            
            pathInfoView.OnClickEditorBtn();
        });
        
      
        // Runs every frame, but only lets through a left-click made while a path is selected and
        // not being edited. The same test is repeated inside Subscribe.
        this.gameObject.UpdateAsObservable().Where((_=>
        {
            return Input.GetMouseButtonDown(0) && this._curSelectPathInfo!=null && this._curSelectPathInfo._Selected.Value==true && this._curSelectPathInfo._Editor.Value==false;
        })).Subscribe((_)=>
        {
            if (Input.GetMouseButtonDown(0) && this._curSelectPathInfo != null && this._curSelectPathInfo._Selected.Value == true && this._curSelectPathInfo._Editor.Value == false)
            {
                var results = new List<RaycastResult>();
                var pointerData = new PointerEventData(EventSystem.current)
                {
                    position = Input.mousePosition,
                };
                // Any UI hit under the pointer, such as a list row, means the click was meant for
                // the interface, so the selection is kept.
                EventSystem.current.RaycastAll(pointerData, results);
                // 没有检测 是否点中了UI(主要检测是点中了列表)
                if (results.Count != 0)
                {
                    return;
                }
                if (_curSelectPathInfo == null)
                {
                    return;
                }
                // A click on empty scene space deselects the path in the system and forgets it
                // locally.
                Singleton<Coordinator>.Instance.GetSystem<MotionSimulationSystem>().UnSelectedTheTargetMotionPath();
                _curSelectPathInfo = null;
            }
        }).AddTo(this);
        
        
        
        // Another view asks this one to drop its selection. The system is only told to deselect if
        // the path is still flagged as selected, but the local reference is always cleared.
        this.RegisterEvent<CheckSimMoveViewSelectState>(_ =>
        {
            if (_curSelectPathInfo == null)
            {
                return;
            }

            if (_curSelectPathInfo._Selected.Value)
            {
                Singleton<Coordinator>.Instance.GetSystem<MotionSimulationSystem>()
                    .UnSelectedTheTargetMotionPath();
            }

            _curSelectPathInfo = null;
        });
    }
    
    /// <summary>
    /// 进入界面的时候需要刷新数据
    /// </summary>
    public void OnEnter(bool isOn)
    {
        // With isOn true, the view is shown and reloads from the system. With isOn false, any
        // selection is dropped and its info panel closed, all path playback is stopped even when
        // nothing was selected, and the view is hidden.
        MotionSimulationSystem system = Singleton<Coordinator>.Instance.GetSystem<MotionSimulationSystem>();
        if (isOn)
        {
            this.gameObject.Show();
            if (system._MotionInfos != null)
            {
                _motionPathInfos = system._MotionInfos;
            }
            Scroller.ReloadData();
        }
        // 离开界面的时候  如果有选中的项取消选中
        else
        {
            if (_curSelectPathInfo != null)
            {
                system.UnSelectedTheTargetMotionPath();
                pathInfoView.OnExit();
            }
            system.StopPlayAllTheMotionPath();
            _curSelectPathInfo = null;
            this.gameObject.Hide();
        }
    }

    /// <summary>
    /// Keeps the add-path panel from staying open once this view is disabled.
    /// </summary>
    private void OnDisable()
    {
        addSimPathView.Hide();
    }

    #region 对应按钮点击事件

    /// <summary>
    /// 点击新增按钮时的操作
    /// </summary>
    public void OnClickAddNewPathBtn()
    {
        // The checks run in this order: play-all is running, any camera video is not idle,
        // free-camera recording is not idle, the selected path is being edited. The first one that
        // fails shows its own tip code and stops the add panel from opening.
        if (this.SendQuery(new QueryAPI.QueryPlayAllPathState()).Result)
        {
            MsgTipExtends.SendMsgTipCom(this,20059,ShowStyleEnum.Center);
            return;
        }

        if (!this.SendQuery(new QueryAPI.QueryCameraVideoStateIsAllIdle()).Result)
        {
            MsgTipExtends.SendMsgTipCom(this,20150,ShowStyleEnum.Center);
            return;
        }

        if (!this.SendQuery(new QueryAPI.QueryFreeCameraRecordIsIdle()).Result)
        {
            MsgTipExtends.SendMsgTipCom(this,20151,ShowStyleEnum.Center);
            return;
        }

        if (_curSelectPathInfo != null && _curSelectPathInfo._Editor.Value)
        {
            MsgTipExtends.SendMsgTipCom(this,4002,ShowStyleEnum.Center);
            return;
        }
        addSimPathView.OnEnter();
    }


    /// <summary>
    /// 点击编辑按钮时的操作
    /// </summary>
    /// <param name="cellView"></param>
    [Obsolete("该方法已经弃用，编辑逻辑迁移到PathInfoView.cs中")]
    private void OnClickEditor(SimulatedMoveCellView cellView)
    {
    }

    /// <summary>
    /// 点击播放按钮时的操作
    /// </summary>
    /// <param name="cellView"></param>
    private void OnClickPlay(SimulatedMoveCellView cellView)
    {
        // Playing a single path is refused while play-all is running or while this row's path is
        // being edited.
        if (this.SendQuery(new QueryAPI.QueryPlayAllPathState()).Result)
        {
            MsgTipExtends.SendMsgTipCom(this,20059,ShowStyleEnum.Center);
            return;
        }

        if (cellView.CurModel._Editor.Value)
        {
            MsgTipExtends.SendMsgTipCom(this,20152,ShowStyleEnum.Center);
            return;
        }
        // 播放这条路径
        SetPlayState(cellView.CurModel);
    }

    private void SetPlayState(MotionSimulationSystem.MotionPathInfo pathInfo)
    {
        // The system finds the path by its _PathName, so names are what link a row to the system's
        // path.
        Singleton<Coordinator>.Instance.GetSystem<MotionSimulationSystem>().PlayTheMotionPath(pathInfo._PathName.Value);
    }
    
    /// <summary>
    /// 点击停止播放按钮时的操作
    /// </summary>
    /// <param name="cellView"></param>
    private void OnClickStopPlay(SimulatedMoveCellView cellView)
    {
        if (this.SendQuery(new QueryAPI.QueryPlayAllPathState()).Result)
        {
            MsgTipExtends.SendMsgTipCom(this,20059,ShowStyleEnum.Center);
            return;
        }
        // Stopping is also by path name and is refused while play-all is running.
        Singleton<Coordinator>.Instance.GetSystem<MotionSimulationSystem>().StopPlayTheMotionPath(cellView.CurModel._PathName.Value);
    }
    
    /// <summary>
    /// 点击选中的按钮或者是列表的按钮
    /// </summary>
    /// <param name="cellView"></param>
    private void OnClickSelect(SimulatedMoveCellView cellView)
    {
        /* 播放全部的时候不可以去点击其他的列表或者 选中按钮 */
        if (this.SendQuery(new QueryAPI.QueryPlayAllPathState()).Result)
        {
            MsgTipExtends.SendMsgTipCom(this,20059,ShowStyleEnum.Center);
            return;
        }

        // Selection is blocked while any path is being edited, not only the one in this row.
        if (this.SendQuery(new QueryAPI.QueryMotionSimulationSystemHavePathEditor()).Result)
        {
            MsgTipExtends.SendMsgTipCom(this,20049,ShowStyleEnum.Center);
            return;
        }
        
        var ms = Singleton<Coordinator>.Instance.GetSystem<MotionSimulationSystem>();
        // 如果选中的就是当前项则不再重复进入选中操作，直接返回
        if (_curSelectPathInfo == cellView.CurModel && _curSelectPathInfo._Selected.Value == true)
        {
            return;
        }
        // The order matters: clear the camera list selection, close the old info panel, select the
        // new path in the system, clear the previous model's _Selected flag directly, then open
        // the panel for the new path.
        this.SendEvent<CheckCameraVideListViewSelectState>();
        pathInfoView.OnExit();
        ms.SelectedTheTargetMotionPath(cellView.CurModel._PathName.Value);

        if (_curSelectPathInfo != null && _curSelectPathInfo != cellView.CurModel)
        {
            _curSelectPathInfo._Selected.Value = false;
        }
        
        _curSelectPathInfo = cellView.CurModel;
        pathInfoView.OnEnter(_curSelectPathInfo);
    }

    private void OnClickDel(SimulatedMoveCellView cellView)
    {
        if (this.SendQuery(new QueryAPI.QueryPlayAllPathState()).Result)
        {
            MsgTipExtends.SendMsgTipCom(this,20059,ShowStyleEnum.Center);
            return;
        }

        // Deletion is refused with the same tip whether the path is playing or being edited.
        if (cellView.CurModel._Playing.Value)
        {
            MsgTipExtends.SendMsgTipCom(this,20153,ShowStyleEnum.Center);
            return;
        }

        if (cellView.CurModel._Editor.Value)
        {
            MsgTipExtends.SendMsgTipCom(this,20153,ShowStyleEnum.Center);
            return;
        }
        
        
        // The deletion itself only runs in the confirmation callback. If DeleteTheMotionPath
        // returns false, a tip is shown and the selection, panel and rows stay as they were.
        MsgTipExtends.SendMsgTipCom(this, () =>
        {
            var system = Singleton<Coordinator>.Instance.GetSystem<MotionSimulationSystem>();
            if (!system.DeleteTheMotionPath(cellView.CurModel._PathName.Value))
            {
                MsgTipExtends.SendMsgTipCom(this,20154,ShowStyleEnum.Center);
                return;
            }

            // Drop every reference to the deleted model: the local selection, and the info panel
            // if it is showing this path.
            if (_curSelectPathInfo == cellView.CurModel)
            {
                _curSelectPathInfo = null;
            }
            
            // 如果打开的路径正好是被删除的路径 则关掉
            if (cellView.CurModel == pathInfoView.GetCurModel())
            {
                pathInfoView.OnExit();
            }

            // Re-read the system's list and rebuild the rows so the deleted path disappears.
            _motionPathInfos = system._MotionInfos;
            Scroller.ReloadData();
        }, "确认删除路径吗?");
    }
    #endregion






    #region ScrollView

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return _motionPathInfos.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Every row has the same fixed height of 24 units, whatever its data.
        return 24f;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        SimulatedMoveCellView cellView = null;
        // The scroller reuses a pooled cell or creates one from the prefab. If the result is not a
        // SimulatedMoveCellView, no cell is returned.
        cellView = scroller.GetCellView(cellViewPrefab) as SimulatedMoveCellView;

        if (cellView == null)
        {
            return null;
        }
        cellView.Show();
        
        // Binds the row's model and the four click handlers. Each handler receives the cell and
        // works on its CurModel.
        cellView.SetData
        (
            _motionPathInfos[dataIndex],
            OnClickSelect,
            OnClickPlay,
            OnClickDel,
            OnClickStopPlay
        );
        return cellView;
    }
    #endregion
    public IArchitecture GetArchitecture()
    {
       // Queries, events and commands sent from this view are resolved through UIArch.Interface.
       return UIArch.Interface;
    }
}
