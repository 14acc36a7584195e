/*
 * Property panel for a multi-level shelf entity that edits its MultiRgvShelves_DefComponent.
 * OnInitUI attaches listeners to the inputs, the slider and the vehicle settings, and each handler
 * reads _shelvesComponent, so UpdateUI must have bound an entity before the user edits. Most
 * parameter edits compute new minus current, record that delta with OperationHistoryMgr under the
 * component name and the field name, and then set the reactive property. UpdateUI fills the
 * controls and subscribes to the component's reactive properties through disposable so that later
 * changes refresh the fields; ClearUI blanks and disables them.
 */
using System;
using BestHTTP.Extensions;
using ECS;
using ICSharpCode.SharpZipLib;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityEngine.Experimental.GlobalIllumination;
using UnityEngine.Rendering.Universal;
using Action = System.Action;

public class PropertyView_MultilayerGarage : PropertyView
{
    [SerializeField]
    [Header("层")]  
    private TMP_InputField  CargoLayer;
    [SerializeField]
    [Header("巷道")]  
    private TMP_InputField CargoRow;
    /// <summary>
    /// Display only: no listener is attached, and its text is rowsNumber times posNumberOfGrid,
    /// e.g. 4 units per row with 3 columns each shows 12.
    /// </summary>
    [SerializeField]
    [Header("列")]  
    private TMP_InputField CargoColumn;
    
    
    [SerializeField]
    [Header("单元尺寸")]
    private Vector3Item mDanYuanChiCunNode;
    [SerializeField]
    [Header("每排单元数")]
    private TMP_InputField mDanYuanCntInput;
    [SerializeField]
    [Header("每单元列数")]
    private TMP_InputField mDanYuanLieCntInput;
    [SerializeField]
    private TMP_InputField CargoHeightForGround;

    /// <summary>
    /// Read-only labels fed from targetTransformComponent.Size: x goes to width, y to height, z to
    /// length.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI mShelfLengthText;
    [SerializeField]
    private TextMeshProUGUI mShelfWidthText;
    [SerializeField]
    private TextMeshProUGUI mShelfHeightText;
    
    [SerializeField]
    [Header("添加货物相关")]
    private TMP_Dropdown mGoodTypeDropdown;
    [SerializeField]
    private TMP_InputField mGoodCreateInputField;
    [SerializeField]
    private Slider mGoodCreateSlider;
    [SerializeField]
    private ChosePalletTypeView mChosePalletTypeView;

    [Header("-------------------------------------")] 
    [Header("车辆设置")]
    [SerializeField]
    private TMP_InputField mCarMaxSpeedInput;
    [SerializeField]
    private TMP_InputField mLiftingSpeedInput;

    [SerializeField]
    private TMP_InputField mCarCntInput;
    
    /// <summary>
    /// Component of the entity bound by the latest UpdateUI; every handler registered in OnInitUI
    /// writes through it.
    /// </summary>
    MultiRgvShelves_DefComponent _shelvesComponent;

    /// <summary>
    /// First element of each history path, paired with the edited field's name.
    /// </summary>
    private const string ComponentName = nameof(MultiRgvShelves_DefComponent);
    
