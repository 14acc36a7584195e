/*
 * Records each fork transform's starting local position, if that transform is present. It then
 * builds two paused, reusable tweens that slide the deep fork along local X, one to minus
 * leftDeepMovePos and one to rightDeepMovePos, and each calls the callback when it completes.
 */
using UniRx;
using UnityEngine;
using DG.Tweening;
public class ZMCFork : AbsZMCStackerFork
{
    public override void InitFork(Transform deepFork, Transform shallowFork)
    {
        DeepFork = deepFork;
        ShallowFork = shallowFork;
        if (DeepFork)
        {
            DeepForkDefaultPos = DeepFork.localPosition;
        }

        if (ShallowFork)
        {
            ShallowForkDefaultPos = ShallowFork.localPosition;
        }
    }

    public override void AddTweenCallback(float leftDeepMovePos, float leftShallowMovePos, float rightDeepMovePos,
        float rightShallowMovePos, float childCarMaxSpeed, float leftScaleRadius, float rightScaleRadius,
        TweenCallback callback)
    {
        // SetSpeedBased makes childCarMaxSpeed a rate in units per second rather than a duration.
        // SetAutoKill(false) and Pause keep both tweens alive so they can be played later.
        mTweenLeft = DeepFork.DOLocalMoveX(-leftDeepMovePos, childCarMaxSpeed)
            .SetSpeedBased()
            .SetEase(Ease.Linear)
            .SetAutoKill(false)
            .OnStepComplete(callback);
        mTweenLeft.Pause();
        mTweenRight = DeepFork.DOLocalMoveX(rightDeepMovePos, childCarMaxSpeed)
            .SetSpeedBased()
            .SetEase(Ease.Linear)
            .SetAutoKill(false)
            .OnStepComplete(callback);
        mTweenRight.Pause();
    }
}
