namespace MainInterfaceUI
{
    /// <summary>
    /// The play mode the right-click menu opens in: None is plain scene editing, with no path editing or preview.
    /// </summary>
    public static class E_PlayMode
    {
        public const PlayMode None = PlayMode.Editor;
    }
}
