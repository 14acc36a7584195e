using MainInterfaceUI;
using System;
using UnityEngine;

/// <summary>
/// Folders built at type initialisation from the working directory; changing the current directory
/// later does not move them.
/// </summary>
public static class GlobalData
{
    #region 路径
    //存储文件相关的文件夹路径
    public static string _DataPath = Environment.CurrentDirectory + "/ProjectDatas/";
    public static string _ScenePath = _DataPath +"Scenes/";
    public static string _UIMenuPath = _DataPath + "UIMenus/";
    public static string _TablePath = Application.streamingAssetsPath + "/Tables/";
    public static string _OperationPath = _DataPath+ "Operations/";

    public static string _CustomModelsPath = _DataPath + "CustomModels/";

    public static string _CameraVideoPath=_DataPath+ "CameraVideo/";
    public static string _ProjectPath = _DataPath+ "Project/";
    public static string currentFilePath;
    #endregion

    public static readonly uint MaxEntity = 1000;

    /// <summary>
    /// Squared horizontal reach within which an edge snap holds (as CenterMatch's 2.5).
    /// </summary>
    public static float EdgeInterfaceCharacteristicDistance = 2.5f;

    //UI比例缩放
    public static Vector3 UICanvasScale=new Vector3(1f, 1f, 1f);

    // token
    public static string Token;
    public static string Loginname;
    public static string userId;
    // 版本
    public static string version = "1.1.1-beta";
    // 产品编号 (the product the login server licenses, as LoginPanel sends it)
    public static string prodid = "zhvr001";
    /// <summary>
    /// Numeric data-format version, separate from the display version string.
    /// </summary>
    public const uint DataVersion = 32;
    public static bool isChanged = false;

    public static string SerUrl;

    /// <summary>
    /// 比较传入版本与当前版本，返回较大的版本
    /// </summary>
    public static string GetMaxVersion(string versionCode)
    {
        if (versionCode == null)
            return version;
        if (versionCode.Equals(version))
            return version;

        string currentVersion = version;
        string tieVersion = version;
        // If the current version has a suffix and the input has none, the input wins only when
        // its numbers are equal or greater.
        if (version.Contains("-"))
        {
            currentVersion = version.Split('-')[0];
            if (versionCode.Contains("-"))
                versionCode = versionCode.Split('-')[0];
            else
                tieVersion = versionCode;
        }

        string[] targetParts = versionCode.Split('.');
        string[] currentParts = currentVersion.Split('.');
        // Compares part by part over the input's length; an input with more parts than the current
        // version throws IndexOutOfRangeException, and a non-numeric part throws FormatException.
        for (int i = 0; i < targetParts.Length; i++)
        {
            if (int.Parse(targetParts[i]) > int.Parse(currentParts[i]))
                return versionCode;
            if (int.Parse(targetParts[i]) < int.Parse(currentParts[i]))
                return version;
        }
        // Equal numeric parts return the current version, unless the input is a plain version
        // and the current one has a suffix.
        return tieVersion;
    }
}
