/*
 * Property panel for a shelf entity, plus a second small panel for a rotating entity's speed
 * setting. UpdateUI looks up the entity's CommonShelves_DefComponent. It fills the grid size, row,
 * column, layer, aisle width, retention rate and pallet controls from that component and
 * subscribes the fields to its reactive values. OnInitUI wires the edit handlers once, and they
 * act on whichever component UpdateUI stored last, so UpdateUI must run before any edit lands.
 * Each handler writes the new value into the component and records the signed change with
 * OperationHistoryMgr under the component and field names. Grid size, row and column edits on an
 * entity with a move path go through SendMsgTipCom and remove the path before applying.
 */
using System;
using DG.Tweening;
using ECS;
using TMPro;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 立体货架属性界面
/// </summary>
public class PropertyView_StorefrontShelf : PropertyView
{
    /// <summary>
    /// Grid size editors: the handlers in OnInitUI map length to gridSize.z, width to gridSize.x
    /// and height to gridSize.y.
    /// </summary>
    [SerializeField] private Vector3ItemNode CargoLenth;
    [SerializeField] private Vector3ItemNode CargoWidth;
    [SerializeField] private Vector3ItemNode CargoHeight;
    /// <summary>
    /// Layer, row, column and aisle width are plain text fields applied on end of edit, not on each
    /// keystroke.
    /// </summary>
    [SerializeField] private TMP_InputField CargoLayer;
    [SerializeField] private TMP_InputField CargoRow;
    [SerializeField] private TMP_InputField CargoColumn;
    [SerializeField] private TMP_InputField RoadwayWidth;


    /// <summary>
    /// Read-only labels for the entity transform's Size, kept current by a subscription in
    /// UpdateUI: width is x, height y, length z.
    /// </summary>
    [SerializeField] private TextMeshProUGUI mShelfLengthText;
    [SerializeField] private TextMeshProUGUI mShelfWidthText;
    [SerializeField] private TextMeshProUGUI mShelfHeightText;

    [Header("添加货物相关")]
    [SerializeField]
    private TMP_Dropdown mGoodTypeDropdown;

    /// <summary>
    /// The retention input and slider mirror each other; the input accepts 0 to 50 and shows the
    /// value with a "%" suffix.
    /// </summary>
    [SerializeField] private TMP_InputField mGoodCreateInputField;

    [SerializeField] private Slider mGoodCreateSlider;

    /// <summary>
    /// Pallet chooser; UpdateUI hands it the component and the SetPalletName and SetPalletSize
    /// callbacks.
    /// </summary>
    [SerializeField] private ChosePalletTypeView mChosePalletTypeView;

    /// <summary>
    /// Holds the component of the entity shown now, replaced on every UpdateUI; every edit handler
    /// reads and writes through this reference.
    /// </summary>
    [Header("-------------------------------------")]
    private CommonShelves_DefComponent _shelvesComponent;

    /// <summary>
    /// First of the two strings in each history entry; the second is the field name taken with
    /// nameof.
    /// </summary>
    private const string ComponentName = "CommonShelves_DefComponent";

