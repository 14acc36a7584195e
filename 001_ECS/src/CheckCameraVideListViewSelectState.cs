namespace UI.UIEvents
{
    /// <summary>Another view took the selection; the camera-path list lets go of its own.</summary>
    public struct CheckCameraVideListViewSelectState
    {
    }
}
