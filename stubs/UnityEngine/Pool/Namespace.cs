// Stand-in for UnityEngine.Pool: the code only imports it; one internal type makes the namespace exist.
namespace UnityEngine.Pool
{
    internal static class NamespaceMarker { }
}