    public override void OnInitUI()
    {
        base.OnInitUI();
        //添加长宽高的输入框事件监听 
        CargoLenth.OnInit(true, 1000, 1);
        // The node hands over a parsed integer; only the z part of gridSize changes, while x and y
        // keep their stored values.
        CargoLenth.AddAction((value, old) =>
        {
            // With a move path present the change is not applied directly: the first callback
            // given to SendMsgTipCom removes the path and then applies the change, and the last
            // callback writes the stored z back into the field.
            if (CheckHaveMovePath())
            {
                this.SendMsgTipCom(() =>
                {
                    RemovePath();
                    Vector3Int size = _shelvesComponent.gridSize.Value;
                    size.z = value;
                    // The difference must be taken before the assignment, or both sides would be
                    // equal and the history would record zero. Example: stored (10, 5, 8) and
                    // typed 12 give size (10, 5, 12) and difference (0, 0, 4).
                    Vector3Int difference = size - _shelvesComponent.gridSize.Value;
                    _shelvesComponent.gridSize.Value = size;
                    string diff = GlobalMath.TransformVec3IntToString(difference);
                    string[] strs = {ComponentName, nameof(_shelvesComponent.gridSize)};
                    // Only the change is recorded, as a string, under the component and field
                    // name.
                    Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                        OperationHistoryMgr.E_OperationType.UISetTheParameter, strs, diff);
                }, 20066, null, () =>
                {
                    // Puts the field back to the stored z, so it matches the component when this
                    // callback runs instead of the change.
                    if (_shelvesComponent != null)
                    {
                        CargoLenth.SetData(_shelvesComponent.gridSize.Value.z.ToString());
                    }
                });
                // Returning keeps the direct branch below from applying the same edit a second
                // time.
                return;
            }

            {
                Vector3Int size = _shelvesComponent.gridSize.Value;
                size.z = value;
                Vector3Int difference = size - _shelvesComponent.gridSize.Value;
                _shelvesComponent.gridSize.Value = size;
                string diff = GlobalMath.TransformVec3IntToString(difference);
                string[] strs = {ComponentName, nameof(_shelvesComponent.gridSize)};
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                    OperationHistoryMgr.E_OperationType.UISetTheParameter, strs, diff);
                // Echoes the stored value back so the field shows exactly what was kept.
                if (_shelvesComponent != null)
                {
                    CargoLenth.SetData(_shelvesComponent.gridSize.Value.z.ToString());
                }
            }
        });
        // Same flow as length but for gridSize.x. The arguments true, 1000, 1 follow the order in
        // which Vector3Item passes interactable, max and min to this node type.
        CargoWidth.OnInit(true, 1000, 1);
        CargoWidth.AddAction((value, old) =>
        {
            if (CheckHaveMovePath())
            {
                this.SendMsgTipCom(() =>
                {
                    RemovePath();
                    Vector3Int size = _shelvesComponent.gridSize.Value;
                    size.x = value;
                    Vector3Int difference = size - _shelvesComponent.gridSize.Value;
                    _shelvesComponent.gridSize.Value = size;
                    string diff = GlobalMath.TransformVec3IntToString(difference);
                    string[] strs = {ComponentName, nameof(_shelvesComponent.gridSize)};
                    Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                        OperationHistoryMgr.E_OperationType.UISetTheParameter, strs, diff);
                }, 20066, null, () =>
                {
                    if (_shelvesComponent != null)
                    {
                        CargoWidth.SetData(_shelvesComponent.gridSize.Value.x.ToString());
                    }
                });
                return;
            }

            {
                Vector3Int size = _shelvesComponent.gridSize.Value;
                size.x = value;
                Vector3Int difference = size - _shelvesComponent.gridSize.Value;
                _shelvesComponent.gridSize.Value = size;
                string diff = GlobalMath.TransformVec3IntToString(difference);
                string[] strs = {ComponentName, nameof(_shelvesComponent.gridSize)};
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                    OperationHistoryMgr.E_OperationType.UISetTheParameter, strs, diff);
                if (_shelvesComponent != null)
                {
                    CargoWidth.SetData(_shelvesComponent.gridSize.Value.x.ToString());
                }
            }
        });
        // Height maps to gridSize.y; otherwise the flow matches length and width.
        CargoHeight.OnInit(true, 1000, 1);
        CargoHeight.AddAction((value, old) =>
        {
            if (CheckHaveMovePath())
            {
                this.SendMsgTipCom(() =>
                {
                    RemovePath();
                    Vector3Int size = _shelvesComponent.gridSize.Value;
                    size.y = value;
                    Vector3Int difference = size - _shelvesComponent.gridSize.Value;
                    _shelvesComponent.gridSize.Value = size;
                    string diff = GlobalMath.TransformVec3IntToString(difference);
                    string[] strs = {ComponentName, nameof(_shelvesComponent.gridSize)};
                    Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                        OperationHistoryMgr.E_OperationType.UISetTheParameter, strs, diff);
                }, 20066, null, () =>
                {
                    if (_shelvesComponent != null)
                    {
                        CargoHeight.SetData(_shelvesComponent.gridSize.Value.y.ToString());
                    }
                });
                return;
            }

            {
                Vector3Int size = _shelvesComponent.gridSize.Value;
                size.y = value;
                Vector3Int difference = size - _shelvesComponent.gridSize.Value;
                _shelvesComponent.gridSize.Value = size;
                string diff = GlobalMath.TransformVec3IntToString(difference);
                string[] strs = {ComponentName, nameof(_shelvesComponent.gridSize)};
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                    OperationHistoryMgr.E_OperationType.UISetTheParameter, strs, diff);
                if (_shelvesComponent != null)
                {
                    CargoHeight.SetData(_shelvesComponent.gridSize.Value.y.ToString());
                }
            }
        });
        //添加行列层道巷道数量改变输入框事件监听
        CargoRow.onEndEdit.AddListener((value) =>
        {
            // rowsNumber is replaced as a whole, and the history stores the new value minus the
            // old: 4 stored and 6 typed records "2".
            if (CheckHaveMovePath())
            {
                this.SendMsgTipCom(() =>
                {
                    // Text that does not parse is ignored: nothing is stored or recorded, the path
                    // stays, and the field keeps the invalid text.
                    if (!int.TryParse(value, out int result))
                    {
                        return;
                    }
                    // RemovePath runs only once the text parses, so invalid text never drops the
                    // path.
                    RemovePath();

                    //进行减操作与项目历史步骤中取值操作达到相反值，实现撤销操作
                    int difference = result - _shelvesComponent.rowsNumber.Value;
                    string[] strs = {ComponentName, nameof(_shelvesComponent.rowsNumber)};
                    Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                        OperationHistoryMgr.E_OperationType.UISetTheParameter, strs, difference.ToString());
                    // The history is saved before the value is stored, but the difference was
                    // already computed, so the recorded number is the same either way.
                    _shelvesComponent.rowsNumber.Value = result;
                }, 20066, null, () =>
                {
                    if (_shelvesComponent != null)
                    {
                        // Resets the field from the stored rowsNumber.
                        CargoRow.text = _shelvesComponent.rowsNumber.Value.ToString();
                    }
                });
                return;
            }

            {
                // Without a move path the edit applies at once, with the same parse rule as the
                // confirm branch.
                if (!int.TryParse(value, out int result))
                {
                    return;
                }

                //进行减操作与项目历史步骤中取值操作达到相反值，实现撤销操作
                int difference = result - _shelvesComponent.rowsNumber.Value;
                string[] strs = {ComponentName, nameof(_shelvesComponent.rowsNumber)};
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                    OperationHistoryMgr.E_OperationType.UISetTheParameter, strs, difference.ToString());
                _shelvesComponent.rowsNumber.Value = result;
            }
        });
        CargoColumn.onEndEdit.AddListener((value) =>
        {
            // Column edits target aisleNumber, with the same confirm-then-apply flow as rows.
            if (CheckHaveMovePath())
            {
                this.SendMsgTipCom(() =>
                {
                    if (!int.TryParse(value, out int result))
                    {
                        return;
                    }
                    RemovePath();

                    int difference = result - _shelvesComponent.aisleNumber.Value;
                    string[] strs = {ComponentName, nameof(_shelvesComponent.aisleNumber)};
                    Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                        OperationHistoryMgr.E_OperationType.UISetTheParameter, strs, difference.ToString());
                    _shelvesComponent.aisleNumber.Value = result;
                }, 20066, null, () =>
                {
                    if (_shelvesComponent != null)
                    {
                        CargoColumn.text = _shelvesComponent.aisleNumber.Value.ToString();
                    }
                });
                return;
            }

            {
                if (!int.TryParse(value, out int result))
                {
                    return;
                }

                int difference = result - _shelvesComponent.aisleNumber.Value;
                string[] strs = {ComponentName, nameof(_shelvesComponent.aisleNumber)};
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                    OperationHistoryMgr.E_OperationType.UISetTheParameter, strs, difference.ToString());
                _shelvesComponent.aisleNumber.Value = result;
            }
        });
        // Layer and aisle width skip the move-path check, so these edits never prompt and never
        // remove the path.
        CargoLayer.onEndEdit.AddListener((value) =>
        {
            if (!int.TryParse(value, out int result))
            {
                return;
            }

            int difference = result - _shelvesComponent.levelNumber.Value;
            string[] strs = {ComponentName, nameof(_shelvesComponent.levelNumber)};
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                OperationHistoryMgr.E_OperationType.UISetTheParameter, strs, difference.ToString());
            _shelvesComponent.levelNumber.Value = result;
        });
        // aisleWidth is assigned before the history entry is saved; the difference is computed
        // first, so the recorded value is unaffected.
        RoadwayWidth.onEndEdit.AddListener((value) =>
        {
            if (!int.TryParse(value, out int result))
            {
                return;
            }

            int difference = result - _shelvesComponent.aisleWidth.Value;
            _shelvesComponent.aisleWidth.Value = result;
            string[] strs = {ComponentName, nameof(_shelvesComponent.aisleWidth)};
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                OperationHistoryMgr.E_OperationType.UISetTheParameter, strs, difference.ToString());
        });
        // Text that is not an int, including text that still carries the "%" suffix, clears the
        // field and leaves the stored rate unchanged.
        mGoodCreateInputField.onEndEdit.AddListener((value) =>
        {
            if (!int.TryParse(value, out int result))
            {
                //数据为非规定数据格式
                mGoodCreateInputField.text = string.Empty;
            }
            else
            {
                //数据格式正确,判断是否超出范围
                if (result > 50)
                {
                    // Out-of-range input is clamped to 0..50 and the field is rewritten; 75
                    // becomes 50, -3 becomes 0, and the clamped value is the one stored.
                    mGoodCreateInputField.text = 50.ToString();
                    result = 50;
                }

                if (result < 0)
                {
                    mGoodCreateInputField.text = 0.ToString();
                    result = 0;
                }

                // The slider follows the clamped value, then "%" is appended to the field text, so
                // 30 shows as "30%".
                mGoodCreateSlider.value = result;
                mGoodCreateInputField.text += "%";
                //进行减操作与项目历史步骤中取值操作达到相反值，实现撤销操作
                int difference = result - _shelvesComponent.goodsRetentionRate.Value;
                _shelvesComponent.goodsRetentionRate.Value = result;
                string[] strs = {ComponentName, nameof(_shelvesComponent.goodsRetentionRate)};
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                    OperationHistoryMgr.E_OperationType.UISetTheParameter, strs, difference.ToString());
            }
        });
        // When a slider drag ends, its value is truncated to int, shown with "%", stored as the
        // rate and recorded in history. AddTo(this) ties the subscription to this object's
        // lifetime.
        mGoodCreateSlider.OnEndDragAsObservable().Subscribe((_) =>
        {
            Debug.Log("滑条结束滑动：" + mGoodCreateSlider.value);
            int result = (int)mGoodCreateSlider.value;
            string resultValue = result.ToString();
            if (mGoodCreateInputField.text.Equals(resultValue))
            {
                return;
            }

            mGoodCreateInputField.text = resultValue + "%";
            //进行减操作与项目历史步骤中取值操作达到相反值，实现撤销操作
            int difference = result - _shelvesComponent.goodsRetentionRate.Value;
            _shelvesComponent.goodsRetentionRate.Value = result;
            string[] strs = {ComponentName, nameof(_shelvesComponent.goodsRetentionRate)};
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                OperationHistoryMgr.E_OperationType.UISetTheParameter, strs, difference.ToString());
        }).AddTo(this);
    }

    /// <summary>
    /// Binds the panel to a new entity: stores its shelf component, enables the controls, fills the
    /// fields and subscribes each one to its reactive value. These subscriptions go into disposable
    /// and end when it is disposed.
    /// </summary>
    public override void UpdateUI(Entity entity)
    {
        base.UpdateUI(entity);
        mGoodCreateInputField.interactable = true;
        mGoodCreateSlider.interactable = true;
        mGoodTypeDropdown.interactable = true;

        // The handlers from OnInitUI work on this reference, so it must be replaced before any
        // field is filled.
        _shelvesComponent = Singleton<Coordinator>.Instance.GetComponent<CommonShelves_DefComponent>(entity);
        CargoLenth.Interactable(true);
        CargoWidth.Interactable(true);
        CargoHeight.Interactable(true);
        // Length shows z, width x and height y, matching the handlers in OnInitUI.
        CargoLenth.SetData(_shelvesComponent.gridSize.Value.z.ToString());
        CargoWidth.SetData(_shelvesComponent.gridSize.Value.x.ToString());
        CargoHeight.SetData(_shelvesComponent.gridSize.Value.y.ToString());
        // A UniRx ReactiveProperty pushes its current value on subscribe; later changes refresh
        // all three fields.
        _shelvesComponent.gridSize.Subscribe(value =>
        {
            CargoLenth.SetData(value.z.ToString());
            CargoWidth.SetData(value.x.ToString());
            CargoHeight.SetData(value.y.ToString());
        }).AddTo(disposable);

        CargoRow.text = _shelvesComponent.rowsNumber.Value.ToString();
        CargoLayer.text = _shelvesComponent.levelNumber.Value.ToString();
        CargoColumn.text = _shelvesComponent.aisleNumber.Value.ToString();
        _shelvesComponent.rowsNumber.Subscribe(value => { CargoRow.text = _shelvesComponent.rowsNumber.Value.ToString(); })
            .AddTo(disposable);

        _shelvesComponent.aisleNumber.Subscribe(value => { CargoColumn.text = value.ToString(); })
            .AddTo(disposable);

        _shelvesComponent.levelNumber.Subscribe(value => { CargoLayer.text = value.ToString(); })
            .AddTo(disposable);


        // Aisle width gets the same fill-then-subscribe treatment.
        RoadwayWidth.text = _shelvesComponent.aisleWidth.Value.ToString();
        _shelvesComponent.aisleWidth.Subscribe(value => { RoadwayWidth.text = value.ToString(); })
            .AddTo(disposable);
        // These labels show the transform's Size, separate from the grid size fields above.
        mShelfWidthText.text = targetTransformComponent.Size.Value.x.ToString() ?? "";
        mShelfHeightText.text = targetTransformComponent.Size.Value.y.ToString() ?? "";
        mShelfLengthText.text = targetTransformComponent.Size.Value.z.ToString() ?? "";
        targetTransformComponent.Size.Subscribe(newValue =>
            {
                mShelfWidthText.text = newValue.x.ToString();
                mShelfHeightText.text = newValue.y.ToString();
                mShelfLengthText.text = newValue.z.ToString();
            })
            .AddTo(disposable);
        // The field ends up holding the bare stored number with no "%" suffix, and the slider is
        // set to the same value.
        mGoodCreateInputField.text = "0%";
        mGoodCreateInputField.text = _shelvesComponent.goodsRetentionRate.Value.ToString();
        mGoodCreateSlider.value = _shelvesComponent.goodsRetentionRate.Value;
        //滑动条的事件监听 
        mGoodCreateSlider.OnPointerClickAsObservable().Subscribe(_ =>
        {
            Debug.Log("滑动条点击:" + mGoodCreateSlider.value);
            // A slider click applies the value the same way as drag end, and does nothing when no
            // transform component is bound.
            if (targetTransformComponent == null)
            {
                Debug.Log("111");
                return;
            }

            // Truncates the float, so 23.7 becomes 23.
            int result = (int)mGoodCreateSlider.value;
            string resultValue = result.ToString();
            if (mGoodCreateInputField.text.Equals(resultValue))
            {
                return;
            }

            mGoodCreateInputField.text = resultValue + "%";
            //进行减操作与项目历史步骤中取值操作达到相反值，实现撤销操作
            int difference = result - _shelvesComponent.goodsRetentionRate.Value;
            _shelvesComponent.goodsRetentionRate.Value = result;
            string[] strs = {ComponentName, nameof(_shelvesComponent.goodsRetentionRate)};
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                OperationHistoryMgr.E_OperationType.UISetTheParameter, strs, difference.ToString());
        }).AddTo(disposable);

        // Choices made in the pallet chooser reach the component through SetPalletName and
        // SetPalletSize below.
        mChosePalletTypeView.OnInit(_shelvesComponent, SetPalletName, SetPalletSize);
        mChosePalletTypeView.SetIntractable(true);
    }

    /// <summary>
    /// Disables and blanks the controls; the cached shelf component is left in place.
    /// </summary>
    public override void ClearUI()
    {
        base.ClearUI();
        mGoodCreateInputField.interactable = false;
        mGoodCreateSlider.interactable = false;
        mGoodTypeDropdown.interactable = false;
        mChosePalletTypeView.SetIntractable(false);
        mGoodCreateInputField.text = string.Empty;
        mGoodCreateSlider.value = 0;
        mShelfWidthText.text = string.Empty;
        mShelfHeightText.text = string.Empty;
        mShelfLengthText.text = string.Empty;
        CargoLenth.Interactable(false);
        CargoWidth.Interactable(false);
        CargoHeight.Interactable(false);
        CargoRow.text = string.Empty;
        CargoLayer.text = string.Empty;
        CargoColumn.text = string.Empty;
    }

    /// <summary>
    /// Stores the pallet name, then fetches that pallet's default size from MotionSimulationSystem
    /// and stores it, so a name change also resets the size.
    /// </summary>
    public void SetPalletName(string palletName)
    {
        _shelvesComponent.goodsName.Value = palletName;
        Vector3Int defaultSize = Singleton<Coordinator>.Instance.GetSystem<MotionSimulationSystem>()
            .GetTheGoodsDefaultSize(palletName);
        // The Vector3Int converts implicitly to Vector3 for this call.
        SetPalletSize(defaultSize);
    }

    /// <summary>
    /// Each part is cast to int, truncating toward zero: (1.9, 2.2, 3.7) becomes (1, 2, 3).
    /// </summary>
    public void SetPalletSize(Vector3 size)
    {
        _shelvesComponent.goodsSize.Value = new Vector3Int((int)size.x, (int)size.y, (int)size.z);
    }
}


