/*
 * Builds a model palette in code from prefabs assembled here and checks that opening it lays out
 * one title and one body for each catalogue class. It also checks that a title folds its body, and
 * that pressing a model button creates an entity and holds the create-model state until the mouse
 * is released. MakePalette is internal so other tests can build the same palette.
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
    /// <summary>Job 3: the left model palette builds a body of buttons per classification; pressing one enters the create state.</summary>
    public class ModelPaletteTests
    {
        /// <summary>
        /// A prefab with a Toggle and a TextMeshPro child named Label, used for both class titles
        /// and model buttons.
        /// </summary>
        static GameObject ToggleWithLabel(string key)
        {
            var prefab = EngineHost.Prefab(key);
            prefab.AddComponent<Toggle>();
            new GameObject("Label").AddComponent<TextMeshProUGUI>().transform.SetParent(prefab.transform, false);
            return prefab;
        }

        internal static UI_ModelSelection MakePalette()
        {
            // The palette needs a RectTransform root and a group under it, which receives the
            // titles and bodies.
            var palette = new GameObject("ModelSelection", typeof(RectTransform)).AddComponent<UI_ModelSelection>();
            palette.group = new GameObject("Group", typeof(RectTransform));
            palette.group.transform.SetParent(palette.transform, false);
            palette.gameObject.AddComponent<VerticalLayoutGroup>().enabled = false;
            palette.typePF = ToggleWithLabel("TypeTitle");
            palette.buttonGroupPF = EngineHost.Prefab("TypeBody");
            palette.buttonPF = ToggleWithLabel("ModelButton");
            // Model buttons also get an Image child named Icon beside their label.
            new GameObject("Icon").AddComponent<Image>().transform.SetParent(palette.buttonPF.transform, false);
            return palette;
        }

        [Fact]
        public void ThePaletteGroupsModelsByClassificationAndAPressedModelIsCreatedUntilRelease()
        {
            Player.OpenEditor();
            var palette = MakePalette();
            palette.OpenWindow();

            var group = palette.group.transform;
            // Each class should yield a title named class + _T whose text is the class name, and a
            // body named class + _P holding one child per model, named by ID in catalogue order.
            foreach (var kind in AnalysisModeEX.modelButtonData)
            {
                Assert.Equal(kind.Key, group.Find(kind.Key + "_T").GetComponentInChildren<TMP_Text>().text);
                var body = group.Find(kind.Key + "_P");
                Assert.True(body.gameObject.activeSelf);                               // categories start open
                Assert.Equal(kind.Value.Select(m => m.ID.ToString()), Enumerable.Range(0, body.childCount).Select(i => body.GetChild(i).name));
            }
            group.Find("仓储设备类_T").GetComponent<Toggle>().isOn = false;                // a title folds its body
            Assert.False(group.Find("仓储设备类_P").gameObject.activeSelf);
            // Turned back on so the conveyor button below sits in an open body.
            group.Find("仓储设备类_T").GetComponent<Toggle>().isOn = true;

            var belt = group.Find("仓储设备类_P/8");
            Assert.Equal("直线输送线", belt.GetComponentInChildren<TMP_Text>().text);
            // The entity count before the press, to show that the press adds exactly one.
            var entities = Coordinator.Instance.GetSystem<InteractionsSystem>().Entities.Count;
            // The button is held so the create state outlasts the step after the press.
            Input.SetMouseButton(0, true);
            belt.GetComponent<EventTrigger>().OnPointerDown(new PointerEventData(EventSystem.current));
            // The pressed model's toggle turns on and stays on while the model is being placed.
            Assert.True(belt.GetComponent<Toggle>().isOn);
            Assert.True(Singleton<StatesManager>.Instance.Call_TheStateIsRunning(StatesManager.E_StateType.State_CreateModel));
            Assert.Equal(entities + 1, Coordinator.Instance.GetSystem<InteractionsSystem>().Entities.Count);
            EngineHost.Step();

            Input.SetMouseButton(0, false);                                            // releasing the mouse ends the placement
            EngineHost.Step();
            Assert.False(belt.GetComponent<Toggle>().isOn);
            Assert.False(Singleton<StatesManager>.Instance.Call_TheStateIsRunning(StatesManager.E_StateType.State_CreateModel));
        }
    }
}
