/*
 * Opens the editor's right-click menu with simulated mouse clicks and checks which items are
 * enabled with and without a selected conveyor, and that each item reaches its state. Click
 * projects a world point to the screen and presses, then releases, a button over two steps. Place
 * opens the equipment class in the library, presses the conveyor row and clicks the floor to put
 * the conveyor down. The theory checks ToggleGroupControl's enable rule on its own, with a bare
 * ToggleData.
 */
using System.Linq;
using ECS;
using MainInterfaceUI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
    /// <summary>Job 6: the editor's right-click menu enables its items by the selection count and the tool bar, and each item enters its state.</summary>
    public class RightClickMenuTests
    {
        /// <summary>
        /// Looks up a menu button by its label, inactive ones included; Single fails the test if no
        /// button or more than one carries the text.
        /// </summary>
        static Button Item(UI_RightClickPopUpWindow menu, string text) =>
            menu.toggleGroup.GetComponentsInChildren<Button>(true).Single(b => b.GetComponentInChildren<TMP_Text>(true).text == text);

        /// <summary>
        /// A floor point away from the origin, where the conveyor is placed, so right-clicks there
        /// hit no model and leave the selection as it is.
        /// </summary>
        static readonly Vector3 Away = new Vector3(-20, 0, -20);

        /// <summary>
        /// Press and release fall on separate steps, so the scene sees one frame with the button
        /// down and one with it up.
        /// </summary>
        static void Click(int button, Vector3 world)
        {
            Input.mousePosition = GameGizmos.Instance.MainCamera.WorldToScreenPoint(world);
            Input.SetMouseButton(button, true);
            EngineHost.Step();
            Input.SetMouseButton(button, false);
            EngineHost.Step();
        }

        /// <summary>A straight conveyor picked from the model library's equipment class and put down on the floor at <paramref name="world"/>.</summary>
        static void Place(Vector3 world)
        {
            var library = Player.Find<Transform>("LeftWindow/ModelLibrary");
            // Opening the class makes its rows visible, and the step lets them appear before they
            // are searched.
            library.GetComponentsInChildren<UIModelSelectHeadView>().First(h => h.TargetTypeModel.RootName == "仓储设备类").GetComponent<Button>().onClick.Invoke();
            EngineHost.Step();
            // Only rows with an active container are rows on show.
            var row = library.GetComponentsInChildren<UIModelSelectRowCellView>().First(r => r.container.activeSelf && r.TargetModel.modelName == "直线输送线");
            Input.mousePosition = GameGizmos.Instance.MainCamera.WorldToScreenPoint(world);
            ExecuteEvents.Execute<IPointerDownHandler>(row.gameObject, new PointerEventData(EventSystem.current), (h, e) => h.OnPointerDown((PointerEventData)e));
            // Twenty steps with the pointer over the target point pass before the left click that
            // puts the model down.
            EngineHost.Run(20);
            Click(0, world);
        }

        [Fact]
        public void TheMenuOpensOnARightClickWithItemsEnabledByTheSelectionAndTheToolBarAndItsItemsReachTheirStates()
        {
            Player.OpenEditor();
            var menu = Player.Find<UI_RightClickPopUpWindow>("RightClickMenu");
            Assert.False(menu.selectWindow.gameObject.activeSelf);
            Click(1, Away);                                                             // nothing selected
            Assert.True(menu.selectWindow.gameObject.activeSelf);
            Assert.False(Item(menu, "锁定").interactable);                              // needs a selection
            Assert.True(Item(menu, "解锁").interactable);
            Assert.False(Item(menu, "旋转").interactable);                              // follows the tool bar's rotate tool
            // Unlock works with nothing selected, and pressing it closes the menu.
            Item(menu, "解锁").onClick.Invoke();
            Assert.False(menu.selectWindow.gameObject.activeSelf);

            Place(Vector3.zero);                                                        // placed and selected
            var interactions = Coordinator.Instance.GetSystem<InteractionsSystem>();
            // Single proves the placed conveyor is the only selected entity.
            var conveyor = interactions.selectedEntities.Values.Single();
            Click(1, Away);
            Assert.True(Item(menu, "锁定").interactable);
            Assert.True(Item(menu, "旋转").interactable);
            Item(menu, "旋转").onClick.Invoke();                                       // switches on the tool bar's tool
            Assert.True(Player.Find<Toggle>("ToolBar/XuanZhuan").isOn);
            Assert.True(Singleton<StatesManager>.Instance.Call_TheStateIsRunning(StatesManager.E_StateType.State_DragRotate));

            Click(1, Away);
            Item(menu, "锁定").onClick.Invoke();                                       // lock: entered and left at once
            Assert.False(menu.selectWindow.gameObject.activeSelf);
            Assert.False(conveyor.CanInteractions);
            Assert.Empty(interactions.selectedEntities);
            Assert.False(Singleton<StatesManager>.Instance.Call_TheStateIsRunning(StatesManager.E_StateType.State_Freeze));
        }

        /// <summary>
        /// Count 3 with limits 1 to 2 is over the maximum and disabled, count 2 is within them and
        /// enabled, count 0 under a minimum of 1 is disabled unless 0 is listed in onlyAllowToOpen,
        /// and count 0 with both limits at -1 is enabled.
        /// </summary>
        [Theory]
        [InlineData(0, -1, -1, true)]
        [InlineData(0, 1, -1, false)]
        [InlineData(3, 1, 2, false)]
        [InlineData(2, 1, 2, true)]
        [InlineData(0, 1, -1, true, 0)]
        public void AnItemIsEnabledWithinItsCountsOrAtAnAllowedCount(int count, int min, int max, bool enabled, int allowed = -1)
        {
            var data = new GameObject("Item").AddComponent<ToggleData>();
            data.min = min;
            data.max = max;
            // A negative allowed means the case lists no extra count.
            if (allowed >= 0) data.onlyAllowToOpen.Add(allowed);
            Assert.Equal(enabled, new GameObject("Tools").AddComponent<ToggleGroupControl>().ToggleIsEnabled(data, count));
        }
    }
}
