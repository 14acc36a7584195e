/*
 * One camera waypoint: where to move, which Euler rotation to reach, and the tween time in
 * seconds.
 */
using UnityEngine;

public class AnimationData
{
    public Vector3 pos;
    public Vector3 rotation;
    public float time;
}
