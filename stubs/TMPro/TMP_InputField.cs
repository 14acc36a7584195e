// Stand-in for TMPro.TMP_InputField: text raising onValueChanged and shown in its text component, the content
// settings kept, focus from selection or ActivateInputField; deselecting ends the edit (onEndEdit). No keyboard
// feeds it: a caller sets text and ends the edit.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum CharacterValidation { None, Digit, Integer, Decimal, Alphanumeric, Name, Regex, EmailAddress, CustomValidator }

        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }

        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] protected string m_Text = string.Empty;
        private bool m_AllowInput;

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SelectionEvent onSelect { get; set; } = new SelectionEvent();
        public SelectionEvent onDeselect { get; set; } = new SelectionEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public TMP_Text textComponent { get => m_TextComponent; set => m_TextComponent = value; }
        public Graphic placeholder { get => m_Placeholder; set => m_Placeholder = value; }
        /// <summary>
        /// Kept but never applied: TMPro checks typed characters against these settings and masks a
        /// Password field's shown text, while this stub shows the text as set.
        /// </summary>
        public ContentType contentType { get; set; } = ContentType.Standard;
        public CharacterValidation characterValidation { get; set; } = CharacterValidation.None;
        public bool isFocused => m_AllowInput;

        // The font size of the text and the placeholder.
        public float pointSize
        {
            get => m_TextComponent != null ? m_TextComponent.fontSize : 0f;
            set
            {
                if (m_TextComponent != null) m_TextComponent.fontSize = value;
                if (m_Placeholder is TMP_Text p) p.fontSize = value;
            }
        }

        public string text
        {
            get => m_Text;
            set
            {
                value = (value ?? string.Empty).Replace("\0", string.Empty);
                if (m_Text == value) return;
                m_Text = value;
                if (m_TextComponent != null) m_TextComponent.text = value;
                onValueChanged.Invoke(m_Text);
            }
        }

        public void ActivateInputField()
        {
            if (m_TextComponent == null || !isActiveAndEnabled || !interactable) return;
            // Focus starts at once here; TMPro only flags the field and activates it in its next
            // LateUpdate, so isFocused turns true a frame later.
            m_AllowInput = true;
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            onSelect.Invoke(m_Text);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            if (m_AllowInput)
            {
                m_AllowInput = false;
                onEndEdit.Invoke(m_Text);
            }
            base.OnDeselect(eventData);
            onDeselect.Invoke(m_Text);
        }
    }
}
