/*
 * Binds a shelf property panel to the CommonShelves_DefComponent of the selected entity. OnInitUI
 * registers the edit handlers once. Each handler parses the input, records the change with
 * OperationHistoryMgr under ComponentName and the field's name, and writes the new value to the
 * component. Numeric handlers record the new value minus the old one, not the value itself.
 * UpdateUI must run before any handler fires: it enables the controls, fetches the component
 * through Coordinator, fills the fields and subscribes them to the component's values through
 * disposable, so that changes made elsewhere show up in the panel. ClearUI disables the controls
 * and blanks the displayed text.
 */
using ECS;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Serialization;
using EventSystems = UnityEngine.EventSystems;

public class PropertyView_calnovo : PropertyView
{
    #region 相关变量

    #region 货架属性

    /// <summary>
    /// 层
    /// </summary>
    [SerializeField,Header("层")] private TMP_InputField CargoLayer;
    /// <summary>
    /// 巷道
    /// </summary>
    [SerializeField,Header("巷道")] private TMP_InputField CargoRow;

    /// <summary>
    /// 列
    /// </summary>
    [SerializeField,Header("列")] private TMP_InputField CargoColumn;

    /// <summary>
    /// 单元尺寸
    /// </summary>
    [SerializeField,Header("单元尺寸")] private Vector3Item mDanYuanChiCunNode;
    /// <summary>
    /// 每排单元数
    /// </summary>
    [SerializeField,Header("每排单元数")] private TMP_InputField mDanYuanCntInput;
    /// <summary>
    /// 每单元列数
    /// </summary>
    [SerializeField,Header("每单元列数")] private TMP_InputField mDanYuanLieCntInput;
    /// <summary>
    /// 巷道间距
    /// </summary>
    [SerializeField, Header("巷道间距(cm)")] private TMP_InputField mXDJJJInput;
    /// <summary>
    /// 离地高度(货架腿高度)
    /// </summary>
    [SerializeField,Header("离地高度(cm)")] private TMP_InputField mLDGDInput;
    /// <summary>
    /// 货架类型
    /// </summary>
    [SerializeField,Header("货架类型")] private TMP_Dropdown mHJType;
    #endregion

    /// <summary>
    /// 离地高度
    /// </summary>
    [SerializeField] private TMP_InputField CargoHeightForGround;

    /// <summary>
    /// 货架长度
    /// </summary>
    [SerializeField] private TextMeshProUGUI mShelfLengthText;
    /// <summary>
    /// 货架宽度
    /// </summary>
    [SerializeField] private TextMeshProUGUI mShelfWidthText;
    /// <summary>
    /// 货架高度
    /// </summary>
    [SerializeField] private TextMeshProUGUI mShelfHeightText;

    [Header("添加货物相关")]
    /// <summary>
    /// 货物类型选择
    /// </summary>
    [SerializeField] private TMP_Dropdown mGoodTypeDropdown;

    /// <summary>
    /// 空载率输入栏目
    /// </summary>
    [SerializeField] private TMP_InputField mGoodCreateInputField;
    
    /// <summary>
    /// 设置空载率的滑动条
    /// </summary>
    [SerializeField] private Slider mGoodCreateSlider;

    /// <summary>
    /// Receives the shelves component and the SetPalletName and SetPalletSize callbacks in
    /// UpdateUI. It is enabled there and disabled in ClearUI.
    /// </summary>
    [SerializeField] private ChosePalletTypeView mChosePalletTypeView;
    
    #endregion

    /// <summary>
    /// 货架组件:将通用货架和流利条货架合并的组件,因为二者使用率属性相同，方便处理
    /// </summary>
    [Header("-------------------------------------")]
    private CommonShelves_DefComponent _shelvesComponent = null;

    /// <summary>
    /// First element of every history key. It is paired with the nameof of the edited field, which
    /// yields only the member name, such as "aisleNumber".
    /// </summary>
    const string ComponentName = "CommonShelves_DefComponent";

    #region 内部函数

