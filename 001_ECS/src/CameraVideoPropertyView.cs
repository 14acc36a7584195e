/*
 * Property panel for one camera path: its name, the selected waypoint's play time and transform,
 * the total play time, the resolution and the recording controls. It also feeds the waypoint
 * scroller, which packs five points into each row. OnEnter binds a path, selects point 0 and
 * subscribes CheckState to the path's state. CheckState locks editing in states ordered after
 * Changed, switches the record buttons, drives the once-per-second recording timer, and opens a
 * save dialog when recording completes. Picking a point, whether from a row or from the 3D view,
 * goes through OnSelectCameraData, which rebinds the position and rotation fields to that point.
 * OnClose tears down every subscription.
 */
using System;
using System.Linq;
using CameraVideo;
using Crosstales.FB;
using DG.Tweening;
using ECS;
using EnhancedUI.EnhancedScroller;
using SyvoZo;
using TMPro;
using UI.UIEvents;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class CameraVideoPropertyView : MonoBehaviour, IEnhancedScrollerDelegate , IController
{
    /// <summary>
    /// Subscriptions tied to the bound path. They are cleared in OnEnter and in OnClose.
    /// </summary>
    private CompositeDisposable mDisposable = new CompositeDisposable();
    /// <summary>
    /// Subscriptions to the selected point's position and rotation. They are cleared each time a
    /// point is selected.
    /// </summary>
    private CompositeDisposable mPathPointDisposable = new CompositeDisposable();
    /// <summary>
    /// Holds the one-second recording timer. Clearing it stops the count.
    /// </summary>
    private CompositeDisposable mRecordTimeDisposable = new CompositeDisposable();

    [SerializeField]
    private EnhancedScroller mScroller;

    [SerializeField]
    private CameraPointCell mCellViewPrefab;

    [SerializeField]
    private TextMeshProUGUI mCameraTypeText;
    
    /// <summary>
    /// Points per scroller row. GetNumberOfCells and GetCellView both divide and multiply by this
    /// value, so the two must agree.
    /// </summary>
    private const int mNumOfCell = 5;
    /// <summary>
    /// Seconds counted while in the Recording state. The count is kept across a pause and reset to
    /// zero on any other stop.
    /// </summary>
    private int mRecordingTimeCnt = 0;

    [SerializeField, Header("路径名称")] 
    private TMP_InputField mCameraNameInputField;

    [SerializeField, Header("该路径点播放时长")]
    private TMP_InputField mCameraPlayTimeInputField;

    [SerializeField, Header("所有路径播放总时长")] private TextMeshProUGUI mCameraAllTimeText;

    [SerializeField]
    private Vector3Item mPosItem;
    
    [SerializeField]
    private Vector3Item mRotateItem;

    [SerializeField, Header("开始录制按钮")]
    private GameObject mStartRecordBtn;

    [SerializeField, Header("暂停录制按钮")]
    private GameObject mPauseRecordBtn;

    [SerializeField, Header("未保存提示红点")] 
    private GameObject mUnSaveFlag;

    [SerializeField, Header("分辨率选择")]
    private TMP_Dropdown mResolutionDropdown;

    [SerializeField, Header("录制状态")] 
    private TextMeshProUGUI mRecordStateText;

    private void Awake()
    {
        mResolutionDropdown.ClearOptions();
        // Options are built from the Resolution enum names with the underscores removed.
        // OnClickStartRecordBtn casts the dropdown index straight back to Resolution, so it relies
        // on the options staying in enum order.
        var options = Enum.GetNames(typeof(Resolution)).Select(value => value.Replace("_", "")).ToList();
        mResolutionDropdown.AddOptions(options);
        
        if (mScroller)
        {
            mScroller.Delegate = this;
        }
        
        mCameraNameInputField.onEndEdit.AsObservable().Subscribe(a =>
        {
            // An empty name is refused with a tip, and the path keeps its old name.
            if (string.IsNullOrEmpty(a))
            {
                this.SendMsgTipCom(20041, ShowStyleEnum.WordAndPicInCenter);
            }
            else
            {
                mCurSelectCameraVideoData.PathName.Value = a;
            }
        }).AddTo(this);
        
        mCameraPlayTimeInputField.onEndEdit.AsObservable().Subscribe(a =>
        {
            // Non-numeric, zero or negative input is ignored.
            if (!int.TryParse(a, out var time) || time <= 0)
            {
                return;
            }

            CameraVideoSystem.ChangeNextTime(time);
            var allTime = CameraVideoSystem.GetAllTime(mCurSelectCameraVideoData.uid);
            // The total is shown in "c" format; for example, 125 seconds gives "00:02:05".
            mCameraAllTimeText.text = TimeSpan.FromSeconds(allTime).ToString("c");
        }).AddTo(this);
        
        mPosItem.SetConvertToCm(false);
        mRotateItem.SetConvertToCm(false);

        mPosItem.OnValueChangeEvent = vector3 =>
        {
            var theModelsTransformComponent = mCurSelectCameraData.transformComponent;
            Debug.Log("old:" + theModelsTransformComponent.Position.Value + "new：" + vector3);
            var newValue = GlobalMath.TransformVec3ToVec3Int(vector3);
            // The undo history stores the integer difference between the new and old position,
            // with ",0" appended. The new value is applied afterwards, and the gizmo is moved to
            // the model's position.
            var offVector = GlobalMath.TransformVec3IntToString(newValue - theModelsTransformComponent.Position.Value) + ",0";
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                OperationHistoryMgr.E_OperationType.DragMove,
                offset: offVector);
            theModelsTransformComponent.Position.Value = newValue;
            GameGizmos.Instance.TransformGizmos.transform.position = theModelsTransformComponent.GetTheModelsPos();
        };
        
        mRotateItem.OnValueChangeEvent = vector3 =>
        {
            var theModelsTransformComponent = mCurSelectCameraData.transformComponent;

            var newValue = GlobalMath.TransformVec3ToVec3Int(vector3);
            var rotation = Vector3.zero;
            var angle = 0; 
            var euler = theModelsTransformComponent.EulerAngles.Value; 
            // Only one axis is applied. It is the first of x, y, z whose change is at least 1. For
            // example, going from euler (0,90,0) to (0,120,0) gives deltaX 0 and deltaY 30, so the
            // axis is the model's up vector and the angle is 30.
            var deltaX = Math.Abs(euler.x - newValue.x);
            var deltaY = Math.Abs(euler.y - newValue.y);
            var deltaZ = Math.Abs(euler.z - newValue.z);
         
            if (deltaX >= 1)
            {
                rotation = theModelsTransformComponent.Owner.ModelTrans.right;
                angle = newValue.x - euler.x;
            }
            else if (deltaY >= 1)
            {
                rotation = theModelsTransformComponent.Owner.ModelTrans.up;
                angle = newValue.y - euler.y;
            }
            else if (deltaZ >= 1)
            {
                rotation = theModelsTransformComponent.Owner.ModelTrans.forward;
                angle = newValue.z - euler.z;
            }
         
            // No axis changed by 1 or more, so nothing is applied or recorded.
            if (rotation == Vector3.zero)
                return;
         
            theModelsTransformComponent.EulerAngles.Value = newValue;
            // The history entry is the rotation axis followed by the signed angle in degrees.
            var offsetData = string.Format("{0},{1}", GlobalMath.TransformVec3ToString(rotation), angle);
            Singleton<StatesManager>.Instance.Call_UpdateTheTransformGizmosActive();
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.DragRotate, offset: offsetData);
        };
    }
    
    public void OnEnter(CameraVideoData model)
    {
        // Clears the previous path's subscriptions. OnClickCancelBtn re-enters with the same path
        // and depends on this so the subscriptions are not doubled.
        mDisposable.Clear();
        mCurSelectCameraVideoData = model;
        gameObject.Show();
        
        mCameraTypeText.text = "相机类型：路径相机";
        mCameraNameInputField.text = mCurSelectCameraVideoData.PathName.Value;
        // The list is reloaded before point 0 is selected, which needs the path to have at least
        // one point. OnClickDealPathPointBtn refuses to remove the last one.
        mScroller.ReloadData();
        OnSelectCameraData(0);
        
        this.SendEvent<EnableTitleBtnBarEvent>(new EnableTitleBtnBarEvent() {IsOn = true});

        // CheckState runs on every state change of the bound path.
        mCurSelectCameraVideoData._State.Subscribe(CheckState).AddTo(mDisposable);

        // Drops the handler from an earlier OnEnter so repeated entries do not stack 3D-click
        // handlers.
        m3DPointClick?.UnRegister();
        m3DPointClick = this.RegisterEvent<OnChoseCameraDataEvent>(callback =>
        {
            if (mCurSelectCameraVideoData == null)
            {
                return;
            }

            // Clicking the already selected point in the 3D view does nothing. Otherwise, the
            // current point's selection is cancelled before the new index is chosen.
            if (mCurSelectCameraVideoData.CameraDataList[callback.index] == mCurSelectCameraData)
            {
                return;
            }
            if (mCurSelectCameraData._Selected.Value)
            {
                CameraVideoSystem.CancelChoseCameraData(mCurSelectCameraVideoData.uid, mCurSelectCameraVideoData.CameraDataList.IndexOf(mCurSelectCameraData));
            }
            OnSelectCameraData(callback.index);
        });
        
    }

    
    private void CheckState(CameraVideoState state)
    {
        // Any state ordered after Changed locks position, rotation, name and time editing. Changed
        // and the states before it unlock them.
        if (mCurSelectCameraVideoData._State.Value > CameraVideoState.Changed)
        {
            mPosItem.SetIntractable(false);
            mRotateItem.SetIntractable(false);
            mCameraNameInputField.interactable = false;
            mCameraPlayTimeInputField.interactable = false;
        }
        else
        {
            mPosItem.SetIntractable(true);
            mRotateItem.SetIntractable(true);
            mCameraNameInputField.interactable = true;
            mCameraPlayTimeInputField.interactable = true;
            
        }
        
        // The editor event is sent with its default fields for any state other than None, and with
        // IsOn false for None.
        if (state != CameraVideoState.None)
        {
            this.SendEvent<OnSimPathOrCameraPathEditorEvent>();
        }
        else
        {
            this.SendEvent<OnSimPathOrCameraPathEditorEvent>(new OnSimPathOrCameraPathEditorEvent() { IsOn = false });
        }

        if (state == CameraVideoState.Recording)
        {
            mStartRecordBtn.Hide();
            mPauseRecordBtn.Show();
            
            UpdateRecordingTime(true);
        }
        else if (state == CameraVideoState.PausedRecording)
        {
            mPauseRecordBtn.Hide();
            mStartRecordBtn.Show();
            
            UpdateRecordingTime(false);
            // Shows the time recorded so far; for example, a pause at 65 seconds shows
            // "暂停中：00:01:05".
            mRecordStateText.text = $"暂停中：{TimeSpan.FromSeconds(mRecordingTimeCnt):c}";
        }
        else if (state == CameraVideoState.RecordingComplete)
        {
            mPauseRecordBtn.Hide();
            mStartRecordBtn.Show();

            mRecordStateText.text = "录制完成";
            UpdateRecordingTime(false);
            // After recording completes, the user picks an mp4 path under persistentDataPath, and
            // SaveMp4 receives whatever path the dialog returns.
            SelectFilePathToSave();
        }
        else
        {
            mRecordStateText.text = "未开始";
        }
        
        // The unsaved marker shows only in the Changed state.
        mUnSaveFlag.SetActive(state == CameraVideoState.Changed);
    }

    private void SelectFilePathToSave()
    {
        var filePath = FileBrowser.Instance.SaveFile("保存视频", Application.persistentDataPath, null, new[] { "mp4" });
        CameraVideoSystem.SaveMp4(filePath);
    }
    
    private void UpdateRecordingTime(bool isOn)
    {
        if (isOn)
        {
            Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(_ =>
            {
                // The timer ticks each second but counts only while the path is still Recording.
                if (mCurSelectCameraVideoData._State.Value == CameraVideoState.Recording)
                {
                    mRecordingTimeCnt++;
                    mRecordStateText.text = $"录制中：{TimeSpan.FromSeconds(mRecordingTimeCnt):c}";
                }
            }).AddTo(mRecordTimeDisposable);
        }
        else
        {
            mRecordTimeDisposable.Clear();
            // The count is kept on a pause so that resuming continues from it. Any other stop
            // resets it.
            if (mCurSelectCameraVideoData._State.Value!= CameraVideoState.PausedRecording)
            {
                mRecordingTimeCnt = 0;
            }
        }
    }
    
    public void OnClose()
    {
        // Returns early when the panel is already hidden, so closing twice does nothing.
        if (!gameObject.activeSelf)
        {
            return;
        }
        gameObject.Hide();
        mPauseRecordBtn.Hide();
        mStartRecordBtn.Show();
        mDisposable.Clear();
        mPathPointDisposable.Clear();
        mRecordTimeDisposable.Clear();
        mUnSaveFlag.Hide();
       
        m3DPointClick.UnRegister();
    }

    private CameraVideoData mCurSelectCameraVideoData;
    private CameraData mCurSelectCameraData;

    private IUnRegister m3DPointClick;
    
    public delegate void CameraVideoPropertyViewSelectDelegate(CameraPointRowCell cameraPointCell);

    private void OnSelectEvent(CameraPointRowCell cellView)
    {
        // Ignores clicks on the already selected point, or clicks when no path is bound.
        if (mCurSelectCameraData == cellView.CurrentCameraData || mCurSelectCameraVideoData == null)
        {
            return;
        }

        if (mCurSelectCameraData != null && mCurSelectCameraData._Selected.Value)
        {
            CameraVideoSystem.CancelChoseCameraData(mCurSelectCameraVideoData.uid, mCurSelectCameraVideoData.CameraDataList.IndexOf(mCurSelectCameraData));
        }

        OnSelectCameraData(cellView.DataIndex);
    }

    private void OnSelectCameraData(int dataIndex)
    {
        // Drops the subscriptions of the previously selected point before binding the new one.
        mPathPointDisposable.Clear();
        CameraVideoSystem.ChoseCameraData(mCurSelectCameraVideoData.uid, dataIndex);
        mCurSelectCameraData = mCurSelectCameraVideoData.CameraDataList[dataIndex];
        var targetTransformComponent = mCurSelectCameraData.transformComponent;
        // If the point has no transform component, the position and rotation fields keep their
        // earlier values.
        if (targetTransformComponent != null)
        {
            mPosItem.UpdateUI(targetTransformComponent.Position.Value);
            mRotateItem.UpdateUI(targetTransformComponent.EulerAngles.Value);
                    
            // Keeps the fields in step when the point is moved elsewhere, such as by the gizmo.
            targetTransformComponent.Position.Subscribe(_ =>
            {
                mPosItem.UpdateUI(targetTransformComponent.Position.Value);
            }).AddTo(mPathPointDisposable);
            
            targetTransformComponent.EulerAngles.Subscribe(_ =>
            {
                mRotateItem.UpdateUI(targetTransformComponent.EulerAngles.Value);
            }).AddTo(mPathPointDisposable);
        }

        mCameraPlayTimeInputField.text = $"{mCurSelectCameraData.NextTime}";

        var allTime = CameraVideoSystem.GetAllTime(mCurSelectCameraVideoData.uid);
        mCameraAllTimeText.text = TimeSpan.FromSeconds(allTime).ToString("c");
    }
    
    public void OnClickAddCameraPointBtn()
    {
        // Adding points is blocked in any state after Changed.
        if (mCurSelectCameraVideoData?._State.Value > CameraVideoState.Changed)
        {
            this.SendMsgTipCom(20042, ShowStyleEnum.WordAndPicInCenter);
            return;
        }
        CameraVideoSystem.AddCameraData(mCurSelectCameraVideoData.uid);
        mScroller.ReloadData();
        // The new point is appended, so it is at the last index and becomes the selection.
        OnSelectCameraData(mCurSelectCameraVideoData.CameraDataList.Count - 1);
    }

    public void OnClickGotoCameraViewBtn()
    {
        if (mCurSelectCameraVideoData?._State.Value > CameraVideoState.Changed)
        {
            this.SendMsgTipCom(20043, ShowStyleEnum.WordAndPicInCenter);
            return;
        }
        if (mCurSelectCameraData == null)
        {
            return;
        }
        CameraVideoSystem.MoveToCameraPos(mCurSelectCameraData);
    }

    public void OnClickDealPathPointBtn()
    {
        if (mCurSelectCameraVideoData?._State.Value > CameraVideoState.Changed)
        {
            this.SendMsgTipCom(20043, ShowStyleEnum.WordAndPicInCenter);
            return;
        }
        if (mCurSelectCameraData == null)
        {
            return;
        }

        // Deleting the only point is refused so the list never becomes empty.
        if (mCurSelectCameraVideoData?.CameraDataList.Count == 1)
        {
            this.SendMsgTipCom("删除失败，路径点不能为零", ShowStyleEnum.WordAndPicInCenter);
            return;
        }
        // Deletion runs only inside the confirmation callback. Afterwards, the last remaining
        // point is selected.
        this.SendMsgTipCom(() =>
        {
            CameraVideoSystem.RemoveCameraData(mCurSelectCameraData);
            mScroller.ReloadData();
            OnSelectCameraData(mCurSelectCameraVideoData.CameraDataList.Count - 1);
        }, 20045);
    }

    public void OnClickCancelBtn()
    {
        if (mCurSelectCameraVideoData?._State.Value > CameraVideoState.Changed)
        {
            this.SendMsgTipCom("取消保存失败，请先停止录制或者停止播放后再试", ShowStyleEnum.WordAndPicInCenter);
            return;
        }
        
        this.SendMsgTipCom(() =>
        {
            // Discards unsaved changes, then re-enters with the same path so the list, fields and
            // subscriptions are rebuilt.
            CameraVideoSystem.CancelSaveData();
            OnEnter(mCurSelectCameraVideoData);
        }, 20046);
    }
    
    public void OnClickSaveBtn()
    {
       
        // There is nothing to save when no point is selected and the state is None.
        if (mCurSelectCameraData == null && mCurSelectCameraVideoData._State.Value == CameraVideoState.None)
        {
            return;
        }

        if (mCurSelectCameraVideoData._State.Value > CameraVideoState.Changed)
        {
            this.SendMsgTipCom("保存失败，请先停止录制或者停止播放后再试", ShowStyleEnum.WordInCenter);
            this.SendMsgTipCom(20047, ShowStyleEnum.WordInCenter);
            return;
        }
        
        CameraVideoSystem.SaveData(false);
        this.SendMsgTipCom(20006, ShowStyleEnum.WordAndPicInCenter);
    }

    public void OnClickStartRecordBtn()
    {
        // Starting is allowed only from None or PausedRecording. From PausedRecording, the press
        // resumes recording instead of starting a new one.
        if (mCurSelectCameraVideoData._State.Value != CameraVideoState.None && mCurSelectCameraVideoData._State.Value != CameraVideoState.PausedRecording)
        {
            this.SendMsgTipCom(4023, ShowStyleEnum.WordAndPicInCenter);
            return;
        }

        if (mCurSelectCameraVideoData._State.Value == CameraVideoState.PausedRecording)
        {
            CameraVideoSystem.PausedRecording(false);
            return;
        }
        CameraVideoSystem.StartRecording(mCurSelectCameraVideoData.uid, (Resolution)mResolutionDropdown.value);
    }

    public void OnClickPauseRecordBtn()
    {
        if (mCurSelectCameraVideoData._State.Value == CameraVideoState.Recording)
        {
            CameraVideoSystem.PausedRecording(true);
        }
    }

    public void OnClickStopRecordBtn()
    {
        var state = mCurSelectCameraVideoData._State.Value;
        // Stop has an effect only while recording or paused.
        if (state == CameraVideoState.Recording || state == CameraVideoState.PausedRecording)
        {
            CameraVideoSystem.StopRecording();
        }
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        // The row count is the point count divided by five, rounded up; for example, 12 points
        // give 3 rows.
        return Mathf.CeilToInt(mCurSelectCameraVideoData.CameraDataList.Count / (float)mNumOfCell);
    }

    /// <summary>
    /// Every row of waypoints has the fixed height of the path list's rows.
    /// </summary>
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 24;
    }

    /// <summary>
    /// Each row gets the whole point list and its first index, dataIndex times five; for example,
    /// row 2 starts at point 10. Clicks on a point come back through OnSelectEvent.
    /// </summary>
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        var cellView = scroller.GetCellView(mCellViewPrefab) as CameraPointCell;
        if (!cellView)
        {
            return null;
        }

        cellView.SetData(ref mCurSelectCameraVideoData.CameraDataList, dataIndex * mNumOfCell, OnSelectEvent);
        return cellView;
    }

    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }
}
