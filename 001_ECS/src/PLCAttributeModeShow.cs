/*
 * Renders one PLCAttributeModeData read-only, as the equipment name plus one numbered text line
 * per attribute name. Text lines are instantiated from _textPrefab under _contentRoot when more
 * are needed and are never destroyed. A smaller count only hides the surplus lines, which are kept
 * for later reuse. Editor and Delete raise PLCAttributeModelView's static events without passing
 * data, so the view acts on its own current selection.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using SyvoZo;

public class PLCAttributeModeShow : MonoBehaviour
{
    /*设备类型*/
    [SerializeField] private TextMeshProUGUI _equipmentType;

    /*属性数据*/
    private List<TextMeshProUGUI> _attributeItems;
    [SerializeField] private Transform _contentRoot;
    [SerializeField] private TextMeshProUGUI _textPrefab;

    private PLCAttributeModeData mPlCModelData;

    public void SetData(PLCAttributeModeData pLCMode)
    {
        mPlCModelData = pLCMode;
        UpdateTheAttributeUI();
    }
    public void ClearData()
    {
        _equipmentType.text = "";
        GetTheAttributeUIToTargetNum(0);
    }

    public void Editor()
    {
        PLCAttributeModelView.EditorEvent?.Invoke();
    }
    public void Delete()
    {
        PLCAttributeModelView.DeleteDataEvent?.Invoke();
    }

    /// <summary>
    /// 更新属性dataItem
    /// </summary>
    private void UpdateTheAttributeUI()
    {
        //设置设备类型
        _equipmentType.text = mPlCModelData._EquipmentName;
        //设置属性名称
        GetTheAttributeUIToTargetNum(mPlCModelData._AttributeItems.Count);
        for (int _i = 0; _i < mPlCModelData._AttributeItems.Count; _i++)
        {
            // Lines are numbered from one and padded to two digits: index 0 named "Speed" gives
            // "01. Speed", and index 11 starts with "12. ".
            _attributeItems[_i].text = (_i + 1).ToString("D2") + ". " + mPlCModelData._AttributeItems[_i];
        }
    }

    /// <summary>
    /// 创建/销毁item，调整item数量到某一个值
    /// </summary>
    private void GetTheAttributeUIToTargetNum(int t_needNum)
    {
        if (_attributeItems == null)
        {
            _attributeItems = new List<TextMeshProUGUI>(2);
        }
        int t_num = 0;
        // Growing first re-shows every existing line, because an earlier smaller count may have
        // hidden it, then instantiates the shortfall. With 3 existing lines and 5 needed, 3 are
        // shown and 2 are created.
        if (t_needNum > _attributeItems.Count)
        {
            //增加--清空可复用
            for (t_num = 0; t_num < _attributeItems.Count; t_num++)
            {
                _attributeItems[t_num].Show();
            }
            t_num = _attributeItems.Count;
            for (; t_num < t_needNum; t_num++)
            {
                TextMeshProUGUI t_item = Instantiate(_textPrefab, _contentRoot);
                _attributeItems.Add(t_item);
            }
        }
        else
        {
            //删减
            t_num = 0;
            // Shrinking or keeping the same count destroys nothing: the first t_needNum lines are
            // shown and the rest hidden, so ClearData's 0 hides every line.
            for (; t_num < t_needNum; t_num++)
            {
                _attributeItems[t_num].Show();

            }
            t_num = t_needNum;
            for (; t_num < _attributeItems.Count; t_num++)
            {
                _attributeItems[t_num].Hide();
            }
        }
    }
}
