// The start's part of the build's assets: prefabs and Resources assets the first scene loads, made as blank placeholders
// (art is not shipped) that carry the classes and widgets their code looks up, and the login server the code reaches.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

namespace Start
{
    static class Prefabs
    {
        static readonly Assembly Own = Assembly.Load("Program");

        /// <summary>Puts the first scene's assets in the asset table and points the login host at the stand-in.</summary>
        public static IDisposable Prepare()
        {
            var login = new StandIns.LoginServer();
            EngineHost.HostMap["api.example:8041"] = login.Address;
            Debug.Log($"[start] login server stand-in on {login.Address}");

            // Resources "热键配置": the hotkey defaults shipped as StreamingAssets/HotKeyMaps.json
            if (Own.GetType("EditorMode.HotkeyMapAsset") is Type hotkeys)
            {
                var asset = ScriptableObject.CreateInstance(hotkeys);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "HotKeyMaps.json")), asset);
                EngineHost.Assets["热键配置"] = asset;
            }

            // Resources "UIRoot": the canvas with the drawing tool, the shared pop-ups, the tips and the message box
            var root = EngineHost.Prefab("UIRoot");
            root.AddComponent<Canvas>();
            Child(root, "GraphicTool", "EditorMode.Model.Environment.GraphicTool");
            var popUps = Child(root, "PopWindows", "MainInterfaceUI.UI_PopWindowsControl");
            var window = Child(popUps?.gameObject, "DoubleSelectionWindow", "MainInterfaceUI.UI_DoubleSelectionWindow");
            if (window != null)
            {
                var buttons = (GameObject)window.GetType().GetField("buttonGroup").GetValue(window);
                new GameObject("Confirm", typeof(UnityEngine.UI.Button)).transform.SetParent(buttons.transform, false);
                new GameObject("Cancel", typeof(UnityEngine.UI.Button)).transform.SetParent(buttons.transform, false);
                popUps.GetType().GetField("doubleSelectionWindow").SetValue(popUps, window);
            }
            Child(root, "Notification", "SyvoZo.NotificatioManager");
            Child(root, "MsgBoxWindow", "MsgBoxWindow");

            // Resources prefabs of the panels the start pushes
            foreach (var panel in new[] { "LoginPanel" })
                if (Own.GetType(panel) is Type type) Fill(EngineHost.Prefab(panel).AddComponent(type));
            return login;
        }

        /// <summary>The text of the shared pop-up while it is open (SepLog's messages go there).</summary>
        public static string PopUpText()
        {
            if (Own.GetType("MainInterfaceUI.UI_DoubleSelectionWindow") is not Type type) return null;
            var window = UnityEngine.Object.FindObjectOfType(type);
            return window == null ? null : ((TMPro.TMP_Text)type.GetField("info").GetValue(window))?.text;
        }

        static Component Child(GameObject parent, string name, string typeName)
        {
            if (parent == null || Own.GetType(typeName) is not Type type) return null;
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            var component = child.AddComponent(type);
            Fill(component);
            return component;
        }

        // each unset widget field (GameObject, component, UnityEvent) gets a blank one, as a prefab's widgets would be
        static void Fill(Component screen)
        {
            for (var type = screen.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.GetValue(screen) != null || !(field.IsPublic || field.IsDefined(typeof(SerializeField)))) continue;
                    var fieldType = field.FieldType;
                    if (typeof(UnityEventBase).IsAssignableFrom(fieldType) && !fieldType.IsAbstract)
                    {
                        field.SetValue(screen, Activator.CreateInstance(fieldType));
                        continue;
                    }
                    bool widget = typeof(Component).IsAssignableFrom(fieldType) && !typeof(Transform).IsAssignableFrom(fieldType);
                    if (fieldType != typeof(GameObject) && !widget) continue;
                    var child = new GameObject(field.Name);
                    child.transform.SetParent(screen.transform, false);
                    field.SetValue(screen, widget ? child.AddComponent(Concrete(fieldType)) : child);
                }
            }
        }

        // an abstract widget type (TMP_Text) gets the first concrete one of its library
        static Type Concrete(Type type) => !type.IsAbstract ? type : type.Assembly.GetTypes().First(t => !t.IsAbstract && type.IsAssignableFrom(t));
    }
}
