// The legacy editor's scene (build index 2 of the menu, 1 of the login scene): GameMainMgr with its managers, the
// transform gizmo, the UI manager with the top, left and right tool bars and the drawing tool, each with the children
// its code finds by index or name; the floor; the active PoolRoot the goods go back to; the main camera looking down.
// GameGizmos is the ECS editor's entry object: here it only holds the camera and the tools (its Start, which sets that
// editor going, is off).
using EditorMode;
using EditorMode.Model;
using EditorMode.Model.Environment;
using EditorMode.UI;
using EditorMode.UI.Resource;
using EditorMode.UI.TopTools;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Start.Nodes;

namespace Start
{
    static class EditorScene
    {
        public static GameObject[] Load()
        {
            var common = Common(new Vector3(0, 50, 0), new Vector3(90, 0, 0));
            var camera = common[0].GetComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 10;

            var gizmo = Build.Root("TransformGizmos").AddComponent<TransformGizmos>();
            foreach (var handles in new[] { "Move", "Rotate" }) Node(gizmo.transform, handles);
            var main = Build.Root("GameMainMgr").AddComponent<GameMainMgr>();
            main._TransformGizmos = gizmo;
            main._ModelManager = Node<ModelManager>(main.transform, "ModelManager");
            main._EquipmentManager = Node<EquipmentManager>(main.transform, "EquipmentManager");
            main._GoodsManager = Node<GoodsManager>(main.transform, "GoodsManager");

            var canvas = Canvas();
            var ui = main._UIManager = Node<UIManager>(canvas.transform, "UIManager");
            ui._TopToolBarControl = TopBar(ui.transform, gizmo);
            ui._LeftToolBarControl = LeftBar(ui.transform, gizmo);
            ui._RightToolBarControl = Node<RightToolBarControl>(ui.transform, "RightToolBar");
            foreach (var part in new[] { "Property", "Title/PropertyToggle", "DataInterface" }) Node(ui._RightToolBarControl.transform, part);
            Node<Toggle>(ui._RightToolBarControl.transform, "Title/PropertyToggle");
            ui._GraphicTool = DrawingTool(ui.transform);

            var gizmos = Build.Root("GameGizmos");
            gizmos.AddComponent<GameGizmos>().enabled = false;
            (gizmos.GetComponent<GameGizmos>().TransformGizmos, gizmos.GetComponent<GameGizmos>().GraphicTool) = (gizmo, ui._GraphicTool);
            var floor = Build.Root("Floor");
            floor.layer = LayerMask.NameToLayer("Floor");
            floor.AddComponent<BoxCollider>().size = new Vector3(200, 0.01f, 200);
            return new[] { common[0], common[1], common[2], gizmo.gameObject, main.gameObject, canvas, gizmos, floor, Build.Root("PoolRoot") };
        }

        // the top bar: its title with the save and return buttons, then its tools (child 1), each on the slot of its tool type
        static TopToolBarControl TopBar(Transform parent, TransformGizmos gizmo)
        {
            var bar = Node<TopToolBarControl>(parent, "TopToolBar");
            Node<Button>(bar.transform, "Title/Save").onClick.AddPersistentListener(bar.Event_SaveTheSceneModels);
            Node<Button>(bar.transform, "Title/Return").onClick.AddPersistentListener(bar.Event_ReturnTheLastPage);
            var tools = Node(bar.transform, "Tools");
            Tool<ClickSelection_UITopTool>(tools)._TransformGizmos = gizmo;
            var box = Tool<BoxSelection_UITopTool>(tools);
            (box._TransformGizmos, box._ToolType, box._RepelToolType) = (gizmo, TopToolType.BoxSelection, new[] { TopToolType.ClickSelection });   // the two selections repel
            Tool<Translate_UITopTool>(tools)._TransformGizmos = gizmo;
            Tool<Rotate_UITopTool>(tools)._TransformGizmos = gizmo;
            Tool<Copy_UITopTool>(tools)._TransformGizmos = gizmo;
            Tool<Delete_UITopTool>(tools)._TransformGizmos = gizmo;
            Tool<LeftAligned_UITopTool>(tools)._TransformGizmos = gizmo;
            Tool<CenterVertAligned_UITopTool>(tools)._TransformGizmos = gizmo;
            Tool<RightAligned_UITopTool>(tools)._TransformGizmos = gizmo;
            Tool<TopAligned_UITopTool>(tools)._TransformGizmos = gizmo;
            Tool<CenterHorAligned_UITopTool>(tools)._TransformGizmos = gizmo;
            Tool<BottonAligned_UITopTool>(tools)._TransformGizmos = gizmo;
            return bar;
        }

