/*
 * Declares how equipment motions join and leave an active list, how equipment is fetched by index,
 * how motion paths are added and read back, and how goods are marked useless.
 */
using System.Collections.Generic;
using UnityEngine;

public interface MotionManagerInterface
{
    void Call_AddEquipmentToActiveList(BaseEquipmentMotion t_motion);
    void Call_RemoveEquipmentFromActiveList(BaseEquipmentMotion t_motion);
    BaseEquipment Call_GetTheEquipmentByIndex(int t_index);
    void Call_AddTheHispitalMotionData(List<ConveyingMotionPath> t_paths);
    List<ConveyingMotionPath> Call_GetAllTheMotionPath();
    void Call_SetTheGoodsIsUseless(BaseGoods t_goods);
}

/// <summary>
/// Bundles a motion path, an index in that path, the path's end position and its move direction.
/// </summary>
public struct Stru_MotionInfo
{
    public ConveyingMotionPath _motionPath;
    public int _indexInMotionPath;
    public Vector3 _pathEndPos;
    public Vector3 _moveDirOfMotionPath;
}
