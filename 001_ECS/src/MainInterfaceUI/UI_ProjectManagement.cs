/*
 * Shows the saved project list as pages of fixed rows under group, filling each row's text from
 * DataSave.projectManagementInterfaceDatas, and lets the user create, delete, edit and preview
 * projects and pick each project's active scene and interface. Opening the window reloads the
 * data, resets the dialogs and picker toggles, and shows page 1, while page changes reported by
 * uipage re-run ShowUI. Row controls are wired once in Start against row slots, and the handlers
 * turn a slot plus currentNumber into a list index through uipage.GetProjectID or GetFirstItem at
 * click time. Each create, delete or selection change saves the list through LoadDataToDataSave
 * and then calls ChangeInformation(bool), which recomputes the pages and redraws.
 */
using MainInterfaceUI;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using System.IO;

namespace MainInterfaceUI
{
    public class UI_ProjectManagement : UI_ChildWindow
    {
        /// <summary>
        /// 项目数据
        /// </summary>
        public List<ProjectManagementInterfaceData> data
        {
            // Reads the shared list directly, so it reflects every Add or Remove made through
            // DataSave and can be null before anything is loaded or created.
            get => DataSave.projectManagementInterfaceDatas;
        }

        /// <summary>
        /// 简易页面接口
        /// </summary>    
        public UI_PageControl uipage;
        /// <summary>
        /// 脚本预设
        /// </summary>
        public Transform group;
        /// <summary>
        /// 场景与界面选择窗口
        /// </summary>
        public UI_SelectWindow uiSelect;
        /// <summary>
        /// 页数
        /// </summary>
        private int pageCount;
        /// <summary>
        /// 当前页数
        /// </summary>
        private int currentNumber;


        /// <summary>
        /// 创建项目按钮
        /// </summary>
        public Button createProject;
        /// <summary>
        /// 创建确定按钮
        /// </summary>
        public Button createConfirm;
        /// <summary>
        /// 创建退出按钮
        /// </summary>
        public Button createExit;
        /// <summary>
        /// 创建退出按钮(图片)
        /// </summary>
        public Button createExit2;
        /// <summary>
        /// 创建项目提示窗口
        /// </summary>
        public GameObject createProjectWindows;
        /// <summary>
        /// 删除项目确定按钮
        /// </summary>
        public Button deleteConfirm;
        /// <summary>
        /// 删除项目退出按钮
        /// </summary>
        public Button deleteExit;
        /// <summary>
        /// 删除项目提示窗口
        /// </summary>
        public GameObject deleteProjectWindows;
        /// <summary>
        /// 删除项目的索引
        /// </summary>
        public int deleteIndex;

        /// <summary>
        /// 项目名字输入框
        /// </summary>
        public TMP_InputField inpoProjectName;

        /// <summary>
        /// 当前选择的按钮切换
        /// </summary>
        public string currentOptionsButton;
        /// <summary>
        /// 选择窗口的对象
        /// </summary>
        public int childIndex;
        /// <summary>
        /// 总条目
        /// </summary>
        public int totalEntri;

        /// <summary>
        /// 获取简易页面接口
        /// </summary>
        private void GetUIPage()
        {
            // Falls back to the first UI_PageControl among this window's children when none was
            // assigned.
            if (uipage == null)
            {
                uipage = transform.GetComponentInChildren<UI_PageControl>();
            }
        }

        /// <summary>
        /// 关闭时调用
        /// </summary>
        protected override void WhenClosedWindow()
        {

        }
        /// <summary>
        /// 打开时调用
        /// </summary>
        protected override void WhenOpenedWindow()
        {
            // Every opening rebuilds the view from storage and returns to page 1.
            InitWindow();
        }

