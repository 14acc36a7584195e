/*
 * Command that starts playback of every motion path through MotionSimulationSystem.
 */
using ECS;
using SyvoZo;

namespace ComsAPI
{
    public class PlayAllPathCom : AbstractCommand
    {
        protected override void OnExecute()
        {
            Singleton<Coordinator>.Instance.GetSystem<MotionSimulationSystem>().PlayAllTheMotionPath();
        }
    }
}
