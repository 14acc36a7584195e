// The editor panel's pages, as the build holds them: the motion page, the camera path page, the data source panel.
// Build(panel) puts them under the editor panel prefab; Add() keeps the ones loaded on their own in the asset table.
using System.Collections.Generic;
using System.Linq;
using SyvoZo;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    static class EditorPages
    {
        /// <summary>The host of the command server that the data source panel's client is set to; EngineHost.HostMap points
        /// it at a server on this machine.</summary>
        internal const string CommandHost = "commands.example:8041";

        /// <summary>Puts these prefabs in the asset table.</summary>
        public static void Add()
        {
            // the data source panel (PushPanel<DataSourcePanel>): the data source pages and the equipment attribute page,
            // each behind its tab, and the client of the command server that keeps their records
            var prefab = EngineHost.Prefab("DataSourcePanel");
            var panel = prefab.AddComponent<DataSourcePanel>();
            var net = Part<NetMgr>(prefab, "NetMgr");
            var api = new WebApi();
            api.SetRequestUrl($"http://{CommandHost}/apis/Command");
            Start.Build.Set(net, "mWebApi", api);
            var tabs = Part<SwitchDataSourcePanelControl>(prefab, "_SwitchDataSourcePanelControl");
            tabs._DataSourceToggle = CustomToggle(tabs.gameObject, "_DataSourceToggle");
            tabs._EquipPropsToggle = CustomToggle(tabs.gameObject, "_EquipPropsToggle");
            tabs._DataSourceObj = new GameObject("_DataSourceObj");
            tabs._DataSourceObj.transform.SetParent(tabs.transform, false);
            var models = DataPages(tabs._DataSourceObj);
            tabs._EquipPropsMgr = EquipPage(tabs.gameObject, models);
            panel._SwitchDataSourcePanelControl = tabs;
            Typable(prefab);
        }

        /// <summary>Puts the parts under the editor panel's prefab and sets the panel's fields that point at them.</summary>
        public static void Build(GameObject panel)
        {
            // the path page: shown in path editing in place of the property area, hidden in the editor's own mode
            var page = new GameObject("pathInfoView");
            page.transform.SetParent(panel.transform, false);
            page.SetActive(false);
            var info = PathInfo(page);
            var moves = MotionList(page, info);
            var cameras = CameraList(page, info);
            Start.Build.Set(panel.GetComponent<UIModelInterfacePanel>(), "pathInfoView", page);
            // the panel's path-editing toggle loads both lists as it turns on and lets them go as it turns off
            var pathMode = panel.transform.FindComponent_BFS<Toggle>("SimPathEditorTog");
            pathMode.onValueChanged.AddPersistentListener(moves.OnEnter);
            pathMode.onValueChanged.AddPersistentListener(cameras.OnEnter);
            Typable(page);
        }

        // ---------------- the motion page ----------------

        // the list of motion paths, its row, its add form and its add button
        static SimulatedMoveView MotionList(GameObject page, PathInfoViewController info)
        {
            var list = Part<SimulatedMoveView>(page, "SimulatedMoveView");
            Start.Build.Set(list, "pathInfoView", info);
            Start.Build.Set(list, "cellViewPrefab", PathRow<SimulatedMoveCellView>("SimulatedMoveCell"));
            var add = Part<AddSimPathView>(list.gameObject, "addSimPathView", false);
            EngineHost.FillWidgets(add);
            // the kinds in the order of E_PathType, which the form casts the chosen index to
            Get<TMP_Dropdown>(add, "goodsTypeDropdown").options = new List<TMP_Dropdown.OptionData> { new("输送线"), new("AGV") };
            Button(add.gameObject, "SaveBtn", add.SaveSku);
            Start.Build.Set(list, "addSimPathView", add);
            EngineHost.FillWidgets(list);
            Button(list.gameObject, "AddBtn", list.OnClickAddNewPathBtn);
            return list;
        }

        // the selected path's properties: a conveyor path's view and an AGV path's view, both hidden until a path is chosen
        static PathInfoViewController PathInfo(GameObject page)
        {
            var controller = Part<PathInfoViewController>(page, "pathInfoView");
            var conveyor = Part<PathInfoView>(controller.gameObject, "pathInfoView", false);
            Start.Build.Set(conveyor, "speedNode", EditorParts.Fill(Part<Vector3ItemNode>(Row(conveyor.gameObject, "SpeedRow"), "speedNode")));
            Start.Build.Set(conveyor, "goodRateNode", EditorParts.Fill(Part<Vector3ItemNode>(Row(conveyor.gameObject, "RateRow"), "goodRateNode")));
            // the pallet chooser: the kinds' dropdown, the pallets three to a row as toggles in a group, the pallet's size
            Start.Build.Set(conveyor, "chosePalletTypeView", EditorParts.Fill(Part<ChosePalletTypeView>(conveyor.gameObject, "chosePalletTypeView")));
            PathView(conveyor);
            Start.Build.Child<TextMeshProUGUI>(Get<TMP_Dropdown>(conveyor, "goodTypeDropdown").gameObject, "NameText");
            var agv = Part<PathInfoView_AGV>(controller.gameObject, "pathInfoModelAGV", false);
            PathView(agv);
            Start.Build.Set(controller, "pathInfoView", conveyor);
            Start.Build.Set(controller, "pathInfoModelAGV", agv);
            return controller;
        }

        // a path's view: its name in a labelled row, the two goods-at-the-end toggles in a group under their title, the
        // edit button, and the save and cancel buttons shown while editing
        static void PathView(MonoBehaviour view)
        {
            EngineHost.FillWidgets(view);
            Get<TMP_InputField>(view, "nameInputField").transform.SetParent(Row(view.gameObject, "NameRow").transform, false);
            var toggles = Row(view.gameObject, "TogRow", "TogTitleText").AddComponent<ToggleGroup>();
            foreach (var field in new[] { "disposeTog", "noTog" })
            {
                var toggle = Get<Toggle>(view, field);
                toggle.transform.SetParent(toggles.transform, false);
                toggle.group = toggles;
            }
            Get<Button>(view, "editorBtn").onClick.AddPersistentListener(Handler(view, "OnClickEditorBtn"));
            var editing = Get<GameObject>(view, "editorBtnParent");
            editing.SetActive(false);
            Button(editing, "SaveBtn", Handler(view, "OnClickSaveBtn"));
            Button(editing, "CancelBtn", Handler(view, "OnClickCancelBtn"));
        }

        // ---------------- the camera path page ----------------

        // the list of camera paths and its row; the chosen path's editor
        static CameraVideoListScrollView CameraList(GameObject page, PathInfoViewController info)
        {
            var list = Part<CameraVideoListScrollView>(page, "CameraVideoListScrollView");
            Start.Build.Set(list, "pathInfoView", info);
            Start.Build.Set(list, "cellViewPrefab", PathRow<CameraVideoCellView>("CameraVideoCell"));
            Start.Build.Set(list, "mCurSelectCameraVideoPropertyView", CameraEditor(page));
            EngineHost.FillWidgets(list);
            return list;
        }

        // a camera path's editor: its key points five to a row, the chosen point's position, turn and time, the buttons
        // that add, visit and delete points, save or drop the changes and record the flight; hidden until a path is chosen
        static CameraVideoPropertyView CameraEditor(GameObject page)
        {
            var view = Part<CameraVideoPropertyView>(page, "CameraVideoPropertyView", false);
            var editor = view.gameObject;
            Start.Build.Set(view, "mPosItem", EditorParts.Fill(Part<Vector3Item>(editor, "mPosItem")));
            Start.Build.Set(view, "mRotateItem", EditorParts.Fill(Part<Vector3Item>(editor, "mRotateItem")));
            EngineHost.FillWidgets(view);
            var points = Row<CameraPointCell>("CameraPointCell");
            var cells = Enumerable.Range(0, 5).Select(i => Start.Build.Child<CameraPointRowCell>(points.gameObject, "Point" + i)).ToList();
            foreach (var cell in cells) cell.gameObject.AddComponent<Button>();
            Start.Build.Set(points, "mRowCells", cells);
            Start.Build.Set(view, "mCellViewPrefab", points);
            Wire(view, "mStartRecordBtn", view.OnClickStartRecordBtn);
            Wire(view, "mPauseRecordBtn", view.OnClickPauseRecordBtn);
            Get<GameObject>(view, "mPauseRecordBtn").SetActive(false);
            Get<GameObject>(view, "mUnSaveFlag").SetActive(false);
            Button(editor, "StopRecordBtn", view.OnClickStopRecordBtn);
            Button(editor, "AddPointBtn", view.OnClickAddCameraPointBtn);
            Button(editor, "GotoPointBtn", view.OnClickGotoCameraViewBtn);
            Button(editor, "DelPointBtn", view.OnClickDealPathPointBtn);
            Button(editor, "SaveBtn", view.OnClickSaveBtn);
            Button(editor, "CancelBtn", view.OnClickCancelBtn);
            return view;
        }

        // ---------------- the data source panel ----------------

        // the data source page: data sources, their PLCs, the PLCs' blocks and the blocks' points, each a list with a pane
        // that shows the chosen record and a form that edits it, under the four tabs that mark the page in use; the
        // points' page opens the attribute models (returned), which the equipment page lists too
        static PLCAttributeModelView DataPages(GameObject parent)
        {
            var tabs = Start.Build.Child<BackGroundColorChange>(parent, "Tabs");
            tabs._PageBGs = new Image[4];
            tabs._PageIcons = new Image[4];
            tabs._PageIconFonts = new TextMeshProUGUI[4];
            for (int i = 0; i < 4; i++)
            {
                tabs._PageBGs[i] = Start.Build.Child<Image>(tabs.gameObject, "Tab" + i);
                tabs._PageIcons[i] = Start.Build.Child<Image>(tabs._PageBGs[i].gameObject, "Icon");
                tabs._PageIconFonts[i] = Start.Build.Child<TextMeshProUGUI>(tabs._PageBGs[i].gameObject, "Font");
            }
            var sources = ListView<DataSourceChild, DataSourceView>(Part<DataSourceView>(parent, "DataSourceView"), "dataSourcePerfab", tabs);
            Button(sources.gameObject, "AddBtn", sources.OpenNew);
            Shown(sources, sources.RemoveData);
            var plcs = ListView<PLCPathChild, PLCPathView>(Part<PLCPathView>(parent, "PLCPathView"), "dataSourcePerfab", tabs);
            Wire(plcs, "_addNewPlcPathObj", plcs.OpenNew);
            Shown(plcs);
            // a PLC's modes and interval units, in the order of the indexes it stores (as its pane shows them)
            Options(Get<Component>(plcs, "editorObj"), "AcquisitionMode", "主动上报", "周期性获取");
            Options(Get<Component>(plcs, "editorObj"), "AcquisitionUnit", "h", "m", "s", "ms");
            var blocks = ListView<PLCDataChild, PLCDataView>(Part<PLCDataView>(parent, "PLCDataView"), "dataSourcePerfab", tabs);
            Wire(blocks, "_addNewPlcDataObj", blocks.OpenNew);
            Shown(blocks);
            Options(Get<Component>(blocks, "editorObj"), "DataType", "DB", "M");   // a block's type, kept as the option's text
            return Points(parent, tabs);
        }

        // a list of records: its rows (custom toggles in their group, from a row prefab), its scroll view, the empty pane,
        // the pane that shows the chosen record and the form that edits it, both hidden until asked for
        static T ListView<TRow, T>(T view, string rowField, BackGroundColorChange tabs = null) where T : Component where TRow : Component
        {
            if (tabs != null) Start.Build.Set(view, "_bgColorChange", tabs);
            var rows = Part<ToggleGroup_Custom>(view.gameObject, "Content");
            Start.Build.Set(view, "toggleGroup", rows);
            Start.Build.Set(view, "contentParent", rows.transform);
            var row = Row<TRow>(view.name + "Row");
            row.gameObject.AddComponent<Image>();
            row.gameObject.AddComponent<Toggle_Custom>()._text = Start.Build.Child<TextMeshProUGUI>(row.gameObject, "Label");
            Start.Build.Set(view, rowField, row);
            Screen(view);
            Get<Component>(view, "editorObj").gameObject.SetActive(false);
            Get<Component>(view, "showObj").gameObject.SetActive(false);
            return view;
        }

        // a record's pane with its edit and delete buttons (the data source's pane leaves its delete to the list), and the
        // record's form with its save and cancel buttons and its in-use and not-in-use toggles, one of the two on
        static void Shown(Component view, UnityAction delete = null)
        {
            var shown = Get<Component>(view, "showObj");
            Button(shown.gameObject, "EditBtn", Handler(shown, "Editor"));
            Button(shown.gameObject, "DelBtn", delete ?? Handler(shown, "Delete"));
            Form(Get<Component>(view, "editorObj"));
        }

        static void Form(Component form)
        {
            Button(form.gameObject, "SaveBtn", Handler(form, "Save"));
            Button(form.gameObject, "CancelBtn", Handler(form, "Cancel"));
            var group = form.gameObject.AddComponent<ToggleGroup>();
            foreach (var toggle in form.GetComponentsInChildren<Toggle>(true)) toggle.group = group;
        }

        // the points' page: twelve rows a page with their edit and delete buttons, the pager, the add and attribute model
        // buttons (shown once a block is chosen), and behind a mask the point form and the attribute models
        static PLCAttributeModelView Points(GameObject parent, BackGroundColorChange tabs)
        {
            var points = Part<CollectView>(parent, "CollectView");
            Start.Build.Set(points, "_bgColorChange", tabs);
            var rows = Part<RectTransform>(points.gameObject, "Rows");
            var items = Enumerable.Range(0, 12).Select(i =>
            {
                var item = Start.Build.Child<CollectChild>(rows.gameObject, "Point" + i);
                Start.Build.Child<Button>(item.gameObject, "Editor");
                Start.Build.Child<Button>(item.gameObject, "Delete");
                return item;
            }).ToList();
            Start.Build.Set(points, "m_CollectItems", items);
            var mask = new GameObject("mask");
            mask.transform.SetParent(points.transform, false);
            mask.SetActive(false);
            Start.Build.Set(points, "mask", mask);
            var models = AttributeModels(mask);
            var form = Part<CreateCollection>(mask, "createCollection", false);
            form._PlcAttributeModelView = models;
            Screen(form);
            Form(form);
            // the device types and attribute names after a fixed first option; a device type chosen lists its attributes
            foreach (var list in new[] { "deviceType", "attributeName" }) Get<TMP_Dropdown>(form, list).options = new List<TMP_Dropdown.OptionData> { new("无") };
            Get<TMP_Dropdown>(form, "deviceType").onValueChanged.AddPersistentListener(form.Event_OnValueChange);
            Start.Build.Set(points, "createCollection", form);
            Start.Build.Set(points, "_plcAttributeModelView", models);
            Screen(points);
            var tools = Get<GameObject>(points, "_toolBtnRoot");
            Button(tools, "AddBtn", points.OpenNew);
            Button(tools, "ModelBtn", points.OpenThePlCAttributeModePage);
            var pager = Get<SyvoZo.UIPageCtrl>(points, "uI_PageControl");
            Button(pager.gameObject, "FirstBtn", pager.OnFirstBtnClick);
            Button(pager.gameObject, "PreBtn", pager.OnPreBtnClick);
            Button(pager.gameObject, "NextBtn", pager.OnNextBtnClick);
            Button(pager.gameObject, "LastBtn", pager.OnLastBtnClick);
            return models;
        }

        // the attribute models: the list of equipment types, the pane with a type's attribute names, the form that names a
        // type and its attributes row by row (each row its number, name field and remove button), the page's close button
        static PLCAttributeModelView AttributeModels(GameObject mask)
        {
            var models = Part<PLCAttributeModelView>(mask, "_plcAttributeModelView", false);
            var shown = Part<PLCAttributeModeShow>(models.gameObject, "showObj");
            Start.Build.Set(shown, "_contentRoot", Part<RectTransform>(shown.gameObject, "Names"));
            Start.Build.Set(shown, "_textPrefab", Row<TextMeshProUGUI>("Name"));
            Start.Build.Set(models, "showObj", shown);
            var form = Part<PLCAttributeModelEditor>(models.gameObject, "editorObj");
            Start.Build.Set(form, "_contentRoot", Part<RectTransform>(form.gameObject, "Attributes"));
            Start.Build.Set(form, "_attributePrefab", Row<PLCAttributeItemChild>("Attribute"));
            Start.Build.Set(models, "editorObj", form);
            ListView<PLCAttributeModelChild, PLCAttributeModelView>(models, "_PLCEquipmentPerfab");
            Screen(shown);
            Screen(form);
            Get<TMP_Dropdown>(form, "_equipmentType").options = new List<TMP_Dropdown.OptionData> { new("辊道机"), new("链式机") };
            Button(form.gameObject, "AddBtn", form.Event_CreateNewAttribute);
            Button(form.gameObject, "SaveBtn", form.Event_Canfire);
            Button(form.gameObject, "CancelBtn", form.Event_Cancel);
            Button(shown.gameObject, "EditBtn", shown.Editor);
            Button(shown.gameObject, "DelBtn", shown.Delete);
            Wire(models, "_addNewPlcModeObj", models.OpenNew);
            Button(models.gameObject, "CloseBtn", models.Event_ClosePage);
            return models;
        }

        // the equipment attribute page: the equipment types as toggles with their add button, a type's model and PLC type,
        // its standard and custom attributes, confirm and cancel; hidden until its tab is chosen
        static EquipPropertiesMgr EquipPage(GameObject parent, PLCAttributeModelView models)
        {
            var page = Part<EquipPropertiesMgr>(parent, "_EquipPropsMgr", false);
            page._PlcAttributeModelView = models;
            page._EquipTypeRoot = Part<RectTransform>(page.gameObject, "EquipTypeRoot");
            page._ButtonItemInstance = Dressed(Asset("EquipTypeButton").AddComponent<Toggle_Custom>()).transform;
            page._BasicConfigControl = Attributes<BasicConfigControl>(page.gameObject, "_BasicConfigControl", models);
            var custom = Attributes<CustomConfigControl>(page.gameObject, "_CustomConfigControl", models);
            var editable = Dressed(Asset("EditorToggle").AddComponent<ToggleEditor_Custom>());
            editable._editorBtn = Start.Build.Child<Button>(editable.gameObject, "Edit");
            editable._RemoveBtn = Start.Build.Child<Button>(editable.gameObject, "Remove");
            custom._EditorToggleObj = editable.transform;
            EngineHost.FillWidgets(custom._EditorPageMask);
            page._CustomConfigControl = custom;
            Screen(page);
            page._ModelType_DropDown.options = new List<TMP_Dropdown.OptionData> { new("输送机"), new("货架") };
            page._PLCEquipType_DropDown.options = new List<TMP_Dropdown.OptionData> { new("无") };
            Nest(page, page._ModelType_DropDown, page._PLCEquipType_DropDown);
            page._AddTheNewEquipType.onClick.AddPersistentListener(page.Event_ClickAddNewEquipmentType);
            Nest(page, page._ConfirmBtnText, page._CancelBtnText);
            page._ConfirmBtnText.transform.parent.gameObject.AddComponent<Button>().onClick.AddPersistentListener(page.Event_ClickConfirmBtn);
            page._CancelBtnText.transform.parent.gameObject.AddComponent<Button>().onClick.AddPersistentListener(page.Event_ClickCancelBtn);
            return page;
        }

        // an attribute panel: its widgets each in a box in a row (the panel shows and hides those), the fixed-type switches
        // with their labels, ten bit-level tabs, the decode rows' prefab and box, the attribute toggles' root
        static T Attributes<T>(GameObject page, string name, PLCAttributeModelView models) where T : BasicConfigControl
        {
            var panel = Part<T>(page, name);
            panel._PlcAttributeModelView = models;
            panel._AttributeRoot = Part<RectTransform>(panel.gameObject, "AttributeRoot");
            panel._DecodeDataRoot = Part<RectTransform>(Part<RectTransform>(panel.gameObject, "DecodeBox").gameObject, "DecodeRoot");
            var row = Asset("DecodeRow");
            row.AddComponent<RectTransform>();
            EngineHost.FillWidgets(row.AddComponent<DecodeDataItemUI>());
            Typable(row);
            panel._DecodeDataItemInstance = row.transform;
            var widgets = Enumerable.Range(0, panel.transform.childCount).Select(panel.transform.GetChild).ToList();
            Screen(panel);
            panel._TransType_DropDown.options = new List<TMP_Dropdown.OptionData> { new("无"), new("整体"), new("按位分解") };
            panel._AttributeTrans_DropDown.options = new List<TMP_Dropdown.OptionData> { new("无") };
            foreach (var image in new[] { panel._FixedType_Off, panel._FixedType_On }) Start.Build.Child<TextMeshProUGUI>(image.gameObject, "Label");
            for (int i = 0; i < 10; i++) CustomToggle(panel._ToggleGroup.gameObject, "Bit" + i);
            var made = Enumerable.Range(0, panel.transform.childCount).Select(panel.transform.GetChild)
                .Where(t => !widgets.Contains(t) && t != panel._ToggleGroup.transform).Select(t => t.GetComponents<Component>().Last()).ToArray();
            foreach (var button in made.OfType<Button>()) button.image = button.gameObject.AddComponent<Image>();
            Nest(panel, made);
            return panel;
        }

        // widgets each in a box in a row of the view, as the panels show and hide widget.parent (and .parent.parent)
        static void Nest(Component view, params Component[] widgets)
        {
            foreach (var widget in widgets)
            {
                var row = Part<RectTransform>(view.gameObject, widget.name + "Row");
                var box = Part<RectTransform>(row.gameObject, widget.name + "Box");
                widget.gameObject.AddComponent<RectTransform>();
                widget.transform.SetParent(box, false);
            }
        }

        // a custom toggle: its image and label (it takes the image itself when first set up)
        static Toggle_Custom CustomToggle(GameObject parent, string name) => Dressed(Part<Toggle_Custom>(parent, name));

        static T Dressed<T>(T toggle) where T : Toggle_Custom
        {
            if (toggle.GetComponent<Image>() == null) toggle.gameObject.AddComponent<Image>();
            toggle._text = Start.Build.Child<TextMeshProUGUI>(toggle.gameObject, "Label");
            return toggle;
        }

        // a view as its prefab holds it: each serialized widget it was not given a blank child (FillWidgets), a dropdown
        // with its caption, a custom toggle with its image and label, a scroll view with its content and item, and the
        // views it holds filled likewise
        static void Screen(Component view)
        {
            var given = Enumerable.Range(0, view.transform.childCount).Select(view.transform.GetChild).ToList();
            EngineHost.FillWidgets(view);
            foreach (var child in Enumerable.Range(0, view.transform.childCount).Select(view.transform.GetChild).Except(given).ToList())
                switch (child.GetComponents<Component>().Last())
                {
                    case TMP_Dropdown dropdown:
                        dropdown.captionText = Start.Build.Child<TextMeshProUGUI>(dropdown.gameObject, "Caption");
                        break;
                    case Toggle_Custom toggle:
                        Dressed(toggle);
                        break;
                    case AdapScrollViewMgr scroll:
                        scroll.gameObject.AddComponent<RectTransform>();
                        scroll._Content = Part<RectTransform>(scroll.gameObject, "Content");
                        scroll._InstanceObj = Asset("Item");
                        scroll._InstanceObj.AddComponent<RectTransform>();
                        EngineHost.FillWidgets(scroll);
                        break;
                    case MonoBehaviour part when part.GetType().Assembly == typeof(DataSourcePanel).Assembly:
                        Screen(part);
                        break;
                }
        }

        // ---------------- helpers ----------------

        // a child carrying T, its widgets left for the caller to set and fill; inactive where the view starts hidden
        static T Part<T>(GameObject parent, string name, bool active = true) where T : Component
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            child.SetActive(active);
            return child.AddComponent<T>();
        }

        // a list row: such a prefab carrying T, its widgets filled
        static T Row<T>(string name) where T : Component
        {
            var row = Asset(name).AddComponent<T>();
            EngineHost.FillWidgets(row);
            Typable(row.gameObject);
            return row;
        }

        // a path list's row: a button that selects it, its name and selection mark, play and stop, and delete
        static T PathRow<T>(string name) where T : Component
        {
            var row = Row<T>(name);
            row.gameObject.AddComponent<Button>().onClick.AddPersistentListener(Handler(row, "OnSelectBtnClick"));
            Wire(row, "playBtn", Handler(row, "OnPlayBtnClick"));
            Wire(row, "stopBtn", Handler(row, "OnStopBtnClick"));
            Button(row.gameObject, "DelBtn", Handler(row, "OnDelBtnClick"));
            return row;
        }

        // a row of a view with its label "NameText", as the views colour a field's label through the field's parent
        static GameObject Row(GameObject parent, string name, string label = "NameText")
        {
            var row = new GameObject(name);
            row.transform.SetParent(parent.transform, false);
            Start.Build.Child<TextMeshProUGUI>(row, label);
            return row;
        }

        // the input fields' text, which an input field needs to take focus and be typed in
        static void Typable(GameObject root)
        {
            foreach (var input in root.GetComponentsInChildren<TMP_InputField>(true)) Text(input);
        }

        // a view's dropdown given its options
        static void Options(Component view, string field, params string[] texts) =>
            Get<TMP_Dropdown>(view, field).options = texts.Select(text => new TMP_Dropdown.OptionData(text)).ToList();

        // a GameObject field made a button wired to its handler
        static void Wire(Component view, string field, UnityAction handler) =>
            Get<GameObject>(view, field).AddComponent<Button>().onClick.AddPersistentListener(handler);

        // a view's public handler by name, for the views of two classes that name theirs alike
        static UnityAction Handler(Component view, string method) =>
            (UnityAction)System.Delegate.CreateDelegate(typeof(UnityAction), view, method);
    }
}
