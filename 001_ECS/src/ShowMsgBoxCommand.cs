/*
 * A command that shows a message either as a confirm/cancel dialog or as a notification with no
 * buttons. OnExecute uses the dialog whenever at least one callback is set; otherwise it opens a
 * notification in the StyleEnum style.
 */
using System;
using SyvoZo;
using UnityEngine;

public class ShowMsgBoxCommand : AbstractCommand
{
    public string TitleStr;
    public string ShowStr;
    public Action OnConfirm;
    public Action OnCancel;
    public ShowStyleEnum StyleEnum;

    public ShowMsgBoxCommand(ShowStyleEnum showStyleEnum, string showStr)
    {
        this.StyleEnum = showStyleEnum;
        this.ShowStr = showStr;
    }

    public ShowMsgBoxCommand(string showStr,Action onConfirm,Action onCancel) 
    { 
        this.ShowStr = showStr;
        this.OnConfirm = onConfirm;
        this.OnCancel = onCancel;
    }

    /// <summary>
    /// The text is resolved at construction time, so an unknown ID fails here, because GeTextData
    /// returns null.
    /// </summary>
    public ShowMsgBoxCommand(int showStrId, Action onConfirm, Action onCancel)
    {
        this.ShowStr = UIArch.Interface.GetSystem<MultiLanguageSystem>().GeTextData(showStrId).Content;
        this.OnConfirm = onConfirm;
        this.OnCancel = onCancel;
    }

    protected override void OnExecute()
    {
        // The callback constructors leave StyleEnum at its default. The wrapping lambdas let the
        // dialog run even when one of the callbacks is null.
        if (OnConfirm != null || OnCancel != null)
        {
            MsgBoxWindow.Instance.OpenWindow(ShowStr, () => { OnConfirm?.Invoke(); }, () => {  OnCancel?.Invoke(); });
        }
        else
        { 
            NotificatioManager.Instance.OpenNotification(this.ShowStr,this.StyleEnum);
        }
    }
}
