/// <summary>
/// Instance access is through the Singleton base; the Download call below must be defined on this
/// type.
/// </summary>
public class Downloader : Singleton<Downloader>
{
}
