// Stand-in for UnityEngine.TextCore: the code only imports it; one internal type makes the namespace exist.
namespace UnityEngine.TextCore
{
    internal static class NamespaceMarker { }
}