/// <summary>
/// Panel for an entity whose AnimatorComponent holds a rotation speed at Speeds[2]; the dropdown
/// picks 90 at index 0 or 180 at index 1.
/// </summary>
public class PropertyView_XZ : PropertyView
{
    [SerializeField] private TMP_Dropdown rotationType;
    /// <summary>
    /// Animator of the shown entity, fetched lazily by the OnInitUI listener and replaced on each
    /// UpdateUI.
    /// </summary>
    private AnimatorComponent animatorComponent = null;

    public override void OnInitUI()
    {
        base.OnInitUI();
        // The dropdown is optional; Unity's object check skips all wiring when it is unassigned.
        if (rotationType)
        {
            rotationType.onValueChanged.AddListener(value =>
            {
                // The listener may fire before UpdateUI has looked the animator up, so it fetches
                // it from the bound transform's owner on first use.
                if (animatorComponent == null)
                {
                    animatorComponent =
                        Singleton<Coordinator>.Instance.GetComponent<AnimatorComponent>(
                            targetTransformComponent.Owner);
                }

                // Index 1 sets 180; any other index sets 90.
                animatorComponent.Speeds[2] = value == 1 ? 180 : 90;
            });
        }
    }

    public override void UpdateUI(Entity entity)
    {
        base.UpdateUI(entity);
        if (rotationType)
        {
            rotationType.interactable = true;
            // The shown entity's own animator component, which the dropdown's listeners write to.
            animatorComponent =
                Singleton<Coordinator>.Instance.GetComponent<AnimatorComponent>(targetTransformComponent.Owner);
            // The index comes from the stored speed: 180 gives 1 and anything else gives 0.
            rotationType.value = animatorComponent.Speeds[2] == 180 ? 1 : 0;
            // The caption is written directly from the index.
            rotationType.captionText.text = rotationType.value == 0 ? "90°" : "180°";
            rotationType.onValueChanged.AddListener(value =>
            {
                animatorComponent.Speeds[2] = value == 1 ? 180 : 90;
            });
        }
    }

    public override void ClearUI()
    {
        base.ClearUI();
        rotationType.interactable = false;
    }
}
