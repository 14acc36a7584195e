// Stand-in for the engine's player loop (not a Unity API): Input's part of each frame, and Input's and the window's part of Reset.
namespace UnityEngine
{
    public static partial class EngineHost
    {
        static partial void InputBeginFrame() => Input.BeginFrame();
        static partial void InputReset() { Input.Reset(); Screen.Reset(); }
    }
}
