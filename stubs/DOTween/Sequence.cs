// Stand-in for DOTween: Sequence, tweens placed on one timeline and moved together by it.
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        readonly List<(float start, Tween tween)> items = new List<(float, Tween)>();
        float lastInsertTime;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        internal void InsertAt(float atPosition, Tween tween)
        {
            if (tween == null || !tween.active || tween.sequenceParent != null) return;
            tween.sequenceParent = this;
            tween.isPlaying = false;
            float start = atPosition + tween.delay;
            int index = items.Count;
            while (index > 0 && items[index - 1].start > start) index--;
            items.Insert(index, (start, tween));
            lastInsertTime = atPosition;
            if (start + tween.duration > duration) duration = start + tween.duration;
        }

        internal void AppendTween(Tween tween) => InsertAt(duration, tween);

        internal void JoinTween(Tween tween) => InsertAt(lastInsertTime, tween);

        protected override void Startup() { }

        // Tweens not yet reached go back to their start (the latest first), then the reached ones move, the earliest first,
        // so where two share a target the one later on the timeline wins.
        internal override void ApplyAt(float time)
        {
            float t = duration > 0f ? EasedRatio(time) * duration : time;
            for (int i = items.Count - 1; i >= 0; i--)
            {
                var (start, tween) = items[i];
                if (t < start && tween.Started && tween.active) tween.MoveTo(0f);
            }
            for (int i = 0; i < items.Count; i++)
            {
                var (start, tween) = items[i];
                if (t >= start && tween.active) tween.MoveTo(t - start);
            }
        }

        internal override void DoKill(bool complete)
        {
            if (!active) return;
            base.DoKill(complete);
            foreach (var (_, tween) in items) tween.DoKill(false);
        }
    }
}
