// Stand-in for UnityEngine.UIElements: the code only imports the namespace; nothing of it is used.
namespace UnityEngine.UIElements
{
    internal static class UIElementsNamespace { }
}
