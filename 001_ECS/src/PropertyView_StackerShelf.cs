/*
 * Binds a property panel to the CommonShelves_DefComponent and animator speeds of one shelf
 * entity. OnInitUI wires every input once. UpdateUI loads an entity's values and subscribes the
 * fields to its reactive properties, and ClearUI disables and blanks the panel. Each edit parses
 * the text, takes the difference from the stored value, and passes that difference with a
 * component-and-field path to OperationHistoryMgr before or after writing the new value into the
 * reactive property, whose subscription then refreshes the fields. Handlers read _shelvesComponent
 * and targetTransformComponent, so UpdateUI must have run for an entity before any edit arrives.
 */
using System;
using ECS;
using EnhancedUI.EnhancedScroller;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.UI;
using UnityEngine.UIElements;
using Button = UnityEngine.UI.Button;
using Slider = UnityEngine.UI.Slider;

/// <summary>
/// Shows one shelf entity at a time: UpdateUI swaps in the edited component, while the listeners
/// added in OnInitUI stay the same.
/// </summary>
public class PropertyView_StackerShelf : PropertyView
{
    /// <summary>
    /// 文本 - 货架长度
    /// </summary>
    [SerializeField] private TMP_InputField CargoLenth;
    /// <summary>
    /// 文本 - 货架宽度
    /// </summary>
    [SerializeField] private TMP_InputField CargoWidth;
    /// <summary>
    /// 文本 - 货架高度
    /// </summary>
    [SerializeField] private TMP_InputField CargoHeight;
    /// <summary>
    /// 文本 - 货架层数
    /// </summary>
    [SerializeField] private TMP_InputField CargoLayer;
    /// <summary>
    /// 文本 - 货架排数
    /// </summary>
    [SerializeField] private TMP_InputField CargoRow;
    /// <summary>
    /// 文本 - 货架列数
    /// </summary>
    [SerializeField] private TMP_InputField AlisNum;
    /// <summary>
    /// 文本 - 托盘高度
    /// </summary>
    [SerializeField] private TMP_InputField CargoHeightForGround;
    /// <summary>
    /// 文本 - 货架 长度 末位取值
    /// </summary>
    [SerializeField] private TextMeshProUGUI mShelfLengthText;
    /// <summary>
    /// 文本 - 货架宽度 末位取值
    /// </summary>
    [SerializeField] private TextMeshProUGUI mShelfWidthText;
    /// <summary>
    /// 文本 - 货架高度 末位取值
    /// </summary>
    [SerializeField] private TextMeshProUGUI mShelfHeightText;
    /// <summary>
    /// 文本 - 巷道间距
    /// </summary>
    [SerializeField, Header("巷道间距(cm)")] private TMP_InputField mXDJJJInput;
    /// <summary>
    /// 选项 - 货架类型，单伸 or 双伸
    /// </summary>
    [SerializeField, Header("货架类型")] private TMP_Dropdown mHJType;
    [Header("添加货物相关")]
    /// <summary>
    /// 下拉菜单-货物类型（共用,废弃）
    /// </summary>
    [SerializeField] private TMP_Dropdown mGoodTypeDropdown;
    /// <summary>
    /// 固定值-货物存放率
    /// </summary>
    [SerializeField] private TMP_InputField mGoodCreateInputField;
    /// <summary>
    /// 滑动条-货物存放率
    /// </summary>
    [SerializeField] private Slider mGoodCreateSlider;
    /// <summary>
    /// Pallet picker; UpdateUI hands it the shelf component with SetPalletName and SetPalletSize as
    /// its callbacks, and both UpdateUI and ClearUI toggle it through SetIntractable.
    /// </summary>
    [SerializeField] private ChosePalletTypeView mChosePalletTypeView;
    [Header("-------------------------------------")]

