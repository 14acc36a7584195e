/// <summary>
/// Side and depth a stacker or shuttle fork works to: left/right, shallow (浅) or deep (深) slot,
/// or up (上) onto a lift station.
/// </summary>
public enum ForkWorkTypeEnum
{
    None = 0,
    左,
    右,
    左浅,
    左深,
    右浅,
    右深,
    左上,
    右上,
}
