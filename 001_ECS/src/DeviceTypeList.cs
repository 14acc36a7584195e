/*
 * A drop-down style device picker. Opening it shows the content and builds one DeviceTypeChild per
 * model under the "仓储设备类" key, all sharing the DeviceType label and one toggle group. A pick
 * writes that label and turns this object's toggle off.
 */
using System.Collections.Generic;
using RenderHeads.Media.AVProMovieCapture;
using SyvoZo;
using TMPro;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UI;

public class DeviceTypeList : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI DeviceType;
    [SerializeField]
    GameObject Content;
    [SerializeField]
    Transform parent;
    [SerializeField]
    DeviceTypeChild perfab;
    List<DeviceTypeChild> toggles;
    [SerializeField]
    ToggleGroup group;
    Toggle toggle;
    public void SetData(string deviceName)
    {
        DeviceType.text = deviceName;
    }
    public void OpenList(bool isOn)
    {
        if (isOn)
        {
            Content.Show();
            // Rows are built only on the first open and reused afterwards, so later changes to the
            // model data do not reach them.
            if (toggles == null)
            {
                toggles = new List<DeviceTypeChild>();
                var list = MainInterfaceUI.AnalysisModeEX.modelButtonData["仓储设备类"];
                for (int i = 0; i < list.Count; i++)
                {
                    var perf = Instantiate(perfab, parent);
                    perf.SetData(list[i].modelName, DeviceType, group, OnClick);
                    toggles.Add(perf);
                }
            }
        }
        else
        {
            Content.Hide();
        }
    }

    public void OnClick()
    {
        toggle = GetComponent<Toggle>();
        if( toggle != null)
        {
            toggle.isOn = false;
        }
    }
}   
