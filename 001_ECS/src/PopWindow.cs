/*
 * Slides a UI window by using DOTween on its RectTransform's anchored position. It moves to enPos
 * on open and back to startPos on close, each over 0.5 seconds.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class PopWindow : MonoBehaviour
{
    [SerializeField]
    private Vector3 startPos;
    [SerializeField]
    private Vector3 enPos;

    RectTransform rectTransform;
    private void Start()
    {
        // This is assigned in Start, so opening or closing before Start has run finds
        // rectTransform unassigned.
        rectTransform = GetComponent<CanvasGroup>().GetComponent<RectTransform>();
    }
    public void OpenWindow()
    {
        rectTransform.DOAnchorPos(enPos, 0.5f);
    }

    public void CloseWindow()
    {
        rectTransform.DOAnchorPos(startPos, 0.5f);
    }

    public void OnEnter()
    {
        OpenWindow();
    }

    /// <summary>
    /// The same open tween, with an easing curve chosen by the caller.
    /// </summary>
    public void OnEnter(Ease ease)
    {
        rectTransform.DOAnchorPos(enPos, 0.5f).SetEase(ease);
    }

    public void OnExit()
    {
        CloseWindow();
    }
}
