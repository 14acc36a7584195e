// Stand-in for DOTween: Tweener, a tween of one value from its value at start to an end value.
using System;

namespace DG.Tweening
{
    public abstract class Tweener : Tween
    {
        internal Tweener()
        {
            easeType = DOTween.defaultEaseType;
        }
    }

    // A value read by a getter at start, written by a setter each frame; the end may be worked out at start or at each frame.
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly Func<T> getter;
        readonly Action<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, float> distance;
        readonly Func<T, T> endAtStart;
        readonly Func<T, T> endEachFrame;
        T startValue;
        T endValue;

        internal ValueTweener(Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp,
            Func<T, T, float> distance = null, Func<T, T> endAtStart = null, Func<T, T> endEachFrame = null)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
            this.distance = distance;
            this.endAtStart = endAtStart;
            this.endEachFrame = endEachFrame;
        }

        protected override void Startup()
        {
            startValue = getter();
            if (endAtStart != null) endValue = endAtStart(startValue);
            // Speed-based: the duration given was units per second.
            if (isSpeedBased && distance != null)
                duration = duration > 0f ? distance(startValue, endValue) / duration : 0f;
        }

        internal override void ApplyAt(float time)
        {
            if (endEachFrame != null) endValue = endEachFrame(startValue);
            setter(lerp(startValue, endValue, EasedRatio(time)));
        }
    }
}
