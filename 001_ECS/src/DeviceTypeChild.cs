/*
 * A device row: when its toggle turns on, it writes its name into a shared label and runs a
 * callback.
 */
using System;
using RenderHeads.Media.AVProMovieCapture;
using TMPro;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UI;

public class DeviceTypeChild : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI deviceName;
    TextMeshProUGUI TargetText;
    [SerializeField]
    Toggle toggle;

    Action OnFun;
    public void SetData(string name, TextMeshProUGUI target,ToggleGroup group, Action fun)
    {
        deviceName.text = name;
        TargetText = target;
        toggle.group = group;
        OnFun = fun;
        toggle.onValueChanged.RemoveAllListeners();
        
        // isOn is set before the new listener is added, so a row that matches the current label
        // starts on without running the callback.
        if(deviceName.text == target.text)
        {
            toggle.isOn=true;
        }
        
       
        toggle.onValueChanged.AddListener((isOn) =>
        {
            if (isOn)
            {
                if(TargetText != null)
                {
                    TargetText.text = deviceName.text;
                    OnFun();
                }
            }
        });
    }
}
