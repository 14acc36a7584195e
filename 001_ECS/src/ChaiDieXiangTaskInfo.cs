/*
 * Base task with a reactive CheckFinishFlag that starts false and notifies subscribers.
 */
using System;
using UniRx;
using UnityEngine;

[Serializable]
public class ChaiDieXiangTaskInfo : BaseTaskInfo
{
    public BoolReactiveProperty CheckFinishFlag = new BoolReactiveProperty(false);
}
