/*
 * A popup for importing a model file into the custom catalogue held by FBXModelSystem. Init resets
 * the form for a given source path, loading the catalogue first if needed and filling the group
 * dropdown from the rows' subClass values. The unit toggle handlers set the import scale, and
 * SelectIcon picks and previews an icon. Comfirm validates the form, registers the model through
 * AddModel, copies the model and icon files to the names AddModel returns, then closes and asks
 * the model scroll view to reload.
 */
using ComsAPI;
using MainInterfaceUI;
using SyvoZo;
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;


public class ImportFbxPop : AbstractPopWindow, IController
{

    /// <summary>
    /// Comfirm checks the mode flags in the order isAddNewGroup, isSelectGroup, isDefaultGroup, and
    /// the first true one decides which group the model joins.
    /// </summary>
    private bool isDefaultGroup = true;
    [SerializeField]
    TMP_InputField modelName;
    [SerializeField]
    PopWindow popWindow;
    [SerializeField]
    TMP_Dropdown groupChose;
    [SerializeField]
    GameObject SelectGroup;
    [SerializeField]
    GameObject AddGroup;
    [SerializeField]
    TMP_InputField groupInput;
    [SerializeField]
    Toggle defaultGroupToggle;
    [SerializeField]
    Transform content;
    [SerializeField]
    RawImage rawImage;
    [SerializeField]
    UnityEngine.UI.Toggle mTog;
    string filePath;
    string imgPath;
    bool isAddNewGroup;
    bool isSelectGroup;
    /// <summary>
    /// The factor stored with the model: 1, 0.01 or 0.001, as set by ChangeM, ChangeCM and
    /// ChangeMM.
    /// </summary>
    float scale = 1;
    #region 绑定事件
    public void ChangeM(bool isOn)
    {
        // Only the turned-on event sets scale, so the off event of the toggle being left cannot
        // overwrite the new value.
        if (isOn)
        {
            scale = 1;
        }
    }
    public void ChangeMM(bool isOn)
    {
        if (isOn)
        {
            scale = 0.001f;
        }
    }
    public void ChangeCM(bool isOn)
    {
        if (isOn)
        {
            scale = 0.01f;
        }
    }
    #endregion

    public void Init(string filePath = "")
    {
        if (!FBXModelSystem.isInit)
        {
            FBXModelSystem.OnInit();
        }
        // Scale is reset to the ChangeMM value each time the popup opens.
        scale = 0.001f;
        mTog.isOn = true;
        popWindow.OnEnter();
        modelName.text = "";
        rawImage.Hide();
        groupChose.ClearOptions();
        // The list holds one entry per row, not per group. 未分组 is put first when no row has it, so
        // dropdown index 0 exists for the default group.
        var list = FBXModelSystem.FBXModelListData.Select(x => x.subClass).ToList();
        if (!list.Contains("未分组"))
        {
            list.Insert(0, "未分组");
        }
        groupChose.AddOptions(list);
        groupChose.value = 0;
        groupInput.text = "";
        defaultGroupToggle.isOn = true;
        // The source path is kept for Comfirm, which refuses to import when it is empty.
        this.filePath = filePath;
        imgPath = "";
    }

    #region 点击事件
    //选择图标
    public void SelectIcon()
    {
        string filePath = "";
        // [..^1] drops the last character of the scene path, and slashes become backslashes for
        // the dialog's start folder. An empty result leaves the current icon unchanged.
        filePath = OpenFileByWin32.OpenFile(OpenFileByWin32.EFileType.Texture, "选择图片", GlobalData._ScenePath[..^1].Replace('/', '\\'));
        if (string.IsNullOrEmpty(filePath))
        {
            return;
        }
        imgPath = filePath;
        // The file bytes go through Base64 and back before the texture loads them.
        rawImage.texture = GetTextureByString(SetImageToString(filePath));
        rawImage.Show();
    }

