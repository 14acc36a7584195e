/// <summary>
/// State of the free-camera recording driven by CameraAni.
/// </summary>
public enum CameraRecordingType
{
    Idle = 0,
    Recording = 1,
    Pause = 2,
}
