/*
 * Drives the legacy editor, opened through FrontEnd.OpenEditor, with pointer events, key and mouse
 * input and button clicks. It covers equipment snapping, the catalogue's lists, a motion path that
 * plays goods, the top tools, and a factory and equipment that are saved on leaving and read back.
 * The helpers below the tests are also used by other legacy tests. They reach the UI by child
 * index and object name, so they depend on the order and names in the scene hierarchy. Each test
 * ends with NoExceptions, so an exception logged at any point fails it.
 */
using System.Collections.Generic;
using System.Linq;
using EditorMode;
using EditorMode.UI.LeftTools.SecondLevel_Motion;
using EditorMode.UI.TopTools;
using MainInterfaceUI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Tests.Legacy.FrontEnd;

namespace Tests.Legacy
{
    /// <summary>A scene opened from the legacy menu in its editor: equipment from the catalogue, the tools, the factory, a path, the save and the way back.</summary>
    public class EditorTests
    {
        [Fact]
        public void CatalogueEquipmentSnapsEndToEndAndAPathThroughItPlaysWithGoods()
        {
            var main = OpenEditor();
            // The second piece is dropped at z = 2.5 and snapping pulls it to z = 2, where its
            // interface 1 links to the first piece's interface 0.
            var (first, second) = TwoPieces(main, new Vector3(0, 0, 2.5f));
            DragMoveTests.AssertNear(new Vector3(0, 0, 2), second.selfObj.transform.position);   // snapped end to end
            Assert.Same(first.interfaces[0], second.interfaces[1].linkInterface);

            Page(main).GetComponentInChildren<TMP_Dropdown>().value = 1;                         // the catalogue's other lists: 搬运类, the cameras
            Assert.Equal(new[] { "环形穿梭车", "水平平移车" }, Listed(main).Select(b => b.GetComponentInChildren<TextMeshProUGUI>().text));
            // Menu(0, 2) opens the third second-level item, whose list holds only the camera.
            Menu(main, 0, 2);
            var camera = Assert.Single(Listed(main));
            Assert.Equal("摄像机", camera.GetComponentInChildren<TextMeshProUGUI>().text);
            Drop(camera, new Vector3(3, 0, 0));
            // The camera lands in the model manager as its only model.
            Assert.Equal("摄像机", Assert.Single(main._ModelManager._Models)._ModelData._Name);

            var path = NewPath(main, first);                                                    // a path through the conveyors
            Assert.Equal(new[] { first, second }, path._PathModels);
            var row = main._MotionPage._ContentObj.GetComponentInChildren<MotionPathUI>();
            // Child 1 of a path row plays the path; NewPath uses child 2 to edit it.
            Pointer(row.transform.GetChild(1).gameObject, EventTriggerType.PointerDown);         // play
            Assert.True(path._IsPlayingAnim);
            var goods = main._GoodsManager;
            // RunUntil steps the engine until the condition holds, with the second argument
            // bounding the wait.
            Assert.True(EngineHost.RunUntil(() => goods._Goods.Count > 0, 5));
            var pallet = goods._Goods.Single();
            Assert.Equal("木托盘", pallet._ModelData._Name);                                     // the table's first goods
            // The wait for the pallet to return to PoolRoot is much longer, because it has to
            // cross both pieces first.
            Assert.True(EngineHost.RunUntil(() => pallet.selfObj.transform.parent.name == "PoolRoot", 1500));   // handed back at the end
            DragMoveTests.AssertNear(new Vector3(0, 0.5f, 2), pallet.selfObj.transform.position);      // on the last piece
            NoExceptions();
        }

