/*
 * Displays one project as a row of the project list. The row shows the name, creation and
 * last-edit time, a scene count and a thumbnail downloaded from a URL. The owning panel calls
 * UpdateUI each time the scroller binds the cell to a project, and calls WillRecycle before the
 * cell is reused. The cell hands delete and scene-manager clicks back through the callbacks it was
 * given, and clicking the name opens an inline input that renames the project through
 * ProjectSystem.
 */
using EnhancedUI.EnhancedScroller;
using SyvoZo;
using System.Collections;
using System.Linq;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using UniRx.Triggers;
using System;

/// <summary>
/// 工程项目单元视图
/// </summary>
public class ProjectItemCellView : EnhancedScrollerCellView,IController
{
    [SerializeField] private Image mThumbnailImg;
    /// <summary>
    /// Sprite assigned in the prefab, cached in Awake and restored whenever no downloaded thumbnail
    /// is shown.
    /// </summary>
    private Sprite mDefaultSprite;
    [SerializeField] private TextMeshProUGUI mNameTxt;
    [SerializeField] private TextMeshProUGUI mCreateTimeTxt;
    [SerializeField] private TextMeshProUGUI mEditorTimeTxt;
    [SerializeField] private TextMeshProUGUI mCntTxt;
    [SerializeField] private TMP_InputField mChangeNameInput;
    /// <summary>
    /// Holds the name-click subscription of the current binding; UpdateUI clears it so a recycled
    /// cell keeps no handler bound to an older project.
    /// </summary>
    private CompositeDisposable mDisposables = new CompositeDisposable();
    private Coroutine _loadImageCoroutine;
    /// <summary>
    /// Only the sprite this cell created, so releasing it never touches the default sprite; null
    /// while the default is shown.
    /// </summary>
    private Sprite mLoadedSprite;
    
    private Action<ProjectItemCellView> onClickSceneMgrBtnCallback;
    private Action<ProjectItemCellView> onClickDelCallback;
    public ProjectData ProjectData;

    private void Awake()
    {
        mDefaultSprite = mThumbnailImg.sprite;
        
        // Empty or unchanged text just closes the input; otherwise the rename is tried, and the
        // input is closed on every path.
        mChangeNameInput.onEndEdit.AddListener((value) =>
        {
            if (string.IsNullOrEmpty(value)
                || ProjectData.ProjectName==value)
            {
                mChangeNameInput.gameObject.SetActive(false);
                return;
            }

            // ProjectSystem decides whether the name is free; the model and the label change only
            // on success.
            if (ProjectSystem.ChangeProjectName(value,ProjectData))
            {
                ProjectData.ProjectName =value;
                mChangeNameInput.text = string.Empty;
                mNameTxt.text = value;
                this.SendMsgTipCom((int)MsgTipCode.RenameSuccessful, ShowStyleEnum.Tips);
            }
            else
            {
                this.SendMsgTipCom((int)MsgTipCode.ProjectNameAlreadyExists, ShowStyleEnum.OutlineRed);
                mChangeNameInput.text = string.Empty;
            }
            
            mChangeNameInput.gameObject.SetActive(false);
        });
        
        mChangeNameInput.onDeselect.AddListener((_) =>
        {
            mChangeNameInput.gameObject.SetActive(false);
        });
    }
    public void UpdateUI(
        ProjectData projectData,
        Action<ProjectItemCellView> onClickSceneMgrBtnCallback,
        Action<ProjectItemCellView> onClickDelCallback)
    {
        mDisposables.Clear();
        
        this.ProjectData = projectData;
        this.onClickSceneMgrBtnCallback = onClickSceneMgrBtnCallback;
        this.onClickDelCallback = onClickDelCallback;
        
        var mMultiLanguageSystem = this.GetSystem<MultiLanguageSystem>();

        // A project without scenes, or one whose image URL is empty, starts no download, so the
        // thumbnail stays as WillRecycle left it, on the default sprite.
        if (projectData.scenetDatas.Count > 0)
        {
            // The image of the last changed scene that has one.
            var lastChangedSceneImgUrl = ProjectSystem.GetProjectImg(projectData);

            if (!string.IsNullOrEmpty(lastChangedSceneImgUrl))
            {
                _loadImageCoroutine = StartCoroutine(LoadRemoteImage(lastChangedSceneImgUrl));
            }
        }

        mNameTxt.text = projectData.ProjectName;
        // The "G" format gives the short date with long time in the current culture.
        mCreateTimeTxt.text = projectData.CreateTime.ToString("G");
        mEditorTimeTxt.text = projectData.LastTime.ToString("G");
        
        // Text entry 20160 is used as a format string with the scene count as its argument.
        mCntTxt.text = string.Format(mMultiLanguageSystem.GeTextData(20160).Content, projectData.scenetDatas.Count.ToString());

        mNameTxt.OnPointerClickAsObservable()
            .Subscribe(_ =>
            {
                // The placeholder shows the current name of the projectData captured at this
                // binding.
                mChangeNameInput.placeholder.GetComponent<TextMeshProUGUI>().text = projectData.ProjectName;
                mChangeNameInput.Show();
                mChangeNameInput.ActivateInputField();
            }).AddTo(mDisposables);
    }

    private IEnumerator LoadRemoteImage(string imageUrl)
    {
        var path = imageUrl;

        Texture2D texture = null;
        var webRequest = UnityWebRequestTexture.GetTexture(path);
        UnityWebRequest request = webRequest;
        yield return request.SendWebRequest();
        // On failure the error is logged and the texture stays null, which falls through to
        // ClearImage.
        if (request.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError($"Failed to download image [{path}]: {request.error}");
        }
        else
        {
            texture = DownloadHandlerTexture.GetContent(request);
        }

        if (texture != null)
        {
            // Frees the previous downloaded sprite and texture before replacing them; the pivot
            // (0,0) is the sprite's bottom-left corner.
            ReleaseLoadedSprite();
            mLoadedSprite = Sprite.Create(texture,
                new Rect(0, 0, texture.width, texture.height),
                new Vector2(0, 0));
            mThumbnailImg.sprite = mLoadedSprite;
        }
        else
        {
            ClearImage();
        }
    }

    private void ClearImage()
    {
        mThumbnailImg.sprite = mDefaultSprite;
        ReleaseLoadedSprite();
    }

    private void ReleaseLoadedSprite()
    {
        if (mLoadedSprite == null) return;
        Destroy(mLoadedSprite.texture);
        Destroy(mLoadedSprite);
        mLoadedSprite = null;
    }

    private void OnDestroy()
    {
        ReleaseLoadedSprite();
    }

    /// <summary>
    /// Stops a pending download so it cannot set a thumbnail on a cell already bound to another
    /// project, then restores the default sprite and hides the rename input.
    /// </summary>
    public void WillRecycle()
    {
        if (_loadImageCoroutine != null)
        {
            StopCoroutine(_loadImageCoroutine);
        }

        ClearImage();
        mChangeNameInput.Hide();
    }

    public void OnClickSceneMgrBtn()
    {
        onClickSceneMgrBtnCallback?.Invoke(this);
    }

    public void OnClickDelBtn()
    {
        onClickDelCallback?.Invoke(this);
    }

    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }
}
