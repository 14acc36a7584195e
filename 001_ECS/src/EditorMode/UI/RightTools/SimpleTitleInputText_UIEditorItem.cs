/*
 * Row with a title, an input field and a trailing text. Initialize finds the three texts, sets
 * their font sizes and hooks the field's select, change and end-edit events. While the field is
 * selected, _isInputEdit is true, so user edits go to the bound callback and indexed updates from
 * outside are ignored. Repositioning clears the flag.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace EditorMode.UI.RightTools
{
    public class SimpleTitleInputText_UIEditorItem : Base_UIEditorItem
    {
        private TextMeshProUGUI _titleText;

        private TMP_InputField _inputField;

        private TextMeshProUGUI _endText;

        /// <summary>
        /// 输入是否可用
        /// </summary>
        private bool _isInputEdit;

        public override void OnInitializedUI(RightToolBarControl t)
        {
            _ItemType = RightToolBarControl._UIEditorItemType.titleInputText;
            base.OnInitializedUI(t);

            // The title is on this object, the input field on child 0 and the trailing text on
            // child 1.
            _titleText = transform.GetComponent<TextMeshProUGUI>();
            _inputField = transform.GetChild(0).GetComponent<TMP_InputField>();
            _endText = transform.GetChild(1).GetComponent<TextMeshProUGUI>();

            _titleText.fontSize = 17.0f;
            _inputField.textComponent.fontSize = 15.0f;
            _endText.fontSize = 15.0f;

            _inputField.onSelect.AddListener(Event_OnSelected);

            _inputField.onValueChanged.AddListener(Event_OnValueChange);

            _inputField.onEndEdit.AddListener(Event_OnEndEdit);
        }

        public override float SetPosOfTheUIItem(float t_toTopSide)
        {
            // Repositioning drops any editing state, so indexed updates apply again afterwards.
            _isInputEdit = false;

            // The title sits at x 40, centered vertically in the 30-high row: a top of -50 gives y
            // -65.
            _titleText.rectTransform.anchoredPosition = new Vector2(40.0f, t_toTopSide - _selfHight * 0.5f);

            return base.SetPosOfTheUIItem(t_toTopSide);
        }

        public override void SetTheValueOfUIItem(params string[] t_values)
        {
            base.SetTheValueOfUIItem(t_values);

            // Needs at least four values: title, field text, content-type key and trailing text.
            _titleText.text = t_values[0];

            _inputField.text = t_values[1];
            _inputField.contentType = GetContentTypeByValue(t_values[2]);

            _endText.text = t_values[3];
        }

        public override void SetTheValueOfUIItem(int t_index, params string[] t_values)
        {
            // Skipped while the user edits, so an outside refresh does not overwrite what is being
            // typed.
            if (_isInputEdit == true)
            {
                return;
            }

            switch (t_index)
            {
                case 0:
                    _titleText.text = t_values[0];
                    break;
                case 1:
                    _inputField.text = t_values[0];

                    if (t_values.Length > 1)
                    {
                        // An optional second value sets the content type, using the same keys as
                        // the full setter.
                        _inputField.contentType = GetContentTypeByValue(t_values[1]);
                    }
                    break;
                case 2:
                    _endText.text = t_values[0];
                    break;
                default:
                    break;
            }
        }

        private TMP_InputField.ContentType GetContentTypeByValue(string t_value)
        {
            // Matching is exact and case-sensitive; every other key gives Standard.
            switch (t_value)
            {
                case "Name":
                    return TMP_InputField.ContentType.Name;

                case "Int":
                    return TMP_InputField.ContentType.IntegerNumber;

                case "Float":
                    return TMP_InputField.ContentType.DecimalNumber;

                default:
                    return TMP_InputField.ContentType.Standard;
            }
        }

        private void Event_OnValueChange(string t_value)
        {
            // Forwards only while the field is selected, so changes made while it is not selected
            // never reach _event_CallBack; a callback must be bound before the user edits.
            if (_isInputEdit == true)
            {
                _event_CallBack(t_value);
            }
        }


        private void Event_OnSelected(string t_info)
        {
            _isInputEdit = true;
        }

        private void Event_OnEndEdit(string t_info)
        {
            _isInputEdit = false;

        }
    }
}
