/// <summary>
/// The main view's camera, as the RequestSwitchCamera event numbers them (0 the free perspective camera).
/// </summary>
public enum CameraPosEnum
{
    Free = 0,
}
