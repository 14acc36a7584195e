using System.Threading.Tasks;
using CameraVideo;
using SyvoZo;

namespace QueryAPI
{
    /// <summary>
    /// Whether no camera path is changed, playing or recording.
    /// </summary>
    public class QueryCameraVideoStateIsAllIdle : AbstractQuery<bool>
    {
        protected override Task<bool> OnDo()
        {
            return Task.FromResult(CameraVideoSystem.IsAllIdle());
        }
    }
}
