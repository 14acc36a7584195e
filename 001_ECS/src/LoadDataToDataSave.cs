/*
 * Reads and writes JSON settings under the streaming assets UI data folder through
 * LoadSaveJsonData. There are two kinds: a per-user save-path file, and a shared project
 * management list held in DataSave. The instance methods are reached through ins, a lazily created
 * singleton, while the save-path helpers are static.
 */
using MainInterfaceUI;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

public class LoadDataToDataSave 
{
    private static LoadDataToDataSave Instance;
    public static LoadDataToDataSave ins
    {
        get 
        {
            if (Instance == null)
            { 
            Instance = new LoadDataToDataSave();
            }
            return Instance;
        }
    }
    public static string defaultPath = Application.streamingAssetsPath + "/Configs/UIData/";
    private string prjectManage= "PrjectManage";
  
    private LoadDataToDataSave() 
    {
        
    }

    public static string LoadSavePath(string useName) 
    {
        string fileName = "SavePath";
        LoadSaveJsonData.CreateFile(fileName, defaultPath + useName + "/");
        string path = LoadSaveJsonData.LoadJsonFromPath(fileName, defaultPath + useName + "/");
        // A missing or blank save path falls back to a default folder under streaming assets. That
        // folder is created and written back through SaveSavePath, which files it under
        // DataSave.useName's folder.
        if (path == null || path.Trim() == "")
        {
            path = Application.streamingAssetsPath + "/文件存储/";
            LoadSaveJsonData.CreateFile("", path);
            SaveSavePath(path);
        }
        return path?.Trim();
    }
    public static void SaveSavePath(string path)
    {
        string fileName = "SavePath";
        LoadSaveJsonData.WriteJsonFromPath(path?.Trim(), fileName, defaultPath + DataSave.useName + "/");
    }

    /// <summary>
    /// 加载项目管理界面所有信息
    /// </summary>
    public void LoadprojectManagementInterfaceDatas()
    {
        LoadSaveJsonData.CreateFile(prjectManage, defaultPath);
        string json = LoadSaveJsonData.LoadJsonFromPath(prjectManage, defaultPath);
        // A null read leaves the current DataSave list as it is; otherwise the whole list is
        // replaced by the deserialized one.
        if (json != null)
        {
            DataSave.projectManagementInterfaceDatas = (List<ProjectManagementInterfaceData>)JsonConvert.DeserializeObject(json, typeof(List<ProjectManagementInterfaceData>));
        }
    }
    /// <summary>
    /// 保存项目管理界面所有信息
    /// </summary>
    public void SaveprojectManagementInterfaceDatas()
    {
        // The entire list is serialized, so entries removed from
        // DataSave.projectManagementInterfaceDatas disappear from the file as well.
        string json = JsonConvert.SerializeObject(DataSave.projectManagementInterfaceDatas);
        Debug.Log("写入项目管理：" + json);
        LoadSaveJsonData.WriteJsonFromPath(json, prjectManage, defaultPath);
    }
}
