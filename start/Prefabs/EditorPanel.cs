// The editor panel's prefab (UIModelInterfacePanel) and the pop-ups and panels it opens, as the build holds them.
// The frame first (title bar, tool bar, views, right-click menu, guide, the left and right window parents
// "LeftWindow" / "RightWindow"), then the parts and pages put under it by their own builders.
using System;
using System.Collections.Generic;
using System.Linq;
using EditorMode;
using EditorMode.UI.Tools;
using MainInterfaceUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using GuideController = UI.Panels.UIModelInterfacePanel.GuideController;

namespace Start
{
    static class EditorPanelPrefabs
    {
        /// <summary>Puts these prefabs in the asset table.</summary>
        public static void Add()
        {
            var prefab = EngineHost.Prefab("UIModelInterfacePanel");
            var panel = prefab.AddComponent<UIModelInterfacePanel>();
            // One pass per side, each tuple pairing the side's prefix with the panel method its
            // drawer button calls. "Left" yields the objects "LeftWindow" and "LeftDrawerBtn" and
            // the fields "mLeftWindowParent" and "mLeftClickChouBtn", with OnClickShouSuoBtn as
            // the click; "Right" yields the same names with Right and calls
            // OnClickShouSuoBtn_Right.
            foreach (var (side, open) in new (string, UnityEngine.Events.UnityAction)[] { ("Left", panel.OnClickShouSuoBtn), ("Right", panel.OnClickShouSuoBtn_Right) })
            {
                var parent = Build.Ui<RectTransform>(prefab, side + "Window");
                // Both window parents start at 320 by 900.
                parent.sizeDelta = new Vector2(320, 900);
                Build.Set(panel, $"m{side}WindowParent", parent);
                var drawer = Build.Ui<Button>(parent.gameObject, side + "DrawerBtn");
                drawer.onClick.AddPersistentListener(open);
                var icons = drawer.gameObject.AddComponent<ChouTiBtnClick>();
                // The icons' unset widgets are filled before the Find below. Find returns null
                // when no child of that name exists, and GetComponent on that null would throw.
                EngineHost.FillWidgets(icons);
                // Of the drawer's icons, mZhanKaiImg starts with its image turned off.
                icons.transform.Find("mZhanKaiImg").GetComponent<Image>().enabled = false;
                Build.Set(panel, $"m{side}ClickChouBtn", icons);
            }
            // Views and ToolBar run before RightClickMenu because the menu takes the tool bar as
            // its linkageButton.
            Build.Set(panel, "viewWinTool", Views(prefab));
            var tools = ToolBar(prefab);
            Build.Set(panel, "toggleGroupControl", tools);
            Build.Set(panel, "uiRightClickPopUpWindow", RightClickMenu(prefab, tools));
            TitleBar(prefab, panel);
            // The guide is kept hidden. Its two step buttons are hidden too, and each one calls
            // OnClickStepAdd.
            var guide = Build.Ui<GuideController>(prefab, "Guide");
            var steps = new List<GameObject>();
            foreach (var step in new[] { "Step1", "Step2" })
            {
                var next = Build.Ui<Button>(guide.gameObject, step);
                next.onClick.AddPersistentListener(guide.OnClickStepAdd);
                next.gameObject.SetActive(false);
                // mGuideSteps keeps the order of the array, so Step1 is at index 0 and Step2 at
                // index 1.
                steps.Add(next.gameObject);
            }
            Build.Set(guide, "mGuideSteps", steps);
            guide.gameObject.SetActive(false);
            Build.Set(panel, "mGuideController", guide);
            EditorParts.Build(prefab);
            EditorPages.Build(prefab);

            // These three work on prefabs of their own from the engine host and take no object
            // built above.
            Settings();
            FreeCamera();
            VersionMessage();
        }

        /// <summary>Resources "UIRoot"'s windows that the panel opens: the save window, which ShowSaveSceneWidowCom finds in the
        /// scene, shut (alpha 0) until opened; the pop-ups that slide in (started, so their panels can move at once), out of view.</summary>
        public static void PopUps(GameObject uiRoot)
        {
            // Each builder hangs its own window under uiRoot, and none of them uses an object
            // another one made.
            SaveWindow(uiRoot);
            ImportPop(uiRoot);
            FbxSettings(uiRoot);
            Groups(uiRoot);
        }

