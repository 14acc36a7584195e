using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace MainInterfaceUI
{
    /// <summary>
    /// UI 总体控制器
    /// </summary>
    public class UI_Control : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so it points to whichever instance woke last.
        /// </summary>
        public static UI_Control ins;

        //界面
        private Dictionary<string, UI_Window> uiWindows = new Dictionary<string, UI_Window>();

        /// <summary>
        /// 标题界面
        /// </summary>
        public GameObject title;

        private bool isinit;
        private void Awake()
        {
            ins = this;
        }

        void Start()
        {
            // The UI system that the title's buttons use (its root's scale, its message box), which
            // nothing else opens in this scene: GameGizmos.Start opens it in the ECS editor.
            _ = UIArch.Open();
            // Runs before the windows are collected, so the title buttons work on the first screen
            // shown; a title left unassigned is found among the children there and inits on Awake.
            if (title != null) title.GetComponent<UIAppSettingBtns>().Init();

            InitGetUIWindows();
        }

        /// <summary>
        /// 得到UI窗口
        /// </summary>
        public void InitGetUIWindows()
        {
            if (!isinit)
            {
                for (int i = 0; i < transform.childCount; i++)//取出所有UI 界面
                {
                    string name = transform.GetChild(i).name;
                    UI_Window window = transform.GetChild(i).GetComponent<UI_Window>();
                    if (window != null)
                    {
                        if (uiWindows.ContainsKey(name))
                        {
                            uiWindows[name] = window;
                            Debug.LogWarning("重复添加 覆盖界面:" + name);
                        }
                        else
                            uiWindows.Add(name, window);
                    }
                    else if (title == null)//标题栏
                    {
                        title = transform.GetChild(i).gameObject;
                    }
                }
                isinit = true;

                //根据不同的返回选项 进入 对应的界面
                if (DataSave.isReturn == "ProjectPreview")
                {
                    ProjectPreviewReturn();
                    DataSave.isReturn = "";
                    return;
                }
                else if (DataSave.isReturn == "EditorScene")
                {
                    EditorSceneReturn();
                    DataSave.isReturn = "";
                    return;
                }
                else if (DataSave.isReturn == "InterfacePreview")
                {
                    // Unlike the other two cases this flag is not cleared, so each later init also
                    // returns here.
                    InterfaceReturn();
                    return;
                }
                OpenWindow("LoginInterface");
            }
        }

        /// <summary>
        /// 退出
        /// </summary>
        public void ExitProject()
        {
            UI_PopWindowsControl.ins.DoubleSelectionWindow("确认退出？", () => 
            {
                Application.Quit();
            }, PopType.custom);
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        /// <param name="uiName"></param>
        /// <param name="info"></param>
        public void OpenWindow(string uiName, params object[] info)
        {
            // An unknown name does nothing, and the current screen stays open.
            if (uiWindows.ContainsKey(uiName))
            {
                CloseAllWindows();
                uiWindows[uiName].gameObject.SetActive(true);

                uiWindows[uiName].information = info;
                uiWindows[uiName].OpenWindow(); //界面生命周期方法

                // Each screen decides whether the title bar is shown.
                if (uiWindows[uiName].useTitle)
                {
                    title.SetActive(true);
                }
                else
                {
                    title.SetActive(false);
                }
            }
        }

        //UI返回方法


        /// <summary>
        /// 管理项目预览界面
        /// </summary>
        public void ProjectPreviewReturn()
        {
            OpenWindow("ProjectManagementInterface");
        }

        /// <summary>
        /// 编辑场景界面
        /// </summary>
        public void EditorSceneReturn()
        {
            OpenWindow("ScenarioManagementInterface");
        }

        /// <summary>
        /// 界面预览界面
        /// </summary>
        public void InterfaceReturn()
        {
            OpenWindow("FunctionSelectionInterface");
        }

        /// <summary>
        /// 关闭所有对话框
        /// </summary>
        public void CloseAllWindows()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).gameObject.activeSelf)
                {
                    if (transform.GetChild(i).GetComponent<UI_Window>() != null)
                    {
                        // CloseWindow is called before the object is disabled so the screen can
                        // run its close logic while still active.
                        transform.GetChild(i).GetComponent<UI_Window>().CloseWindow();
                    }
                    transform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }
    }
}