    /// <summary>
    /// Runs once to wire the controls. The lambdas read _shelvesComponent only when they run, so
    /// they act on whichever component UpdateUI bound last, and they need UpdateUI to have set it.
    /// </summary>
    public override void OnInitUI()
    {
        base.OnInitUI();
        //巷道
        CargoRow.onEndEdit.AddListener(
            (value) =>
            {
                // When CheckHaveMovePath reports a path, the aisle change is not applied directly.
                // Instead a message tip is sent with two callbacks: one removes the path and then
                // applies the edit, and the other writes the component's current aisle count back
                // into the field.
                if (CheckHaveMovePath())
                {
                    MsgTipExtends.SendMsgTipCom(this, () =>
                    {
                        // RemovePath runs first, then the same parse, record and apply steps as
                        // the branch without a path.
                        RemovePath();
                        // In both branches, text that int.TryParse rejects, such as "abc" or an
                        // empty string, changes neither the history nor the component.
                        if (int.TryParse(value, out var number))
                        {
                            // Example: a stored aisle count of 4 and input "6" give dValue 2. That
                            // difference, not 6, goes into the history, and then the value is set
                            // to 6.
                            int dValue = number - _shelvesComponent.aisleNumber.Value;
                            OperationHistoryMgr.Instance.SaveOperationDataToBin(
                                OperationHistoryMgr.E_OperationType.UISetTheParameter,
                                new string[] {ComponentName, (nameof(_shelvesComponent.aisleNumber))},
                                dValue.ToString()
                            );
                            _shelvesComponent.aisleNumber.Value = number;
                        }
                    }, 20066, null, (() =>
                    {
                        // This check keeps the restore callback from touching a component that was
                        // never bound.
                        if (_shelvesComponent != null)
                        {
                            CargoRow.text = _shelvesComponent.aisleNumber.Value.ToString();
                        }
                    }));
                }
                else
                {
                    //尝试解析更改的值
                    if (int.TryParse(value, out var number))
                    {
                        int dValue = number - _shelvesComponent.aisleNumber.Value;
                    
                        OperationHistoryMgr.Instance.SaveOperationDataToBin(
                            OperationHistoryMgr.E_OperationType.UISetTheParameter,
                            new string[] {ComponentName, (nameof(_shelvesComponent.aisleNumber))},
                            dValue.ToString()
                        );

                        _shelvesComponent.aisleNumber.Value = number;
                    }
                }
            });
        //单元尺寸
        mDanYuanChiCunNode.OnValueChangeEvent = (Vector3 vector3) =>
        {
            // GlobalMath converts the edited Vector3 to a Vector3Int before anything is recorded,
            // so the stored gridSize and the recorded difference are both integer vectors.
            Vector3Int changeValue = GlobalMath.TransformVec3ToVec3Int(vector3);
            // The recorded text is the per-axis difference from the current gridSize, formatted by
            // TransformVec3IntToString, with ",0" appended after it.
            OperationHistoryMgr.Instance.SaveOperationDataToBin(
                OperationHistoryMgr.E_OperationType.UISetTheParameter,
                new string[] {ComponentName, (nameof(_shelvesComponent.gridSize))},
                (GlobalMath.TransformVec3IntToString(changeValue - _shelvesComponent.gridSize.Value) + ",0") //添加补充单位
            );
            _shelvesComponent.gridSize.Value = changeValue;
        };
        //每排单元数
        mDanYuanCntInput.onEndEdit.AddListener((value) =>
        {
            // Example: a stored rowsNumber of 3 and input "5" record 2 and set 5. The rowsNumber
            // subscription made in UpdateUI then recomputes CargoColumn from both counts.
            if (int.TryParse(value, out var number))
            {
                int dValue = number - _shelvesComponent.rowsNumber.Value ;
                OperationHistoryMgr.Instance.SaveOperationDataToBin(
                    OperationHistoryMgr.E_OperationType.UISetTheParameter,
                    new string[] {ComponentName, (nameof(_shelvesComponent.rowsNumber))},
                    dValue.ToString()
                );
                _shelvesComponent.rowsNumber.Value = number;
            }
        });

        //每单元列数
        mDanYuanLieCntInput.onEndEdit.AddListener((value) =>
        {
            // Same pattern for columns per unit, which also feeds the derived CargoColumn value.
            if (int.TryParse(value, out var number))
            {
                int dValue = number - _shelvesComponent.posNumberOfGrid.Value;
                OperationHistoryMgr.Instance.SaveOperationDataToBin(
                    OperationHistoryMgr.E_OperationType.UISetTheParameter,
                    new string[] {ComponentName, (nameof(_shelvesComponent.posNumberOfGrid))},
                    dValue.ToString()
                );
                _shelvesComponent.posNumberOfGrid.Value = number;
            }
        });
        
        //层数
        CargoLayer.onEndEdit.AddListener(
            (value) =>
            {
                // The layer count follows the same order: compute the difference, record it, then
                // set the new count.
                if (int.TryParse(value, out var number))
                {
                    int dValue = number - _shelvesComponent.levelNumber.Value;
                    OperationHistoryMgr.Instance.SaveOperationDataToBin(
                        OperationHistoryMgr.E_OperationType.UISetTheParameter,
                        new string[] {ComponentName, (nameof(_shelvesComponent.levelNumber))},
                        dValue.ToString()
                    );
                    _shelvesComponent.levelNumber.Value = number;
                }
            });

        //巷道间距
        mXDJJJInput.onEndEdit.AddListener(
            (value) =>
            {
                // The aisle spacing, entered in cm according to the field's header, is stored as a
                // whole number. Input with a decimal part, such as "12.5", fails int.TryParse and
                // is ignored.
                if (int.TryParse(value, out var number))
                {
                    int dValue = number - _shelvesComponent.aisleWidth.Value ;
                    OperationHistoryMgr.Instance.SaveOperationDataToBin(
                        OperationHistoryMgr.E_OperationType.UISetTheParameter,
                        new string[] {ComponentName, (nameof(_shelvesComponent.aisleWidth))},
                        dValue.ToString()
                    );
                    
                    _shelvesComponent.aisleWidth.Value = number;
                }
            });
        //离地高度（货架腿部高度）
        mLDGDInput.onEndEdit.AddListener(
            (value) =>
            {
                // This field and CargoHeightForGround both write shelvesLegsHeight, and UpdateUI
                // subscribes both texts to it, so an edit in one also shows in the other.
                if (int.TryParse(value, out var number))
                {
                    int dValue = number - _shelvesComponent.shelvesLegsHeight.Value ;
                    OperationHistoryMgr.Instance.SaveOperationDataToBin(
                        OperationHistoryMgr.E_OperationType.UISetTheParameter,
                        new string[] {ComponentName, (nameof(_shelvesComponent.shelvesLegsHeight))},
                        dValue.ToString()
                    );
                    _shelvesComponent.shelvesLegsHeight.Value = number;
                }
            });
        //货架类型
        mHJType.onValueChanged.AddListener((value) =>
        {
            
            // The history stores the old and new option texts as "old,new", not the dropdown index.
            // UpdateUI maps that text back to index 0 or 1.
            string strValue =  mHJType.options[value].text;
            OperationHistoryMgr.Instance.SaveOperationDataToBin(
                OperationHistoryMgr.E_OperationType.UISetTheParameter,
                new string[] {ComponentName, (nameof(_shelvesComponent.shelvesType))},
                _shelvesComponent.shelvesType.Value + "," + strValue
            );
            // The type is set after the history entry is saved. The shelvesType subscription then
            // moves the dropdown with SetValueWithoutNotify, which does not raise onValueChanged a
            // second time.
            _shelvesComponent.shelvesType.Value = strValue;
        });
        
        //离地高度
        CargoHeightForGround.onEndEdit.AddListener(
            (value) =>
            {
                if (int.TryParse(value, out var number))
                {
                    // dValue is taken before the height is written, so even though this handler
                    // sets the value before saving history, the recorded difference is still
                    // measured against the old height.
                    int dValue = number - _shelvesComponent.shelvesLegsHeight.Value;
                    _shelvesComponent.shelvesLegsHeight.Value = number;
                    OperationHistoryMgr.Instance.SaveOperationDataToBin(
                        OperationHistoryMgr.E_OperationType.UISetTheParameter,
                        new string[] {ComponentName, (nameof(_shelvesComponent.shelvesLegsHeight))},
                        dValue.ToString()
                    );
                }
            });
        
        //空载率输入框
        mGoodCreateInputField.onEndEdit.AddListener((value) =>                                  
        {
            //空载率：限制在0%-50%之间
            if (int.TryParse(value, out var number))
            {
                // Worked bounds: "70" becomes 50 and "-5" becomes 0. Each clamped value is written
                // back to the field before the slider is moved.
                if (number > 50)
                {
                    mGoodCreateInputField.text = "50";
                    number = 50;
                }

                if (number < 0)
                {
                    mGoodCreateInputField.text = "0";
                    number = 0;
                }
                mGoodCreateSlider.value = number;
                // The "%" suffix is added after the slider update, so "30" ends as "30%" and a
                // clamped "70" ends as "50%".
                mGoodCreateInputField.text += "%";
                // The difference is taken after clamping and against the stored rate. For example,
                // a stored 10 and input "70" record 40 and store 50.
                int dValue = number - _shelvesComponent.goodsRetentionRate.Value ;
                this._shelvesComponent.goodsRetentionRate.Value = number;
                OperationHistoryMgr.Instance.SaveOperationDataToBin(
                    OperationHistoryMgr.E_OperationType.UISetTheParameter,
                    new string[] {ComponentName, (nameof(_shelvesComponent.goodsRetentionRate))},
                    dValue.ToString()
                );
            }
            else
            {
                //输入清空
                mGoodCreateInputField.text = string.Empty;
            }
        });
        //空载率滑动条
        mGoodCreateSlider.OnEndDragAsObservable().Subscribe(
            (_) =>       
            {
                // Fires when a drag on the slider ends. It is tied to this view with AddTo(this),
                // not to the disposable used in UpdateUI, so it is created only once.
                Debug.Log("滑条结束滑动："+mGoodCreateSlider.value);
                // The slider value is truncated toward zero, so 23.8 becomes 23.
                int value = (int)mGoodCreateSlider.value;
                var strValue = value.ToString();
                // Returns early, recording nothing, when the field already holds exactly the
                // slider's number as text.
                if (mGoodCreateInputField.text.Equals(strValue))
                {
                    return;
                }
                mGoodCreateInputField.text = strValue + "%";
                // Same delta rule as the input field: a stored 10 and a slider value of 25 record
                // 15.
                int dValue = value - _shelvesComponent.goodsRetentionRate.Value;
                _shelvesComponent.goodsRetentionRate.Value = value;
                
                //转化为根据编号修改参数后的数据保存
                string[] newData = new string[]{ComponentName, (nameof(_shelvesComponent.goodsRetentionRate))};
                //保存历史记录
                OperationHistoryMgr.Instance.SaveOperationDataToBin(
                    OperationHistoryMgr.E_OperationType.UISetTheParameter,
                    newData,
                    dValue.ToString()
                );

            }
        ).AddTo(this);
  
    }

