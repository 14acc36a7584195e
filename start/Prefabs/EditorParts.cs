// The editor panel's parts, as the build holds them: the model library, the property area, the goods specs.
// Build(panel) puts them under the editor panel prefab; Add() keeps the ones loaded on their own in the asset table.
using System;
using System.Linq;
using Assets.SimpleColorPicker.Scripts;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UI.DataViews;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    static class EditorParts
    {
        /// <summary>Puts these prefabs in the asset table.</summary>
        public static void Add()
        {
            ColorPickerWindow();
            GridWindow();
        }

        /// <summary>Puts the parts under the editor panel's prefab and sets the panel's fields that point at them.</summary>
        public static void Build(GameObject panel)
        {
            ModelLibrary(panel.transform.Find("LeftWindow").gameObject);
            Set(panel.GetComponent<UIModelInterfacePanel>(), "devInfoView", DevInfo(panel.transform.Find("RightWindow").gameObject));
        }

        static void Set(Component component, string field, object value) => Start.Build.Set(component, field, value);

        // a child carrying T, its serialized fields left for the caller to set before Fill
        static T Part<T>(GameObject parent, string name) where T : Component => (T)Part(parent, name, typeof(T));

        static Component Part(GameObject parent, string name, Type type)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child.GetComponent(type) ?? child.AddComponent(type);
        }

        /// <summary>Gives a part's unset serialized fields what the serializer leaves there, and the program's own parts among
        /// them theirs in turn: a size row its three steppers, a stepper its input field, a pallet row its three pallets; a
        /// scroller's cell template is hidden.</summary>
        internal static T Fill<T>(T part) where T : Component
        {
            if (part is Vector3Item)
                foreach (var axis in new[] { "XItem", "YItem", "ZItem" }) Fill(Part<Vector3ItemNode>(part.gameObject, axis));
            if (part is Vector3ItemNode) Set(part, "_inputField", Input(part.gameObject, "InputField (TMP)"));
            if (part is PalletCellView)
                Set(part, "palletCellChildren", Enumerable.Range(0, 3)
                    .Select(i => Fill(Part<Toggle>(part.gameObject, "Pallet" + i).gameObject.AddComponent<PalletCellChild>())).ToList());
            if (part is EnhancedScrollerCellView) part.gameObject.SetActive(false);
            var made = part.transform.childCount;
            EngineHost.FillWidgets(part);
            for (var i = made; i < part.transform.childCount; i++)
                foreach (var own in part.transform.GetChild(i).GetComponents<MonoBehaviour>())
                    if (own is TMP_InputField input) Start.Build.Text(input);
                    else if (own.GetType().Assembly == typeof(PropertyView).Assembly) Fill(own);
            return part;
        }

        // an input field with the text it shows, which it needs to take focus
        static TMP_InputField Input(GameObject parent, string name) => Start.Build.Text(Part<TMP_InputField>(parent, name));

        /// <summary>The model library: the search field over a scroller of class headers and rows of three models, its cells
        /// copied from the two hidden templates.</summary>
        static void ModelLibrary(GameObject parent)
        {
            var library = Part<UIModelSelectScrollView>(parent, "ModelLibrary");
            library.Scroller = library.gameObject.AddComponent<EnhancedScroller>();
            var search = Input(library.gameObject, "SearchInput");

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

        // the property views DevInfoView looks up by name, each with its type
        static readonly (string name, Type type)[] s_PropertyViews =
        {
            ("PropertyView", typeof(PropertyView)), ("PropertyView-StackerShelf", typeof(PropertyView_StackerShelf)),
            ("PropertyView-Hoist", typeof(PropertyView_Hoist)), ("PropertyView_Stacker", typeof(PropertyView_Stacker)),
            ("PropertyView-CSC", typeof(PropertyView_CSC)), ("PropertyView_AGV", typeof(PropertyView_Agv)),
            ("PropertyView_Agv工作区", typeof(PropertyView_AgvWorkArea)), ("PropertyView-AGV休息", typeof(PropertyView_AgvXX)),
            ("PropertyView_GroundShelf", typeof(PropertyView_GroundShelf)), ("PropertyView-平库货架", typeof(PropertyView_StorefrontShelf)),
            ("PropertyView_缠膜", typeof(PropertyView_CM)), ("PropertyView-旋转", typeof(PropertyView_XZ)),
            ("PropertyView_环穿", typeof(PropertyView_HCRGV)), ("PropertyView_码分", typeof(PropertyView_MF)),
            ("PropertyView_FBXMODEL", typeof(PropertyView_Fbx)), ("PropertyView_temp", typeof(PropertView_Temp)),
            ("PropertyView_jxb", typeof(PropertyView_Jxb)), ("PropertyView_落地机", typeof(PropertView_LDJ)),
            ("PropertyView-转弯辊道机", typeof(PropertView_TurnRoller)), ("PropertyView-四向车库", typeof(PropertyView_FourWayShuttle)),
            ("PropertyView-子母车库", typeof(PropertyView_ParentChildShuttle)), ("PropertyView-多穿车库", typeof(PropertyView_MultilayerGarage)),
            ("PropertyView_ScrewElevator", typeof(PropertView_ScrewElevator)), ("PropertyView-calnovo", typeof(PropertyView_calnovo)),
            ("PropertyView-CTU", typeof(PropertyView_CTU)), ("PropertyView_NoSpeed", typeof(PropertyView_NoSpeed)),
            ("PropertyView_不能修改宽度", typeof(PropertyView_NoWidth)), ("PropertyView_宽度改厚度", typeof(PropertyView_KGH)),
            ("PropertyView_NoHight", typeof(PropertyView_NoHight)),
        };

        // the rows the typed views look up by name, and the fields they go in; the parent-child car shelf's aisle cells (the first
        // its own kind), each with its column count fields
        static readonly (Type view, string name, Type type, string field)[] s_NamedRows =
        {
            (typeof(PropertyView_CSC), "RGVSizeItem", typeof(Vector3Item), "_rgvSizeItem"),
            (typeof(PropertyView_HCRGV), "RGVSizeItem", typeof(Vector3Item), "_rgvSizeItem"),
            (typeof(PropertyView_Stacker), "StackerSizeItem", typeof(Vector3Item), "stackerSizeItem"),
            (typeof(PropertyView_Stacker), "ShowRailTog", typeof(SyvoZo.SerToggle), "mShowRailTog"),
            (typeof(PropertyView_Stacker), "HideRailTog", typeof(SyvoZo.SerToggle), "mHideRailTog"),
            (typeof(PropertyView_ParentChildShuttle), "mFirstParentChildShuttleCellView", typeof(ParentChildShuttleCellView_Header), "mFirstParentChildShuttleCellView"),
            (typeof(PropertyView_ParentChildShuttle), "mParentChildShuttleCellView", typeof(ParentChildShuttleCellView), "mParentChildShuttleCellView"),
        };

        // the options of the typed views' dropdowns, as their code reads them: the rotating conveyor's turn, the curve's angle, the
        // spiral elevator's quarter turns, the CTU's types (slots per type), the shelves' depth, the shuttles' cars
        static readonly (Type view, string field, string[] texts)[] s_Options =
        {
            (typeof(PropertyView_XZ), "rotationType", new[] { "90°", "180°" }),
            (typeof(PropertView_TurnRoller), "mAngleDropdown", new[] { "30°", "45°", "60°", "90°" }),
            (typeof(PropertView_ScrewElevator), "mAngleDropdown", new[] { "0°", "90°", "180°", "270°" }),
            (typeof(PropertyView_CTU), "numType", new[] { "4", "6", "8", "10" }),
            (typeof(PropertyView_calnovo), "mHJType", new[] { "单伸", "双伸" }),
            (typeof(PropertyView_StackerShelf), "mHJType", new[] { "单伸", "双伸" }),
            (typeof(PropertyView_CSC), "carTypeDropdown", new[] { "辊道穿梭车", "链式穿梭车" }),
            (typeof(PropertyView_HCRGV), "carTypeDropdown", new[] { "辊道穿梭车", "链式穿梭车" }),
        };

        /// <summary>The property area: the property tab's toggle and one property view per kind of device, the general one
        /// shown, the others hidden by DevInfoView.</summary>
        static DevInfoView DevInfo(GameObject parent)
        {
            var info = Part<DevInfoView>(parent, "DevInfoView");
            var tabs = Part<ToggleGroup>(info.gameObject, "Tabs");
            var tab = Part<Toggle>(tabs.gameObject, "PropertyTog");
            tab.SetIsOnWithoutNotify(true);
            tab.group = tabs;
            tab.onValueChanged.AddPersistentListener(info.OnOpenPropertyTogValueChange);
            Set(info, "propertyToggle", tab);
            var specs = GoodSpecs(info.gameObject);
            var specsTab = Part<Toggle>(tabs.gameObject, "GoodSpecTog");
            specsTab.group = tabs;
            specsTab.onValueChanged.AddPersistentListener(specs.OpenGoodSpecView);
            foreach (var (name, type) in s_PropertyViews)
            {
                var view = (PropertyView)Part(info.gameObject, name, type);
                Part<TextMeshProUGUI>(Part<Transform>(view.gameObject, "TypeItem").gameObject, "Text");
                Input(Part<Transform>(view.gameObject, "NameItem").gameObject, "InputField");
                Input(Part<Transform>(view.gameObject, "IDItem").gameObject, "InputField");
                foreach (var row in new[] { "PosItem", "SizeItem", "RotateItem" }) Fill(Part<Vector3Item>(view.gameObject, row));
                Set(Fill(Part<Vector3Item>(view.gameObject, "ScaleItem")), "isScale", true);   // shown and typed as a percentage
                var speeds = Part<Transform>(view.gameObject, "SpeedProperty").gameObject;
                foreach (var (row, field) in new[] { ("SpeedItem", "transportGoodSpeedNode"), ("devSpeedItem1", "devSpeedNode1"), ("devSpeedItem2", "devSpeedNode2") })
                    Set(view, field, Fill(Part<Vector3ItemNode>(Part<Transform>(speeds, row).gameObject, "XItem")));
                speeds.SetActive(type != typeof(PropertyView_AgvWorkArea) && type != typeof(PropertyView_CTU));   // no speeds for models that don't move
                Set(view, "colorProperty", Fill(Part<ColorProperty>(view.gameObject, "ColorProperty")));
                foreach (var row in s_NamedRows.Where(r => r.view == type))
                {
                    var part = Part(view.gameObject, row.name, row.type);
                    if (part is Toggle pair) pair.group = view.GetComponent<ToggleGroup>() ?? view.gameObject.AddComponent<ToggleGroup>();   // the rail's show/hide pair
                    Set(view, row.field, Fill(part));
                }
                Fill(view);
                foreach (var (_, field, texts) in s_Options.Where(o => o.view == type))
                {
                    var dropdown = Start.Build.Get<TMP_Dropdown>(view, field);
                    dropdown.captionText = Start.Build.Child<TextMeshProUGUI>(dropdown.gameObject, "Caption");   // where it shows its choice
                    dropdown.options = texts.Select(text => new TMP_Dropdown.OptionData(text)).ToList();
                }
                if (view is PropertyView_FourWayShuttle fourWay) fourWay.openGridPopBtn.onClick.AddPersistentListener(fourWay.OpenPop);   // its grid pop-up
                if (view is PropertView_TurnRoller curve)   // the curve's side: its left and right toggles
                {
                    Start.Build.Get<Toggle>(curve, "mLeftDirTog").onValueChanged.AddPersistentListener(curve.OnAngleLeftTogChange);
                    Start.Build.Get<Toggle>(curve, "mRightDirTog").onValueChanged.AddPersistentListener(curve.OnAngleRightTogChange);
                }
                foreach (var rate in view.GetComponentsInChildren<Slider>(true)) { rate.maxValue = 50; rate.wholeNumbers = true; }   // the goods rate, 0 to 50 %
            }
            return info;
        }

        /// <summary>The goods specs, hidden until their tab shows them: the add button over a scroller of rows of three specs
        /// (each with its edit and delete buttons), and the hidden form with the name, the size and the save button.</summary>
        static GoodSpecSelectView GoodSpecs(GameObject parent)
        {
            var specs = Part<GoodSpecSelectView>(parent, "GoodSpecView");
            specs.Scroller = specs.gameObject.AddComponent<EnhancedScroller>();
            Part<Button>(specs.gameObject, "AddBtn").onClick.AddPersistentListener(specs.OnClickOpenSkuView);
            var row = Part<GoodSpecCellView>(specs.gameObject, "SpecRow");
            row.rowCellViews = Enumerable.Range(0, 3).Select(i =>
            {
                var cell = Fill(Part<GoodSpecRowCellView>(row.gameObject, "Spec" + i));
                Part<Button>(cell.gameObject, "EditBtn").onClick.AddPersistentListener(cell.OnEditBtnClick);
                Part<Button>(cell.gameObject, "DeleteBtn").onClick.AddPersistentListener(cell.OnDeleteBtnClick);
                return cell;
            }).ToArray();
            Set(specs, "cellViewPrefab", Fill(row));
            var form = Fill(Part<AddSkuView>(specs.gameObject, "AddSkuView"));
            Part<Button>(form.gameObject, "SaveBtn").onClick.AddPersistentListener(form.SaveSku);
            form.gameObject.SetActive(false);
            Set(specs, "mAddGoodSpecView", form);
            specs.gameObject.SetActive(false);
            return specs;
        }

        /// <summary>The colour picker pushed as a pop-up: hue and alpha sliders with their number fields, and the handle of
        /// the saturation and value pad drawn into a blank texture.</summary>
        static void ColorPickerWindow()
        {
            var prefab = EngineHost.Prefab("ColorPickerView");
            var picker = prefab.AddComponent<ColorPicker>();
            prefab.AddComponent<ColorPickerView>();
            picker.Texture = new Texture2D(16, 16);
            picker.H = ColorSlider(picker, "H", 360);
            picker.A = ColorSlider(picker, "A", 255);
            var pad = Part<RectTransform>(prefab, "Pad");
            pad.sizeDelta = new Vector2(160, 160);
            var handle = Part<ColorJoystick>(pad.gameObject, "Handle");
            handle.ColorPicker = picker;
            handle.RectTransform = pad;
            handle.Center = Part<Image>(handle.gameObject, "Center");
        }

        static ColorSlider ColorSlider(ColorPicker picker, string name, int maxValue)
        {
            var slider = Part<ColorSlider>(picker.gameObject, name);
            slider.ColorPicker = picker;
            slider.MaxValue = maxValue;
            slider.Slider = Part<Slider>(slider.gameObject, "Slider");
            slider.Slider.onValueChanged.AddPersistentListener(slider.OnValueChanged);
            slider.InputField = Input(slider.gameObject, "InputField");
            slider.InputField.onEndEdit.AddPersistentListener(slider.OnValueChanged);
            return slider;
        }

        /// <summary>The four-way shuttle shelf's grid pop-up: its grid, whose columns of cells are copied from a column prefab
        /// and its cell prefab (a cell's click marks or clears a lift there), the save and close buttons.</summary>
        static void GridWindow()
        {
            var pop = EngineHost.Prefab("GridPop").AddComponent<GridPop>();
            EngineHost.FillWidgets(pop);
            var grid = Start.Build.Get<GridContent>(pop, "gridContent");
            grid.x = Start.Build.Ui<RectTransform>(grid.gameObject, "x");
            grid.yPrefabs = new System.Collections.Generic.List<YPrefab>();
            grid.yperfab = Start.Build.Asset("YPrefab").AddComponent<YPrefab>();
            var cell = Start.Build.Asset("GridTips").AddComponent<GridTips>();
            cell.gameObject.AddComponent<Image>();
            var click = cell.gameObject.AddComponent<Button>();
            click.onClick.AddPersistentListener(cell.ChangeData);
            Set(cell, "button", click);
            grid.yperfab.gridTipsPrefab = cell;
            Part<Button>(pop.gameObject, "SaveBtn").onClick.AddPersistentListener(pop.Save);
            Part<Button>(pop.gameObject, "CloseBtn").onClick.AddPersistentListener(pop.ClosePop);
        }
    }
}
