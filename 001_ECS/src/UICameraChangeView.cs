/*
 * Handles the camera buttons. One forwards an integer mode to EventManager as a camera-switch
 * request. The other, once its guard queries pass, either adds a camera-video recording and
 * announces its uid, or opens the free-camera window.
 */
using CameraVideo;
using SyvoZo;
using UI.UIEvents;
using UnityEngine;

/// <summary>
/// 切换摄像机视角的UI界面
/// </summary>
public class UICameraChangeView : MonoBehaviour,IController
{
    [SerializeField]
    private TitleBtnGroup titleBtnGroup;
    public void OnBtnClick(int mode)
    {
        Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.RequestSwitchCamera, mode);
    }

    public async void OnAddCameraBtnClick(int mode)
    {
        // This is sent before the guards, so it fires even when adding is refused.
        this.SendEvent<SetAddCameraRecordTogIsOn>();
        
        // 正在路径编辑模式下
        if (this.SendQuery(new QueryAPI.QueryMotionSimulationSystemHavePathEditor()).Result)
        {
            MsgTipExtends.SendMsgTipCom(this,20049,ShowStyleEnum.Center);
            return;
        }

        // 当前有摄像机录制功能正在播放
        if (!this.SendQuery(new QueryAPI.QueryCameraVideoStateIsAllIdle()).Result)
        {
            MsgTipExtends.SendMsgTipCom(this,20145,ShowStyleEnum.Center);
            return;
        }

        if (!this.SendQuery(new QueryAPI.QueryFreeCameraRecordIsIdle()).Result)
        {
            MsgTipExtends.SendMsgTipCom(this,20050,ShowStyleEnum.Center);
            return;
        }

        // Mode 0 adds a recording directly, mode 1 awaits the free-camera popup, and any other
        // value does nothing.
        if (mode == 0)
        {
            CameraVideoSystem.AddCameraVideoData(out var uid);
            
            this.SendEvent(new WhenAddPathCameraRecordSuccess()
            {
                Uid = uid
            });
        }
        else if (mode==1)
        {
            await this.GetSystem<UISystem>().PushPopWindow<FreeCameraView>();
        }
    }
    
    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }
}
