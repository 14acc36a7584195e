/*
 * A toolbar tool that inherits all its behaviour from Selection_UITopTool and adds nothing.
 */
namespace EditorMode.UI.TopTools
{
    public class BoxSelection_UITopTool : Selection_UITopTool
    {
    }
}
