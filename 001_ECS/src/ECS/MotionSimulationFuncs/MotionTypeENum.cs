namespace ECS.MotionSimulationFuncs
{
    /// <summary>
    /// Index of a motion's speed in AnimatorComponent.Speeds (the turning speed is the second).
    /// </summary>
    public enum MotionTypeENum
    {
        RotateToTargetPos = 1,
    }
}
