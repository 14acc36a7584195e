/*
 * Row entry in the model-select list. SetData fills it from one model record with a label, an icon
 * and flag icons, and a press on its button reports the cell to the delegate the list passed in.
 * The icon comes from the image file at the record's iconPath when that file exists. That file is
 * decoded into a texture the cell owns and destroys when it is replaced or the cell is destroyed.
 * Otherwise the icon is the atlas sprite named after the model, with a default sprite as fallback.
 * OnClickSetting opens a settings popup for the record the cell holds.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using System;
using System.IO;
using TMPro;
using Unity.VisualScripting;
using UniRx;
using UniRx.Triggers;
using SyvoZo;

public class UIModelSelectRowCellView : MonoBehaviour
{
    public GameObject container;
    [SerializeField] private Image mIconImg;
    [SerializeField] private RawImage mIconRawImg;
    [SerializeField] private GameObject mCanMoveIcon;
    [SerializeField] GameObject mCanChangeSizeIcon;
    public TextMeshProUGUI NameText;
    [SerializeField] GameObject mCanSetting;
    [SerializeField] Transform content;
    [SerializeField] private Sprite mDefaultIcon;

    public int DataIndex { get; private set; }
    private UIModelSelectScrollView.UIModelSelectedDelegate selected;
    public MainInterfaceUI.ModelButtonData TargetModel;

    public Button Btn;
    /// <summary>
    /// The texture last built from an icon file; each cell keeps at most one.
    /// </summary>
    private Texture2D mLoadedIconTex;
    private void Awake()
    {
        Btn = GetComponent<Button>();
        // Selection fires on pointer down rather than on click, and the subscription ends with
        // this object.
        Btn.OnPointerDownAsObservable().Subscribe(_ => { OnSelected(); }).AddTo(this);
    }
    private void OnDestroy()
    {
        if (mLoadedIconTex != null)
            Destroy(mLoadedIconTex);
    }
    public void SetData(int dataIndex, MainInterfaceUI.ModelButtonData data, SpriteAtlas spriteAtlas, UIModelSelectScrollView.UIModelSelectedDelegate selected)
    {
        this.selected = selected;

        // A null record hides the contents, but the delegate and DataIndex are still updated.
        container.SetActive(data != null);
        if (data != null)
        {
            TargetModel = data;
            var textItem = NameText.GetComponent<LanguageItem>();
            if (textItem == null) textItem = NameText.AddComponent<LanguageItem>();
            if (data.nameID != 0)
                textItem.SetID(data.nameID);
            else
                textItem.SetText(data.modelName);
            // With a null atlas no icon is set, not even from a file, so both images keep what
            // they showed before.
            if (spriteAtlas != null)
            {
                if (!string.IsNullOrEmpty(data.iconPath))
                {
                    // An empty result (missing or empty file) falls back to the atlas sprite, as
                    // if no path were given.
                    var temp = SetImageToString(data.iconPath);
                    if (!string.IsNullOrEmpty(temp))
                    {
                        mIconRawImg.texture = GetTextureByString(temp);
                        mIconRawImg.Show();
                        mIconImg.Hide();
                    }
                    else
                    {
                        var sprite = spriteAtlas.GetSprite(data.modelName);
                        mIconImg.sprite = sprite ? sprite : mDefaultIcon;
                        mIconImg.Show();
                        mIconRawImg.Hide();
                    }
                }
                else
                {
                    var sprite = spriteAtlas.GetSprite(data.modelName);
                    mIconImg.sprite = sprite ? sprite : mDefaultIcon;
                    mIconImg.Show();
                    mIconRawImg.Hide();
                }
            }

            var deformationTable = Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.DeformationComponent).Rows;
            // The resize icon shows when the rows of the DeformationComponent table contain this
            // ID.
            mCanChangeSizeIcon.SetActive(deformationTable.Contains(data.ID));
            mCanSetting.SetActive(data.ID > 999);
            if (mCanMoveIcon)
                mCanMoveIcon.SetActive(data.CanMove);
            // The layout is rebuilt at once so it reflows around the flag icons just switched on
            // or off.
            LayoutRebuilder.ForceRebuildLayoutImmediate(content as RectTransform);
        }
        DataIndex = dataIndex;
    }

    private Texture2D GetTextureByString(string textureStr)
    {
        if (mLoadedIconTex != null)
            Destroy(mLoadedIconTex);
        // LoadImage replaces the 1x1 size with the decoded image's own size.
        Texture2D tex = new Texture2D(1, 1);
        byte[] bytes = Convert.FromBase64String(textureStr);
        tex.LoadImage(bytes);
        tex.Apply();
        mLoadedIconTex = tex;
        return tex;
    }

    private string SetImageToString(string imgPath)
    {
        // Returns an empty string for a missing file; otherwise returns the whole file
        // Base64-encoded.
        if (!File.Exists(imgPath))
            return "";

        FileStream fs = new FileStream(imgPath, System.IO.FileMode.Open);
        byte[] bt = new byte[fs.Length];
        fs.Read(bt, 0, bt.Length);
        fs.Close();
        return Convert.ToBase64String(bt);
    }

    public async void OnClickSetting()
    {
        // Nothing opens until SetData has assigned a record.
        if (TargetModel == null)
            return;
        (await Architecture<UIArch>.Interface.GetSystem<UISystem>().PushPopWindow<FbxSettingView>("FbxSettingView")).Init(TargetModel);
    }
    void SelectedChanged(bool selected)
    {

    }

    public void OnSelected()
    {
        Debug.Log("btn Click");
        if (selected != null)
            selected.Invoke(this);
    }
}
