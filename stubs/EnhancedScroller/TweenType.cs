// Stand-in for EnhancedScroller: the kinds of animated jump; the stand-in jumps immediately.
namespace EnhancedUI.EnhancedScroller.Tween
{
    public enum TweenType
    {
        immediate
    }
}
