/*
 * Drives a property row whose value is picked from a text list in the shared
 * UI_SimpleSelectWidnow. InitSelectThis sets the label, the shown text and the option list. The
 * button opens the popup at openWindowPosition and assigns SetValue as its callback. A pick stores
 * the option text in dataString, and OnValueChangePublic then updates the shown text and reports
 * the value.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MainInterfaceUI
{
    public class UI_SelectSelect : UI_RightSelectControl
    {
        List<string> selectList = new List<string>();
        /// <summary>
        /// 选择列表
        /// </summary>
        public UI_SimpleSelectWidnow selectWidnow;

        public Button selectButton;
        public Transform openWindowPosition;
        
        public TMP_Text information;

        public override void ChangeValue(string value)
        {
        }

        public void AddDefaultSelect()
        {
             // Six placeholder entries, used when no options are passed.
             selectList.Add("测试1");
             selectList.Add("测试2");
             selectList.Add("测试3");
            selectList.Add("测试4");
            selectList.Add("测试5");
            selectList.Add("测试6");
        }

        public override void InitSelectThis(params string[] value)
        {
            if (!isInitialization)
            {
                textName = base.transform.Find("TypeName").GetComponent<TMP_Text>();
                selectButton = base.transform.Find("Button").GetComponent<Button>();
                selectButton.onClick.AddListener(OpenSelectWindow);
                openWindowPosition =selectButton.transform.Find("OpenPos");
                information = selectButton.transform.Find("Text").GetComponent<TMP_Text>();
  


                isInitialization=true;
            }

            if(value.Length>0&&textName!=null)
            {
                textName.text=value[0];
            }
             if(value.Length>1&&information!=null)
            {
                information.text=value[1];
            }


            //数据
            selectList.Clear();

            // Options start at index 3; index 2 is not read. Example: {"Mode","A","-","A","B"}
            // gives options A and B, while exactly three arguments give an empty list, so the
            // popup shows its no-options notice instead of opening.
            if(value.Length>2)
            {
                for (int i = 3; i < value.Length; i++)
                {
                    selectList.Add( value[i]);
                }
            }
            else
            {
                AddDefaultSelect();
            }
         
            
        }

        void OpenSelectWindow()
        {
            // Found lazily under UIPool on first use.
            if(selectWidnow==null)
            {
                  selectWidnow = GameObject.Find("UIPool").GetComponentInChildren<UI_SimpleSelectWidnow>();

            }
            
            selectWidnow.OpenWindow(selectList,openWindowPosition);
            // Reassigned on each open because the popup is shared.
            selectWidnow.action=SetValue;
        }


        //设置数值
        void SetValue(int index)
        {
            // Out-of-range indices are ignored.
            if(index<selectList.Count)
            {
                dataString=selectList[index];
                OnValueChangePublic();
            }
        }

        // Update is called once per frame
        void Update()
        {

        }

        public override void OnValueChange()
        {
            // Shows the stored value as the button text.
            information.text=dataString;
        }
    }
}
