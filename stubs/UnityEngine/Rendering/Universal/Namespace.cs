// Stand-in for UnityEngine.Rendering.Universal: the code only imports it; one internal type makes the namespace exist.
namespace UnityEngine.Rendering.Universal
{
    internal static class NamespaceMarker { }
}
