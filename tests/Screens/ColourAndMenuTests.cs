/*
 * Each test resets the engine, builds the legacy front end's parts by hand as its scene would hold
 * them, steps a frame so their components start, then drives them by invoking buttons and setting
 * toggles. MakeUIPool gives the shared pool with both colour windows, and MakeColorRowPrefab gives
 * a row that opens one of them. A row is only ever instantiated from that prefab, so the prefab
 * stays a clean template. The palette test checks that an open window leaves the pool for the
 * row's window group and returns to it once a swatch is picked. The menu test builds panels linked
 * to a father panel and checks which of them are shown.
 */
using System.Collections.Generic;
using System.Linq;
using MainInterfaceUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
    /// <summary>The legacy front end's colour rows and their palettes, and its interface display menu.</summary>
    public class ColourAndMenuTests
    {
        /// <summary>The scene's "UIPool" with the shared 40-colour palette and the preset-swatch window in it.</summary>
        internal static (GameObject pool, UI_ColorWindow palette, UI_ColorSimpleSelectWindow presets) MakeUIPool()
        {
            var pool = new GameObject("UIPool", typeof(RectTransform));
            var palette = new GameObject("ColorWindow", typeof(RectTransform)).AddComponent<UI_ColorWindow>();
            palette.transform.SetParent(pool.transform, false);
            // The palette keeps the pool so it can return there after a pick, which the first test
            // asserts.
            palette.pool = pool;
            palette.group = new GameObject("Swatches", typeof(RectTransform));
            palette.group.transform.SetParent(palette.transform, false);
            // Each of the palette's swatches carries this Image and Button, which is how the test
            // can invoke swatch 16's onClick.
            palette.colorButtonPF = EngineHost.Prefab("Swatch");
            palette.colorButtonPF.AddComponent<Image>();
            palette.colorButtonPF.AddComponent<Button>();

            var presets = new GameObject("ColorSimpleSelect", typeof(RectTransform)).AddComponent<UI_ColorSimpleSelectWindow>();
            presets.transform.SetParent(pool.transform, false);
            presets.pool = pool.transform;
            presets.openGroup = new GameObject("OpenGroup", typeof(RectTransform)).transform;
            presets.closeMusk = new GameObject("Mask").AddComponent<Button>();
            presets.group = new GameObject("Group", typeof(RectTransform)).transform;
            presets.group.SetParent(presets.transform, false);
            // The preset window's only ready-made swatch, with an Image, a Button and a TMP text
            // child; once three presets are given, the group holds three Buttons.
            var first = new GameObject("Swatch0", typeof(RectTransform));
            first.AddComponent<Image>();
            first.AddComponent<Button>();
            new GameObject("Text").AddComponent<TextMeshProUGUI>().transform.SetParent(first.transform, false);
            first.transform.SetParent(presets.group, false);
            return (pool, palette, presets);
        }

        /// <summary>A colour row as the builder's prefab has it: "TypeName" and a "Button" holding the "Color" swatch, inside a window of a window group.</summary>
        internal static GameObject MakeColorRowPrefab()
        {
            var row = EngineHost.Prefab("ColorSet");
            row.AddComponent<UI_ColorSelect>();
            new GameObject("TypeName").AddComponent<TextMeshProUGUI>().transform.SetParent(row.transform, false);
            var button = new GameObject("Button").AddComponent<Button>();
            button.transform.SetParent(row.transform, false);
            new GameObject("Color").AddComponent<Image>().transform.SetParent(button.transform, false);
            return row;
        }

        [Fact]
        public void AColourRowOpensThePaletteBesideItsWindowAndReportsThePickedSwatch()
        {
            EngineHost.Reset();
            var (pool, palette, _) = MakeUIPool();
            var windowGroup = new GameObject("WindowGroup", typeof(RectTransform));
            var window = new GameObject("Window", typeof(RectTransform));
            window.transform.SetParent(windowGroup.transform, false);
            new GameObject("Other", typeof(RectTransform)).transform.SetParent(windowGroup.transform, false);
            // Window is child 0 of WindowGroup and Other is child 1, so a palette placed right
            // after Window takes index 1 and pushes Other to 2.
            var row = Object.Instantiate(MakeColorRowPrefab()).GetComponent<UI_ColorSelect>();
            row.transform.SetParent(window.transform, false);
            EngineHost.Step();                                                  // the palette builds its 40 swatches
            Assert.Equal(40, palette.group.transform.childCount);

            string got = null;
            row.callBack = s => got = s;
            // The colour comes in the text form Unity gives Color.ToString(), four components with
            // three decimals, so this one shows as black.
            row.InitSelect("颜色", "RGBA(0.000, 0.000, 0.000, 1.000)");
            Assert.Equal("颜色", row.textName.text);
            Assert.Equal(Color.black, row.colorDisplay.color);

            row.colorButton.onClick.Invoke();
            // Opening records the row as the palette's open interface, which is cleared again
            // after the pick.
            Assert.Same(row, palette.openInterface);
            Assert.Same(windowGroup.transform, palette.transform.parent);
            Assert.Equal(1, palette.transform.GetSiblingIndex());                // right below the row's window

            palette.group.transform.GetChild(16).GetComponent<Button>().onClick.Invoke();   // #D9001B
            var red = UI_ColorSelect.StringToColor(got);
            // 217/255 is about 0.851, compared to three decimals, since the reported string holds
            // only three.
            Assert.Equal(217 / 255f, red.r, 3);
            Assert.Equal(0f, red.g, 3);
            Assert.Equal(27 / 255f, red.b, 3);
            Assert.Same(pool.transform, palette.transform.parent);              // back in the pool
            Assert.Null(palette.openInterface);
        }

        [Fact]
        public void APresetColourRowOffersItsListAndReportsTheChosenIndex()
        {
            EngineHost.Reset();
            var (_, _, presets) = MakeUIPool();
            var window = new GameObject("Window", typeof(RectTransform));
            var row = Object.Instantiate(MakeColorRowPrefab()).GetComponent<UI_ColorSelect>();
            row.transform.SetParent(window.transform, false);
            // Only this test sets openWindowPos; the preset window still opens under its own
            // openGroup.
            row.openWindowPos = window.transform;
            EngineHost.Step();

            string got = null;
            row.callBack = s => got = s;
            // With index "1" the row shows the second preset, (0,1,0,1), which is green.
            row.InitSelect("颜色", "1", "(1,0,0,1)", "(0,1,0,1)", "(0,0,1,1)");   // index 1 of three presets
            Assert.Equal(Color.green, row.colorDisplay.color);

            row.colorButton.onClick.Invoke();
            Assert.Same(presets.openGroup, presets.transform.parent);
            var swatches = presets.group.GetComponentsInChildren<Button>();
            Assert.Equal(3, swatches.Length);
            Assert.Equal(Color.blue, swatches[2].GetComponent<Image>().color);

            // Picking the third swatch reports its index as the string "2", shows blue on the row
            // and sends the window back to the pool.
            swatches[2].onClick.Invoke();
            Assert.Equal("2", got);
            Assert.Equal(Color.blue, row.colorDisplay.color);
            Assert.Same(presets.pool, presets.transform.parent);
        }

        [Fact]
        public void TheInterfaceMenuBuildsTwoLevelsOfTogglesAndShowsOnlyTheChosenPanel()
        {
            EngineHost.Reset();
            var menu = new GameObject("InterfaceDisplay", typeof(RectTransform)).AddComponent<UI_InterfaceDisplayControl>();
            menu.group = new GameObject("Group", typeof(RectTransform));
            // Both levels are built from Toggle prefabs with a TMP "Label" child.
            menu.insButtonLV1 = ButtonPrefab("LV1");
            menu.insButtonLV2 = ButtonPrefab("LV2");
            menu.insplan = EngineHost.Prefab("Plan");
            // Store and energy have no father, so they become top-level entries; shelves and lines
            // name store as father and so go under store's plan.
            var store = Panel(menu, "仓储", null);
            var shelves = Panel(menu, "货架", store);
            var lines = Panel(menu, "输送线", store);
            var energy = Panel(menu, "能耗", null);

            menu.OpenWindow();
            // Each top-level panel gets its toggle followed by a "_plan" object that holds its
            // children's toggles.
            Assert.Equal(new[] { "仓储", "仓储_plan", "能耗", "能耗_plan" },
                Enumerable.Range(0, menu.group.transform.childCount).Select(i => menu.group.transform.GetChild(i).name));
            var plan = menu.interfaceOBJ["仓储"].transform;
            Assert.Equal(new[] { "货架", "输送线" }, Enumerable.Range(0, plan.childCount).Select(i => plan.GetChild(i).name));

            // Switching lines on shows lines and its father store and hides every other panel.
            plan.Find("输送线").GetComponent<Toggle>().isOn = true;
            Assert.True(lines.gameObject.activeSelf);
            Assert.True(store.gameObject.activeSelf);                            // its parent panel shows with it
            Assert.False(shelves.gameObject.activeSelf);
            Assert.False(energy.gameObject.activeSelf);

            // A top-level toggle hides the child panel that was shown before it.
            menu.group.transform.Find("能耗").GetComponent<Toggle>().isOn = true;
            Assert.True(energy.gameObject.activeSelf);
            Assert.False(lines.gameObject.activeSelf);
            EngineHost.Run(20);                                                  // the opening resets settle
        }

        static GameObject ButtonPrefab(string key)
        {
            var prefab = EngineHost.Prefab(key);
            prefab.AddComponent<Toggle>();
            new GameObject("Label").AddComponent<TextMeshProUGUI>().transform.SetParent(prefab.transform, false);
            return prefab;
        }

        static InterfaceInformation Panel(UI_InterfaceDisplayControl menu, string name, InterfaceInformation father)
        {
            // Each panel lists only its own object as its window, so its activeSelf is what the
            // menu's toggles switch; it sits under the menu's transform.
            var info = new GameObject(name).AddComponent<InterfaceInformation>();
            info.transform.SetParent(menu.transform, false);
            info.interfaceName = name;
            info.fatherName = father;
            info.windows = new List<GameObject> { info.gameObject };
            return info;
        }
    }
}
