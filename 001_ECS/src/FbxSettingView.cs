/*
 * Pop-up for one FBX model entry. It shows the entry's icon and lets the user pick a group from
 * those already used in FBXModelSystem, choose a new icon file, or delete the model. Confirm and
 * delete both call FBXModelSystem, show a tip by message id, and send
 * ReloadModelSelectScrollViewCom so the model list is rebuilt. The icon picked in SelectIcon stays
 * in iconPath until OnConfirm passes it to ChangeData.
 */
using SyvoZo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MainInterfaceUI;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

/// <summary>
/// FBX组合框选择设置
/// </summary>
public class FbxSettingView : AbstractPopWindow
{
    [SerializeField] private TMPro.TMP_Dropdown groupChose;
    private ModelButtonData mCurrentData;
    [SerializeField] private PopWindow popWindow;
    [SerializeField] private RawImage rawImage;
    private string iconPath;

    public void Init(ModelButtonData modelButtonData)
    {
        iconPath = modelButtonData.iconPath;
        if (string.IsNullOrEmpty(iconPath))
        {
            rawImage.Hide();
        }
        else
        {
            // The image file is read into a Base64 string and then decoded back into bytes for the
            // texture.
            rawImage.texture = GetTextureByString(SetImageToString(iconPath));
            rawImage.Show();
        }

        popWindow.OnEnter();
        mCurrentData = modelButtonData;
        groupChose.ClearOptions();
        //从列表中，选择不同的组。
        List<string> itemData = FBXModelSystem.FBXModelListData.Select(model => model.subClass).Distinct().ToList();

        // Group names are the distinct subClass values of the loaded models; the ungrouped entry
        // 未分组 goes in at index 0 only when no model already uses it.
        if (!itemData.Contains("未分组"))
        {
            itemData.Insert(0, "未分组");
        }

        groupChose.AddOptions(itemData);
        // The dropdown is set to the position of this model's group in that list.
        groupChose.value = itemData.IndexOf(modelButtonData.subClass);
    }

    public void OnClickDelete()
    {
        // Delete does not run directly; it is handed over as the callback with tip id 20155.
        this.SendMsgTipCom(
            () =>
            {
                Delete();
            }, 20155
        );
    }

    public void Delete()
    {
        if (FBXModelSystem.DeleteModel(mCurrentData))
        {
            this.SendMsgTipCom(20156);
        }
        else
        {
            //删除失败
            this.SendMsgTipCom(20154);
        }

        popWindow.OnExit();
        //刷新 FBX资产
        this.SendCommand(new ComsAPI.ReloadModelSelectScrollViewCom());
    }

    public void Close()
    {
        popWindow.OnExit();
    }

    public void OnConfirm()
    {
        if (mCurrentData != null)
        {
            // ChangeData gets the selected option's text as the group, plus the current iconPath;
            // its result decides which tip id is shown.
            if (FBXModelSystem.ChangeData(mCurrentData.ID, groupChose.options[groupChose.value].text, iconPath))
            {
                this.SendMsgTipCom(20157);
            }
            else
            {
                this.SendMsgTipCom(20158);
            }
        }

        //刷新 FBX资产
        this.SendCommand(new ComsAPI.ReloadModelSelectScrollViewCom());
        popWindow.OnExit();
    }


    public void SelectIcon()
    {
        string path = "";

      // The starting folder is _ScenePath with its last character removed and slashes turned into
      // backslashes, e.g. D:/Scenes/ becomes D:\Scenes.
      path = OpenFileByWin32.OpenFile(OpenFileByWin32.EFileType.Texture,
            "选择图片",GlobalData._ScenePath.Remove(GlobalData
                ._ScenePath.Length-1,1).Replace('/','\\'));

      // An empty path leaves the current icon as it was.
      if (string.IsNullOrEmpty(path)) return;

      iconPath = path;
      rawImage.texture = GetTextureByString(SetImageToString(path));
      rawImage.Show();
    }
    
    Texture2D GetTextureByString(string textureStr)
    {
        // The 1x1 size is only a placeholder; LoadImage resizes the texture to the decoded image.
        var texture = new Texture2D(1, 1);
        byte[] bteTempTexture = Convert.FromBase64String(textureStr);
        texture.LoadImage(bteTempTexture);
        texture.Apply();
        return texture;
    }


    string SetImageToString(string imgPath)
    {
        // A missing file gives an empty string instead of an exception.
        if (!File.Exists(imgPath))
        {
            return "";
        }
        
        // The whole file is read in a single Read call into a buffer the size of the file.
        FileStream fs = new FileStream(imgPath, FileMode.Open, FileAccess.Read);
        byte[] buffer = new byte[fs.Length];
        fs.Read(buffer, 0, buffer.Length);
        fs.Close();
        return Convert.ToBase64String(buffer);
    }


    public IArchitecture GetArchitecture() => UIArch.Interface;
}
