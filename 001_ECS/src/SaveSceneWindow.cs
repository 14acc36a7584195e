/*
 * A save-scene dialog with two modes chosen by toggles. Cover saves the current scene under its
 * name, and if the name differs, first removes the old file. New saves a fresh scene whose name
 * must be non-empty and not already used by a .zh file in the project folder. A successful confirm
 * shows tip 20006, runs the caller's onConfirm and raises SaveTheProjectByFileName with the name.
 * Any rejection shows errorMsgObj and keeps the window open. OpenWindow always starts in Cover
 * mode with the current scene name.
 */
using System.IO;
using ComsAPI;
using SyvoZo;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SaveSceneWindow : MonoSingleton<SaveSceneWindow>, IController, ICanGetUtility
{
    [SerializeField]
    private TMP_InputField nameInput;
    [SerializeField]
    private Button cancelBtn;
    [SerializeField]
    private Button confirmBtn;
    [SerializeField]
    private Toggle coverTog;
    [SerializeField]
    private Toggle newTog;
    [SerializeField]
    private GameObject errorMsgObj;

    public UnityEvent onConfirm;
    public UnityEvent onCancel;
    public enum SaveSceneType
    {
        New,
        Cover,
    }

    /// <summary>
    /// Cover matches the mode that OpenWindow forces on.
    /// </summary>
    private SaveSceneType _saveSceneType = SaveSceneType.Cover;

    [SerializeField] private CanvasGroup canvasGroup;

    private void Awake()
    {
        // Only a toggle being switched on reacts; off events are filtered out.
        coverTog.OnValueChangedAsObservable().Where(isOn => isOn)
            .Subscribe(_ =>
            {
                // Cover mode refills the name field with GlobalConfig.SceneName and locks it.
                nameInput.text = GlobalConfig.SceneName.Value;
                nameInput.interactable = false;
                _saveSceneType = SaveSceneType.Cover;
            })
            .AddTo(this);

        newTog.OnValueChangedAsObservable().Where(isOn => isOn)
            .Subscribe(_ =>
            {
                // New mode unlocks and clears the field, so confirm is rejected until a name is
                // typed.
                nameInput.interactable = true;
                nameInput.text = "";
                _saveSceneType = SaveSceneType.New;
            })
            .AddTo(this);

        if (confirmBtn != null)
        {
            confirmBtn.onClick.AddListener(OnClickConfirmBtn);
        }

        if (cancelBtn != null)
        {
            cancelBtn.onClick.AddListener(OnClickCancelBtn);
        }

        // Shows the error marker as soon as editing ends with an empty name, before confirm is
        // pressed.
        nameInput.onEndEdit.AddListener((_) =>
        {
                errorMsgObj.SetActive(string.IsNullOrEmpty(nameInput.text));
        });
    }

    /// <summary>
    /// 打开窗口
    /// </summary>
    /// <param name="onConfirm">点击确认后回调</param>
    /// <param name="onCancel">点击取消后回调</param>
    public void OpenWindow(UnityAction onConfirm, UnityAction onCancel)
    {
        this.onConfirm.RemoveAllListeners();
        if (onConfirm != null)
        {
            this.onConfirm.AddListener(onConfirm);
        }

        this.onCancel.RemoveAllListeners();
        if (onCancel != null)
        {
            this.onCancel.AddListener(onCancel);
        }

        // Setting isOn to a value it already has does not raise OnValueChanged, so the name is
        // written here directly. When the cover toggle is off, turning it on runs the Cover
        // handler, which also locks the field.
        nameInput.text = GlobalConfig.SceneName.Value;
        if (!coverTog.isOn)
        {
            coverTog.isOn = true;
        }

        canvasGroup.alpha = 1;
        canvasGroup.blocksRaycasts = true;
    }



    private void OnClickCancelBtn()
    {
        CloseWindow();
        // The caller's cancel callback runs after the window is already hidden.
        onCancel?.Invoke();

    }

    private void OnClickConfirmBtn()
    {
        // In New mode, each rejection (empty name, an existing <name>.zh in the project folder, or
        // a failed save) shows errorMsgObj, which the final check uses to keep the window open.
        if (_saveSceneType == SaveSceneType.New)
        {
            if (string.IsNullOrEmpty(nameInput.text))
            {
                errorMsgObj.Show();
            }
            else if (File.Exists(GlobalConfig.CurrentProject.ProjectPath + "/" + nameInput.text + ".zh"))
            {
                errorMsgObj.Show();

            }
            else
            {
                if (!ProjectSystem.SaveSceneData(GlobalConfig.CurrentProject.ProjectPath, nameInput.text))
                {
                    errorMsgObj.Show();

                }
                else
                {
                        errorMsgObj.Hide();
                        this.SendMsgTipCom(20006);
                        onConfirm.Invoke();
                    // New mode does not send SetGlobalSceneNameCom, so GlobalConfig.SceneName is
                    // not set to the new name here.
                    Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.SaveTheProjectByFileName, nameInput.text);

                }


            }
        }
        else
        {
            if (string.IsNullOrEmpty(nameInput.text))
            {
                errorMsgObj.Show();
            }
            else
            {

                // Renaming in overwrite mode deletes the old scene file before saving under the
                // new name.
                if (nameInput.text != GlobalConfig.SceneName.Value)
                {
                    // Path of the previous file: for example, project path P and old name A give
                    // P/A.zh, while the save below writes under the typed name.
                    var pathFileName = Path.Combine(GlobalConfig.CurrentProject.ProjectPath,GlobalConfig.SceneName.Value + ".zh");
                    Singleton<OperationHistoryMgr>.Instance.RemoveTheTargetFile(pathFileName);
                }
                var hasSave = false;

                if (string.IsNullOrEmpty(GlobalData.currentFilePath))
                {
                   hasSave =  ProjectSystem.SaveSceneData(GlobalConfig.CurrentProject.ProjectPath,nameInput.text);
                }
                else
                {
                   hasSave =  ProjectSystem.SaveSceneData(GlobalConfig.CurrentProject.ProjectPath, nameInput.text);
                }


                if (!hasSave)
                {
                    errorMsgObj.Show();
                }
                else
                {
                        errorMsgObj.Hide();
                        this.SendMsgTipCom(20006);
                        onConfirm.Invoke();
                        // Only Cover mode records the saved name as the current scene name.
                        this.SendCommand(new SetGlobalSceneNameCom(nameInput.text));
                    Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.SaveTheProjectByFileName, nameInput.text);

                }
            }
        }

        // errorMsgObj doubles as the success flag: the window closes only if no branch above
        // showed it.
        if (!errorMsgObj.activeSelf)
        {
            CloseWindow();
        }
    }

    private void CloseWindow()
    {
        canvasGroup.alpha = 0;
        canvasGroup.blocksRaycasts = false;
        // Hiding the error marker here means the next open starts without a leftover error.
        errorMsgObj.Hide();
    }



    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }
}
