// Stand-in for UnityEngine: Input with no device; it reads idle unless a caller (the start, a test) sets keys, buttons, axes and the mouse.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        // Changes made since the last frame began show as Down/Up for the whole of the next frame.
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Vector3 mouseAtFrame, mouseDelta;

        /// <summary>Host side: press (true) or release (false) a key.</summary>
        public static void SetKey(KeyCode key, bool isDown)
        {
            if (isDown && held.Add(key)) pressed.Add(key);
            else if (!isDown && held.Remove(key)) released.Add(key);
        }

        /// <summary>Host side: press or release mouse button 0 (left), 1 (right), 2 (middle)…</summary>
        public static void SetMouseButton(int button, bool isDown) => SetKey(KeyCode.Mouse0 + button, isDown);

        /// <summary>Host side: the value GetAxis/GetAxisRaw give for an axis until it is set again.</summary>
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        /// <summary>Settable by the host; its move since the last frame shows in "Mouse X"/"Mouse Y".</summary>
        public static Vector3 mousePosition { get; set; }

        internal static void BeginFrame()
        {
            down.Clear(); down.UnionWith(pressed); pressed.Clear();
            up.Clear(); up.UnionWith(released); released.Clear();
            mouseDelta = mousePosition - mouseAtFrame;
            mouseAtFrame = mousePosition;
        }

        public static Vector2 mouseScrollDelta => new Vector2(0f, GetAxisRaw("Mouse ScrollWheel") / 0.1f);
        public static string inputString { get; set; } = "";
        public static int touchCount => 0;

        public static bool anyKey => held.Count > 0;
        public static bool anyKeyDown => down.Count > 0;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        /// <summary>The value set for the axis; "Mouse X"/"Mouse Y" add the mouse's move since the frame before (0.1 per pixel, Unity's default).</summary>
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);

        public static float GetAxisRaw(string axisName)
        {
            axes.TryGetValue(axisName, out var v);
            if (axisName == "Mouse X") v += mouseDelta.x * 0.1f;
            else if (axisName == "Mouse Y") v += mouseDelta.y * 0.1f;
            return v;
        }

        internal static void Reset()
        {
            held.Clear(); pressed.Clear(); released.Clear(); down.Clear(); up.Clear(); axes.Clear();
            mousePosition = mouseAtFrame = mouseDelta = Vector3.zero;
            inputString = "";
        }
    }
}
