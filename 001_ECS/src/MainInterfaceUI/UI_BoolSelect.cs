/*
 * On/off selector built on UI_RightSelectControl. InitSelectThis finds its child objects on the
 * first call, then sets the labels and the starting state from a string array. A click flips isOn,
 * swaps the two checkmark objects, stores "True" or "False" in dataString and notifies through
 * OnValueChangePublic.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace MainInterfaceUI
{
    /// <summary>
    /// 暂时处理方案，
    /// </summary>
    public class UI_BoolSelect : UI_RightSelectControl
    {
        public TMP_Text identificationOn;
        public TMP_Text identificationOff;

        public Button toggle;
        public bool isOn = false;

        public GameObject onFlag;
        public GameObject offFlag;
        /// <summary>
        /// value[0] is the name, value[1] the starting state (TRUE in any case, with spaces
        /// trimmed), value[2] the on-label (default 开) and value[3] the off-label (default 关).
        /// Example: {"Light","true"} shows Light, starts on, and uses the default labels.
        /// </summary>
        public override void InitSelectThis(params string[] value)
        {
            // Child lookups run once, so later calls do not add a second click listener; a missing
            // child path makes the chained GetComponent call throw.
            if (!isInitialization)
            {
                this.textName = this.transform.Find("TypeName").GetComponent<TMP_Text>();
                identificationOn = this.transform.Find("BoolSelect/OnText").GetComponent<TMP_Text>();
                identificationOff = this.transform.Find("BoolSelect/OffText").GetComponent<TMP_Text>();
                toggle = this.transform.Find("BoolSelect").GetComponent<Button>();
                toggle.onClick.AddListener(SetData);
                onFlag = toggle.transform.Find("Background/Checkmark").gameObject;
                offFlag = toggle.transform.Find("Background/Checkmark2").gameObject;
                isInitialization = true;
            }

            if (value.Length > 0 && textName != null)
            {
                textName.text = value[0];
            }
            if (identificationOn != null)
            {
                if (value.Length > 2)
                {
                    identificationOn.text = value[2];
                }
                else
                {
                    identificationOn.text = "开";
                }
            }
            if (identificationOff != null)
            {
                if (value.Length > 3)
                {
                    identificationOff.text = value[3];
                }
                else
                {
                    identificationOff.text = "关";
                }
            }

            if (value.Length > 1 && toggle != null)
            {
                // Sets the state and visuals directly, so dataString is not updated and no change
                // is reported.
                isOn = SetData(value[1]);
                ChangeEffects(isOn);
            }
        }

        public override void OnValueChange()
        {
            Debug.Log("修改开关：" + dataString);
        }


        /// <summary>
        /// Click handler: flip the state, refresh the visuals, then notify.
        /// </summary>
        public void SetData()
        {
            ChangeValue();
            dataString = isOn.ToString();

            OnValueChangePublic();
        }
        public void ChangeValue()
        {
            isOn = !isOn;
            dataString = isOn.ToString();
            ChangeEffects(isOn);
        }

        /// <summary>
        /// Pre-inverts the field so the flip in ChangeValue lands on the argument; for example,
        /// ChangeValue(true) sets isOn to false and the flip makes it true. No notification is
        /// sent.
        /// </summary>
        public void ChangeValue(bool isOn)
        {
            this.isOn = !isOn;
            ChangeValue();
        }

        /// <summary>
        /// Needs onFlag and offFlag, which InitSelectThis assigns, so it throws if called before
        /// initialization.
        /// </summary>
        public void ChangeEffects(bool isOn)
        {
            onFlag.SetActive(isOn);
            offFlag.SetActive(!isOn);
        }

        /// <summary>
        /// Example: " true " gives true, while "yes" or "1" gives false; a null argument throws.
        /// </summary>
        public bool SetData(string isOn)
        {
            if (isOn.ToUpper().Trim() == "TRUE")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the state from text without calling OnValueChangePublic.
        /// </summary>
        public override void ChangeValue(string value)
        {
            ChangeValue(SetData(value));
        }
    }
}
