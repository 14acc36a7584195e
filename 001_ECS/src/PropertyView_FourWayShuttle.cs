/*
 * Binds a property panel's input boxes, slider and buttons to a shelves component fetched from the
 * entity coordinator, so edits to the layer, row and column grid, leg height, goods retention
 * rate, car speeds and car count are written into that component's reactive values. Each edit
 * records the difference from the old value through OperationHistoryMgr, keyed by the component
 * name and the field name. OnInitUI attaches the listeners, UpdateUI picks the component for the
 * selected entity and subscribes the boxes to its values, and ClearUI disables and blanks the
 * panel. Grid size edits also reset the car count to 1, and column and row edits first ask for
 * confirmation when CheckHaveMovePath reports a path.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx;
using UniRx.Triggers;
using ECS;
using SyvoZo;
using UnityEngine.EventSystems;
public class PropertyView_FourWayShuttle : PropertyView
{
    #region UI组件

    [SerializeField, Header("层")]
    TMP_InputField CargoLayer;
    [SerializeField, Header("排")]
    TMP_InputField CargoRow;
    [SerializeField, Header("列")]
    TMP_InputField CargoColumn;

    [SerializeField]
    TMP_InputField CargoHeightForGround;
    [SerializeField]
    TextMeshProUGUI mShelfLengthText;
    [SerializeField]
    TextMeshProUGUI mShelfWidthText;
    [SerializeField]
    TextMeshProUGUI mShelfHeightText;
    [SerializeField, Header("添加货物相关")]
    TMP_Dropdown mGoodTypeDropdown;
    [SerializeField]
    TMP_InputField mGoodCreateInputField;
    [SerializeField]
    Slider mGoodCreateSlider;
    [SerializeField]
    ChosePalletTypeView mChosePalletTypeView;
    [Header("-------------------------------------")]

    // 车辆相关
    [SerializeField, Header("车辆设置")]
    TMP_InputField mCarMaxSpeedInput;
    [SerializeField]
    TMP_InputField mLiftingSpeedInput;
    [SerializeField]
    TMP_InputField mCarCntInput;
    #endregion

    /// <summary>
    /// Set only by UpdateUI, so every listener assumes a panel has been filled for an entity; most
    /// handlers read it without a null check.
    /// </summary>
    RgvShelves_DefComponent _shelvesComponent;
    /// <summary>
    /// Used as the first entry of each history record's parameter name pair, next to the field name
    /// that changed.
    /// </summary>
    const string ComponentName = "RgvShelves_DefComponent";
    [Header("最小列数")]
    const int mMinColumn = 9;
    [Header("最小排数")]
    const int mMinRow = 10;

    public Button openGridPopBtn;

    /// <summary>
    /// Listeners are added here once; they read _shelvesComponent at the time they fire, so the
    /// same wiring serves whichever entity UpdateUI last loaded.
    /// </summary>
    public override void OnInitUI()
    {
        base.OnInitUI();
        // 添加列 btn 的添加事件
        CargoColumn.onEndEdit.AddListener((value) =>
        {
            // With a path present, the edit goes through a message tip with two delegates: one
            // removes the path and applies the edit, the other puts the box back to the stored
            // column count.
            if (CheckHaveMovePath())
            {
                MsgTipExtends.SendMsgTipCom(this, delegate
                {
                    RemovePath();
                    // 如果字符串中没有一个数字
                    if (int.TryParse(value, out int number) == false)
                        return;
                    // Columns below mMinColumn are raised to it and the box is rewritten, so
                    // typing 5 stores 9 and shows a top-center tip.
                    if (number < mMinColumn)
                    {
                        number = mMinColumn;
                        CargoColumn.text = mMinColumn.ToString();
                        this.SendMsgTipCom(20165, ShowStyleEnum.TopCenterPop);
                    }
                    var gridTable = _shelvesComponent.gridTable;
                    var oldValue = gridTable.Value;
                    var newValue = oldValue;
                    newValue.x = number;
                    // The change is taken against the stored value before assignment: with a grid
                    // of (12,4,15) and input 20, newValue is (20,4,15) and change is (8,0,0).
                    var change = newValue - _shelvesComponent.gridTable.Value;
                    gridTable.Value = newValue;
                    var changeString = GlobalMath.TransformVec3IntToString(change);
                    var parameterNames = new string[] { ComponentName, "gridTable" };
                    // The vector change is turned into a string by GlobalMath before saving, so
                    // history holds the delta rather than the new size.
                    Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, parameterNames, changeString);
                    mCarCntInput.text = "1";
                    _shelvesComponent.carCnt.Value = 1;
                }, 20066, null, delegate
                {
                    // The guard skips the restore if no component has been loaded.
                    if (_shelvesComponent != null)
                    {
                        CargoColumn.text = _shelvesComponent.gridTable.Value.x.ToString();
                    }
                });
            }
            else
            {
                // 如果字符串中没有一个数字
                if (int.TryParse(value, out int number) == false)
                    return;
                if (number < mMinColumn)
                {
                    number = mMinColumn;
                    CargoColumn.text = mMinColumn.ToString();
                    this.SendMsgTipCom(20165, ShowStyleEnum.TopCenterPop);
                }
                var gridTable = _shelvesComponent.gridTable;
                var oldValue = gridTable.Value;
                var newValue = oldValue;
                newValue.x = number;
                var change = newValue - _shelvesComponent.gridTable.Value;
                gridTable.Value = newValue;
                var changeString = GlobalMath.TransformVec3IntToString(change);
                var parameterNames = new string[] { ComponentName, "gridTable" };
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, parameterNames, changeString);
                // The box text and the stored carCnt are both reset to 1 here, as in the row and
                // layer handlers.
                mCarCntInput.text = "1";
                _shelvesComponent.carCnt.Value = 1;
            }
        });
        // 添加排 btn 的添加事件
        CargoRow.onEndEdit.AddListener((value) =>
        {
            if (CheckHaveMovePath())
            {
                MsgTipExtends.SendMsgTipCom(this, delegate
                {
                    RemovePath();
                    // 如果字符串中没有一个数字
                    if (int.TryParse(value, out int number) == false)
                        return;
                    if (number < mMinRow)
                    {
                        number = mMinRow;
                        CargoRow.text = mMinRow.ToString();
                        this.SendMsgTipCom(20163, ShowStyleEnum.TopCenterPop);
                    }
                    var gridTable = _shelvesComponent.gridTable;
                    var oldValue = gridTable.Value;
                    var newValue = oldValue;
                    // The row count lives in z of gridTable, matching the UpdateUI subscription
                    // that shows z in CargoRow.
                    newValue.z = number;
                    var change = newValue - _shelvesComponent.gridTable.Value;
                    gridTable.Value = newValue;
                    var changeString = GlobalMath.TransformVec3IntToString(change);
                    var parameterNames = new string[] { ComponentName, "gridTable" };
                    Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, parameterNames, changeString);
                    mCarCntInput.text = "1";
                }, 20066, null, delegate
                {
                    if (_shelvesComponent != null)
                    {
                        // Restores the row box from z, the same axis this handler writes.
                        CargoRow.text = _shelvesComponent.gridTable.Value.z.ToString();
                    }
                });
            }
            else
            {
                // 如果字符串中没有一个数字
                if (int.TryParse(value, out int number) == false)
                    return;
                if (number < mMinRow)
                {
                    number = mMinRow;
                    CargoRow.text = mMinRow.ToString();
                    this.SendMsgTipCom(20163, ShowStyleEnum.TopCenterPop);
                }
                var gridTable = _shelvesComponent.gridTable;
                var oldValue = gridTable.Value;
                var newValue = oldValue;
                newValue.z = number;
                var change = newValue - _shelvesComponent.gridTable.Value;
                gridTable.Value = newValue;
                var changeString = GlobalMath.TransformVec3IntToString(change);
                var parameterNames = new string[] { ComponentName, "gridTable" };
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, parameterNames, changeString);
                mCarCntInput.text = "1";
                _shelvesComponent.carCnt.Value = 1;
            }
        });
        // 添加层 btn 的添加事件
        CargoLayer.onEndEdit.AddListener((value) =>
        {
            // 如果字符串中没有一个数字
            if (int.TryParse(value, out int number) == false)
                return;
            // Layers are written to y with no minimum and no path check, unlike rows and columns.
            var gridTable = _shelvesComponent.gridTable;
            var oldValue = gridTable.Value;
            var newValue = oldValue;
            newValue.y = number;
            var change = newValue - _shelvesComponent.gridTable.Value;
            gridTable.Value = newValue;
            var changeString = GlobalMath.TransformVec3IntToString(change);
            var parameterNames = new string[] { ComponentName, "gridTable" };
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, parameterNames, changeString);
            _shelvesComponent.carCnt.Value = 1;
            mCarCntInput.text = "1";
        });
        // 货架距离地面高度
        CargoHeightForGround.onEndEdit.AddListener((value) =>
        {
            // 如果字符串中没有一个数字
            if (int.TryParse(value, out int number) == false)
                return;
            // Leg height history stores a plain integer delta: going from 300 to 450 records
            // "150".
            int change = number - _shelvesComponent.shelvesLegsHeight.Value;
            _shelvesComponent.shelvesLegsHeight.Value = number;
            var parameterNames = new string[] { ComponentName, "shelvesLegsHeight" };
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, parameterNames, change.ToString());
        });
        mGoodCreateInputField.onEndEdit.AddListener((value) =>
        {
            // Text that does not parse is cleared and nothing is stored or recorded.
            if (int.TryParse(value, out int number) == false)
            {
                mGoodCreateInputField.text = string.Empty;
                return;
            }
            // The rate is held to 0..50: typing 80 stores 50, typing -3 stores 0, and the box is
            // rewritten to match.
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

            int change = number - _shelvesComponent.goodsRetentionRate.Value;
            _shelvesComponent.goodsRetentionRate.Value = number;
            var parameterNames = new string[] { ComponentName, "goodsRetentionRate" };
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, parameterNames, change.ToString());
            // Setting the slider here fires its value-changed handler, but the box still holds the
            // bare number, so that handler's text comparison matches and it returns without a
            // second history record.
            mGoodCreateSlider.value = number;
            // The percent sign is appended only after the slider is moved, which is what keeps
            // that comparison working.
            mGoodCreateInputField.text += '%';
        });
        // 数量百分比滑条
        mGoodCreateSlider.OnValueChangedAsObservable().Subscribe((value) =>
        {
            Debug.Log("滑条结束滑动：" + mGoodCreateSlider.value);
            // The float slider value is truncated, so 30.7 becomes 30.
            int retentionRate = (int)mGoodCreateSlider.value;
            string retentionRateText = retentionRate.ToString();
            // Returning when the box already shows this number stops a value pushed from the input
            // field or from the component subscription from being recorded again.
            if (mGoodCreateInputField.text.Equals(retentionRateText))
                return;
            mGoodCreateInputField.text = retentionRateText + "%";

            // 如果有组件才往下执行
            if (_shelvesComponent != null)
            {
                // The history delta is computed before the component is updated, against the value
                // still stored.
                int change = retentionRate - _shelvesComponent.goodsRetentionRate.Value;
                var parameterNames = new string[] { ComponentName, "goodsRetentionRate" };
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, parameterNames, change.ToString());
                mGoodCreateInputField.text = _shelvesComponent.goodsRetentionRate.Value.ToString();
                // Assigning the value fires the goodsRetentionRate subscription set up in
                // UpdateUI, which rewrites the box and slider from the stored value.
                _shelvesComponent.goodsRetentionRate.Value = retentionRate;
            }


        }).AddTo(this);
        // At drag end the box usually already holds the value stored during the drag through that
        // subscription, so the comparison matches and nothing is recorded twice.
        mGoodCreateSlider.OnEndDragAsObservable().Subscribe(_ =>
        {
            int retentionRate = (int)mGoodCreateSlider.value;
            string retentionRateText = retentionRate.ToString();

            if (mGoodCreateInputField.text.Equals(retentionRateText))
                return;
            mGoodCreateInputField.text = retentionRateText + "%";
            int change = retentionRate - _shelvesComponent.goodsRetentionRate.Value;
            var parameterNames = new string[] { ComponentName, "goodsRetentionRate" };
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, parameterNames, change.ToString());

            mGoodCreateInputField.text = _shelvesComponent.goodsRetentionRate.Value.ToString();
            _shelvesComponent.goodsRetentionRate.Value = retentionRate;
        }).AddTo(this);
        // 车辆最大速度
        mCarMaxSpeedInput.onEndEdit.AddListener((speed) =>
        {
            if (int.TryParse(speed, out int speed1))
            {
                // Speeds are held to 100..500: 40 becomes 100 and 900 becomes
                // 500, and the box shows the held value.
                if (speed1 < 100)
                {
                    speed1 = 100;
                }

                if (speed1 > 500)
                {
                    speed1 = 500;
                }

                // The delta is saved before the component is updated, so it is measured against
                // the previous speed.
                int change = speed1 - _shelvesComponent.carMaxSpeed.Value;
                var parameterNames = new string[] { ComponentName, "carMaxSpeed" };
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, parameterNames, change.ToString());

                _shelvesComponent.carMaxSpeed.Value = speed1;
                mCarMaxSpeedInput.text = speed1.ToString();
            }
        });
        // 提升机轮速度
        mLiftingSpeedInput.onEndEdit.AddListener((speed) =>
        {
            // Lifting speed uses the same 100..500 hold as car speed: 40 becomes 100 and 900
            // becomes 500.
            if (int.TryParse(speed, out int speed1))
            {
                if (speed1 < 100)
                {
                    speed1 = 100;
                }

                if (speed1 > 500)
                {
                    speed1 = 500;
                }

                int change = speed1 - _shelvesComponent.liftingSpeed.Value;
                var parameterNames = new string[] { ComponentName, "liftingSpeed" };
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, parameterNames, change.ToString());

                _shelvesComponent.liftingSpeed.Value = speed1;
                mLiftingSpeedInput.text = speed1.ToString();
            }
        });
        // 搬送车数量输入
        mCarCntInput.onEndEdit.AddListener((cnt) =>
        {
            if (int.TryParse(cnt, out int cnt1))
            {
                // A maximum of zero is taken to mean the map has not been built yet, so
                // CreateNewMap runs before the limit is read again.
                if (_shelvesComponent.gridMap.GetMaxCarCount() == 0)
                {
                    _shelvesComponent.CreateNewMap();
                }
                // Counts above the map's maximum are lowered to it: with a maximum of 6, entering
                // 10 stores 6 and shows 6; no lower limit is applied.
                if (cnt1 > _shelvesComponent.gridMap.GetMaxCarCount())
                {
                    cnt1 = _shelvesComponent.gridMap.GetMaxCarCount();
                }
                int change = cnt1 - _shelvesComponent.carCnt.Value;
                var parameterNames = new string[] { ComponentName, "carCnt" };
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, parameterNames, change.ToString());
                _shelvesComponent.carCnt.Value = cnt1;
                mCarCntInput.text = cnt1.ToString();
            }
        });
    }

    /// <summary>
    /// Builds the map if shelvesData is missing, marks lifting positions, then opens the grid pop
    /// through the UI system and hands it the component and grid.
    /// </summary>
    public async void OpenPop()
    {
        if(_shelvesComponent.shelvesData == null)
        {
            _shelvesComponent.CreateNewMap();
        }

        for (int i = 0; i < _shelvesComponent.liftingPoses.Count; i++)
        {
            var elev = _shelvesComponent.liftingPoses[i];
            // Each lifting position is written as 3 with y as the first index and x as the second.
            _shelvesComponent.shelvesData[elev.y, elev.x] = 3;
        }

        GridPop pop = await Architecture<UIArch>.Interface.GetSystem<UISystem>().PushPopWindow<GridPop>("GridPop");
        pop.OnEnter();
        // The pop gets the row count and column count each plus 2: a grid of (12,4,15) gives 17
        // and 14.
        pop.SetData(
        _shelvesComponent,
        _shelvesComponent.shelvesData,
        _shelvesComponent.gridTable.Value.z + 2,
        _shelvesComponent.gridTable.Value.x + 2);
    }

    /// <summary>
    /// Returns early when no grid has been built; otherwise it fetches the same GridPop through
    /// PushPopWindow and closes it.
    /// </summary>
    public async void ClosePop()
    {
        if (_shelvesComponent.shelvesData == null)
        {
            return;
        }
        GridPop pop = await Architecture<UIArch>.Interface.GetSystem<UISystem>().PushPopWindow<GridPop>("GridPop");
        pop.ClosePop();
    }

    /// <summary>
    /// Enables the goods controls, loads the selected entity's shelves component and subscribes the
    /// boxes to its values, adding each subscription to disposable.
    /// </summary>
    public override void UpdateUI(ECS.Entity entity)
    {
        base.UpdateUI(entity);

        mGoodCreateInputField.interactable = true;
        mGoodCreateSlider.interactable = true;
        mGoodTypeDropdown.interactable = true;
        openGridPopBtn.interactable = true;
        // Every listener from OnInitUI works on this component from now on.
        _shelvesComponent = Singleton<Coordinator>.Instance.GetComponent<RgvShelves_DefComponent>(entity);
        _shelvesComponent.gridTable.Subscribe(value =>
        {
            // 刷新层排列编辑框上显示的数据
            CargoRow.text = value.z.ToString();
            CargoLayer.text = value.y.ToString();
            CargoColumn.text = value.x.ToString();
        }).AddTo(disposable);

        _shelvesComponent.shelvesLegsHeight.Subscribe(value =>
        {
            // 刷新货架距离地面高度编辑框上显示的数据
            CargoHeightForGround.text = value.ToString();
        }).AddTo(disposable);

        // Size maps x to width, y to height and z to length.
        targetTransformComponent.Size.Subscribe(newValue =>
        {
            mShelfWidthText.text = newValue.x.ToString();
            mShelfHeightText.text = newValue.y.ToString();
            mShelfLengthText.text = newValue.z.ToString();
        }).AddTo(disposable);


        // 添加货物设置滑条
        _shelvesComponent.goodsRetentionRate.Subscribe(_ =>
        {
            mGoodCreateInputField.text = _shelvesComponent.goodsRetentionRate.Value.ToString();
            mGoodCreateSlider.value = _shelvesComponent.goodsRetentionRate.Value;
        }).AddTo(disposable);
        // The box and slider are also set directly from the current rate after subscribing.
        mGoodCreateInputField.text = _shelvesComponent.goodsRetentionRate.Value.ToString();
        mGoodCreateSlider.value = _shelvesComponent.goodsRetentionRate.Value;

        // The pallet view gets SetPalletName and SetPalletSize as callbacks, so its choices write
        // into this component.
        mChosePalletTypeView.OnInit(_shelvesComponent, SetPalletName, SetPalletSize);
        mChosePalletTypeView.SetIntractable(true);
        mCarMaxSpeedInput.text = _shelvesComponent.carMaxSpeed.Value.ToString();
        mLiftingSpeedInput.text = _shelvesComponent.liftingSpeed.Value.ToString();
        mCarCntInput.text = _shelvesComponent.carCnt.Value.ToString();
    }

    /// <summary>
    /// Disables the goods and grid controls, closes the grid pop and blanks the boxes, leaving the
    /// car count showing 0.
    /// </summary>
    public override void ClearUI()
    {
        base.ClearUI();
        mGoodCreateInputField.interactable = false;
        mGoodCreateSlider.interactable = false;
        mGoodTypeDropdown.interactable = false;
        // ClosePop is async void and is not awaited, so the lines after it run before the pop has
        // been fetched and closed.
        ClosePop();
        mChosePalletTypeView.SetIntractable(false);
        openGridPopBtn.interactable = false;

        // 添加货物相关
        mGoodCreateInputField.text = string.Empty;
        mGoodCreateSlider.interactable = false;
        // 模型数据相关
        mShelfWidthText.text = string.Empty;
        mShelfHeightText.text = string.Empty;
        mShelfLengthText.text = string.Empty;
        CargoRow.text = string.Empty;
        CargoLayer.text = string.Empty;
        CargoColumn.text = string.Empty;
        // 车辆相关
        mCarCntInput.text = "0";
        mCarMaxSpeedInput.text = string.Empty;
        mLiftingSpeedInput.text = string.Empty;
        CargoHeightForGround.text = string.Empty;
    }
    #region 托盘名字设置和托盘名字变化触发的回调函数

    /// <summary>
    /// Stores the pallet name, then looks up that pallet's default size from MotionSimulationSystem
    /// and writes it through SetPalletSize.
    /// </summary>
    public void SetPalletName(string palletName)
    {
        _shelvesComponent.goodsName.Value = palletName;
        Vector3Int defaultSize = Coordinator.Instance.GetSystem<MotionSimulationSystem>().GetTheGoodsDefaultSize(palletName);
        SetPalletSize(defaultSize);
    }
    #endregion
    /// <summary>
    /// Each axis is cast to int, which truncates toward zero: (1.9, 2.2, 0.5) is stored as (1, 2,
    /// 0).
    /// </summary>
    public void SetPalletSize(Vector3 size)
    {
        _shelvesComponent.goodsSize.Value = new Vector3Int((int)size.x, (int)size.y, (int)size.z);
    }
}
