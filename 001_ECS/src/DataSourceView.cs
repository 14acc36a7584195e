/*
 * Manages the list of data sources and switches a detail area among an empty placeholder, a
 * read-only DataSourceShow and a DataSourceEditor. Start subscribes the static delegates to this
 * view's methods and OnDestroy removes them, so other components can open a new entry, edit,
 * create or save. A DataSource event registered in Start shows the chosen entry. Create and
 * RemoveData serialize the shared Sys_DataSource request to JSON for NetMgr.WebApi, and their
 * callbacks update currentDataSources and rebuild the rows through SetData. The static _isEditing
 * flag, read together with those of PLCPathView and PLCDataView, stops removing or opening the
 * editor while any of these pages is editing.
 */
using Newtonsoft.Json;
using SyvoZo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class DataSourceView : MonoBehaviour, IController
{
    [SerializeField] SyncTheSavedData _syncTheSavedData;

    /// <summary>
    /// SelecedThisPage passes this page's index here whenever a removal, a new entry or an edit
    /// starts on this page.
    /// </summary>
    [SerializeField] BackGroundColorChange _bgColorChange;

    [Space]
    [SerializeField] Transform contentParent;
    [SerializeField] DataSourceChild dataSourcePerfab;
    [SerializeField] ToggleGroup_Custom toggleGroup;

    /// <summary>
    /// Every method here that changes the detail area leaves exactly one of noneObj, showObj and
    /// editorObj visible.
    /// </summary>
    [SerializeField] GameObject noneObj;
    [SerializeField] DataSourceShow showObj;
    [SerializeField] DataSourceEditor editorObj;

    [SerializeField] AdapScrollViewMgr _adapScrollViewMgr;

    public delegate void OpenNewDelegate();
    public delegate void EditorDelegate();
    public delegate void CreateDataSourceDelegate(DataSource dataSource);

    /// <summary>
    /// 打开新增数据源delegate
    /// </summary>
    public static OpenNewDelegate OpenNewEvent;
    /// <summary>
    /// 打开编辑数据源delegate
    /// </summary>
    public static EditorDelegate EditorEvent;
    public static EditorDelegate DeleteDataEvent;
    public static CreateDataSourceDelegate CreateEvent;
    public static CreateDataSourceDelegate SaveDataSourceEvent;
    /// <summary>
    /// After SetData, row i displays currentDataSources[i]; CallBack_CreateNewDS relies on this to
    /// select a new entry by its index.
    /// </summary>
    public List<DataSourceChild> dataSourceChildren;
    public List<DataSource> currentDataSources;
    public DataSource currentDataSource;
    /// <summary>
    /// Created in Start, this one request object is reused by delete, create and update; any field
    /// a call leaves unset keeps its value from the previous request.
    /// </summary>
    private Sys_DataSource _tempDs;
    /// <summary>
    /// Static, so it is shared with the other pages; it is set when an editor opens and cleared
    /// when an entry is shown or a create succeeds.
    /// </summary>
    public static bool _isEditing;

    /// <summary>
    /// Sends only the DsID of the selected entry, and the list changes later in
    /// CallBack_RemoveDsEvent; with no selection nothing is sent.
    /// </summary>
    public void RemoveData()
    {
        if (CheckTheOtherPageIsEditing())
        {
            MsgTipExtends.SendMsgTipCom(this,20038);
            return;
        }
        SelecedThisPage();
        if (currentDataSource != null)
        {
            _tempDs.DsID = currentDataSource.DataSourceID;
            string json = JsonConvert.SerializeObject(_tempDs);
            NetMgr.WebApi.GetTheSimpleDataFromWeb("SystemProject", "DeleteSysDsAsync", json, CallBack_RemoveDsEvent);
        }
    }

    public void OpenNew()
    {
        if (CheckTheOtherPageIsEditing())
        {
            MsgTipExtends.SendMsgTipCom(this,20038);
            return;
        }
        SelecedThisPage();
        noneObj.Hide();
        showObj.Hide();
        editorObj.Show();
        editorObj.CreateNew();
        _isEditing = true;
    }

    public void OpenEditor()
    {
        if (CheckTheOtherPageIsEditing())
        {
            MsgTipExtends.SendMsgTipCom(this,20038);
            return;
        }
        SelecedThisPage();
        noneObj.Hide();
        editorObj.Show();
        showObj.Hide();
        editorObj.Editor(currentDataSource);
        _isEditing = true;
    }

    /// <summary>
    /// 取消显示数据源
    /// </summary>
    public void CancelSelectedTheDataSource()
    {
        noneObj.Show();
        editorObj.Hide();
        showObj.Hide();
        SetAllTheDataSourceChildrenIsUnable();
    }

    private void SetAllTheDataSourceChildrenIsUnable()
    {
        if (dataSourceChildren != null)
        {
            foreach (var child in dataSourceChildren)
            {
                child.SetIsOn(false);
            }
        }
        currentDataSource = null;
    }
    /// <summary>
    /// 新增数据源到数据库
    /// </summary>
    /// <param name="dataSource"></param>
    public void Create(DataSource dataSource)
    {
        if (dataSource == null)
        {
            this.SendEvent(dataSource);
            return;
        }
        if (currentDataSources == null)
        {
            currentDataSources = new List<DataSource>();
        }
        currentDataSource = dataSource;
        _tempDs.ProjectID = "11";
        _tempDs.DsName = dataSource.DataName;
        _tempDs.Remark = dataSource.Explain;
        _tempDs.IsUse = dataSource.state;
        _tempDs.DsType = 0;
        string json = JsonConvert.SerializeObject(_tempDs);
        NetMgr.WebApi.GetTheSimpleDataFromWeb("SystemProject", "AddSysDsAsync", json, CallBack_CreateNewDS);
    }

    /// <summary>
    /// Sends the update without a callback and redraws at once from currentDataSources, so the
    /// display does not wait for the server's reply.
    /// </summary>
    public void SaveDataSource(DataSource dataSource)
    {

        _tempDs.DsID= dataSource.DataSourceID;
        _tempDs.ProjectID = "11";
        _tempDs.DsName = dataSource.DataName;
        _tempDs.Remark = dataSource.Explain;
        _tempDs.IsUse = dataSource.state;
        _tempDs.DsType = 0;
        string json = JsonConvert.SerializeObject(_tempDs);
        NetMgr.WebApi.GetTheSimpleDataFromWeb("SystemProject", "UpdateSysDsAsync", json);
        SetData(currentDataSources);
        ShowDataSource(dataSource);
    }

    /// <summary>
    /// 展示数据源
    /// </summary>
    /// <param name="dataSource"></param>
    public void ShowDataSource(DataSource dataSource)
    {
        _isEditing = false;
        if (dataSource == null)
        {
            CancelSelectedTheDataSource();
            return;
        }
        currentDataSource = dataSource;
        noneObj.Hide();
        showObj.Show();
        editorObj.Hide();
        showObj.SetData(dataSource);
    }

    public static bool CheckTheOtherPageIsEditing()
    {
        return _isEditing || PLCPathView._isEditing || PLCDataView._isEditing;
    }

    private void SelecedThisPage()
    {
        _bgColorChange.Call_ChangeThePageBackGroundColor(0);
    }

    /// <summary>
    /// On success, the returned id is stored only if currentDataSource still has the name that was
    /// sent. newRowIndex is the count before Add: with 3 entries it is 3, SetData builds a fourth
    /// row, and row 3 is turned on.
    /// </summary>
    private void CallBack_CreateNewDS(bool t_IsSucceed, string t_dsID)
    {
        if (!t_IsSucceed)
        {
            MsgTipExtends.SendMsgTipCom(this,20034);
            return;
        }
        if (_tempDs.DsName == currentDataSource.DataName)
        {
            currentDataSource.DataSourceID = t_dsID;
        }
        var newRowIndex = currentDataSources.Count;
        currentDataSources.Add(currentDataSource);
        SetData(currentDataSources);
        _isEditing = false;
        dataSourceChildren[newRowIndex].SetIsOn(true);
    }

    /// <summary>
    /// On success, a null DataSource event clears the selection through ShowDataSource before the
    /// rows are rebuilt; on failure only a tip appears.
    /// </summary>
    private void CallBack_RemoveDsEvent(bool t_IsSucceed,string t_data)
    {
        if (t_IsSucceed)
        {
            currentDataSources.Remove(currentDataSource);
            this.SendEvent<DataSource>(null);
            SetData(currentDataSources);
            noneObj.Show();
            editorObj.Hide();
            showObj.Hide();
            return;
        }
        MsgTipExtends.SendMsgTipCom(this,20034);
    }

    /// <summary>
    /// OnDestroy unsubscribes these handlers so the static delegates keep no reference to a
    /// destroyed view. The static flag outlives instances, so it is reset here.
    /// </summary>
    private void Start()
    {
        this.RegisterEvent<DataSource>((a) =>
        {
            ShowDataSource(a);
        });
        OpenNewEvent += OpenNew;
        EditorEvent += OpenEditor;
        CreateEvent += Create;
        SaveDataSourceEvent += SaveDataSource;

        _isEditing = false;
        if (_tempDs == null)
        {
            _tempDs = new Sys_DataSource();
        }
    }

    private void OnDestroy()
    {
        OpenNewEvent -= OpenNew;
        EditorEvent -= OpenEditor;
        CreateEvent -= Create;
        SaveDataSourceEvent -= SaveDataSource;
    }

    /// <summary>
    /// dataSources must not be null. Rows are reused by index, new rows come from the pool, and
    /// surplus rows are pushed back to it. Example: 5 rows and 3 entries update rows 0–2, then
    /// release row 4 and then row 3.
    /// </summary>
    public void SetData(List<DataSource> dataSources)
    {
        if (dataSourceChildren == null)
        {
            dataSourceChildren = new List<DataSourceChild>();
        }
        int i = 0;
        for (; i < dataSources.Count; i++)
        {
            if (i < dataSourceChildren.Count)//复用
            {
                dataSourceChildren[i].SetData(dataSources[i]);
            }
            else
            {
                var temp = Singleton<PoolsManager>.Instance.GetObjByInstantiate(dataSourcePerfab.transform.name, dataSourcePerfab.transform, contentParent);
                var toggl = temp.GetComponent<Toggle_Custom>();
                toggl._ToggleGroup = toggleGroup;
                toggl.OnInitialized();
                var child = temp.GetComponent<DataSourceChild>();
                child.SetData(dataSources[i]);
                dataSourceChildren.Add(child);
                _adapScrollViewMgr.Call_AddTheNewItem();
            }
        }
        // Here i equals dataSources.Count; counting down keeps RemoveAt from shifting rows that
        // have not been visited yet.
        for (int x = dataSourceChildren.Count-1; x >= i; x--)
        {
            dataSourceChildren[x].SetIsOn(false);
            Singleton<PoolsManager>.Instance.PushObj(dataSourcePerfab.transform.name, dataSourceChildren[x].transform);
            dataSourceChildren.RemoveAt(x);
            _adapScrollViewMgr.Call_RemoveTheLastItem();
        }
    }

    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }
}