        static void SaveWindow(GameObject uiRoot)
        {
            var window = Build.Ui<SaveSceneWindow>(uiRoot, "SaveSceneWindow");
            Build.Shut(window);
            // coverTog and newTog share one ToggleGroup, so turning one on turns the other off.
            var modes = window.gameObject.AddComponent<ToggleGroup>();
            foreach (var mode in new[] { "coverTog", "newTog" })
            {
                var toggle = Build.Ui<Toggle>(window.gameObject, mode);
                toggle.group = modes;
                Build.Set(window, mode, toggle);
            }
            // Cover is the mode that is on at the start.
            window.transform.Find("coverTog").GetComponent<Toggle>().isOn = true;
            // errorMsgObj is looked up only after Fill has filled the window's unset widgets. It
            // starts hidden.
            Fill(window);
            window.transform.Find("errorMsgObj").gameObject.SetActive(false);
        }

        // the three camera views (large, two small with their captions), the slide button (child 3), the aim buttons, the axis gizmo's view
        static ViewWinTool Views(GameObject panel)
        {
            var tool = Build.Ui<ViewWinTool>(panel, "ViewWin");
            Build.Set(tool, "fullScreenImg", Build.Ui<RawImage>(tool.gameObject, "FullScreen"));
            foreach (var field in new[] { "smallScreenImg", "smallScreenImg2" })
            {
                var frame = Build.Ui<RectTransform>(tool.gameObject, field + "Frame");
                Build.Ui<TextMeshProUGUI>(frame.gameObject, "Caption");
                var image = Build.Ui<RawImage>(frame.gameObject, "Image");
                // Both small views are 240 by 135, the 16:9 shape (240 / 16 = 15, 15 × 9 = 135).
                image.rectTransform.sizeDelta = new Vector2(240, 135);
                Build.Set(tool, field, image);
            }
            // The slide button has no field. It is found by its place, child 3 after FullScreen
            // and the two frames at 0, 1 and 2, so a child added before it shifts that index.
            Build.Ui<Image>(Build.Ui<Button>(tool.gameObject, "SlideBtn").gameObject, "Icon");
            var buttons = Build.Ui<RectTransform>(tool.gameObject, "CtrlBtns").gameObject;
            Build.Set(tool, "ctrlBtnParent", buttons);
            // The aim-main and aim-all buttons are kept in fields, while the aim-zero button only
            // gets its listener.
            tool.Aim_MainCamera = Build.Ui<Button>(buttons, "AimMainBtn");
            tool.Aim_MainCamera.onClick.AddPersistentListener(tool.Event_AutoMoveMainCameraToTarget);
            tool.Aim_AllCamera = Build.Ui<Button>(buttons, "AimAllBtn");
            tool.Aim_AllCamera.onClick.AddPersistentListener(tool.Event_AutoMoveAllCameraToTarget);
            Build.Ui<Button>(buttons, "AimZeroBtn").onClick.AddPersistentListener(tool.Event_AutoMoveAllCameraToZero);
            tool.sceneGizmos_RImg = Build.Ui<RawImage>(tool.gameObject, "SceneGizmos");
            // Three slots, all null at this point.
            tool._axisFrons = new Transform[3];
            return tool;
        }

