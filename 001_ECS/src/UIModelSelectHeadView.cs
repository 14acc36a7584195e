/*
 * Header cell for the model-select list. SetData resets the cell, labels it from its type model's
 * root or subclass name, and turns its arrow. For a root header it also shows an atlas icon and a
 * selection marker that follow the open state. Clicks go through OnSelected to the delegate the
 * scroll view passed in, and finishing an edit in the input field hands the text to the parent
 * scroll view's search. TreeIsOpen is read only inside SetData, so a new open state appears only
 * after the scroller reloads and calls SetData again.
 */
using UnityEngine;
using UnityEngine.U2D;
using TMPro;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using UniRx;
using SyvoZo;

public class UIModelSelectHeadView : EnhancedScrollerCellView
{
    [SerializeField] private TextMeshProUGUI mNameText;
    [SerializeField] private Image mArrowImg;
    [SerializeField] private Image mIconImg;
    [SerializeField] private GameObject mSelect;

    /// <summary>
    /// Assigned only in SetData after a non-null model arrives; it stays null for an empty cell, so
    /// OnSelected then does nothing.
    /// </summary>
    private UIModelSelectScrollView.UIModelHeadCellViewSelectedDelegate selected;

    CompositeDisposable mDisposable = new CompositeDisposable();

    /// <summary>
    /// The entry this cell shows, read by the scroll view when the header is clicked; it is null
    /// after SetData with a null model.
    /// </summary>
    public CellViewTypeModel TargetTypeModel;
    [SerializeField] TMP_InputField mInputField;

    private void Awake()
    {
        mInputField.onEndEdit.AddListener(OnEndEdit);
    }

    public void SetData(CellViewTypeModel typeModel, SpriteAtlas iconAtlas, UIModelSelectScrollView.UIModelHeadCellViewSelectedDelegate selectedDelegate)
    {
        // Everything is hidden and cleared first because the scroller reuses cells that may still
        // show a previous entry.
        mIconImg.Hide();
        mSelect.Hide();
        mDisposable.Dispose();
        mDisposable.Clear();

        selected = null;
        TargetTypeModel = null;
        if (typeModel == null)
            return;
        TargetTypeModel = typeModel;

        if (mNameText)
        {
            LanguageItem textLanguageItem;
            // The LanguageItem is added on first use and found again on later calls, so each label
            // carries one.
            if (mNameText.GetComponent<LanguageItem>() == null)
                textLanguageItem = mNameText.gameObject.AddComponent<LanguageItem>();
            else
                textLanguageItem = mNameText.GetComponent<LanguageItem>();

            var id = 0;
            // An empty SubClass marks a root header, labelled from RootName; subclass headers are
            // labelled from SubClass.
            if (string.IsNullOrEmpty(TargetTypeModel.SubClass))
            {
                switch (TargetTypeModel.RootName)
                {
                    case "土建设施类":
                        id = 5005;
                        break;
                    case "物料基础类":
                        id = 5006;
                        break;
                    case "存储类":
                        id = 5007;
                        break;
                    case "仓储设备类":
                        id = 5008;
                        break;
                    case "自定义模型库":
                        id = 5094;
                        break;
                }
                // id stays 0 when no case matches, and the raw name is then shown as plain text
                // through SetText.
                if (id != 0)
                    textLanguageItem.SetID(id);
                else
                    textLanguageItem.SetText(TargetTypeModel.RootName);
            }
            else
            {
                switch (TargetTypeModel.SubClass)
                {
                    case "充电桩":
                        id = 5009;
                        break;
                    case "监控":
                        id = 5010;
                        break;
                    case "件箱":
                        id = 5011;
                        break;
                    case "件箱垛":
                        id = 5012;
                        break;
                    case "空托盘":
                        id = 5013;
                        break;
                    case "空托盘垛":
                        id = 5014;
                        break;
                    case "货架":
                        id = 5015;
                        break;
                    case "托盘线搬运设备":
                        id = 5000;
                        break;
                    case "托盘线输送设备":
                        id = 5001;
                        break;
                    case "箱式线搬运设备":
                        id = 5002;
                        break;
                    case "箱式线输送设备":
                        id = 5003;
                        break;
                    case "未分组":
                        id = 5095;
                        break;
                }
                if (id != 0)
                    textLanguageItem.SetID(id);
                else
                    textLanguageItem.SetText(TargetTypeModel.SubClass);
            }
        }

        selected = selectedDelegate;
        // The arrow is turned 180 degrees while the group is open and 0 while it is closed.
        mArrowImg.transform.rotation = Quaternion.Euler(0, 0, TargetTypeModel.TreeIsOpen.Value ? 180 : 0);

        if (TargetTypeModel.IsSuperRoot)
        {
            mIconImg.Show();
            // The open state picks the sprite: RootName plus "HL" while open, RootName alone while
            // closed, both taken from the given atlas.
            var iconName = TargetTypeModel.TreeIsOpen.Value ? TargetTypeModel.RootName + "HL" : TargetTypeModel.RootName;
            mIconImg.sprite = iconAtlas.GetSprite(iconName);
            mSelect.gameObject.SetActive(TargetTypeModel.TreeIsOpen.Value);
        }
        else
        {
            mIconImg.Hide();
            mSelect.Hide();
        }
    }

    private void OnEndEdit(string value)
    {
        // Finds the nearest UIModelSelectScrollView above this cell, including inactive ones, and
        // passes it the whole text.
        GetComponentInParent<UIModelSelectScrollView>(true).Search(value);
    }

    public void OnSelected()
    {
        selected?.Invoke(this);
    }
}
