/*
 * Command that stops playback of every motion path through MotionSimulationSystem.
 */
using ECS;
using SyvoZo;

namespace ComsAPI
{
    public class StopAllPathPlayCom : AbstractCommand
    {
        protected override void OnExecute()
        {
            Singleton<Coordinator>.Instance.GetSystem<MotionSimulationSystem>().StopPlayAllTheMotionPath();
        }
    }
}
