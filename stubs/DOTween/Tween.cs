// Stand-in for DOTween: Tween, the timeline shared by tweeners and sequences; moved by the frame loop, it fires its callbacks in order.
using System;
using DG.Tweening.Core.Easing;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public bool isBackwards;
        public object id;
        public object target;
        public TweenCallback onStepComplete;
        public TweenCallback onComplete;

        internal Ease easeType;
        internal bool autoKill = DOTween.defaultAutoKill;
        internal float delay;
        internal bool isSpeedBased;
        // One run in seconds; for a speed-based tween, the speed until it starts.
        internal float duration;
        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal float position;
        internal float elapsedDelay;
        internal Sequence sequenceParent;
        bool startupDone;

        // Reads the start values (a speed-based tween also works out its duration).
        protected abstract void Startup();

        // Sets the target to its value at this time of the run.
        internal abstract void ApplyAt(float time);

        protected float EasedRatio(float time) => EaseManager.Evaluate(easeType, time, duration, 1.70158f, 0f);

        // A tween of a destroyed engine object is killed quietly.
        bool TargetGone => target is UnityEngine.Object o && o == null;

        internal void EnsureStartup()
        {
            if (startupDone) return;
            startupDone = true;
            Startup();
        }

        internal bool Started => startupDone;

        // One frame of a tween that no sequence holds.
        internal void Update(float dt)
        {
            if (!active || !isPlaying) return;
            if (!isBackwards && elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return;
                dt = elapsedDelay - delay;
                elapsedDelay = delay;
            }
            MoveTo(position + (isBackwards ? -dt : dt));
        }

        // Goes to a time in the run, sets the target and fires the callbacks on the way.
        internal void MoveTo(float time)
        {
            EnsureStartup();
            if (TargetGone)
            {
                DoKill(false);
                return;
            }
            float from = position;
            // A sequence moves what it holds to a time, so their direction is the move's.
            bool forward = sequenceParent == null ? !isBackwards : time >= from;
            position = time < 0f ? 0f : time > duration ? duration : time;
            ApplyAt(position);
            if (!active) return;

            if (position < duration) isComplete = false;
            if (forward && position >= duration && !isComplete)
            {
                isComplete = true;
                if (sequenceParent == null) isPlaying = false;
                Fire(onStepComplete);
                Fire(onComplete);
                if (autoKill && sequenceParent == null) DoKill(false);
            }
            else if (!forward && position <= 0f && from > 0f)
            {
                if (sequenceParent == null) isPlaying = false;
                Fire(onStepComplete);
            }
        }

        internal void DoPlay()
        {
            if (!active || sequenceParent != null) return;
            bool canMove = isBackwards ? position > 0f : !isComplete;
            if (canMove) isPlaying = true;
        }

        internal void DoPause()
        {
            if (!active || sequenceParent != null) return;
            isPlaying = false;
        }

        internal void DoRewind(bool includeDelay)
        {
            if (!active || sequenceParent != null) return;
            isPlaying = false;
            if (includeDelay) elapsedDelay = 0f;
            isComplete = false;
            if (!startupDone) return;
            position = 0f;
            ApplyAt(0f);
        }

        internal void DoComplete()
        {
            if (!active || sequenceParent != null) return;
            isBackwards = false;
            elapsedDelay = delay;
            if (!isComplete) MoveTo(duration);
        }

        internal virtual void DoKill(bool complete)
        {
            if (!active) return;
            if (complete) DoComplete();
            if (!active) return;
            active = false;
            isPlaying = false;
        }

        protected static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { UnityEngine.Debug.LogException(e); }
        }
    }
}
