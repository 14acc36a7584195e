using System.Reflection;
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
            for (var type = screen.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (info != null) { info.SetValue(screen, widget); break; }
            }
            return widget;
        }

        /// <summary>
        /// Drops the architecture's event handlers of screens an earlier test destroyed: the screens register
        /// for the scene's lifetime and never unregister, and this process keeps one architecture.
        /// </summary>
        public static void DropDeadHandlers()
        {
            var events = typeof(SyvoZo.Architecture<UIArch>).GetField("mTypeEventSystem", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(UIArch.Interface);
            var table = (System.Collections.Generic.Dictionary<System.Type, System.Delegate>)typeof(SyvoZo.TypeEventSystem)
                .GetField("mEvents", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(events);
            foreach (var type in new System.Collections.Generic.List<System.Type>(table.Keys))
            {
                System.Delegate kept = null;
                foreach (var handler in table[type]?.GetInvocationList() ?? new System.Delegate[0])
                    if (!(handler.Target is Object owner) || owner != null) kept = System.Delegate.Combine(kept, handler);
                table[type] = kept;
            }
        }
    }
}
