// The legacy scenes' helpers: nested named children as their scenes lay them out, and the parts each of them holds.
using MainInterfaceUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start
{
    static class Nodes
    {
        /// <summary>The child at path (a/b/c) under parent, made (a UI node) where missing.</summary>
        public static Transform Node(Transform parent, string path)
        {
            foreach (var step in path.Split('/'))
            {
                var next = parent.Find(step);
                if (next == null)
                {
                    next = new GameObject(step, typeof(RectTransform)).transform;
                    next.SetParent(parent, false);
                }
                parent = next;
            }
            return parent;
        }

        /// <summary>The child at path carrying T (a widget).</summary>
        public static T Node<T>(Transform parent, string path) where T : Component
        {
            var node = Node(parent, path).gameObject;
            return node.GetComponent<T>() ?? node.AddComponent<T>();
        }

        /// <summary>The child at path carrying T (a screen), its unset serialized widgets filled as the serializer leaves them.</summary>
        public static T Screen<T>(Transform parent, string path) where T : Component
        {
            var screen = Node<T>(parent, path);
            EngineHost.FillWidgets(screen);
            return screen;
        }

        /// <summary>A button or toggle with its caption, named as its handlers look it up.</summary>
        public static T Labelled<T>(Transform parent, string path) where T : Component
        {
            var widget = Node<T>(parent, path);
            Node<TMPro.TextMeshProUGUI>(widget.transform, "Text");
            return widget;
        }

        /// <summary>The scene's UI canvas, a root.</summary>
        public static GameObject Canvas()
        {
            var canvas = Build.Root("Canvas");
            canvas.AddComponent<Canvas>();
            return canvas;
        }

        /// <summary>The roots every legacy scene has: the main camera (tag MainCamera), the event system and the shared
        /// two-button pop-up (UI_PopWindowsControl) with its Confirm and Cancel buttons.</summary>
        public static GameObject[] Common(Vector3 cameraAt, Vector3 cameraEuler)
        {
            var camera = Build.Root("Main Camera");
            camera.AddComponent<Camera>();
            camera.tag = "MainCamera";
            camera.transform.SetPositionAndRotation(cameraAt, Quaternion.Euler(cameraEuler));
            var events = Build.Root("EventSystem");
            events.AddComponent<EventSystem>();
            var popUps = Build.Root("PopWindows").AddComponent<UI_PopWindowsControl>();
            var window = Screen<UI_DoubleSelectionWindow>(popUps.transform, "DoubleSelectionWindow");
            Node<Button>(window.buttonGroup.transform, "Confirm");
            Node<Button>(window.buttonGroup.transform, "Cancel");
            popUps.doubleSelectionWindow = window;
            return new[] { camera, events, popUps.gameObject };
        }
    }
}
