using UnityEngine;

namespace Tests.Screens
{
    static class Widgets
    {
        /// <summary>Puts a UI child (with a RectTransform, as UI prefabs have) carrying T into a serialized field of the screen.</summary>
        public static T SetUi<T>(Component screen, string field) where T : Component
        {
            var old = screen.transform.Find(field);
            if (old != null) Object.DestroyImmediate(old.gameObject);
            var widget = new GameObject(field, typeof(RectTransform)).AddComponent<T>();
            widget.transform.SetParent(screen.transform, false);
            screen.Set(field, widget);
            return widget;
        }
    }
}
