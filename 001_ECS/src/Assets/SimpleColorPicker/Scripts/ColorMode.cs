/*
 * Lists the two color models a picker can work in: RGB or HSV.
 */
namespace Assets.SimpleColorPicker.Scripts
{
    public enum ColorMode
    {
        Rgb = 0,
        Hsv = 1,
    }
}
