/*
 * A toast panel: ShowMessage sets the text, scales the popup open, and starts a five-second
 * coroutine that closes it again.
 */
using SyvoZo;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class MessagePanel : BasePanel
{
    [SerializeField]
    private ScalePopWindow popWindow;
    [SerializeField]
    private TextMeshProUGUI textMeshProUGUI;

    bool isOpen;
    protected override void OnStart()
    {
        base.OnStart();
        this.Show();
    }
    public void ShowMessage(string str)
    {
        // While a toast is showing, further calls are dropped, not queued.
        if (isOpen) return;
        // A null or empty string keeps the previous text.
        if (!string.IsNullOrEmpty(str))
            textMeshProUGUI.text = str;
        popWindow.OpenWindow();
        isOpen = true;
        StartCoroutine("CloseWindow");
    }

    IEnumerator CloseWindow()
    {
        // Uses scaled time, so a zero timeScale delays the close.
        yield return new WaitForSeconds(5);
        isOpen = false;
        popWindow.CloseWindow();
    }
}
