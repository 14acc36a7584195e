/*
 * Lays out one scroller row of pallet toggles. SetData shows one child for each entry in the row
 * and hides the rest, then adds the cell's SetIntractable to a list owned by the scroller
 * controller, so the controller can lock or unlock every bound cell at once. Disabling the cell
 * switches all its toggles off.
 */
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using SyvoZo;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

////<summary>
///料盘选择列表
///</summary>
public class PalletCellView : EnhancedScrollerCellView, IController
{
    [SerializeField]
    private List<PalletCellChild> palletCellChildren = new();

    public IArchitecture GetArchitecture()
    {
        return Architecture<UIArch>.Interface;
    }

    private void OnDisable()
    {
        foreach (var child in palletCellChildren)
        {
            child.GetComponent<Toggle>().isOn = false;
        }

        if (refDelegate != null)
        {
            refDelegate.Remove((a) => { SetIntractable(a); });
        }
    }


    private List<System.Action<bool>> refDelegate = new List<System.Action<bool>>();

    /// <summary>
    /// Fills one row: a child per pallet, children past the row's pallets hidden. The cell's
    /// SetIntractable joins the controller's list, so the whole list is locked at once.
    /// </summary>
    public void SetData(List<PalletCellData> datas, SpriteAtlas spriteAtlas, ToggleGroup toggleGroup,
        string currentName, System.Action<string> choseName, List<System.Action<bool>> bools)
    {
        for (int i = 0; i < palletCellChildren.Count; i++)
        {
            // A row with three pallets and five children shows children 0 to 2 and hides 3 and 4,
            // so leftovers from a reused cell never show.
            if (i < datas.Count)
            {
                palletCellChildren[i].gameObject.Show();
                palletCellChildren[i].SetData(datas[i], spriteAtlas, toggleGroup, currentName, choseName);
            }
            else
            {
                palletCellChildren[i].gameObject.Hide();
            }
        }

        refDelegate = bools;
        // Method-group delegates on the same instance compare equal, so a reused cell is added
        // once however often it is rebound.
        if (!bools.Contains(SetIntractable)) bools.Add(SetIntractable);
    }

    public void SetIntractable(bool isEnable)
    {
        foreach (var child in palletCellChildren)
        {
            child.GetComponent<Toggle>().interactable = isEnable;
        }
    }
}
