/*
 * Wires the window-control buttons of the title bar. Init runs from Awake and is guarded by
 * isInit, so later calls do nothing. It maps each child of buttonsGroup by name and hooks the
 * children named Minimize, FullScreen and Exit to the matching methods. FullScreen alternates
 * between two paths through isF. Both paths call the restore utility and, 0.2 s later, query the
 * UI root scale into GlobalData.UICanvasScale and raise ChangeResolvingPower. Exit shows a message
 * tip before quitting; when mNeedSave is set and GlobalData.isChanged is true, it first shows the
 * save window.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using DG.Tweening;
using UniRx;
using SyvoZo;

namespace MainInterfaceUI
{
    /// <summary>
    /// App 设置按钮类
    /// </summary>
    public class UIAppSettingBtns : MonoBehaviour, IController
    {
        public GameObject buttonsGroup;  //按钮组
        public bool isInit;
        /// <summary>
        /// True means the next FullScreen click goes through Windowing; each Init resets it to
        /// true.
        /// </summary>
        private bool isF = true;
        private Dictionary<string, Button> buttons = new Dictionary<string, Button>();  //按钮

        [SerializeField] private bool mNeedSave;//退出是否需要保存

        private void Awake()
        {
            Init(); //初始化
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            if (isInit == false)
            {
                isF = true;
                if (buttonsGroup != null)
                {
                    for (int i = 0; i < buttonsGroup.transform.childCount; i++)
                    {
                        string name = buttonsGroup.transform.GetChild(i).name;
                        // Child names are the keys, so if two children share a name, the later
                        // Button is kept and an error is logged.
                        if (buttons.ContainsKey(name))
                        {
                            UnityEngine.Debug.LogError("添加过按钮：" + name);
                            buttons[name] = buttonsGroup.transform.GetChild(i).GetComponent<Button>();
                        }
                        else
                        {
                            buttons.Add(name, buttonsGroup.transform.GetChild(i).GetComponent<Button>());
                        }
                    }
                }
                AddListener(); //按钮方法
                isInit = true;
            }
        }

        private void AddListener()
        {
            string name = "Minimize";
            if (buttons.ContainsKey(name))
            {
                buttons[name].onClick.AddListener(Minimize);
            }
            name = "FullScreen";
            if (buttons.ContainsKey(name))
            {
                buttons[name].onClick.AddListener(FullScreen);
            }
            name = "Exit";
            if (buttons.ContainsKey(name))
            {
                // mNeedSave is read once here, so changing it after Init does not switch the Exit
                // handler.
                if (mNeedSave)
                    buttons[name].onClick.AddListener(QuitProjectWithSave);
                else
                    buttons[name].onClick.AddListener(QuitProject);
            }
        }

        /// <summary>
        /// 退出
        /// </summary>
        public void QuitProject()
        {
            // The quit happens only inside the callback handed to SendMsgTipCom, not directly.
            this.SendMsgTipCom(()=>
            {
                Application.Quit();
                Debug.Log("退出");
            }, 20076);
        }

        /// <summary>
        /// 退出
        /// </summary>
        public void QuitProjectWithSave()
        {
            if (GlobalData.isChanged)
            {
                this.SendCommand(new ShowSaveSceneWidowCom
                {
                    OnConfirm = () =>
                    {
                        // Both answers of the save window end the same way: wait 500 ms, then show
                        // the same quit tip as QuitProject.
                        Observable.Timer(TimeSpan.FromMilliseconds(500))
                            .Subscribe(_ =>
                            {
                                this.SendMsgTipCom(()=>
                                {
                                    Application.Quit();
                                    Debug.Log("退出");
                                }, 20076);
                            });
                    },
                    OnCancel = () =>
                    {
                        Observable.Timer(TimeSpan.FromMilliseconds(500))
                            .Subscribe(_ =>
                            {
                                this.SendMsgTipCom(()=>
                                {
                                    Application.Quit();
                                    Debug.Log("退出");
                                }, 20076);
                            });
                    }
                });
            }
            else
            {
                this.SendMsgTipCom(()=>
                {
                    Application.Quit();
                    Debug.Log("退出");
                }, 20076);
            }
        }
        /// <summary>
        /// 最小化
        /// </summary>
        public void Minimize()
        {
            this.GetUtility<AppSettingUtility>().OnClickMinimize();
        }

        /// <summary>
        /// 全屏
        /// </summary>
        public async void FullScreen()
        {
            // True on the first click and on every click after a restore; Windowing then clears
            // it.
            if (isF)  //当第一次点击时进入全屏状态
            {
                Windowing();  //全屏
            }
            else
            {
                // Setting isF back here makes clicks alternate between the two branches.
                isF = true;

                this.GetUtility<AppSettingUtility>().OnClickRestore();

                // The scale is read 0.2 s after the restore call rather than at once, and the new
                // value is broadcast to ChangeResolvingPower listeners.
                Observable.Timer(TimeSpan.FromSeconds(0.2f))
                    .Subscribe(async _ =>
                    {
                        GlobalData.UICanvasScale = await this.SendQuery(new QueryAPI.QueryUIRootScale());
                        EventManager.Instance.TriggerEvent(EventManager.EventEnum.ChangeResolvingPower, GlobalData.UICanvasScale);
                    });
            }
        }

        /// <summary>
        /// 最大化
        /// </summary>
        public async void Windowing()
        {
            isF = false;

            this.GetUtility<AppSettingUtility>().OnClickRestore();

            Observable.Timer(TimeSpan.FromSeconds(0.2f))
                .Subscribe(async _ =>
                {
                    GlobalData.UICanvasScale = await this.SendQuery(new QueryAPI.QueryUIRootScale());
                    EventManager.Instance.TriggerEvent(EventManager.EventEnum.ChangeResolvingPower, GlobalData.UICanvasScale);
                });
        }

        /// <summary>
        /// IController member; the this.GetUtility, SendCommand, SendQuery and SendMsgTipCom calls
        /// above work against the UIArch.Interface architecture returned here.
        /// </summary>
        public IArchitecture GetArchitecture()
        {
            return UIArch.Interface;
        }
    }
}
