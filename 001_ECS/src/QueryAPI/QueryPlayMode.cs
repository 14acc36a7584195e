using System.Threading.Tasks;
using SyvoZo;

namespace QueryAPI
{
    /// <summary>
    /// The editor's current play mode.
    /// </summary>
    public class QueryPlayMode : AbstractQuery<PlayMode>
    {
        protected override Task<PlayMode> OnDo()
        {
            return Task.FromResult(GlobalConfig.GetPlayMode);
        }
    }
}
