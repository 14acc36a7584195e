/*
 * Shows one scene slot of a grid row: a name capped to a fixed width, the change time, and a
 * thumbnail downloaded from the scene's ImagePath. UpdateUI hides the slot for a null scene, and
 * otherwise binds the scene along with the enter and delete callbacks the buttons invoke. An
 * inline editor renames the scene through ProjectSystem. A downloaded sprite is held only by
 * mThumbnail, and ReleaseThumbnail destroys whatever it holds unless that is the prefab's default.
 */
using System.Collections;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using System;
using SyvoZo;
using UnityEngine.EventSystems;
using UnityEngine.Networking;

/// <summary>
/// 场景管理单元视图
/// </summary>
public class SceneRowCellView : MonoBehaviour,IController
{
    [SerializeField] Image mThumbnail;
    private Coroutine _loadImageCoroutine;
    private Sprite mDefaultSprite;
    [SerializeField] TextMeshProUGUI mNameTxt;
    private ContentSizeFitter mNameTxtSizeFitter;
    [SerializeField] TextMeshProUGUI mEditorTimeTxt;
    [SerializeField] TMP_InputField mChangeNameInput;
    [SerializeField] Transform mChangeNameEditor;
    [SerializeField] Transform mTargetEditor;
    
    /// <summary>
    /// Scene bound by the last UpdateUI; null for an empty slot.
    /// </summary>
    private SceneData mCurModel;
    private Action<SceneData> mOnEnterSceneCallback;
    private Action<SceneData> mOnDelCallback;

    private void Awake()
    {
        mDefaultSprite = mThumbnail.sprite;
        mNameTxtSizeFitter = mNameTxt.GetComponent<ContentSizeFitter>();
    }

    public void UpdateUI(
        SceneData sceneData,
        Action<SceneData> onEnterSceneCallback,
        Action<SceneData> onDelCallback)
    {
        mCurModel = sceneData;
        // A null scene hides the slot and leaves the previous callbacks in place.
        if (sceneData == null)
        {
            gameObject.Hide();
            return;
        }
        
        gameObject.Show();
        mOnEnterSceneCallback = onEnterSceneCallback;
        mOnDelCallback = onDelCallback;

        mNameTxt.Set_Tooltip(sceneData.GetSceneName());
        ApplyNameMaxWidth();
        mChangeNameEditor.Hide();
        mTargetEditor.Hide();

        // A download starts for every non-null scene, whatever ImagePath holds; a failed download
        // falls back to the default sprite.
        _loadImageCoroutine = StartCoroutine(LoadRemoteImage(sceneData.ImagePath));
        mEditorTimeTxt.text = sceneData.ChangeTime.ToString("G");
    }

    /// <summary>
    /// 给名字处理最大宽度显示
    /// </summary>
    void ApplyNameMaxWidth()
    {
        // The fitter is re-enabled and wrapping is turned off so preferredWidth measures the name
        // on one line. ForceMeshUpdate makes that measurement reflect the text just set.
        if (mNameTxtSizeFitter != null)
        {
            mNameTxtSizeFitter.enabled = true;
        }
        mNameTxt.enableWordWrapping = false;
        mNameTxt.ForceMeshUpdate();
        // A name wider than 265 units gets a fixed 265-unit width with wrapping, and the fitter is
        // turned off so it does not resize the rect back.
        if(mNameTxt.preferredWidth >  265f)
        {
            if (mNameTxtSizeFitter != null)
            {
                mNameTxtSizeFitter.enabled = false;
            }
            mNameTxt.enableWordWrapping = true;
            mNameTxt.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 265f );
        }
    }

    /// <summary>
    /// 名字修改按钮点击
    /// </summary>
    public void OnChangeNameBtnClick()
    {
        mChangeNameEditor.Show();
        mChangeNameInput.text = mCurModel.GetSceneName();
    }

    /// <summary>
    /// 修改名字输入框结束编辑
    /// </summary>
    /// <param name="projectName"></param>
    public void OnNameInputEndEdit(string projectName)
    {
        
    }
    
    /// <summary>
    /// 名字修改确认按钮点击
    /// </summary>
    public void OnChangeNameConfirmBtnClick()
    {
        // Every outcome ends by clearing and hiding the editor; the label is refreshed from the
        // model only when ProjectSystem accepts the name.
        if (!string.IsNullOrEmpty(mChangeNameInput.text))
        {
            if (!ProjectSystem.RenameSceneName(mCurModel, mChangeNameInput.text))
            {
                this.SendMsgTipCom((int)MsgTipCode.SceneNameAlreadyExists, ShowStyleEnum.OutlineRed);
            }
            else
            {
                this.SendMsgTipCom((int)MsgTipCode.RenameSuccessful, ShowStyleEnum.Tips);
                mNameTxt.Set_Tooltip(mCurModel.GetSceneName());
                ApplyNameMaxWidth();
            }
        }
        else
        {
            this.SendMsgTipCom((int)MsgTipCode.NameCannotBeEmpty, ShowStyleEnum.OutlineRed);
        }

        mChangeNameInput.text = "";
        mChangeNameEditor.Hide();
    }
    
    /// <summary>
    /// 名字修改取消按钮点击
    /// </summary>
    public void OnChangeNameCancelBtnClick(){
        mChangeNameInput.text = "";
        mChangeNameEditor.Hide();
    }

    /// <summary>
    /// 进入场景按钮点击
    /// </summary>
    public void OnEnterSceneBtnClick()
    {
        mOnEnterSceneCallback?.Invoke(mCurModel);
    }
    
    /// <summary>
    /// 删除场景数据按钮点击
    /// </summary>
    public void OnDelBtnClick()
    {
       mOnDelCallback?.Invoke(mCurModel);
    }

    /// <summary>
    /// 从远端加载图片精灵
    /// </summary>
    private IEnumerator LoadRemoteImage(string imageUrl)
    {
        var path = imageUrl;

        Texture2D texture = null;
        var webRequest = UnityWebRequestTexture.GetTexture(path);
        UnityWebRequest request = webRequest;
        yield return request.SendWebRequest();
        if (request.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError($"Failed to download image [{path}]. error:{request.error}");
        }
        else
        {
            texture = DownloadHandlerTexture.GetContent(request);
        }
        
        if (texture != null)
        {
            // The old downloaded sprite and texture are destroyed before the new sprite, pivoted
            // at its bottom-left, replaces them.
            ReleaseThumbnail();
            mThumbnail.sprite = Sprite.Create(texture,
                new Rect(0, 0, texture.width, texture.height),
                new Vector2(0, 0));
        }
        else
        {
            ClearImage();
        }
    }

    private void ClearImage()
    {
        ReleaseThumbnail();
        mThumbnail.sprite = mDefaultSprite;
    }

    private void ReleaseThumbnail()
    {
        var old = mThumbnail.sprite;
        // The default sprite is never destroyed. The destroyed sprite is still assigned, so
        // callers set a new one right after.
        if (old != null && old != mDefaultSprite)
        {
            Destroy(old.texture);
            Destroy(old);
        }
    }

    /// <summary>
    /// 在单元视图回收前执行的回调
    /// </summary>
    public void WillRecycle()
    {
        // Only stops a pending download; the thumbnail and name stay until the next UpdateUI.
        if (_loadImageCoroutine!=null)
        {
            StopCoroutine(_loadImageCoroutine);
        }
    }

    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }
}
