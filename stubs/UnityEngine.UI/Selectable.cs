// Stand-in for UnityEngine.UI.Selectable: the interactable flag and the target graphic kept; selection comes
// through the EventSystem (OnSelect/OnDeselect).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }

        // An object that stops being interactable is no longer selected, as in Unity.
        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                var es = EventSystem.current;
                if (!m_Interactable && es != null && es.currentSelectedGameObject == gameObject)
                    es.SetSelectedGameObject(null);
            }
        }

        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }
}