        // the tool bar: one group of tools (select first, move, rotate, scale), the one-shot buttons (undo, redo, copy, delete,
        // align left, centre and right on two or more models, hide the selected or the others, show all);
        // the right-click menu's items switch on the tools of the same name
        static ToggleGroupControl ToolBar(GameObject panel)
        {
            var bar = Build.Ui<ToggleGroupControl>(panel, "ToolBar");
            // Each call adds one toggle with a Label under the bar. Its ToggleData holds the state
            // the toggle switches to, min (the fewest selected models it needs, where -1 is left
            // as given) and whether it acts as a one-shot button. Children are added in call
            // order.
            ToggleData Tool(string name, StatesManager.E_StateType state, int min = -1, bool button = false)
            {
                var toggle = Build.Ui<Toggle>(bar.gameObject, name);
                Build.Ui<TextMeshProUGUI>(toggle.gameObject, "Label");
                var data = toggle.gameObject.AddComponent<ToggleData>();
                data.inState = state;
                data.min = min;
                data.isButton = button;
                return data;
            }
            var undo = Tool("ShangYiBu", StatesManager.E_StateType.State_Combined, button: true);
            var redo = Tool("XiaYiBu", StatesManager.E_StateType.State_Combined, button: true);
            undo.isInState = redo.isInState = false;                          // their actions, no state (the one they leave runs nowhere)
            var select = Tool("XuanZe", StatesManager.E_StateType.State_BoxSelected);
            // The select tool cannot be switched off by clicking it again, so one tool stays on.
            select.isCanClickClose = false;
            // Move, rotate and scale need one selected model; the three align tools below need
            // two.
            var move = Tool("PingYi", StatesManager.E_StateType.State_DragMove, 1);
            var rotate = Tool("XuanZhuan", StatesManager.E_StateType.State_DragRotate, 1);
            var scale = Tool("BianJi", StatesManager.E_StateType.State_DragScale, 1);
            var copy = Tool("FuZhi", StatesManager.E_StateType.State_Copy, 1, true);
            var delete = Tool("ShanChu", StatesManager.E_StateType.State_Delete, 1, true);
            var alignLeft = Tool("ZuoDuiQi", StatesManager.E_StateType.State_LeftAlign, 2, true);
            var alignCentre = Tool("ZhongXinDuiQi", StatesManager.E_StateType.State_CenterAlign, 2, true);
            var alignRight = Tool("YouDuiQi", StatesManager.E_StateType.State_RightAlign, 2, true);
            var hide = Tool("YinCangXuanZhong", StatesManager.E_StateType.State_HideEntitys, 1, true);
            var hideOthers = Tool("YinCangQiTa", StatesManager.E_StateType.State_HideOtherEntitys, 1, true);
            var showAll = Tool("JiHuoSuoYou", StatesManager.E_StateType.State_ActivateAllEntitys, button: true);
            // The first group lists the four tools. The second lists the one-shot actions in the
            // order they are shown. The group names are kept as written.
            bar.toggles = new List<GroubToggleSave>
            {
                new GroubToggleSave { groupName = "工具", toggles = new List<ToggleData> { select, move, rotate, scale } },
                new GroubToggleSave { groupName = "操作", toggles = new List<ToggleData> { undo, redo, copy, delete, alignLeft, alignCentre, alignRight, hide, hideOthers, showAll } },
            };
            // Select is the toggle that is on at the start.
            bar.startOnToggle = select.GetComponent<Toggle>();
            // Only undo, redo and scale get fields of their own.
            Build.Set(bar, "mShangYiBuBtn", undo);
            Build.Set(bar, "mXiaYiBuBtn", redo);
            Build.Set(bar, "mSuoFangBtn", scale);
            // GetComponentsInChildren returns the tools in child order, which is the order of the
            // Tool calls and not the order of the groups. Undo is index 0, redo 1 and select 2.
            Build.Set(bar, "mAllBtnArr", bar.GetComponentsInChildren<ToggleData>(true).Select(tool => tool.gameObject).ToList());   // all, in their order
            return bar;
        }

        // the menu's window (shut by its first InitWindows) with its background and the item the others are copied from
        static UI_RightClickPopUpWindow RightClickMenu(GameObject panel, ToggleGroupControl tools)
        {
            var menu = Build.Ui<UI_RightClickPopUpWindow>(panel, "RightClickMenu");
            menu.selectWindow = Build.Ui<RectTransform>(menu.gameObject, "Window");
            menu.background = Build.Ui<RectTransform>(menu.selectWindow.gameObject, "Background");
            // Items is the parent the copied entries go under.
            menu.toggleGroup = Build.Ui<RectTransform>(menu.selectWindow.gameObject, "Items");
            Build.Ui<TextMeshProUGUI>(Build.Ui<Button>(menu.toggleGroup.gameObject, "Item").gameObject, "Label");
            // Linking to the tool bar lets an item switch on the tool of the same name.
            menu.linkageButton = tools;
            return menu;
        }

