using EditorMode;
using EditorMode.Model;
using EditorMode.Model.Environment;
using EditorMode.UI;
using EditorMode.UI.Resource;
using EditorMode.UI.RightTools;
using EditorMode.UI.TopTools;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Tests.Legacy.LegacyScene;

namespace Tests.Legacy
{
    /// <summary>
    /// The legacy editor's scene (build 1) as its Inspector wires it: GameMainMgr with its managers and
    /// gizmo, the UI manager with the top, left and right toolbars and the drawing tool, each with the
    /// children its code looks up by index or name, and the Resources prefabs the toolbars load.
    /// </summary>
    class EditorScene
    {
        public GameMainMgr Main;
        public TransformGizmos Gizmos;
        public GraphicTool Graphic;
        public Camera Camera;
        public MainInterfaceUI.UI_DoubleSelectionWindow PopUp;

        public EditorScene()
        {
            var popUps = new GameObject("PopWindows").AddComponent<MainInterfaceUI.UI_PopWindowsControl>();
            PopUp = Tests.Framework.Prefabs.Place(Tests.Framework.Prefabs.Make<MainInterfaceUI.UI_DoubleSelectionWindow>("DoubleSelectionWindow"));
            PopUp.transform.SetParent(popUps.transform, false);
            new GameObject("Confirm").AddComponent<Button>().transform.SetParent(PopUp.buttonGroup.transform, false);
            new GameObject("Cancel").AddComponent<Button>().transform.SetParent(PopUp.buttonGroup.transform, false);
            popUps.doubleSelectionWindow = PopUp;
            Camera = Host();

            Gizmos = new GameObject("TransformGizmos").AddComponent<TransformGizmos>();
            new GameObject("Move").transform.SetParent(Gizmos.transform);
            new GameObject("Rotate").transform.SetParent(Gizmos.transform);

            Main = new GameObject("GameMainMgr").AddComponent<GameMainMgr>();
            Main._TransformGizmos = Gizmos;
            Main._ModelManager = new GameObject("ModelManager").AddComponent<ModelManager>();
            Main._EquipmentManager = new GameObject("EquipmentManager").AddComponent<EquipmentManager>();
            Main._GoodsManager = new GameObject("GoodsManager").AddComponent<GoodsManager>();

            var canvas = Node<Canvas>(null, "Canvas");
            var ui = Main._UIManager = Node<UIManager>(canvas.transform, "UIManager");
            ui._TopToolBarControl = TopBar(ui.transform);
            ui._LeftToolBarControl = LeftBar(ui.transform);
            ui._RightToolBarControl = RightBar(ui.transform);
            ui._GraphicTool = Graphic = GraphicTool(ui.transform);
            ResourcesPrefabs();
            Graphic.OnInitializedUI();                                                  // GameGizmos.Start does this

            var floor = GameObject.CreatePrimitive(PrimitiveType.Cube);
            floor.name = "Floor";
            floor.layer = LayerMask.NameToLayer("Floor");
            floor.transform.position = new Vector3(0, -0.5f, 0);
            floor.transform.localScale = new Vector3(200, 1, 200);
        }

        TopToolBarControl TopBar(Transform parent)
        {
            var bar = Node<TopToolBarControl>(parent, "TopToolBar");
            Node<RectTransform>(bar.transform, "Title");
            var tools = Node<RectTransform>(bar.transform, "Tools");
            Tool<ClickSelection_UITopTool>(tools).Inspector(Gizmos);
            Tool<BoxSelection_UITopTool>(tools).Inspector(Gizmos)._ToolType = TopToolType.BoxSelection;
            Tool<Translate_UITopTool>(tools)._TransformGizmos = Gizmos;
            Tool<Rotate_UITopTool>(tools)._TransformGizmos = Gizmos;
            Tool<Copy_UITopTool>(tools)._TransformGizmos = Gizmos;
            Tool<Delete_UITopTool>(tools)._TransformGizmos = Gizmos;
            Tool<LeftAligned_UITopTool>(tools)._TransformGizmos = Gizmos;
            Tool<CenterVertAligned_UITopTool>(tools)._TransformGizmos = Gizmos;
            Tool<RightAligned_UITopTool>(tools)._TransformGizmos = Gizmos;
            Tool<TopAligned_UITopTool>(tools)._TransformGizmos = Gizmos;
            Tool<CenterHorAligned_UITopTool>(tools)._TransformGizmos = Gizmos;
            Tool<BottonAligned_UITopTool>(tools)._TransformGizmos = Gizmos;
            return bar;
        }

