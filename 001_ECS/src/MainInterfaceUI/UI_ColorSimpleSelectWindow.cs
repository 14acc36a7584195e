/*
 * A shared popup that offers a list of colors as swatch buttons and reports the picked index. It
 * is hidden by reparenting under pool and shown by reparenting under openGroup at a given
 * position. On first open, group's existing children become the buttons. More are cloned from the
 * first child when needed, and unused ones are hidden, so buttons are reused across opens. A click
 * invokes action with the index and closes the window.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MainInterfaceUI
{
    public class UI_ColorSimpleSelectWindow : MonoBehaviour
    {
        private List<SimpleSelctButtonData> buttons = new List<SimpleSelctButtonData>();
        public Button closeMusk;
        /// <summary>
        /// Set by the caller after each open; a click invokes whichever delegate was assigned last.
        /// </summary>
        public UnityAction<int> action;
        public Transform group;
        private GameObject selectPF;
        private bool isInit;
        public Transform pool;
        public Transform openGroup;
        /// <summary>
        /// Parks the window under pool at startup so it stays out of view until opened.
        /// </summary>
        void Start()
        {
            CloseWindow();
        }
        void InitWidnwo()
        {
            if(!isInit)
            {
                // The first child doubles as the template that BuildSelect clones.
                selectPF=group.GetChild(0).gameObject;
                closeMusk.onClick.AddListener(CloseWindow);
                buttons.Clear();
                for (int i = 0; i < group.transform.childCount; i++)
                {
                    // A copy per iteration, so each listener captures its own index instead of the
                    // shared loop variable.
                    int savei=i;
                    buttons.Add(new SimpleSelctButtonData()
                        {
                            button =  group.transform.GetChild(savei).GetComponent<Button>(),
                        text =  group.transform.GetChild(savei).GetComponentInChildren<TMP_Text>(),
                            index=savei
                    });
                    buttons[i].button.onClick.AddListener(()=>OnClick(savei));
                    buttons[i].color = buttons[i].button.GetComponent<Image>();
                
                }
                isInit=true;
            }
        }

        void OnClick(int i)
        {
            action?.Invoke(i);
            CloseWindow();
        }

        void CloseWindow()
        {
            transform.SetParent(pool);
        }
        public void OpenWindow(List<Color> select,Transform pos)
        {
            // Fewer than two colors shows a notice and leaves the window closed.
            if(select==null||select.Count<2)
            {
                UI_PopWindowsControl.ins.DoubleSelectionWindow("没有选项 \n 无法打开");
                CloseWindow();
                return;
            }   
            InitWidnwo();
            transform.SetParent(openGroup);
            transform.position=pos.position;
            //重新设置按钮
            int remoreCount=select.Count-buttons.Count;
            if(remoreCount    >0)
            {
                for (int i = 0; i < remoreCount; i++)
                {
                    BuildSelect();
                }
            }
            for (int i = 0; i < buttons.Count; i++)
            {
                if(i<select.Count)
                {
                    buttons[i].button.gameObject.SetActive(true);
                    // The label is hidden; the swatch is the button's own Image, tinted with the
                    // color.
                    buttons[i].text.gameObject.SetActive(false);
                    buttons[i].color.color=select[i];
                }
                else
                {
                    buttons[i].button.gameObject.SetActive(false);
                }
            }
        }

        void BuildSelect()
        {
          
            GameObject buildGo=GameObject.Instantiate(selectPF);
            buildGo.transform.SetParent(group);
            buildGo.transform.localPosition=Vector3.zero;
            buildGo.transform.localScale=Vector3.one;
            // The new button's index is the list count before adding, which matches its position.
            var index=buttons.Count;
            buttons.Add(new SimpleSelctButtonData()
            {
                button=buildGo.GetComponent<Button>(),
                text=buildGo.GetComponentInChildren<TMP_Text>(),
                index=index

            });
            buttons[index].color=buttons[index].button.GetComponent<Image>();

            buttons[index].button.onClick.AddListener(()=>OnClick(index));
        }
    }
}
