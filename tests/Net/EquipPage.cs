using System.Collections.Generic;
using System.Linq;
using TMPro;
using Tests.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.Net
{
    /// <summary>
    /// Does the equipment-attribute page's prefab: the page, its standard and custom configuration panels with each
    /// widget two boxes deep (the panels show and hide those boxes), the ten bit-level tabs, the fixed-type
    /// switches with their labels, and the prefabs of the type buttons, attribute toggles and decode rows.
    /// </summary>
    static class EquipPage
    {
        public static EquipPropertiesMgr Make(PLCAttributeModelView plcTypes)
        {
            var page = Prefabs.Make<EquipPropertiesMgr>("EquipPage");
            Object.DestroyImmediate(page._PlcAttributeModelView.gameObject);
            page._PlcAttributeModelView = plcTypes;
            Options(page._ModelType_DropDown, "输送机", "货架");
            Options(page._PLCEquipType_DropDown, "无");
            foreach (var w in new Component[] { page._ModelType_DropDown, page._PLCEquipType_DropDown, page._ConfirmBtnText, page._CancelBtnText })
                Nest(w.gameObject, page.transform);
            page._ButtonItemInstance = Toggle<Toggle_Custom>("EquipTypeButton").transform;
            page.Set("_adapScrollViewMgr", Scroll(page.Get<AdapScrollViewMgr>("_adapScrollViewMgr")));
            Panel(page._BasicConfigControl, plcTypes);
            Panel(page._CustomConfigControl, plcTypes);
            var custom = page._CustomConfigControl;
            var editorToggle = Toggle<ToggleEditor_Custom>("EditorToggle");
            editorToggle._editorBtn = Views.Child<Button>(editorToggle, "Edit");
            editorToggle._RemoveBtn = Views.Child<Button>(editorToggle, "Remove");
            custom._EditorToggleObj = editorToggle.transform;
            Prefabs.Fill(custom._EditorPageMask);
            return Prefabs.Place(page);
        }

        static void Panel(BasicConfigControl panel, PLCAttributeModelView plcTypes)
        {
            Prefabs.Fill(panel);
            Object.DestroyImmediate(panel._PlcAttributeModelView.gameObject);
            panel._PlcAttributeModelView = plcTypes;
            Options(panel._TransType_DropDown, "无", "整体", "按位分解");
            Options(panel._AttributeTrans_DropDown, "无");
            foreach (var image in new[] { panel._FixedType_Off, panel._FixedType_On }) Views.Child<TextMeshProUGUI>(image, "Label");
            for (int i = 0; i < 10; i++) Views.Child<Image>(panel._ToggleGroup, "Bit" + i).gameObject.AddComponent<Toggle_Custom>();
            var row = Prefabs.Make<DecodeDataItemUI>("DecodeRow");
            row.gameObject.AddComponent<RectTransform>();
            panel._DecodeDataItemInstance = row.transform;
            panel._DecodeDataRoot = Views.Child<RectTransform>(Views.Child<RectTransform>(panel, "DecodeBox"), "DecodeRoot");
            panel._AttributeRoot = Views.Child<RectTransform>(panel, "AttributeRoot");
            panel.Set("_adapScrollViewMgr", Scroll(panel.Get<AdapScrollViewMgr>("_adapScrollViewMgr")));
            var widgets = panel.GetType().GetFields().Select(f => f.GetValue(panel)).OfType<Component>()
                .Where(c => c.transform.parent == panel.transform && !(c is ToggleGroup_Custom)).ToList();
            foreach (var w in widgets)
            {
                if (w is Button b) b.image = w.gameObject.AddComponent<Image>();
                Nest(w.gameObject, panel.transform);
            }
            Nest(panel._ParameterContentObj, panel.transform);
        }

        static AdapScrollViewMgr Scroll(AdapScrollViewMgr s)
        {
            s.gameObject.AddComponent<RectTransform>();
            s._Content = Views.Child<RectTransform>(s, "Content");
            s._InstanceObj = Views.Child<RectTransform>(s, "Item").gameObject;
            Prefabs.Fill(s);
            return s;
        }

        static T Toggle<T>(string key) where T : Toggle_Custom
        {
            var go = EngineHost.Prefab(key);
            go.AddComponent<RectTransform>();
            go.AddComponent<Image>();
            var toggle = go.AddComponent<T>();
            toggle._text = Views.Child<TextMeshProUGUI>(toggle, "Label");
            return toggle;
        }

        static void Options(TMP_Dropdown d, params string[] texts)
        {
            d.captionText = Views.Child<TextMeshProUGUI>(d, "Caption");
            d.options = texts.Select(t => new TMP_Dropdown.OptionData(t)).ToList();
        }

        // the widget in a box in a row, as the panels show and hide widget.transform.parent.parent
        static void Nest(GameObject widget, Transform owner)
        {
            var row = new GameObject(widget.name + "Row", typeof(RectTransform));
            row.transform.SetParent(owner, false);
            var box = new GameObject(widget.name + "Box", typeof(RectTransform));
            box.transform.SetParent(row.transform, false);
            widget.AddComponent<RectTransform>();
            widget.transform.SetParent(box.transform, false);
        }
    }
}
