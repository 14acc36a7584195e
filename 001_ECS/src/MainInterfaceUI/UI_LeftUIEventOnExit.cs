/*
 * Hides an optional second-level window when the pointer leaves, while entering does nothing;
 * OnExit also works when called directly with no event data.
 */
using MainInterfaceUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace MainInterfaceUI
{
    public class UI_LeftUIEventOnExit : UI_UIEvent
    {
        public GameObject lv2Window;

        public override void OnEnter(PointerEventData eventData)
        {
        }

        public override void OnExit(PointerEventData eventData = null)
        {
            if(lv2Window != null)
                this.lv2Window.SetActive(false);
        }
    }
}
