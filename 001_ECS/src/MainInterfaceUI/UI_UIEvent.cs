/*
 * Base for UI elements that react to hover: the EventSystem's pointer enter and exit calls are
 * forwarded to each subclass's abstract OnEnter and OnExit.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace MainInterfaceUI
{
    public abstract class UI_UIEvent : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public void OnPointerEnter(PointerEventData eventData)
        {
            OnEnter(eventData);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            OnExit(eventData);
        }

        public abstract void OnEnter(PointerEventData eventData);

        public abstract void OnExit(PointerEventData eventData);
    }
}
