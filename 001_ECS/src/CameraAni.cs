/*
 * Moves a camera through a list of waypoints with DOTween and, when asked, records it with AVPro
 * Movie Capture's CaptureFromCamera. The position and rotation tweens always carry the same two
 * string ids, so each new move, pause or stop can find and replace them together. When a position
 * tween completes it calls OnFinsih, which moves the shared index to the next waypoint. After the
 * last waypoint it stops capture, sets the state back to Idle and runs the stored callback. A
 * separate free-camera flow records without a path and offers a save dialog. Screenshot renders a
 * small PNG thumbnail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using SyvoZo;
using RenderHeads.Media.AVProMovieCapture;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Crosstales.FB;
using Application = UnityEngine.Application;


/// <summary>
/// Concrete Serializable subclass of ReactiveProperty&lt;CameraRecordingType&gt;, used as the field
/// whose value changes can be observed.
/// </summary>
[Serializable]
public class CameraVideoStateReactiveProperty : ReactiveProperty<CameraRecordingType>
{
    public CameraVideoStateReactiveProperty() { }
    public CameraVideoStateReactiveProperty(CameraRecordingType initialValue)
        : base(initialValue) { }
}


public class CameraAni : MonoBehaviour,IController
{
    /// <summary>
    /// Starts as Idle. The start methods set it to Recording, PausedRecordingFreeCamera switches it
    /// between Pause and Recording, and the stop paths set it back to Idle. Both recording starts
    /// refuse to run unless it is Idle.
    /// </summary>
    public CameraVideoStateReactiveProperty mCameraVideoState = new CameraVideoStateReactiveProperty(CameraRecordingType.Idle);
    
    private static CameraAni _instance;
    /// <summary>
    /// 单例
    /// </summary>
    public static CameraAni Instance
    {
        get
        {
            // Scene search is only the fallback. Awake assigns this object directly, so if several
            // exist, the last one to wake is the one returned.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(CameraAni)) as CameraAni;
            }
            return _instance;
        }
    }

    [SerializeField] private CaptureFromCamera mCaptureFromCamera;
    [SerializeField] private CameraSelector mCameraSelector;

    private Camera mCamera;

    private bool IsMove = false;

    private Vector3 mPos;
    private Vector3 mRotation;
    private bool isPause = false;
    private Action mOnFinish;
    private int index = 0;

    private List<AnimationData> mAnimationData;

    private void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        // If either serialized reference is unassigned, setting enabled throws. The exception is
        // only logged, and later capture calls will fail the same way.
        try
        {
            mCaptureFromCamera.enabled = true;
            mCameraSelector.enabled = true;
        }
        catch
        {
            Debug.Log("没有找到相机组件");
        }
    }

    public void RecordOrigin()
    {
        // ClosePlay tweens back to this pose. Without a call here, mPos and mRotation stay zero
        // vectors, so ClosePlay moves the camera to the world origin.
        mPos = transform.position;
        mRotation = transform.eulerAngles;
    }

    public void MoveOnTarget(Vector3 pos, Vector3 rotation, float time, Action onFinish = null)
    {
        // Killing by id first makes a new move replace any tween still running instead of fighting
        // it. onFinish is attached only to the position tween; the rotation tween has the same
        // duration but no callback.
        DOTween.Kill("MoveOnTargetPos");
        DOTween.Kill("MoveOnTargetRotation");
        transform.DOMove(pos, time).OnComplete(() =>
        {
            if (onFinish != null) onFinish();
        }).SetId("MoveOnTargetPos");
        transform.DORotate(rotation, time).SetId("MoveOnTargetRotation");
    }

    /// <summary>
    /// Pauses or resumes the tweens and the capture together, so footage and motion stay in step.
    /// Unlike PausedRecordingFreeCamera, it leaves mCameraVideoState unchanged.
    /// </summary>
    public void OnPauseRecording(bool isPause)
    {
        if (isPause)
        {
            DOTween.Pause("MoveOnTargetPos");
            DOTween.Pause("MoveOnTargetRotation");
        }
        else
        {
            DOTween.Play("MoveOnTargetPos");
            DOTween.Play("MoveOnTargetRotation");
        }

        if (isPause)
        {
            mCaptureFromCamera.PauseCapture();
        }
        else
        {
            mCaptureFromCamera.ResumeCapture();
        }
    }

    public void PlayOnAniPath(List<AnimationData> animationData, Action action)
    {
        DOTween.Kill("MoveOnTargetPos");
        DOTween.Kill("MoveOnTargetRotation");
        // index and mOnFinish are shared with OnFinsih. A null or empty list throws at the first
        // indexing below, after the tweens were already killed.
        index = 0;
        mOnFinish = action;

        Vector3 tempPos = animationData[index].pos;
        Vector3 tempRotation = animationData[index].rotation;
        var tweenTime = animationData[index].time;

        mAnimationData = animationData;

        if (mCamera == null)
        {
            mCamera = GetComponent<Camera>();
        }



        // Only the position tween's completion moves on to the next waypoint; the rotation tween's
        // OnComplete does nothing.
        transform.DOMove(tempPos, tweenTime)
            .OnComplete(() =>
            {
                this.OnFinsih();
            })
            .SetId("MoveOnTargetPos");
        transform.DORotate(tempRotation, tweenTime).SetId("MoveOnTargetRotation").OnComplete(() =>
        {
        });
    }
    
    public void PlayOnAniPathRecording(List<AnimationData> animationData,Resolution resolution ,Action action)
    {

        // A running capture blocks a new path recording until it returns to Idle.
        if (mCameraVideoState.Value != CameraRecordingType.Idle)
        {
            this.SendMsgTipCom(20005, ShowStyleEnum.OnlyPopup);
            return;
        }

        Debug.Log("修改相机状态");

        // The callback is invoked without a null check, both in OnFinsih and in StopRecording, so
        // callers must pass a non-null action.
        mOnFinish = action;

        Debug.Log("DOTweenKill");
        DOTween.Kill("MoveOnTargetPos");
        DOTween.Kill("MoveOnTargetRotation");
        
        index = 0;
        
        Vector3 tempPos = animationData[index].pos;
        Vector3 tempRotation = animationData[index].rotation;
        float tweenTime = animationData[index].time;
        mAnimationData = animationData;

        if (mCamera == null)
        {
            mCamera = GetComponent<Camera>();
        }

        Debug.Log("设置录像脚本");
        // A Resolution value that is not listed here leaves CameraRenderResolution as it was last
        // set.
        switch (resolution)
        {
            case Resolution._1080P: mCaptureFromCamera.CameraRenderResolution = CaptureBase.Resolution.HD_1920x1080;
                break;
            case Resolution._480P: mCaptureFromCamera.CameraRenderResolution = CaptureBase.Resolution.SD_640x480;
                break;
            case Resolution._720P: mCaptureFromCamera.CameraRenderResolution = CaptureBase.Resolution.HD_1280x720;
                break;
        }
        // Capture starts before the first tween so the recording covers the whole path. Setting
        // Recording right after makes any further start call get tip 20005 and return.
        mCaptureFromCamera.StartCapture();
        mCameraVideoState.Value = CameraRecordingType.Recording;

        Debug.Log("执行DoTween");
        transform.DOMove(tempPos, tweenTime)
            .OnComplete(() =>
            {
                this.OnFinsih();
            })
            .SetId("MoveOnTargetPos");
        transform.DORotate(tempRotation, tweenTime).SetId("MoveOnTargetRotation").OnComplete(() =>
        {
        });
    }

    public void StopRecording()
    {
        // Killing the tweens means OnFinsih never runs for the remaining waypoints, so this method
        // stops the capture, resets the state and calls the callback itself.
        DOTween.Kill("MoveOnTargetPos");
        DOTween.Kill("MoveOnTargetRotation");
        filepath = mCaptureFromCamera.LastFilePath;
        mCaptureFromCamera.StopCapture(false,false,false);
        mCameraVideoState.Value = CameraRecordingType.Idle;
        mOnFinish();
    }
    
    public void ClosePlay()
    {
        // Tweens back to the RecordOrigin pose over 1 second. It leaves the capture, the recording
        // state and index as they are.
        DOTween.Kill("MoveOnTargetPos");
        DOTween.Kill("MoveOnTargetRotation");
        MoveOnTarget(mPos, mRotation, 1);
    }

    private void OnFinsih()
    {
        // For example, with 3 waypoints: the first tween finishes and index becomes 1, so waypoint
        // 1 plays. After waypoint 2 finishes, index is 3, which is not below Count, so the method
        // falls through to the stop below. Each next move passes OnFinsih as onFinish, which keeps
        // the chain going.
        index++;
        if (index < mAnimationData.Count)
        {
            Debug.Log("播放下一个");
            Vector3 tempPos = mAnimationData[index].pos;
            Vector3 tempRotation = mAnimationData[index].rotation;
            float tweenTime = mAnimationData[index].time;
            MoveOnTarget(tempPos, tempRotation, tweenTime, this.OnFinsih);
            return;
        }

        // This end step also runs after PlayOnAniPath, which never started a capture.
        filepath = mCaptureFromCamera.LastFilePath;
        mCaptureFromCamera.StopCapture(false,false,false);
        mCameraVideoState.Value = CameraRecordingType.Idle;
        mOnFinish();
    }


    /// <summary>
    /// 开始自由相机视频录制
    /// </summary>
    public void StartRecordingFreeCamera(RenderHeads.Media.AVProMovieCapture.CaptureBase.Resolution resolution)
    {
        // 刚好录制完，马上点击录制，录制还没上载完 出现软件卡死的情况  所以加上状态判断
        if (mCameraVideoState.Value != CameraRecordingType.Idle)
        {
            this.SendMsgTipCom(20005, ShowStyleEnum.OnlyPopup);
            return;
        }

        if (mCamera == null)
        {
            mCamera = GetComponent<Camera>();
        }
        // The resolution must be set before StartCapture to apply to this recording.
        mCaptureFromCamera.CameraRenderResolution = resolution;
        mCaptureFromCamera.StartCapture();
        mCameraVideoState.Value = CameraRecordingType.Recording;
    }

    /// <summary>
    /// Path of the last captured file, read from LastFilePath just before each StopCapture.
    /// StopRecordingFreeCamera copies from it.
    /// </summary>
    public string filepath;
    /// <summary>
    /// 停止自由相机视频录制
    /// </summary>
    public async void StopRecordingFreeCamera()
    {
        // Contains no await, so the whole method runs synchronously on the caller.
        filepath = mCaptureFromCamera.LastFilePath;
        mCaptureFromCamera.StopCapture(false,false,false);

        // An empty or null result is treated as a cancelled dialog and shows tip 20007. Otherwise
        // the capture is copied to the chosen path, overwriting any existing file. If File.Copy
        // throws, the reset to Idle below is not reached.
        string fileSavePath = FileBrowser.Instance.SaveFile("保存视频",Application.persistentDataPath,null,new string[]{"mp4"});
        if (!String.IsNullOrEmpty(fileSavePath))
        {
            File.Copy(filepath, fileSavePath, true);
            this.SendMsgTipCom(20006, ShowStyleEnum.UI);
        }
        else
        {
            this.SendMsgTipCom(20007, ShowStyleEnum.UI);
        }

        // The free-camera flow returns the state to Idle here before another recording can start.
        mCameraVideoState.Value = CameraRecordingType.Idle;
    }

    /// <summary>
    /// 暂停自由相机视频录制
    /// </summary>
    public void PausedRecordingFreeCamera(bool isPause)
    {
        // Free-camera recording has no tweens, so only the capture and the state change here.
        if (isPause)
        {
            mCaptureFromCamera.PauseCapture();
            mCameraVideoState.Value = CameraRecordingType.Pause;
        }
        else
        {
            mCaptureFromCamera.ResumeCapture();
            mCameraVideoState.Value = CameraRecordingType.Recording;
        }
    }

    public IArchitecture GetArchitecture()
    {
        // Links this controller to the UIArch architecture instance.
        return UIArch.Interface;
    }
    
    public void Screenshot(string path)
    {
        // Renders the main camera once into an off-screen 448x264 target, copies the pixels into
        // an RGB24 texture, writes them as PNG to path, then puts back the camera's own target.
        Camera camera = GameGizmos.Instance.MainCamera;

        RenderTexture rt = new RenderTexture(448, 264, 24);
        RenderTexture oriRT = camera.targetTexture;
        camera.targetTexture = rt;
        Texture2D thumbnail = new Texture2D(448, 264, TextureFormat.RGB24, false);
        camera.Render();

        // ReadPixels copies from whichever RenderTexture is active, so rt must be made active
        // after rendering and before reading.
        RenderTexture.active = rt;
        thumbnail.ReadPixels(new Rect(0, 0, 448, 264), 0, 0);
        thumbnail.Apply();

        byte[] bytes = thumbnail.EncodeToPNG();
        System.IO.File.WriteAllBytes(path, bytes);

        // Restoring the original target returns the camera to its normal output for later frames.
        camera.targetTexture = oriRT;
        GameObject.Destroy(rt);
    }
}
