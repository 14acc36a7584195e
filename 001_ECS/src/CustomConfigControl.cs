/*
 * Adds user-defined attributes on top of the base configuration control for the selected equipment
 * type. In edit mode, the add button builds a new attribute item and appends it to the backup
 * configuration list. It also appends a pooled toggle to the toggle list and then clicks that
 * toggle. The new item's ID comes from a counter that is read from the manager on the first add of
 * each edit session. The remove callback deletes the entry at the same index from both lists, so
 * the two lists must stay aligned, and then shifts the later rows up. On save, the counter is
 * written back to the manager only if an add loaded it during the session.
 */
using System.Collections.Generic;
using SyvoZo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 自定义属性的配置
/// </summary>
public class CustomConfigControl : BasicConfigControl
{
    [Header("Editor")]
    public Transform _EditorToggleObj;
    public EditorPageMask _EditorPageMask;

    public Sprite _SaveSprite;
    public Sprite _CancelSprite;

    public Button _AddNewAttributeToggleBtn;

    /// <summary>
    /// Next ID to give an added custom attribute; it only holds a real value while
    /// _customConfigNumLoaded is true.
    /// </summary>
    private uint _customConfigNum;
    /// <summary>
    /// Set by the first add of a session and cleared on entering edit mode and after the counter is
    /// saved.
    /// </summary>
    private bool _customConfigNumLoaded;

    public override void Call_OnInitializedThisPage(EquipPropertiesMgr t_mgr, bool t_editorState)
    {
        base.Call_OnInitializedThisPage(t_mgr, t_editorState);

        // The mask receives its button sprites here, and its own OnInitialized hides it until a
        // toggle opens it.
        _EditorPageMask.OnInitialized(_SaveSprite,_CancelSprite);

        _AddNewAttributeToggleBtn.onClick.AddListener(Event_AddTheNewEditorToggle);
    }

    public override void Call_EnterTheEditor(bool t_IsEditor)
    {
        base.Call_EnterTheEditor(t_IsEditor);

        _AddNewAttributeToggleBtn.gameObject.SetActive(t_IsEditor);

        if (t_IsEditor)
        {
            // Clearing the flag makes the first add of every session read the count from the
            // manager again, instead of going on from a counter left over from an earlier session.
            _customConfigNumLoaded = false;
        }

        // Items in this list are created by GetTheEditorToggle, so each one is a
        // ToggleEditor_Custom and the cast succeeds.
        for (int i = 0; i < _attributeItems.Count; i++)
        {
            (_attributeItems[i] as ToggleEditor_Custom).Call_EnterTheEditorState(t_IsEditor);
        }
    }

    protected override void SaveAllTheAttributeParameter()
    {
        base.SaveAllTheAttributeParameter();


        // The incremented counter is stored so that the next session does not hand out IDs again;
        // e.g. a stored count of 3 and two adds give IDs 3 and 4, and 5 is saved.
        if (_customConfigNumLoaded)
        {
            _equipPropertiesMgr.Call_SetTheCustomConfigsNumOfSelected(_customConfigNum);
            _customConfigNumLoaded = false;
        }
    }

    #region 对编辑器项的新增与移除：
    /// <summary>
    /// Makes the toggle count exactly t_needNum; e.g. with 5 items and a need of 2, the loop runs
    /// for i = 4, 3 and 2, returning three toggles to the pool from the end.
    /// </summary>
    protected override void UpdateTheAttributeItemToNeedNum(int t_needNum)
    {
        if (_attributeItems.Count < t_needNum)
        {
            for (int i = t_needNum - _attributeItems.Count; i > 0; i--)
            {
                var t_item = GetTheEditorToggle(_AttributeRoot);

                _attributeItems.Add(t_item);
            }
        }
        else
        {
            for (int i = _attributeItems.Count - 1; i > t_needNum - 1; i--)
            {
                var t_item = _attributeItems[i];
                Singleton<PoolsManager>.Instance.PushObj(t_item.transform);

                _attributeItems.RemoveAt(i);
            }
        }

        // A need of zero hides the content root, and any other count shows it.
        if (t_needNum == 0)
        {
            ResetActiveOfTheContentRoot(false);
        }
        else
        {
            ResetActiveOfTheContentRoot(true);
        }
    }

