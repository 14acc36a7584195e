using System.Linq;
using EditorMode.UI;
using EditorMode.UI.RightTools;
using EditorMode.UI.TopTools;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Tests.Legacy.LegacyScene;

namespace Tests.Legacy
{
    /// <summary>Job 5: the left catalogue, the right property rows and the top toolbar's tools.</summary>
    public class ToolbarTests
    {
        static EditorScene Started()
        {
            GlobalConfig.SceneName.Value = "";
            var scene = new EditorScene();
            EngineHost.Step();
            return scene;
        }

        static T Tool<T>(EditorScene scene) where T : BaseUITopTool =>
            scene.Main._UIManager._TopToolBarControl.GetComponentsInChildren<T>().First(t => t.GetType() == typeof(T));

        static void Use<T>(EditorScene scene) where T : BaseUITopTool => Pointer(Tool<T>(scene).gameObject, EventTriggerType.PointerDown);

        static string[] Rows(EditorScene scene) =>
            scene.Main._UIManager._RightToolBarControl.transform.Find("Property").GetComponentsInChildren<Base_UIEditorItem>()
                .OrderByDescending(r => r.GetComponent<TextMeshProUGUI>().rectTransform.anchoredPosition.y)
                .Select(r => string.Join(" ", r.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text).Where(t => t != ""))).ToArray();

