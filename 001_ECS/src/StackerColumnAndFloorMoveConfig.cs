/*
 * Holds a current column and floor pair and the axis each one moves along. Columns default to Z
 * and floors to Y.
 */
using System;
using static ECS.MotionSimulationSystem;
using UnityEngine;

[Serializable]
public class StackerColumnAndFloorMoveConfig
{
    public Vector2 CurColunmAndFloor;
    public MoveDir ColumnDir = MoveDir.Z;
    public MoveDir FloorDir = MoveDir.Y;

    public enum MoveDir
    {
        X,
        Y,
        Z
    }
}
