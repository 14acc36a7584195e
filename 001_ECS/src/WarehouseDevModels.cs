/*
 * Registry of device models keyed by RealCode, loaded from a DevInfo.json file under
 * StreamingAssets. The file maps group names to inner maps whose values are each a DevModel JSON
 * string. Loading adds every model that has a RealCode, then replaces each model's child nodes
 * with the registry instances whose PlcCode matches. Lookups by code, name, type, track and alarm
 * state all read this one dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;

public class WarehouseDevModels : MonoBehaviour
{
    private readonly Dictionary<string, DevModel> mDevModels = new();
    private Dictionary<string, Dictionary<string, string>> mDevModelsDir = new();


    /// <summary>
    /// Clears the registry first, so a missing file leaves it empty without raising an error.
    /// </summary>
    protected void OnInit()
    {
        ClearDevs();
        var path = Application.streamingAssetsPath + "\\Configs\\DevInfo.json";
        if (!File.Exists(path))
            return;

        var json = File.ReadAllText(path);
        LoadDev(json);
    }
    
    private void LoadDev(string jsonStr)
    {
        var devsList = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(jsonStr);
        mDevModelsDir = devsList;
        var devs = devsList.SelectMany(map => map.Value,
            (map, deviceInfo) => { return JsonConvert.DeserializeObject<DevModel>(deviceInfo.Value.ToString()); });

        foreach (var dev in devs)
        {
            // Models without a RealCode are dropped, and a repeated RealCode makes Dictionary.Add
            // throw.
            if (dev.RealCode != null) mDevModels.Add(dev.RealCode, dev);
        }

        // Runs only after every model is registered, so children resolve even when they are listed
        // later. A child whose PlcCode has no match becomes null.
        foreach (var mDev in mDevModels.Values)
        {
            mDev.ChildNodes = mDev.ChildNodes.Select(dev => GetDevByPlcCode(dev.PlcCode)).ToList();
        }
    }

    public void UpdateDevModel(int warehouseNum)
    {
        ClearDevs();
        // For example, warehouseNum 2 reads Configs\2\DevInfo.json.
        var path = Application.streamingAssetsPath + $"\\Configs\\{warehouseNum}\\DevInfo.json";
        if (!File.Exists(path))
            return;

        var json = File.ReadAllText(path);
        LoadDev(json);
    }

    public void AddNewDev(DevModel dev)
    {
        if (mDevModels.ContainsKey(dev.RealCode))
        {
            Debug.LogError("添加新设备失败,已经有该设备了");
            return;
        }

        mDevModels.Add(dev.RealCode, dev);
    }

    /// <summary>
    /// Removes every model with that device name; a name with no match removes nothing.
    /// </summary>
    public void RemoveDevsByName(string devName)
    {
        var dev = GetDevsByName(devName);
        if (dev == null)
            return;

        foreach (var trueDev in dev)
        {
            mDevModels.Remove(trueDev.RealCode);
        }
    }

    public void RemoveDev(DevModel dev)
    {
        if (mDevModels.ContainsKey(dev.RealCode))
        {
            mDevModels.Remove(dev.RealCode);
        }
    }

    public void ClearAlarmDev(DevModel devModel)
    {
        devModel.state.Value = DevStatus.运行;
    }


    /// <summary>
    /// A null or empty code logs an error and returns null, and an unknown code also returns null.
    /// </summary>
    public DevModel GetDevByRealCode(string realCode)
    {
        if (string.IsNullOrEmpty(realCode))
        {
            Debug.LogError("设备编号不能是null：" + realCode);
            return null;
        }

        return mDevModels.TryGetValue(realCode, out var dev) ? dev : null;
    }

    public DevModel GetDevByPlcCode(string plcCode)
    {
        return mDevModels.Values.FirstOrDefault(dev => dev.PlcCode == plcCode);
    }

    public List<DevModel> GetDevsByType(int devType)
    {
        return mDevModels.Values.Where(dev => dev.DeviceType == devType).ToList();
    }

    public void ClearDevs()
    {
        mDevModels.Clear();
    }

    private void OnDestroy()
    {
        ClearDevs();
    }

    public List<DevModel> GetDevsByName(string name)
    {
        return mDevModels.Values.Where(dev => dev.DeviceName == name).ToList();
    }

    public List<DevModel> GetCarDevsByTrack(string track, string carType)
    {
        // Matches cars by device name and by the second '-' part of the code: track "3" matches
        // "C-3-1". The split runs only for names that match.
        return mDevModels.Values.Where(dev => dev.DeviceName == carType && dev.RealCode.Split('-')[1] == track).ToList();
    }

    public List<DevModel> GetAllAlarmDevs()
    {
        return mDevModels.Values.Where(dev => dev.state.Value == DevStatus.报警).ToList();
    }

    public List<DevModel> GetAllDevs()
    {
        return mDevModels.Values.ToList();
    }

    /// <summary>
    /// Returns the live dictionary, so any changes callers make also change the registry.
    /// </summary>
    public Dictionary<string, DevModel> GetAllDevsToDictionary()
    {
        return mDevModels;
    }

    public Dictionary<string, Dictionary<string, string>> GetAllDevsDir()
    {
        return mDevModelsDir;
    }
}