        static T Tool<T>(Transform tools) where T : BaseUITopTool
        {
            Node<Image>(tools, typeof(T).Name);
            return Node<T>(tools, typeof(T).Name);
        }

        // the left bar: the third level's pages (child 0), the second level (1), the first level's three buttons (2)
        static LeftToolsControl LeftBar(Transform parent, TransformGizmos gizmo)
        {
            var bar = Node<LeftToolsControl>(parent, "LeftToolBar");
            bar._TransformGizmos = gizmo;
            var three = Node(bar.transform, "ThreeLevel");
            Node(bar.transform, "TwoLevel");
            var one = Node(bar.transform, "OneLevel");

            var models = Page(three, "ModelPage", "Type");
            Node<TMP_Dropdown>(models, "Type/Dropdown").captionText = Node<TextMeshProUGUI>(models, "Caption");
            var motion = Page(three, "MotionPage", "New");
            Node<Button>(motion, "New/NewPath");
            Node<TextMeshProUGUI>(motion, "EditorPage/Title/Name");
            Node<Button>(motion, "EditorPage/Title/Close");
            foreach (var part in new[] { "1", "2" }) Node(motion, "EditorPage/" + part);
            Input(motion, "EditorPage/Rate/Row/Input");
            Page(three, "DataPage", "Spare");

            bar._oneLevelUIItem = new UIItem_SidePopText[3];
            bar._oneLevelSprite = new Sprite[6];
            for (int i = 0; i < 3; i++)
            {
                var item = bar._oneLevelUIItem[i] = Node<UIItem_SidePopText>(one, "Item" + i);
                Node<TextMeshProUGUI>(item.transform, "Pop/Text");
                Node<Image>(item.transform, "BG");
                Node<Image>(item.transform, "BG/Icon");
            }
            return bar;
        }

        // a page of the third level: its scroll view (content under the viewport), a row, the scroll bar
        static Transform Page(Transform three, string name, string row)
        {
            var page = Node(three, name);
            Node(page, "Viewport/Content");
            Node(page, row);
            Node<Scrollbar>(page, "Scrollbar");
            return page;
        }

        static TMP_InputField Input(Transform parent, string path) => Build.Text(Node<TMP_InputField>(parent, path));

        // the drawing tool: its build type buttons (child 0) and input rows (child 1), the two drawing layers, the length label
        public static GraphicTool DrawingTool(Transform parent)
        {
            var tool = Node<GraphicTool>(parent, "GraphicTool");
            var buttons = new[] { "Return", "Facades", "Walls" };                          // build type -1 (none), 0, 1
            for (int i = 0; i < buttons.Length; i++)
            {
                Node<Image>(tool.transform, "Buttons/" + buttons[i]);
                Node<Button>(tool.transform, "Buttons/" + buttons[i]).onClick.AddPersistentListener(tool.Event_ChangeBuildType, i - 1);
            }
            Node<TextMeshProUGUI>(tool.transform, "Inputs/Caption");
            foreach (var row in new[] { "墙厚", "方向", "墙高" }) Input(tool.transform, $"Inputs/{row}/Input");
            tool._DrawGraphic = Node<DrawGraphic>(tool.transform, "DrawGraphic");
            tool._DrawGizmos = Node<DrawGraphic>(tool.transform, "DrawGizmos");
            tool._TextMeshPro = Node<TextMeshProUGUI>(tool.transform, "LengthText");
            tool._BuildMaterial = new Material(Shader.Find("Standard"));
            tool._FloorMaterial = new Material(Shader.Find("Standard"));
            tool._graphicColor = new Color32(255, 255, 255, 255);
            return tool;
        }
    }
}
