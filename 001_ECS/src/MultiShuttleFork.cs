/*
 * Builds four reusable DOTween sequences that slide the deep and the shallow fork together along
 * local Z, with negative offsets to the left and positive to the right. InitFork must run before
 * AddTweenCallback, because the sequences capture DeepFork and ShallowFork when they are built.
 */
using ECS;
using UnityEngine;
using DG.Tweening;

public class MultiShuttleFork : AbsZMCStackerFork
{
    public override void InitFork(Transform deepFork, Transform shallowFork)
    {
        DeepFork = deepFork;
        ShallowFork = shallowFork;
    }
    public override void AddTweenCallback(float leftDeepMovePos, float leftShallowMovePos, float rightDeepMovePos, float rightShallowMovePos, float childCarMaxSpeed, float leftScaleRadius, float rightScaleRadius, TweenCallback callback)
    {
        // SetAutoKill(false) together with Rewind keeps each sequence alive and back at its start
        // so it can be replayed; the callback runs each time a step completes.
        mTweenLeftShallow = DOTween.Sequence().SetEase(Ease.Linear).SetAutoKill(false)
            .OnStepComplete(callback);
        mTweenLeftShallow.Append(DeepFork.DOLocalMoveZ(-leftDeepMovePos, TweenTime));
        mTweenLeftShallow.Join(ShallowFork.DOLocalMoveZ(-leftShallowMovePos, TweenTime));
        mTweenLeftShallow.Rewind();

        mTweenLeftDeep = DOTween.Sequence().SetEase(Ease.Linear).SetAutoKill(false)
            .OnStepComplete(callback);
        // The deep variants scale both offsets by the side's radius; for example, a
        // leftDeepMovePos of 1 with leftScaleRadius 2 moves the deep fork to -2.
        mTweenLeftDeep.Append(DeepFork.DOLocalMoveZ(-leftDeepMovePos * leftScaleRadius, TweenTime));
        mTweenLeftDeep.Join(ShallowFork.DOLocalMoveZ(-leftShallowMovePos * leftScaleRadius, TweenTime));
        mTweenLeftDeep.Rewind();

        mTweenRightShallow = DOTween.Sequence().SetEase(Ease.Linear).SetAutoKill(false)
            .OnStepComplete(callback);
        mTweenRightShallow.Append(DeepFork.DOLocalMoveZ(rightDeepMovePos, TweenTime));
        mTweenRightShallow.Join(ShallowFork.DOLocalMoveZ(rightShallowMovePos, TweenTime));
        mTweenRightShallow.Rewind();

        mTweenRightDeep = DOTween.Sequence().SetEase(Ease.Linear).SetAutoKill(false)
            .OnStepComplete(callback);
        mTweenRightDeep.Append(DeepFork.DOLocalMoveZ(rightDeepMovePos * rightScaleRadius, TweenTime));
        mTweenRightDeep.Join(ShallowFork.DOLocalMoveZ(rightShallowMovePos * rightScaleRadius, TweenTime));
        mTweenRightDeep.Rewind();
    }
}
