// Stand-in for Unity.VisualScripting: the AddComponent extension on a component (adds to its GameObject).
using UnityEngine;

namespace Unity.VisualScripting
{
    public static class ComponentHolderProtocol
    {
        public static T AddComponent<T>(this Component component) where T : Component => component.gameObject.AddComponent<T>();
    }
}