        /// <summary>
        /// 初始化界面
        /// </summary>
        private void InitWindow()
        {
            // The data is reloaded before totalEntri and pageCount are computed from it;
            // CloseCreateProjectWindows runs after the name check and clears the field and
            // disables confirm in any case.
            GetUIPage();
            LoadData();
            SetCreateButtonActive(inpoProjectName.text);
            CloseCreateProjectWindows();
            CloseDeleteProjectWindows();
            CloseAllSelectToggle();
            // A null list counts as zero entries, so an empty store still yields a page layout.
            int count = DataSave.projectManagementInterfaceDatas?.Count ?? 0;
            totalEntri = count;
            // The page size is the number of row objects under group, so adding or removing rows
            // in the scene changes how many projects a page holds.
            pageCount = uipage.CalculatePageNumbers(totalEntri, group.childCount);
            currentNumber = 1;
            if (uipage != null)
            {
                uipage.UpdatePage(pageCount, currentNumber, totalEntri);
                ShowUI();
            }
        }
        /// <summary>
        /// 关闭所有选择按键
        /// </summary>
        private void CloseAllSelectToggle()
        {
            // Hides the picker and unchecks every row's picker toggles; the onValueChanged calls
            // this causes pass false, which OpenSceneSelectWindow and OpenInterfaceSelectWindow
            // ignore.
            uiSelect.gameObject.SetActive(false);
            for (int i = 0; i < group.childCount; i++)
            {
                // Each row is expected to hold a first child with "ApplicationScenario" and
                // "ApplicationInterface" entries that each contain a Toggle; rows ShowUI hid count too.
                group.GetChild(i).GetChild(0).Find("ApplicationScenario").GetComponentInChildren<Toggle>(true).isOn = false;
                group.GetChild(i).GetChild(0).Find("ApplicationInterface").GetComponentInChildren<Toggle>(true).isOn = false;
            }
        }

