using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

namespace Tests.Framework
{
    /// <summary>
    /// Does a prefab's part through the asset table: a prefab root carrying the screen's class, each of
    /// its unset widget fields (GameObject or component) filled with a blank child of that type, and
    /// its unset UnityEvents created, as Unity's serializer leaves them.
    /// </summary>
    static class Prefabs
    {
        public static T Make<T>(string key) where T : Component
        {
            var root = EngineHost.Prefab(key);
            var screen = root.AddComponent<T>();
            Fill(screen);
            return screen;
        }

        public static void Fill(Component screen)
        {
            for (var type = screen.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.GetValue(screen) != null || !(field.IsPublic || field.IsDefined(typeof(SerializeField)))) continue;
                    var child = new GameObject(field.Name);
                    child.transform.SetParent(screen.transform, false);
                    if (field.FieldType == typeof(GameObject)) field.SetValue(screen, child);
                    else if (typeof(Component).IsAssignableFrom(field.FieldType) && !typeof(Transform).IsAssignableFrom(field.FieldType))
                        field.SetValue(screen, child.AddComponent(Concrete(field.FieldType)));
                    else if (typeof(UnityEventBase).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract)
                    {
                        UnityEngine.Object.DestroyImmediate(child);
                        field.SetValue(screen, Activator.CreateInstance(field.FieldType));
                    }
                    else UnityEngine.Object.DestroyImmediate(child);
                }
            }
        }

        // an abstract widget type (TMP_Text) gets the first concrete one of its library
        static Type Concrete(Type type) => !type.IsAbstract ? type : type.Assembly.GetTypes().First(t => !t.IsAbstract && type.IsAssignableFrom(t));

        /// <summary>The scene's shared pop-up control with its two-button window, as SepLog and the screens use it.</summary>
        public static MainInterfaceUI.UI_PopWindowsControl PopUps()
        {
            var control = new GameObject("PopWindows").AddComponent<MainInterfaceUI.UI_PopWindowsControl>();
            var window = Place(Make<MainInterfaceUI.UI_DoubleSelectionWindow>("DoubleSelectionWindow"));
            window.transform.SetParent(control.transform, false);
            new GameObject("Confirm").AddComponent<UnityEngine.UI.Button>().transform.SetParent(window.buttonGroup.transform, false);
            new GameObject("Cancel").AddComponent<UnityEngine.UI.Button>().transform.SetParent(window.buttonGroup.transform, false);
            control.doubleSelectionWindow = window;
            return control;
        }

        /// <summary>The scene copy of a prefab made by Make.</summary>
        public static T Place<T>(T prefab) where T : Component => UnityEngine.Object.Instantiate(prefab);
    }
}
