using System.Collections.Generic;
using System.Linq;
using ECS;
using MainInterfaceUI;
using Tests.Motion;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
    /// <summary>Job 6: the right-click menu enables its items by the selection count and the left tool list, and each item enters its state.</summary>
    public class RightClickMenuTests
    {
        static ToggleData Tool(Transform list, string name, int min, StatesManager.E_StateType state)
        {
            var tool = new GameObject(name).AddComponent<Toggle>();
            tool.transform.SetParent(list, false);
            new GameObject("Label").AddComponent<TextMeshProUGUI>().transform.SetParent(tool.transform, false);
            var data = tool.gameObject.AddComponent<ToggleData>();
            data.min = min;
            data.inState = state;
            return data;
        }

        /// <summary>The editor's left tool list (move, delete, undo, redo, scale) and the right-click menu linked to it.</summary>
        internal static (UI_RightClickPopUpWindow menu, ToggleGroupControl tools) MakeMenu()
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var tools = new GameObject("Tools", typeof(RectTransform)).AddComponent<ToggleGroupControl>();
            var move = Tool(tools.transform, "PingYi", 1, StatesManager.E_StateType.State_DragMove);
            move.isInState = false;                                                // its move gizmo is art this scene lacks
            var delete = Tool(tools.transform, "ShanChu", 1, StatesManager.E_StateType.State_Delete);
            delete.isButton = true;
            var set = new Dictionary<string, ToggleData>
            {
                ["mShangYiBuBtn"] = Tool(tools.transform, "ShangYiBu", -1, StatesManager.E_StateType.State_ClickSelected),
                ["mXiaYiBuBtn"] = Tool(tools.transform, "XiaYiBu", -1, StatesManager.E_StateType.State_ClickSelected),
                ["mSuoFangBtn"] = Tool(tools.transform, "SuoFang", 1, StatesManager.E_StateType.State_DragScale),
            };
            foreach (var pair in set)
                tools.Set(pair.Key, pair.Value);
            tools.toggles = new List<GroubToggleSave> { new GroubToggleSave { groupName = "编辑", toggles = new List<ToggleData> { move, delete } } };
            tools.OnInit();

            var menu = new GameObject("RightClick", typeof(RectTransform)).AddComponent<UI_RightClickPopUpWindow>();
            menu.selectWindow = new GameObject("Window", typeof(RectTransform)).GetComponent<RectTransform>();
            menu.selectWindow.SetParent(menu.transform, false);
            menu.toggleGroup = new GameObject("Items", typeof(RectTransform)).GetComponent<RectTransform>();
            menu.toggleGroup.SetParent(menu.selectWindow, false);
            var template = new GameObject("Item", typeof(RectTransform)).AddComponent<Button>();
            template.transform.SetParent(menu.toggleGroup, false);
            new GameObject("Label").AddComponent<TextMeshProUGUI>().transform.SetParent(template.transform, false);
            menu.linkageButton = tools;
            menu.InitWindows();
            return (menu, tools);
        }

        static Button Item(UI_RightClickPopUpWindow menu, string text) =>
            menu.toggleGroup.GetComponentsInChildren<Button>(true).Single(b => b.GetComponentInChildren<TMP_Text>(true).text == text);

        static void RightClick()
        {
            Input.SetMouseButton(1, true);
            EngineHost.Step();
            Input.SetMouseButton(1, false);
            EngineHost.Step();
        }

        [Fact]
        public void TheMenuOpensOnARightClickWithItemsEnabledByTheSelectionAndAnItemEntersItsState()
        {
            MotionWorld.Boot();
            Singleton<OperationHistoryMgr>.Instance.Initialized();
            var (menu, tools) = MakeMenu();
            Assert.Equal(8, menu.toggleGroup.childCount);
            Assert.False(menu.selectWindow.gameObject.activeSelf);

            RightClick();                                                          // nothing selected
            Assert.True(menu.selectWindow.gameObject.activeSelf);
            Assert.False(Item(menu, "锁定").interactable);                          // needs a selection
            Assert.True(Item(menu, "解锁").interactable);
            Assert.False(Item(menu, "平移").interactable);                          // mirrors the left list's move tool
            Assert.False(Item(menu, "尺寸调整").interactable);                      // items made from the first take its count

            var a = MotionWorld.Conveyor(new Vector3(0, 0, 0));
            var b = MotionWorld.Conveyor(new Vector3(5, 0, 0));
            var interactions = Coordinator.Instance.GetSystem<InteractionsSystem>();
            interactions.AddEntityToSelected(new[] { a, b });
            RightClick();
            Assert.True(Item(menu, "锁定").interactable);
            Assert.True(Item(menu, "平移").interactable);
            Assert.True(Item(menu, "尺寸调整").interactable);

            Item(menu, "锁定").onClick.Invoke();                                   // lock: entered and left at once
            Assert.False(menu.selectWindow.gameObject.activeSelf);
            Assert.False(MotionWorld.Trans(a).CanInteractions);
            Assert.False(MotionWorld.Trans(b).CanInteractions);
            Assert.Empty(interactions.selectedEntities);
            Assert.False(Singleton<StatesManager>.Instance.Call_TheStateIsRunning(StatesManager.E_StateType.State_Freeze));

            interactions.AddEntityToSelected(new[] { a });
            RightClick();
            Item(menu, "平移").onClick.Invoke();                                   // a linked item switches the left tool on
            Assert.True(tools.toggleActions["PingYi"].thisToggleToggle.isOn);
        }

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
            if (allowed >= 0) data.onlyAllowToOpen.Add(allowed);
            Assert.Equal(enabled, new GameObject("Tools").AddComponent<ToggleGroupControl>().ToggleIsEnabled(data, count));
        }
    }
}
