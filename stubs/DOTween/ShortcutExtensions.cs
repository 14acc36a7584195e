// Stand-in for DOTween: the tweens started on a Transform (move, rotate, look at, scale, shake) and DOKill.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static readonly Func<float, float, float, float> LerpFloat = (a, b, t) => a + (b - a) * t;
        internal static readonly Func<float, float, float> DistanceFloat = (a, b) => Math.Abs(b - a);
        static readonly Func<Vector3, Vector3, float, Vector3> LerpVector3 = Vector3.LerpUnclamped;
        static readonly Func<Vector3, Vector3, float> DistanceVector3 = Vector3.Distance;
        static readonly Func<Quaternion, Quaternion, float, Quaternion> LerpRotation = Quaternion.SlerpUnclamped;
        static readonly Func<Quaternion, Quaternion, float> DistanceRotation = Quaternion.Angle;

        internal static Tweener To<T>(object target, Func<T> getter, Action<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, float> distance, Func<T, T> endAtStart = null, Func<T, T> endEachFrame = null)
        {
            var tween = new ValueTweener<T>(getter, setter, endValue, duration, lerp, distance, endAtStart, endEachFrame) { target = target };
            return DOTween.Register(tween);
        }

        static Vector3 Snap(Vector3 v, bool snapping) => snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
        static float Snap(float v, bool snapping) => snapping ? Mathf.Round(v) : v;

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => To(target, () => target.position, v => target.position = Snap(v, snapping), endValue, duration, LerpVector3, DistanceVector3);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => To(target, () => target.position.y, y => { var p = target.position; p.y = Snap(y, snapping); target.position = p; },
                endValue, duration, LerpFloat, DistanceFloat);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => To(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), endValue, duration, LerpVector3, DistanceVector3);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => To(target, () => target.localPosition.x, x => { var p = target.localPosition; p.x = Snap(x, snapping); target.localPosition = p; },
                endValue, duration, LerpFloat, DistanceFloat);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => To(target, () => target.localPosition.y, y => { var p = target.localPosition; p.y = Snap(y, snapping); target.localPosition = p; },
                endValue, duration, LerpFloat, DistanceFloat);

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
            => To(target, () => target.localPosition.z, z => { var p = target.localPosition; p.z = Snap(z, snapping); target.localPosition = p; },
                endValue, duration, LerpFloat, DistanceFloat);

        // The shortest way to the rotation of these Euler angles.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
            => To(target, () => target.rotation, q => target.rotation = q, Quaternion.Euler(endValue), duration, LerpRotation, DistanceRotation);

        /// <summary>
        /// Unlike DOTween's DOLocalRotate, which takes a RotateMode argument defaulting to Fast,
        /// this stub has no mode argument, so its rotations cannot be made relative or go beyond
        /// 360 degrees.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
            => To(target, () => target.localRotation, q => target.localRotation = q, Quaternion.Euler(endValue), duration, LerpRotation, DistanceRotation);

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
            => To(target, () => target.localRotation, q => target.localRotation = q, endValue, duration, LerpRotation, DistanceRotation);

        // Turns to face a point, the way to it taken from where the target stands when the tween starts.
        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None, Vector3? up = null)
            => To(target, () => target.rotation, q => target.rotation = q, target.rotation, duration, LerpRotation, DistanceRotation,
                endAtStart: start => LookRotation(target, towards, axisConstraint, up, start));

        // As DOLookAt, the facing worked out again each frame as the target moves.
        public static Tweener DODynamicLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None, Vector3? up = null)
            => To(target, () => target.rotation, q => target.rotation = q, target.rotation, duration, LerpRotation, DistanceRotation,
                endEachFrame: start => LookRotation(target, towards, axisConstraint, up, start));

        static Quaternion LookRotation(Transform target, Vector3 towards, AxisConstraint axisConstraint, Vector3? up, Quaternion start)
        {
            Vector3 direction = towards - target.position;
            if (direction == Vector3.zero) return start;
            Quaternion look = Quaternion.LookRotation(direction, up ?? Vector3.up);
            if (axisConstraint == AxisConstraint.None) return look;
            Vector3 e = look.eulerAngles, s = start.eulerAngles;
            return Quaternion.Euler(axisConstraint == AxisConstraint.X ? e.x : s.x,
                axisConstraint == AxisConstraint.Y ? e.y : s.y,
                axisConstraint == AxisConstraint.Z ? e.z : s.z);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => To(target, () => target.localScale, v => target.localScale = v, endValue, duration, LerpVector3, DistanceVector3);

        // Shakes the scale about where it stands through random offsets (fading when fadeOut) and leaves it there.
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
            => DOTween.Register(new ShakeTweener(target, duration, strength, vibrato, randomness, fadeOut));

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