        // the title bar: the scene's name, the modes, the file and help menus, save, the planes, the colour, the path buttons, back,
        // the camera views (and the mask over them while a path is edited), the options menu with the settings
        static void TitleBar(GameObject prefab, UIModelInterfacePanel panel)
        {
            var title = Build.Ui<TitleBtnGroup>(prefab, "TitleBar");
            Build.Set(panel, "titleBtnGroup", title);
            Build.Set(panel, "topTitleObj", title.transform);
            Build.Set(panel, "targetSceneNameText", Build.Ui<TextMeshProUGUI>(title.gameObject, "SceneName"));
            var modes = Build.Ui<ToggleGroup>(title.gameObject, "Modes");
            // The mode toggles share one group, and each becomes the next child in the array's
            // order.
            foreach (var mode in new[] { "EditorTog", "SimPathEditorTog", "PlcTog" })
                Build.Ui<Toggle>(modes.gameObject, mode).group = modes;
            // Child 0 is EditorTog, which is on at the start. Child 2 is PlcTog, whose changes go
            // to OnPlcConfigTogValueChange. Reordering the array changes which toggle each of
            // these lines reaches.
            modes.transform.GetChild(0).GetComponent<Toggle>().isOn = true;
            modes.transform.GetChild(2).GetComponent<Toggle>().onValueChanged.AddPersistentListener(panel.OnPlcConfigTogValueChange);

            var left = Build.Ui<RectTransform>(title.gameObject, "LeftBtnGroup").gameObject;
            Build.Set(title, "leftBtnGroups", left);
            var files = Menu<UIFileOperationView>(left, "FileTog", "FileMenu");
            // Menu returns only the menu, so the file toggle is found again by its name.
            Build.Set(files, "toggle", left.transform.Find("FileTog").GetComponent<Toggle>());
            Buttons(files.gameObject, ("SaveBtn", files.OnClickSaveBtn), ("OpenBtn", files.OnClickOpenBtn), ("NewBtn", files.OnClickNewBtn),
                ("ImportSceneBtn", files.OnClickImportSceneBtn), ("ExportSceneBtn", files.OnClickExportSceneBtn), ("ImportModelBtn", files.SelectFBXFile), ("ModelGroupsBtn", files.OpenFBXGroup));
            var help = Menu<UIHelpOperationView>(left, "HelpTog", "HelpMenu");
            Buttons(help.gameObject, ("ContactBtn", help.ContactUs), ("ManualBtn", help.OpenUserManual), ("VersionBtn", help.OpenVersionMessageAsync));
            Build.Set(title, "arrowShowBtn", Build.Ui<Button>(title.gameObject, "ArrowShowBtn").gameObject);

            var save = Build.Ui<Button>(title.gameObject, "SaveBtn");
            save.onClick.AddPersistentListener(title.OnClickSaveBtn);
            var planes = Build.Ui<Toggle>(title.gameObject, "PlaneTog");
            // Planes are shown at the start.
            planes.isOn = true;
            planes.onValueChanged.AddPersistentListener(title.OnClickActivePlaneTog);
            title.ColorPickerTrigger = Build.Ui<ColorPickerTrigger>(title.gameObject, "ColorPicker");
            EngineHost.FillWidgets(title.ColorPickerTrigger);
            // The three buttons of the editing mode.
            Build.Set(title, "editorBtnList", new List<GameObject> { save.gameObject, planes.gameObject, title.ColorPickerTrigger.gameObject });

            var play = Build.Ui<Button>(title.gameObject, "PlayPathBtn");
            // The play button passes itself to OnClickPlayAllPathBtn.
            play.onClick.AddPersistentListener<Button>(title.OnClickPlayAllPathBtn, play);
            Build.Ui<RectTransform>(play.gameObject, "Normal");
            // Of the play button's two looks, Normal shows and Select is hidden.
            Build.Ui<RectTransform>(play.gameObject, "Select").gameObject.SetActive(false);
            var views = Build.Ui<UICameraChangeView>(title.gameObject, "CameraViews");
            Build.Set(views, "titleBtnGroup", title);
            // View modes: 0 is free, 1 is top, 2 is left.
            foreach (var (name, mode) in new[] { ("FreeViewBtn", 0), ("TopViewBtn", 1), ("LeftViewBtn", 2) })
                Build.Ui<Button>(views.gameObject, name).onClick.AddPersistentListener<int>(views.OnBtnClick, mode);
            var addCamera = Build.Ui<Toggle>(title.gameObject, "AddCamera");
            var cameras = Build.Ui<RectTransform>(addCamera.gameObject, "AddCameraMenu").gameObject;
            cameras.SetActive(false);
            // The toggle's bool goes straight to SetActive, so checking it shows the camera menu
            // and unchecking hides it.
            addCamera.onValueChanged.AddPersistentListener(cameras.SetActive);
            foreach (var (name, mode) in new[] { ("PathCameraBtn", 0), ("FreeCameraBtn", 1) })
                Build.Ui<Button>(cameras, name).onClick.AddPersistentListener<int>(views.OnAddCameraBtnClick, mode);
            var exit = Build.Ui<Button>(title.gameObject, "ExitPathBtn");
            exit.onClick.AddPersistentListener(title.OnClickExitPathEditorBtn);
            // The path-editing buttons are all hidden at the start.
            Build.Set(title, "pathEditorBtnList", new List<GameObject> { play.gameObject, addCamera.gameObject, exit.gameObject });
            foreach (var path in new Component[] { play, addCamera, exit }) path.gameObject.SetActive(false);
            var mask = Build.Ui<Button>(title.gameObject, "PlayAllPathMask");
            mask.gameObject.SetActive(false);
            // The mask starts hidden.
            Build.Set(panel, "playAllPathEnableMaskBtn", mask);
            Build.Ui<Button>(title.gameObject, "BackBtn").onClick.AddPersistentListener(title.OnClickBackBtn);

            var options = Build.Ui<UIOpoitionOperationView>(title.gameObject, "Options");
            // This button only ever passes true, so it shows the options and never hides them.
            Build.Ui<Button>(title.gameObject, "OptionsBtn").onClick.AddPersistentListener<bool>(options.gameObject.SetActive, true);
            var languages = Build.Ui<RectTransform>(options.gameObject, "Languages").gameObject;
            // m_Child is the language list, hidden at the start like the options themselves.
            Build.Set(options, "m_Child", languages);
            Buttons(options.gameObject, ("LanguageBtn", options.OnClickBtn), ("SettingBtn", options.OnClickSettingBtn));
            Buttons(languages, ("ChineseBtn", options.OnClickChinese), ("EnglishBtn", options.OnClickEnglish));
            languages.SetActive(false);
            options.gameObject.SetActive(false);
        }