        /// <summary>
        /// 展示界面
        /// </summary>
        private void ShowUI()
        {
            List<ProjectManagementInterfaceData> datas = DataSave.projectManagementInterfaceDatas;
            // firstIndex is the list index drawn in row 0, since row i shows datas[firstIndex +
            // i].
            int firstIndex = uipage.GetFirstItem(currentNumber,
                group.childCount);
            int shownNumber = group.childCount;
            totalEntri = datas?.Count ?? 0;
            // On the last page only the remaining entries are drawn: with 5 rows, 12 entries and
            // firstIndex 10, shownNumber becomes 2, so rows 0 and 1 are filled and rows 2 to 4 are
            // hidden.
            if (firstIndex + group.childCount > totalEntri)
            {
                shownNumber = totalEntri - firstIndex;
            }
            for (int i = 0; i < group.childCount; i++)
            {
                if (shownNumber > i)
                {
                    group.GetChild(i).gameObject.SetActive(true);
                    // Only texts under the row's first child are passed, and the overload below
                    // picks the field for each text from its parent object's name.
                    ChangeInformation(datas[firstIndex + i],
                        group.GetChild(i).GetChild(0).GetComponentsInChildren<TMP_Text>());
                    continue;
                }
                group.GetChild(i).gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 修改子物体信息
        /// </summary>
        /// <param name="data"></param>
        /// <param name="t"></param>
        private void ChangeInformation(ProjectManagementInterfaceData data, TMP_Text[] t)
        {
            // Fills one row; each text is matched by its parent object's name, texts under other
            // parent names are left unchanged, and the scene and interface columns also set the
            // interactable state of the Toggle under that same parent.
            if (data == null || t == null)
            {
                return;
            }
            for (int i = 0; i < t.Length; i++)
            {
                if (t[i] != null)
                {
                    switch (t[i].transform.parent.name)
                    {
                        case "ID":
                            t[i].text = data.ID;
                            break;
                        case "Name":
                            t[i].text = data.Name;
                            break;
                        case "CreationTime":
                            t[i].text = data.CreationTime;
                            break;
                        case "EditingTime":
                            t[i].text = data.EditingTime;
                            break;
                        case "ApplicationScenario":
                            // A scene counts as chosen only when useScene exists and its ID is not
                            // blank after trimming; otherwise the column shows "--".
                            if (data?.UseInformation != null)
                            {
                                if (data.UseInformation.useScene != null)
                                {
                                    if (data.UseInformation.useScene?.ID.Trim() != "")
                                    {
                                        t[i].text = data.UseInformation.useScene.Name;
                                    }
                                    else
                                    {
                                        t[i].text = "--";
                                    }
                                }
                                else
                                {
                                    t[i].text = "--";
                                }
                                // The picker toggle is enabled only for two or more entries in
                                // UseInformation.scenes, e.g. 1 gives false and 3 give true, while
                                // the picker itself lists the project's own scenes list.
                                if (data.UseInformation.scenes != null && data.UseInformation.scenes.Count > 0)
                                {
                                    if (data.UseInformation.scenes.Count < 2)
                                    {
                                        (t[i].transform.parent).GetComponentInChildren<Toggle>().interactable = false;
                                    }
                                    else
                                    {
                                        (t[i].transform.parent).GetComponentInChildren<Toggle>().interactable = true;
                                    }
                                }
                                else
                                {
                                    (t[i].transform.parent).GetComponentInChildren<Toggle>().interactable = false;
                                }
                            }
                            else
                            {
                                // Without UseInformation the column shows "--" and its picker
                                // toggle is disabled.
                                t[i].text = "--";
                                (t[i].transform.parent).GetComponentInChildren<Toggle>().interactable = false;
                            }
                            break;
                        case "ApplicationInterface":
                            // Follows the scene column, using useInterface for the label and
                            // UseInformation.interfaces for the two-or-more rule on the toggle.
                            if (data?.UseInformation != null)
                            {
                                if (data.UseInformation.useInterface != null)
                                {
                                    if (data.UseInformation.useInterface?.ID.Trim() != "")
                                    {
                                        t[i].text = data.UseInformation.useInterface.Name;
                                    }
                                    else
                                    {
                                        t[i].text = "--";
                                    }
                                }
                                else
                                {
                                    t[i].text = "--";
                                }
                                if (data.UseInformation.interfaces != null && data.UseInformation.interfaces.Count > 0)
                                {
                                    if (data.UseInformation.interfaces.Count < 2)
                                    {
                                        (t[i].transform.parent).GetComponentInChildren<Toggle>().interactable = false;
                                    }
                                    else
                                    {
                                        (t[i].transform.parent).GetComponentInChildren<Toggle>().interactable = true;
                                    }
                                }
                                else
                                {
                                    (t[i].transform.parent).GetComponentInChildren<Toggle>().interactable = false;
                                }
                            }
                            else
                            {
                                t[i].text = "--";
                                (t[i].transform.parent).GetComponentInChildren<Toggle>().interactable = false;
                            }
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// 添加按钮监听
        /// </summary>
        /// <param name="gp"></param>
        /// <param name="b"></param>
        private void AddButtonListener(int gp, Toggle[] b)
        {
            // Wires one row's action toggles by object name; gp is the row slot, not a list index,
            // and is copied into num so each closure keeps its own slot instead of sharing a loop
            // variable.
            for (int i = 0; i < b.Length; i++)
            {
                switch (b[i].gameObject.name)
                {
                    case "DeleteToggle":
                        {
                            int num = gp;
                            int indexNum = i;
                            b[indexNum].onValueChanged.AddListener((a) =>
                            {
                                // Each toggle acts as a button: the handler runs only on the
                                // switch to on and then sets isOn back to false, which fires the
                                // listener again with false and is ignored.
                                if (b[indexNum].isOn)
                                {
                                    // Only the row slot is stored; OnDestoryProject turns it into
                                    // a list index when the delete is confirmed, using the page
                                    // shown at that moment.
                                    OpenDeleteProjectWindows(b[indexNum].isOn, num);
                                    Debug.Log("点击完毕：" + indexNum + b[indexNum].isOn);
                                    b[indexNum].isOn = false;
                                }
                            });
                        }
                        break;
                    case "EditorToggle":
                        {
                            int num = gp;
                            int indexNum = i;
                            b[indexNum].onValueChanged.AddListener((a) =>
                            {
                                if (b[indexNum].isOn)
                                {
                                    // The list index comes from currentNumber at click time, so
                                    // the same row refers to a different project on each page; it
                                    // is stored in DataSave.projectIndex before the window is
                                    // opened by name.
                                    DataSave.projectIndex = uipage.GetProjectID(currentNumber, group.childCount, num);

                                    UI_Control.ins.OpenWindow("ScenarioManagementInterface");
                                    Debug.Log("点击完毕：" + indexNum + b[indexNum].isOn + " ind " + DataSave.projectIndex);
                                    b[indexNum].isOn = false;
                                }
                            });
                        }
                        break;
                    case "PreviewToggle":
                        {
                            int num = gp;
                            int indexNum = i;
                            b[indexNum].onValueChanged.AddListener((a) =>
                            {
                                if (b[indexNum].isOn)
                                {
                                    // GetScenenID sets projectIndex again from the same inputs, so
                                    // both assignments give the same value.
                                    DataSave.projectIndex = uipage.GetProjectID(currentNumber, group.childCount, num);

                                    PreviewMode(num);
                                    Debug.Log("点击完毕：" + indexNum + b[indexNum].isOn);
                                    b[indexNum].isOn = false;
                                }
                            });
                        }
                        break;
                    default:
                        {
                            // Any other toggle under Buttons only shows a notice popup.
                            b[i].onValueChanged.AddListener(NotOpen);
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// 暂未开放按钮
        /// </summary>
        private void NotOpen(bool isOn)
        {
            if (isOn)
            {
                UI_PopWindowsControl.ins.DoubleSelectionWindow("功能暂未开放", null, PopType.custom);
            }
        }

        /// <summary>
        /// 进入预览模式
        /// </summary>
        public void PreviewMode(int index)
        {
            // GetScenenID also sets DataSave.projectIndex, which the task lookup below relies on.
            GlobalConfig.SceneName.Value = GetScenenID(index);
            DataSave.isReturn = "ProjectPreview";
            Debug.LogError("打开预览：" + index + "  " + GlobalConfig.SceneName?.ToString());
            GlobalConfig.GetPlayMode = PlayMode.Preview;
            // Preview needs a file named after the scene name under GlobalData._ScenePath; a
            // missing file, or a project without both a chosen scene and interface, shows a popup
            // and leaves the current scene loaded.
            if (!File.Exists(GlobalData._ScenePath + GlobalConfig.SceneName?.ToString()))
            {
                Debug.LogError("文件丢失 无法预览：" + GlobalConfig.SceneName?.ToString());
                UI_PopWindowsControl.ins.DoubleSelectionWindow("无场景或无界面，无法预览", null, PopType.custom);
                return;
            }
            ProjectManagementInterfaceData task = DataSave.projectManagementInterfaceDatas[DataSave.projectIndex];
            if (task.UseInformation == null || task.UseInformation.useInterface == null || task.UseInformation.useScene == null)
            {
                UI_PopWindowsControl.ins.DoubleSelectionWindow("无场景或无界面，无法预览", null, PopType.custom);
                return;
            }
            // Reached only after both checks pass; loads build index 1 in Single mode, so the
            // current scenes are unloaded.
            SceneManager.LoadSceneAsync(1, LoadSceneMode.Single);
        }
        /// <summary>
        /// 阅读数据
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private string GetScenenID(int index)
        {
            // Returns null when the project has no UseInformation or no useScene; otherwise the
            // project ID and scene ID joined by an underscore, e.g. "0003" and "S1" give
            // "0003_S1".
            DataSave.projectIndex = uipage.GetProjectID(currentNumber, group.childCount, index);
            if (DataSave.projectManagementInterfaceDatas[DataSave.projectIndex]?.UseInformation?.useScene == null)
            {
                return null;
            }
            return DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].ID + "_" + DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.useScene.ID;
        }

        /// <summary>
        /// 简易页面系统改变页数回调
        /// </summary>
        /// <param name="page">页数</param>
        private void PageTurning(int page)
        {
            // Only the page number changes here; pageCount and the pager display stay as uipage
            // set them.
            currentNumber = page;
            ShowUI();
        }
        /// <summary>
        /// 打开创建项目窗口
        /// </summary>
        private void OpenCreateProjectWindows()
        {
            createProjectWindows.SetActive(true);
        }
        /// <summary>
        /// 关闭创建项目窗口
        /// </summary>
        private void CloseCreateProjectWindows()
        {
            // Closing also clears the typed name and disables confirm, so the dialog reopens
            // empty.
            inpoProjectName.text = "";
            createConfirm.interactable = false;
            createProjectWindows.SetActive(false);
        }
        /// <summary>
        /// 打开删除项目窗口
        /// </summary>
        /// <param name="isOn">判断是否成功选择</param>
        /// <param name="buttonNum">物体脚本索引</param>
        private void OpenDeleteProjectWindows(bool isOn, int buttonNum)
        {
            if (isOn)
            {
                // Remembers the row slot; OnDestoryProject reads it when the confirm button is
                // pressed.
                deleteIndex = buttonNum;
                deleteProjectWindows.SetActive(true);
            }
        }
        /// <summary>
        /// 关闭删除项目窗口
        /// </summary>
        private void CloseDeleteProjectWindows()
        {
            deleteProjectWindows.SetActive(false);
        }
        /// <summary>
        /// 创建一个项目
        /// </summary>
        private void OnCreateProject()
        {
            CreateOneInformation(inpoProjectName.text);
            CloseCreateProjectWindows();
            ChangeInformation(true);
        }
        /// <summary>
        /// 添加删除项目的简易页面系统更新
        /// </summary>
        /// <param name="isAdd">判断是否为创建数据的刷新</param>
        private void ChangeInformation(bool isAdd)
        {
            // Recomputes pages after a list change: an add jumps to the last page, where the
            // appended entry appears, and a delete or edit keeps the current page unless it no
            // longer exists, e.g. page 3 with only 2 pages left becomes page 2.
            List<ProjectManagementInterfaceData> datas = DataSave.projectManagementInterfaceDatas;
            pageCount = uipage.CalculatePageNumbers(datas.Count, group.childCount);
            if (isAdd)
            {
                //设置页数
                currentNumber = pageCount;
            }
            else
            {
                if (currentNumber > pageCount)
                {
                    currentNumber = pageCount;
                }
            }
            if (uipage != null)
            {
                //改变条目
                uipage.UpdatePage(pageCount, currentNumber, datas.Count);
                ShowUI();
            }
        }
        /// <summary>
        /// 创建单项目
        /// </summary>
        /// <param name="projectName">项目名字</param>
        private void CreateOneInformation(string projectName)
        {
            // The list may still be null if nothing was loaded, so it is created on first use.
            if (DataSave.projectManagementInterfaceDatas == null)
            {
                DataSave.projectManagementInterfaceDatas = new List<ProjectManagementInterfaceData>();
            }
            List<ProjectManagementInterfaceData> datas = DataSave.projectManagementInterfaceDatas;
            int indexID = 0;
            // The new ID continues from the last entry's ID, not the largest: if GetID returns 7
            // for the last entry the new ID is "0008", and an empty list gives "0001".
            if (datas.Count > 0)
            {
                indexID = DataSave.GetID(datas[datas.Count - 1].ID);
            }
            // A negative result from GetID stops creation with an error log and nothing saved.
            if (indexID < 0)
            {
                Debug.LogError("创建出现问题，无法创建:" + datas.Count);
                return;
            }
            // Pads to at least four digits, so 12 becomes "0012" and 12345 stays "12345".
            string newId = (indexID + 1).ToString("0000");
            DataSave.projectManagementInterfaceDatas.Add(new ProjectManagementInterfaceData(newId, projectName, DateTime.Now.ToString()));
            // datas is the same list object, so after Add its last index is the new project, whose
            // EditingTime is set to the current time as well.
            DataSave.projectManagementInterfaceDatas[datas.Count - 1].EditingTime = DateTime.Now.ToString();
            Debug.LogError("创建完毕 此处重写 数据Json文件");
            // The whole list is written before the view is refreshed.
            LoadDataToDataSave.ins.SaveprojectManagementInterfaceDatas();
            ChangeInformation(true);
        }
        /// <summary>
        /// 删除一个项目
        /// </summary>
        private void OnDestoryProject()
        {
            // Turns the stored row slot into a list index on the current page: firstIndex 10 and
            // slot 2 give entry 12.
            int index = uipage.GetFirstItem(currentNumber, group.childCount) + deleteIndex;
            List<ProjectManagementInterfaceData> datas = DataSave.projectManagementInterfaceDatas;
            // Remove deletes the first element equal to that entry.
            datas.Remove(datas[index]);
            Debug.LogError("此处重新Json数据");
            LoadDataToDataSave.ins.SaveprojectManagementInterfaceDatas();
            ChangeInformation(false);
            CloseDeleteProjectWindows();
        }

        /// <summary>
        /// 读取数据
        /// </summary>
        private void LoadData()
        {
            // Fills DataSave.projectManagementInterfaceDatas through LoadDataToDataSave.
            LoadDataToDataSave.ins.LoadprojectManagementInterfaceDatas();
        }

        // Start is called before the first frame update
        void Start()
        {
            // Everything is wired once here; the row listeners keep only slot indexes, so they
            // stay usable after page turns and list changes.
            if (uipage != null)
            {
                uipage.onPageChange = PageTurning;
            }
            if (uiSelect != null)
            {
                uiSelect.OnButtonClick = ChangeData;
            }
            createProject?.onClick.AddListener(OpenCreateProjectWindows);
            createExit?.onClick.AddListener(CloseCreateProjectWindows);
            createExit2?.onClick.AddListener(CloseCreateProjectWindows);
            createConfirm?.onClick.AddListener(OnCreateProject);
            deleteConfirm?.onClick.AddListener(OnDestoryProject);
            deleteExit?.onClick.AddListener(CloseDeleteProjectWindows);
            // The confirm button is checked again when editing ends, not on every keystroke.
            inpoProjectName.onEndEdit.AddListener(SetCreateButtonActive);
            SetCreateButtonActive(inpoProjectName.text);
            for (int i = 0; i < group.childCount; i++)
            {
                AddButtonListener(i, group.GetChild(i).GetChild(0).Find("Buttons").GetComponentsInChildren<Toggle>(true));
            }

            for (int i = 0; i < group.childCount; i++)
            {
                Toggle sceneToggle = group.GetChild(i).GetChild(0).Find("ApplicationScenario").GetComponentInChildren<Toggle>(true);
                // childNum is a copy made per iteration, so both closures of a row keep that row's
                // slot.
                int childNum = i;
                sceneToggle.onValueChanged.AddListener((a) =>
                {
                    OpenSceneSelectWindow(sceneToggle.isOn, childNum);
                });
                Toggle interfaceToggle = group.GetChild(i).GetChild(0).Find("ApplicationInterface").GetComponentInChildren<Toggle>(true);
                interfaceToggle.onValueChanged.AddListener((a) =>
                {
                    OpenInterfaceSelectWindow(interfaceToggle.isOn, childNum);
                });

            }
        }
        /// <summary>
        /// 打开场景选择窗口
        /// </summary>
        /// <param name="isOn"></param>
        /// <param name="index"></param>
        private void OpenSceneSelectWindow(bool isOn, int index)
        {
            // currentOptionsButton and childIndex record which column and row opened the picker,
            // and ChangeData reads them when an entry is chosen, so they are set before the picker
            // opens.
            if (isOn)
            {
                currentOptionsButton = "ApplicationScenario";
                uiSelect.ShowSliderInformation = group.GetChild(index).GetChild(0).Find(currentOptionsButton).gameObject;
                int pindex = uipage.GetProjectID(currentNumber, group.childCount, index);
                if (data.Count < pindex)
                {
                    Debug.LogError("场景选择窗口不存在");
                    return;
                }
                // The names come from the project's scenes list, and ChangeData applies the picked
                // index directly to that list.
                List<ScenarioManagementData> scenes = data[pindex]?.scenes;
                childIndex = index;
                uiSelect.OpenSelectWindow("场景名称", DictionaryToList.GetName(scenes).ToArray());
                // The picker is moved to the SelectPos child of the clicked column so it appears
                // next to that row.
                uiSelect.transform.position = group.GetChild(index).GetChild(0).Find(currentOptionsButton + "/SelectPos").position;
            }
        }
        /// <summary>
        /// 打开界面选择窗口
        /// </summary>
        /// <param name="isOn"></param>
        /// <param name="index"></param>
        private void OpenInterfaceSelectWindow(bool isOn, int index)
        {
            if (isOn)
            {
                currentOptionsButton = "ApplicationInterface";
                childIndex = index;
                uiSelect.ShowSliderInformation = group.GetChild(index).GetChild(0).Find(currentOptionsButton).gameObject;
                int pindex = uipage.GetProjectID(currentNumber, group.childCount, index);
                // Unlike the scene picker, this also stores the index in DataSave.projectIndex.
                DataSave.projectIndex = pindex;
                if (data.Count < pindex)
                {
                    Debug.LogError("界面选择窗口不存在");
                    return;
                }
                List<InterfaceManagementData> interfaces = data[pindex]?.interfaces;
                uiSelect.OpenSelectWindow("界面名称", DictionaryToList.GetName(interfaces).ToArray());
                uiSelect.transform.position = group.GetChild(index).GetChild(0).Find(currentOptionsButton + "/SelectPos").position;
            }
        }
        /// <summary>
        /// 修改Json数据
        /// </summary>
        /// <param name="index">值</param>
        private void ChangeData(int index)
        {
            // index is the position picked in the selection window and is applied to the project's
            // scenes or interfaces list, depending on which column opened it.
            List<ProjectManagementInterfaceData> alls = DataSave.projectManagementInterfaceDatas;
            // Maps the slot whose picker was opened to a data index on the current page.
            int indeX = uipage.GetProjectID(currentNumber, group.childCount, childIndex);
            switch (currentOptionsButton)
            {
                case "ApplicationScenario":
                    alls[indeX].UseInformation.useScene = alls[indeX].scenes[index];
                    break;
                case "ApplicationInterface":
                    alls[indeX].UseInformation.useInterface = alls[indeX].interfaces[index];
                    break;
            }
            // After saving, ChangeInformation(false) redraws the current page so the new label
            // appears.
            LoadDataToDataSave.ins.SaveprojectManagementInterfaceDatas();
            ChangeInformation(false);
        }
        /// <summary>
        /// 确定按钮是否可选
        /// </summary>
        /// <param name="value"></param>
        private void SetCreateButtonActive(string value)
        {
            // Names made only of whitespace leave confirm disabled: "  " gives false, " A " gives
            // true.
            createConfirm.interactable = value != null && value.Trim() != "";
        }
        private void Update()
        {
            // Holding Left Ctrl and pressing P adds 100 test projects.
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.P))
            {
                TestData();
            }
        }
        /// <summary>
        /// 模拟批量创建项目
        /// </summary>
        private void TestData()
        {
            if (DataSave.projectManagementInterfaceDatas == null)
            {
                DataSave.projectManagementInterfaceDatas = new List<ProjectManagementInterfaceData>();
            }
            // Each CreateOneInformation call saves the whole list and redraws, so this writes
            // storage up to 100 times.
            for (int i = 0; i < 100; i++)
            {
                CreateOneInformation("测试项目_" + i);
                ChangeInformation(true);
            }
        }
    }
}
