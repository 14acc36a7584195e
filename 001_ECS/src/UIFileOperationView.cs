/*
 * Handles the file menu of the editor UI: opening, saving, importing and exporting scene files,
 * creating a new scene, and opening the model-import popups. Before a scene is replaced, the user
 * is offered the save-scene window through ShowSaveSceneWidowCom, and both answers lead into the
 * same follow-up action. Scenes are loaded through the BinaryFileManager singleton, and
 * GlobalData.currentFilePath records the last file read successfully. Every command, message tip
 * and UI system is reached through the UIArch architecture returned by GetArchitecture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SyvoZo;
using UnityEngine;
using UnityEngine.UI;

public class UIFileOperationView : MonoBehaviour, SyvoZo.IController
{
    [SerializeField]
    private Toggle toggle;

    public void OnClickSaveBtn()
    {
        this.SendCommand(new ShowSaveSceneWidowCom());
        toggle.isOn = false;
    }


    public void OnClickOpenBtn()
    {

        // Both paths end in ClickOpenEvent. The first action shows the save window and opens the
        // file after it is confirmed, while the last argument opens the file directly. Either way,
        // the tip numbered 20067 is shown first.
        this.SendMsgTipCom(() => {
            this.SendCommand(new ShowSaveSceneWidowCom() { OnConfirm = ClickOpenEvent});
        }, 20067, null, ClickOpenEvent);

    }

    /// <summary>
    /// 具体的打开文件
    /// </summary>
    public async void SelectFBXFile()
    {
        string selectPath = "";
        // The initial folder is _ScenePath without its last character and with slashes turned into
        // backslashes, so "D:/Scenes/" becomes "D:\Scenes". _ScenePath must therefore be
        // non-empty.
        selectPath = OpenFileByWin32.OpenFile(OpenFileByWin32.EFileType.FBX,
            "选择模型", GlobalData._ScenePath.Remove(GlobalData._ScenePath.Length - 1, 1).Replace('/', '\\'));

        if (string.IsNullOrEmpty(selectPath))
        {
            return;
        }

        //创建模型
        var fbxUI = await this.GetSystem<UISystem>().PushPopWindow<ImportFbxPop>("ImportFbxPop");
        // The popup is entered before Init receives the chosen path.
        fbxUI.OnEnter();

        fbxUI.Init(selectPath);

    }

    public async void OpenFBXGroup()
    {
        var groupView = await this.GetSystem<UISystem>().PushPopWindow<GroupView>("GroupView");
        groupView.OnInit();

    }

    void ClickOpenEvent()
    {
        toggle.isOn = false;
        // The scene folder is created on demand before the browser is shown.
        if (!Directory.Exists(GlobalData._ScenePath))
        {
            Directory.CreateDirectory(GlobalData._ScenePath);
        }

        string _scenesPath = string.Empty;

        _scenesPath = Crosstales.Common.Util.Singleton<Crosstales.FB.FileBrowser>.Instance.OpenSingleFile("zh");

        if (string.IsNullOrEmpty(_scenesPath))
        {
            return;
        }
        // A fresh scene with a random three-digit "未命名" name is created, and the name is published
        // to GlobalConfig.SceneName, before reading. If reading fails, that empty scene stays
        // loaded.
        Singleton<BinaryFileManager>.Instance.CreateTheNewScene(GlobalConfig.SceneName.Value = "未命名" + MathUtil.GetRandomCodeOnlyNum(3));


        if (!Singleton<BinaryFileManager>.Instance.ReadTheScenesDataByBin(_scenesPath))
        {
            // On failure the method returns before currentFilePath is updated, so the previously
            // recorded path is kept.
            this.SendMsgTipCom(20056, ShowStyleEnum.Cover);

            return;
        }

        GlobalData.currentFilePath = _scenesPath;
    }
   
    public void OnClickImportSceneBtn()
    {

        if (GlobalData.isChanged)
        {
            // The save window is only requested here and not awaited, so the import dialog below
            // opens straight after it.
            this.SendCommand(new ShowSaveSceneWidowCom());
        }

        string _scenesPath = string.Empty;

        _scenesPath = OpenFileByWin32.OpenFile(OpenFileByWin32.EFileType.zh, "选择智画文件");

        if (!string.IsNullOrEmpty(_scenesPath))
        {
            var tempName = Path.GetFileName(_scenesPath);
            var path = Path.GetDirectoryName(_scenesPath);
            // The file is copied into the current project's folder under its own file name, and
            // any file there with that name is handled by CopySceneFile.
            var newPath = Path.Combine(GlobalConfig.CurrentProject.ProjectPath, tempName);

            ProjectSystem.CopySceneFile(_scenesPath, newPath);

            this.SendMsgTipCom(async () =>
            {
                // After the tip numbered 20166, the scene data is cleared and the model interface
                // panel is popped.
                Singleton<BinaryFileManager>.Instance.ClearTheSceneDatas();

                this.GetSystem<UISystem>().GetPanel<UIModelInterfacePanel>().Pop();

            }, 20166);
            
        }
        else
        {
            Debug.Log("用户取消了保存");
        }
    }

    public void OnClickExportSceneBtn()
    {
        if (GlobalData.isChanged)
        {
            this.SendCommand(new ShowSaveSceneWidowCom());
        }

        string _creatFilePath;


        _creatFilePath = OpenFileByWin32.SaveFile(OpenFileByWin32.EFileType.zh, "选择保存文件地址");

        if (!string.IsNullOrEmpty(_creatFilePath))
        {
            var foldName = Path.GetFileName( _creatFilePath);
            var foldPath = Path.GetDirectoryName(_creatFilePath);
            // The extension is removed at the last dot, so "D:\out\scene.zh" gives folder "D:\out"
            // and name "scene". The chosen name must contain a dot.
            foldName = foldName.Substring(0, foldName.LastIndexOf("."));
            ProjectSystem.SaveSceneData(foldPath, foldName);

        }
        else
        {
            Debug.Log("用户取消了保存");
        }


    }

    public void OnClickNewBtn()
    {
        toggle.isOn = false;

        this.SendMsgTipCom(() => {
            this.SendCommand(new ShowSaveSceneWidowCom()
            {
                OnConfirm = () => { GlobalData.currentFilePath = ""; Singleton<BinaryFileManager>.Instance.CreateTheNewScene(""); },
                OnCancel = () => { }
            });
        }, 20068, null, () => {
            GlobalData.currentFilePath = "";
            Singleton<BinaryFileManager>.Instance.CreateTheNewScene("");
        });
    }

    public SyvoZo.IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }
}
