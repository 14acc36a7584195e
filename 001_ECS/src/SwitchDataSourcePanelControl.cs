/*
 * Switches between the data source panel and the equipment properties panel through two custom
 * toggles. Each toggle refuses to switch while the panel it would leave has unsaved edits, and
 * shows message tip 20033 instead. The toggles are wired on the first Call_OnEnterThisPanel, which
 * then clicks the data source toggle.
 */
using SyvoZo;
using UnityEngine;

public class SwitchDataSourcePanelControl : MonoBehaviour,IController
{
    public Toggle_Custom _DataSourceToggle;
    public Toggle_Custom _EquipPropsToggle;
    public GameObject _DataSourceObj;
    public EquipPropertiesMgr _EquipPropsMgr;

    bool _isInitialized;

    void InitializedEvent()
    {
        this._isInitialized = true;
        this._DataSourceToggle.OnInitialized();
        this._EquipPropsToggle.OnInitialized();
        // Click callbacks must be set after OnInitialized, because OnInitialized clears any
        // earlier callback.
        this._DataSourceToggle.ResetTheToggleClickEvent(0, CallBack_ClickDataSourcePanel);
        this._EquipPropsToggle.ResetTheToggleClickEvent(1, CallBack_ClickEquipPropsPanel);
    }
    /// <summary>
    /// 手动执行Toggle列表中的第一项作为初始界面
    /// </summary>
    public void Call_OnEnterThisPanel()
    {
        if (!this._isInitialized)
        {
            InitializedEvent();
        }
        // If the data source toggle is already on and cannot be clicked off, Event_Click ignores
        // this call.
        this._DataSourceToggle.Event_Click(null);
    }

    private bool CallBack_ClickDataSourcePanel(int t_btnIndex, bool t_ison)
    {
        if(_EquipPropsMgr._EditorState)
        {
            ///未进行保存
            MsgTipExtends.SendMsgTipCom(this, 20033);
            return false;
        }
        // Returning true lets the clicked toggle turn on; the other toggle is switched off
        // directly here.
        this._EquipPropsToggle.ResetTheTogglePressState(false);
        this._EquipPropsMgr.gameObject.Hide();
        this._DataSourceObj.Show();
        return true;
    }
    private bool CallBack_ClickEquipPropsPanel(int t_btnIndex, bool t_ison)
    {
        if (DataSourceView._isEditing == false && PLCPathView._isEditing == false && PLCDataView._isEditing == false)
        {
            this._DataSourceToggle.ResetTheTogglePressState(false);
            this._DataSourceObj.Hide();
            this._EquipPropsMgr.gameObject.Show();
            return true;
        }
        ///未进行保存
        MsgTipExtends.SendMsgTipCom(this, 20033);
        return false;
    }

    public bool Call_IsThePanelInEditorState()
    {
        return _EquipPropsMgr._EditorState || DataSourceView._isEditing || PLCPathView._isEditing || PLCDataView._isEditing;
    }

    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }
}