    [Header("速度属性")][SerializeField] private TMP_InputField mVerticalSpeedInput;
    /// <summary>
    /// Optional, like mVerticalSpeedInput: every use is null-checked, so the panel works without
    /// the two speed fields assigned.
    /// </summary>
    [SerializeField] private TMP_InputField mLiftingSpeedInput;

    /// <summary>
    /// The entity's shelf data, replaced on each UpdateUI; only the restore callbacks test it for
    /// null.
    /// </summary>
    private CommonShelves_DefComponent _shelvesComponent;
    /// <summary>
    /// First element of every history path built for the shelf fields; the second is the field
    /// name, as in { ComponentName, "gridSize" }.
    /// </summary>
    private const string ComponentName = "CommonShelves_DefComponent";
    
    public override void OnInitUI()
    {
        base.OnInitUI();

        //货架长末位取值
        CargoLenth.onEndEdit.AddListener(delegate(string value)
        {
            // When CheckHaveMovePath is true, the change goes through SendMsgTipCom: the first
            // callback removes the path and applies the value, and the last callback writes the
            // stored length back, so the text matches the unchanged data.
            if (CheckHaveMovePath())
            {
                this.SendMsgTipCom(() =>
                {
                    RemovePath();
                    // Parsing comes after RemovePath, so non-numeric text still removes the path
                    // but leaves the grid size unchanged.
                    if (!int.TryParse(value, out int n)) return;
                    ReactiveProperty<Vector3Int> gridSize1 = _shelvesComponent.gridSize;
                    // Vector3Int is a struct, so editing this copy does not touch the property,
                    // and the next line still reads the old size.
                    Vector3Int vector3Int1 = gridSize1.Value;
                    vector3Int1.z = n;
                    // Example: stored (2, 3, 4) and input "6" give the new size (2, 3, 6) and the
                    // offset (0, 0, 2); the offset, not the new size, goes to the history.
                    Vector3Int gridSizeOffset1 = vector3Int1 - _shelvesComponent.gridSize.Value;
                    // Assigning Value sends the new size to the gridSize subscription made in
                    // UpdateUI; an unchanged size raises no notification but is still recorded
                    // with a zero offset.
                    gridSize1.Value = vector3Int1;
                    string args1 = GlobalMath.TransformVec3IntToString(gridSizeOffset1);
                    string[] paths1 = { ComponentName, "gridSize" };
                    Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                        OperationHistoryMgr.E_OperationType.UISetTheParameter, paths1, args1);
                }, 20066, null, () =>
                {
                    if (_shelvesComponent!=null)
                        CargoLenth.text = _shelvesComponent.gridSize.Value.z.ToString();
                });
            }
            else
            {
                // Same steps as the confirmed branch without RemovePath; non-numeric text is
                // ignored and the field keeps what was typed.
                if (!int.TryParse(value, out int n)) return;
                ReactiveProperty<Vector3Int> gridSize = _shelvesComponent.gridSize;
                Vector3Int vector3Int = gridSize.Value;
                vector3Int.z = n;
                Vector3Int gridSizeOffset = vector3Int - _shelvesComponent.gridSize.Value;
                gridSize.Value = vector3Int;
                string args = GlobalMath.TransformVec3IntToString(gridSizeOffset);
                string[] paths = { ComponentName, "gridSize" };
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                    OperationHistoryMgr.E_OperationType.UISetTheParameter, paths, args);
            }
            
        });

        //货架宽度末位取值
        CargoWidth.onEndEdit.AddListener(delegate(string value)
        {
            // Mirrors the length edit but writes the x component; the last callback restores the
            // stored x.
            if (CheckHaveMovePath())
            {
                this.SendMsgTipCom(() =>
                {
                    RemovePath();
                    if (!int.TryParse(value, out int o)) return;
                    ReactiveProperty<Vector3Int> gridSize1 = _shelvesComponent.gridSize;
                    Vector3Int vector3Int1 = gridSize1.Value;
                    // e.g. stored (2, 3, 4) and "5" give (5, 3, 4) with the offset (3, 0, 0).
                    vector3Int1.x = o;
                    Vector3Int gridSizeOffset1 = vector3Int1 - _shelvesComponent.gridSize.Value;
                    gridSize1.Value = vector3Int1;
                    string args1 = GlobalMath.TransformVec3IntToString(gridSizeOffset1);
                    string[] paths1 = { ComponentName, "gridSize" };
                    Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                        OperationHistoryMgr.E_OperationType.UISetTheParameter, paths1, args1);
                }, 20066, null, () =>
                {
                    if (_shelvesComponent!=null)
                        CargoWidth.text = _shelvesComponent.gridSize.Value.x.ToString();
                });
            }
            else
            {
                if (!int.TryParse(value, out int o)) return;
                ReactiveProperty<Vector3Int> gridSize = _shelvesComponent.gridSize;
                Vector3Int vector3Int = gridSize.Value;
                vector3Int.x = o;
                Vector3Int gridSizeOffset = vector3Int - _shelvesComponent.gridSize.Value;
                gridSize.Value = vector3Int;
                string args = GlobalMath.TransformVec3IntToString(gridSizeOffset);
                string[] paths = { ComponentName, "gridSize" };
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                    OperationHistoryMgr.E_OperationType.UISetTheParameter, paths, args);
            }
        });
        //货架比末位取值
        CargoHeight.onEndEdit.AddListener(delegate(string value)
        {
            // Height writes the y component and is applied directly, with no path check.
            if (!int.TryParse(value, out int p)) return;
            ReactiveProperty<Vector3Int> gridSize = _shelvesComponent.gridSize;
            Vector3Int vector3Int = gridSize.Value;
            vector3Int.y = p;
            Vector3Int gridSizeOffset = vector3Int - _shelvesComponent.gridSize.Value;
            gridSize.Value = vector3Int;
            string args = GlobalMath.TransformVec3IntToString(gridSizeOffset);
            string[] paths = { ComponentName, "gridSize" };
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                OperationHistoryMgr.E_OperationType.UISetTheParameter, paths, args);
        });
        //巷道间隔
        mXDJJJInput.onEndEdit.AddListener(delegate(string value)
        {
            if (!int.TryParse(value, out int num)) return;

            // The offset must be taken before the new width is written, or it would always be
            // zero; e.g. stored 300 and input "250" record -50.
            int offSetValue = num - _shelvesComponent.aisleWidth.Value;
            string[] paths = { ComponentName, nameof(_shelvesComponent.aisleWidth) };
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                OperationHistoryMgr.E_OperationType.UISetTheParameter, paths, offSetValue.ToString());
            
            _shelvesComponent.aisleWidth.Value = num;
        });
        //货架类型
        mHJType.onValueChanged.AddListener(delegate(int value)
        {
            // The option text is stored, not the index; the history gets the previous and new text
            // joined by a comma, since a string type has no numeric difference.
            string newValue = mHJType.options[value].text;
            string[] paths = { ComponentName, nameof(_shelvesComponent.shelvesType) };
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                OperationHistoryMgr.E_OperationType.UISetTheParameter, paths, $"{_shelvesComponent.shelvesType.Value},{newValue}");
            
            _shelvesComponent.shelvesType.Value = newValue;
        });
        //货格排数
        CargoRow.onEndEdit.AddListener(delegate(string value)
        {
            // Row edits follow the same path-check flow as the grid size edits, recording the
            // typed count minus the stored row count.
            if (CheckHaveMovePath())
            {
                this.SendMsgTipCom(() =>
                {
                    RemovePath();
                    if (!int.TryParse(value, out int num)) return;
                    // e.g. 4 stored rows and input "6" record 2 before the count becomes 6.
                    int offSetValue = num - _shelvesComponent.rowsNumber.Value;
                    string[] paths = { ComponentName, nameof(_shelvesComponent.rowsNumber) };
                    Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                        OperationHistoryMgr.E_OperationType.UISetTheParameter, paths, offSetValue.ToString());
                    
                    _shelvesComponent.rowsNumber.Value = num;
                }, 20066, null, () =>
                {
                    if (_shelvesComponent!=null)
                        CargoRow.text = _shelvesComponent.rowsNumber.Value.ToString();
                });
            }
            else
            {
                if (!int.TryParse(value, out int num)) return;
                int offSetValue = num - _shelvesComponent.rowsNumber.Value;
                string[] paths = { ComponentName, nameof(_shelvesComponent.rowsNumber) };
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                    OperationHistoryMgr.E_OperationType.UISetTheParameter, paths, offSetValue.ToString());
                    
                _shelvesComponent.rowsNumber.Value = num;
            }
            
        });

        //货格列数
        AlisNum.onEndEdit.AddListener(delegate(string value)
        {
            // Column edits use aisleNumber with the same flow; the last callback restores AlisNum
            // from the stored count.
            if (CheckHaveMovePath())
            {
                this.SendMsgTipCom(() =>
                {
                    RemovePath();
                    if (!int.TryParse(value, out int num)) return;
                    int offSetValue = num - _shelvesComponent.aisleNumber.Value;
                    string[] paths = { ComponentName, nameof(_shelvesComponent.aisleNumber) };
                    Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                        OperationHistoryMgr.E_OperationType.UISetTheParameter, paths, offSetValue.ToString());
                    
                    _shelvesComponent.aisleNumber.Value = num;
                }, 20066, null, () =>
                {
                    if (_shelvesComponent != null)
                        AlisNum.text = _shelvesComponent.aisleNumber.Value.ToString();
                });
            }
            else
            {
                if (!int.TryParse(value, out int num)) return;
                int offSetValue = num - _shelvesComponent.aisleNumber.Value;
                string[] paths = { ComponentName, nameof(_shelvesComponent.aisleNumber) };
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                    OperationHistoryMgr.E_OperationType.UISetTheParameter, paths, offSetValue.ToString());
                    
                _shelvesComponent.aisleNumber.Value = num;
            }
        });
        //货格层数
        CargoLayer.onEndEdit.AddListener(delegate(string value)
        {
            // Layer count is applied directly with no path check; the offset is the new count
            // minus the old one.
            if (!int.TryParse(value, out int num)) return;
            int offSetValue = num - _shelvesComponent.levelNumber.Value;
            string[] paths = { ComponentName, nameof(_shelvesComponent.levelNumber) };
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                OperationHistoryMgr.E_OperationType.UISetTheParameter, paths, offSetValue.ToString());
            
            _shelvesComponent.levelNumber.Value = num;
        });
        //托盘位置
        CargoHeightForGround.onEndEdit.AddListener(delegate(string value)
        {
            if (!int.TryParse(value, out int num)) return;
            
            // The value is written before recording here, but the offset is already captured, so
            // the recorded difference matches the other handlers.
            int offSetValue = num - _shelvesComponent.shelvesLegsHeight.Value;
            _shelvesComponent.shelvesLegsHeight.Value = num;
            string[] paths = { ComponentName, nameof(_shelvesComponent.shelvesLegsHeight) };
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                OperationHistoryMgr.E_OperationType.UISetTheParameter, paths, offSetValue.ToString());
        });

        //货物存放率
        mGoodCreateInputField.onEndEdit.AddListener(delegate(string value)
        {
            // Unparseable text empties the field and leaves the rate unchanged; text still
            // carrying a "%" suffix from an earlier edit does not parse either, so ending an edit
            // on it clears the field.
            if (!int.TryParse(value, out int num))
            {
                mGoodCreateInputField.text = string.Empty;
                return;
            }

            // The rate is clamped to 0..50: "80" becomes 50 and "-5" becomes 0, and the field text
            // is set to match.
            if (num > 50)
            {
                mGoodCreateInputField.text = "50";
                num = 50;
            }

            if (num < 0)
            {
                mGoodCreateInputField.text = "0";
                num = 0;
            }
            // The slider moves to the clamped value, then "%" is appended, so input "80" ends as
            // "50%" in the field and 50 on the slider.
            mGoodCreateSlider.value = num;
            mGoodCreateInputField.text += "%";

            // e.g. a stored rate of 20 and input "35" record 15.
            int offSetValue = num - _shelvesComponent.goodsRetentionRate.Value;
            _shelvesComponent.goodsRetentionRate.Value = num;
            string[] paths = { ComponentName, nameof(_shelvesComponent.goodsRetentionRate) };
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                OperationHistoryMgr.E_OperationType.UISetTheParameter, paths, offSetValue.ToString());
       
        });
        
        //滑动条-拖拽后松手时触发一次
        mGoodCreateSlider.OnEndDragAsObservable()
            .Subscribe(_ =>
            {
                // Made once and tied to this component through AddTo(this), so it lives as long as
                // the panel, unlike the click subscription made in UpdateUI.
                Debug.Log("滑条结束滑动：" + mGoodCreateSlider.value);
                // The cast truncates, so a slider value of 37.8 gives 37.
                int value = (int)mGoodCreateSlider.value;
                string sliderStr = value.ToString();
                // Returns early when the field holds exactly the bare number, in which case
                // nothing is written or recorded.
                if (mGoodCreateInputField.text.Equals(sliderStr))
                    return;
                mGoodCreateInputField.text = sliderStr + "%";

                // Same write and history step as the input-field path, so both controls record the
                // same kind of offset.
                int offSetValue = value - _shelvesComponent.goodsRetentionRate.Value;
                _shelvesComponent.goodsRetentionRate.Value = value;
                string[] paths = { ComponentName, nameof(_shelvesComponent.goodsRetentionRate) };
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                    OperationHistoryMgr.E_OperationType.UISetTheParameter, paths, offSetValue.ToString());
                
            }).AddTo(this);
        
        // Wiring is skipped when the field is unassigned; index 0 of AnimatorComponent.Speeds
        // belongs to the vertical field and index 1 to the lifting field.
        mVerticalSpeedInput?.onEndEdit.AddListener(speed =>
        {
            SetAnimatorSpeed(0, speed, mVerticalSpeedInput);
        });
        
        mLiftingSpeedInput?.onEndEdit.AddListener(speed =>
        {
            SetAnimatorSpeed(1, speed, mLiftingSpeedInput);
        });
    }

    public override void UpdateUI(Entity entity)
    {
        base.UpdateUI(entity);

        // Re-enables each control that ClearUI disables except the pallet picker, which is enabled
        // after its OnInit further down.
        mGoodCreateInputField.interactable = true;
        mGoodCreateSlider.interactable = true;
        mGoodTypeDropdown.interactable = true;
        if (mVerticalSpeedInput)
            mVerticalSpeedInput.interactable = true;
        if (mLiftingSpeedInput)
            mLiftingSpeedInput.interactable = true;
        mXDJJJInput.interactable = true;
        mHJType.interactable = true;
        
        //初始化负载值
        _shelvesComponent = Coordinator.Instance.GetComponent<CommonShelves_DefComponent>(entity);
        // UniRx's ReactiveProperty sends its current value to each new subscriber, so the gridSize
        // subscription below writes these fields again and keeps them current, including changes
        // made by the edit handlers.
        CargoLenth.text = _shelvesComponent.gridSize.Value.z.ToString();
        CargoWidth.text = _shelvesComponent.gridSize.Value.x.ToString();
        CargoHeight.text = _shelvesComponent.gridSize.Value.y.ToString();
        // The stored type "单伸" selects index 0. Any other string selects index 1. The dropdown
        // follows the type (also as undo and redo set it) without recording a change.
        _shelvesComponent.shelvesType.Subscribe(value => mHJType.SetValueWithoutNotify(value == "单伸" ? 0 : 1)).AddTo(disposable);
        _shelvesComponent.aisleWidth.Subscribe((value) => { mXDJJJInput.text = value.ToString(); }).AddTo(disposable);
        _shelvesComponent.gridSize.Subscribe(x =>
        {
            CargoLenth.text = x.z.ToString();
            CargoWidth.text = x.x.ToString();
            CargoHeight.text = x.y.ToString();
        }).AddTo(disposable);
        CargoRow.text = _shelvesComponent.rowsNumber.Value.ToString();
        AlisNum.text = _shelvesComponent.aisleNumber.Value.ToString();
        CargoLayer.text = _shelvesComponent.levelNumber.Value.ToString();
        // Row, column and layer counts use the same pattern: set the text now, then follow each
        // later change.
        _shelvesComponent.rowsNumber.Subscribe((value) => { CargoRow.text = value.ToString(); }).AddTo(disposable);
        _shelvesComponent.aisleNumber.Subscribe((value) => { AlisNum.text = value.ToString(); }).AddTo(disposable);
        _shelvesComponent.levelNumber.Subscribe((value) => { CargoLayer.text = value.ToString(); }).AddTo(disposable);
        //托盘高度
        CargoHeightForGround.text = _shelvesComponent.shelvesLegsHeight.Value.ToString();
        _shelvesComponent.shelvesLegsHeight.Subscribe((value) => { CargoHeightForGround.text = value.ToString();}).AddTo(disposable);
        //货架尺寸
        mShelfWidthText.text = targetTransformComponent.Size.Value.x.ToString() ?? "";
        mShelfHeightText.text = targetTransformComponent.Size.Value.y.ToString() ?? "";
        mShelfLengthText.text = targetTransformComponent.Size.Value.z.ToString() ?? "";
        targetTransformComponent.Size.Subscribe(newValue =>
        {
            mShelfWidthText.text = newValue.x.ToString();
            mShelfHeightText.text = newValue.y.ToString();
            mShelfLengthText.text = newValue.z.ToString();
        }).AddTo(disposable);

        //负载量存放率
        mGoodCreateInputField.text = "0%";
        // The rate is shown here without the "%" suffix that the edit handlers append.
        mGoodCreateInputField.text = _shelvesComponent.goodsRetentionRate.Value.ToString();
        mGoodCreateSlider.value = _shelvesComponent.goodsRetentionRate.Value;
        //滑动条
        mGoodCreateSlider.OnPointerClickAsObservable().Subscribe(x =>
        {
            Debug.Log("滑动条点击:" + mGoodCreateSlider.value);
            // Only targetTransformComponent is checked here; _shelvesComponent is used without a
            // test.
            if (targetTransformComponent == null)
            {
                Debug.Log("targetTransformComponent ");
                return;
            }

            int value = (int)mGoodCreateSlider.value;
            string sliderStr = value.ToString();
            if (mGoodCreateInputField.text.Equals(sliderStr))
                return;
            mGoodCreateInputField.text = sliderStr + "%";

            int offSetValue = value - _shelvesComponent.goodsRetentionRate.Value;
            _shelvesComponent.goodsRetentionRate.Value = value;
            string[] paths = { ComponentName, nameof(_shelvesComponent.goodsRetentionRate) };
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                OperationHistoryMgr.E_OperationType.UISetTheParameter, paths, offSetValue.ToString());
            
        }).AddTo(disposable);

        //Pallet类型

        mChosePalletTypeView.OnInit(_shelvesComponent, SetPalletName, SetPalletSize);
        // Enabled only after OnInit has given the picker the current component and callbacks.
        mChosePalletTypeView.SetIntractable(true);
        
        //初始化速度属性
        AnimatorComponent comp = Coordinator.Instance.GetComponent<AnimatorComponent>(targetTransformComponent.Owner);
        // Speed fields are filled only when the entity has an AnimatorComponent with at least two
        // speeds; otherwise they keep their previous text.
        if (comp != null && comp.Speeds.Length > 1)
        {
            if (mVerticalSpeedInput)
                mVerticalSpeedInput.text = comp.Speeds[0].ToString();
            if (mLiftingSpeedInput)
                mLiftingSpeedInput.text = comp.Speeds[1].ToString();
        }
    }

    public override void ClearUI()
    {
        base.ClearUI();

        // Disables the same controls UpdateUI enables and empties most text fields; mXDJJJInput
        // keeps its text and mHJType its selected index.
        mGoodCreateInputField.interactable = false;
        mGoodCreateSlider.interactable = false;
        mGoodTypeDropdown.interactable = false;
        mChosePalletTypeView.SetIntractable(false);
        mXDJJJInput.interactable = false;
        mHJType.interactable = false;
        if (mVerticalSpeedInput)
            mVerticalSpeedInput.interactable = false;
        if (mLiftingSpeedInput)
            mLiftingSpeedInput.interactable = false;
        
        mGoodCreateInputField.text = string.Empty;
        mGoodCreateSlider.value = 0;
        mShelfWidthText.text = string.Empty;
        mShelfHeightText.text = string.Empty;
        mShelfLengthText.text = string.Empty;
        CargoLenth.text = String.Empty;
        CargoWidth.text = String.Empty;
        CargoHeight.text = String.Empty;
        CargoRow.text = String.Empty;
        AlisNum.text = String.Empty;
        CargoLayer.text = String.Empty;
        if (mVerticalSpeedInput)
            mVerticalSpeedInput.text = string.Empty;
        if (mLiftingSpeedInput)
            mLiftingSpeedInput.text = string.Empty;
        CargoHeightForGround.text = string.Empty;
        
    }

    /// <summary>
    /// Sets the name, then looks up that pallet's default size from MotionSimulationSystem and
    /// applies it through SetPalletSize, so picking a pallet also replaces goodsSize.
    /// </summary>
    public void SetPalletName(string palletName)
    {
        _shelvesComponent.goodsName.Value = palletName;
        Vector3Int size = Coordinator.Instance.GetSystem<MotionSimulationSystem>().GetTheGoodsDefaultSize(palletName);
        SetPalletSize(size);
    }

    public void SetPalletSize(Vector3 size)
    {
        // The casts truncate toward zero: (12.7, 8.2, 3.9) becomes (12, 8, 3), and -0.5 becomes 0.
        _shelvesComponent.goodsSize.Value = new Vector3Int((int) size.x, (int) size.y, (int) size.z);
    }

    private void SetAnimatorSpeed(int speedIndex, string speed, TMP_InputField inputField)
    {
        // Returns with nothing changed when the field is missing or the text is not an integer.
        if (inputField == null) return;
        
        if (!int.TryParse(speed, out int num))
            return;

        // e.g. "20" becomes 50 and "400" becomes 350; the clamped number is written back to the
        // field at the end.
        const int min = 50, max = 350;
        if (num < min) num = min;
        if (num > max) num = max;
        
        AnimatorComponent comp = Coordinator.Instance.GetComponent<AnimatorComponent>(targetTransformComponent.Owner);
        // A missing AnimatorComponent or an index past the array leaves both the speed and the
        // field text unchanged.
        if (comp == null || speedIndex >= comp.Speeds.Length) return;
        
        int offSetValue = num - comp.Speeds[speedIndex];
        // The path is the component type name plus the index as text, e.g. { "AnimatorComponent",
        // "1" } for lifting; a stored 100 and input "150" record 50.
        string[] paths = { nameof(AnimatorComponent), speedIndex.ToString() };
        Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
            OperationHistoryMgr.E_OperationType.UISetTheParameter, paths, offSetValue.ToString());
    
        
        // Speeds is a plain array, so this write sends no notification, and the field is updated
        // by hand on the next line.
        comp.Speeds[speedIndex] = num;
        inputField.text = num.ToString();
    }
}
