/*
 * Controls the title-bar button groups, switching between one set of editing buttons and another,
 * and handles the title bar's save, back, exit-path-mode, floor-visibility and play-all clicks.
 * Two registered events keep its state in line with the rest of the UI: path-editing events set
 * whether play-all is allowed, and SetAddCameraRecordTogIsOn sets the AddCamera toggle. Most
 * actions are sent out as commands through UIArch.Interface, after guard queries that show a
 * centered tip when the action is refused.
 */
using System.Collections.Generic;
using System.Linq;
using ECS;
using SyvoZo;
using UI.UIEvents;
using UnityEngine;
using UnityEngine.UI;

public class TitleBtnGroup : MonoBehaviour,  IController //Panel、View上继承IController接口 
{

    [SerializeField] private GameObject leftBtnGroups;
    
    [SerializeField]
    private List<GameObject> editorBtnList;

    [SerializeField] private List<GameObject> pathEditorBtnList;

    /// <summary>
    /// 显示编辑区左侧按钮组的按钮
    /// </summary>
    [SerializeField]
    private GameObject arrowShowBtn;
    
    /// <summary>
    /// Set to false whenever an OnSimPathOrCameraPathEditorEvent reports editing as on, and back to
    /// true when it reports off. OnClickPlayAllPathBtn checks it first.
    /// </summary>
    public bool isCanPlayAllPathAnim = true;

    public ColorPickerTrigger ColorPickerTrigger;
    
    private void Awake()
    {
        this.RegisterEvent<OnSimPathOrCameraPathEditorEvent>(editorEvent =>
        {
            this.isCanPlayAllPathAnim = !editorEvent.IsOn;
        });
        
        this.RegisterEvent<SetAddCameraRecordTogIsOn>(callback =>
        {
            // The toggle is found by the object name "AddCamera". First throws if no button in
            // pathEditorBtnList has that name.
            var addCameraBtn = pathEditorBtnList.First(btn => btn.gameObject.name.Equals("AddCamera"));
            addCameraBtn.TryGetComponent<Toggle>(out var btn);
            btn.isOn = callback.IsOn;
        });
    }


    /// <summary>
    /// 隐藏所有按钮
    /// </summary>
    public void HideAllAtn()
    {
        leftBtnGroups.Hide();
        foreach (var btn in editorBtnList)
        {
            btn.Hide();
        }

        foreach (var btn in pathEditorBtnList)
        {
            btn.Hide();
        }

        // Passing true includes inactive children, so toggles that are hidden right now are also
        // reset.
        foreach (var btn in leftBtnGroups.GetComponentsInChildren<Toggle>(true))
        {
            btn.isOn = false;
        }
        
        arrowShowBtn.Hide();
    }

    /// <summary> 外部调用左侧按钮组是否可用 </summary>
    /// <param name="value">可用/不可用</param>
    public void LeftBtnGroupEnable(bool value)
    {
        // The arrow button is shown for both values.
        arrowShowBtn.Show();
        // true shows the left group and editorBtnList and hides pathEditorBtnList. false does the
        // reverse and also resets the left group's toggles.
        if (value)
        {
            leftBtnGroups.Show();
            foreach (var btn in editorBtnList)
            {
                btn.Show();
            }
            foreach (var btn in pathEditorBtnList)
            {
                btn.Hide();
            }
        }
        else
        {
            leftBtnGroups.Hide();
            foreach (var btn in editorBtnList)
            {
                btn.Hide();
            }

            foreach (var btn in pathEditorBtnList)
            {
                // 确保在显示之前打开的按钮都不显示选中状态
                btn.Show();
                // The play-all button is forced back to its "Normal" look so it does not show as
                // playing when the group appears again.
                if (btn.name.Equals("PlayPathBtn"))
                {
                    var disPlay = ComponentExtends.FindComponent_BFS<Transform>(btn.transform, "Normal");
                    var playing = ComponentExtends.FindComponent_BFS<Transform>(btn.transform, "Select");
                    disPlay.Show();
                    playing.Hide();
                }
            }
            foreach (var btn in leftBtnGroups.GetComponentsInChildren<Toggle>(true))
            {
                btn.isOn = false;
            }
        }
    }


    
    /// <summary>
    /// 退出路径模式
    /// </summary>
    public void OnClickExitPathEditorBtn()
    {
        // Leaving path mode needs both camera-recording queries to report idle. After that,
        // QueryCanExitEditorPathMode decides, and its Msg is shown if leaving is refused.
        if (!this.SendQuery(new QueryAPI.QueryFreeCameraRecordIsIdle()).Result)
        {
            MsgTipExtends.SendMsgTipCom(this,20050,ShowStyleEnum.Center);
            return;
        }
        
        if (!this.SendQuery(new QueryAPI.QueryCameraVideoStateIsAllIdle()).Result)
        {
            MsgTipExtends.SendMsgTipCom(this,20144,ShowStyleEnum.Center);
            return;
        }
        
        var res = this.SendQuery(new QueryAPI.QueryCanExitEditorPathMode()).Result;
        if (res.Result)
        {
            this.SendCommand<ComsAPI.OnClickInterfacePanelModeChangeTogCom>();
            return;
        }
        
        MsgTipExtends.SendMsgTipCom(this, res.Msg,ShowStyleEnum.Center);
    }
    
    