        // a toggle that shows a menu of T (shut)
        static T Menu<T>(GameObject parent, string toggle, string name) where T : Component
        {
            var opens = Build.Ui<Toggle>(parent, toggle);
            var menu = Build.Ui<T>(parent, name);
            // The toggle's bool goes to SetActive: on shows the menu, off hides it.
            opens.onValueChanged.AddPersistentListener(menu.gameObject.SetActive);
            menu.gameObject.SetActive(false);
            return menu;
        }

        static void Buttons(GameObject parent, params (string name, UnityEngine.Events.UnityAction click)[] buttons)
        {
            // Each pair becomes a named button under the parent, and its click runs the given
            // action.
            foreach (var (name, click) in buttons) Build.Button(parent, name, click);
        }

        // Resources "SettingPanel": the three speeds with their percents, the buttons, a row per hotkey
        static void Settings()
        {
            var settings = EngineHost.Prefab("SettingPanel").AddComponent<SettingPanel>();
            EngineHost.FillWidgets(settings);
            // Array order is fixed: index 0 KeySpeedText, 1 WheelSpeedText, 2 RationSpeedText.
            Build.Set(settings, "keySpeedText", Array.ConvertAll(new[] { "KeySpeedText", "WheelSpeedText", "RationSpeedText" },
                name => Build.Ui<TextMeshProUGUI>(settings.gameObject, name)));
            // One row per HotKey value, named after the value, so adding a value to HotKey adds a
            // row.
            foreach (HotKey key in Enum.GetValues(typeof(HotKey)))
            {
                var row = Build.Ui<HotKeyItem>(settings.gameObject, key.ToString());
                row.hotKey = key;
                var button = Build.Ui<Button>(row.gameObject, "Button");
                // The new Image becomes the button's graphic.
                button.image = button.gameObject.AddComponent<Image>();
                // The row's other widgets are filled only after its button exists.
                EngineHost.FillWidgets(row);
            }
        }

        // Resources "FreeCameraView": the recorded time, start (shown while idle or paused), pause (while recording), stop
        static void FreeCamera()
        {
            var view = EngineHost.Prefab("FreeCameraView").AddComponent<FreeCameraView>();
            Buttons(view.gameObject, ("StartBtn", view.OnClickStartRecord), ("PauseBtn", view.OnClickPauseRecord), ("StopBtn", view.OnClickStopRecord));
            // StartBtn and PauseBtn are found again by name after Buttons has made them, and they
            // fill the two fields.
            Build.Set(view, "mPlayButton", view.transform.Find("StartBtn").gameObject);
            Build.Set(view, "mPauseButton", view.transform.Find("PauseBtn").gameObject);
            EngineHost.FillWidgets(view);
        }

