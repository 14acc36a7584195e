/*
 * Event payload carrying one on/off flag that defaults to true.
 */
using UnityEngine;

namespace UI.UIEvents
{
    public class OnSimPathOrCameraPathEditorEvent
    {
        public bool IsOn = true;
    }
}
