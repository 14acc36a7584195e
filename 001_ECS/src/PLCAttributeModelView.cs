/*
 * Runs the PLC attribute page: a toggle list of equipment entries built from PLCAttributeModeData,
 * and a panel that shows one entry read-only (showObj), edits it (editorObj) or shows a
 * placeholder (noneObj). Rows and the editor call into it through static delegates that are
 * subscribed in Start and removed in OnDestroy, and a selected entry arrives as an architecture
 * event carrying its data. The static _isEditing flag is set when the editor opens and cleared
 * when an entry is shown or created. While it is set, deleting, opening the editor and closing the
 * page are refused with a tip. List rows come from PoolsManager and go back to it when the list
 * shrinks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SyvoZo;
using Newtonsoft.Json;

public class PLCAttributeModelView : MonoBehaviour, IController
{
    [SerializeField] private Transform contentParent;
    [SerializeField] private PLCAttributeModelChild _PLCEquipmentPerfab;
    [SerializeField] private ToggleGroup_Custom toggleGroup;
    [SerializeField] private AdapScrollViewMgr _adapScrollViewMgr;
    [SerializeField] private GameObject noneEquipObj;
    [SerializeField] private GameObject noneObj;
    [SerializeField] private PLCAttributeModeShow showObj;
    [SerializeField] private PLCAttributeModelEditor editorObj;
    public delegate void OpenNewDelegate();
    /// <summary>
    /// Static, so rows and the editor can reach whichever view instance has subscribed without
    /// holding a reference to it.
    /// </summary>
    public static OpenNewDelegate OpenNewEvent;
    public static OpenNewDelegate CloseEditorEvent;
    public delegate void EditorDelegate();
    public static EditorDelegate EditorEvent;
    public static EditorDelegate DeleteDataEvent;
    public delegate void CreatePLCDataDelegate(PLCAttributeModeData modeData);

    private List<PLCAttributeModelChild> plcModeChild;
    public static CreatePLCDataDelegate CreateEvent;
    public static CreatePLCDataDelegate SaveModeDataEvent;

    public List<PLCAttributeModeData> currentPLCModeDataList;
    [SerializeField] private GameObject _addNewPlcModeObj;
    public PLCAttributeModeData currentPlcModeData;
    /// <summary>
    /// 是否处于编辑状态
    /// </summary>
    public static bool _isEditing = false;
    /// <summary>
    /// Reused for every delete request that RemoveData sends, and created in Start.
    /// </summary>
    private Sys_PlcAttribute _plcAttribute;

    public void RemoveData()
    {
        if (CheckTheOtherPageIsEditing())
        {
            MsgTipExtends.SendMsgTipCom(this, 20038);
            return;
        }
        if (currentPLCModeDataList != null && currentPlcModeData != null)
        {
            #region 删除对应的数据和数据库里的数据
            // Sends one delete request per attribute ID without awaiting it, and the local entry
            // is removed right away whatever the server answers.
            int t_num = currentPlcModeData._AttributeItems.Count;
            for (int _i = 0; _i < t_num; _i++)
            {
                _plcAttribute.PLCAttrID = currentPlcModeData._AttributeItemsID[_i];
                string t_dataToserverStr = JsonConvert.SerializeObject(_plcAttribute);
                _ = NetMgr.WebApi.GetTheSimpleDataFromWeb("SystemProject", "DeleteSysPlcAttributeAsync", t_dataToserverStr, null);
            }
            //删除
            currentPLCModeDataList.Remove(currentPlcModeData);
            // The rebuild pools the surplus row, and passing null afterwards clears the selection
            // and shows the placeholder.
            SetData(currentPLCModeDataList);
            ShowAttributeModeData(null);
            if (currentPLCModeDataList.Count == 0)
            {
                noneEquipObj.Show();
            }
            #endregion
        }
    }

    public void OpenNew()
    {
        if (CheckTheOtherPageIsEditing())
        {
            MsgTipExtends.SendMsgTipCom(this, 20038);
            return;
        }
        noneObj.Hide();
        showObj.Hide();
        editorObj.Show();
        editorObj.OpenNew();
        _addNewPlcModeObj.Hide();
        _isEditing = true;
    }

    public void OpenEditor()
    {
        if (CheckTheOtherPageIsEditing())
        {
            MsgTipExtends.SendMsgTipCom(this, 20038);
            return;
        }
        noneObj.Hide();
        editorObj.Show();
        showObj.Hide();
        editorObj.SetData(currentPlcModeData);
        _addNewPlcModeObj.Hide();
        _isEditing = true;
    }

    public void Create(PLCAttributeModeData modeData)
    {
        if (currentPLCModeDataList == null)
        {
            currentPLCModeDataList = new List<PLCAttributeModeData>();
        }
        // Read before Add, so num is the new entry's index, and after SetData plcModeChild[num] is
        // its row, which is then switched on.
        int num = currentPLCModeDataList.Count;
        currentPLCModeDataList.Add(modeData);
        SetData(currentPLCModeDataList);
        _addNewPlcModeObj.Show();
        _isEditing = false;
        plcModeChild[num].SetIsOn(true);
        if (currentPLCModeDataList.Count != 0)
        {
            noneEquipObj.Hide(); 
        }
    }

    public void SavePlcPath(PLCAttributeModeData data)
    {
        // The rows are rebuilt as well, so a changed equipment name also shows in the list.
        ShowAttributeModeData(data);
        SetData(currentPLCModeDataList);

    }

    /// <summary>
    /// Shows the placeholder and switches every row off, and _isEditing is left as it was.
    /// </summary>
    public void CloseEditor()
    {
        noneObj.Show();
        editorObj.Hide();
        showObj.Hide();
        if (plcModeChild != null)
        {
            foreach (var item in plcModeChild)
            {
                item.SetIsOn(false);
            }
        }

    }

    public void ShowAttributeModeData(PLCAttributeModeData modeData)
    {
        // Editing ends and the add button returns before the null check, so even a null selection
        // leaves editing mode.
        _addNewPlcModeObj.Show();
        _isEditing = false;
        currentPlcModeData = modeData;
        if (modeData == null)
        {
            CloseEditor();
            return;
        }
        noneObj.Hide();
        showObj.Show();
        editorObj.Hide();
        showObj.SetData(modeData);
    }

    public static bool CheckTheOtherPageIsEditing()
    {
        return _isEditing;
    }
    
    public void Event_OpenThePage()
    {
        // Ensures a list exists so later Count checks and Create have something to use.
        if (currentPLCModeDataList == null)
        {
            currentPLCModeDataList = new List<PLCAttributeModeData>(2);
        }
        if (currentPLCModeDataList.Count == 0)
        {
            noneEquipObj.Show();
        }
    }
    public void Event_ClosePage()
    {
        // While editing, the page stays open and only the tip is shown.
        if (CheckTheOtherPageIsEditing())
        {
            MsgTipExtends.SendMsgTipCom(this, 20038);
        }
        else
        {
            this.gameObject.SetActive(false);
            transform.parent.gameObject.Hide();
        }
    }

    private void Start()
    {
        // A selected row's data arrives through the architecture event system and is shown
        // read-only.
        this.RegisterEvent<PLCAttributeModeData>((a) =>
        {
            ShowAttributeModeData(a);
        });
        // Static delegates are added to here and removed again in OnDestroy.
        OpenNewEvent += OpenNew;
        EditorEvent += OpenEditor;
        CreateEvent += Create;
        DeleteDataEvent += RemoveData;
        SaveModeDataEvent += SavePlcPath;
        CloseEditorEvent += CloseEditor;
        _isEditing = false;
        _addNewPlcModeObj.Show();
        if (_plcAttribute == null)
        {
            _plcAttribute = new Sys_PlcAttribute();
        }

    }

    private void OnDestroy()
    {
        OpenNewEvent -= OpenNew;
        EditorEvent -= OpenEditor;
        CreateEvent -= Create;
        DeleteDataEvent -= RemoveData;
        SaveModeDataEvent -= SavePlcPath;
        CloseEditorEvent -= CloseEditor;
    }
    ///<summary>
    /// 跳转添加额外的数据
    /// </summary>
    public void SetData(List<PLCAttributeModeData> plcModeDatas)
    {
        if (plcModeChild == null)
        {
            plcModeChild = new List<PLCAttributeModelChild>();
        }
        currentPLCModeDataList = plcModeDatas;
        int _i = 0;
        // An empty or null list hides the rows but keeps them, and the early return skips the
        // pooling loop below.
        if (plcModeDatas == null || plcModeDatas.Count == 0)
        {
            while (_i < plcModeChild.Count)
            {
                plcModeChild[_i].Hide();
                _i++;
            }
            noneObj.Show();
            editorObj.Hide();
            showObj.Hide();
            return;
        }
        else
        {
            // Existing rows are reused for the first entries, and new rows are taken from the pool
            // for the rest. Each new toggle gets the shared group before OnInitialized.
            while (_i < plcModeDatas.Count)
            {
                if (_i < plcModeChild.Count)
                {
                    plcModeChild[_i].SetData(plcModeDatas[_i]);
                    plcModeChild[_i].Show();
                }
                else
                {
                    Transform t_contentTemp = Singleton<PoolsManager>.Instance.GetObjByInstantiate(_PLCEquipmentPerfab.transform.name, _PLCEquipmentPerfab.transform, contentParent).transform;
                    Toggle_Custom t_item = t_contentTemp.GetComponent<Toggle_Custom>();
                    t_item._ToggleGroup = toggleGroup;
                    t_item.OnInitialized();
                    
                    PLCAttributeModelChild t_plcModeItemData = t_contentTemp.GetComponent<PLCAttributeModelChild>();
                    t_plcModeItemData.SetData(plcModeDatas[_i]);
                    plcModeChild.Add(t_plcModeItemData);
                    t_contentTemp.GetComponent<Toggle_Custom>()._ToggleGroup = toggleGroup;
                    _adapScrollViewMgr.Call_AddTheNewItem();
                }
                _i++;
            }
        }
        // Rows beyond the data count are switched off, pooled and unregistered from the scroll
        // view from the end backwards. For example, 5 rows and 3 entries pool rows 4 and 3.
        for (int _t = plcModeChild.Count - 1; _t >= _i; _t--)
        {
            plcModeChild[_t].SetIsOn(false);
            Singleton<PoolsManager>.Instance.PushObj(_PLCEquipmentPerfab.transform.name, plcModeChild[_t].transform);
            plcModeChild.RemoveAt(_t);
            _adapScrollViewMgr.Call_RemoveTheLastItem();
        }
    }

    public IArchitecture GetArchitecture()
    {
        return Architecture<UIArch>.Interface;
    }
}
