/*
 * Pairs each Toggle under grop with the UI_ChildWindow at the same position under rightInterface
 * and shows only the child window whose toggle was last turned on. The lists and listeners are set
 * up once, by Start or the first opening, whichever finds the lists empty first. Each opening
 * cycles all toggles and then turns the first on, so the first child window is opened again every
 * time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MainInterfaceUI
{
    public class UI_ProjectManagementInterface : UI_Window
    {

        /// <summary>
        /// 按钮群
        /// </summary>
        public GameObject grop;
        /// <summary>
        /// 右部界面
        /// </summary>
        public GameObject rightInterface;

        /// <summary>
        /// 所有按钮
        /// </summary>
        public List<Toggle> allToggle;
        /// <summary>
        /// 所有界面群
        /// </summary>
        public List<UI_ChildWindow> childUI;

        protected override void WhenOpenedWindow()
        {
            // The empty check keeps GetGrop, and the listeners it adds, from running twice once
            // the lists are filled.
            if (allToggle == null || allToggle.Count < 1)
            {
                GetGrop();
            }
            if (allToggle != null && allToggle.Count > 0)
            {
                for (int i = 0; i < allToggle.Count; i++)
                {
                    // Cycling every toggle on and off fires each listener and clears any earlier
                    // selection; with all toggles off, turning the first one on always raises its
                    // change event.
                    allToggle[i].isOn = true;
                    allToggle[i].isOn = false;
                }
                allToggle[0].isOn = true;
            }
            Debug.Log("打开：" + nameof(UI_ProjectManagementInterface));
        }

        /// <summary>
        /// 获取界面物体
        /// </summary>
        private void GetGrop()
        {

            if (childUI == null || childUI.Count < 1)
            {
                for (int i = 0; i < rightInterface.transform.childCount; i++)
                {
                    if (rightInterface.transform.GetChild(i).GetComponent<UI_ChildWindow>())
                    {
                        // Children without a UI_ChildWindow are skipped, so list positions count
                        // only child windows.
                        childUI.Add(rightInterface.transform.GetChild(i).GetComponent<UI_ChildWindow>());
                    }
                }
            }
            if (grop != null)
            {
                for (int i = 0; i < grop.transform.childCount; i++)
                {
                    if (grop.transform.GetChild(i).GetComponent<Toggle>())
                    {
                        allToggle.Add(grop.transform.GetChild(i).GetComponent<Toggle>());
                    }
                }
            }
            AddListons();
        }

        /// <summary>
        /// 用于界面组合
        /// </summary>
        /// <param name="isOn"></param>
        /// <param name="i"></param>
        private void OpenInterfaceWindow(bool isOn, int i)
        {

            // Only the switch to on acts: every active child window is closed, then child i is
            // opened if it exists.
            if (isOn)
            {
                CloseInterFace();
                if (childUI?.Count > i)
                {
                    childUI[i].gameObject.SetActive(true);
                    childUI[i].OpenWindow();
                }
            }
        }

        private void CloseInterFace()
        {

            for (int i = 0; i < childUI.Count; i++)
            {
                // CloseWindow runs before the object is deactivated, and inactive children are
                // skipped.
                if (childUI[i].gameObject.activeSelf)
                {
                    childUI[i].CloseWindow();
                    childUI[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 添加按钮监听
        /// </summary>
        private void AddListons()
        {
            for (int i = 0; i < allToggle.Count; i++)
            {
                // Toggles beyond the number of child windows are hidden and get no listener, e.g.
                // 4 toggles and 3 windows hide the fourth.
                if (childUI.Count > i)
                {
                    allToggle[i].gameObject.SetActive(true);
                    int num = i;
                    allToggle[num].onValueChanged.AddListener((a) => 
                    {
                        OpenInterfaceWindow(allToggle[num].isOn, num);
                    });
                }
                else
                {
                    allToggle[i].gameObject.SetActive(false);
                }
            }
        }

        protected override void WhenClosedWindow()
        {

        }

        // Start is called before the first frame update
        void Start()
        {
            if (allToggle == null || allToggle.Count < 1)
            {
                GetGrop();
            }
        }
    }
}
