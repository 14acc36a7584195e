/*
 * Builds the right-side property panel's control and its row prefabs in code, then drives it
 * through CreateSelect, OpenWindow, SetSelect and CloseWindow to check layout, tabs, reported
 * values and pooling. Child creates any missing node along a slash path and attaches the wanted
 * component, and Row starts each row prefab with its row script and a TypeName text. MakeBuilder
 * makes the scene's UIPool first, because the colour window is taken from it and closed windows go
 * back to it. The second test goes through the SelectTest demo component rather than calling the
 * builder directly, so edits reach a real object.
 */
using System.Collections.Generic;
using System.Linq;
using MainInterfaceUI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
    /// <summary>Job 7: the right-side property builder lays out windows of rows by window, group and item, from the pooled row prefabs.</summary>
    public class PropertyBuilderTests
    {
        /// <summary>
        /// Walks the path one name at a time, reusing an existing child or creating it with a
        /// RectTransform, so calls that share a prefix share its nodes. Transform and RectTransform
        /// are fetched, not added, because every node already has one; any other type is added anew
        /// on each call.
        /// </summary>
        static T Child<T>(Transform parent, string path) where T : Component
        {
            var node = parent;
            foreach (var name in path.Split('/'))
            {
                var next = node.Find(name);
                if (next == null)
                {
                    next = new GameObject(name, typeof(RectTransform)).transform;
                    next.SetParent(node, false);
                }
                node = next;
            }
            return typeof(T) == typeof(Transform) || typeof(T) == typeof(RectTransform) ? node.GetComponent<T>() : node.gameObject.AddComponent<T>();
        }

        /// <summary>
        /// Each row prefab carries its row script and a TypeName text child.
        /// </summary>
        static GameObject Row<T>(string key) where T : Component
        {
            var row = EngineHost.Prefab(key);
            row.AddComponent<T>();
            Child<TextMeshProUGUI>(row.transform, "TypeName");
            return row;
        }

        /// <summary>The builder's prefabs and its scene: the control inside a scroll view (the title finds it four levels up), the scene's "UIPool".</summary>
        internal static UI_ModeEditorRightWindowsControl MakeBuilder()
        {
            // The pool must exist before the colour window lookup below and before CloseWindow
            // sends windows back to it.
            ColourAndMenuTests.MakeUIPool();
            var scroll = new GameObject("Scroll", typeof(RectTransform));
            var control = scroll.AddComponent<UI_ModeEditorRightWindowsControl>();
            // Windows and rows are parented to Viewport/Content, under the scroll object that
            // holds the control.
            control.windowGroup = Child<RectTransform>(scroll.transform, "Viewport/Content");
            control.colorWindow = GameObject.Find("UIPool").GetComponentInChildren<UI_ColorWindow>();
            control.windowPF = EngineHost.Prefab("RightWindow");

            control.title = EngineHost.Prefab("RightTitle");
            var title = control.title.AddComponent<UI_TittleSelect>();
            title.windowTitleString = Child<TextMeshProUGUI>(control.title.transform, "Title");
            title.toggleGroup = Child<RectTransform>(control.title.transform, "Tabs").gameObject;
            title.closeBT = Child<Button>(control.title.transform, "Close");
            // Three tabs, each with two checkmark images and a text; selectButton and selectText
            // receive them in the same order, so index i of one list matches index i of the other.
            for (var i = 0; i < 3; i++)
            {
                var tab = Child<Button>(title.toggleGroup.transform, "Tab" + i);
                Child<Image>(tab.transform, "Background/Checkmark");
                Child<Image>(tab.transform, "Background/Checkmark2");
                title.selectButton.Add(tab);
                title.selectText.Add(Child<TextMeshProUGUI>(tab.transform, "Text"));
            }

            control.stringTypePF = Row<UI_TextSelect>("TextRow");
            control.inputTypePF = Row<UI_InputSelect>("InputRow");
            // The input row has two fields, one with a Unit text inside it and one without a unit.
            Child<TMP_InputField>(control.inputTypePF.transform, "InputField");
            Child<TextMeshProUGUI>(control.inputTypePF.transform, "InputField/Unit");
            Child<TMP_InputField>(control.inputTypePF.transform, "InputFieldNoUnit");
            control.colorSetPF = ColourAndMenuTests.MakeColorRowPrefab();
            control.boolSelectPF = Row<UI_BoolSelect>("BoolRow");
            Child<Button>(control.boolSelectPF.transform, "BoolSelect");
            Child<TextMeshProUGUI>(control.boolSelectPF.transform, "BoolSelect/OnText");
            Child<TextMeshProUGUI>(control.boolSelectPF.transform, "BoolSelect/OffText");
            Child<Image>(control.boolSelectPF.transform, "BoolSelect/Background/Checkmark");
            Child<Image>(control.boolSelectPF.transform, "BoolSelect/Background/Checkmark2");
            control.selectPF = Row<UI_SelectSelect>("SelectRow");
            // The select row has a button with an OpenPos node and a text.
            Child<Button>(control.selectPF.transform, "Button");
            Child<RectTransform>(control.selectPF.transform, "Button/OpenPos");
            Child<TextMeshProUGUI>(control.selectPF.transform, "Button/Text");
            return control;
        }

        /// <summary>
        /// Only direct children with a UI_RightSelectControl count, in sibling order, read by their
        /// name text; the title and any other children are skipped.
        /// </summary>
        static string[] Rows(GameObject window) => Enumerable.Range(0, window.transform.childCount)
            .Select(i => window.transform.GetChild(i)).Where(t => t.GetComponent<UI_RightSelectControl>() != null)
            .Select(t => t.GetComponent<UI_RightSelectControl>().textName.text).ToArray();

        [Fact]
        public void TheBuilderShowsOneGroupOfAWindowAtATimeAndRowsReportTheirEdits()
        {
            EngineHost.Reset();
            var control = MakeBuilder();
            EngineHost.Step();
            var got = new List<string>();

            // After the item type come the window name, group name, change callback and row name,
            // then an optional value, unit and content type; this plain text row takes no
            // callback.
            control.CreateSelect(_UIEditorItemType.textType, "窗口1", "属性", null, "坐标");
            // The content type is passed by its enum name and comes back as
            // TMP_InputField.ContentType.DecimalNumber.
            control.CreateSelect(_UIEditorItemType.inputType, "窗口1", "属性", v => got.Add("x=" + v), "X坐标", "1.50", "m", "DecimalNumber");
            // A second group in 窗口2 gives that window tabs; the colour's value is passed as
            // Color's text form.
            control.CreateSelect(_UIEditorItemType.colorType, "窗口2", "内容", v => got.Add("color=" + v), "颜色", Color.black.ToString());
            control.CreateSelect(_UIEditorItemType.boolType, "窗口2", "显示", v => got.Add("show=" + v), "显示", "True");

            // windowData is keyed by window name, and obj is the window object its rows sit under.
            var window1 = control.windowData["窗口1"].obj;
            var window2 = control.windowData["窗口2"].obj;
            Assert.Same(control.windowGroup, window1.transform.parent);
            Assert.Equal(new[] { "坐标", "X坐标" }, Rows(window1));
            var title1 = window1.GetComponentInChildren<UI_TittleSelect>();
            Assert.Equal("属性", title1.windowTitleString.text);              // one group: a plain title
            Assert.Equal(new[] { "显示" }, Rows(window2));                     // the group asked for last
            var title2 = window2.GetComponentInChildren<UI_TittleSelect>();
            Assert.True(title2.toggleGroup.activeSelf);                        // two groups: tabs
            // Tab texts follow the order the groups were created in: 内容 was asked for before 显示.
            Assert.Equal(new[] { "内容", "显示" }, title2.selectText.Take(2).Select(t => t.text));
            // Only as many tabs as there are groups stay visible, so the third is hidden.
            Assert.False(title2.selectButton[2].gameObject.activeSelf);

            title2.selectButton[0].onClick.Invoke();                           // the other tab
            Assert.Equal(new[] { "颜色" }, Rows(window2));

            var input = window1.GetComponentInChildren<UI_InputSelect>();
            Assert.Equal("1.50", input.inputField.text);
            Assert.Equal("m", input.unit.text);
            Assert.Equal(TMP_InputField.ContentType.DecimalNumber, input.inputField.contentType);
            // The field is selected before its text changes, the order a user's edit takes, and
            // the edit then ends with padded text.
            input.inputField.GetComponent<EventTrigger>().OnSelect(new BaseEventData(EventSystem.current));
            input.inputField.text = " 2.25 ";
            input.inputField.onEndEdit.Invoke(input.inputField.text);
            // The callback receives the trimmed text, so the spaces around 2.25 never reach it.
            Assert.Contains("x=2.25", got);
            control.SetSelect("窗口1", "属性", "X坐标", "3.00");               // the scene's value pushed back in
            Assert.Equal("3.00", input.inputField.text);

            // Opening 窗口2 on its 显示 group brings the boolean row back after the colour tab was
            // shown.
            control.OpenWindow("窗口2", "显示");
            var toggle = window2.GetComponentInChildren<UI_BoolSelect>();
            // The row started at True, so one click reports False and hides the first checkmark.
            toggle.transform.Find("BoolSelect").GetComponent<Button>().onClick.Invoke();
            Assert.Equal("show=False", got.Last());
            Assert.False(toggle.transform.Find("BoolSelect/Background/Checkmark").gameObject.activeSelf);

            control.CloseWindow();                                             // everything back to the pool
            Assert.Equal(0, control.windowGroup.childCount);
            var pool = GameObject.Find("UIPool").transform;
            // Closed windows and their rows are reparented to UIPool, not destroyed.
            Assert.Same(pool, window1.transform.parent);
            Assert.Same(pool, input.transform.parent);

            control.OpenWindow("窗口1", "属性");                                // reopened from the same rows
            Assert.Same(control.windowGroup, window1.transform.parent);
            Assert.Equal(new[] { "坐标", "X坐标" }, Rows(window1));
            // The same input row object comes back, so reopening reuses pooled rows instead of
            // building new ones.
            Assert.Same(input, window1.GetComponentInChildren<UI_InputSelect>());
        }
    
        [Fact]
        public void TheDemoPanelEditsAnObjectThroughTheBuiltRows()
        {
            EngineHost.Reset();
            var control = MakeBuilder();
            var cube = new GameObject("Cube");
            cube.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
            // The demo edits the cube through uiControl; both are wired before the first step.
            var demo = new GameObject("SelectTest").AddComponent<SelectTest>();
            demo.obj = cube.transform;
            demo.uiControl = control;
            EngineHost.Step();

            demo.OpenWindow();                                                     // odd clicks build the panel
            var window1 = control.windowData["窗口1"].obj;
            Assert.Equal(new[] { "坐标", "坐标X", "坐标Y", "坐标Z" }, Rows(window1));
            // The second input row in child order drives the position's x, as the cube check below
            // shows.
            var x = window1.GetComponentsInChildren<UI_InputSelect>()[1];
            Assert.True(x.inputFieldNoUnit.gameObject.activeSelf);                  // no unit given: the plain field
            Assert.False(x.inputField.gameObject.activeSelf);
            // The same select, edit and end-edit sequence as in the first test, on the field
            // without a unit.
            x.inputFieldNoUnit.GetComponent<EventTrigger>().OnSelect(new BaseEventData(EventSystem.current));
            x.inputFieldNoUnit.text = "4.5";
            x.inputFieldNoUnit.onEndEdit.Invoke("4.5");
            Assert.Equal(4.5f, cube.transform.position.x);

            cube.transform.position = new Vector3(4.5f, 2f, 0f);
            demo.UpdateData();                                                     // the object's values pushed back in
            // The y value of 2 pushed back in shows as 2, not 2.00, in the third input row's
            // field.
            Assert.Equal("2", window1.GetComponentsInChildren<UI_InputSelect>()[2].inputField.text);

            var window2 = control.windowData["窗口2"].obj;
            Assert.Equal(new[] { "名称", "显示" }, Rows(window2));                   // the group made last
            window2.GetComponentInChildren<UI_BoolSelect>().transform.Find("BoolSelect").GetComponent<Button>().onClick.Invoke();
            // Clicking the 显示 toggle leaves the cube inactive.
            Assert.False(cube.activeSelf);

            demo.OpenWindow();                                                     // even clicks take it down
            Assert.Equal(0, control.windowGroup.childCount);
        }
    }
}
