// Stand-in for UnityEngine.Assertions: the code only imports it; one internal type makes the namespace exist.
namespace UnityEngine.Assertions
{
    internal static class NamespaceMarker { }
}
