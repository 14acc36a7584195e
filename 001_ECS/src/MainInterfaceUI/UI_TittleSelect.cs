/*
 * Drives the title bar of a right-side window, shown either as a plain title or as a row of tab
 * buttons. SetSelectWidnwo stores the window ID, wires the close and tab listeners once, and shows
 * a tab for each name, highlighting the one equal to windowName. Tab clicks and the close button
 * both go through UI_ModeEditorRightWindowsControl, found lazily, which is asked to open the named
 * window or close this window ID. selectText and selectButton must line up by index.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MainInterfaceUI
{
    public class UI_TittleSelect : MonoBehaviour
    {
        /// <summary>
        /// 管理窗口管理类
        /// </summary>
        public UI_ModeEditorRightWindowsControl windowControl;

        public List<TMP_Text> selectText = new List<TMP_Text>();

        public List<Button> selectButton = new List<Button>();

        public GameObject toggleGroup;

        public Button closeBT;

        public Color onColor = new Color32(0x00,0xa4,0x3d,0xff);//开启

        public Color offColor = new Color32(0x2a,0x2a,0x2a,0xff);//关闭

        public string windowID;//窗口ID
        /// <summary>
        /// The tab that matched windowName in the last SetSelectWidnwo; clicks on it are ignored.
        /// </summary>
        int openIndex=-1;
        public string windowName;
        
        public TMP_Text windowTitleString;

        bool isInit=false;

        void AddListener()
        {
            // Close asks the controller to close the window with the current windowID.
            closeBT.onClick.AddListener(()=>{
                GetUI_ModeEditorRightWindowsControl();
                windowControl.CloseWindow(windowID);
                });

                for (int i = 0; i < selectButton.Count; i++)
                {
                    // A per-iteration copy, so each tab reports its own index.
                    var saveI=i;
                    selectButton[i].onClick.AddListener(()=>ButtonClick(saveI));
                }
        }

        private void GetUI_ModeEditorRightWindowsControl()
        {
            if (windowControl==null)
            {
                // Searched for four levels up the hierarchy, so the title bar must sit at that
                // depth.
                windowControl = base.transform.parent.parent.parent.parent.GetComponentInChildren<UI_ModeEditorRightWindowsControl>();
            }
        }

        public void ButtonClick(int index)
        {
            if(index!=openIndex)
            {
                // The tab's label is the name passed to the controller.
                windowName=selectText[index].text;
                GetUI_ModeEditorRightWindowsControl();
                windowControl.OpenWindow  (windowID,windowName);
            }
        }

        void InitButton()
        {
            if(!isInit)
            { 
                AddListener();
            isInit=true;
            }
        }

        /// <summary>
        /// 设置字符串窗口
        /// </summary>
        void SetStringWidnow(string windowName)
        {
            windowTitleString.gameObject.SetActive(true);
            toggleGroup.SetActive(false);
            windowTitleString.text=windowName;
        }

        public void SetSelectWidnwo(string windowID,string windowName,params string[] windowNames)
        {
            this.windowID=windowID;

            // Defaults to tab mode; the plain-title branch reverses this.
            windowTitleString.gameObject.SetActive(false);
            toggleGroup.SetActive(true);
            // Listeners are attached only on the first call.
            InitButton();

            //无或1个
            if(windowNames==null||windowNames.Length<2)
            {
                // Fewer than two names show windowName as a plain title.
                SetStringWidnow(windowName);
             return ;
            }
            int index =-1;
            for (int i = 0; i < selectButton.Count; i++)
            {
                if(i<windowNames.Length)
                {
                    selectButton[i].gameObject.SetActive(true);
                    selectText[i].text=windowNames[i];
                    // With duplicate names the last match wins.
                    if (windowNames[i]==windowName)
                    {
                        index=i;
                        openIndex=i;

                    }
                }
                else
                {
                    selectButton[i].gameObject.SetActive(false);
                }
            }
            // No match passes -1, which ButtonIsOn treats as the first tab.
            ButtonIsOn(index);
        }   


        void ButtonIsOn (int index)
        {
             // Logs the error with the window ID and name, then falls back to tab 0.
             if(index <0)
            {
                Debug.LogError("参数错误"+windowID+windowName);
                index=0;
            }
            for (int i = 0; i < selectButton.Count; i++)
            {
                // Only the tab at index is switched on; all others are switched off.
                ButtonDataSet(i, index==i);
            }

        }
        void ButtonDataSet(int index, bool isOn)
        {
            var btn=selectButton[index];
            var text = selectText[index];


            //打开针对按钮
            btn.transform.Find("Background/Checkmark2")?.gameObject.SetActive(!isOn);
            btn.transform.Find("Background/Checkmark")?.gameObject.SetActive(isOn);

            // The text color marks the state with onColor or offColor.
            text.color=isOn?onColor:offColor;
            //文字颜色

            
        }
    }
}
