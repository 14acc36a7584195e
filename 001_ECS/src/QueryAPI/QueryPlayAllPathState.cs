using System.Threading.Tasks;
using ECS;
using SyvoZo;

namespace QueryAPI
{
    /// <summary>
    /// Whether every motion path is being played at once.
    /// </summary>
    public class QueryPlayAllPathState : AbstractQuery<bool>
    {
        protected override Task<bool> OnDo()
        {
            return Task.FromResult(Singleton<Coordinator>.Instance.GetSystem<MotionSimulationSystem>().IsPlayAllThePath);
        }
    }
}
