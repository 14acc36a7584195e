/*
 * Base task with plain get and put nodes.
 */
using System;
using UnityEngine;

[Serializable]
public class SelfWalkConveyorTaskInfo : BaseTaskInfo
{
    public BaseTaskNode GetGoodNode;
    public BaseTaskNode PutGoodNode;
}
