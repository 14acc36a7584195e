/*
 * Holds one row of the expandable device list: its type string, an expanded flag, and the two
 * heights the row switches between.
 */
using EnhancedUI.EnhancedScroller;


public class DeviceData
{
    public bool isExpanded;
    public string headerText;
    public string descriptionText;
    public float collapsedSize = 34;
    public float expandedSize = MaxExpandedSize;
    public const float  MaxExpandedSize = 425f;

    /// <summary>
    /// With the default sizes, this is 425 when expanded and 34 when collapsed.
    /// </summary>
    public float Size
    {
        get
        {
            return isExpanded ? expandedSize : collapsedSize;
        }
    }

    /// <summary>
    /// With the defaults, 425 - 34 = 391; the list adds this to its last padder, or takes it away,
    /// when a row toggles.
    /// </summary>
    public float SizeDifference
    {
        get
        {
            return (expandedSize - collapsedSize);
        }
    }

    public EnhancedUI.EnhancedScroller.Tween.TweenType tweenType;
    public float tweenTimeExpand;
    public float tweenTimeCollapse;
    public int Type;
    
    public string devCount;
    public string devType;

    public DeviceData(string deviceType)
    {
        this.devType = deviceType;
    }
}
