namespace SyvoZo
{
    /// <summary>
    /// How a notification is shown; Info_Console only logs it.
    /// </summary>
    public enum ShowStyleEnum
    {
        Default = 0,
        Bottom,
        Center,
        Cover,
        Custom,
        IN,
        Info_Console,
        Informative,
        ModelView,
        OnlyPopup,
        OutlineRed,
        RedTip,
        ShowMsgBox_Delay,
        Simple,
        Tips,
        TopCenterPop,
        UI,
        WinText,
        WordAndPicInCenter,
        WordInCenter,
        showInLeft,
    }
}
