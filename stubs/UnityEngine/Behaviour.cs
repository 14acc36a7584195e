// Stand-in for UnityEngine.Behaviour: a component that can be enabled; MonoBehaviours get OnEnable/OnDisable.
namespace UnityEngine
{
    public partial class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Lifecycle.EnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled => m_Enabled && !m_Destroyed && gameObject != null && gameObject.activeInHierarchy;
    }
}