    /// <summary>
    /// 组装货架成功后的后续操作
    /// </summary>
    /// <param name="entity"></param>
    public override void UpdateUI(Entity entity)
    {
        // targetTransformComponent, read below for the size texts, is inherited from PropertyView.
        base.UpdateUI(entity);
        
        //添加内容层才可以进行编辑
        this.CargoLayer.interactable = true;
        this.CargoRow.interactable = true;
        //添加货物相关
        mGoodCreateInputField.interactable = true;
        mGoodCreateSlider.interactable = true;
        this.mGoodTypeDropdown.interactable = true;
        
        //箱型数据
        this.mHJType.interactable = true;
        this.mDanYuanCntInput.interactable = true;
        this.mLDGDInput.interactable = true;
        this.mXDJJJInput.interactable = true;
        //单元尺寸
        this.mDanYuanLieCntInput.interactable = true;
        this.mDanYuanChiCunNode.SetIntractable(true);

        // Fetched through Coordinator for the given entity. Every handler from OnInitUI and every
        // subscription below depends on this field being set.
        this._shelvesComponent = Coordinator.Instance.GetComponent<CommonShelves_DefComponent>(entity);
        //初始化编辑数据
        this.CargoRow.text = this._shelvesComponent.aisleNumber.Value.ToString();
        this.CargoLayer.text = this._shelvesComponent.levelNumber.Value.ToString();
        // The column count is derived, not stored: a rowsNumber of 3 and a posNumberOfGrid of 4
        // show 12. The rowsNumber and posNumberOfGrid subscriptions recompute it whenever either
        // count changes.
        this.CargoColumn.text = (this._shelvesComponent.rowsNumber.Value * this._shelvesComponent.posNumberOfGrid.Value).ToString() ?? "";
        this.mXDJJJInput.text = this._shelvesComponent.aisleWidth.Value.ToString();
        this.mLDGDInput.text = this._shelvesComponent.shelvesLegsHeight.ToString();
        
        //监听编辑的数据更新
        _shelvesComponent.aisleWidth.Subscribe((value =>
        {
            // Each subscription here is added to disposable, so its lifetime is tied to that
            // container rather than to this view.
            this.mXDJJJInput.text = value.ToString();
        })).AddTo(disposable);
        _shelvesComponent.shelvesLegsHeight.Subscribe((value =>
        {
            this.mLDGDInput.text = value.ToString();
        })).AddTo(disposable);
        // Only the text "单伸" maps to index 0. Any other shelf type shows as index 1. The dropdown
        // follows the type (also as undo and redo set it) without recording a change.
        _shelvesComponent.shelvesType.Subscribe((value =>
        {
            this.mHJType.SetValueWithoutNotify(value == "单伸" ? 0 : 1);
        })).AddTo(disposable);
        _shelvesComponent.aisleNumber.Subscribe(
            (value) =>
            {
                this.CargoRow.text = value.ToString();
            }).AddTo(disposable);
        _shelvesComponent.levelNumber.Subscribe(
            (value) =>
            {
                this.CargoLayer.text = value.ToString();
            }).AddTo(disposable);
        _shelvesComponent.gridSize.Subscribe((value =>
        {
            // The Vector3Item receives the integer grid size to display.
            this.mDanYuanChiCunNode.UpdateUI(value);
        })).AddTo(disposable);
        _shelvesComponent.rowsNumber.Subscribe((value =>
        {
            this.mDanYuanCntInput.text = value.ToString();
            // Reads both counts from the component rather than the single value passed in, so the
            // product always uses the current values of both.
            this.CargoColumn.text = (this._shelvesComponent.rowsNumber.Value * this._shelvesComponent.posNumberOfGrid.Value).ToString() ?? "";
        })).AddTo(disposable);
        _shelvesComponent.posNumberOfGrid.Subscribe((value =>
        {
            this.mDanYuanLieCntInput.text = value.ToString();
            this.CargoColumn.text = (this._shelvesComponent.rowsNumber.Value * this._shelvesComponent.posNumberOfGrid.Value).ToString() ?? "";
        })).AddTo(disposable);
        
        // Filled from the same shelvesLegsHeight value as mLDGDInput, and kept in step by its own
        // subscription below.
        this.CargoHeightForGround.text = _shelvesComponent.shelvesLegsHeight.Value.ToString();
        _shelvesComponent.shelvesLegsHeight.Subscribe((value =>
        {
            this.CargoHeightForGround.text = value.ToString();
        })).AddTo(disposable);

        // The size texts map x to width, y to height and z to length. They come from the transform
        // component's Size, not from the shelves component.
        mShelfWidthText.text = this.targetTransformComponent.Size.Value.x.ToString() ?? "";
        mShelfHeightText.text = this.targetTransformComponent.Size.Value.y.ToString() ?? "";
        mShelfLengthText.text = this.targetTransformComponent.Size.Value.z.ToString() ?? "";
        targetTransformComponent.Size.Subscribe((newValue =>
        {
            mShelfWidthText.text = newValue.x.ToString();
            mShelfHeightText.text = newValue.y.ToString();
            mShelfLengthText.text = newValue.z.ToString();

        })).AddTo(disposable);


        mGoodCreateInputField.text = "0%";
        //添加初始值
        mGoodCreateInputField.text = this._shelvesComponent.goodsRetentionRate.Value.ToString();
        // The field and the slider start from the stored rate. The field shows the bare number,
        // such as "20", while edits through the handlers leave a "%" suffix, such as "20%".
        mGoodCreateSlider.value = this._shelvesComponent.goodsRetentionRate.Value;
        //滑动条监听
        mGoodCreateSlider.OnPointerClickAsObservable().Subscribe((_)     =>
        {
            // A click on the slider is handled like the end of a drag. This subscription goes into
            // disposable and is created again on each UpdateUI call.
            Debug.Log("滑动条点击:"+mGoodCreateSlider.value);
            // Skips the click when no target transform is bound.
            if (this.targetTransformComponent == null)
            {
                Debug.Log("111");
                return;
            }

            // Truncated to int like the drag handler: 37.6 gives 37, and with a stored 10 the
            // history records 27.
            int value = (int)mGoodCreateSlider.value;
            var strValue = value.ToString();
            if (mGoodCreateInputField.text.Equals(strValue))
            {
                return;
            }
            mGoodCreateInputField.text = strValue + "%";
            int dValue = value - this._shelvesComponent.goodsRetentionRate.Value;
            this._shelvesComponent.goodsRetentionRate.Value = value;
            //转化为根据编号修改参数后的数据保存
            string[] newData = new string[]{ComponentName, (nameof(_shelvesComponent.goodsRetentionRate))};
            //保存历史记录
            OperationHistoryMgr.Instance.SaveOperationDataToBin(
                OperationHistoryMgr.E_OperationType.UISetTheParameter,
                newData,
                dValue.ToString()
            );
        }).AddTo(disposable);
        
        
        //货物类型设置
        mChosePalletTypeView.OnInit(_shelvesComponent,SetPalletName, SetPalletSize);
        // Enabled after OnInit has given the chooser the component and the two pallet callbacks
        // defined below.
        mChosePalletTypeView.SetIntractable(true);
    }

