/*
 * Task data that TaskCenterSystem queues for ZMCar work: the base task plus a GALDEREXGoodsHoist
 * lift, get and put nodes, storage slots, and track, layer and direction numbers.
 */
using System;
using UnityEngine;

[Serializable]
public class ZMCTaskInfo : BaseTaskInfo
{
    public string CurPos;
    public GALDEREXGoodsHoist Lift;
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
