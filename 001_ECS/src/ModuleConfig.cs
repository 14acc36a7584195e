/// <summary>
/// Names a module and gives its version and the host it downloads from.
/// </summary>
public class ModuleConfig
{
    public string moduleName;
    public string moduleVersion;
    public string moduleUrl;
}
