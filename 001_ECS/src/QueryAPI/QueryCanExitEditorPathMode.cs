using System.Threading.Tasks;
using ECS;
using SyvoZo;

namespace QueryAPI
{
    /// <summary>
    /// Whether path editing mode may be left, and the tip to show when not: a motion path still being edited keeps it.
    /// </summary>
    public class QueryCanExitEditorPathMode : AbstractQuery<(bool Result, int Msg)>
    {
        protected override Task<(bool Result, int Msg)> OnDo()
        {
            var editing = Singleton<Coordinator>.Instance.GetSystem<MotionSimulationSystem>().HavePathEditor();
            return Task.FromResult((!editing, 20049));
        }
    }
}
