/*
 * Base class that drives a stacker's fork animation. It holds the deep and shallow fork
 * transforms, their rest positions, and four DOTween sequences, one per fork mode; subclasses
 * build these in InitFork and AddTweenCallback. SetWorkMode picks one sequence as the current
 * target. PlayForward and PlayBackwards act only on that target, so they do nothing until a mode
 * is set. StopWork kills the target and puts both forks back at their rest positions.
 */
using System;
using static ECS.MotionSimulationSystem;
using UnityEngine;
using DG.Tweening;
public abstract class AbsStackerFork : IStackerFork
{
    public Transform DeepFork;
    public Transform ShallowFork;
    public Vector3 DeepForkDefaultPos;
    public Vector3 ShallowForkDefaultPos;
    protected const float TweenTime = 1.5f;
    protected Sequence mTweenLeft;
    protected Sequence mTweenRight;
    protected Sequence mTweenLeftDeep;
    protected Sequence mTweenRightDeep;
    /// <summary>
    /// The sequence chosen by SetWorkMode. Null means no mode is set, and the play, check and stop
    /// calls all go through this field.
    /// </summary>
    protected Sequence mTargetTween;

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

    public virtual void SetWorkMode(ForkWorkTypeEnum workMode)
    {
        switch (workMode)
        {
            case ForkWorkTypeEnum.None:
                mTargetTween = null;
                break;
            case ForkWorkTypeEnum.左浅:
                mTargetTween = mTweenLeft;
                break;
            case ForkWorkTypeEnum.左深:
                mTargetTween = mTweenLeftDeep;
                break;
            case ForkWorkTypeEnum.右浅:
                mTargetTween = mTweenRight;
                break;
            case ForkWorkTypeEnum.右深:
                mTargetTween = mTweenRightDeep;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(workMode), workMode, null);
        }
    }

    /// <summary>
    /// Returns true only when no mode is set, that is, when the target is null.
    /// </summary>
    public virtual bool IsCanWork()
    {
        return mTargetTween == null;
    }
    public virtual bool IsWork()
    {
        return mTargetTween != null && mTargetTween.IsPlaying();
    }

    /// <summary>
    /// Kill stops the tween where it is, so both forks are then placed back by hand. A null fork
    /// transform is skipped.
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
