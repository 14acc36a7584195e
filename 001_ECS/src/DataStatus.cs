/// <summary>
/// Whether a data source is in use; the value is sent as Sys_DataSource.IsUse (0: no, 1: yes).
/// </summary>
public enum DataStatus
{
    Close = 0,
    Open = 1,
}
