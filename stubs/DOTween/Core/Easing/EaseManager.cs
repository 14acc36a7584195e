// Stand-in for DOTween: the ease curves (Robert Penner's equations), time within duration mapped to 0..1 (Back and Elastic go beyond).
using System;

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        const float PiOver2 = (float)(Math.PI * 0.5);
        const float TwoPi = (float)(Math.PI * 2);

        /// <summary>
        /// Unlike DOTween's Evaluate, this takes no custom ease function and has no Flash eases,
        /// and any Ease value not listed below gives OutQuad.
        /// </summary>
        public static float Evaluate(Ease easeType, float time, float duration, float overshootOrAmplitude, float period)
        {
            if (duration <= 0f || time >= duration) return 1f;
            if (time <= 0f) return 0f;
            float t = time / duration;
            float s = overshootOrAmplitude;
            switch (easeType)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * PiOver2);
                case Ease.OutSine: return (float)Math.Sin(t * PiOver2);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -2f * t * t + 4f * t - 1f;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: t -= 1f; return t * t * t + 1f;
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f + 4f * (t - 1f) * (t - 1f) * (t - 1f);
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: t -= 1f; return 1f - t * t * t * t;
                case Ease.InOutQuart: return t < 0.5f ? 8f * t * t * t * t : 1f - 8f * (t - 1f) * (t - 1f) * (t - 1f) * (t - 1f);
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuint: t -= 1f; return t * t * t * t * t + 1f;
                case Ease.InOutQuint: return t < 0.5f ? 16f * t * t * t * t * t : 1f + 16f * (t - 1f) * (t - 1f) * (t - 1f) * (t - 1f) * (t - 1f);
                case Ease.InExpo: return (float)Math.Pow(2, 10 * (t - 1f));
                case Ease.OutExpo: return 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    return t < 0.5f ? 0.5f * (float)Math.Pow(2, 10 * (2f * t - 1f)) : 0.5f * (2f - (float)Math.Pow(2, -10 * (2f * t - 1f)));
                case Ease.InCirc: return 1f - (float)Math.Sqrt(1f - t * t);
                case Ease.OutCirc: t -= 1f; return (float)Math.Sqrt(1f - t * t);
                case Ease.InOutCirc:
                    return t < 0.5f
                        ? 0.5f * (1f - (float)Math.Sqrt(1f - 4f * t * t))
                        : 0.5f * ((float)Math.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f);
                // A period set on the tween counts here as a share of the duration, while DOTween
                // counts it in the tween's own time units. With the default 0, both come to 0.3 of
                // the duration, or 0.45 for InOutElastic.
                case Ease.InElastic: return -Elastic(t - 1f, s, period <= 0f ? 0.3f : period, true);
                case Ease.OutElastic: return Elastic(t, s, period <= 0f ? 0.3f : period, false) + 1f;
                case Ease.InOutElastic:
                {
                    float p = period <= 0f ? 0.45f : period;
                    float u = 2f * t - 1f;
                    return t < 0.5f ? -0.5f * Elastic(u, s, p, true) : 0.5f * Elastic(u, s, p, false) + 1f;
                }
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                case Ease.OutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
                case Ease.InOutBack:
                {
                    float s2 = s * 1.525f;
                    float u = 2f * t;
                    if (u < 1f) return 0.5f * (u * u * ((s2 + 1f) * u - s2));
                    u -= 2f;
                    return 0.5f * (u * u * ((s2 + 1f) * u + s2) + 2f);
                }
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? 0.5f * (1f - OutBounce(1f - 2f * t)) : 0.5f * OutBounce(2f * t - 1f) + 0.5f;
                default: return -t * (t - 2f); // Unset: the default, OutQuad
            }
        }

        // The damped sine of the elastic eases; u is the time from the end (in) or from the start (out).
        static float Elastic(float u, float amplitude, float period, bool easeIn)
        {
            float a = amplitude;
            float shift;
            if (a < 1f)
            {
                a = 1f;
                shift = period / 4f;
            }
            else
            {
                shift = period / TwoPi * (float)Math.Asin(1f / a);
            }
            return easeIn
                ? a * (float)Math.Pow(2, 10 * u) * (float)Math.Sin((u - shift) * TwoPi / period)
                : a * (float)Math.Pow(2, -10 * u) * (float)Math.Sin((u - shift) * TwoPi / period);
        }

        static float OutBounce(float t)
        {
            const float n = 7.5625f;
            if (t < 1f / 2.75f) return n * t * t;
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return n * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return n * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return n * t * t + 0.984375f;
        }
    }
}
