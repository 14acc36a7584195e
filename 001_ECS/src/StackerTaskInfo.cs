/*
 * Stacker task data: the base task plus a current position, get and put nodes, and occupied and
 * empty storage slots.
 */
using System;
using UnityEngine;

[Serializable]
public class StackerTaskInfo : BaseTaskInfo
{
    public string CurPos;
    public StackerTaskNode GetGoodNode;
    public StackerTaskNode PutGoodNode;
    public string CalibratPalletNo;
    public string LastDevName;
    public StorageModel hasStorageModel;
    public StorageModel emptyStorageModel;
}
