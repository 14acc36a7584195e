/*
 * Pops a window in or out by tweening its scale to one or to zero over 0.5 seconds.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class ScalePopWindow : MonoBehaviour
{
    RectTransform rectTransform;

    private bool isOpen;
    private void Start()
    {
        rectTransform = GetComponent<CanvasGroup>().GetComponent<RectTransform>();
        // The window counts as open only if its scale in the scene is exactly one.
        isOpen = rectTransform.localScale == Vector3.one;
    }
    public void OpenWindow()
    {
        // Open is skipped when the window is already open; close always runs.
        if (isOpen) return;
        rectTransform.DOScale(Vector3.one,0.5f);
        isOpen = true;
    }

    public void CloseWindow()
    {
        rectTransform.DOScale(Vector3.zero, 0.5f);
        isOpen = false;
    }
}
