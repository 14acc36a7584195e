using System;
using SyvoZo;
using UniRx;
using UnityEngine.Events;

public static class MsgTipExtends
{
    /// <summary>
    /// 通知命令（无按钮）
    /// </summary>
    /// <param name="self"></param>
    /// <param name="showStr"></param>
    /// <param name="showStyleEnum"></param>
    public static void SendMsgTipCom(this ICanSendCommand self, string showStr, ShowStyleEnum showStyleEnum = ShowStyleEnum.Bottom)
    {
        var showCom = new ShowMsgBoxCommand(showStyleEnum,showStr);
        self.GetArchitecture().SendCommand(showCom);
    }

    /// <summary>
    /// 通知命令（无按钮）
    /// </summary>
    /// <param name="self"></param>
    /// <param name="ID"></param>
    /// <param name="showStyleEnum"></param>
    public static void SendMsgTipCom(this ICanSendCommand self, int ID, ShowStyleEnum showStyleEnum = ShowStyleEnum.Bottom)
    {
        // Throws for an unknown ID, since the lookup returns null.
        var showStr = UIArch.Interface.GetSystem<MultiLanguageSystem>().GeTextData(ID).Content;
        var showCom = new ShowMsgBoxCommand(showStyleEnum, showStr);
        self.GetArchitecture().SendCommand(showCom);
    }

    /// <summary>
    /// 消息提示框命令
    /// </summary>
    /// <param name="self"></param>
    /// <param name="onConfirm"></param>
    /// <param name="onCancel"></param>
    /// <param name="showStr"></param>
    public static void SendMsgTipCom(this ICanSendCommand self, Action onConfirm, string showStr, Action onCancel = null)
    { 
        var showCom = new ShowMsgBoxCommand(showStr, onConfirm, onCancel);
        self.GetArchitecture().SendCommand(showCom);
    }

    /// <summary>
    /// 消息提示框命令
    /// </summary>
    /// <param name="self"></param>
    /// <param name="onConfirm"></param>
    /// <param name="onCancel"></param>
    /// <param name="ID"></param>
    /// <param name="args"></param>
    public static void SendMsgTipCom(this ICanSendCommand self, Action onConfirm, int ID, string[] args = null,Action onCancel = null)
    {
        var showStr =  UIArch.Interface.GetSystem<MultiLanguageSystem>().GeTextData(ID).Content;

        // Formatted only when args are given, so a text containing braces is left intact without
        // args.
        if (args != null && args.Length > 0)
        {
            // string.Format throws if the text has a placeholder index beyond the args count.
            showStr = string.Format(showStr, args);
        }

        var showCom = new ShowMsgBoxCommand(showStr, onConfirm, onCancel);
        self.GetArchitecture().SendCommand(showCom);
    }

}
