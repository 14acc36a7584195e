/*
 * Represents one row of the PLC data list and drives a Toggle_Custom on the same object. SetData
 * stores the block, labels the toggle with the block's device description, and routes clicks to
 * Event_OnBtnClick. That method broadcasts the block as a PLCData event, which PLCDataView shows.
 */
using SyvoZo;
using TMPro;
using UnityEngine;


public class PLCDataChild : MonoBehaviour, IController
{
    private PLCData mDataSource;

    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }

    public void OnValueChange(bool isOn)
    {
        if (isOn)
        {
            this.SendEvent(mDataSource);
        }
    }

    /// <summary>
    /// While any page is editing, this shows a tip and returns false without sending the event.
    /// </summary>
    private bool Event_OnBtnClick(int t_btnIndex, bool t_isOn)
    {
        if (PLCDataView.CheckTheOtherPageIsEditing())
        {
            MsgTipExtends.SendMsgTipCom(this,20038);
            return false;
        }
        this.SendEvent(mDataSource);
        return true;
    }

    public void SetIsOn(bool isOn)
    {
        var toggl = GetComponent<Toggle_Custom>();
        if (toggl == null)
        {
            return;
        }
        if (isOn)
        {
            toggl.Event_Click(null);
        }
        else
        {
            toggl.Call_CancelTheSelectedState();
        }
    }

    public void SetData(PLCData dataSource)
    {
        mDataSource = dataSource;
        var toggle = GetComponent<Toggle_Custom>();
        if (toggle != null)
        {
            toggle.ResetTheToggleTextParameter(dataSource.DeviceDescription, 18);
            toggle.ResetTheToggleClickEvent(0, Event_OnBtnClick);
        }
    }
}
