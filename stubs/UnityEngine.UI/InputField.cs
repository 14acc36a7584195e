// Stand-in for UnityEngine.UI.InputField (the legacy input): focused while selected; no keyboard feeds it.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        private bool m_AllowInput;

        public bool isFocused => m_AllowInput;

        public override void OnSelect(BaseEventData eventData) => m_AllowInput = isActiveAndEnabled && interactable;
        public override void OnDeselect(BaseEventData eventData) => m_AllowInput = false;
    }
}
