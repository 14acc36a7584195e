/*
 * A single confirm/cancel message dialog that is shown and hidden by changing its CanvasGroup, not
 * by activating the object. OpenWindow swaps in the caller's message and callbacks. Either button
 * first hides the window and then invokes the matching UnityEvent, so the caller's callback runs
 * with the dialog already closed.
 */
using SyvoZo;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MsgBoxWindow : MonoSingleton<MsgBoxWindow>
{

    [SerializeField]
    private Button cancelBtn;
    [SerializeField]
    private Button confirmBtn;
    [SerializeField]
    private TextMeshProUGUI msgText;


    public UnityEvent onConfirm;
    public UnityEvent onCancel;

    [SerializeField] private CanvasGroup canvasGroup;

    private void Awake()
    {
        if (confirmBtn != null)
        {
            confirmBtn.onClick.AddListener(OnClickConfirmBtn);
            // Added after OnClickConfirmBtn, so closing runs before the confirm callbacks.
            confirmBtn.onClick.AddListener(() => onConfirm.Invoke());
        }

        if (cancelBtn != null)
        {
            cancelBtn.onClick.AddListener(OnClickCancelBtn);
            cancelBtn.onClick.AddListener(() => onCancel.Invoke());
        }
    }


    public void OpenWindow(string msg, UnityAction onConfirm, UnityAction onCancel)
    {
        // Clearing first makes each open replace the previous open's callbacks instead of stacking
        // them; a null argument leaves that event empty.
        this.onConfirm.RemoveAllListeners();
        if (onConfirm != null)
        {
            this.onConfirm.AddListener(onConfirm);
        }

        this.onCancel.RemoveAllListeners();
        if (onCancel != null)
        {
            this.onCancel.AddListener(onCancel);
        }
        msgText.text = msg;

        // Alpha 1 makes the dialog visible, and blocksRaycasts lets its buttons take clicks;
        // CloseWindow reverses both.
        canvasGroup.alpha = 1;
        canvasGroup.blocksRaycasts = true;
    }

    private void OnClickCancelBtn()
    {
        CloseWindow();
    }

    private void OnClickConfirmBtn()
    {
        CloseWindow();
    }



    public void CloseWindow()
    {
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
    }
}
