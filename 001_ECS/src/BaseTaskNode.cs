/*
 * Task node that holds only the name of its current point.
 */
using System;
using static ECS.MotionSimulationSystem;
using UnityEngine;

[Serializable]
public class BaseTaskNode
{
    public string CurPoint;
}