        // Resources "VersionMsg", which the help menu opens: the version notes, close
        static void VersionMessage()
        {
            var message = EngineHost.Prefab("VersionMsg").AddComponent<VersionMsg>();
            Build.Set(message, "txt", Build.Ui<TextMeshProUGUI>(message.gameObject, "Text"));
            Buttons(message.gameObject, ("CloseBtn", message.Close));
        }

        // the import pop-up: name, group, icon, the units (mm first), its sliding panel
        static void ImportPop(GameObject uiRoot)
        {
            var pop = Build.Ui<ImportFbxPop>(uiRoot, "ImportFbxPop");
            var units = pop.gameObject.AddComponent<ToggleGroup>();
            // The unit toggles share one group. Switching from MM to CM sends ChangeMM(false) as
            // the group turns MM off and ChangeCM(true) for CM, so each handler sees both sides of
            // the change.
            foreach (var (name, unit) in new (string, UnityEngine.Events.UnityAction<bool>)[] { ("MM", pop.ChangeMM), ("CM", pop.ChangeCM), ("M", pop.ChangeM) })
            {
                var toggle = Build.Ui<Toggle>(pop.gameObject, name);
                toggle.group = units;
                toggle.onValueChanged.AddPersistentListener(unit);
            }
            // mTog is the MM toggle.
            Build.Set(pop, "mTog", pop.transform.Find("MM").GetComponent<Toggle>());
            Build.Set(pop, "popWindow", SlidingPanel(pop.gameObject));
            Fill(pop);
            Buttons(pop.gameObject, ("IconBtn", pop.SelectIcon), ("ConfirmBtn", pop.Comfirm), ("CloseBtn", pop.ClosePop));
        }

        // an imported model's settings: its group, icon, delete, its sliding panel
        static void FbxSettings(GameObject uiRoot)
        {
            // FillWidgets is called directly here, without Fill's step for input-field text.
            var view = Build.Ui<FbxSettingView>(uiRoot, "FbxSettingView");
            Build.Set(view, "popWindow", SlidingPanel(view.gameObject));
            EngineHost.FillWidgets(view);
            Buttons(view.gameObject, ("IconBtn", view.SelectIcon), ("ConfirmBtn", view.OnConfirm), ("DeleteBtn", view.OnClickDelete), ("CloseBtn", view.Close));
        }

        // the groups of imported models: a row each copied from the row kept in it (hidden), its sliding panel
        static void Groups(GameObject uiRoot)
        {
            var view = Build.Ui<GroupView>(uiRoot, "GroupView");
            var panel = SlidingPanel(view.gameObject);
            Build.Set(view, "popWindow", panel);
            Build.Set(view, "content", Build.Ui<RectTransform>(view.gameObject, "Content"));
            // The row is built inside the view and kept hidden as the source that rows are copied
            // from.
            var row = Build.Ui<GroupChild>(view.gameObject, "GroupChild");
            Fill(row);
            // The up, down and delete buttons are found by these names after Fill, and each calls
            // the row's method of the same purpose.
            foreach (var (name, click) in new (string, UnityEngine.Events.UnityAction)[] { ("up", row.Up), ("down", row.Down), ("delete", row.Delete) })
                row.transform.Find(name).GetComponent<Button>().onClick.AddPersistentListener(click);
            row.gameObject.SetActive(false);
            Build.Set(view, "groupChildPrefab", row);
            EngineHost.FillWidgets(view);
            // CloseBtn calls the sliding panel's OnExit, not a method of the view.
            Buttons(view.gameObject, ("AddBtn", view.AddGroup), ("ConfirmBtn", view.OnConfirm), ("CloseBtn", panel.OnExit));
        }

        // the unset widgets filled, the input fields with the text they show, which they need to take focus
        static void Fill(Component view)
        {
            EngineHost.FillWidgets(view);
            // With true, inactive children are included, so input fields under hidden objects get
            // their text too.
            foreach (var input in view.GetComponentsInChildren<TMP_InputField>(true)) Build.Text(input);
        }

        // a pop-up's panel, below the screen until it slides in
        static PopWindow SlidingPanel(GameObject pop)
        {
            var panel = Build.Ui<PopWindow>(pop, "Panel");
            // 1080 units straight down.
            var below = new Vector3(0, -1080, 0);
            // startPos and the starting position are the same point, so the panel starts where it
            // is kept when out of view.
            Build.Set(panel, "startPos", below);
            ((RectTransform)panel.transform).anchoredPosition = below;
            return panel;
        }
    }
}
