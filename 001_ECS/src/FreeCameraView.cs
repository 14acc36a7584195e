/*
 * Recording panel for the free camera. The start, pause and stop buttons drive CameraAni.Instance,
 * and a subscription to its mCameraVideoState updates the buttons, the elapsed-time text and an
 * editor-mode event. Elapsed seconds are counted by a one-second UniRx interval kept in
 * mRecordTimeDisposable. The state subscription is kept in mDisposable, and OnExit clears it along
 * with the event registration.
 */
using System;
using RenderHeads.Media.AVProMovieCapture;
using SyvoZo;
using TMPro;
using UI.UIEvents;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class FreeCameraView : AbstractPopWindow
{
    [SerializeField] private TextMeshProUGUI mTotalTimeText;

    [SerializeField] private GameObject mPlayButton;
    [SerializeField] private GameObject mPauseButton;

    /// <summary>
    /// Seconds recorded so far; it survives a pause and goes back to 0 when the panel opens or the
    /// state returns to Idle.
    /// </summary>
    private int mRecordingTimeCnt;
    private IUnRegister mCheckEvent;
    private CompositeDisposable mRecordTimeDisposable=new CompositeDisposable();
    private CompositeDisposable mDisposable=new CompositeDisposable();


    public override void OnEnter()
    {
        base.OnEnter();
        
        mTotalTimeText.text = "录制未开始";
        mRecordingTimeCnt = 0;
        
        // Two check events go out to other views before this panel registers its own listener.
        this.SendEvent<CheckCameraVideListViewSelectState>();
        this.SendEvent<CheckSimMoveViewSelectState>();

        // When a CheckFreeCameraViewEvent arrives, UISystem pops the current pop-up window.
        mCheckEvent = this.RegisterEvent<CheckFreeCameraViewEvent>(
            _ => { this.GetSystem<UISystem>().PopCurPopWindow(); }
        );
        CameraAni.Instance.mCameraVideoState.Subscribe(state =>
        {
            switch (state)
            {
                case CameraRecordingType.Idle:
                    mPauseButton.Hide();
                    mPlayButton.Show();
                    UpdateRecordingTime(false);

                    mTotalTimeText.text = "录制未开始";
                    break;
                case CameraRecordingType.Recording:
                    mPlayButton.Hide();
                    mPauseButton.Show();
                    UpdateRecordingTime(true);
                    break;
                case CameraRecordingType.Pause:
                    mPlayButton.Show();
                    mPauseButton.Hide();
                    mTotalTimeText.text = $"录制暂停：{TimeSpan.FromSeconds(mRecordingTimeCnt):c}";
                    UpdateRecordingTime(false);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(state), state, null);
            }
            // Listeners are told that an editor mode is on for Recording and Pause, and off for
            // Idle.
            this.SendEvent(new OnSimPathOrCameraPathEditorEvent() { IsOn = state!=CameraRecordingType.Idle });
            
        }).AddTo(mDisposable);
        
    }

    private void UpdateRecordingTime(bool isOn)
    {
        if (isOn)
        {
            Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(s => {
                // Ticks add time only while the state is Recording; e.g. after 75 counted ticks
                // the text reads 00:01:15.
                if (CameraAni.Instance.mCameraVideoState.Value == CameraRecordingType.Recording)
                {
                    mRecordingTimeCnt += 1;
                    mTotalTimeText.text = $"录制中:{TimeSpan.FromSeconds(mRecordingTimeCnt):c}";
                }
            }).AddTo(mRecordTimeDisposable);
            return;
        }
        
        //录制-》暂停  不清空时间
        if (CameraAni.Instance.mCameraVideoState.Value != CameraRecordingType.Pause)
        {
            // Only the Idle path reaches this reset, because this method is called with false only
            // for Idle and Pause.
            mRecordingTimeCnt = 0;
        }
        
        // Clearing disposes the running interval, so the next Recording state starts a new one and
        // does not stack a second one.
        mRecordTimeDisposable.Clear();
    }

    public override void OnExit()
    {
        base.OnExit();
        mDisposable.Clear();
        mCheckEvent?.UnRegister();
    }

    public void OnClickStartRecord()
    {
        switch (CameraAni.Instance.mCameraVideoState.Value)
        {
            // In Idle a click starts a 1920x1080 capture and in Pause it resumes; while Recording
            // it does nothing.
            case CameraRecordingType.Idle:
                CameraAni.Instance.StartRecordingFreeCamera(CaptureBase.Resolution.HD_1920x1080);
                return;
            case CameraRecordingType.Pause:
                CameraAni.Instance.PausedRecordingFreeCamera(false);
                return;
        }
    }

    public void OnClickStopRecord()
    {
        if (CameraAni.Instance.mCameraVideoState.Value != CameraRecordingType.Idle)
        {
            CameraAni.Instance.StopRecordingFreeCamera();
        }

        // OnExit runs 0.5 s later whether or not a recording was actually stopped.
        Observable.Timer(TimeSpan.FromSeconds(0.5)).Subscribe(_ => OnExit());
    }

    public void OnClickPauseRecord()
    {
        if (CameraAni.Instance.mCameraVideoState.Value == CameraRecordingType.Recording)
        {
            CameraAni.Instance.PausedRecordingFreeCamera(true);
        }
    }

    public IArchitecture GetArchitecture() => UIArch.Interface;
}
