/*
 * Lists the current project's scenes
 * (DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].interfaces) one page at a time
 * in a fixed set of slot objects under group, and lets the user create, delete, edit and apply
 * scenes. Each opening of the window runs Initialization, which binds data to the project's list,
 * wires the slot buttons once, picks the start page and draws it. ShowUI fills the slots for
 * nowPage, while StartPage also pushes the page count to uiPage. Create and delete call both, but
 * a page turn calls only ShowUI. Each create, delete or apply is written back through
 * LoadDataToDataSave.ins.SaveprojectManagementInterfaceDatas.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MainInterfaceUI
{
    public class UI_InterfaceManagementInt : UI_ChildWindow
    {
        public UI_PageControl uiPage;
        public UI_SelectWindow uiSelect;
        public Texture2D defSp; //默认图片

        public Transform group;
        /// <summary>
        /// After GetData runs, this is the same list object as the current project's interfaces, so
        /// adding to it changes DataSave directly.
        /// </summary>
        List<InterfaceManagementData> data = null;//初始化界面数据

        public int nowPage;   //当前页数
        public int pageCount;  //总页数
        public int totalEntri = 0;//总条数

        /// <summary>
        /// Keeps InitButton from adding listeners again on later openings; repeated listeners would
        /// run each click handler more than once.
        /// </summary>
        bool isInit = false;

        public Button create; //创建按钮

        public TMP_InputField searchField;  //搜索输入框
        public Button search;    //搜索按钮

        public Toggle sort;  //排序按钮

        public GameObject createInterfaceWindows;   //新建项目界面
        public TMP_InputField inpoInterfaceName;    //输入框
        public Button createConfirm;   //创建按钮
        public Button createExit;     //退出按钮
        public Button createExit2;     //退出按钮


        private void OpenCreateSceneWindows()
        {
            createInterfaceWindows?.SetActive(true);
        }

        /// <summary>
        /// Resets the dialog by clearing the name and disabling confirm, since
        /// SetCreateButtonActive only re-enables confirm when editing of the field ends.
        /// </summary>
        private void CloseCreateProjectWindows()
        {
            inpoInterfaceName.text=("");
            createConfirm.interactable = false;
            createInterfaceWindows.SetActive(false);
        }
        /// <summary>
        /// Confirm is enabled only for text with a non-whitespace character, so null, "" and "   "
        /// all disable it. It is hooked to onEndEdit, so the state changes when editing ends, not
        /// on each keystroke.
        /// </summary>
        private void SetCreateButtonActive(string value)
        {
            createConfirm.interactable = !(value == null || value.Trim()=="");
        }


        protected override void WhenClosedWindow()
        {
        }
        protected override void WhenOpenedWindow()
        {
            Debug.Log("打开 界面管理");

            Initialization();

        }
        /// <summary>
        /// Called by uiPage when the page changes; it redraws the slots only and leaves the pager
        /// as it is.
        /// </summary>
        private void PageTurning(int page)
        {
            nowPage = page;
            ShowUI();
        }
        private void Initialization()
        {
            LoadData();
            InitButton();

            // When the window is opened with at least three information values, the third is cast
            // to int and shown as the start page; otherwise page 1 is shown.
            if (information != null && information.Length > 2)
            {
                nowPage = (int)information[2];
            }
            else
            {
                nowPage = 1;
            }

            // ShowUI must run first because it sets totalEntri, which StartPage hands to uiPage.
            ShowUI();
            StartPage();
        }
        private void ShowUI()
        {
            if (data == null)
            {
                totalEntri = 0;   //总条数
            }
            else
            {
                totalEntri = data.Count;   //总条数
            }

            // Slot i shows entry firstIndex + i. For example, with firstIndex 10, 12 entries and 5
            // slots, slots 0–1 show entries 10 and 11, and slots 2–4 are hidden.
            int firstIndex = uiPage.GetFirstItem(nowPage, group.childCount) ;   //获取第一个Item下标

            pageCount = uiPage.CalculatePageNumbers(totalEntri,group.childCount);   //计算总页数

            // The select window is hidden on every redraw.
            uiSelect.gameObject.SetActive(false);

            for (int i = 0; i < group.childCount; i++)
            {
                if (firstIndex + i < totalEntri)
                {
                    group.GetChild(i).gameObject.SetActive(true);
                    SetInformation(group.GetChild(i), data[firstIndex + i]);


                    // The Apply holder stays visible only when DictionaryToList.GetUseIndex finds
                    // the entry (see IsApply).
                    group.GetChild(i).Find("Buttons/Apply").gameObject.SetActive(IsApply(firstIndex+i));


                    // The holder may have just been hidden above, so its button is looked up hidden too.
                    Button button = group.GetChild(i).Find("Buttons/Apply").GetComponentInChildren<Button>(true);
                    // The button is shown only if this entry's ID is among the IDs of
                    // UseInformation.interfaces. It then reads 使用 and is clickable, or reads 已使用
                    // and is disabled when the entry is already the project's useInterface.
                    if (DataSave.projectManagementInterfaceDatas[DataSave.projectIndex]?.UseInformation?.interfaces != null&&(DictionaryToList.GetID(DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.interfaces).IndexOf(DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].interfaces[firstIndex + i].ID)) >= 0)
                    {
                        button.gameObject.SetActive(true);
                        if (DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].interfaces[firstIndex + i].ID != DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.useInterface?.ID)
                        {
                            button.interactable = true;
                            button.GetComponentInChildren<TMP_Text>().text = "使用";
                        }
                        else
                        {
                            button.interactable = false;
                            button.GetComponentInChildren<TMP_Text>().text = "已使用";
                        }
                    }
                    else
                    {
                        button.interactable = false;
                        button.gameObject.SetActive(false);
                    }
                }
                else
                {
                    group.GetChild(i).gameObject.SetActive(false);
                }

            }
        }

        /// <summary>
        /// True when GetUseIndex, called with false, returns a non-negative index for the entry at
        /// list position i.
        /// </summary>
        private bool IsApply(int i)
        {
            if (DictionaryToList.GetUseIndex(DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].interfaces[i],false)<0)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Recomputes the page count from totalEntri and the slot count, then passes page count,
        /// current page and total to uiPage. Without a pager it does nothing.
        /// </summary>
        private void StartPage()
        {
            if (uiPage != null)
            {
                pageCount = uiPage.CalculatePageNumbers(totalEntri, group.childCount);
                uiPage.UpdatePage(pageCount, nowPage, totalEntri);
            }
        }
        /// <summary>
        /// Labels the slot with the project name, " 场景：" and the scene name. It starts the slot's
        /// LoopThroughImages on the scene's ThumbnailPath when the slot has one.
        /// </summary>
        private void SetInformation(Transform par, InterfaceManagementData interfaceManage)
        {

            par.Find("Name").GetComponentInChildren<TMP_Text>().text =DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].Name+" 场景："+ interfaceManage.Name;
            if (par.GetComponentInChildren<LoopThroughImages>() != null)
            {

                par.GetComponentInChildren<LoopThroughImages>().StartPlayer(interfaceManage.ThumbnailPath);

            }

        }


        /// <summary>
        /// GetInterfaceID stores the chosen list index in DataSave.interfaIndex before the function
        /// selection window opens, and the current page is passed along too.
        /// </summary>
        private void OnClickEditor(int index)
        {

            GetInterfaceID(index);
            UI_Control.ins.OpenWindow("FunctionSelectionInterface", 1, nowPage);
            Debug.LogError("进入编辑模式: " + index + "  ");
        }
        /// <summary>
        /// The button relabelled 删除 only asks for confirmation here; DestroyInterface runs in the
        /// confirm callback.
        /// </summary>
        private void OnClickPreview(int index)
        {
            UI_PopWindowsControl.ins.DoubleSelectionWindow("删除后会丢失编辑数据,\n确定删除", () => DestroyInterface(index), PopType.custom);
            Debug.LogError("进入预览模式(暂时删除): " + index);
        }

        private void DestroyInterface(int index)
        {
            // This call sets DataSave.interfaIndex from the slot, and the next line relies on it.
            GetInterfaceID(index);
            InterfaceManagementData interfaceManagementData = DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].interfaces[DataSave.interfaIndex];
            // A project whose applied scene is deleted is left with no useInterface.
            if (DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation?.useInterface != null && DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.useInterface.ID == interfaceManagementData.ID)
            {
                DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.useInterface = null;
            }

            // The scene is also dropped from UseInformation.interfaces, found by the position of
            // its ID in the list from DictionaryToList.GetID.
            if (DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation?.interfaces!=null)
            {
                int Index= DictionaryToList.GetID(DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.interfaces).IndexOf(interfaceManagementData.ID);
                if (Index >= 0)
                {
                    DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.interfaces.RemoveAt(Index);
                }
                Debug.Log("删除前："+ Index +" ,删除后："+DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.interfaces.Count + "  共删除："+(Index- DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.interfaces.Count));
            }
            else
            {
                Debug.Log("未发现使用界面项目");
            }

            // The entry was captured before removal, so its ID stayed available above; removal is
            // by reference.
            DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].interfaces.Remove(interfaceManagementData);
            LoadDataToDataSave.ins.SaveprojectManagementInterfaceDatas();
            // If the deleted scene was the last one on the last page, StartPage turns back to the new last page.
            ShowUI();
            StartPage();
        }

        /// <summary>
        /// Maps the slot on the current page to a list index through uiPage.GetProjectID and stores
        /// it in DataSave.interfaIndex; callers rely on this side effect. The returned string joins
        /// the project ID and scene ID with an underscore.
        /// </summary>
        private string GetInterfaceID(int index)
        {
            DataSave.interfaIndex = uiPage.GetProjectID(nowPage, group.childCount, index);
            return DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].ID + "_" + DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].interfaces[DataSave.interfaIndex].ID;
        }



        /// <summary>
        /// index is the slot on the current page; the entry used is the one shown in that slot.
        /// </summary>
        private void OnClickApply(int index)
        {
            // Rebinds data to the current project's list before it is indexed.
            GetData();

            if (DataSave.projectManagementInterfaceDatas[DataSave.projectIndex]?.UseInformation != null)
            {
                // When the project has no UseInformation nothing is applied, but the save and
                // redraw still run.
                DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].UseInformation.useInterface = data[uiPage.GetProjectID(nowPage, group.childCount, index)];
            }

            LoadDataToDataSave.ins.SaveprojectManagementInterfaceDatas();

            // Redraws so the Apply labels switch between 使用 and 已使用.
            ShowUI();
            Debug.LogError("使用场景: " + index);
        }

        private void BuildNewInterface()
        {
            Debug.LogError("新建项目");

            string indexString = "0001";
            if (data != null&& data.Count>0)
            {
                // The new ID is one more than the number DataSave.GetID reads from the last
                // entry's ID, padded to four digits, so 12 gives "0013". An empty list starts at
                // "0001". Values of five or more digits are not cut.
                indexString = (DataSave.GetID(data[data.Count - 1].ID) + 1).ToString("0000");
            }

            BuildeDefaultInterface(indexString);
            ShowUI();
            StartPage();
            LoadDataToDataSave.ins.SaveprojectManagementInterfaceDatas();
            // Closing clears the name field, so it must come after BuildeDefaultInterface has read
            // it.
            CloseCreateProjectWindows();
        }
        private void BuildeDefaultInterface(string interfaceID)
        {
            // GetData ensures a list owned by the project, so Add puts the new scene into DataSave
            // before it is saved.
            GetData();
            data.Add(new InterfaceManagementData(interfaceID, inpoInterfaceName.text));
            data[data.Count - 1].projectName = DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].Name;

            // Each new scene's thumbnail folder is the default path plus "InterfaceGreen/".
            data[data.Count - 1].ThumbnailPath = LoadDataToDataSave.defaultPath + "InterfaceGreen/";


            LoadSaveJsonData.CreateFile(null, data[data.Count - 1].ThumbnailPath);

        }

        void GetData()
        {
            data=DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].interfaces;
            if (data == null)
            {
                // A project with no list gets a new empty one, stored on the project and in data
                // alike.
                data = DataSave.projectManagementInterfaceDatas[DataSave.projectIndex].interfaces = new List<InterfaceManagementData>();
            }
        }
       

        private void ChangeSortingMethod()
        {
        }

        private void Search()
        {
        }

        private void LoadData()
        {
            GetData();
        }

        private void Awake()
        {

        }
        private void InitButton()
        {
            if (!isInit)
            {
                isInit = true;
                // Each slot gets a LoopThroughImages on its Image child if it has none, given
                // defSp. Each button under Buttons is bound to the slot's index i.
                for (int i = 0; i < group.childCount; i++)
                {
                    Transform tf = group.GetChild(i);
                    Transform image = tf.Find("Image");
                    if (image != null && image.GetComponent<LoopThroughImages>() == null)
                    {
                        image.gameObject.AddComponent<LoopThroughImages>();
                        image.GetComponent<LoopThroughImages>().defSp = defSp;
                    }



                    Button[] buttons = tf.Find("Buttons")?.GetComponentsInChildren<Button>();
                    if (buttons != null)
                    {
                        for (int j = 0; j < buttons.Length; j++)
                        {
                            AddListener(buttons[j], i);
                        }

                    }

                }
                Debug.Log("初始化");
                if (uiPage != null)
                {
                    // This is an assignment, not +=, so only this handler receives page changes.
                    uiPage.onPageChange = PageTurning;
                }

                inpoInterfaceName.onEndEdit.AddListener(SetCreateButtonActive);
                SetCreateButtonActive(inpoInterfaceName.text);

                create.onClick.AddListener(OpenCreateSceneWindows);   //打开新建界面
                createConfirm.onClick.AddListener(BuildNewInterface);   //创建新项目
                createExit.onClick.AddListener(CloseCreateProjectWindows);   //关闭新建界面
                createExit2.onClick.AddListener(CloseCreateProjectWindows);   //关闭新建界面
            }
            // Runs on every opening, so the create dialog always starts closed and empty.
            CloseCreateProjectWindows();
        }
        public void AddListener(Button b, int index)
        {
            int i = index;
            // Buttons are matched by object name, and others get no listener. The captured value
            // is the slot index, not a list index; handlers map it to an entry using the page that
            // is current at click time.
            switch (b.gameObject.name)
            {
                case "Editor":
                    b.onClick.AddListener(() => OnClickEditor(i)); //编辑按钮
                    break;
                case "Preview":
                    b.GetComponentInChildren<TMP_Text>().text = "删除";
                    b.onClick.AddListener(() => OnClickPreview(i));
                    break;
                case "Apply":
                    b.onClick.AddListener(() => OnClickApply(i));
                    break;
            }
        }
        void Update()
        {

        }
    }
}
