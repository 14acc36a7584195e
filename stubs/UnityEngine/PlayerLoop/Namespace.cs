// Stand-in for UnityEngine.PlayerLoop: the code only imports it; one internal type makes the namespace exist.
namespace UnityEngine.PlayerLoop
{
    internal static class NamespaceMarker { }
}
