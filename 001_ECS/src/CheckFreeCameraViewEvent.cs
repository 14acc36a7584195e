namespace UI.UIEvents
{
    /// <summary>A camera path was selected; the free-camera window closes.</summary>
    public struct CheckFreeCameraViewEvent
    {
    }
}
