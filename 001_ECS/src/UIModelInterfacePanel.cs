/*
 * Main editing panel. It wires global events, the scene-name display, the global colour picker and
 * the two collapsible side windows, and switches the layout between edit mode and path-edit mode.
 * OnEnter runs OnInit once, gives the scene a default name if it has none, and subscribes the
 * colour picker to the appearance system. That colour subscription lives in mColorDisposable and
 * is cleared on OnPause and OnExit, so each entry subscribes again without stacking.
 * OnPlayModeChangeEvent, driven by the two mode toggles found in OnInit, sends the mode command,
 * rearranges the views, clears the selection, restores both side windows to open and closes
 * popups.
 */
using ComsAPI;
using DG.Tweening;
using ECS;
using MainInterfaceUI;
using System;
using System.Collections.Generic;

using UniRx;
using UnityEngine;
using UnityEngine.UI;
using QueryAPI;
using TMPro;
using EditorMode.UI.Tools;
using SyvoZo;
using UI.UIEvents;
using UI.Panels;

/// <summary>
/// 模型编辑界面Pannel
/// </summary>
public partial class UIModelInterfacePanel : BasePanel, IController
{
    /// <summary>
    /// This guards OnInit so that the toggle subscriptions are made once even though OnEnter may
    /// run many times.
    /// </summary>
    private bool mIsInit = false;

    [SerializeField] private DevInfoView devInfoView;
    [SerializeField] private GameObject pathInfoView;
    [SerializeField] private ViewWinTool viewWinTool;
    [SerializeField] private ToggleGroupControl toggleGroupControl;
    [SerializeField] private UI_RightClickPopUpWindow uiRightClickPopUpWindow;

    [SerializeField] private TextMeshProUGUI targetSceneNameText;
    [SerializeField] private RectTransform topTitleObj;
    [SerializeField] private TitleBtnGroup titleBtnGroup;
    [SerializeField] private Button playAllPathEnableMaskBtn;

    [SerializeField] private RectTransform mLeftWindowParent;
    [SerializeField] private ChouTiBtnClick mLeftClickChouBtn;
    /// <summary>
    /// When a side window's sequence plays forward, the window collapses. The matching boolean is
    /// true while the window is open, and RewindAnim resets both to that state.
    /// </summary>
    private Sequence mLeftWindowParentTweener;
    private bool mLeftWindowOpen = true;

    [SerializeField] private RectTransform mRightWindowParent;
    [SerializeField] private ChouTiBtnClick mRightClickChouBtn;
    private Sequence mRightWindowParentTweener;
    private bool mRightWindowOpen = true;

    /// <summary>
    /// This holds the global-colour subscription made in OnEnter. It is cleared, not disposed, so
    /// it can be reused on the next entry.
    /// </summary>
    private CompositeDisposable mColorDisposable = new CompositeDisposable();

    [SerializeField] private global::UI.Panels.UIModelInterfacePanel.GuideController mGuideController;
    /// <summary>
    /// While this PlayerPrefs key is absent, the guide is still unseen.
    /// </summary>
    private const string GuideFlagKey = "saner zhiHua guide key";