    /// <summary>
    /// Undoes the enabling step of UpdateUI and blanks the displayed values.
    /// </summary>
    public override void ClearUI()
    {
        base.ClearUI();
        this.CargoLayer.interactable = false;
        this.CargoRow.interactable = false;
        this.mDanYuanChiCunNode.SetIntractable(false);
        
        //添加货物相关
        mGoodCreateInputField.interactable = false;
        mGoodCreateSlider.interactable = false;
        mGoodTypeDropdown.interactable = false;
        mChosePalletTypeView.SetIntractable(false);
        //箱型数据
        this.mHJType.interactable = false;
        this.mDanYuanCntInput.interactable = false;
        this.mDanYuanLieCntInput.interactable = false;
        this.mLDGDInput.interactable = false;
        this.mXDJJJInput.interactable = false;

        // Resetting the slider to 0 matches the lower bound of the 0 to 50 range that the input
        // handler enforces.
        mGoodCreateInputField.text = string.Empty;
        mGoodCreateSlider.value = 0;
        mShelfWidthText.text = string.Empty;
        mShelfHeightText.text = string.Empty;
        mShelfLengthText.text = string.Empty;
        this.CargoRow.text = string.Empty;
        this.CargoLayer.text = string.Empty;
        this.CargoColumn.text = string.Empty;
        this.mLDGDInput.text = string.Empty;
        this.mXDJJJInput.text = string.Empty;
        this.CargoHeightForGround.text = string.Empty;
    }

    /// <summary>
    /// Called by the pallet chooser. It stores the name, asks MotionSimulationSystem for that goods
    /// type's default size and applies that size through SetPalletSize. Neither step records
    /// history.
    /// </summary>
    public void SetPalletName(string palletName)
    {
        _shelvesComponent.goodsName.Value = palletName;
        var size=Coordinator.Instance.GetSystem<MotionSimulationSystem>().GetTheGoodsDefaultSize(palletName);
        SetPalletSize(size);
    }

    public void SetPalletSize(Vector3 size)
    {
        // Each axis is truncated by the int cast: (120.9, 80.5, 100.0) gives (120, 80, 100).
        _shelvesComponent.goodsSize.Value = new Vector3Int((int)size.x, (int)size.y, (int)size.z);
    }
    #endregion
}
