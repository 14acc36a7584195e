// Stand-in for Unity.Mathematics: the code only imports it; one internal type makes the namespace exist.
namespace Unity.Mathematics
{
    internal static class NamespaceMarker { }
}
