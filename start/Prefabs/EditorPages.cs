// The editor panel's pages, as the build holds them: the motion page, the camera path page, the data source panel.
// Build(panel) puts them under the editor panel prefab; Add() keeps the ones loaded on their own in the asset table.
using System.Collections.Generic;
using System.Linq;
using SyvoZo;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Start
{
    static class EditorPages
    {
        /// <summary>Puts these prefabs in the asset table.</summary>
        public static void Add()
        {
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
            var view = panel.GetComponent<UIModelInterfacePanel>() ?? panel.AddComponent<UIModelInterfacePanel>();
            Start.Build.Set(view, "pathInfoView", page);
            // the panel's path-editing toggle loads both lists as it turns on and lets them go as it turns off
            var pathMode = panel.transform.FindComponent_BFS<Toggle>("SimPathEditorTog");
            pathMode?.onValueChanged.AddPersistentListener(moves.OnEnter);
            pathMode?.onValueChanged.AddPersistentListener(cameras.OnEnter);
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
            Start.Build.Set(conveyor, "speedNode", Stepper(Row(conveyor.gameObject, "SpeedRow"), "speedNode"));
            Start.Build.Set(conveyor, "goodRateNode", Stepper(Row(conveyor.gameObject, "RateRow"), "goodRateNode"));
            Start.Build.Set(conveyor, "chosePalletTypeView", PalletChooser(conveyor.gameObject));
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

        // the pallet chooser: the kinds' dropdown, the pallets three to a row as toggles in a group, the pallet's size
        internal static ChosePalletTypeView PalletChooser(GameObject parent)
        {
            var chooser = Part<ChosePalletTypeView>(parent, "chosePalletTypeView");
            Start.Build.Set(chooser, "vector3Item", Sizes(chooser.gameObject, "vector3Item"));
            EngineHost.FillWidgets(chooser);
            var pallets = Get<PalletScrollController>(chooser, "mPalletScrollController");
            EngineHost.FillWidgets(pallets);
            var cell = Row<PalletCellView>("PalletCell");
            var children = Enumerable.Range(0, 3).Select(i => Start.Build.Child<PalletCellChild>(cell.gameObject, "Pallet" + i)).ToList();
            foreach (var child in children) child.gameObject.AddComponent<Toggle>();
            Start.Build.Set(cell, "palletCellChildren", children);
            pallets.palletCellViewPrefab = cell;
            return chooser;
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
            Start.Build.Set(view, "mPosItem", Sizes(editor, "mPosItem"));
            Start.Build.Set(view, "mRotateItem", Sizes(editor, "mRotateItem"));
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

        // ---------------- helpers ----------------

        static T Get<T>(Component component, string field)
        {
            for (var type = component.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (info != null) return (T)info.GetValue(component);
            }
            throw new System.MissingFieldException(component.GetType().Name, field);
        }

        // a child carrying T, its widgets left for the caller to set and fill; inactive where the view starts hidden
        static T Part<T>(GameObject parent, string name, bool active = true) where T : Component
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            child.SetActive(active);
            return child.AddComponent<T>();
        }

        // a list row: a prefab of its own (an asset the list's field holds, not in the table) carrying T, its widgets filled
        static T Row<T>(string name) where T : Component
        {
            var prefab = EngineHost.Prefab(null);
            prefab.name = name;
            var row = prefab.AddComponent<T>();
            EngineHost.FillWidgets(row);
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

        // a button wired to its handler, as the prefab wires it
        static Button Button(GameObject parent, string name, UnityAction handler)
        {
            var button = Start.Build.Child<Button>(parent, name);
            button.onClick.AddPersistentListener(handler);
            return button;
        }

        // a GameObject field made a button wired to its handler
        static void Wire(Component view, string field, UnityAction handler) =>
            Get<GameObject>(view, field).AddComponent<Button>().onClick.AddPersistentListener(handler);

        // a view's public handler by name, for the views of two classes that name theirs alike
        static UnityAction Handler(Component view, string method) =>
            (UnityAction)System.Delegate.CreateDelegate(typeof(UnityAction), view, method);

        // a number field with its input, looked up by name ("InputField (TMP)") and serialized
        static Vector3ItemNode Stepper(GameObject parent, string name)
        {
            var node = Part<Vector3ItemNode>(parent, name);
            var input = Start.Build.Child<TMP_InputField>(node.gameObject, "InputField (TMP)");
            Start.Build.Set(node, "_inputField", input);
            return node;
        }

        // three number fields, XItem, YItem and ZItem
        static Vector3Item Sizes(GameObject parent, string name)
        {
            var item = Start.Build.Child<Vector3Item>(parent, name);
            foreach (var axis in new[] { "XItem", "YItem", "ZItem" }) Stepper(Row(item.gameObject, axis + "Row"), axis);
            return item;
        }
    }
}
