namespace ComsAPI
{
    /// <summary>
    /// The model library rebuilds its list.
    /// </summary>
    public struct OnReloadModelSelectScrollViewEvent
    {
    }
}
