/*
 * Shows the linked second-level window when the pointer enters. Leaving does nothing, so the
 * window stays active until something else hides it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace MainInterfaceUI
{
    public class UI_LeftUIEventOnEnter : UI_UIEvent
    {
        public GameObject lv2Window;
        public override void OnEnter(PointerEventData eventData)
        {
            if(lv2Window!=null)
            {
                lv2Window    .SetActive(true);
            }
        }

        public override void OnExit(PointerEventData eventData)
        {
            
        }
    }
}
