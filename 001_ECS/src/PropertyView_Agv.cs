/// <summary>
/// Property panel for AGV entities, reusing PropertyView unchanged.
/// </summary>
public class PropertyView_Agv : PropertyView
{
    
}
