/*
 * Base task extended with a current position, a MultiShuttleGoodsLift, get and put stacker nodes,
 * occupied and empty storage slots, and track, layer and direction numbers.
 */
using System;
using UnityEngine;

[Serializable]
public class MultiShuttleTaskInfo : BaseTaskInfo
{
    public string CurPos;
    public MultiShuttleGoodsLift Lift;
    public StackerTaskNode GetGoodNode;
    public StackerTaskNode PutGoodNode;
    public string CalibratPalletNo;
    public string LastDevName;
    public StorageModel hasStorageModel;
    public StorageModel emptyStorageModel;
    public int track;
    public int layer;
    public int dir;
}