    //确定导入
    public void Comfirm()
    {
        if (isAddNewGroup)
        {
            // In this mode the typed group must be non-empty and must not already be used by any
            // row.
            string group = groupInput.text;
            if (string.IsNullOrEmpty(modelName.text))
            {
                this.SendMsgTipCom(20069, ShowStyleEnum.Center);
                return;
            }
            if (string.IsNullOrEmpty(group))
            {
                this.SendMsgTipCom(20070, ShowStyleEnum.Center);
                return;
            }
            if (FBXModelSystem.FBXModelListData.Select(x => x.subClass).ToList().Contains(group))
            {
                this.SendMsgTipCom(20071, ShowStyleEnum.Center);
                return;
            }
            if (string.IsNullOrEmpty(filePath))
            {
                this.SendMsgTipCom(20072, ShowStyleEnum.Center);
                return;
            }
            // GetGroupCount is read before the add, so the new group gets the next index. With
            // three existing groups it gets 3 and sorts after them.
            var flag = FBXModelSystem.AddModel(new ModelButtonData { subClass = group, modelName = this.modelName.text, modePath = filePath, iconPath = imgPath, groupIndex = FBXModelSystem.GetGroupCount(),scale = this.scale }, out var savedPath, out var iconPath);
            if (flag)
            {
                this.SendMsgTipCom(20073, ShowStyleEnum.Center);
                // AddModel has already saved the CSV. The files are copied afterwards under the
                // unique names it returned: savedPath is relative to the models folder and
                // iconPath is a full path.
                FileUtil.CopyFile(filePath, GlobalData._CustomModelsPath + savedPath);
                if (!string.IsNullOrEmpty(iconPath))
                {
                    FileUtil.CopyFile(imgPath, iconPath);
                }
                ClosePop();
                this.SendCommand<ReloadModelSelectScrollViewCom>();
            }
            else
            {
                this.SendMsgTipCom(20074, ShowStyleEnum.Center);
            }
            return;
        }
        if (isSelectGroup)
        {
            if (string.IsNullOrEmpty(modelName.text))
            {
                this.SendMsgTipCom(20069, ShowStyleEnum.Center);
                return;
            }
            if (string.IsNullOrEmpty(filePath))
            {
                this.SendMsgTipCom(20072, ShowStyleEnum.Center);
                return;
            }
            // groupIndex is set to the dropdown position, so the group order follows the dropdown
            // order.
            if (FBXModelSystem.AddModel(new ModelButtonData { subClass = groupChose.options[groupChose.value].text, modelName = modelName.text, modePath = filePath, iconPath = imgPath, groupIndex = groupChose.value,scale = this.scale }, out var savedPath, out var iconPath))
            {
                this.SendMsgTipCom(20073, ShowStyleEnum.Center);
                FileUtil.CopyFile(filePath, GlobalData._CustomModelsPath + savedPath);
                if (!string.IsNullOrEmpty(iconPath))
                {
                    FileUtil.CopyFile(imgPath, iconPath);
                }
                ClosePop();
                this.SendCommand<ReloadModelSelectScrollViewCom>();
            }
            else
            {
                this.SendMsgTipCom(20074, ShowStyleEnum.Center);
            }
            return;
        }
        if (isDefaultGroup)
        {
            string group = "未分组";
            if (string.IsNullOrEmpty(modelName.text))
            {
                this.SendMsgTipCom(20069, ShowStyleEnum.Center);
                return;
            }
            if (string.IsNullOrEmpty(filePath))
            {
                this.SendMsgTipCom(20072, ShowStyleEnum.Center);
                return;
            }
            // The default group is 未分组 with index 0, matching the placeholder row that AddGroup
            // creates.
            if (FBXModelSystem.AddModel(new ModelButtonData { subClass = group, modelName = modelName.text, modePath = filePath, iconPath = imgPath, groupIndex = 0 ,scale = this.scale}, out var savedPath, out var iconPath))
            {
                this.SendMsgTipCom(20073, ShowStyleEnum.Center);
                FileUtil.CopyFile(filePath, GlobalData._CustomModelsPath + savedPath);
                if (!string.IsNullOrEmpty(iconPath))
                {
                    FileUtil.CopyFile(imgPath, iconPath);
                }
                ClosePop();
                this.SendCommand<ReloadModelSelectScrollViewCom>();
            }
            else
            {
                this.SendMsgTipCom(20074, ShowStyleEnum.Center);
            }
            return;
        }
    }
    #endregion

    /// <summary>
    /// 转为图片
    /// </summary>
    /// <param name="textureStr"></param>
    /// <returns></returns>
    Texture2D GetTextureByString(string textureStr)
    {
        // The 1×1 size is only a start; LoadImage resizes the texture to the decoded PNG or JPG.
        Texture2D tex2D = new Texture2D(1, 1);
        byte[] bytes = Convert.FromBase64String(textureStr);
        tex2D.LoadImage(bytes);
        tex2D.Apply();
        return tex2D;
    }
    //图片转为BASE64字符
    string SetImageToString(string imgPath)
    {
        if (!File.Exists(imgPath))
        {
            return "";
        }
        // Reads the whole file into a buffer of the file's length. A missing file gives an empty
        // string instead.
        FileStream fs = new FileStream(imgPath, FileMode.Open);
        byte[] bt = new byte[fs.Length];
        fs.Read(bt, 0, bt.Length);
        fs.Close();
        return Convert.ToBase64String(bt);
    }


    public void ClosePop()
    {
        popWindow.OnExit();
    }

    public IArchitecture GetArchitecture()
    {
        // Commands and message tips sent from this popup go through the UIArch architecture.
        return Architecture<UIArch>.Interface;
    }
}
