// The legacy preview and monitoring scene (build index 1 of the menu, 2 of the login scene): PreviewModelsManager with
// its managers, gizmo and drawing tool; GameMode over the same managers and the tag it puts over each device; the input
// hub and the camera rig aimed at the scene's centre; the pages by name (the loading page, the main page with its device,
// fault and monitor lists and the device pop-up with its close button, the title bar, the device, system, history,
// permission and inventory pages, the message box); the active PoolRoot. GameGizmos is the ECS editor's entry object: here it only holds the camera (its Start is off).
using EnhancedScrollerDemos.ExpandingCells;
using EnhancedUI.EnhancedScroller;
using PreviewMode.Model;
using SyvoZo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Start.Nodes;

namespace Start
{
    static class PreviewScene
    {
        public static GameObject[] Load()
        {
            var common = Common(new Vector3(0, 20, -20), new Vector3(45, 0, 0));
            var preview = Build.Root("PreviewModelsManager").AddComponent<PreviewModelsManager>();
            preview._ModelManager = Node<ModelManager>(preview.transform, "ModelManager");
            preview._EquipmentManager = Node<EquipmentManager>(preview.transform, "EquipmentManager");
            preview._GoodsManager = Node<GoodsManager>(preview.transform, "GoodsManager");
            preview._TransformGizmos = Node<TransformGizmos>(preview.transform, "TransformGizmos");
            var canvas = Canvas();
            preview._GraphicTool = EditorScene.DrawingTool(canvas.transform);

            var mode = Build.Root("GameMode").AddComponent<GameMode>();
            Build.Set(mode, "_ModelManager", preview._ModelManager);
            Build.Set(mode, "_EquipmentManager", preview._EquipmentManager);
            Build.Set(mode, "_GoodsManager", preview._GoodsManager);
            Build.Set(mode, "devTag", Prefab<Devtips>(tag => Badge(tag, "greenSpt", "redSpt")).gameObject);   // the tag over each device
            EngineHost.FillWidgets(mode);
            var input = Build.Root("InputMgr").AddComponent<InputMgr>();
            input.mMouse.onClick = new MouseCoder.MouseClickEvent();
            input.mMouse.onScroll = new MouseCoder.MouseScrollEvent();
            var centre = Build.Root("Center");
            var rig = Build.Root("CameraMgr").AddComponent<CameraMgr>();
            rig.mInput = input;
            Build.Set(rig, "_DefaultTarget", centre.transform);
            Build.Set(rig, "_DefaultDistance", 20f);
            rig._Euler_45 = new Vector3(45, 0, 0);
            (rig._Pos_90, rig._Euler_90) = (new Vector3(0, 20, 0), new Vector3(90, 0, 0));   // the 90° view: above the centre, looking down
            rig._AreaBounds = new Bounds(Vector3.zero, Vector3.one * 200);
            var speed = ScriptableObject.CreateInstance<PrefsSO_FloatRange>();   // the speed settings' asset, at its full speed
            speed.Set(1);
            foreach (var setting in new[] { "mPrefsSO_Move", "mPrefsSO_Scroll", "mPrefsSO_TrunX", "mPrefsSO_TrunY" }) Build.Set(rig, setting, speed);

            Node<TextMeshProUGUI>(Screen<LoadPanel>(canvas.transform, nameof(LoadPanel)).transform, "process");
            var main = Add<MainPanel>(canvas.transform);
            Build.Set(main, "deviceListVision2", DeviceList(main.transform));
            Build.Set(main, "errorListView", List<ErrorListView, ErrorCell>(main.transform));
            Build.Set(main, "monitorView", List<MonitorView, MonitorChild>(main.transform));
            var device = Node<DePopWindow>(main.transform, "dePopWindow");
            var scale = Node<ScalePopWindow>(device.transform, "popWindow");
            Build.Set(device, "popWindow", scale);
            Badge(device, "greenSpt", "redSpt");
            EngineHost.FillWidgets(device);
            var close = Node<Button>(device.transform, "Close");            // closes the pop-up, clearing the device's alarm look
            close.onClick.AddPersistentListener(device.OnClose);
            close.onClick.AddPersistentListener(scale.CloseWindow);
            Build.Set(main, "dePopWindow", device);
            EngineHost.FillWidgets(main);
            foreach (var (toggle, handler) in new (string, UnityEngine.Events.UnityAction<bool>)[] { ("DeviceList", main.OpenDeviceListView),
                         ("ErrorList", main.OpenErrorView), ("MonitorList", main.OpenMonitorView), ("View45", main.OnClick45), ("View90", main.OnClick90),
                         ("DeviceTags", main.DevTag), ("MonitorTags", main.MonTag) })
                Node<Toggle>(main.transform, "Toggles/" + toggle).onValueChanged.AddPersistentListener(handler);
            var toggles = main.transform.Find("Toggles");
            var views = toggles.gameObject.AddComponent<ToggleGroup>();                  // the 45° and 90° views, one on
            foreach (var view in new[] { "View45", "View90" }) toggles.Find(view).GetComponent<Toggle>().group = views;
            foreach (var on in new[] { "View45", "DeviceTags", "MonitorTags" }) toggles.Find(on).GetComponent<Toggle>().SetIsOnWithoutNotify(true);   // as the page opens: 45°, the tags shown
            foreach (var pop in main.GetComponentsInChildren<PopWindow>(true))                 // the lists slide in from off the page's left
            {
                Build.Set(pop, "startPos", new Vector3(-400, 0, 0));
                ((RectTransform)pop.transform).anchoredPosition = new Vector2(-400, 0);
            }
            var title = Screen<TitlePanel>(canvas.transform, nameof(TitlePanel));
            var pages = title.gameObject.AddComponent<ToggleGroup>();                         // its page toggles, one on: the main page's
            foreach (var page in title.GetComponentsInChildren<Toggle>(true)) page.group = pages;
            title.transform.Find("mainTog").GetComponent<Toggle>().isOn = true;
            Node<Button>(title.transform, "Close").onClick.AddPersistentListener(title.CloseBtn);
            var devices = DeviceList(Node(canvas.transform, nameof(DevPanel)));   // placed before its page, it starts before the page hides itself
            Build.Set(Add<DevPanel>(canvas.transform), "deviceListVision2", devices);
            foreach (var page in new[] { typeof(SystemPanel), typeof(HistoricalPanel), typeof(PermissionPanel), typeof(InventoryPanel), typeof(MessagePanel) })
                EngineHost.FillWidgets(Node(canvas.transform, page.Name).gameObject.AddComponent(page));
            foreach (var view in canvas.GetComponentsInChildren<MaskView>(true)) EngineHost.FillWidgets(view);
            // the pop-ups slide or scale their canvas group's rect
            foreach (var pop in canvas.GetComponentsInChildren<PopWindow>(true)) pop.gameObject.AddComponent<CanvasGroup>();
            foreach (var pop in canvas.GetComponentsInChildren<ScalePopWindow>(true))
            {
                pop.gameObject.AddComponent<RectTransform>();
                pop.transform.localScale = Vector3.zero;                                       // closed at load: the device or the message opens it
            }

            var gizmos = Build.Root("GameGizmos");
            gizmos.AddComponent<GameGizmos>().enabled = false;
            return new[] { common[0], common[1], common[2], preview.gameObject, canvas, mode.gameObject, input.gameObject, centre, rig.gameObject, gizmos, Build.Root("PoolRoot") };
        }

