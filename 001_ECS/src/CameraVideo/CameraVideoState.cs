/*
 * Lists camera video recording and playback states; None equals Idle.
 */
namespace CameraVideo
{
    public enum CameraVideoState
    {
        Idle = 0,
        None = Idle,
        Changed = 1,
        Recording = 2,
        PausedRecording = 3,
        RecordingComplete = 4,
        Play = 5,
    }
}