        [Fact]
        public void TheCatalogueListsTheChosenTypeAndADraggedButtonPlacesItsEquipment()
        {
            Fresh();
            Equipment("堆垛机货架", "MultiInterfaceEquipment", "LineInterfaceEquipmentMotion", new Vector3(2, 3, 10), Vector3Int.zero);
            var scene = Started();
            var left = scene.Main._UIManager._LeftToolBarControl;
            Use<ClickSelection_UITopTool>(scene);

            Pointer(left._oneLevelUIItem[0].transform.GetChild(1).gameObject, EventTriggerType.PointerClick);     // 模型
            var twoLevel = left.transform.GetChild(1);
            Assert.Equal(new[] { "建筑", "设备", "摄像头" }, twoLevel.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text));
            Pointer(twoLevel.GetChild(1).gameObject, EventTriggerType.PointerClick);                             // 设备
            var page = left.transform.GetChild(0).GetChild(0);
            var dropdown = page.GetComponentInChildren<TMP_Dropdown>();
            Assert.Equal(new[] { "输送类", "搬运类", "货架" }, dropdown.options.Select(o => o.text));
            dropdown.value = 2;                                                                                  // 货架: the shelf rows of model.csv
            var content = page.GetChild(0).GetChild(0);
            var buttons = Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i)).Where(b => b.gameObject.activeSelf).ToArray();
            Assert.Equal(8, buttons.Length);
            Assert.Equal("堆垛机货架", buttons[1].GetComponentInChildren<TextMeshProUGUI>().text);
            Assert.Equal(new Vector2(200, 1240), ((RectTransform)content).sizeDelta);

            Input.mousePosition = scene.Camera.WorldToScreenPoint(new Vector3(4, 0, 6));
            Pointer(buttons[1].gameObject, EventTriggerType.BeginDrag);
            Input.mousePosition = scene.Camera.WorldToScreenPoint(new Vector3(5, 0, 7));
            Pointer(buttons[1].gameObject, EventTriggerType.Drag);
            Pointer(buttons[1].gameObject, EventTriggerType.EndDrag);

            var shelf = scene.Main._EquipmentManager._Equipments.Single();
            Assert.Equal("堆垛机货架", shelf._ModelData._Name);
            DragMoveTests.AssertNear(new Vector3(5, 0, 7), shelf.selfObj.transform.position);
            Assert.Equal(new[] { shelf }, scene.Main._EquipmentManager.GetTheSelectedEquipments());
            Assert.True(scene.Main._UIManager._RightToolBarControl.gameObject.activeSelf);
            Assert.Equal(new[] { "尺寸", "长(cm) 1000", "宽(cm) 200", "高(cm) 300", "运行速度 4 m/s" }, Rows(scene));

            var speed = scene.Main._UIManager._RightToolBarControl.GetComponentInChildren<SimpleTitleInputText_UIEditorItem>().GetComponentInChildren<TMP_InputField>();
            speed.onSelect.Invoke(speed.text);
            speed.text = "2";
            Assert.Equal(2f, shelf._runningSpeed);
            EngineHost.Run(3);
            NoErrors();
        }

        [Fact]
        public void TheTopToolsSelectMoveRotateCopyAndDelete()
        {
            Fresh();
            Conveyor("辊道机");
            var scene = Started();
            var equipments = scene.Main._EquipmentManager;
            var a = equipments.Call_CloneTheEquipment("辊道机");
            var b = equipments.Call_CloneTheEquipment("辊道机");
            b.selfObj.transform.position = new Vector3(5, 0, 0);

            Pointer(a.selfObj, EventTriggerType.PointerClick);             // no tool in use: a click selects nothing
            Assert.Empty(equipments.GetTheSelectedEquipments());
            Use<ClickSelection_UITopTool>(scene);
            Pointer(a.selfObj, EventTriggerType.PointerClick);
            Pointer(b.selfObj, EventTriggerType.PointerClick);              // a click replaces the selection
            Assert.Equal(new[] { b }, equipments.GetTheSelectedEquipments());
            Input.SetKey(KeyCode.LeftControl, true);
            EngineHost.Step();
            Pointer(a.selfObj, EventTriggerType.PointerClick);              // with LeftCtrl it adds
            Assert.Equal(new[] { b, a }, equipments.GetTheSelectedEquipments());
            Pointer(b.selfObj, EventTriggerType.PointerClick);              // and takes away
            Assert.Equal(new[] { a }, equipments.GetTheSelectedEquipments());
            Input.SetKey(KeyCode.LeftControl, false);
            EngineHost.Step();
            Pointer(a.selfObj, EventTriggerType.PointerClick);              // the gizmo goes to the selection
            Assert.Equal(a.selfObj.transform.position, scene.Gizmos.transform.position);

            Use<Translate_UITopTool>(scene);
            Assert.True(scene.Gizmos.transform.GetChild(0).gameObject.activeSelf);
            scene.Gizmos.Call_AddOffsetToTransformGizmos(new Vector3(0, 0, -3));
            DragMoveTests.AssertNear(new Vector3(0, 0, -3), a.selfObj.transform.position);
            Use<Rotate_UITopTool>(scene);
            Assert.False(scene.Gizmos.transform.GetChild(0).gameObject.activeSelf);
            Assert.True(scene.Gizmos.transform.GetChild(1).gameObject.activeSelf);
            scene.Gizmos.Call_AddRotateToTransformGizmos(Vector3.up, 90);
            Assert.Equal(90f, a.selfObj.transform.eulerAngles.y, 3);

            Use<Copy_UITopTool>(scene);
            EngineHost.Run(2);
            var copy = equipments.GetTheSelectedEquipments().Single();
            Assert.NotSame(a, copy);
            Assert.Equal(3, equipments._Equipments.Count);
            DragMoveTests.AssertNear(new Vector3(1, 0, -2), copy.selfObj.transform.position);
            Assert.Equal(90f, copy.selfObj.transform.eulerAngles.y, 3);

            Use<Delete_UITopTool>(scene);
            EngineHost.Run(2);
            Assert.Equal(new[] { a, b }, equipments._Equipments);
            Assert.Empty(equipments.GetTheSelectedEquipments());
            Assert.False(scene.Gizmos.gameObject.activeSelf);
            Assert.False(Tool<Delete_UITopTool>(scene)._IsActive);
            NoErrors();
        }

        [Fact]
        public void TheSixAlignmentsLineUpOnTheFirstSelectedOnesBounds()
        {
            Fresh();
            Equipment("辊道机", "BaseEquipment", "LineInterfaceEquipmentMotion", new Vector3(2, 1, 4), Vector3Int.zero);
            Model("监控", "BaseModel", new Vector3(1, 1, 1));
            var scene = Started();
            var first = scene.Main._EquipmentManager.Call_CloneTheEquipment("辊道机");
            var turned = scene.Main._EquipmentManager.Call_CloneTheEquipment("辊道机");
            var camera = scene.Main._ModelManager.Call_CloneTheModel("监控");
            Assert.Equal(5f, camera.selfObj.transform.position.y);                  // born at the factory height (none drawn: 5)
            first.selfObj.transform.position = new Vector3(5, 0, 3);
            turned.selfObj.transform.SetPositionAndRotation(new Vector3(-7, 0, 9), Quaternion.Euler(0, 90, 0));
            camera.selfObj.transform.position = new Vector3(1, 5, -4);
            Use<ClickSelection_UITopTool>(scene);
            Input.SetKey(KeyCode.LeftControl, true);
            EngineHost.Step();
            foreach (var model in new BaseModel[] { first, turned, camera }) Pointer(model.selfObj, EventTriggerType.PointerClick);

            (float x, float z) At(BaseModel model) => (model.selfObj.transform.position.x, model.selfObj.transform.position.z);
            void Align<T>() where T : BaseUITopTool { Use<T>(scene); EngineHost.Run(2); }

            Align<LeftAligned_UITopTool>();                                          // first's left edge: 5 - 1 = 4
            Assert.Equal((6f, 9f), At(turned));                                     // turned: 4 long across x
            Assert.Equal((4.5f, -4f), At(camera));
            Align<RightAligned_UITopTool>();                                         // 6
            Assert.Equal((4f, 9f), At(turned));
            Assert.Equal((5.5f, -4f), At(camera));
            Align<CenterVertAligned_UITopTool>();                                    // x 5
            Assert.Equal((5f, 9f), At(turned));
            Assert.Equal((5f, -4f), At(camera));
            Align<TopAligned_UITopTool>();                                           // first's far edge: 3 + 2 = 5
            Assert.Equal((5f, 4f), At(turned));
            Assert.Equal((5f, 4.5f), At(camera));
            Align<BottonAligned_UITopTool>();                                        // 1
            Assert.Equal((5f, 2f), At(turned));
            Assert.Equal((5f, 1.5f), At(camera));
            Align<CenterHorAligned_UITopTool>();                                     // z 3
            Assert.Equal((5f, 3f), At(turned));
            Assert.Equal((5f, 3f), At(camera));
            Assert.Equal((5f, 3f), At(first));
            DragMoveTests.AssertNear(new Vector3(5, 5f / 3, 3), scene.Gizmos.transform.position);
            NoErrors();
        }

        [Fact]
        public void ReturnAsksToSaveThenClearsTheSceneAndGoesBackToTheStartScene()
        {
            Fresh();
            Conveyor("辊道机");
            var scene = Started();
            var conveyor = scene.Main._EquipmentManager.Call_CloneTheEquipment("辊道机");
            scene.Main._UIManager._TopToolBarControl.Event_ReturnTheLastPage();                 // the return button
            Assert.True(scene.PopUp.gameObject.activeSelf);
            Assert.Equal("是否保存场景后再退出", scene.PopUp.info.text);
            scene.PopUp.buttonGroup.GetComponentsInChildren<UnityEngine.UI.Button>()[1].onClick.Invoke();   // leave without saving
            EngineHost.Step();
            Assert.Empty(scene.Main._EquipmentManager._Equipments);
            Assert.Empty(Singleton<ModelInterfaceManager>.Instance.AllTheInterfaces);
            Assert.True(conveyor.selfObj == null);
            Assert.Equal(0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
            Assert.Equal("Scene0", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            NoErrors();
        }

        [Fact]
        public void AnExtensibleConveyorStretchesFromItsRowAndTheRowLocksOnceBothEndsAreLinked()
        {
            Fresh();
            var data = Equipment("伸缩输送线", "DoubleInterfaceExtensionEquipment", "LineInterfaceEquipmentMotion", new Vector3(1, 0.5f, 4),
                new Vector3Int(0, 0, 1), (new Vector3(0, 0, -2), 180), (new Vector3(0, 0, 2), 0));    // its first interface at the back
            var middle = new GameObject("Middle").transform;
            middle.SetParent(data.transform, false);
            middle.localScale = new Vector3(1, 1, 2);
            data._ExtensionObj = middle;
            data._RepeatedLength = 2;
            Conveyor("辊道机");
            var scene = Started();
            var equipments = scene.Main._EquipmentManager;
            var stretch = equipments.Call_CloneTheEquipment("伸缩输送线");
            Use<ClickSelection_UITopTool>(scene);
            Pointer(stretch.selfObj, EventTriggerType.PointerClick);
            Assert.Equal(new[] { "尺寸", "长(cm) 400", "宽(cm) 100", "高(cm) 50", "运行速度 4 m/s" }, Rows(scene));

            var length = scene.Main._UIManager._RightToolBarControl.GetComponentInChildren<SimpleTitleInput_UIEditorItem>().GetComponentInChildren<TMP_InputField>();
            length.onSelect.Invoke(length.text);
            length.text = "600";
            Assert.Equal(6f, stretch.Size.z);
            Assert.Equal(4f, stretch.selfObj.transform.Find("Middle").localScale.z);                // only the middle stretches, the ends stay 1
            DragMoveTests.AssertNear(new Vector3(0, 0, -3), stretch.interfaces[0].interfaceTrans.position);
            DragMoveTests.AssertNear(new Vector3(0, 0, 3), stretch.interfaces[1].interfaceTrans.position);
            length.text = "300";                                                                    // shorter than it was made: refused
            Assert.Equal(6f, stretch.Size.z);
            Assert.Equal(new[] { 1000, 500, 6000 }, stretch.GetTheConfigDataFromTheModel().Skip(7).Take(3));

            equipments.Call_CloneTheEquipment("辊道机").selfObj.transform.position = new Vector3(0, 0, 4);
            equipments.Call_CloneTheEquipment("辊道机").selfObj.transform.position = new Vector3(0, 0, -4);
            Singleton<ModelInterfaceManager>.Instance.AutoLinkInterface();
            EngineHost.Run(2);                                                                      // the panel refreshes each fixed step
            Assert.Equal(new[] { "尺寸", "长(cm) 600", "宽(cm) 100", "高(cm) 50", "运行速度 4 m/s" }, Rows(scene));
            Assert.False(length.transform.parent.gameObject.activeSelf);                            // the editable row gave way to a text row
            Assert.Empty(scene.Main._UIManager._RightToolBarControl.GetComponentsInChildren<SimpleTitleInput_UIEditorItem>());
            NoErrors();
        }
    }
}
