/*
 * Drives the PLC connection list of a settings page. A DataSource event rebuilds pooled rows from
 * that source's values and selects the first one, and a PLCPath event switches the panel among the
 * empty, read-only and editor states. Other components reach the view through static delegates,
 * which Start subscribes and OnDestroy removes. Create, save and delete serialize one reused
 * Sys_PlcPath request to JSON for the SystemProject web API; create and delete change the local
 * list only in their success callbacks, while save refreshes it at once. A static editing flag,
 * checked together with the data source and data block views' flags, blocks a second edit.
 */
using Newtonsoft.Json;
using SyvoZo;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lists the PLC connections of the data source currently selected and edits them; shares the
/// single edit lock with the data source and data block views.
/// </summary>
public class PLCPathView : MonoBehaviour, IController
{
    [SerializeField] BackGroundColorChange _bgColorChange;

    [Space]
    [SerializeField] Transform contentParent;
    [SerializeField] PLCPathChild dataSourcePerfab;
    [SerializeField] ToggleGroup_Custom toggleGroup;
    [SerializeField] AdapScrollViewMgr _adapScrollViewMgr;

    [SerializeField] GameObject noneObj;
    [SerializeField] PLCPathShow showObj;
    [SerializeField] PLCPathEditor editorObj;
    /// <summary>
    /// Rows in display order: row i shows values[i] of the current data source, which the create
    /// callback relies on to select the new row.
    /// </summary>
    private List<PLCPathChild> plcPathChild;
    [SerializeField] GameObject _addNewPlcPathObj;

    public delegate void CancelDelegate();
    public delegate void EditorDelegate();
    public delegate void CreatePLCPathDelegate(PLCPath plcPath);

    /// <summary>
    /// Callers of these static delegates need no reference to this view; Start adds the handlers.
    /// </summary>
    public static CancelDelegate CancelCreateEvent;
    public static EditorDelegate EditorEvent;
    public static EditorDelegate DeleteDataEvent;
    public static CreatePLCPathDelegate CreateEvent;
    public static CreatePLCPathDelegate SaveDataSourceEvent;
    public PLCPath currentPlcPath;
    /// <summary>
    /// Set when the editor opens, and cleared on show, close or a successful create; read by other
    /// pages through CheckTheOtherPageIsEditing.
    /// </summary>
    public static bool _isEditing;
    /// <summary>
    /// One request object, created in Start and reused for every web call.
    /// </summary>
    private Sys_PlcPath _tempPlc;
    /// <summary>
    /// Set by the DataSource event; create, save and the callbacks dereference it, so they need a
    /// selected source.
    /// </summary>
    private DataSource _currDataSource;

    public void RemoveData()
    {
        // The edit lock is checked first, so a delete is refused while any of the three pages is
        // editing.
        if (CheckTheOtherPageIsEditing())
        {
            MsgTipExtends.SendMsgTipCom(this, 20038);
            return;
        }
        SelecedThisPage();
        if (currentPlcPath != null)
        {
            // Delete sends only the PLCID, set on the shared request before it is serialized.
            _tempPlc.PLCID = currentPlcPath.PLCID;
            string json = JsonConvert.SerializeObject(_tempPlc);
            // The local list changes only in CallBack_RemovePlc, after the server reports success.
            NetMgr.WebApi.GetTheSimpleDataFromWeb("SystemProject", "DeleteSysPlcAsync", json, CallBack_RemovePlc);
        }
    }

    public void OpenNew()
    {
        if (CheckTheOtherPageIsEditing())
        {
            MsgTipExtends.SendMsgTipCom(this, 20038);
            return;
        }
        SelecedThisPage();
        noneObj.Hide();
        showObj.Hide();
        editorObj.Show();
        editorObj.OpenNew();
        _isEditing = true;
    }

    public void OpenEditor()
    {
        if (CheckTheOtherPageIsEditing())
        {
            MsgTipExtends.SendMsgTipCom(this, 20038);
            return;
        }
        SelecedThisPage();
        noneObj.Hide();
        editorObj.Show();
        showObj.Hide();
        editorObj.OpenEditor(currentPlcPath);
        _isEditing = true;
    }

