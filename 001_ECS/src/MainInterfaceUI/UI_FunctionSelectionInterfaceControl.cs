/*
 * Builds and runs the editor's main function window for the project selected in DataSave, using
 * DataSave.projectIndex for the project and DataSave.interfaIndex for its current interface. On
 * each opening, WhenOpenedWindow calls InitWindows first, which attaches the button and toggle
 * listeners only once. It then resets the option, release and name-edit panels, refreshes the
 * title and opens a child window found below it. In the release flow, the scene toggle fills
 * uiSelect with the project's scene names, ChangeData stores the chosen scene, and the confirm
 * button adds the current interface to the project's used information and saves. Preview loads
 * build scene 1 only when the scene file exists, and the return button reopens the scenario
 * management window with nowPage.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;
using TMPro;

namespace MainInterfaceUI
{
    /// <summary>
    /// 管理界面选择
    /// </summary>
    public class UI_FunctionSelectionInterfaceControl : UI_Window
    {
        /// <summary>
        /// Set on the first InitWindows call so that reopening the window does not add the same
        /// listeners again, which would make one click run a handler several times.
        /// </summary>
        private bool isInit = false;  //用来判断是否初始话过，初始话过的对象做缓存
        public Toggle release;

        public GameObject releaseWindow;

        /// <summary>
        /// Holds the first opening argument and is passed back unchanged by Return; it keeps its
        /// old value when the window opens without arguments.
        /// </summary>
        public object nowPage;
        public Button preview, save, returnButton, returnEditor;
        public TMP_InputField changeProjectName;
        public TMP_Text projectNowName;
        public Button editorProjectName;
        public UI_SelectWindow uiSelect;
        public Toggle selectScene;
        public Button confirmRelease;
        public Toggle switchOption;
        public GameObject optionWindow;

        void Start()
        {

        }

        /// <summary>
        /// 打开发布窗口
        /// </summary>
        private void OpenReleaseWindow(bool isOn)
        {
            // Only the switch-on event does anything here; CloseReleaseWindow hides the window
            // itself and then sets the toggle to false, which arrives here and is ignored.
            if (isOn)
            {
                releaseWindow.SetActive(true);
                // Closes any scene list left from an earlier release attempt so the window starts
                // without it.
                uiSelect.CloseWindow();
            }
        }

        /// <summary>
        /// 切换场景选择界面
        /// </summary>
        private void OpenSelectWindow(bool isOn)
        {
            if (isOn)
            {
                // The null-conditional chain sends a null project entry, a missing UseInformation
                // or a missing scene list to the else branch, which shows a popup instead of an
                // empty list.
                if (DataSave.projectManagementInterfaceDatas[DataSave.projectIndex]?.UseInformation?.scenes!=null)
                {
                    // The names are passed in the order of scenes, so the index that uiSelect
                    // later gives to ChangeData addresses the same entry.
                    uiSelect.OpenSelectWindow("场景选择", DataSave.projectManagementInterfaceDatas[DataSave.projectIndex]?.UseInformation?.scenes.GetName().ToArray());
                }
                else
                {
                    uiSelect.CloseWindow();
                    UI_PopWindowsControl.ins.DoubleSelectionWindow("无场景可用\n请直接发布", null, PopType.custom);
                    Debug.LogError("无场景可用");
                }
            }
        }



        /// <summary>
        /// 发布
        /// </summary>
        void Release()
        {
            // Creates the missing containers on demand, so a project that has never been released
            // gets a UseInformation and an interface list before the add.
            if (DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation == null) 
            {
                DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation = new UseSceneAndInterface();
            }
            if (DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.interfaces ==null)
            {
                DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.interfaces = new System.Collections.Generic.List<InterfaceManagementData>();
            }
            // The same interface object is appended to the list and also set as useInterface;
            // releasing the same interface again appends it a second time.
            DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.interfaces.Add(DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].interfaces[DataSave.interfaIndex]);
            DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.useInterface= DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].interfaces[DataSave.interfaIndex];
            // The data is saved before the window closes.
            LoadDataToDataSave.ins.SaveprojectManagementInterfaceDatas();
            CloseReleaseWindow();
        }

        /// <summary>
        /// 关闭发布窗口
        /// </summary>
        public void CloseReleaseWindow()
        {
            releaseWindow.SetActive(false);
            // Turning the toggle off raises OpenReleaseWindow with false, which does nothing, so
            // the two calls do not loop.
            release.isOn = false;
        }

        /// <summary>
        /// 预览
        /// </summary>
        void Preview()
        {
            // Set before the file check, so it stays set even when the preview is refused.
            DataSave.isReturn = "InterfacePreview";//返回界面名称
            if (DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation?.useScene!=null)
            {
                // The scene name is the project ID and the scene ID joined by an underscore:
                // project 3 with scene 7 gives "3_7". With no scene chosen, the previous SceneName
                // value is kept.
                GlobalConfig.SceneName.Value = DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].ID+"_"+ DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.useScene.ID;
            }

            GlobalConfig.GetPlayMode = PlayMode.Preview;

            // A missing file logs an error and returns before loading, though the play mode has
            // already been switched to Preview.
            if (System.IO.File.Exists(GlobalData._ScenePath + GlobalConfig.SceneName) == false)
            {
                Debug.LogError("文件丢失 无法预览：" + GlobalConfig.SceneName);
                return;
            }
            //切换场景加载
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(1);
        }

        /// <summary>
        /// 保存
        /// </summary>
        void SaveData()
        {
            // Only logs the interface index and the project and interface IDs; nothing is written
            // here.
            Debug.Log("保存成功" + DataSave.interfaIndex+ "(" + DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].ID + "_" + DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].interfaces[DataSave.interfaIndex].ID + ")");
        }

        /// <summary>
        /// 点击退出返回主界面
        /// </summary>
        void Return()
        {
            UI_Control.ins.OpenWindow("ScenarioManagementInterface", nowPage);
        }
        protected override void WhenClosedWindow()
        {
            
        }

        /// <summary>
        /// 设置界面标题
        /// </summary>
        void SetProjectName()
        {
            projectNowName.text = DataSave.projectName + "管理系统";
        }

        /// <summary>
        /// 界面切换时，调用这个函数
        /// </summary>
        protected override void WhenOpenedWindow()
        {
            // Runs before the resets below, so the release listener is already attached when
            // CloseReleaseWindow sets the toggle to false.
            InitWindows();
          
            switchOption.isOn = false;
            optionWindow.SetActive(false);
            CloseReleaseWindow();
            changeProjectName.gameObject.SetActive(false);
            SetProjectName();
            if (information != null && information.Length > 0)
                nowPage = information[0];

            GetComponentInChildren<UI_ChildWindow>().gameObject.SetActive(true);
            GetComponentInChildren<UI_ChildWindow>().OpenWindow();
        }

        /// <summary>
        /// 初始话，绑定事件
        /// </summary>
        private void InitWindows()
        {
            if (!isInit)
            {
                isInit = true;
                release.onValueChanged.AddListener(OpenReleaseWindow);
                returnButton.onClick.AddListener(Return);//监听返回事件
                preview.onClick.AddListener(Preview);
                save.onClick.AddListener(SaveData);
                editorProjectName.onClick.AddListener(OpenEditProjectNameWindow);
                changeProjectName.onEndEdit.AddListener(EditProjectName);
                selectScene.onValueChanged.AddListener(OpenSelectWindow);
                confirmRelease.onClick.AddListener(Release);
                // ChangeData receives the index of the entry the user clicked in the list.
                if (uiSelect!=null)
                {
                    uiSelect.OnButtonClick = ChangeData;
                }
            }
        }

        /// <summary>
        /// 修改场景数据
        /// </summary>
        private void ChangeData(int index)
        {
            // Requires UseInformation.scenes to exist, which OpenSelectWindow checks before
            // showing the list; turning the scene toggle off then calls OpenSelectWindow with
            // false, which does nothing.
            DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.useScene = DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.scenes[index];
            selectScene.isOn = false;
        }


        #region 工程名编辑
        /// <summary>
        /// 打开工程名编辑框
        /// </summary>
        private void OpenEditProjectNameWindow()
        {
            changeProjectName.gameObject.SetActive(true);
            changeProjectName.ActivateInputField();
        }

        /// <summary>
        /// 变更工程名
        /// </summary>
        private void EditProjectName(string projectName)
        {

            // An empty or whitespace-only name is dropped and the old name kept, but the field is
            // cleared and hidden and the data saved either way.
            if (projectName != null && projectName.Trim() != "")
            {
                DataSave.projectName = projectName;
                SetProjectName();
            }
            changeProjectName.text = "";
            changeProjectName.gameObject.SetActive(false);

            LoadDataToDataSave.ins.SaveprojectManagementInterfaceDatas();
        }
        #endregion
    }
}