        static T Tool<T>(Transform tools) where T : BaseUITopTool
        {
            var tool = Node<Image>(tools, typeof(T).Name).gameObject.AddComponent<T>();
            return tool;
        }

        LeftToolsControl LeftBar(Transform parent)
        {
            var bar = Node<LeftToolsControl>(parent, "LeftToolBar");
            bar._TransformGizmos = Gizmos;
            var three = Node<RectTransform>(bar.transform, "ThreeLevel");
            Node<RectTransform>(bar.transform, "TwoLevel");
            var one = Node<RectTransform>(bar.transform, "OneLevel");

            var models = Page(three, "ModelPage", "Type");
            Node<TMP_Dropdown>(models.GetChild(1), "Dropdown").captionText = Node<TextMeshProUGUI>(models, "Caption");
            var motion = Page(three, "MotionPage", "New");
            Node<Button>(motion.GetChild(1), "NewPath");
            var editor = Node<RectTransform>(motion, "EditorPage");
            var title = Node<RectTransform>(editor, "Title");
            Node<TextMeshProUGUI>(title, "Name");
            Node<Button>(title, "Close");
            Node<RectTransform>(editor, "1");
            Node<RectTransform>(editor, "2");
            var rate = Node<TMP_InputField>(Node<RectTransform>(Node<RectTransform>(editor, "Rate"), "Row"), "Input");
            rate.textComponent = Node<TextMeshProUGUI>(rate.transform, "Text");
            Page(three, "DataPage", "Spare");

            bar._oneLevelUIItem = new UIItem_SidePopText[3];
            bar._oneLevelSprite = new Sprite[6];
            for (int i = 0; i < 3; i++)
            {
                var item = bar._oneLevelUIItem[i] = Node<UIItem_SidePopText>(one, "Item" + i);
                Node<TextMeshProUGUI>(Node<RectTransform>(item.transform, "Pop"), "Text");
                Node<Image>(Node<Image>(item.transform, "BG").transform, "Icon");
            }
            return bar;
        }

        /// <summary>A page of the third level: a scroll view (content under the viewport), a row, the scrollbar.</summary>
        static RectTransform Page(Transform three, string name, string row)
        {
            var page = Node<RectTransform>(three, name);
            Node<RectTransform>(Node<RectTransform>(page, "Viewport"), "Content");
            Node<RectTransform>(page, row);
            Node<Scrollbar>(page, "Scrollbar");
            return page;
        }

        static RightToolBarControl RightBar(Transform parent)
        {
            var bar = Node<RightToolBarControl>(parent, "RightToolBar");
            Node<RectTransform>(bar.transform, "Property");
            Node<Toggle>(Node<RectTransform>(bar.transform, "Title"), "PropertyToggle");
            Node<RectTransform>(bar.transform, "DataInterface");
            return bar;
        }

