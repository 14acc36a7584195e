/*
 * On entry, fills the device list with the keys of mDevMap and asks the list to open one entry.
 */
using System.Linq;
using UnityEngine;

public class DevPanel : BasePanel
{
    [SerializeField]
    DeviceListVision2 deviceListVision2;
    public override void OnEnterPanel()
    {
        base.OnEnterPanel();
        deviceListVision2.LoadData(GameMode.Instance.mDevMap.Keys.ToList());
        deviceListVision2.OpenOne();
    }
}
