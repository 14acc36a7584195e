// Stand-in for UnityEngine.UI.ToggleGroup: at most one registered toggle on, and one always on unless
// allowSwitchOff.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;

        protected List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }

        protected override void Start()
        {
            EnsureValidState();
            base.Start();
        }

        protected override void OnEnable()
        {
            EnsureValidState();
            base.OnEnable();
        }

        /// <summary>
        /// Unity's ToggleGroup makes these members public and adds ActiveToggles,
        /// GetFirstActiveToggle and SetAllTogglesOff; here they are internal and those are absent.
        /// </summary>
        internal void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            if (toggle == null || !m_Toggles.Contains(toggle))
                throw new ArgumentException($"Toggle {toggle} is not part of ToggleGroup {this}");
            foreach (var t in m_Toggles.ToArray())
            {
                if (t == toggle) continue;
                if (sendCallback) t.isOn = false;
                else t.SetIsOnWithoutNotify(false);
            }
        }

        internal void UnregisterToggle(Toggle toggle) => m_Toggles.Remove(toggle);

        internal void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle);
        }

        // One on when switching off is not allowed, and never more than the first one on.
        internal void EnsureValidState()
        {
            if (!allowSwitchOff && !AnyTogglesOn() && m_Toggles.Count != 0)
            {
                m_Toggles[0].isOn = true;
                NotifyToggleOn(m_Toggles[0]);
            }
            Toggle first = m_Toggles.Find(x => x.isOn);
            foreach (var t in m_Toggles.ToArray())
                if (t.isOn && t != first) t.isOn = false;
        }

        internal bool AnyTogglesOn() => m_Toggles.Find(x => x.isOn) != null;
    }
}
