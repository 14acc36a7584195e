/*
 * Switches between child windows with a row of toggles: toggle i under grop opens child i under
 * rightInterface after closing whichever children are active. Opening this window hides the rename
 * field and shows the project name. When the toggle list is empty, it also collects the toggles
 * and children. It then selects the toggle given by information[0], or the first toggle. It passes
 * its information on to the child it opens, and lets the user rename the project and save the
 * change.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using UnityEngine.Events;
using System;



namespace MainInterfaceUI {
    /// <summary>
    ///     场景数据管理
    ///     项目界面与场景界面的切换界面管理
    /// </summary>
    public class UI_ScenarioManagementInterface : UI_Window {
        //场景场景界面集合物体
        public GameObject grop;
        public GameObject rightInterface;

        //界面选择
        public List<Toggle> allToggle;
        public List<UI_ChildWindow> childUI;
        public Button returnButton;

        public TMP_InputField changeProjectName;
        public TMP_Text projectNowName;
        public Button editorProjectName;
        protected override void WhenClosedWindow() {
        }
        private void SetProjectName() {
            projectNowName.text = DataSave.projectName + "管理系统";
        }

        protected override void WhenOpenedWindow() {//窗口打开
            changeProjectName.gameObject.SetActive(false);
            SetProjectName();
            // Collecting and wiring run only while the toggle list is empty, so they happen once
            // unless the list is cleared.
            if (allToggle == null || allToggle.Count < 1) {
                GetGrop();
            }
            if (allToggle != null && allToggle.Count > 1) {
                // Setting isOn to its current value raises no onValueChanged. Switching each
                // toggle on and off makes the final true assignment a real change that runs its
                // listener. Each true assignment here also opens that toggle's child, which the
                // next one closes.
                for (int i = 0; i < allToggle.Count; i++) {
                    allToggle[i].isOn = true;
                    allToggle[i].isOn = false;
                }

                if (information != null && information.Length > 0) {
                    // information[0] must be a boxed int within the range of toggle indexes.
                    allToggle[(int)information[0]].isOn = true;
                } else {
                    allToggle[0].isOn = true;
                }
            }
            Debug.Log("打开：UI_ScenarioManagementInterface");
        }

        /// <summary>
        /// 获取组件信息
        /// </summary>
        private void GetGrop() {
            if (childUI == null || childUI.Count < 1) {
                for (int i = 0; i < rightInterface.transform.childCount; i++) {
                    if (rightInterface.transform.GetChild(i).GetComponent<UI_ChildWindow>()) {
                        childUI.Add(rightInterface.transform.GetChild(i).GetComponent<UI_ChildWindow>());
                    }
                }
            }
            if (grop != null) {
                for (int i = 0; i < grop.transform.childCount; i++) {
                    if (grop.transform.GetChild(i).GetComponent<Toggle>()) {
                        allToggle.Add(grop.transform.GetChild(i).GetComponent<Toggle>());
                    }
                }
            }

            AddListons();
        }


        /// <summary>
        /// 按点顺序开关界面
        /// </summary>
        /// <param name="isOn"></param>
        /// <param name="i"></param>
        private void OpenInterfaceWindow(bool isOn, int i) {
            if (isOn) {
                CloseInterFace();
                if (childUI?.Count > i) {
                    if (information != null && information.Length > 0) {
                        // The child gets this window's information, or null, before it is
                        // activated and opened, so its WhenOpenedWindow sees what the opener
                        // passed.
                        childUI[i].information = information;
                    } else {
                        childUI[i].information = null;
                    }
                    childUI[i].gameObject.SetActive(true);
                    if (information != null && information.Length > 0) {
                        childUI[i].information = information;
                    }
                    childUI[i].OpenWindow();
                }
            }
        }

        private void CloseInterFace() {
            for (int j = 0; j < childUI.Count; j++) {
                // Only active children are closed, each told through CloseWindow before it is
                // hidden.
                if (childUI[j].gameObject.activeSelf) {
                    childUI[j].CloseWindow();
                    childUI[j].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 对按钮进行监听封装
        /// </summary>
        private void AddListons() {
            for (int j = 0; j < allToggle.Count; j++) {
                // A toggle without a matching child is hidden and gets no listener. The local copy
                // keeps each listener on its own index.
                if (childUI.Count > j) {
                    int i = j;

                    allToggle[i].onValueChanged.AddListener((a =>
                    OpenInterfaceWindow(allToggle[i].isOn, i)
                    ));
                } else {
                    allToggle[j].gameObject.SetActive(false);
                }


            }
        }

        private void OpenEditProjectNameWindow() {
            //打开输入
            changeProjectName.gameObject.SetActive(true);
            changeProjectName.ActivateInputField();
        }

        private void EditProjectName(string projectName) {
            //更改项目名称
            if (projectName != null && projectName.Trim() != "") {
                // A blank entry keeps the old name, and the field is cleared, hidden and saved
                // either way. Here the title is set without the 管理系统 suffix that SetProjectName
                // adds.
                DataSave.projectName = projectName;
                projectNowName.text = DataSave.projectName;
            }
            changeProjectName.text = "";
            changeProjectName.gameObject.SetActive(false);
            LoadDataToDataSave.ins.SaveprojectManagementInterfaceDatas();
        }


        private void Start() {
            returnButton?.onClick.AddListener(() => {
                // The return button switches to the window named ProjectManagementInterface
                // through UI_Control.
                UI_Control.ins.OpenWindow("ProjectManagementInterface");
            });
            editorProjectName.onClick.AddListener(OpenEditProjectNameWindow);
            changeProjectName.onEndEdit.AddListener(EditProjectName);
        }

        private void Update() {

        }
    }
}
