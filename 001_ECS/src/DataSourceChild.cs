/*
 * Selectable row for one DataSource. SetData stores the source and binds its name and click
 * handler to the Toggle_Custom on the same object, and selecting the row publishes that source as
 * an architecture event.
 */
using SyvoZo;
using UnityEngine;

/// <summary>
/// 数据源显示子项
/// </summary>
public class DataSourceChild : MonoBehaviour, IController
{
    private DataSource mDataSource;

    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }


    public void OnValueChange(bool isOn)
    {
        // Only turning the toggle on publishes; turning it off sends nothing.
        if (isOn)
        {
            this.SendEvent<DataSource>(mDataSource);
        }
    }

    /// <summary>
    /// 事件 - 按钮切换
    /// </summary>
    /// <param name="t_btnIndex"></param>
    /// <param name="t_isOn"></param>
    private bool Event_OnBtnClick(int t_btnIndex, bool t_isOn)
    {
        // While another page is editing, the click shows a tip and returns false instead of
        // publishing.
        if (DataSourceView.CheckTheOtherPageIsEditing())
        {
            MsgTipExtends.SendMsgTipCom(this, 20038, ShowStyleEnum.Simple);
            return false;
        }
        this.SendEvent<DataSource>(mDataSource);
        return true;
    }

    /// <summary>
    /// 设置我是否选中
    /// </summary>
    /// <param name="isOn"></param>
    public void SetIsOn(bool isOn)
    {
        // Without a Toggle_Custom on this object the call does nothing.
        Toggle_Custom tog = GetComponent<Toggle_Custom>();
        if (tog == null)
        {
            return;
        }
        if (isOn)
        {
            tog.Event_Click(null);
        }
        else
        {
            tog.Call_CancelTheSelectedState();
        }
    }

    /// <summary>
    /// 设置数据
    /// </summary>
    /// <param name="dataSource"></param>
    public void SetData(DataSource dataSource)
    {
        mDataSource = dataSource;
        Toggle_Custom tog = GetComponent<Toggle_Custom>();
        if (tog != null)
        {
            tog.ResetTheToggleTextParameter(dataSource.DataName, 18);
            tog.ResetTheToggleClickEvent(0, Event_OnBtnClick);
        }
    }
}
