// Stand-in for DOTween: the shake of a transform's scale through random points about its value at start.
using UnityEngine;

namespace DG.Tweening
{
    internal sealed class ShakeTweener : Tweener
    {
        readonly Transform transform;
        readonly float strength;
        readonly int vibrato;
        readonly float randomness;
        readonly bool fadeOut;
        Vector3[] points;

        internal ShakeTweener(Transform transform, float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            target = this.transform = transform;
            this.duration = duration;
            this.strength = strength;
            this.vibrato = vibrato;
            this.randomness = randomness;
            this.fadeOut = fadeOut;
            easeType = Ease.Linear;
        }

        // vibrato shakes a second; each turns from the last by at most randomness degrees; the last point is the start.
        protected override void Startup()
        {
            Vector3 origin = transform.localScale;
            int count = Mathf.Max(2, (int)(vibrato * duration));
            points = new Vector3[count + 1];
            points[0] = origin;
            Vector3 direction = Random.onUnitSphere;
            for (int i = 1; i < count; i++)
            {
                float size = fadeOut ? strength * (count - i) / count : strength;
                direction = Quaternion.AngleAxis(Random.Range(-randomness, randomness), Random.onUnitSphere) * -direction;
                points[i] = origin + direction.normalized * size;
            }
            points[count] = origin;
        }

        internal override void ApplyAt(float time)
        {
            float along = EasedRatio(time) * (points.Length - 1);
            int i = Mathf.Clamp((int)along, 0, points.Length - 2);
            transform.localScale = Vector3.LerpUnclamped(points[i], points[i + 1], along - i);
        }
    }
}
