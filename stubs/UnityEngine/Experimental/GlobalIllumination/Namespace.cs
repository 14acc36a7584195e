// Stand-in for UnityEngine.Experimental.GlobalIllumination: the code only imports it; one internal type makes the namespace exist.
namespace UnityEngine.Experimental.GlobalIllumination
{
    internal static class NamespaceMarker { }
}
