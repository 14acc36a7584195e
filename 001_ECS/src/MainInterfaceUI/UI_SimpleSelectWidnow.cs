/*
 * A shared popup that lists text options as buttons and reports the clicked index through action.
 * Closed means parented under pool; OpenWindow moves it under openGroup at the given position. On
 * first open, the existing children of group become the buttons, and the first child is kept as
 * the template for cloning extras. Buttons beyond the option count are hidden and kept for later
 * opens.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MainInterfaceUI
{
    public class UI_SimpleSelectWidnow : MonoBehaviour
    {
        private List<SimpleSelctButtonData> buttons = new List<SimpleSelctButtonData>();
        public Button closeMusk;
        public UnityAction<int> action;
        public Transform group;
        private GameObject selectPF;
        private bool isInit;
        public Transform pool;
        public Transform openGroup;
        
        // Start is called before the first frame update
        void Start()
        {
            // Parks the window under pool at startup.
            CloseWindow();
        }


        void InitWidnwo()
        {
            if(!isInit)
            {
                selectPF=group.GetChild(0).gameObject;
                closeMusk.onClick.AddListener(CloseWindow);
                buttons.Clear();
                for (int i = 0; i < group.transform.childCount; i++)
                {
                    // Each listener captures its own copy of the index.
                    int savei=i;
                    buttons.Add(new SimpleSelctButtonData()
                        {
                            button =  group.transform.GetChild(savei).GetComponent<Button>(),
                        text =  group.transform.GetChild(savei).GetComponentInChildren<TMP_Text>(),
                            index=savei
                    });
                    buttons[i].button.onClick.AddListener(()=>OnClick(savei));

                   
                }
                isInit=true;
            }
        }

        void OnClick(int i)
        {
            // The callback runs before closing, so it sees the window still open.
            action?.Invoke(i);
            CloseWindow();
        }

        void CloseWindow()
        {
            transform.SetParent(pool);
        }
        public void OpenWindow(List<string> select,Transform pos)
        {
            // Fewer than two options shows a notice and closes instead of opening.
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
                    buttons[i].text.text=select[i];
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
            // The index equals the position the new entry takes in buttons.
            var index=buttons.Count;
            buttons.Add(new SimpleSelctButtonData()
            {
                button=buildGo.GetComponent<Button>(),
                text=buildGo.GetComponentInChildren<TMP_Text>(),
                index=index

            });

            buttons[index].button.onClick.AddListener(()=>OnClick(index));
        }
    }
}
