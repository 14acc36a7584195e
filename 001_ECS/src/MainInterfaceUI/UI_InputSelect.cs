/*
 * Drives a property row with a text field, switching between a plain field and one with a unit
 * label. InitSelectThis reads the label, start value, unit and content type from its arguments,
 * and stores the start value without reporting it. Typed edits arrive when a field finishes
 * editing. They are stored and reported through OnValueChangePublic only while isOnEditor is true,
 * and selecting either field sets that flag. ChangeValue writes a value into the active field from
 * outside.
 */
using System;
using TMPro;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MainInterfaceUI
{
    public class UI_InputSelect : UI_RightSelectControl
    {
        public TMP_InputField inputFieldNoUnit;
        public TMP_InputField inputField;
        public TMP_Text unit;

        public bool isOnEditor;//是否编辑
        public EventTrigger evenSave;

        /// <summary>
        /// The field currently in use, chosen by GetUseInputField; ChangeValue and the start value
        /// write into it.
        /// </summary>
        TMP_InputField useInputField;


        public override void ChangeValue(string value)
        {
            // The flag is cleared while the text is written and set again afterwards. Blank or
            // whitespace values leave the field unchanged.
            isOnEditor = false;
            if(value!=null&&value.Trim()!=""&&useInputField!=null)
            {
                useInputField.text=value;
            }
            isOnEditor=true;
        }

        /// <summary>
        /// A null, empty or whitespace unit selects the plain field; any other text selects the
        /// field with the unit label.
        /// </summary>
        public void GetUseInputField(string  v=null)
        {
            if(v==null||v.Length<1||(v.Trim()==""))
            {
                //不带单位
                inputFieldNoUnit.gameObject.SetActive(true);
                inputField.gameObject.SetActive(false);
                useInputField=inputFieldNoUnit;

            }
            else
            {
                //带单位
                inputFieldNoUnit.gameObject.SetActive(false);
                inputField.gameObject.SetActive(true);
                useInputField=inputField;
            }
        }

        public override void InitSelectThis(params string[] value)
        {
            // Lookups and listeners are added only once, so repeated calls do not stack handlers.
            if (!isInitialization)
            {
                textName = base.transform.Find("TypeName").GetComponent<TMP_Text>();
                
           
                inputField = base.transform.Find("InputField").GetComponent<TMP_InputField>();
                inputFieldNoUnit = base.transform.Find("InputFieldNoUnit").GetComponent<TMP_InputField>();

                // The unit field reports through SetData directly and also through the
                // OnValueChange listener below; the plain field reports only through the latter.
                inputField.onEndEdit.AddListener(SetData);
              
                unit = inputField.transform.Find("Unit").GetComponent<TMP_Text>();
              
            // One Select entry is shared by both fields' triggers, so focusing either one marks
            // the row as being edited.
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.Select;
            entry.callback.AddListener((a) => { isOnEditor = true; });
            evenSave=inputField.GetComponent<EventTrigger>();  
            // Adds an EventTrigger when the field has none.
            if(evenSave==null) {         inputField.AddComponent<EventTrigger>();evenSave=inputField.GetComponent<EventTrigger>();}
            evenSave.triggers.Add(entry);

            evenSave=inputFieldNoUnit.GetComponent<EventTrigger>();  
            if(evenSave==null) {         inputFieldNoUnit.AddComponent<EventTrigger>();evenSave=inputFieldNoUnit.GetComponent<EventTrigger>();}
            evenSave.triggers.Add(entry);

        inputField.onEndEdit.AddListener((a)=>{OnValueChange(inputField.text); isOnEditor=true; });
            inputFieldNoUnit.onEndEdit.AddListener((a)=>{OnValueChange(inputFieldNoUnit.text); isOnEditor=true; });


                isInitialization=true;

            }

             // Argument layout: [0] label, [1] start value, [2] unit, [3]
             // TMP_InputField.ContentType name. Example: {"Width","12","mm","DecimalNumber"} shows
             // 12 in the unit field, labeled "mm", with decimal entry.
             if(value.Length>2&&unit!=null)
            {
                unit.text=value[2];
            }
            if(value.Length>0&&textName!=null)
            {
                textName.text=value[0];
            }

            if(value.Length<=2)
            {
                GetUseInputField      (null );
            }
          else
            {
                GetUseInputField(value[2]);
            }
           

            //赋值
            if(value.Length>1&&useInputField!=null)
            {
                useInputField.text=value[1];
            }
            //设置范围
            if(value.Length>3)
            {
                //范围
                TMP_InputField.ContentType realC = TMP_InputField.ContentType.Standard;
                object c = "";
                // A name that is not a ContentType member leaves Standard.
                if (Enum.TryParse(typeof(TMP_InputField.ContentType),value[3],out c))
                {
                    realC= (TMP_InputField.ContentType)c;
                }
                useInputField.contentType=realC;
            }

            // The start value is stored directly with editing off, so it isn't reported;
            // value[1] must be present.
            isOnEditor=false;
            dataString=value[1].Trim();
        }

        public override void OnValueChange()
        {
        }

        /// <summary>
        /// Ignores end-of-edit events until a field has been selected after initialization.
        /// </summary>
        public void OnValueChange(string value)
        {
            if(isOnEditor)
            {
                SetData(value);
            }
        }

        //设置数据
        public void SetData(string data)
        {
                // The value is trimmed, and blank input is not stored, which leaves dataString
                // unchanged.
                data=data.Trim();        
             if(isOnEditor)
            {
              if(data!=null&&data!="")
                {
                dataString=data;
                OnValueChangePublic();
                // The unit field is rewritten with the trimmed value.
                if(inputField!=null)
                {
                    inputField.text=dataString;
                }
                }

            }
        }
    }
}
