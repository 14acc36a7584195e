// Stand-in for AVPro Movie Capture: a capture of a camera's view (records nothing, see CaptureBase).
namespace RenderHeads.Media.AVProMovieCapture
{
    public class CaptureFromCamera : CaptureBase
    {
        public Resolution CameraRenderResolution = Resolution.HD_1920x1080;

        protected override string FrameSize => CameraRenderResolution.ToString().Substring(3);
    }
}
