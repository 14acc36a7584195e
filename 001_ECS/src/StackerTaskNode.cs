/*
 * Stacker task node that extends the base point with a fork mode, a column/floor config, a layer
 * and column, three target positions, a speed vector and a station ID.
 */
using System;
using static ECS.MotionSimulationSystem;
using UnityEngine;

[Serializable]
public class StackerTaskNode : BaseTaskNode
{
    public ForkWorkTypeEnum ForkWorkType;
    public StackerColumnAndFloorMoveConfig CurColunmAndFloor;
    public int CurLayer;
    public int CurColunm;
    public Vector3 PutPalletPos;
    public Vector3 ForkPos;
    public Vector3 StationPos;
    public Vector3 SpeedVec;
    public uint StationID;
}