    private void Start()
    {
        //注册事件
        Singleton<EventManager>.Instance.Register(EventManager.EventEnum.OpenThePropertyUI, OpenThePropertyUIEvent);
        Singleton<EventManager>.Instance.Register(EventManager.EventEnum.CloseThePropertyUI, CloseThePropertyUIEvent);

        //显示场景名称
        GlobalConfig.SceneName.Subscribe(str =>
        {
            targetSceneNameText.text = str;

        }).AddTo(this);

        //绑定事件 保存工程
        Singleton<EventManager>.Instance.Register(EventManager.EventEnum.SaveTheProject, (e) =>
        {
            // The save request is ignored unless the query reports editor play mode.
            if (this.SendQuery(new QueryPlayMode()).Result == PlayMode.Editor)
            {
                this.SendCommand(new ShowSaveSceneWidowCom());
            }
        });

        //分为对动画的处理
        InitAnim();



        this.RegisterEvent<UpdateModelIFPanelTitleStr>(callback =>
        {
            targetSceneNameText.text = callback.Title;
        });

        this.RegisterEvent<OnPlayAllPathStartEvent>(_ =>
        {
        });

        this.RegisterEvent<OnSimPathOrCameraPathEditorEvent>(a =>
        {
            //暂时禁用场景 切换视角功能
            if (a.IsOn)
            {
                // While path editing is on, a mask button covers the view-switching controls, and
                // clicking it shows tip 20049. Listeners are removed before adding one, so
                // repeated events do not stack handlers.
                playAllPathEnableMaskBtn.Show();
                playAllPathEnableMaskBtn.onClick.RemoveAllListeners();
                playAllPathEnableMaskBtn.onClick.AddListener(() => {
                    this.SendMsgTipCom(20049, ShowStyleEnum.Cover);
                });
            }
            else
            {
                playAllPathEnableMaskBtn.Hide();
                playAllPathEnableMaskBtn.onClick.RemoveAllListeners();
            }

        });

        titleBtnGroup.ColorPickerTrigger.RegisterSelectEvent((color) =>
        {
            titleBtnGroup.ColorPickerTrigger.SetTargetColor(color);
            
            //关闭选色器
            this.GetSystem<UISystem>().PopCurPopWindow();
            Debug.Log("全局颜色选择:" + color);

            var system=Singleton<Coordinator>.Instance.GetSystem<AppearanceSystem>();
            if (system != null)
            {
                // The previous colour is read before SetTheMainColorOfAllEntity runs, so the
                // history row stores the old and new colours as strings in that order.
                var beforeColor = system.GetTheGlobalColorOfSystem().Value.Copy();
                var rowList = new string[]
                {
                    GlobalMath.TransformColorToString(beforeColor),
                    GlobalMath.TransformColorToString(color)
                };
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.ChangeMainColor, rowList);
                system.SetTheMainColorOfAllEntity(color);
            }
        });
    }

    public override void OnEnter()
    {
        base.OnEnter();

        if (!mIsInit)
        {
            mIsInit = true;
            OnInit();
        }


        // Only an empty name is replaced with "未命名" plus three random digits, so an existing name
        // is kept across re-entries.
        if (string.IsNullOrEmpty(GlobalConfig.SceneName.Value))
        {
            this.SendCommand(new SetGlobalSceneNameCom("未命名" + MathUtil.GetRandomCodeOnlyNum(3)));
        }

        var appearanceSystem = Singleton<Coordinator>.Instance.GetSystem<AppearanceSystem>();
        if (appearanceSystem != null)
        {
            appearanceSystem.GetTheGlobalColorOfSystem().Subscribe((color) =>
            {
                titleBtnGroup.ColorPickerTrigger.SetTargetColor(color);
            }).AddTo(mColorDisposable);
            // The current value is applied at once, so the picker is correct even before the
            // subscription reports a change.
            titleBtnGroup.ColorPickerTrigger.SetTargetColor(appearanceSystem.GetTheGlobalColorOfSystem().Value); ;
        }

        {
            // Half a second after entry, the guide is shown if the flag is absent, and then the
            // flag is stored as 1 so that later entries skip it.
            Observable.Timer(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
            {
                if (!PlayerPrefs.HasKey(GuideFlagKey))
                {
                    this.SendEvent<ModelInterfacePanelShowGuideEvent>();
                    mGuideController.OnShow();
                    PlayerPrefs.SetInt(GuideFlagKey, 1);
                }
            });
        }
    }

    public override void OnPause()
    {
        mColorDisposable.Clear();
    }

    public override void OnExit()
    {
        base.OnExit();
        mColorDisposable.Clear();
    }

    private void OnInit()
    {
        //UI界面初始化
        viewWinTool.OnInit();
        toggleGroupControl.OnInit();

        //跟窗口相关的初始化
        uiRightClickPopUpWindow.InitWindows();

        //初始化摄像机当前的显示场景
        var editorToggle = transform.FindComponent_BFS<Toggle>("EditorTog");
        var simpleEditorToggle = transform.FindComponent_BFS<Toggle>("SimPathEditorTog");

        // Only a toggle turning on triggers a switch. 0 selects edit mode and 1 selects path
        // editing, and turning a toggle off is ignored.
        editorToggle.OnValueChangedAsObservable().Where(isOn => isOn).Subscribe(_ => { OnPlayModeChangeEvent(0); }).AddTo(this);
        simpleEditorToggle.OnValueChangedAsObservable().Where(isOn => isOn).Subscribe(_ => { OnPlayModeChangeEvent(1); }).AddTo(this);
    }

    // PLC配置
    public void OnPlcConfigTogValueChange(bool isOn)
    {
        if (isOn)
        {
            this.GetSystem<UISystem>().PushPanel<DataSourcePanel>();
            titleBtnGroup.HideAllAtn();
        }
        else
        {
            // Turning the toggle off pops whichever panel is on top, which is expected to be the
            // DataSourcePanel pushed above.
            this.GetSystem<UISystem>().PopTopPanel();
        }
    }
    /// <summary>
    /// The mode command is sent first. 0 gives the edit layout, and any other value gives the
    /// path-edit layout, which switches to the free camera and disables the title and toggle
    /// buttons.
    /// </summary>
    public void OnPlayModeChangeEvent(int playMode)
    {
        //通知当前模式改变
        this.SendCommand(new PlayModeChangeCom(playMode));

        #region 编辑模式

        //编辑模式 显示小窗口
        if (playMode == 0)
        {
            viewWinTool.EnableSmallView(true);

            toggleGroupControl.SetBtnEnable(true);
            titleBtnGroup.LeftBtnGroupEnable(true);
            devInfoView.Show();
            pathInfoView.Hide();
            targetSceneNameText.text = GlobalConfig.SceneName.Value;
        }
        #endregion

        #region 路径编辑
        else
        {
            targetSceneNameText.text = string.Empty;
            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.RequestSwitchCamera, (int)CameraPosEnum.Free);
            viewWinTool.EnableSmallView(false);

            //编辑路径模式使用右键菜单
            toggleGroupControl.SetBtnEnable(false);
            this.SendEvent(new EnableTitleBtnBarEvent() { IsOn = false });

            this.titleBtnGroup.LeftBtnGroupEnable(false);

            devInfoView.Hide();
            pathInfoView.Show();
        }
        #endregion

        //通知没有选中模型
        Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.TheSelectedEntityNumIsChanged, -1);


        RewindAnim();

        //关闭所有窗口
        Architecture<UIArch>.Interface.GetSystem<UISystem>().PopCurPopWindow();

    }



    //打开右侧可控信息配置窗口
    private void OpenThePropertyUIEvent(object entity)
    {
        // The Unity null check also catches a destroyed view. A non-Entity argument reaches
        // OpenPropertyView as null.
        if (!devInfoView || entity == null)
        {
            return;
        }
        devInfoView.OpenPropertyView((entity as Entity));

    }

    //关闭右侧可控信息配置窗口
    private void CloseThePropertyUIEvent(object entity)
    {
        devInfoView.ClearPropertyView();

    }


    #region 收缩按钮事件

    /// <summary>
    /// 左侧按钮事件
    /// </summary>
    public void OnClickShouSuoBtn()
    {

        // Clicks are ignored while the sequence is still playing, so the open flag cannot drift
        // away from the window's real position.
        if (mLeftWindowParentTweener.IsPlaying())
        {
            return;
        }

        if (mLeftWindowOpen)
        {
            mLeftWindowParentTweener.PlayForward();
            mLeftWindowOpen = false;
        }
        else
        {
            mLeftWindowParentTweener.PlayBackwards();
            mLeftWindowOpen = true;
        }
    }

    /// <summary>
    /// 右侧按钮事件
    /// </summary>
    public void OnClickShouSuoBtn_Right()
    {

        // This works like the left button, but on the right window's sequence and flag.
        if (mRightWindowParentTweener.IsPlaying())
        {
            return;
        }


        if (mRightWindowOpen)
        {
            mRightWindowParentTweener.PlayForward();
            mRightWindowOpen = false;
        }
        else
        {
            mRightWindowParentTweener.PlayBackwards();
            mRightWindowOpen = true;
        }
    }

    void ClickOpenEvent()
    {
        if (!System.IO.Directory.Exists(GlobalData._ScenePath))
        {
            System.IO.Directory.CreateDirectory(GlobalData._ScenePath);
        }

        string _scenesPath = string.Empty;


        // Any file type is allowed here, starting in the scene folder without its trailing
        // separator. Unlike the menu's open action, a successful read does not record
        // currentFilePath.
        _scenesPath = OpenFileByWin32.OpenFile(OpenFileByWin32.EFileType.all, "选择文件", GlobalData._ScenePath.Remove(GlobalData._ScenePath.Length - 1, 1).Replace('/', '\\'));

        
        if (string.IsNullOrEmpty(_scenesPath))
        {
            return;
        }
        Singleton<BinaryFileManager>.Instance.CreateTheNewScene(GlobalConfig.SceneName.Value = "未命名" + MathUtil.GetRandomCodeOnlyNum(3));


        if (!Singleton<BinaryFileManager>.Instance.ReadTheScenesDataByBin(_scenesPath))
        {

            this.SendMsgTipCom(20056, ShowStyleEnum.Cover);

            return;
        }
    }
    #endregion

    #region

    private void RewindAnim()
    {
        // Rewind(true) puts each sequence back at its start, which is the open position, so the
        // flags are reset to true to match.
        mLeftWindowParentTweener.Rewind(true);
        mLeftWindowOpen = true;

        mRightWindowParentTweener.Rewind(true);
        mRightWindowOpen = true;

        mLeftClickChouBtn.Rewind();
        mRightClickChouBtn.Rewind();
    }
    #endregion

    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }
}
