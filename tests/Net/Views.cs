using System.Collections.Generic;
using System.Reflection;
using TMPro;
using Tests.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.Net
{
    /// <summary>
    /// Does the prefabs' part for the preview's monitoring screens: each screen's widgets, and the
    /// widgets of the screen parts it holds, made blank; a dropdown gets its caption, a scroll view its
    /// content box.
    /// </summary>
    static class Views
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static T Make<T>(string key) where T : Component => Prefabs.Place((T)Deep(Prefabs.Make<T>(key), 4));

        static Component Deep(Component c, int depth)
        {
            Prefabs.Fill(c);
            foreach (var f in Fields(c))
            {
                var v = f.GetValue(c) as Component;
                if (v == null || v.transform.parent != c.transform) continue;
                if (v is TMP_Dropdown d && d.captionText == null) d.captionText = Child<TextMeshProUGUI>(d, "Caption");
                else if (v is AdapScrollViewMgr s)
                {
                    s.gameObject.AddComponent<RectTransform>();   // the mask: the content's parent
                    s._Content = Child<RectTransform>(s, "Content");
                    s._InstanceObj = Child<RectTransform>(s, "Item").gameObject;
                    Prefabs.Fill(s);
                }
                else if (v is Toggle_Custom t) { v.gameObject.AddComponent<Image>(); t._text = Child<TextMeshProUGUI>(t, "Label"); }
                else if (depth > 0 && v.GetType().Assembly == typeof(DataSourceView).Assembly) Deep(v, depth - 1);
            }
            return c;
        }

        static IEnumerable<FieldInfo> Fields(Component c)
        {
            for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(Any | BindingFlags.DeclaredOnly))
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField))) yield return f;
        }

        public static T Child<T>(Component parent, string name) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }
    }
}
