/*
 * Shows the collection points of the selected PLC data block twelve to a page, and sends add,
 * update and delete requests for them to the web API. A PLCData event fills _currPlcData and the
 * pager. OnPageChange slices that block's collectDatas into one page, and SetData binds the slice
 * to a fixed pool of row widgets. The public static delegates route edit, delete, create, save and
 * close requests to this view's handlers. Add and delete change the local list only inside their
 * network callbacks, using _currCollectData as the item in flight, while SaveData redraws at once
 * without waiting for a reply.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SyvoZo;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 采集视图
/// </summary>
public class CollectView : MonoBehaviour, IController
{
    /// <summary>
    /// Recolors the page background whenever one of this view's popups opens or a delete completes.
    /// </summary>
    [SerializeField]
    BackGroundColorChange _bgColorChange;

    /// <summary>
    /// Fixed pool of row widgets; SetData indexes it by position within the page, so it needs at
    /// least as many entries as a page holds (12).
    /// </summary>
    [SerializeField] private List<CollectChild> m_CollectItems;

    /// <summary>
    /// Block whose collectDatas is listed; it is null after a null PLCData event, in which case
    /// OnPageChange draws nothing.
    /// </summary>
    private PLCData _currPlcData;

    /// <summary>
    /// Item being edited, added or deleted; the add and delete callbacks read it, so it must still
    /// refer to that item when the server replies.
    /// </summary>
    private CollectData _currCollectData;
    
    /// <summary>
    /// 页码控制脚本
    /// </summary>
    [SerializeField]
    private UIPageCtrl uI_PageControl;

    /// <summary>
    /// 编辑采集项
    /// </summary>
    [SerializeField]
    private CreateCollection createCollection;

    [SerializeField]
    private PLCAttributeModelView _plcAttributeModelView;

    /// <summary>
    /// Blocking overlay shown under every popup opened here; only CloseEditorCollect hides it
    /// again.
    /// </summary>
    [SerializeField]
    private GameObject mask;
    
    /// <summary>
    /// Tool buttons, visible only while a non-null block is selected.
    /// </summary>
    [SerializeField]
    private GameObject _toolBtnRoot;

    public delegate void EditorDelegate(CollectData dataSource);

    public delegate void CreateCollectData(CollectData dataSource);

    public delegate void CloseDelegate();

    /// <summary>
    /// Static delegates: each instance adds its handlers in Start and removes them in OnDestroy.
    /// </summary>
    public static EditorDelegate EditorEvent;

    /// <summary>
    /// Because these are static multicast delegates, invoking one calls the matching handler on
    /// every CollectView alive at that moment.
    /// </summary>
    public static EditorDelegate DeleteDataEvent;

    public static CreateCollectData CreateEvent;

    public static CreateCollectData SaveCollectDataEvent;

    public static CloseDelegate CloseEvent;

    /// <summary>
    /// One request object reused by every call; fields a call does not assign keep the previous
    /// call's values, so DeleteData sends the last saved or added point's other fields along with
    /// the new PointID.
    /// </summary>
    private Sys_PlcPoint _plcPoint;

    /// <summary>
    /// Last page drawn, 1-based once SetDatas has run; save and delete redraw this page.
    /// </summary>
    private int _currPage = 0;

    /// <summary>
    /// Subscription handle released in OnDestroy.
    /// </summary>
    private IUnRegister _plcDataEvent;

    void Start()
    {
        uI_PageControl.AddLinter(OnPageChange);

        // Each event replaces the shown block: null clears the rows and hides the tools, otherwise
        // the list reloads from page 1.
        _plcDataEvent = this.RegisterEvent<PLCData>((a) =>
        {
            _currPlcData = a;
            if (a == null)
            {
                SetDatas(null);
                _toolBtnRoot.Hide();
                return;
            }

            SetDatas(_currPlcData.collectDatas);
            _toolBtnRoot.Show();
        });

        EditorEvent += EditorData;
        DeleteDataEvent += DeleteData;
        CreateEvent += AddNew;
        SaveCollectDataEvent += SaveData;

        CloseEvent += CloseEditorCollect;
        
        // Starts with an empty pager and hidden tools until the first PLCData event arrives.
        uI_PageControl.Init(0, 12);
        _toolBtnRoot.Hide();
        
        if (_plcPoint == null)
        {
            _plcPoint = new Sys_PlcPoint();
        }
    }

    private void OnDestroy()
    {
        _plcDataEvent?.UnRegister();
        EditorEvent -= EditorData;
        DeleteDataEvent -= DeleteData;
        CreateEvent -= AddNew;
        SaveCollectDataEvent -= SaveData;
        CloseEvent -= CloseEditorCollect;
    }

    /// <summary>
    /// 保存
    /// </summary>
    /// <param name="collectData"></param>
    public void SaveData(CollectData collectData)
    {
        // Field mapping: ID becomes PLCDeviceID and AttributeCode becomes PointCode; BlockID comes
        // from the item itself, whereas AddNew takes it from the selected block.
        _plcPoint.PointID = collectData.PointID;
        _plcPoint.BlockID = collectData.BlockID;
        _plcPoint.PLCDeviceID = collectData.ID;
        _plcPoint.PointCode = collectData.AttributeCode;
        _plcPoint.OriType = collectData.OriginalDataType;
        _plcPoint.DestType = collectData.TargetDataType;
        _plcPoint.PLCAttrID = collectData.PLCAttrID;
        // TryParse leaves num at 0 when the text is empty or not an integer, so a blank DataPath
        // sends BitPos 0; the same num is then reused for ByteCount.
        int num = 0;
        int.TryParse(collectData.DataPath, out num);
        _plcPoint.BitPos = num;
        int.TryParse(collectData.ReadQuantity, out num);
        _plcPoint.ByteCount = num;

        string jsonData = JsonConvert.SerializeObject(_plcPoint);
        // With a null callback the update is fire-and-forget; the page is redrawn and the editor
        // closed straight away, whatever the server answers.
        NetMgr.WebApi.GetTheSimpleDataFromWeb(
            "SystemProject",
            "UpdateSysPlcPointAsync",
            jsonData,
            null);

        _currCollectData = collectData;
        // Redraws the current page without changing the list.
        OnPageChange(_currPage);
        CloseEditorCollect();
    }

    /// <summary>
    /// 新建
    /// </summary>
    public void OpenNew()
    {
        // Opens the overlay and then the editor in create mode; the background is recolored last.
        this.Show(mask);
        this.Show(createCollection);
        createCollection.CreateNew();
        SelecedThisPage();
    }

    /// <summary>
    /// 打开PLC属性模型页面
    /// </summary>
    public void OpenThePlCAttributeModePage()
    {
        // CloseEditorCollect hides only the overlay and createCollection, not this attribute
        // panel.
        this.Show(mask);
        this.Show(_plcAttributeModelView);
        _plcAttributeModelView.Event_OpenThePage();
        SelecedThisPage();
    }

    /// <summary>
    /// 编辑
    /// </summary>
    public void EditorData(CollectData dataSource)
    {
        this.Show(mask);
        this.Show(createCollection);
        createCollection.Open(dataSource);
        // Stored so a later delete callback or save works on this item.
        _currCollectData = dataSource;
        SelecedThisPage();
    }

    /// <summary>
    /// 删除
    /// </summary>
    public void DeleteData(CollectData dataSource)
    {
        // A null argument only clears _currCollectData and sends no request.
        _currCollectData = dataSource;
        if (_currCollectData != null)
        {
            // Only PointID is refreshed before serializing; the list is updated in
            // CallBack_DeleteCollectData.
            _plcPoint.PointID = _currCollectData.PointID;
            string jsonData = JsonConvert.SerializeObject(_plcPoint);
            NetMgr.WebApi.GetTheSimpleDataFromWeb(
                "SystemProject",
                "DeleteSysPlcPointAsync",
                jsonData,
                CallBack_DeleteCollectData);
        }
    }

    /// <summary>
    /// 增加新的数据
    /// </summary>
    /// <param name="collectData"></param>
    public void AddNew(CollectData collectData)
    {
        // serialNumber is set to the index the item will take once appended: with 5 items it
        // becomes "5" and later lands at index 5. This needs _currPlcData to be set.
        collectData.serialNumber = _currPlcData.collectDatas.Count.ToString();

        _plcPoint.PointID = collectData.PointID;
        // BlockID comes from the selected block, not from the item.
        _plcPoint.BlockID = _currPlcData.BlockID;
        _plcPoint.PLCDeviceID = collectData.ID;
        _plcPoint.PointCode = collectData.AttributeCode;
        _plcPoint.OriType = collectData.OriginalDataType;
        _plcPoint.DestType = collectData.TargetDataType;
        _plcPoint.PLCAttrID = collectData.PLCAttrID;
        int num = 0;
        int.TryParse(collectData.DataPath, out num);
        _plcPoint.BitPos = num;
        int.TryParse(collectData.ReadQuantity, out num);
        _plcPoint.ByteCount = num;
        // Kept so CallBack_AddNewData knows which object to append; the list stays unchanged until
        // the server reports success.
        _currCollectData = collectData;
        string jsonData = JsonConvert.SerializeObject(_plcPoint);
        NetMgr.WebApi.GetTheSimpleDataFromWeb(
            "SystemProject",
            "AddSysPlcPointAsync",
            jsonData,
            CallBack_AddNewData);
    }

    /// <summary>
    /// 关闭采集编辑界面
    /// </summary>
    public void CloseEditorCollect()
    {
        this.Hide(mask);
        this.Hide(createCollection);
    }

    /// <summary>
    /// 选中采集项界面背景
    /// </summary>
    private void SelecedThisPage()
    {
        _bgColorChange.Call_ChangeThePageBackGroundColor(3);
    }

    /// <summary>
    /// Fills the first rows in order and hides the rest: for example, 5 items show rows 0–4 and
    /// hide rows 5–11 of a 12-row pool.
    /// </summary>
    private void SetData(List<CollectData> collectDatas)
    {
        int i = 0;
        for (; i < collectDatas.Count; i++)
        {
            this.Show(m_CollectItems[i]);
            m_CollectItems[i].SetData(collectDatas[i]);
        }

        if (m_CollectItems.Count > i)
        {
            for (; i < m_CollectItems.Count; i++)
            {
                this.Hide(m_CollectItems[i]);
            }
        }
    }

    /// <summary>
    /// 设置数据
    /// </summary>
    /// <param name="collectDatas"></param>
    public void SetDatas(List<CollectData> collectDatas)
    {
        // Null resets the pager to zero items and hides every row; _currPage is set to 1 directly
        // because OnPageChange would return early without a block.
        if (collectDatas == null)
        {
            uI_PageControl.Init(0, 12);
            _currPage = 1;
            for (int i = 0; i < m_CollectItems.Count; i++)
            {
                this.Hide(m_CollectItems[i]);
            }
            return;
        }

        // Page size 12 here must match the fixed 12 used in OnPageChange.
        uI_PageControl.Init(collectDatas.Count, 12);
        OnPageChange(1);
    }



    /// <summary>
    /// 网络回调 - 增加新数据
    /// </summary>
    /// <param name="t_IsSucceed"></param>
    /// <param name="t_id"></param>
    private void CallBack_AddNewData(bool t_IsSucceed, string t_id)
    {
        // On failure a tip is shown, nothing is added and the editor stays open.
        if (!t_IsSucceed)
        {
            MsgTipExtends.SendMsgTipCom(this, 20034, ShowStyleEnum.Simple);
            return;
        }

        // Appends the pending item, rebuilds the pager for the new count and goes to the first
        // page through the pager's first-page handler.
        _currPlcData.collectDatas.Add(_currCollectData);
        uI_PageControl.Init(_currPlcData.collectDatas.Count, 12);
        uI_PageControl.OnFirstBtnClick();
        CloseEditorCollect();
        // The ID returned by the server is stored on the appended item, which is the last in the
        // list.
        _currPlcData.collectDatas[_currPlcData.collectDatas.Count - 1].PointID = t_id;
    }

    /// <summary>
    /// 网络回调 - 删除数据
    /// </summary>
    /// <param name="t_IsSucceed"></param>
    /// <param name="t_id"></param>
    private void CallBack_DeleteCollectData(bool t_IsSucceed, string t_id)
    {
        // On failure the list keeps the item and only a tip is shown.
        if (!t_IsSucceed)
        {
            MsgTipExtends.SendMsgTipCom(this, 20035, ShowStyleEnum.Simple);
            return;
        }
        int index = 0;
        // serialNumber serves as the list index; text that does not parse gives 0 and removes the
        // first item.
        int.TryParse(_currCollectData.serialNumber, out index);
        _currPlcData.collectDatas.RemoveAt(index);
        // Renumbers the items after the gap so serialNumber stays equal to the index: removing
        // index 2 of five turns the old 3 and 4 into 2 and 3.
        for (int i = index; i < _currPlcData.collectDatas.Count; i++)
        {
            _currPlcData.collectDatas[i].serialNumber = i.ToString();
        }

        uI_PageControl.Init(_currPlcData.collectDatas.Count, 12);
        OnPageChange(_currPage);
        SelecedThisPage();
    }

    /// <summary>
    /// 页面改变
    /// </summary>
    /// <param name="page"></param>
    private void OnPageChange(int page)
    {
        // There is nothing to page until a block with a list is selected.
        if (_currPlcData == null || _currPlcData.collectDatas == null)
        {
            return;
        }

        _currPage = page;
        List<CollectData> collectDatas = new List<CollectData>();
        // Pages are 1-based with 12 rows: page 3 covers indexes 24 up to but not including 36.
        int start = ((page - 1) * 12);
        int end = page * 12;
        // A start beyond the count returns before SetData and leaves the rows as they were; a
        // start equal to the count gives an empty slice and hides every row.
        if (_currPlcData.collectDatas.Count < start)
        {
            return;
        }

        // The upper bound is clipped to the count: with 30 items, page 3 shows indexes 24 to 29.
        for (int i = start; i < ((end > _currPlcData.collectDatas.Count) ? _currPlcData.collectDatas.Count : end); i++)
        {
            collectDatas.Add(_currPlcData.collectDatas[i]);
        }

        SetData(collectDatas);
    }

    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }
}

/// <summary>
/// 数据源
/// </summary>
public class DataSource
{
    public string DataSourceID;
    public string ProjectID;
    public string DataName;
    public int DsCount;
    public string Explain;
    public string DataType = "PLC";
    public int state;
    /// <summary>
    /// Child PLC connections; PLCPath.pLCDatas and PLCData.collectDatas continue the same tree down
    /// to collection points.
    /// </summary>
    public List<PLCPath> values = new List<PLCPath>();
}

/// <summary>
/// 系统数据源表
/// </summary>
public class Sys_DataSource
{
    /// <summary>
    /// 数据源ID
    /// </summary>
    public string DsID { get; set; }
    
    /// <summary>
    /// 项目ID
    /// </summary>
    public string ProjectID { get; set; }
    
    /// <summary>
    /// 数据源名称
    /// </summary>
    public string DsName { get; set; }
    
    /// <summary>
    /// 数据源类型 
    /// 0:PLC 1:视频  2:设备属性
    /// </summary>
    public int DsType { get; set; }
    
    /// <summary>
    /// PLC数量
    /// </summary>
    public int DsCount { get; set; }
    
    /// <summary>
    /// 备注
    /// </summary>
    public string Remark { get; set; }

    public int IsUse { get; set; }
}

/// <summary>
/// PLC路径
/// </summary>
public class PLCPath
{
    public string PLCID;
    public string DsID;
    public string PLCType;
    public string CPU;
    public int AcquisitionMode;
    public string AcquisitionInterval;
    public int AcquisitionUnit;
    public string IP;
    public string Port;
    public string DeviceDescription;
    public int state;
    public List<PLCData> pLCDatas = new List<PLCData>();
}

/// <summary>
/// 系统PLC路径
/// </summary>
public class Sys_PlcPath
{
    /// <summary>
    /// PLC编码ID
    /// </summary>
    public string PLCID { get; set; }
    
    /// <summary>
    /// 数据源ID
    /// </summary>
    public string DsID { get; set; }
    
    /// <summary>
    /// PLC品牌ID  
    /// 0:西门子
    /// 1：三菱
    /// </summary>
    public string PLCBrandID { get; set; }
    
    /// <summary>
    /// CPU型号
    /// </summary>
    public string CpuTypeID { get; set; }
    
    /// <summary>
    /// 采集模式
    /// </summary>
    public int CollectType { get; set; }
    
    /// <summary>
    /// 采集间隔
    /// </summary>
    public decimal CollectIntv { get; set; }
    
    /// <summary>
    /// 采集间隔单位
    /// </summary>
    public string CollectIntvUnit { get; set; }
    
    /// <summary>
    /// PLCIP
    /// </summary>
    public string PLCIP { get; set; }
    
    /// <summary>
    /// PLC端口
    /// </summary>
    public int PLCPort { get; set; }
    
    /// <summary>
    /// 备注
    /// </summary>
    public string Remark { get; set; }
    
    /// <summary>
    /// 是否启用
    /// </summary>
    public int IsUse { get; set; }
}

/// <summary>
/// PLC原始数据
/// </summary>
public class PLCData
{
    public string BlockID;
    public string PLCID;
    public string DataType;
    public string Code;
    public string Start;
    public string End;
    public string DeviceDescription;
    public int IsContrl;
    /// <summary>
    /// Points of this block; CollectView keeps each entry's serialNumber equal to its index here.
    /// </summary>
    public List<CollectData> collectDatas = new List<CollectData>();
}

/// <summary>
/// PLC数据块
/// </summary>
public class Sys_PlcData
{
    /// <summary>
    /// 数据块ID
    /// </summary>
    public string BlockID { get; set; }
    
    /// <summary>
    /// PLC路径ID
    /// </summary>
    public string PLCID { get; set; }
    
    /// <summary>
    /// 数据块类型  DB / M
    /// </summary>
    public string BlockType { get; set; }
    
    /// <summary>
    /// 数据块编号
    /// </summary>
    public int BlockNum { get; set; }
    
    /// <summary>
    /// 数据块起始地址
    /// </summary>
    public int BlockStart { get; set; }
    
    /// <summary>
    /// 数据块结束地址
    /// </summary>
    public int BlockEnd { get; set; }
    
    /// <summary>
    /// 是否为控制数据块 0:否 1:是
    /// </summary>
    public int IsControlBlock { get; set; }
    
    /// <summary>
    /// 数据块描述
    /// </summary>
    public string BlockDescription { get; set; }

    /// <summary>
    /// 是否启用 0:否 1:是
    /// </summary>
    public int IsUse { get; set; }
}

/// <summary>
/// 采集数据
/// </summary>
public class CollectData
{
    public string BlockID;
    /// <summary>
    /// Decimal index of this item within its block's collectDatas, kept up to date by CollectView's
    /// add and delete.
    /// </summary>
    public string serialNumber;
    public string DeviceType;
    public string ID;
    public string PLCAttrID;
    public string AttributeName;
    public string AttributeCode;
    public string AttributeSort;
    public string OriginalDataType;
    public string TargetDataType;
    /// <summary>
    /// Parsed as an integer into Sys_PlcPoint.BitPos when CollectView saves or adds; text that does
    /// not parse gives 0.
    /// </summary>
    public string DataPath;
    /// <summary>
    /// Parsed into Sys_PlcPoint.ByteCount in the same way.
    /// </summary>
    public string ReadQuantity;

    /// <summary>
    /// 采集点ID
    /// </summary>
    public string PointID { get; set; }
}

/// <summary>
/// 系统采集点表
/// </summary>
public class Sys_PlcPoint
{
    /// <summary>
    /// 采集点ID
    /// </summary>
    public string PointID { get; set; }
    
    /// <summary>
    /// 数据块ID
    /// </summary>
    public string BlockID { get; set; }
    
    /// <summary>
    /// PLC属性ID
    /// </summary>
    public string PLCAttrID { get; set; }
    
    /// <summary>
    /// PLC设备ID
    /// </summary>
    public string PLCDeviceID { get; set; }
    
    /// <summary>
    /// 属性编码
    /// </summary>
    public string PointCode { get; set; }
    
    /// <summary>
    /// 原始数据类型
    /// </summary>
    public string OriType { get; set; }
    
    /// <summary>
    /// 数据类型
    /// </summary>
    public string DestType { get; set; }
    
    /// <summary>
    /// 数据偏移量
    /// </summary>
    public int BytePos { get; set; }
    
    /// <summary>
    /// 读取数量
    /// </summary>
    public int ByteCount { get; set; }
    
    /// <summary>
    /// bool位
    /// </summary>
    public int BitPos { get; set; }
}

/// <summary>
/// PLC属性模板
/// </summary>
public class PLCPropertyTemplate
{
    public string PLCName;
    public string Number;
}

/// <summary>
/// PLC属性模块
/// </summary>
public class PLCAttributeModeData
{
    public string _EquipmentName;
    public List<string> _AttributeItems;

    /// <summary>
    /// 属性ID
    /// </summary>
    public List<string> _AttributeItemsID;
}


/// <summary>
/// 系统PLC属性表
/// </summary>
public class Sys_PlcAttribute
{
    /// <summary>
    /// PLC属性ID
    /// </summary>
    public string PLCAttrID { get; set; }
    
    /// <summary>
    /// 系统类型tableID
    /// </summary>
    public string SysDeviceTypeID { get; set; }
    
    /// <summary>
    /// PLC属性名称
    /// </summary>
    public string PLCAttrName { get; set; }
    
    /// <summary>
    /// PLC属性排序
    /// </summary>
    public int PLCAttrSort { get; set; }
}
