/*
 * Lists the data blocks of the selected PLC path and switches a detail area among a placeholder, a
 * read-only PLCDataShow and a PLCEditor. A PLCPath event stores the path in _currPlcPath, rebuilds
 * the rows from its pLCDatas and selects the first block; a PLCData event shows one block. Start
 * subscribes the static delegates and OnDestroy removes them, so PLCDataShow and other components
 * can open, edit, create, save, delete or close. Create and RemoveData send the shared Sys_PlcData
 * request as JSON, and their callbacks change _currPlcPath.pLCDatas and redraw. The static
 * _isEditing flag, combined with those of DataSourceView and PLCPathView, blocks starting actions
 * while any page edits.
 */
using Newtonsoft.Json;
using SyvoZo;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class PLCDataView : MonoBehaviour, IController
{
    [SerializeField] BackGroundColorChange _bgColorChange;

    [Space]
    [SerializeField] Transform contentParent;
    [SerializeField] PLCDataChild dataSourcePerfab;
    [SerializeField] ToggleGroup_Custom toggleGroup;
    [SerializeField] AdapScrollViewMgr _adapScrollViewMgr;

    [SerializeField] GameObject noneObj;
    [SerializeField] PLCDataShow showObj;
    [SerializeField] PLCEditor editorObj;
    /// <summary>
    /// Row i shows pLCDatas[i] of the current path. An empty or missing list hides the rows instead
    /// of releasing them.
    /// </summary>
    private List<PLCDataChild> plcDataChild;
    [SerializeField] GameObject _addNewPlcDataObj;

    public delegate void OpenNewDelegate();
    public delegate void EditorDelegate();
    public delegate void CreatePLCDataDelegate(PLCData dataSource);

    /// <summary>
    /// 打开新增数据源delegate
    /// </summary>
    public static OpenNewDelegate OpenNewEvent;
    public static OpenNewDelegate CloseEditorEvent;
    /// <summary>
    /// 打开编辑数据源delegate
    /// </summary>
    public static EditorDelegate EditorEvent;
    public static EditorDelegate DeleteDataEvent;
    public static CreatePLCDataDelegate CreateEvent;
    public static CreatePLCDataDelegate SaveDataSourceEvent;
    public PLCData currentPlcData;
    public static bool _isEditing;
    /// <summary>
    /// This one request object is reused by delete, create and update; any field a call leaves
    /// unset keeps the previous request's value.
    /// </summary>
    private Sys_PlcData _tempDd;
    /// <summary>
    /// Only the PLCPath event sets this. Create, SavePlcPath and both callbacks read its pLCDatas,
    /// so a path must be selected before they run.
    /// </summary>
    private PLCPath _currPlcPath;

    public void RemoveData()
    {
        if (CheckTheOtherPageIsEditing())
        {
            MsgTipExtends.SendMsgTipCom(this,20038);
            return;
        }
        SelecedThisPage();
        if (currentPlcData != null)
        {
            _tempDd.BlockID = currentPlcData.BlockID;
            string json = JsonConvert.SerializeObject(_tempDd);
            NetMgr.WebApi.GetTheSimpleDataFromWeb("SystemProject", "DeleteSysPlcBlockAsync", json, CallBack_RemoveDd);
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
        editorObj.OpenNew();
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
        editorObj.SetData(currentPlcData);
        _isEditing = true;
    }

    /// <summary>
    /// 新增数据源到数据库
    /// </summary>
    /// <param name="dataSource"></param>
    public void Create(PLCData dataSource)
    {
        if (_currPlcPath.pLCDatas == null)
        {
            _currPlcPath.pLCDatas = new List<PLCData>();
        }
        dataSource.PLCID = _currPlcPath.PLCID;
        currentPlcData = dataSource;
        _tempDd.PLCID = dataSource.PLCID;
        _tempDd.BlockType = dataSource.DataType;
        _tempDd.BlockNum = int.Parse(dataSource.Code);
        _tempDd.BlockStart = int.Parse(dataSource.Start);
        _tempDd.BlockEnd = int.Parse(dataSource.End);
        _tempDd.IsControlBlock = dataSource.IsContrl;
        _tempDd.BlockDescription = dataSource.DeviceDescription;
        string json = JsonConvert.SerializeObject(_tempDd);
        NetMgr.WebApi.GetTheSimpleDataFromWeb("SystemProject", "AddSysPlcBlockAsync", json, CallBack_CreateNewDd);
    }

    /// <summary>
    /// Sends the update without a callback, redraws from the path's list at once, then shows the
    /// saved block.
    /// </summary>
    public void SavePlcPath(PLCData data)
    {
        currentPlcData = data;
        _tempDd.BlockID = data.BlockID;
        _tempDd.PLCID = data.PLCID;
        _tempDd.BlockType = data.DataType;
        _tempDd.BlockNum = int.Parse(data.Code);
        _tempDd.BlockStart = int.Parse(data.Start);
        _tempDd.BlockEnd = int.Parse(data.End);
        _tempDd.IsControlBlock = data.IsContrl;
        _tempDd.BlockDescription = data.DeviceDescription;
        string json = JsonConvert.SerializeObject(_tempDd);
        NetMgr.WebApi.GetTheSimpleDataFromWeb("SystemProject", "UpdateSysPlcBlockAsync", json);
        SetData(_currPlcPath.pLCDatas);
        ShowDataSource(data);
    }

    /// <summary>
    /// Leaves currentPlcData as it is; ShowDataSource(null) sets it to null before calling here.
    /// </summary>
    public void CloseEditor()
    {
        noneObj.Show();
        editorObj.Hide();
        showObj.Hide();
        if (plcDataChild != null)
        {
            foreach (var child in plcDataChild)
            {
                child.SetIsOn(false);
            }
        }
        _isEditing = false;
    }

    /// <summary>
    /// 展示数据源
    /// </summary>
    /// <param name="dataSource"></param>
    public void ShowDataSource(PLCData dataSource)
    {
        // Editing ends here, and currentPlcData is assigned before the null test so that a null
        // argument also clears the selection.
        _isEditing = false;
        currentPlcData = dataSource;
        if (dataSource == null)
        {
            CloseEditor();
            return;
        }
        noneObj.Hide();
        showObj.Show();
        editorObj.Hide();
        showObj.SetData(dataSource);
    }

    public static bool CheckTheOtherPageIsEditing()
    {
        return DataSourceView._isEditing || PLCPathView._isEditing || _isEditing;
    }

    private void SelecedThisPage()
    {
        _bgColorChange.Call_ChangeThePageBackGroundColor(2);
    }

    /// <summary>
    /// On success, the returned id is stored only if the current block still has the description
    /// that was sent. c is the count before Add, which is the new row's index: with 2 blocks c is
    /// 2, SetData builds a third row, and row 2 is turned on.
    /// </summary>
    private void CallBack_CreateNewDd(bool t_IsSucceed, string t_ddID)
    {
        if (!t_IsSucceed)
        {
            MsgTipExtends.SendMsgTipCom(this,20034);
            return;
        }
        if (_tempDd.BlockDescription == currentPlcData.DeviceDescription)
        {
            currentPlcData.BlockID = t_ddID;
        }
        var c = _currPlcPath.pLCDatas.Count;
        _isEditing = false;
        _currPlcPath.pLCDatas.Add(currentPlcData);
        SetData(_currPlcPath.pLCDatas);
        plcDataChild[c].SetIsOn(true);
    }

    /// <summary>
    /// On failure, a tip appears and nothing changes. On success, the block leaves the path's list,
    /// the rows are redrawn, and ShowDataSource(null) clears the selection and shows the
    /// placeholder.
    /// </summary>
    private void CallBack_RemoveDd(bool t_IsSucceed, string t_dsID)
    {
        if (!t_IsSucceed)
        {
            MsgTipExtends.SendMsgTipCom(this,20035);
            return;
        }
        _currPlcPath.pLCDatas.Remove(currentPlcData);
        SetData(_currPlcPath.pLCDatas);
        ShowDataSource(null);
    }

    private void Start()
    {
        this.RegisterEvent<PLCData>((a) =>
        {
            ShowDataSource(a);
        });
        this.RegisterEvent<PLCPath>((a) =>
        {
            _currPlcPath = a;
            // With no path, the rows and the add button are hidden, and a null PLCData event
            // clears the detail area through ShowDataSource.
            if (a == null)
            {
                SetData(null);
                _addNewPlcDataObj.Hide();
                this.SendEvent<PLCData>(null);
                return;
            }
            SetData(_currPlcPath.pLCDatas);
            _addNewPlcDataObj.Show();
            // A path without blocks ends on the placeholder. Otherwise the first block is
            // broadcast and its row is turned on.
            if (a.pLCDatas == null || a.pLCDatas.Count == 0)
            {
                this.SendEvent<PLCData>(null);
                return;
            }
            this.SendEvent(_currPlcPath.pLCDatas[0]);
            plcDataChild[0].SetIsOn(true);
        });
        OpenNewEvent += OpenNew;
        EditorEvent += OpenEditor;
        CreateEvent += Create;
        SaveDataSourceEvent += SavePlcPath;
        DeleteDataEvent += RemoveData;
        CloseEditorEvent += CloseEditor;
        // The static flag outlives instances, so it is reset when the view starts.
        _isEditing = false;
        _addNewPlcDataObj.Hide();
        if (_tempDd == null)
        {
            _tempDd = new Sys_PlcData();
        }
    }

    private void OnDestroy()
    {
        OpenNewEvent -= OpenNew;
        EditorEvent -= OpenEditor;
        CreateEvent -= Create;
        SaveDataSourceEvent -= SavePlcPath;
        DeleteDataEvent -= RemoveData;
        CloseEditorEvent -= CloseEditor;
    }

    /// <summary>
    /// A null or empty list turns off and hides every row, keeping them in plcDataChild for later
    /// reuse, and shows the placeholder. Otherwise rows are reused by index and shown again, since
    /// an earlier empty call may have hidden them. Example: 4 rows and 2 blocks update rows 0–1,
    /// then release row 3 and then row 2.
    /// </summary>
    public void SetData(List<PLCData> plcPath)
    {
        if (plcDataChild == null)
        {
            plcDataChild = new List<PLCDataChild>();
        }
        int i = 0;
        if (plcPath == null || plcPath.Count == 0)
        {
            // The row count does not change here, so _adapScrollViewMgr is not told about these
            // hidden rows.
            while (i < plcDataChild.Count)
            {
                plcDataChild[i].SetIsOn(false);
                plcDataChild[i].Hide();
                i++;
            }

            noneObj.Show();
            editorObj.Hide();
            showObj.Hide();
            return;
        }
        for (; i < plcPath.Count; i++)
        {
            if (i < plcDataChild.Count)//复用
            {
                plcDataChild[i].SetData(plcPath[i]);
                plcDataChild[i].Show();
            }
            else
            {
                var temp = Singleton<PoolsManager>.Instance.GetObjByInstantiate(dataSourcePerfab.transform.name, dataSourcePerfab.transform, contentParent);
                var toggl = temp.GetComponent<Toggle_Custom>();
                toggl._ToggleGroup = toggleGroup;
                toggl.OnInitialized();
                var child = temp.GetComponent<PLCDataChild>();
                child.SetData(plcPath[i]);
                plcDataChild.Add(child);
                _adapScrollViewMgr.Call_AddTheNewItem();
            }
        }
        // Here i equals plcPath.Count; counting down keeps RemoveAt from shifting rows that have
        // not been visited yet.
        for (int x = plcDataChild.Count - 1; x >= i; x--)
        {
            plcDataChild[x].SetIsOn(false);
            Singleton<PoolsManager>.Instance.PushObj(dataSourcePerfab.transform.name, plcDataChild[x].transform);
            plcDataChild.RemoveAt(x);
            _adapScrollViewMgr.Call_RemoveTheLastItem();
        }
    }

    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }
}
