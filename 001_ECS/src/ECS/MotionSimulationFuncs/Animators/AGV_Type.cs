/*
 * Lists the AGV kinds: fork, jack-up and manual forklift.
 */
namespace ECS.MotionSimulationFuncs.Animators
{
    public enum AGV_Type
    {
        forkAGV = 0,
        jackUpAGV = 1,//举升型agv
        manualForklift = 2,//手动叉车
    }
}
