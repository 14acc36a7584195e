/*
 * Lists monitors inside a sliding PopWindow and re-raises each row's click as its own OnClick
 * event, carrying the row's name. SetData rebuilds the list from scratch each time: it destroys
 * the old rows and creates one row per monitor from the prefab. Open and close fall back to a
 * PopWindow on the same object when none is assigned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MonitorView : MonoBehaviour
{
    [SerializeField]
    private Transform content;
    [SerializeField]
    private GameObject prefab;
    [SerializeField]
    private PopWindow popWindow;
    private List<MonitorChild> monitorChildren;

    public delegate void OnClickChildButton(string uid);

    public event OnClickChildButton OnClick;

    public void ChildOnClick(string uid)
    {
        // With no subscribers, the click is dropped.
        OnClick?.Invoke(uid);
    }
    /// <summary>
    /// 更新
    /// </summary>
    public void SetData(List<BaseModel> monitors)
    {

        if (monitorChildren != null)
        {
            foreach (var oldChild in monitorChildren)
            {
                // Unity's Destroy takes effect at the end of the frame, so the old rows remain
                // until then.
                Destroy(oldChild.gameObject);
            }
        }
        monitorChildren = new List<MonitorChild>();
        foreach (var monitor in monitors)
        {
            MonitorChild monitorChild = GameObject.Instantiate(prefab, content).GetComponent<MonitorChild>();
            // Each row reports the monitor object's name, which MainPanel.OnView uses as the uid.
            monitorChild.SetData(monitor.selfObj.name, ChildOnClick);
            monitorChildren.Add(monitorChild);
        }

    }

    public void OnEnterWindow(bool isOn)
    {
        if (isOn)
        {
            OpenView();
            return;
        }
        CloseView();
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
