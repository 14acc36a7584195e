/*
 * Base class that drives a fork animation with a one-second tween time and seven selectable modes.
 * The modes are the four shallow and deep sequences plus the 左 and 右 tweens, which are typed as
 * plain Tween. SetWorkMode stores the chosen tween as the target. PlayForward and PlayBackwards
 * act only on that target. StopWork kills the target and resets both fork transforms to their
 * stored default local positions.
 */
using UnityEngine;
using DG.Tweening;
using static ECS.MotionSimulationSystem;
using System;

public abstract class AbsZMCStackerFork : IStackerFork
{
    public Transform DeepFork;
    public Transform ShallowFork;
    public Vector3 DeepForkDefaultPos;
    public Vector3 ShallowForkDefaultPos;
    protected const float TweenTime = 1f;
    protected Sequence mTweenLeftShallow;
    protected Sequence mTweenLeftDeep;
    protected Sequence mTweenRightShallow;
    protected Sequence mTweenRightDeep;
    protected Tween mTweenLeft;
    protected Tween mTweenRight;
    /// <summary>
    /// The current target. It is typed as Tween rather than Sequence so that both the sequences and
    /// the 左/右 tweens can be stored here.
    /// </summary>
    protected Tween mTargetTween;

    public abstract void InitFork(Transform deepFork, Transform shallowFork);

    public abstract void AddTweenCallback(float leftDeepMovePos, float leftShallowMovePos, float rightDeepMovePos,
        float rightShallowMovePos, float childCarMaxSpeed, float leftScaleRadius, float rightScaleRadius,
        TweenCallback callback);

    public void PlayForward()
    {
        mTargetTween?.PlayForward();
    }

    public void PlayBackwards()
    {
        mTargetTween?.PlayBackwards();
    }

    /// <summary>
    /// Maps each mode to its tween. None clears the target, and any value outside these seven cases
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    public virtual void SetWorkMode(ForkWorkTypeEnum workMode)
    {
        switch (workMode)
        {
            case ForkWorkTypeEnum.None:
                mTargetTween = null;
                break;
            case ForkWorkTypeEnum.左浅:
                mTargetTween = mTweenLeftShallow;
                break;
            case ForkWorkTypeEnum.左深:
                mTargetTween = mTweenLeftDeep;
                break;
            case ForkWorkTypeEnum.右浅:
                mTargetTween = mTweenRightShallow;
                break;
            case ForkWorkTypeEnum.右深:
                mTargetTween = mTweenRightDeep;
                break;
            case ForkWorkTypeEnum.左:
                mTargetTween = mTweenLeft;
                break;
            case ForkWorkTypeEnum.右:
                mTargetTween = mTweenRight;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(workMode), workMode, null);
        }
    }

    public virtual bool IsCanWork()
    {
        return mTargetTween == null;
    }
    public virtual bool IsWork()
    {
        return mTargetTween != null && mTargetTween.IsPlaying();
    }

    /// <summary>
    /// Kill leaves the forks wherever the tween stopped, so both transforms are then reset by hand.
    /// A null fork transform is skipped.
    /// </summary>
    public virtual void StopWork()
    {
        mTargetTween?.Kill();

        if (DeepFork)
        {
            DeepFork.transform.localPosition = DeepForkDefaultPos;
        }

        if (ShallowFork)
        {
            ShallowFork.transform.localPosition = ShallowForkDefaultPos;
        }
    }
}
