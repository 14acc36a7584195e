// Stand-in for UnityEngine.SocialPlatforms.Impl: the code only imports it; one internal type makes the namespace exist.
namespace UnityEngine.SocialPlatforms.Impl
{
    internal static class NamespaceMarker { }
}
