/*
 * Shows the current project's scenes, read from
 * DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].scenes, in the fixed slots under
 * group, one page at a time through uiPage. Opening the window binds data to that list, wires the
 * slot buttons once, fills the slots and updates the pager. Each slot button keeps its slot number
 * and turns it into a scene index with uiPage.GetProjectID before editing, deleting or marking a
 * scene in use. Changes go straight into the shared DataSave lists and are written with
 * LoadDataToDataSave.ins.SaveprojectManagementInterfaceDatas, and then the slots are redrawn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace MainInterfaceUI {
    //场景管理界面
    public class UI_ScenarioManagementInt : UI_ChildWindow {

        //翻页控制
        public UI_PageControl uiPage;
        public UI_SelectWindow uiSelect;

        public Texture2D defSp;

        public Transform group;

        /// <summary>
        /// Holds the same list object as the project's scenes (see GetData), so adding or removing
        /// through either name changes both.
        /// </summary>
        private List<ScenarioManagementData> data;



        public int nowPage;
        public int pageCount;
        public int totalEntri;

        /// <summary>
        /// Guards InitButton so listeners are added only on the first opening; without it every
        /// opening would stack another copy of each listener.
        /// </summary>
        private bool isInit;//初始化
        //新建项目
        public Button create;

        public TMP_InputField searchField;
        public Button search;
        public Toggle sort;
        ///创建项目///////////////////////////////////
        public GameObject createSceneWindows;
        public TMP_InputField inpoSceneName;
        public Button createConfirm;
        public Button createExit;
        public Button createExit2;
        protected override void WhenClosedWindow() {
        }


        protected override void WhenOpenedWindow() {
            Initialization();
        }

        /// <summary>
        /// 开启界面
        /// 加载数据
        /// 刷新界面数据
        /// </summary>
        private void Initialization() {
            LoadData();
            // The editing time is stamped only when the opener passed information along.
            if (information != null && information.Length > 0) {
                DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].EditingTime = DateTime.Now.ToString();
            }
            InitButton();
            // Each opening starts again at the first page.
            nowPage = 1;
            ShowUI();
            StartPage();
        }

        private void ShowUI() {
            if (data != null) {
                totalEntri = data.Count;
            } else {
                totalEntri = 0;
            }
            int startInd = uiPage.GetFirstItem(nowPage, group.childCount);

            pageCount = uiPage.CalculatePageNumbers(totalEntri, group.childCount);
            // Slot i shows entry startInd + i. For example, with startInd 10, four slots and 12
            // entries, slots 0 and 1 show entries 10 and 11, and slots 2 and 3 are hidden.
            for (int i = 0; i < group.childCount; i++) {
                if (startInd + i < totalEntri) {//可循环数据
                    group.GetChild(i).gameObject.SetActive(true);
                    SetInformation(group.GetChild(i), data[startInd + i]);
                    // The Apply container is visible only when DictionaryToList.GetUseIndex finds
                    // the scene.
                    group.GetChild(i).Find("Buttons/Apply").gameObject.SetActive(IsApply(startInd + i));

                    Button but = group.GetChild(i).Find("Buttons/Apply").GetComponentInChildren<Button>();
                    if ((DataSave.projectManagementInterfaceDatas[DataSave.projectIndex]?.UseInformation?.scenes != null)) {
                        // Indexing scenes with startInd + i matches data because data is that same
                        // list. The button appears only for scenes whose ID is in
                        // UseInformation.scenes. It reads 使用 and is clickable, except for the
                        // current useScene, where it reads 已使用 and is disabled.
                        if (DictionaryToList.GetID(DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.scenes).IndexOf(DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].scenes[startInd + i].ID) >= 0) {//已使用
                            but.gameObject.SetActive(true);
                            if (DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].scenes[startInd + i].ID != DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.useScene?.ID) {
                                but.interactable = true;
                                but.GetComponentInChildren<TMP_Text>().text = "使用";
                            } else {
                                but.interactable = false;
                                but.GetComponentInChildren<TMP_Text>().text = "已使用";
                            }
                        } else {
                            but.interactable = false;
                            but.gameObject.SetActive(false);
                        }

                    } else {
                        but.interactable = false;
                        but.gameObject.SetActive(false);
                    }


                } else {//关闭不可用物品
                    group.GetChild(i).gameObject.SetActive(false);
                }

            }
        }

        private void StartPage() {
            if (uiPage != null) {
                pageCount = uiPage.CalculatePageNumbers(totalEntri, group.childCount);

                uiPage.UpdatePage(pageCount, nowPage, totalEntri);
            }
        }


        private void OpenCreateSceneWindows() {
            createSceneWindows?.SetActive(true);
        }
        private void CloseCreateProjectWindows() {
            inpoSceneName.text = "";
            createConfirm.interactable = false;
            createSceneWindows.SetActive(false);
        }

        private bool IsApply(int i) {
            int index = DictionaryToList.GetUseIndex(DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].scenes[i], false);

            if (index < 0) {
                return false;
            } else {
                return true;
            }
        }




        private void SetInformation(Transform par, ScenarioManagementData scenenManage) {
            par.Find("Name").GetComponentInChildren<TMP_Text>().text = DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].Name + " 场景：" + scenenManage.Name;
            // Each slot's picture is restarted with the scene's thumbnail path, so turning pages
            // swaps the images.
            if (par.GetComponentInChildren<LoopThroughImages>() != null)
                par.GetComponentInChildren<LoopThroughImages>().StartPlayer(scenenManage.ThumbnailPath);
        }

        ///〇〇〇〇〇〇〇按钮操作〇〇〇〇〇〇〇///////////////////////////////
        public void AddListener(Button b, int index) {
            // Copies index into a local so each lambda keeps its own slot number. Buttons are
            // matched by GameObject name. The Preview button is relabelled 删除 and used for
            // deleting, and a button with any other name gets no listener.
            int i = index;
            switch (b.gameObject.name) {
                case "Editor":
                    UnityAction un = () => OnClickEditor(i);
                    b.onClick.AddListener(un);
                    break;
                case "Preview":
                    UnityAction unPre = () => OnClickPreview(i);
                    b.GetComponentInChildren<TMP_Text>().text = "删除";
                    b.onClick.AddListener(unPre);
                    break;
                case "Apply":
                    UnityAction unApp = () => OnClickApply(i);
                    b.onClick.AddListener(unApp);
                    break;
            }

        }


        private void OnClickEditor(int index) {
            // The scene name takes the form "projectID_sceneID", which also names the scene's mode
            // file under GlobalData._ScenePath.
            GlobalConfig.SceneName.Value = GetScenenID(index);
            GlobalConfig.GetPlayMode = PlayMode.Editor;
            //判断文件是否存在 不存在则创建
            if (!File.Exists(GlobalData._ScenePath + GlobalConfig.SceneName)) {
                Debug.LogError("文件丢失 重新生成：" + GlobalConfig.SceneName);
                // A missing file is recreated empty instead of stopping the switch to the editor.
                BuildNewSceneModeFile(GlobalConfig.SceneName.Value);
            }
            DataSave.isReturn = "EditorScene";
            // Loads build index 2 in Single mode, replacing the current scene.
            SceneManager.LoadSceneAsync(2, LoadSceneMode.Single);

            Debug.LogError("进入编辑模式: " + index.ToString() + "  " + GlobalConfig.SceneName);
        }
        private void OnClickPreview(int index) {//删除
            // Destroy runs only when the user confirms the popup.
            UI_PopWindowsControl.ins.DoubleSelectionWindow("删除后会丢失编辑数据,\n确定删除", () => Destroy(index), PopType.custom);
        }
        private string GetInterfaceID(int index) {
            // Sets DataSave.sceneIndex as a side effect; Destroy reads that index right after this
            // call.
            DataSave.sceneIndex = uiPage.GetProjectID(nowPage, group.childCount, index);
            return DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].ID + "_" + DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].scenes[DataSave.sceneIndex].ID;
        }

        private void Destroy(int index) {
            string projectID = GetInterfaceID(index);
            // The scene object is taken before anything is removed, because sceneIndex points into
            // the list that changes below.
            ScenarioManagementData sceneName = DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].scenes[DataSave.sceneIndex];
            //检查数据是否存在 存在则删除 Path
            if ((DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation?.useScene != null) && ((DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.useScene.ID == sceneName.ID))) {
                // A deleted scene cannot stay the project's current scene, so the reference is
                // cleared.
                DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.useScene = null;
            }
            if ((DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.scenes) != null) {
                // The entry in the used list is found by ID, and then the same object is also
                // removed by reference.
                int indexId = DictionaryToList.GetID(DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.scenes).IndexOf(sceneName.ID);
                if (indexId >= 0) {
                    DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.scenes.RemoveAt(indexId);
                }
                Debug.Log("删除前：" + DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.scenes.Count);
                DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.scenes.Remove(sceneName);
                Debug.Log("删除后：" + DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.scenes.Count);

            }
            // Removing from scenes also removes the scene from data, so the redraw below no longer
            // shows it.
            DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].scenes.Remove(sceneName);
            LoadDataToDataSave.ins.SaveprojectManagementInterfaceDatas();
            ShowUI();
            StartPage();
        }
        private string GetScenenID(int index) {
            // Like GetInterfaceID, stores the scene index in DataSave.sceneIndex before building
            // the "projectID_sceneID" name.
            DataSave.sceneIndex = uiPage.GetProjectID(nowPage, group.childCount, index);
            return DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].ID + "_" + DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].scenes[DataSave.sceneIndex].ID;
        }

        private void OnClickApply(int index) {
            // Rebinds data to the project's list, since data is indexed below.
            GetData();
            if ((DataSave.projectManagementInterfaceDatas[DataSave.projectIndex]?.UseInformation != null)) {
                // The slot on the page is turned into the scene's index, as the other buttons do.
                DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.useScene = data[uiPage.GetProjectID(nowPage, group.childCount, index)];
            }
            // Saving and redrawing updates every Apply button's label and state to the new current
            // scene.
            LoadDataToDataSave.ins.SaveprojectManagementInterfaceDatas();
            ShowUI();
            Debug.LogError("使用场景: " + index.ToString());
        }

        /// <summary>
        /// 新建空白场景
        /// </summary>
        private void BuildNewScene() {
            Debug.LogError("新建项目");
            string sceneID = "0001";
            if (data != null && data.Count > 0) {
                // The new ID is one more than DataSave.GetID of the last entry, padded to four
                // digits: if GetID returns 7, the new ID is "0008". With no scenes the ID is
                // "0001".
                sceneID = (DataSave.GetID(data[data.Count - 1].ID) + 1).ToString("0000");
            }
            BuildeDefaultScene(sceneID);
            BuildNewSceneModeFile(DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].ID + "_" + sceneID);

            ShowUI();
            StartPage();
            // The dialog is closed only after BuildeDefaultScene has read the name, because
            // closing clears the input field.
            CloseCreateProjectWindows();
            LoadDataToDataSave.ins.SaveprojectManagementInterfaceDatas();
        }

        private void BuildNewSceneModeFile(string sceneId) {

            //新建文件存储模型组
            try {
                using (FileStream fs = new FileStream(GlobalData._ScenePath + sceneId,
                 FileMode.Create, FileAccess.Write)) {
                    // The file holds the four bytes of the integer 0. FileMode.Create overwrites
                    // any existing file, and a failure is only logged.
                    byte[] buffer = BitConverter.GetBytes(0);
                    fs.Write(buffer, 0, buffer.Length);
                    fs.Close();
                }
            } catch (Exception e) {
                Debug.LogError("创建新场景问题：" + e);
            }
        }

        private void BuildeDefaultScene(string sceneID) {
            GetData();
            string name = inpoSceneName.text;
            // A blank name falls back to the scene ID.
            if (name == null || name.Trim() == "") {
                name = sceneID;
            }
            // Adding to data adds to the project's scenes, which GetData has just bound.
            data.Add(new ScenarioManagementData(sceneID, name));
            //设置默认值
            if (DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation == null) {//项目没有使用信息
                DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation = new UseSceneAndInterface();
            }
            if ((DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.scenes) == null) {//没场景数据
                DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.scenes = new List<ScenarioManagementData>();
            }

            // Every new scene also goes into the used list. When it is the only entry there,
            // data[0], the project's first scene, becomes the current scene.
            DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.scenes.Add(data[data.Count - 1]);
            if (DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.scenes.Count == 1) {
                DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.useScene = data[0];
            }
            //生成初始模型缩略图
            data[data.Count - 1].ThumbnailPath = LoadDataToDataSave.defaultPath + DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].ID + "/Scene/" + sceneID;
            // CreateFile receives the thumbnail path just set, built from defaultPath, the project
            // ID, "/Scene/" and the scene ID.
            LoadSaveJsonData.CreateFile(null, data[data.Count - 1].ThumbnailPath);

        }

        private void GetData() {
            // data and the project's scenes become one list object; a null list is replaced by a
            // new empty one stored back in DataSave.
            data = DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].scenes;
            if (data == null) {
                data = DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].scenes = new List<ScenarioManagementData>();
            }

        }

        void ChangeSortingMethod() {

        }

        void Search() {

        }



        private void LoadData() {
            GetData();
        }

        private void Start() {


        }

        private void SetCreateButtonActive(string value) {
            // Confirm is enabled only for a name that is not blank. Because this runs on
            // onEndEdit, the state changes when editing ends, not on each keystroke.
            createConfirm.interactable = (value != null && value.Trim() != "");
        }


        private void InitButton() {
            if (!isInit) {
                isInit = true;
                //封装按钮操作
                for (int i = 0; i < group.childCount; i++) {
                    Transform sec = group.GetChild(i);
                    Transform channel = sec.Find("Image");
                    // Each slot's Image child gets a LoopThroughImages with defSp as its default,
                    // if it lacks one; SetInformation later finds it to play thumbnails.
                    if (channel != null &&
                        channel.GetComponent<LoopThroughImages>() == null) {
                        channel.gameObject.AddComponent<LoopThroughImages>();
                        channel.GetComponent<LoopThroughImages>().defSp = defSp;
                    }
                    Button[] buts = sec.Find("Buttons")?.GetComponentsInChildren<Button>();
                    if (buts != null) {
                        for (int j = 0; j < buts.Length; j++) {
                            // Buttons are bound to slot number i, not to a scene; the scene is
                            // looked up from the current page when the button is clicked.
                            AddListener(buts[j], i);
                        }
                    }

                }
                Debug.Log("初始化");
                if (uiPage != null) {
                    uiPage.onPageChange = PageTurning;
                }

                //创建项目
                inpoSceneName.onEndEdit.AddListener(SetCreateButtonActive);
                SetCreateButtonActive(inpoSceneName.text);
                create.onClick.AddListener(OpenCreateSceneWindows);
                createConfirm.onClick.AddListener(BuildNewScene);
                createExit.onClick.AddListener(CloseCreateProjectWindows);
                createExit2.onClick.AddListener(CloseCreateProjectWindows);
            }
            // The create dialog is closed and cleared on every opening, not only the first.
            CloseCreateProjectWindows();
        }



        void PageTurning(int page) {
            // Only the slots are redrawn here; the pager is not updated.
            nowPage = page;
            ShowUI();
        }

        private void Update() {
            // Holding Left Control and pressing L runs TestData.
            if (Input.GetKey(KeyCode.LeftControl)) {
                if (Input.GetKeyDown(KeyCode.L)) {
                    TestData();
                }
            }
        }
        void TestData() {
            if (DataSave.projectManagementInterfaceDatas == null) {
                DataSave.projectManagementInterfaceDatas = new List<ProjectManagementInterfaceData>();
            }
            // Adds 100 scenes through BuildNewScene; each is named from the current input or its
            // own ID and saved at once.
            for (int i = 0; i < 100; i++) {
                BuildNewScene();
            }
        }
    }
}
