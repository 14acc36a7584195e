/*
 * Edits one equipment type and its list of attribute names, either as a new entry (OpenNew) or as
 * an existing PLCAttributeModeData (SetData), and sends the changes to the web API as one
 * Sys_PlcAttribute request per attribute. Rows are PLCAttributeItemChild objects taken from and
 * returned to PoolsManager. _attributeItems can hold more entries than are in use, and _itemNum
 * counts the leading rows that are live. When the user applies, _isCreate decides whether every
 * row is added as a new entry or the rows are compared by name with mPlCModelData. Results reach
 * PLCAttributeModelView through its static CreateEvent and SaveModeDataEvent, and the one
 * _plcAttributeMode object is rewritten and serialized for every request.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using SyvoZo;
using Newtonsoft.Json;

/// <summary>
/// 可批量 设备类型名 + 属性名称列表
/// </summary>
public class PLCAttributeModelEditor : MonoBehaviour, IController
{
    /*设备类型*/
    private PLCAttributeModeData mPlCModelData;
    /// <summary>
    /// On apply, the caption text of this dropdown, not its index, is read as the equipment name.
    /// </summary>
    [SerializeField] private TMP_Dropdown _equipmentType;

    /*属性数据*/
    private List<PLCAttributeItemChild> _attributeItems;
    [SerializeField] private Transform _contentRoot;
    [SerializeField] private PLCAttributeItemChild _attributePrefab;
    [SerializeField] private AdapScrollViewMgr _adapScrollViewMgr;

    /// <summary>
    /// 是不是新建
    /// </summary>
    private bool _isCreate;

    /// <summary>
    /// 每次使用前保存此次打开的编辑对象所需的项数
    /// </summary>
    private int _itemNum;

    /// <summary>
    /// 编辑设备类型编辑数据
    /// </summary>
    private Sys_PlcAttribute _plcAttributeMode;

    public void SetData(PLCAttributeModeData t_plcModelData)
    {
        // Created lazily because either SetData or OpenNew can be the first call.
        if (_plcAttributeMode == null)
        {
            _plcAttributeMode = new Sys_PlcAttribute();
        }
        // Only the caption is set, not the dropdown value, so SaveTheAttaibuteMode's name
        // comparison is against this text.
        _equipmentType.captionText.text = t_plcModelData._EquipmentName;
        mPlCModelData = t_plcModelData;
        _isCreate = false;
        UpdateTheAttributeUI();
    }

    public void OpenNew()
    {
        if (_plcAttributeMode == null)
        {
            _plcAttributeMode = new Sys_PlcAttribute();
        }
        _equipmentType.value = 0;
        // Returns every row to the pool, so a new entry starts with no names and _itemNum at 0.
        GetTheAttributeUIToTargetNum(0);
        _isCreate = true;
    }

    /// <summary>
    /// 移除某一项属性名
    /// </summary>
    /// <param name="t_index"></param>
    private void Call_RemoveTheItem(int t_index)
    {
        //重新布局items,保证顺序正确
        PLCAttributeItemChild t_child = _attributeItems[t_index];
        // The removed row is deactivated and parked at the end of the list instead of being
        // pooled. Rows after it shift up one place and get their indices renumbered up to the old
        // _itemNum. Example: with _itemNum 4, removing index 1 gives rows 2 and 3 indices 1 and 2
        // and the parked row index 3, then _itemNum becomes 3.
        _attributeItems.RemoveAt(t_index);
        t_child.SetTheItemState(false);
        _attributeItems.Add(t_child);
        for (int _i = t_index; _i < _itemNum; _i++)
        {
            _attributeItems[_i].ResetTheBtnIndex(_i);
        }
        _itemNum--;
    }

    /// <summary>
    /// 是否可以应用
    /// </summary>
    public void Event_Canfire()
    {
        // Applying is refused when no row is live or any live row has an empty name, and a tip is
        // shown instead. One of its callbacks rebuilds the editor from the state it was opened
        // with: empty for a new entry, mPlCModelData otherwise.
        if (IsAnOptionIsEmpty())
        {
            MsgTipExtends.SendMsgTipCom(this, () => { return; },
                this.GetSystem<MultiLanguageSystem>().GeTextData(20038).Content, () =>
                {
                    //重置数据
                    if (_isCreate)
                    {
                        _equipmentType.value = 0;
                        GetTheAttributeUIToTargetNum(0);
                    }
                    else
                    {
                        _equipmentType.captionText.text = mPlCModelData._EquipmentName;
                        _isCreate = false;
                        UpdateTheAttributeUI();
                    }
                });
        }
        else
        {
            if (_isCreate)
            {
                //调用接口新增
                mPlCModelData = new PLCAttributeModeData()
                {
                    _EquipmentName = _equipmentType.captionText.text,
                    _AttributeItems = new List<string>(2),
                    _AttributeItemsID = new List<string>(2)
                };
                CreateTheNewAttaibuteMode();
                _isCreate = false;
            }
            else
            {
                //修改数据
                SaveTheAttaibuteMode(mPlCModelData);
            }
        }

    }

    public void Event_Cancel()
    {
        if (_isCreate)
        {
            _equipmentType.value = 0;
            _isCreate = false;
            GetTheAttributeUIToTargetNum(0);
        }
        else
        {
            // Cancelling an edit sends the unchanged data back through SaveModeDataEvent, and the
            // view then shows it read-only again.
            PLCAttributeModelView.SaveModeDataEvent(mPlCModelData);
        }
    }

    /// <summary>
    /// 保存一个新的配置
    /// </summary>
    private async void CreateTheNewAttaibuteMode()
    {
        //拿到的数据 === 设备类型 + n x 属性名
        _plcAttributeMode.SysDeviceTypeID = mPlCModelData._EquipmentName;
        // Each live row is sent as its name with its row index as the sort value. The callback
        // reads PLCAttrName back from the shared object, so each request is awaited before the
        // next row overwrites that field.
        for (int _i = 0; _i < _itemNum; _i++)
        {
            _plcAttributeMode.PLCAttrName = _attributeItems[_i].GetTheAttributeName();
            _plcAttributeMode.PLCAttrSort = _i;
            string t_dataToserverStr = JsonConvert.SerializeObject(_plcAttributeMode);
            await NetMgr.WebApi.GetTheSimpleDataFromWeb("SystemProject", "AddSysPlcAttributeAsync", t_dataToserverStr, CallBack_AddTheAttaibuteMode);
        }
        // Raised only after every add has been awaited, so the view receives lists that hold the
        // confirmed names and IDs.
        PLCAttributeModelView.CreateEvent(mPlCModelData);
    }

    /// <summary>
    /// 保存编辑结果
    /// </summary>
    private async void SaveTheAttaibuteMode(PLCAttributeModeData modeData)
    {
        int t_id = 0;
        bool t_ReviseName = false;
        //1、修改了设备类型
        if (modeData._EquipmentName != _equipmentType.captionText.text)
        {
            t_ReviseName = true;
            modeData._EquipmentName = _equipmentType.captionText.text;
        }
        _plcAttributeMode.SysDeviceTypeID = modeData._EquipmentName;
        //2、查找删除的item
        for (int _i = modeData._AttributeItems.Count - 1; _i > -1; _i--)
        {
            string t_modeDataItem = modeData._AttributeItems[_i];
            t_id = 0;
            for (; t_id < _itemNum; t_id++)
            {
                if (_attributeItems[t_id].GetTheAttributeName() == t_modeDataItem)
                {
                    break;
                }
            }
            if (t_id == _itemNum)
            {
                _plcAttributeMode.PLCAttrID = modeData._AttributeItemsID[_i];
                string t_dataToserverStr = JsonConvert.SerializeObject(_plcAttributeMode);
                _ = NetMgr.WebApi.GetTheSimpleDataFromWeb("SystemProject", "DeleteSysPlcAttributeAsync", t_dataToserverStr, null);
                modeData._AttributeItems.RemoveAt(_i);
                modeData._AttributeItemsID.RemoveAt(_i);
            }
            else if (t_ReviseName)
            {
                //修改设备类型iD
                _plcAttributeMode.PLCAttrID = modeData._AttributeItemsID[_i];
                _plcAttributeMode.PLCAttrSort = _i;
                _plcAttributeMode.PLCAttrName = t_modeDataItem;
                string t_dataToserverStr = JsonConvert.SerializeObject(_plcAttributeMode);
                _ = NetMgr.WebApi.GetTheSimpleDataFromWeb("SystemProject", "UpdateSysPlcAttributeAsync", t_dataToserverStr, null);
            }
        }
        //3、查找新增的item
        //获取item原来的长度
        int t_num = mPlCModelData._AttributeItems.Count - 1;
        
        for (int _i = 0; _i < _itemNum; _i++)
        {
            string t_modeDataItem = _attributeItems[_i].GetTheAttributeName();
            t_id = t_num;
            for (; t_id > -1; t_id--)
            {
                if (mPlCModelData._AttributeItems[t_id] == t_modeDataItem)
                {
                    break;
                }
            }
            if (t_id == -1)
            {
                _plcAttributeMode.PLCAttrName = t_modeDataItem;
                string t_dataToserverStr = JsonConvert.SerializeObject(_plcAttributeMode);
                // New names are awaited one at a time, and on success the callback appends each
                // name with its server ID.
                _ = await NetMgr.WebApi.GetTheSimpleDataFromWeb("SystemProject", "AddSysPlcAttributeAsync", t_dataToserverStr, CallBack_AddTheAttaibuteMode);
            }
        }
        // The view then shows mPlCModelData read-only and rebuilds its list.
        PLCAttributeModelView.SaveModeDataEvent(mPlCModelData);
    }

    /// <summary>
    /// 新增一项属性名称配置
    /// </summary>
    public void Event_CreateNewAttribute()
    {
        PLCAttributeItemChild t_attribute = Singleton<PoolsManager>.Instance.GetObjByInstantiate(_attributePrefab.transform.name, _attributePrefab.transform, _contentRoot)
            .GetComponent<PLCAttributeItemChild>();
        // Inserted at _itemNum, ahead of any rows parked at the end by Call_RemoveTheItem, so the
        // live rows stay contiguous at the front.
        _attributeItems.Insert(_itemNum, t_attribute);
        t_attribute.OnInitializedItem();
        t_attribute.ResetTheAttributeItem(_itemNum, "", 18, Call_RemoveTheItem);
        _adapScrollViewMgr.Call_AddTheNewItem();
        _itemNum++;
    }

    private void CallBack_AddTheAttaibuteMode(bool t_IsSucceed, string t_id)
    {
        // On failure a tip is shown and both lists stay unchanged. On success the name last
        // written to the shared request object and the returned ID are appended together, which
        // keeps _AttributeItems and _AttributeItemsID index-aligned.
        if (!t_IsSucceed)
        {
            MsgTipExtends.SendMsgTipCom(this, 20034);
        }
        else
        {
            mPlCModelData._AttributeItems.Add(_plcAttributeMode.PLCAttrName);
            mPlCModelData._AttributeItemsID.Add(t_id);
        }
    }

    /// <summary>
    /// 更新属性dataItem
    /// </summary>
    private void UpdateTheAttributeUI()
    {
        // Resizes the rows first so that every index the loop below writes to exists.
        GetTheAttributeUIToTargetNum(mPlCModelData._AttributeItems.Count);
        for (int _i = 0; _i < mPlCModelData._AttributeItems.Count; _i++)
        {
            _attributeItems[_i].ResetTheAttributeItem(_i, mPlCModelData._AttributeItems[_i], 18, Call_RemoveTheItem);
        }
    }

    /// <summary>
    /// 创建/销毁item，调整item数量到某一个值
    /// </summary>
    private void GetTheAttributeUIToTargetNum(int t_needNum)
    {
        if (_attributeItems == null)
        {
            _attributeItems = new List<PLCAttributeItemChild>(2);
        }
        int t_num = 0;
        if (t_needNum > _attributeItems.Count)
        {
            //增加--清空可复用
            t_num = _attributeItems.Count;
            // Growing keeps the existing rows as they are and only takes the shortfall from the
            // pool, registering each new row with the scroll view.
            for (; t_num < t_needNum; t_num++)
            {
                PLCAttributeItemChild t_item = Singleton<PoolsManager>.Instance.GetObjByInstantiate(_attributePrefab.transform.name, _attributePrefab.transform, _contentRoot)
                    .GetComponent<PLCAttributeItemChild>();
                _attributeItems.Add(t_item);
                t_item.OnInitializedItem();
                _adapScrollViewMgr.Call_AddTheNewItem();
            }
        }
        else
        {
            //删减
            t_num = 0;
            for (; t_num < t_needNum; t_num++)
            {
                //布局
                _attributeItems[t_num].SetTheItemState(true);
            }
            //移除
            t_num = _attributeItems.Count - 1;
            // Surplus rows, including any parked by Call_RemoveTheItem, are deactivated, pooled
            // and removed from the end backwards, with one scroll-view removal each.
            for (; t_num >= t_needNum; t_num--)
            {
                _attributeItems[t_num].SetTheItemState(false);
                Singleton<PoolsManager>.Instance.PushObj(_attributePrefab.transform.name,_attributeItems[t_num].transform);
                _attributeItems.RemoveAt(t_num);
                _adapScrollViewMgr.Call_RemoveTheLastItem();
            }
        }
        // Set in both branches, because this is the count every other method loops over.
        _itemNum = t_needNum;
    }

    /// <summary>
    /// 是否有一个选项全为空
    /// </summary>
    private bool IsAnOptionIsEmpty()
    {
        // An editor with no rows counts as empty, so an entry needs at least one non-empty name
        // before it can be applied.
        if (_itemNum == 0)
        {
            return true;
        }
        for (int _i = 0; _i < _itemNum; _i++)
        {
            if (_attributeItems[_i].GetTheAttributeName().Length == 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Supplies the UIArch architecture that this.GetSystem resolves against in Event_Canfire.
    /// </summary>
    public IArchitecture GetArchitecture()
    {
        return Architecture<UIArch>.Interface;
    }
}