    /// <summary>
    /// Takes a pooled copy of the template, keyed by its name, and binds it to the shared page mask
    /// with Event_RemoveTheToggle as its remove callback.
    /// </summary>
    private ToggleEditor_Custom GetTheEditorToggle(Transform t_parent)
    {
        var t_obj = Singleton<PoolsManager>.Instance.GetObjByInstantiate(_EditorToggleObj.name, _EditorToggleObj, t_parent);
        var t_item = t_obj.GetComponent<ToggleEditor_Custom>();

        t_item.OnInitialized();
        t_item.BindTheEditorPageMask(_EditorPageMask, Event_RemoveTheToggle);

        return t_item;
    }

    // 编辑器的事件：
    private void Event_AddTheNewEditorToggle()
    {
        // The first add of an edit session reloads the counter from the selected type; later adds
        // keep counting from the last add.
        if (!_customConfigNumLoaded)
        {
            _customConfigNum = _equipPropertiesMgr.Call_GetTheCustomConfigsNumOfSelected();
            _customConfigNumLoaded = true;
        }
        var t_num = _customConfigNum;

        var t_item = new EquipPropertiesMgr.St_AttributeItem()
        {
            _AttributeName = string.Format("自定义属性{0}", _attributeItems.Count),
            _ID = t_num,
            _BitLevels = new List<EquipPropertiesMgr.BitLevelInfo>(2),
            _WholeDataInfos = new List<EquipPropertiesMgr.DecodeData>(2),
        };

        // 2022.11.06:末位空值是不能删的
        t_item._BitLevels.Add(new EquipPropertiesMgr.BitLevelInfo() { _DecodeData = new List<EquipPropertiesMgr.DecodeData>(2) });

        _configuration_BackUp.Add(t_item);

        // The current count before the add becomes the new item's index, which puts it last in
        // both lists.
        int t_newItemIndex = _attributeItems.Count;
        var t_toggleItem = GetTheEditorToggle(_AttributeRoot);
        var t_pos = _posOffset_Attribute;
        // Rows stack downward one item height per index, starting one height below the offset;
        // e.g. index 2 with a height of 30 gives y = offset.y - 90.
        t_pos.y -= (t_newItemIndex + 1) * _itemSize_Attribute.y;
        t_toggleItem.ResetTheToggleTransform(t_pos, _itemSize_Attribute);
        t_toggleItem.ResetTheTogglePressState(false);
        t_toggleItem.ResetTheToggleTextParameter(t_item._AttributeName, _itemFontSize);
        t_toggleItem.ResetTheToggleClickEvent(t_newItemIndex, Event_AttributeClick);

        _attributeItems.Add(t_toggleItem);

        // Incremented only after the ID has been used, so the next add gets the following number.
        _customConfigNum++;

        // Clicking the new toggle selects it, so its parameters open right away.
        _attributeItems[t_newItemIndex].Event_Click(null);
    }

    /// <summary>
    /// Index refers to the same position in _configuration_BackUp and _attributeItems; always
    /// returns true.
    /// </summary>
    private bool Event_RemoveTheToggle(int t_index, bool _isOn)
    {
        // Removing the selected row clears the selection and hides the decode-data editor and the
        // parameter panel before the lists shrink.
        if (t_index == _currSelectedItemIndex)
        {
            _attributeItems[t_index].ResetTheTogglePressState(false);
            _currSelectedItemIndex = -1;

            _AddDecodeDataItem.gameObject.SetActive(false);
            UpdateTheDecodeDataItemToNeedNum(0);

            _ParameterContentObj.SetActive(false);
            _configuration_BackUp.RemoveAt(t_index);
            Singleton<PoolsManager>.Instance.PushObj(_attributeItems[t_index].transform);

            _attributeItems.RemoveAt(t_index);
        }
        else
        {
            _configuration_BackUp.RemoveAt(t_index);
            Singleton<PoolsManager>.Instance.PushObj(_attributeItems[t_index].transform);

            _attributeItems.RemoveAt(t_index);

            // A selection below the removed row moves up one place to stay on the same item; e.g.
            // selected 3, removed 1, and the selection becomes 2.
            if (t_index < _currSelectedItemIndex)
            {
                _currSelectedItemIndex--;
            }
        }

        // 更新排列位置：
        for (int i = t_index; i < _attributeItems.Count; i++)
        {
            // Each later row moves up one slot and has its click index rebound, because the click
            // callback reports the index it was given.
            var t_pos = _posOffset_Attribute;
            t_pos.y -= (i + 1) * _itemSize_Attribute.y;
            _attributeItems[i].ResetTheToggleTransform(t_pos, _itemSize_Attribute);
            _attributeItems[i].ResetTheToggleClickEvent(i, Event_AttributeClick);
        }

        return true;
    }
    #endregion
}