    /// <summary>
    /// 新增PLC到数据库
    /// </summary>
    public void Create(PLCPath plcPath)
    {
        // The new connection belongs to the selected source; its PLCID arrives from the server in
        // CallBack_CreateNewPlc.
        plcPath.DsID = _currDataSource.DataSourceID;
        currentPlcPath = plcPath;
        FillTheRequest(plcPath);
        string json = JsonConvert.SerializeObject(_tempPlc);
        NetMgr.WebApi.GetTheSimpleDataFromWeb("SystemProject", "AddSysPlcAsync", json, CallBack_CreateNewPlc);
    }

    public void SavePlcPath(PLCPath plcPath)
    {
        currentPlcPath = plcPath;
        _tempPlc.PLCID = plcPath.PLCID;
        FillTheRequest(plcPath);
        string json = JsonConvert.SerializeObject(_tempPlc);
        // The update is sent without a callback, so the list and panel below are refreshed without
        // waiting for a reply.
        NetMgr.WebApi.GetTheSimpleDataFromWeb("SystemProject", "UpdateSysPlcAsync", json);
        SetData(_currDataSource.values);
        ShowPlcPath(plcPath);
    }

    public void CloseEditor()
    {
        noneObj.Show();
        editorObj.Hide();
        showObj.Hide();
        // All rows are deselected so that no connection appears chosen while the empty panel
        // shows.
        if (plcPathChild != null)
        {
            foreach (var child in plcPathChild)
            {
                child.SetIsOn(false);
            }
        }
        _isEditing = false;
    }

    /// <summary>
    /// 展示PLC
    /// </summary>
    public void ShowPlcPath(PLCPath plcPath)
    {
        // Showing a connection ends any edit, even when plcPath is null and the panel falls back
        // to the empty state.
        _isEditing = false;
        currentPlcPath = plcPath;
        if (plcPath == null)
        {
            CloseEditor();
            return;
        }
        noneObj.Hide();
        showObj.Show();
        editorObj.Hide();
        showObj.SetData(plcPath);
    }

    public static bool CheckTheOtherPageIsEditing()
    {
        // True while the data source, PLC connection or data block view has its editor open.
        return DataSourceView._isEditing || _isEditing || PLCDataView._isEditing;
    }

    private void FillTheRequest(PLCPath plcPath)
    {
        _tempPlc.DsID = plcPath.DsID;
        _tempPlc.PLCBrandID = plcPath.PLCType;
        _tempPlc.CpuTypeID = plcPath.CPU;
        _tempPlc.CollectType = plcPath.AcquisitionMode;
        // When the text does not parse, TryParse leaves 0, so for example "abc" gives an interval
        // of 0, and likewise a port of 0 below.
        decimal.TryParse(plcPath.AcquisitionInterval, out decimal interval);
        _tempPlc.CollectIntv = interval;
        _tempPlc.CollectIntvUnit = plcPath.AcquisitionUnit.ToString();
        _tempPlc.PLCIP = plcPath.IP;
        int.TryParse(plcPath.Port, out int port);
        _tempPlc.PLCPort = port;
        _tempPlc.Remark = plcPath.DeviceDescription;
        _tempPlc.IsUse = plcPath.state;
    }

    private void SelecedThisPage()
    {
        _bgColorChange.Call_ChangeThePageBackGroundColor(1);
    }

    private void CallBack_CreateNewPlc(bool t_IsSucceed, string t_plcID)
    {
        if (!t_IsSucceed)
        {
            MsgTipExtends.SendMsgTipCom(this, 20034);
            return;
        }
        currentPlcPath.PLCID = t_plcID;
        // The count before Add is the new row's index: with 3 connections the new one is
        // values[3], and plcPathChild[3] is switched on after SetData.
        var c = _currDataSource.values.Count;
        _isEditing = false;
        _currDataSource.values.Add(currentPlcPath);
        SetData(_currDataSource.values);
        plcPathChild[c].SetIsOn(true);
    }

    private void CallBack_RemovePlc(bool t_IsSucceed, string t_plcID)
    {
        if (!t_IsSucceed)
        {
            MsgTipExtends.SendMsgTipCom(this, 20035);
            return;
        }
        _currDataSource.values.Remove(currentPlcPath);
        SetData(_currDataSource.values);
        // A null PLCPath reaches this view's own handler, and ShowPlcPath then falls back to the
        // empty panel.
        this.SendEvent<PLCPath>(null);
    }