    public override void OnInitUI()
    {
        base.OnInitUI();

        //##巷道数
        CargoRow.onEndEdit.AddListener(value =>
        {
            // When CheckHaveMovePath reports a path, the aisle change waits for a confirmation tip
            // (message id 20066): the first callback removes the path and applies the value, the
            // last restores the field text from the component.
            if (CheckHaveMovePath())
            {
                this.SendMsgTipCom(() =>
                {
                    // RemovePath runs before parsing, so a confirmed non-numeric entry still
                    // removes the path while leaving aisleNumber unchanged.
                    RemovePath();
                    if (!int.TryParse(value, out int newRowValue))
                    {
                        return;
                    }
                    // Delta is new minus current, e.g. 4 aisles edited to 6 records "2"; it must
                    // be taken before the assignment below overwrites the current value.
                    var delta = newRowValue - _shelvesComponent.aisleNumber.Value;
                    Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                        OperationHistoryMgr.E_OperationType.UISetTheParameter,
                        new string[]{ ComponentName, nameof(_shelvesComponent.aisleNumber),}, 
                        delta.ToString()
                    );
                    _shelvesComponent.aisleNumber.Value = int.Parse(value);
                }, 20066, null, () =>
                {
                    if (_shelvesComponent != null)
                    {
                        CargoRow.text = _shelvesComponent.aisleNumber.Value.ToString();
                    }
                });
            }
            else
            {
                // Without a path, the same parse, record and assign sequence runs without
                // confirmation.
                if (!int.TryParse(value, out int newRowValue))
                {
                        return;
                    }
                
                var delta = newRowValue - _shelvesComponent.aisleNumber.Value;
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                    OperationHistoryMgr.E_OperationType.UISetTheParameter,
                    new string[]{ ComponentName, nameof(_shelvesComponent.aisleNumber),}, 
                    delta.ToString()
                );
    
                _shelvesComponent.aisleNumber.Value = int.Parse(value);
            }
        });
        
        //##单元尺寸
        mDanYuanChiCunNode.OnValueChangeEvent = vector3 =>
        {
            // The vector is converted to integers by GlobalMath before the difference is taken,
            // and the formatted difference gets ",0" appended before it is saved.
            Vector3Int vector3Int = GlobalMath.TransformVec3ToVec3Int(vector3);
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                OperationHistoryMgr.E_OperationType.UISetTheParameter, 
                new string[]{ ComponentName, nameof(_shelvesComponent.gridSize), },
                GlobalMath.TransformVec3IntToString(vector3Int - _shelvesComponent.gridSize.Value) + ",0");
            _shelvesComponent.gridSize.Value = vector3Int;
        };
            
        //##每排单元数      
        mDanYuanCntInput.onEndEdit.AddListener(value =>
        {
            if (!int.TryParse(value, out int newRowValue))
            {
                    return;
                }
            
            var delta = newRowValue - _shelvesComponent.rowsNumber.Value;
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                OperationHistoryMgr.E_OperationType.UISetTheParameter,
                new string[]{ ComponentName, nameof(_shelvesComponent.rowsNumber), },
                delta.ToString());
            _shelvesComponent.rowsNumber.Value = int.Parse(value);
        });
            //##每单元列数        
        mDanYuanLieCntInput.onEndEdit.AddListener(value =>
        {
            // Same delta pattern as the aisle field; the column label updates through the
            // posNumberOfGrid subscription in UpdateUI.
            if (!int.TryParse(value, out int newRowValue))
            {
                    return;
                }
            
            var delta = newRowValue - _shelvesComponent.posNumberOfGrid.Value;
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                OperationHistoryMgr.E_OperationType.UISetTheParameter,
                new string[]{ ComponentName, nameof(_shelvesComponent.posNumberOfGrid), },
                delta.ToString());
            _shelvesComponent.posNumberOfGrid.Value = int.Parse(value);
        });
            
        //##层
        CargoLayer.onEndEdit.AddListener(value =>
        {
            // A level change also resets carCnt through the levelNumber subscription in UpdateUI.
            if (!int.TryParse(value, out int newRowValue))
            {
                return;
            }
            
            var delta = newRowValue - _shelvesComponent.levelNumber.Value;
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                OperationHistoryMgr.E_OperationType.UISetTheParameter,
                new string[]{ ComponentName, nameof(_shelvesComponent.levelNumber), },
                delta.ToString());
            _shelvesComponent.levelNumber.Value = int.Parse(value);
        });
        //##离地
            
        CargoHeightForGround.onEndEdit.AddListener(value =>
        {
            if (!int.TryParse(value, out int newRowValue))
            {
                return;
            }
            
            // Here the value is assigned before the history record, which still records the
            // old-to-new difference because delta was taken first.
            var delta = newRowValue - _shelvesComponent.shelvesLegsHeight.Value;
            _shelvesComponent.shelvesLegsHeight.Value = int.Parse(value);
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                OperationHistoryMgr.E_OperationType.UISetTheParameter,
                new string[]{ ComponentName, nameof(_shelvesComponent.shelvesLegsHeight), },
                delta.ToString());
        });

        mGoodCreateInputField.onEndEdit.AddListener(value =>
        {
            // Unparseable text clears the field and leaves goodsRetentionRate untouched.
            if (!int.TryParse(value, out var newValue))
            {
                mGoodCreateInputField.text = string.Empty;
                return;
            }

            // The rate is clamped to 0..50, e.g. 70 becomes 50 and the field ends as "50%"; the
            // slider is moved to match.
            if (newValue > 50)
            {
                mGoodCreateInputField.text = "50";
                newValue = 50;
            }

            if (newValue < 0)
            {
                mGoodCreateInputField.text = "0";
                newValue = 0;
            }

            mGoodCreateSlider.value = newValue;
            mGoodCreateInputField.text += "%";

            var delta = newValue - _shelvesComponent.goodsRetentionRate.Value;
            _shelvesComponent.goodsRetentionRate.Value = newValue;
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                OperationHistoryMgr.E_OperationType.UISetTheParameter,
                new string[]{ ComponentName, nameof(_shelvesComponent.goodsRetentionRate), },
                delta.ToString());
        });
        
        // Dragging the slider applies its value truncated to int, e.g. 37.8 becomes 37, with the
        // same history record as the text field; AddTo(this) ties the subscription to this
        // component's lifetime.
        mGoodCreateSlider.OnEndDragAsObservable().Subscribe(_ =>
        {
            Debug.Log($"滑条结束滑动：{mGoodCreateSlider.value}");
            var result = (int)mGoodCreateSlider.value;
            var str = result.ToString();
            // A value equal to the field text is treated as no change.
            if (mGoodCreateInputField.text.Equals(str))
            {
                return;
            }

            mGoodCreateInputField.text = str + "%";
            var delta = result - _shelvesComponent.goodsRetentionRate.Value; 
            _shelvesComponent.goodsRetentionRate.Value = result;
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                OperationHistoryMgr.E_OperationType.UISetTheParameter,
                new string[]{ ComponentName, nameof(_shelvesComponent.goodsRetentionRate), },
                delta.ToString());
        }).AddTo(this);

        mCarMaxSpeedInput.onEndEdit.AddListener(speed =>
        {
            // Top speed is clamped to 100..500, e.g. 50 becomes 100; it is not recorded in
            // history, and the field keeps the typed text.
            if (int.TryParse(speed, out var value))
            {
                if (value < 100)
                {
                    value = 100;
                }

                if (value > 500)
                {
                    value = 500;
                }

                _shelvesComponent.carMaxSpeed.Value = value;
            }
        });
        
        mLiftingSpeedInput.onEndEdit.AddListener(speed =>
        {
            if (int.TryParse(speed, out var value))
            {
                if (value < 100)
                {
                    value = 100;
                }

                if (value > 500)
                {
                    value = 500;
                }

                // Lifting speed lives on the owner entity's AnimatorComponent at Speeds[1], not on
                // the shelf component; the field is rewritten with the clamped value.
                AnimatorComponent animatorComponent =
                    Singleton<Coordinator>.Instance.GetComponent<AnimatorComponent>(targetTransformComponent.Owner);
                animatorComponent.Speeds[1] = value;
                mLiftingSpeedInput.text = animatorComponent.Speeds[1].ToString();
            }
        });
        
        mCarCntInput.onEndEdit.AddListener(cnt =>
        {
            if (int.TryParse(cnt, out var value))
            {
                if (value < 1)
                {
                    value = 1;
                }

                // Car count is clamped to 1..levelNumber, e.g. 3 levels and input 5 give 3; the
                // upper bound is applied last, so with 0 levels the result is 0.
                var levelCnt = _shelvesComponent.levelNumber.Value;
                if (value > levelCnt)
                {
                    value = levelCnt;
                }

                _shelvesComponent.carCnt.Value = value;
                mCarCntInput.text = value.ToString();
            }
        });
    }

    public override void UpdateUI(Entity entity)
    {
        base.UpdateUI(entity);
        // Goods controls are re-enabled here because ClearUI disables them.
        mGoodCreateInputField.interactable = true;
        mGoodCreateSlider.interactable = true;
        mGoodTypeDropdown.interactable = true;
        _shelvesComponent = Singleton<Coordinator>.Instance.GetComponent<MultiRgvShelves_DefComponent>(entity);
        {
            CargoRow.text = _shelvesComponent.aisleNumber.Value.ToString();
            CargoLayer.text = _shelvesComponent.levelNumber.Value.ToString();
            // These initial texts are pushed again by the subscriptions below, since a UniRx
            // ReactiveProperty emits its current value on Subscribe.
            CargoColumn.text = (_shelvesComponent.rowsNumber.Value * _shelvesComponent.posNumberOfGrid.Value).ToString();
            _shelvesComponent.aisleNumber.Subscribe(value =>
            {
                CargoRow.text = value.ToString();
            }).AddTo(disposable);
            
            _shelvesComponent.levelNumber.Subscribe(value =>
            {
                CargoLayer.text = value.ToString();
                // levelCnt holds the level count last applied; when levelNumber differs, carCnt is
                // reset to the new count, e.g. going from 3 to 5 levels sets five cars. Because
                // Subscribe emits at once, this can also run during binding.
                if (_shelvesComponent.levelNumber.Value != _shelvesComponent.levelCnt)
                {
                    var newCnt = _shelvesComponent.levelNumber.Value;
                    _shelvesComponent.carCnt.Value = newCnt;
                    mCarCntInput.text =  _shelvesComponent.carCnt.Value.ToString();
                    _shelvesComponent.levelCnt = newCnt;
                }
            }).AddTo(disposable);
            
            _shelvesComponent.gridSize.Subscribe(value =>
            {
                mDanYuanChiCunNode.UpdateUI(value);
            }).AddTo(disposable);

            _shelvesComponent.rowsNumber.Subscribe(value =>
            {
                mDanYuanCntInput.text = value.ToString();
                // Both factors' subscriptions recompute the column count, so an edit to either one
                // refreshes it.
                CargoColumn.text = (_shelvesComponent.rowsNumber.Value * _shelvesComponent.posNumberOfGrid.Value).ToString();
            }).AddTo(disposable);

            _shelvesComponent.posNumberOfGrid.Subscribe(value =>
            {
                mDanYuanLieCntInput.text = value.ToString();
                CargoColumn.text = (_shelvesComponent.rowsNumber.Value * _shelvesComponent.posNumberOfGrid.Value).ToString();
            }).AddTo(disposable);

            CargoHeightForGround.text = _shelvesComponent.shelvesLegsHeight.Value.ToString();
            _shelvesComponent.shelvesLegsHeight.Subscribe(value =>
            {
                CargoHeightForGround.text = value.ToString();
            }).AddTo(disposable);
            
            mShelfWidthText.text = targetTransformComponent.Size.Value.x.ToString();
            mShelfHeightText.text = targetTransformComponent.Size.Value.y.ToString();
            mShelfLengthText.text = targetTransformComponent.Size.Value.z.ToString();
            
            targetTransformComponent.Size.Subscribe(newValue =>
            {
                mShelfWidthText.text = newValue.x.ToString();
                mShelfHeightText.text = newValue.y.ToString();
                mShelfLengthText.text = newValue.z.ToString();
            }).AddTo(disposable);

            mGoodCreateInputField.text = "0%";
            // Here the rate is shown without the percent sign, while edits append it.
            mGoodCreateInputField.text = _shelvesComponent.goodsRetentionRate.Value.ToString();
            mGoodCreateSlider.value = _shelvesComponent.goodsRetentionRate.Value;

            // A click on the slider applies its value the same way the drag handler does; this
            // subscription goes into disposable, unlike the drag one, which is tied to this
            // component.
            mGoodCreateSlider.OnPointerClickAsObservable().Subscribe(_ =>
            {
                Debug.Log($"滑动条点击:{mGoodCreateSlider.value}");
                if (targetTransformComponent == null)
                {
                    Debug.Log("111");
                    return;
                }
                var result = (int)mGoodCreateSlider.value;
                var str = result.ToString();
                if  (mGoodCreateInputField.text.Equals(str))
                {
                    return;
                }

                mGoodCreateInputField.text = str + "%";
                var delta = result - _shelvesComponent.goodsRetentionRate.Value;
                _shelvesComponent.goodsRetentionRate.Value = result;
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(
                    OperationHistoryMgr.E_OperationType.UISetTheParameter,
                    new string[]{ ComponentName, nameof(_shelvesComponent.goodsRetentionRate), },
                    delta.ToString());
            }).AddTo(disposable);
        }
        // The pallet view gets SetPalletName and SetPalletSize as callbacks for its choices.
        mChosePalletTypeView.OnInit(_shelvesComponent, SetPalletName, SetPalletSize);
        mChosePalletTypeView.SetIntractable(true);
        // SetPalletName replaces goodsSize with the goods type's default size, so the stored size
        // is saved first and restored afterwards to keep the entity's own size while the name is
        // applied.
        var goodsSize = _shelvesComponent.goodsSize.Value;
        SetPalletName(_shelvesComponent.goodsName.Value);
        _shelvesComponent.goodsSize.Value = goodsSize;
        mCarMaxSpeedInput.text = _shelvesComponent.carMaxSpeed.Value.ToString();
        AnimatorComponent animatorComponent =
            Singleton<Coordinator>.Instance.GetComponent<AnimatorComponent>(targetTransformComponent.Owner);
        // The stored lifting speed is clamped to 100..500 and written back, so the animator
        // matches what the field shows.
        var speed = animatorComponent.Speeds[1];
        if (speed < 100)
        {
            speed = 100;
        }

        if (speed > 500)
        {
            speed = 500;
        }

        animatorComponent.Speeds[1] = speed;
        mLiftingSpeedInput.text = speed.ToString();
        mCarCntInput.text = _shelvesComponent.carCnt.Value.ToString();
    }

    public override void ClearUI()
    {
        // Only the goods controls and the pallet view are disabled; the other fields are just
        // emptied.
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
        
        CargoRow.text = string.Empty;
        CargoLayer.text = string.Empty;
        CargoColumn.text = string.Empty;
        
        mCarCntInput.text = string.Empty;
        mCarMaxSpeedInput.text = string.Empty;
        mLiftingSpeedInput.text = string.Empty;
        CargoHeightForGround.text = string.Empty;
    }

    /// <summary>
    /// Sets the goods name, then looks up that name's default size from MotionSimulationSystem and
    /// applies it.
    /// </summary>
    public void SetPalletName(string palletName)
    {
        _shelvesComponent.goodsName.Value = palletName;
        var vec3Int = Singleton<Coordinator>.Instance.GetSystem<MotionSimulationSystem>()
            .GetTheGoodsDefaultSize(palletName);
        SetPalletSize((Vector3)vec3Int);
    }

    public void SetPalletSize(Vector3 size)
    {
        // Components are truncated toward zero, e.g. (1.9, 2.5, 3) becomes (1, 2, 3).
        _shelvesComponent.goodsSize.Value = new Vector3Int((int)size.x, (int)size.y, (int)size.z);
    }
}
