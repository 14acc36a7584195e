using DG.Tweening;
using UnityEngine;

public partial class UIModelInterfacePanel
{
    /// <summary>
    /// The side panels' collapse tweens, kept paused: forward slides a panel out by its width, backwards
    /// brings it back, and Rewind returns it open.
    /// </summary>
    private void InitAnim()
    {
        mLeftWindowParentTweener = DOTween.Sequence()
            .Append(mLeftWindowParent.DOAnchorPos(mLeftWindowParent.anchoredPosition - new Vector2(mLeftWindowParent.rect.width, 0), 0.3f))
            .SetAutoKill(false)
            .Pause();
        mRightWindowParentTweener = DOTween.Sequence()
            .Append(mRightWindowParent.DOAnchorPos(mRightWindowParent.anchoredPosition + new Vector2(mRightWindowParent.rect.width, 0), 0.3f))
            .SetAutoKill(false)
            .Pause();
    }
}
