// Stand-in for DOTween: the UI tweens (a RectTransform's anchored position, a Graphic's colour).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => ShortcutExtensions.To(target, () => target.anchoredPosition,
                v => target.anchoredPosition = snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v,
                endValue, duration, Vector2.LerpUnclamped, Vector2.Distance);

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
            => ShortcutExtensions.To(target, () => target.color, c => target.color = c, endValue, duration, Color.LerpUnclamped, null);
    }
}
