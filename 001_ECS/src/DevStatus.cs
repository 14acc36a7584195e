/// <summary>
/// State of a monitored device.
/// </summary>
public enum DevStatus
{
    正常,
    运行,
    报警,
    Normal,
    Close,
}
