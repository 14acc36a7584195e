/*
 * The main screen wires three sliding lists (devices, errors and monitors), a device popup and the
 * camera views. Each Open…View toggle slides its window and, when switched on, reloads the window
 * from GameMode's maps. OnEnterPanel starts the camera and subscribes handlers to InputMgr and to
 * the list events. ClosePanel removes those same handlers, so each entry must be paired with one
 * close to keep a single subscription of each.
 */
using System.Linq;
using UnityEngine;

public class MainPanel : BasePanel
{
    [SerializeField]
    DeviceListVision2 deviceListVision2;

    [SerializeField]
    ErrorListView errorListView;
    Vector3 LookView = Vector3.right + Vector3.up;

    [SerializeField]
    MonitorView monitorView;
    [SerializeField]
    DePopWindow dePopWindow;
    public void OnView(string uid)
    {
        // The uid is the row label, which MonitorView sets to the monitor object's name.
        SyvoZo.CameraMgr.Instance.JumpTarget(GameMode.Instance.GetJianKong(uid).selfObj.transform, LookView, 8f, 0.5f);
    }
    public void OpenDeviceListView(bool isOn)
    {
        deviceListVision2.OnEnterWindow(isOn);
        if (isOn)
        {
            // The device list is rebuilt every time it is switched on.
            deviceListVision2.LoadData(GameMode.Instance.mDevMap.Keys.ToList());
            deviceListVision2.OpenOne();
        }
    }
    public void OpenErrorView(bool isOn)
    {
        errorListView.OnEnterWindow(isOn);
        if (isOn)
        {
            errorListView.SetData(GameMode.Instance.mDeviceMap.Values.ToList());
        }
    }

    public void OpenMonitorView(bool isOn)
    {
        monitorView.OnEnterWindow(isOn);
        if (isOn)
        {
            monitorView.SetData(GameMode.Instance.mJianKongMap.Values.ToList());
        }
    }

    /// <summary>
    /// These toggle handlers act only when switched on; the off event is ignored.
    /// </summary>
    public void OnClick45(bool isOn)
    {
        if (isOn) SyvoZo.CameraMgr.Instance.SetPerspective_45(0.5f);
    }
    public void OnClick90(bool isOn)
    {
        if (isOn) SyvoZo.CameraMgr.Instance.SetOrthogonal_90(0.5f);
    }

    public override void OnEnterPanel()
    {
        base.OnEnterPanel();
        SyvoZo.CameraMgr.Instance.Run();
        SyvoZo.CameraMgr.Instance.SetPerspective_45(0.5f);
        // InputMgr's single-click event passes a device name straight into the popup's SetData.
        SyvoZo.InputMgr.Intance.OnOneClickEvent += dePopWindow.SetData;

        // Clicks on device-list rows are forwarded to InputMgr.OnClick.
        deviceListVision2.OnClick += SyvoZo.InputMgr.Intance.OnClick;
        monitorView.OnClick += OnView;
    }
    public override void ClosePanel()
    {
        base.ClosePanel();
        SyvoZo.InputMgr.Intance.OnOneClickEvent -= dePopWindow.SetData;

        deviceListVision2.OnClick -= SyvoZo.InputMgr.Intance.OnClick;
        monitorView.OnClick -= OnView;
    }
    public void DevTag(bool isOn)
    {
        if (!isOn)
        {
            GameMode.Instance.HideTag();
        }
        else
            GameMode.Instance.OpenTag();

    }
    public void MonTag(bool isOn)
    {
        if (!isOn)
        {
            GameMode.Instance.HideMonTag();

        }
        else
            GameMode.Instance.ShowMonTag();
    }
}
