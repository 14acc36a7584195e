/*
 * Runs a window that creates a named project. Open stores an optional callback and shows the
 * window, and the name field reports its text when editing ends. Save creates the project through
 * ProjectSystem, rejecting an empty name or a failed creation with tips. On success it shows a
 * tip, invokes the callback, then resets and hides the window. Cancel and close share one reset
 * path that clears both the field and the cached name.
 */
using System;
using SyvoZo;
using SyvoZo.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 新建窗口
/// </summary>
public class NewProjectAddWindow : MonoBehaviour,IController
{
    /// <summary>
    /// Replaced on every Open, so an Open call without a callback sets it to null and Save then
    /// invokes nothing.
    /// </summary>
    Action mOnSuccessCallBack;

    /// <summary>
    /// 窗口展示的接口
    /// </summary>
    /// <param name="onSuccessCallback"></param>
    public void Open(Action onSuccessCallback = null)
    {
        mOnSuccessCallBack = onSuccessCallback;
        gameObject.Show();
    }
    /// <summary>
    /// 目标项目名
    /// </summary>
    private string mTargetProjectName = string.Empty;

    [SerializeField] private TMP_InputField mNameInputField;
    
    /// <summary>
    /// inputfiled编辑完成事件
    /// </summary>
    /// <param name="projectName"></param>
    public void OnNameInputEndEdit(string projectName)
    {
        mTargetProjectName = projectName;
    }

    /// <summary>
    /// 窗口关闭按钮
    /// </summary>
    public void OnCloseBtnClick()
    {
        mNameInputField.text = string.Empty;
        mTargetProjectName = string.Empty;
        gameObject.Hide();
    }
    
    /// <summary>
    /// 确认保存按钮
    /// </summary>
    public void OnSaveBtnClick()
    {
        if (string.IsNullOrEmpty(mTargetProjectName))
        {
            MsgTipExtends.SendMsgTipCom(this,20070);
            return;
        }

        if (!ProjectSystem.CreateProject(mTargetProjectName))
        {
            MsgTipExtends.SendMsgTipCom(this,20074);
            return;
        }
        
        MsgTipExtends.SendMsgTipCom(this,20116, ShowStyleEnum.IN);
        mOnSuccessCallBack?.Invoke();
        
        OnCloseBtnClick();
    }

    /// <summary>
    /// 取消按钮
    /// </summary>
    public void OnCancelBtnClick()
    {
        OnCloseBtnClick();
    }
    
    public IArchitecture GetArchitecture()
    {
        return Architecture<UIArch>.Interface;
    }
}