    /// <summary>
    /// 点击保存按钮
    /// </summary>
    public void OnClickSaveBtn()
    {
        // Only Scene play mode opens the save window. Any other mode just logs.
        var playMode = this.SendQuery(new QueryAPI.QueryPlayMode()).Result;
        
        // 保存场景的
        if (playMode == PlayMode.Scene)
        {
            this.SendCommand(new ShowSaveSceneWidowCom());
        }
        // 保存路径的  正常情况不会走到这一步，因为保存路径是默认保存好了的 只有场景编辑模式时才需要打开保存面板
        else
        {
            Debug.Log("路径模式保存");
        }
    }

    /// <summary>
    /// 平面地板物体的显示隐藏切换
    /// </summary>
    /// <param name="isOn"></param>
    public void OnClickActivePlaneTog(bool isOn)
    {
        this.SendCommand(new ComsAPI.SetActiveOfPlaneObjCom(isOn));
    }

    /// <summary>
    /// 播放所有路径
    /// </summary>
    /// <param name="btn"></param>
    public void OnClickPlayAllPathBtn(Button btn)
    {
        if (!isCanPlayAllPathAnim)
        {
            MsgTipExtends.SendMsgTipCom(this,20049,ShowStyleEnum.Center);
            return;
        }
        var normal = ComponentExtends.FindComponent_BFS<Transform>(btn.transform, "Normal");
        var playing = ComponentExtends.FindComponent_BFS<Transform>(btn.transform, "Select");

        // The play state lives only in which child is active. With "Normal" active, a click
        // switches to "Select" and starts play-all. Otherwise it switches back and stops all
        // playback.
        if (normal.gameObject.activeSelf)
        {
            playing.gameObject.Show();
            normal.gameObject.Hide();
            this.SendCommand<ComsAPI.PlayAllPathCom>();
        }
        else
        {
            playing.gameObject.Hide();
            normal.gameObject.Show();
            this.SendCommand<ComsAPI.StopAllPathPlayCom>();
        }
    }

    public void OnClickBackBtn()
    {
        // If there are unsaved changes, the save window is shown first. Both confirm and cancel
        // clear the scene data and pop the panel, so the user leaves either way. With no changes,
        // the view leaves at once.
        if (GlobalData.isChanged)
        {
            this.SendCommand(new ShowSaveSceneWidowCom()
            {
                OnConfirm = () =>
                {
                    BinaryFileManager.Instance.ClearTheSceneDatas();
                    UIArch.Interface.GetSystem<UISystem>().GetPanel<UIModelInterfacePanel>().Pop();
                },
                OnCancel = () =>
                {
                    BinaryFileManager.Instance.ClearTheSceneDatas();
                    UIArch.Interface.GetSystem<UISystem>().GetPanel<UIModelInterfacePanel>().Pop();
                }
            });
        }
        else
        {
            BinaryFileManager.Instance.ClearTheSceneDatas();
            UIArch.Interface.GetSystem<UISystem>().GetPanel<UIModelInterfacePanel>().Pop();
        }
    }

    
    public IArchitecture GetArchitecture()
    {
        // Commands, queries and events from this group go through UIArch.Interface.
        return UIArch.Interface;
    }
    
    
}
