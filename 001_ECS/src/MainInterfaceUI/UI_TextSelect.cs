/*
 * A property row that only shows text. InitSelectThis sets the label from the first argument,
 * ChangeValue replaces it, and no change is ever reported.
 */
using TMPro;
using UnityEngine;

namespace MainInterfaceUI
{
    public class UI_TextSelect : UI_RightSelectControl
    {
        public override void ChangeValue(string value)
        {
           textName.text=value;
        }

        public override void InitSelectThis(params string[] value)
        {
            if (!isInitialization)
            {
                textName = base.transform.Find("TypeName").GetComponent<TMP_Text>();
                isInitialization=true;

            }

            if(value.Length>0&&textName!=null)
            {
                textName.text=value[0];
            }
        }

        public override void OnValueChange()
        {
        }
    }
}
