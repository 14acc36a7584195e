using System.Threading.Tasks;
using SyvoZo;

namespace QueryAPI
{
    /// <summary>
    /// Whether the free camera is not recording (neither running nor paused).
    /// </summary>
    public class QueryFreeCameraRecordIsIdle : AbstractQuery<bool>
    {
        protected override Task<bool> OnDo()
        {
            return Task.FromResult(CameraAni.Instance.mCameraVideoState.Value == CameraRecordingType.Idle);
        }
    }
}
