/*
 * Declares the contract for a stacker's deep and shallow forks, whose moves run as DOTween tweens
 * with a completion callback. Alongside it sit enums for fork position, stacker status, work mode,
 * take or put, and task type.
 */
using DG.Tweening;
using UnityEngine;

public interface IStackerFork
{
    void InitFork(Transform deepFork, Transform shallowFork);
    void AddTweenCallback(float leftDeepMovePos, float leftShallowMovePos, float rightDeepMovePos, float rightShallowMovePos, float childCarMaxSpeed, float leftScaleRadius, float rightScaleRadius, TweenCallback callback);
    void PlayForward();
    void PlayBackwards();
    void SetWorkMode(ForkWorkTypeEnum workMode);
    bool IsCanWork();
    bool IsWork();
    void StopWork();
}

public enum StackerForkStatus
{
    收叉 = 0,
    出叉 = 1,
}

/// <summary>
/// Serializable, so saved values are stored as numbers; renumbering a member changes what older
/// saved data loads as.
/// </summary>
[System.Serializable]
public enum StackerStatus
{
    空闲 = 0,
    换层 = 1,
    移动到取货点 = 2,
    检测是否能取货 = 3,
    正在取货 = 4,
    移动到放货点 = 5,
    正在放货 = 6,
}

public enum StackerWorkMode
{
    Task = 0,
    PointMove = 1,
}

public enum TakeOrPutType
{
    Take = 0,
    Put = 1,
}

public enum TaskTypeEnum
{
    None = 0,
    出库 = 1,
    入库 = 2,
    倒库 = 3,
}