    private void Start()
    {
        // Every PLCPath event, including those this view sends itself, goes to ShowPlcPath.
        this.RegisterEvent<PLCPath>((a) =>
        {
            ShowPlcPath(a);
        });
        this.RegisterEvent<DataSource>((a) =>
        {
            // The source is stored first so that later create, save and delete calls use it.
            _currDataSource = a;
            if (a == null)
            {
                SetData(null);
                _addNewPlcPathObj.Hide();
                this.SendEvent<PLCPath>(null);
                return;
            }
            SetData(a.values);
            _addNewPlcPathObj.Show();
            // An empty source shows no connection and leaves no row to select.
            if (a.values.Count == 0)
            {
                this.SendEvent<PLCPath>(null);
                return;
            }
            // The event shows the first connection's details, and SetIsOn marks its row, which
            // SetData above has made sure exists.
            this.SendEvent(a.values[0]);
            plcPathChild[0].SetIsOn(true);
        });
        EditorEvent += OpenEditor;
        DeleteDataEvent += RemoveData;
        CreateEvent += Create;
        SaveDataSourceEvent += SavePlcPath;
        CancelCreateEvent += CloseEditor;
        _isEditing = false;
        _addNewPlcPathObj.Hide();
        if (_tempPlc == null)
        {
            _tempPlc = new Sys_PlcPath();
        }
    }

    private void OnDestroy()
    {
        // The static delegates outlive this object, so removing the handlers keeps them from
        // calling a destroyed view.
        EditorEvent -= OpenEditor;
        DeleteDataEvent -= RemoveData;
        CreateEvent -= Create;
        SaveDataSourceEvent -= SavePlcPath;
        CancelCreateEvent -= CloseEditor;
    }

    /// <summary>
    /// Rows are reused by index and surplus ones from the end go back to the pool; an empty list
    /// hides them all.
    /// </summary>
    public void SetData(List<PLCPath> plcPaths)
    {
        if (plcPathChild == null)
        {
            plcPathChild = new List<PLCPathChild>();
        }
        // Declared outside the loops, so that after filling, i is the index of the first surplus
        // row.
        int i = 0;
        if (plcPaths == null || plcPaths.Count == 0)
        {
            // In the empty case the rows are only hidden and stay in the list, unlike the surplus
            // rows returned to the pool at the end.
            while (i < plcPathChild.Count)
            {
                plcPathChild[i].SetIsOn(false);
                plcPathChild[i].Hide();
                i++;
            }
            noneObj.Show();
            editorObj.Hide();
            showObj.Hide();
            return;
        }
        for (; i < plcPaths.Count; i++)
        {
            // Existing rows are reused. For example, with 5 rows and 3 paths, rows 0-2 get the new
            // data and rows 4 and then 3 are pooled by the loop below.
            if (i < plcPathChild.Count)
            {
                plcPathChild[i].SetData(plcPaths[i]);
                plcPathChild[i].Show();
            }
            else
            {
                // Extra rows come from the pool, keyed by the prefab name, and join the shared
                // toggle group before they are initialized and filled.
                var temp = Singleton<PoolsManager>.Instance.GetObjByInstantiate(dataSourcePerfab.transform.name, dataSourcePerfab.transform, contentParent);
                var toggl = temp.GetComponent<Toggle_Custom>();
                toggl._ToggleGroup = toggleGroup;
                toggl.OnInitialized();
                var child = temp.GetComponent<PLCPathChild>();
                child.SetData(plcPaths[i]);
                plcPathChild.Add(child);
                // Each added row is reported to the scroll view so that its size follows the row
                // count.
                _adapScrollViewMgr.Call_AddTheNewItem();
            }
        }
        // Walking from the end keeps the RemoveAt indices valid.
        for (int x = plcPathChild.Count - 1; x >= i; x--)
        {
            plcPathChild[x].SetIsOn(false);
            Singleton<PoolsManager>.Instance.PushObj(dataSourcePerfab.transform.name, plcPathChild[x].transform);
            plcPathChild.RemoveAt(x);
            _adapScrollViewMgr.Call_RemoveTheLastItem();
        }
    }

    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }
}