        [Fact]
        public void TheTopToolsAlignCopyAndDeleteTheSelection()
        {
            var main = OpenEditor();
            Use<BoxSelection_UITopTool>(main);                                                  // the box selection, then the click selection again
            var (first, second) = TwoPieces(main, new Vector3(4, 0, 6));
            // Holding LeftControl while clicking adds to the selection. A Step after each key
            // change lets a frame see the new key state.
            Input.SetKey(KeyCode.LeftControl, true);                                            // both selected
            EngineHost.Step();
            Pointer(first._ModelData._Colliders[0].gameObject, EventTriggerType.PointerClick);
            Input.SetKey(KeyCode.LeftControl, false);
            EngineHost.Step();
            // The second piece comes first because it was already selected after its drop, and the
            // click added the first piece after it.
            Assert.Equal(new[] { second, first }, main._EquipmentManager.GetTheSelectedEquipments());

            Use<LeftAligned_UITopTool>(main);
            // The tools act over frames, so two are run before each check.
            EngineHost.Run(2);
            Assert.Equal(first.selfObj.transform.position.x, second.selfObj.transform.position.x, 4);
            Use<Copy_UITopTool>(main);
            EngineHost.Run(2);
            // Copy duplicates both selected pieces, giving four in all.
            Assert.Equal(4, main._EquipmentManager._Equipments.Count);
            Use<Delete_UITopTool>(main);                                                        // the copies go
            EngineHost.Run(2);
            // Delete removes the copies and leaves the originals in their first order.
            Assert.Equal(new[] { first, second }, main._EquipmentManager._Equipments);
            NoExceptions();
        }

        [Fact]
        public void AFactoryAndEquipmentAreSavedOnTheWayBackAndReadWhenTheSceneIsOpenedAgain()
        {
            var main = OpenEditor();
            TwoPieces(main, new Vector3(0, 0, 2.5f));
            var tool = main._UIManager._GraphicTool;
            Menu(main, 0, 0);                                                                   // 模型, 建筑
            tool.transform.Find("Buttons/Facades").GetComponent<Button>().onClick.Invoke();
            // Four corners of a 400 by 200 pixel rectangle around the screen centre, then a point
            // a pixel or two from the first corner, which closes the outline into one graphic.
            foreach (var (x, y) in new[] { (-200, -100), (200, -100), (200, 100), (-200, 100), (-199, -98) })   // closed near the start
            {
                Input.mousePosition = new Vector3(Screen.width / 2f + x, Screen.height / 2f + y, 0);
                EngineHost.Step();
                // Each click is a press and a release on separate frames, with a frame before them
                // for the pointer move to register.
                Input.SetMouseButton(0, true);
                EngineHost.Step();
                Input.SetMouseButton(0, false);
                EngineHost.Step();
            }
            Assert.Equal(1, tool.Call_GetTheGraphicNum());
            Assert.Equal(3f, tool.Call_GetHeightOfTheFactory());                              // 300 cm
            tool.transform.Find("Buttons/Return").GetComponent<Button>().onClick.Invoke();

            main._UIManager._TopToolBarControl.transform.Find("Title/Return").GetComponent<Button>().onClick.Invoke();
            // Confirm saves the scene before the editor is left.
            UI_PopWindowsControl.ins.doubleSelectionWindow.buttonGroup.transform.Find("Confirm").GetComponent<Button>().onClick.Invoke();   // save, then leave
            EngineHost.Run(2);
            var scenes = Find<UI_ScenarioManagementInt>("ScenarioManagementInterface/rightInterface/ScenarioManagement");
            Assert.True(scenes.gameObject.activeInHierarchy);                                   // back on the project's scenes
            scenes.group.GetChild(0).Find("Buttons/Editor").GetComponent<Button>().onClick.Invoke();
            EngineHost.Run(2);
            // The editor scene was loaded again, so the manager is looked up again instead of
            // reusing the old reference.
            main = Object.FindObjectOfType<GameMainMgr>();
            Assert.Equal(2, main._EquipmentManager._Equipments.Count);
            DragMoveTests.AssertNear(new Vector3(0, 0, 2), main._EquipmentManager._Equipments[1].selfObj.transform.position);
            Assert.Equal(1, main._UIManager._GraphicTool.Call_GetTheGraphicNum());
            NoExceptions();
        }

        /// <summary>
        /// Comparing the exact type skips subclasses of T, which GetComponentsInChildren&lt;T&gt;
        /// would also return.
        /// </summary>
        internal static void Use<T>(GameMainMgr main) where T : BaseUITopTool =>
            Pointer(main._UIManager._TopToolBarControl.GetComponentsInChildren<T>().First(t => t.GetType() == typeof(T)).gameObject, EventTriggerType.PointerDown);

