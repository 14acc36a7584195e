// Stand-in for the UnityEngine.UI layout components: nothing is laid out.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : EventSystems.UIBehaviour { }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : EventSystems.UIBehaviour { }

    public class LayoutElement : EventSystems.UIBehaviour
    {
        public float minHeight;
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Empty here, whereas Unity recalculates the layout under layoutRoot at once.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
