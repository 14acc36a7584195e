/*
 * A command that opens SaveSceneWindow and forwards its confirm and cancel to OnConfirm and
 * OnCancel; the lambdas read these fields at click time, not when the command executes.
 */
using System;
using SyvoZo;
using UnityEngine;

public class ShowSaveSceneWidowCom : AbstractCommand
{
    public Action OnConfirm;
    public Action OnCancel;
    protected override void OnExecute()
    {
        base.OnExecute();
        SaveSceneWindow.Instance.OpenWindow(() => {
            OnConfirm?.Invoke();
        }, ()=> {
            OnCancel?.Invoke();
        });
    }
}
