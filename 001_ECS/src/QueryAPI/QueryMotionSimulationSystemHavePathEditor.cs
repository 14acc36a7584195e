using System.Threading.Tasks;
using ECS;
using SyvoZo;

namespace QueryAPI
{
    /// <summary>
    /// Whether a motion path is being edited.
    /// </summary>
    public class QueryMotionSimulationSystemHavePathEditor : AbstractQuery<bool>
    {
        protected override Task<bool> OnDo()
        {
            return Task.FromResult(Singleton<Coordinator>.Instance.GetSystem<MotionSimulationSystem>().HavePathEditor());
        }
    }
}
