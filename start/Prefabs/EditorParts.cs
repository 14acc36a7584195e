// The editor panel's parts, as the build holds them: the model library, the property area, the goods specs.
// Build(panel) puts them under the editor panel prefab; Add() keeps the ones loaded on their own in the asset table.
using System.Linq;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    static class EditorParts
    {
        /// <summary>Puts these prefabs in the asset table.</summary>
        public static void Add()
        {
        }

        /// <summary>Puts the parts under the editor panel's prefab and sets the panel's fields that point at them.</summary>
        public static void Build(GameObject panel)
        {
            ModelLibrary(Window(panel, "LeftWindow"));
        }

        static void Set(Component component, string field, object value) => Start.Build.Set(component, field, value);

        // a window of the frame by its name (made here while the frame has none)
        static GameObject Window(GameObject panel, string name) =>
            panel.transform.Find(name)?.gameObject ?? Part<Transform>(panel, name).gameObject;

        // a child carrying T, its serialized fields left for the caller to set before Fill
        static T Part<T>(GameObject parent, string name) where T : Component
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child.GetComponent<T>() ?? child.AddComponent<T>();
        }

        /// <summary>The model library: the search field over a scroller of class headers and rows of three models, its cells
        /// copied from the two hidden templates.</summary>
        static void ModelLibrary(GameObject parent)
        {
            var library = Part<UIModelSelectScrollView>(parent, "ModelLibrary");
            library.Scroller = library.gameObject.AddComponent<EnhancedScroller>();
            var search = Part<TMP_InputField>(library.gameObject, "SearchInput");

            var head = Part<UIModelSelectHeadView>(library.gameObject, "HeadCell");
            Set(head, "mInputField", search);
            EngineHost.FillWidgets(head);
            head.gameObject.AddComponent<Button>().onClick.AddPersistentListener(head.OnSelected);
            head.gameObject.SetActive(false);

            var item = Part<UIModelSelectCellView>(library.gameObject, "ItemCell");
            item.rowCellViews = Enumerable.Range(0, 3).Select(i =>
            {
                var button = Part<Button>(item.gameObject, "Model" + i);
                var row = button.gameObject.AddComponent<UIModelSelectRowCellView>();
                row.Btn = button;
                EngineHost.FillWidgets(row);
                Set(row, "content", row.container.transform);
                row.transform.Find("mCanSetting").gameObject.AddComponent<Button>().onClick.AddPersistentListener(row.OnClickSetting);
                return row;
            }).ToArray();
            item.gameObject.SetActive(false);
            Set(library, "mHeaderView", head);
            Set(library, "mItemView", item);
        }
    }
}
