/*
 * Makes one list entry for a PLCPath: SetData labels its Toggle_Custom with the device description
 * and routes the toggle's click to Event_OnBtnClick. That handler refuses the click with tip 20038
 * while another page is editing, and otherwise sends the PLCPath as an event.
 */
using SyvoZo;
using UnityEngine;
using UnityEngine.UI;

public class PLCPathChild : MonoBehaviour,IController
{
    private PLCPath mDataSource;
    public IArchitecture GetArchitecture()
    {
        return Architecture<UIArch>.Interface;
    }

    public void OnValueChange(bool isOn)
    {
        if (isOn)
        {
            this.SendEvent<PLCPath>(mDataSource);
        }
    }

    /// <summary>
    /// Returns false after the tip and true once the event is sent; both parameters are ignored.
    /// </summary>
    private bool Event_OnBtnClick(int t_btnIndex, bool t_isOn)
    {
        if (PLCPathView.CheckTheOtherPageIsEditing())
        {
            this.SendMsgTipCom(20038);
            
            return false;
        }
        this.SendEvent<PLCPath>(mDataSource);
        return true;
    }

    public void SetIsOn(bool isOn)
    {
        // Without a Toggle_Custom on this object the call does nothing.
        Toggle_Custom toggle_Custom = GetComponent<Toggle_Custom>();
        if (toggle_Custom== null) return;
        if (isOn)
        {
            toggle_Custom.Event_Click(null);
        }
        else
        {
            toggle_Custom.Call_CancelTheSelectedState();
         }
    }
    public void SetData(PLCPath dataSource)
    {
        mDataSource=dataSource;
        Toggle_Custom toggle_Custom=GetComponent<Toggle_Custom>();
        if (toggle_Custom!=null)
        {
            toggle_Custom.ResetTheToggleTextParameter( dataSource.DeviceDescription, 18);
            toggle_Custom.ResetTheToggleClickEvent(0, this.Event_OnBtnClick);
        }
         
    }


}