        /// <summary>The left bar's first level item i, then its second level item j.</summary>
        internal static void Menu(GameMainMgr main, int i, int j)
        {
            var left = main._UIManager._LeftToolBarControl;
            // Child 1 of a first-level item takes the click; the second-level items are the
            // children of the bar's child 1, picked by j.
            Pointer(left._oneLevelUIItem[i].transform.GetChild(1).gameObject, EventTriggerType.PointerClick);
            Pointer(left.transform.GetChild(1).GetChild(j).gameObject, EventTriggerType.PointerClick);
        }

        /// <summary>The selection tool, then two of the catalogue's conveyors (输送类) dragged onto the floor: at the origin, then at a point.</summary>
        internal static (BaseEquipment, BaseEquipment) TwoPieces(GameMainMgr main, Vector3 second)
        {
            Use<ClickSelection_UITopTool>(main);
            Menu(main, 0, 1);                                                                   // 模型, 设备: its first type shown
            // These asserts check the order the indices depend on: the conveyor list is shown
            // first, with buttons[0] at its head.
            Assert.Equal(new[] { "输送类", "搬运类", "货架" }, Page(main).GetComponentInChildren<TMP_Dropdown>().options.Select(o => o.text));
            var buttons = Listed(main);
            Assert.Equal(new[] { "直线输送线", "AGV停靠站", "取货工位", "出库口" }, buttons.Select(b => b.GetComponentInChildren<TextMeshProUGUI>().text));
            // The same button is dropped twice, and the pieces are listed in drop order, so
            // pieces[0] is the one at the origin.
            foreach (var at in new[] { Vector3.zero, second }) Drop(buttons[0], at);
            var pieces = main._EquipmentManager._Equipments;
            return (pieces[0], pieces[1]);
        }

        static Transform Page(GameMainMgr main) => main._UIManager._LeftToolBarControl.transform.GetChild(0).GetChild(0);

        /// <summary>The buttons the model page lists.</summary>
        internal static Transform[] Listed(GameMainMgr main)
        {
            var content = Page(main).GetChild(0).GetChild(0);
            // Only active children are kept, so buttons hidden by the current list are left out.
            return Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i)).Where(b => b.gameObject.activeSelf).ToArray();
        }

        /// <summary>A catalogue button dragged onto the floor at a point, held there a moment and let go.</summary>
        internal static void Drop(Transform button, Vector3 at)
        {
            // The drag begins one unit off in x and z and then moves onto the target, so the
            // pointer has moved between BeginDrag and the Drag events.
            Input.mousePosition = Camera.main.WorldToScreenPoint(at + new Vector3(1, 0, 1));
            Pointer(button.gameObject, EventTriggerType.BeginDrag);
            Input.mousePosition = Camera.main.WorldToScreenPoint(at);
            Pointer(button.gameObject, EventTriggerType.Drag);
            Pointer(button.gameObject, EventTriggerType.Drag);
            Pointer(button.gameObject, EventTriggerType.EndDrag);
        }

        /// <summary>运动规划, 输送线: a new path, edited from its first piece.</summary>
        internal static ConveyingMotionPath NewPath(GameMainMgr main, BaseEquipment start)
        {
            // Menu(1, 0) opens the motion page; the button under the second child of the content's
            // grandparent adds a path row.
            Menu(main, 1, 0);
            var content = main._MotionPage._ContentObj;
            content.parent.parent.GetChild(1).GetComponentInChildren<Button>().onClick.Invoke();
            var row = content.GetComponentsInChildren<MotionPathUI>().Last();
            // Child 2 of the new row starts editing it, and the click on the start piece's first
            // collider adds that piece.
            Pointer(row.transform.GetChild(2).gameObject, EventTriggerType.PointerDown);
            Pointer(start._ModelData._Colliders[0].gameObject, EventTriggerType.PointerClick);
            // The last path reported by the first motion tool is the one just made.
            return main._MotionPage._twoLevelMenu_Tools[0].Call_GetAllTheMotionPath().Last();
        }
    }
}
