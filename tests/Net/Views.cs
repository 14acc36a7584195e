using System.Collections.Generic;
using System.Reflection;
using TMPro;
using Tests.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.Net
{
    /// <summary>
    /// Does the prefabs' part for the data-source and monitoring screens: each screen's widgets, and the
    /// widgets of the screen parts it holds, made blank; a dropdown gets its caption, a scroll view its
    /// content box, a list its row prefab (an Image with the custom toggle and the row's class).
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

        /// <summary>A list row prefab: an Image with the custom toggle (and its label) and the row's class.</summary>
        public static T Row<T>(string key) where T : Component
        {
            var row = EngineHost.Prefab(key);
            row.AddComponent<RectTransform>();
            row.AddComponent<Image>();
            var toggle = row.AddComponent<Toggle_Custom>();
            var label = new GameObject("Label").AddComponent<TextMeshProUGUI>();
            label.transform.SetParent(row.transform, false);
            toggle._text = label;
            return row.AddComponent<T>();
        }

        /// <summary>The page tabs' backgrounds that the views highlight by index.</summary>
        public static BackGroundColorChange Tabs(BackGroundColorChange tabs, int count = 4)
        {
            tabs._PageBGs = new Image[count];
            tabs._PageIcons = new Image[count];
            tabs._PageIconFonts = new TextMeshProUGUI[count];
            for (int i = 0; i < count; i++)
            {
                tabs._PageBGs[i] = Child<Image>(tabs, "Bg" + i);
                tabs._PageIcons[i] = Child<Image>(tabs, "Icon" + i);
                tabs._PageIconFonts[i] = Child<TextMeshProUGUI>(tabs, "Font" + i);
            }
            return tabs;
        }
    }
}
