/*
 * Drives the editor's left panel, where each window found under windowsGroup gets a first-level
 * and a second-level button at the same index. InitLeftWindows keys the windows by child order and
 * makes sure both button rows are long enough. It then wires each second-level button to OnClick
 * with its index and styles all buttons from openWin. A click records the new openWin, restyles
 * the buttons, swaps the shown window and then hides the second-level panel through the
 * UI_LeftUIEventOnExit on that group's parent.
 */
using System.Collections.Generic;
using System.Linq;
using MainInterfaceUI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MainInterfaceUI
{
    public class UI_ModeEditorLeftButtonControl : MonoBehaviour
    {
        public Transform buttonLV1;
        public Transform buttonLV2Group;
        public Transform windowsGroup;
        public int openWin;

        /// <summary>
        /// Keys are the child-order indices 0 to n-1, which double as button indices in both rows.
        /// </summary>
        Dictionary<int, UI_ModeEditorLeftWindow> windows = new Dictionary<int, UI_ModeEditorLeftWindow>();

        private void Awake()
        {
        }

        void InitLeftWindows()
        {
            openWin = 0;
            //找窗口
            UI_ModeEditorLeftWindow[] lefts = windowsGroup.GetComponentsInChildren<UI_ModeEditorLeftWindow>();
            if (lefts != null && lefts.Length > 0)
            {
                for (int i = 0; i < lefts.Length; i++)
                {
                    // A key already present, as on a second call, keeps the earlier window and
                    // only logs an error.
                    if (windows.ContainsKey(i))
                        Debug.LogError("界面更换" + i.ToString() + "  " + lefts[i].windowName);
                    else
                    {
                        windows.Add(i, lefts[i]);
                    }
                }

                // Buttons are built first because the styling pass reads button i by child index
                // for every window.
                BuildLeftButton();
                UpdataButtonInformation();
            }
            else
            {
                Debug.LogError("无窗口加载");
            }
        }

        /// <summary>
        /// 根据窗口数量，确保两个按钮组都有对应的按钮
        /// </summary>
        void BuildLeftButton()
        {
            // Missing buttons are cloned from the first child, so each row needs at least one
            // template button, and surplus buttons are kept; 4 windows and 1 existing button give
            // 3 clones.
            if (buttonLV1.childCount < windows.Count)
            {
                //创建lv1的按钮
                int num = windows.Count - buttonLV1.childCount;
                for (int i = 0; i < num; i++)
                {
                    GameObject newButton = GameObject.Instantiate(buttonLV1.GetChild(0).gameObject);
                    newButton.transform.SetParent(buttonLV1);
                    newButton.transform.localPosition = Vector3.zero;
                    newButton.transform.localScale = Vector3.one;
                }
            }

            if (buttonLV2Group.childCount < windows.Count)
            {
                //创建lv2的按钮
                int num = windows.Count - buttonLV2Group.childCount;
                for (int i = 0; i < num; i++)
                {
                    GameObject newButton = GameObject.Instantiate(buttonLV2Group.GetChild(0).gameObject);
                    newButton.transform.SetParent(buttonLV2Group);
                    newButton.transform.localPosition = Vector3.zero;
                    newButton.transform.localScale = Vector3.one;
                }
            }


            // Every second-level child gets a listener, and each call of this method adds another
            // one to the same button.
            for (int i = 0; i < buttonLV2Group.childCount; i++)
            {
                // The copy gives each lambda its own index; capturing the loop variable i directly
                // would hand every button the final value of i.
                int index = i;
                buttonLV2Group.GetChild(i).GetComponent<Button>().onClick.AddListener(() => OnClick(index));
            }
        }

        /// <summary>
        /// Window i is painted onto button i of both rows, with the ON sprite and colors for
        /// openWin and the OFF ones for the rest; each button needs a child named "Icon".
        /// </summary>
        public void UpdataButtonInformation()
        {
            for (int i = 0; i < windows.Count; i++)
            {
                UI_ModeEditorLeftWindow win = windows.ElementAt(i).Value;
                buttonLV2Group.GetChild(i).GetComponentInChildren<TMP_Text>().text = win.windowName;

                //lv1 button
                if (i == openWin)
                {
                    buttonLV1.GetChild(i).Find("Icon").GetComponent<Image>().sprite = win.windowIconON;
                    buttonLV1.GetChild(i).GetComponent<Image>().color = win.OnColor;
                    //lv2 button
                    buttonLV2Group.GetChild(i).Find("Icon").GetComponentInChildren<Image>().sprite = win.windowIconON;
                    buttonLV2Group.GetChild(i).GetComponentInChildren<TMP_Text>().color = win.OnTextColor;
                    buttonLV2Group.GetChild(i).GetComponent<Image>().color = win.OnColor;
                }
                else
                {
                    buttonLV1.GetChild(i).Find("Icon").GetComponent<Image>().sprite = win.windowIconOFF;

                    buttonLV1.GetChild(i).GetComponent<Image>().color = win.OffColor;
                    //lv2 button
                    buttonLV2Group.GetChild(i).Find("Icon").GetComponentInChildren<Image>().sprite = win.windowIconOFF;
                    buttonLV2Group.GetChild(i).GetComponentInChildren<TMP_Text>().color = win.OffTextColor;
                    buttonLV2Group.GetChild(i).GetComponent<Image>().color = win.OffColor;
                }
            }
        }


        public void OnClick(int i)
        {
            openWin = i;
            UpdataButtonInformation();
            OpenWindow(i);
            // Passes no event data, so the hiding depends only on that component's lv2Window
            // reference.
            buttonLV2Group.transform.parent.GetComponent<UI_LeftUIEventOnExit>().OnExit();
        }

        public void OpenWindow(int i)
        {
            if (windows.Count > i)
            {
                // Every active window, the requested one included, is closed and deactivated
                // before the target is activated and opened, so choosing the current window again
                // runs its close and open hooks again.
                foreach (var win in windows)
                {
                    if (win.Value.gameObject.activeSelf)
                    {
                        win.Value.CloseWindow();
                        win.Value.gameObject.SetActive(false);
                    }
                }

                windows.ElementAt(i).Value.gameObject.SetActive(true);
                windows.ElementAt(i).Value.OpenWindow();
            }
            else
            {
                Debug.LogError("超越界面总数：" + i.ToString() + "/" + windows.Count.ToString());
            }
        }
    }
}
