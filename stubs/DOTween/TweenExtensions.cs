// Stand-in for DOTween: control of one tween (play, pause, rewind, complete, kill) and what it can tell of itself.
namespace DG.Tweening
{
    public static class TweenExtensions
    {
        public static T Pause<T>(this T t) where T : Tween
        {
            t?.DoPause();
            return t;
        }

        public static void PlayForward(this Tween t)
        {
            if (t == null || !t.active || t.sequenceParent != null) return;
            t.isBackwards = false;
            t.DoPlay();
        }

        public static void PlayBackwards(this Tween t)
        {
            if (t == null || !t.active || t.sequenceParent != null) return;
            t.isBackwards = true;
            t.DoPlay();
        }

        // Back to the start, paused.
        public static void Rewind(this Tween t, bool includeDelay = true) => t?.DoRewind(includeDelay);

        public static void Kill(this Tween t, bool complete = false) => t?.DoKill(complete);

        public static bool IsActive(this Tween t) => t != null && t.active;

        public static bool IsPlaying(this Tween t) => t != null && t.active && t.isPlaying;
    }
}