        static T Add<T>(Transform parent) where T : Component => Node(parent, typeof(T).Name).gameObject.AddComponent<T>();

        // a row prefab its list copies: the fields set, then its other widgets
        static T Prefab<T>(System.Action<T> set = null) where T : Component
        {
            var row = EngineHost.Prefab(typeof(T).Name).AddComponent<T>();
            set?.Invoke(row);
            EngineHost.FillWidgets(row);
            return row;
        }

        // the two badges of a state (blank art) in the named sprite fields
        static void Badge(Component owner, string green, string red)
        {
            foreach (var field in new[] { green, red }) Build.Set(owner, field, Sprite.Create(new Texture2D(1, 1) { name = field }, new Rect(0, 0, 1, 1), Vector2.zero));
        }

        // a list that slides in: its rows under its content, made from its row prefab
        static TView List<TView, TRow>(Transform parent) where TView : Component where TRow : Component
        {
            var view = Add<TView>(parent);
            Build.Set(view, "popWindow", view.gameObject.AddComponent<PopWindow>());
            Build.Set(view, "prefab", Prefab<TRow>().gameObject);
            Build.Set(view, "content", Node(view.transform, "Content"));
            EngineHost.FillWidgets(view);
            return view;
        }

        // the device list: a scroller of device types, each row opening on its devices
        static DeviceListVision2 DeviceList(Transform parent)
        {
            var list = Add<DeviceListVision2>(parent);
            list.popWindow = list.gameObject.AddComponent<PopWindow>();
            list.scroller = Node<EnhancedScroller>(list.transform, "scroller");
            ((RectTransform)list.scroller.transform).sizeDelta = new Vector2(300, 2000);
            list.cellViewPrefab = Prefab<DeviceCellView>(row =>
            {
                Build.Set(row, "childPrefab", Prefab<CellChild>(child => Badge(child, "greenSprite", "redSprite")));
                Build.Set(row, "content", Node(row.transform, "Rows"));
            });
            EngineHost.FillWidgets(list);
            return list;
        }
    }
}
