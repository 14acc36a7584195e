/*
 * Lists devices as pooled rows inside a sliding PopWindow. SetData reuses existing ErrorCell rows,
 * creates new rows from the prefab only when the list grows, and hides any surplus, so the pool
 * never shrinks. The open and close methods fall back to a PopWindow on the same object when none
 * is assigned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ErrorListView : MonoBehaviour
{
    [SerializeField]
    private Transform content;
    [SerializeField]
    private GameObject prefab;
    private List<ErrorCell> errorCells;
    [SerializeField]
    private PopWindow popWindow;
    /// <summary>
    /// 更新列表
    /// </summary>
    public void SetData(List<Device> devlist)
    {
        // Created lazily on the first SetData call.
        if (errorCells == null) errorCells = new List<ErrorCell>();

        // Extra cells from a longer previous list are hidden rather than removed, so they
        // can be reused later.
        for (int i = 0; i < devlist.Count; i++)
        {
            if (i < errorCells.Count)
            {
                errorCells[i].gameObject.SetActive(true);
                // The index is zero-based, so the first row shows "00".
                errorCells[i].SetData(i, devlist[i].mBaseModel.selfObj.name);
            }
            else
            {
                // The prefab must carry an ErrorCell component for this row to be filled.
                ErrorCell errorCell = GameObject.Instantiate(prefab, content).GetComponent<ErrorCell>();
                errorCell.SetData(i, devlist[i].mBaseModel.selfObj.name);
                errorCells.Add(errorCell);
            }
        }
        // Example: with a pool of 5 and a list of 3, rows 3 and 4 are hidden.
        for (int i = devlist.Count; i < errorCells.Count; i++)
        {
            errorCells[i].gameObject.SetActive(false);
        }
    }
    public void OnEnterWindow(bool isOn)
    {
        if (isOn)
        {
            popWindow.OpenWindow();
            return;
        }
        popWindow.CloseWindow();
    }
    public void OpenView()
    {
        if (popWindow == null)
        {
            popWindow = GetComponent<PopWindow>();
        }
        popWindow.OpenWindow();
    }
    public void CloseView()
    {
        if (popWindow == null)
        {
            popWindow = GetComponent<PopWindow>();
        }
        popWindow.CloseWindow();
    }
}
