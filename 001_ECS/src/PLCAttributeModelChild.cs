/*
 * A device-model button. SetData stores a PLCAttributeModeData and sets up its Toggle_Custom, and
 * a click sends that data as an event unless another page is being edited.
 */
using RenderHeads.Media.AVProMovieCapture;
using SyvoZo;
using TMPro;
using UnityEngine;

public class PLCAttributeModelChild : MonoBehaviour, IController
{
    private PLCAttributeModeData mData;

    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }

    /// <summary>
    /// 修改显示当前所选的设备类型
    /// </summary>
    /// <param name="t_btnIndex">按钮下标:用不到</param>
    /// <param name="t_isOn">false:取消,true-可操作</param>
    private bool Event_OnBtnClick(int t_btnIndex, bool t_isOn)
    {
        // If another page is being edited, this shows tip 20038 and returns false without sending
        // the data.
        if (PLCAttributeModelView.CheckTheOtherPageIsEditing())
        {
            this.SendMsgTipCom(20038, default(ShowStyleEnum));
            return false;
        }

        // 发送事件：将该PLC对象的属性组件等发送到显示组件
        this.SendEvent<PLCAttributeModeData>(mData);
        return true;
    }

    public void SetIsOn(bool isOn)
    {
        var com = GetComponent<Toggle_Custom>();
        // With no Toggle_Custom on this object, nothing happens.
        if (com == null)
            return;
        if (isOn)
        {
            com.Event_Click(null);
        }
        else
        {
            com.Call_CancelTheSelectedState();
        }
    }

    /// <summary>
    /// 将设备型号信息添加到显示按键中/
    /// </summary>
    /// <param name="t_data">设备型号信息</param>
    public void SetData(PLCAttributeModeData t_data)
    {
        mData = t_data;

        var t_toggle = GetComponent<Toggle_Custom>();
        if (t_toggle != null)
        {
            // The label is the equipment name at size 20, and the click handler is registered with
            // index 0, which Event_OnBtnClick ignores.
            t_toggle.ResetTheToggleTextParameter(mData._EquipmentName, 20);
            t_toggle.ResetTheToggleClickEvent(0, Event_OnBtnClick);
        }
    }
}