        static GraphicTool GraphicTool(Transform parent)
        {
            var tool = Node<GraphicTool>(parent, "GraphicTool");
            tool._DrawGraphic = Node<DrawGraphic>(tool.transform, "DrawGraphic");
            tool._DrawGizmos = Node<DrawGraphic>(tool.transform, "DrawGizmos");
            tool._TextMeshPro = Node<TextMeshProUGUI>(tool.transform, "LengthText");
            tool._BuildMaterial = new Material(Shader.Find("Standard"));
            tool._FloorMaterial = new Material(Shader.Find("Standard"));
            tool._graphicColor = new Color32(255, 255, 255, 255);
            var buttons = Node<RectTransform>(tool.transform, "Buttons");
            buttons.SetSiblingIndex(0);
            Node<Image>(buttons, "Return");
            Node<Image>(buttons, "Facades");
            Node<Image>(buttons, "Walls");
            var inputs = Node<RectTransform>(tool.transform, "Inputs");
            inputs.SetSiblingIndex(1);
            Node<TextMeshProUGUI>(inputs, "Caption");
            foreach (var row in new[] { "墙厚", "方向", "墙高" })
            {
                var input = Node<TMP_InputField>(Node<RectTransform>(inputs, row), "Input");
                input.textComponent = Node<TextMeshProUGUI>(input.transform, "Text");
            }
            return tool;
        }

        static void ResourcesPrefabs()
        {
            var button = EngineHost.Prefab("UI/LeftToolBar/UI_Image_Text");
            button.AddComponent<Image>();
            Node<TextMeshProUGUI>(button.transform, "Text");

            var path = EngineHost.Prefab("UI/LeftToolBar/MotionUI/MotionPathUI");
            path.AddComponent<Image>();
            var name = Node<TMP_InputField>(path.transform, "Name");
            name.textComponent = Node<TextMeshProUGUI>(name.transform, "Text");
            Node<Image>(path.transform, "Play");
            Node<Image>(path.transform, "Edit");
            Node<Button>(path.transform, "Delete");

            Row<SimpleTitle_UIEditorItem>("SimpleTitle", RightToolBarControl._UIEditorItemType.title, 0);
            Row<SimpleTitleText_UIEditorItem>("SimpleTitleText", RightToolBarControl._UIEditorItemType.titleText, 1);
            Row<SimpleTitleInput_UIEditorItem>("SimpleTitleInput", RightToolBarControl._UIEditorItemType.titleInput, 1);
            Row<SimpleTitleInputText_UIEditorItem>("SimpleTitleInputText", RightToolBarControl._UIEditorItemType.titleInputText, 2);

            EngineHost.Prefab("Model/Arrow").AddComponent<BoxCollider>();

            // the buttons' icons, Resources "UI\Texture\<caption>": the menus' and the catalogue's
            var captions = new[] { "建筑", "设备", "摄像头", "输送线", "AGV", "数据源", "数据配置", "数据项", "数据转义" }
                .Concat(System.IO.File.ReadAllLines(System.IO.Path.Combine(Application.streamingAssetsPath, "Tables", "model.csv")).Skip(1).Select(l => l.Split(',')[2]));
            foreach (var caption in captions) EngineHost.Assets["UI\\Texture\\" + caption] = new Texture2D(8, 8);
        }

        static void Row<T>(string name, RightToolBarControl._UIEditorItemType type, int inputs) where T : Base_UIEditorItem
        {
            var row = EngineHost.Prefab("UI/UIEditorItem/" + name);
            row.AddComponent<TextMeshProUGUI>();
            if (type == RightToolBarControl._UIEditorItemType.titleText) Node<TextMeshProUGUI>(row.transform, "Text");
            if (inputs > 0 && type != RightToolBarControl._UIEditorItemType.titleText)
            {
                var input = Node<TMP_InputField>(row.transform, "Input");
                input.textComponent = Node<TextMeshProUGUI>(input.transform, "Text");
            }
            if (inputs > 1) Node<TextMeshProUGUI>(row.transform, "Unit");
            row.AddComponent<T>()._ItemType = type;
        }
    }

    static class SelectionToolInspector
    {
        public static T Inspector<T>(this T tool, TransformGizmos gizmos) where T : Selection_UITopTool
        {
            tool._TransformGizmos = gizmos;
            return tool;
        }
    }
}
