/*
 * Edits a ground-stacking entity's grid, goods retention rate and pallet choice from a property
 * panel. OnInitUI attaches the control listeners once. UpdateUI then binds the panel to one
 * entity's GroundStacking_DefComponent, which every listener reads and writes through
 * _shelvesComponent. Each edit stores the new value and saves a history entry whose string holds
 * the change (new minus stored) under the component and property names. ClearUI empties the fields
 * and disables the goods controls until the next UpdateUI.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using UniRx;
using UniRx.Triggers;
using UnityEngine.UI;

public class PropertyView_GroundShelf : PropertyView
{
    

    [SerializeField] 
    private TMP_InputField CargoLayer;

    [SerializeField] 
    private TMP_InputField CargoRow;
    [SerializeField] 
    private TMP_InputField CargoColumn;

    [SerializeField] 
    private TextMeshProUGUI mShelfLengthText;

    [SerializeField] 
    private TextMeshProUGUI mShelfWidthText;

    [SerializeField] 
    private TextMeshProUGUI mShelfHeightText;

    [Header("添加货物相关")]
    [SerializeField] 
    private TMP_Dropdown mGoodTypeDropdown;

    [SerializeField] 
    private TMP_InputField mGoodCreateInputField;

    [SerializeField] 
    private Slider mGoodCreateSlider;

    [SerializeField]
    private ChosePalletTypeView mChosePalletTypeView;

    [Header("-------------------------------------")]
    
    private ECS.GroundStacking_DefComponent _shelvesComponent;

    /// <summary>
    /// Saved as the first element of each history entry's property-name pair, so it must match the
    /// component type's name.
    /// </summary>
    private const string ComponentName = "GroundStacking_DefComponent";
    
    public override void OnInitUI()
    {
        base.OnInitUI();
        // Row is the grid's x. If the entity has a motion path, the change waits for the user to
        // confirm, because changing it removes that path.
        CargoRow.onEndEdit.AddListener((value) =>
        {
            // The confirmed branch removes the path before it parses the input. Cancelling puts
            // the stored row back in the field.
            if (CheckHaveMovePath())
            {
                this.SendMsgTipCom(() =>
                {
                    RemovePath();
                    // Text that does not parse as an int changes nothing and saves no entry,
                    // though the path has already been removed.
                    if (!int.TryParse(value, out int row)) return;
                    var valueRef = _shelvesComponent.gridTable;
                    var rawVolume = valueRef.Value;
                    rawVolume.x = row;
                    // The change is taken before the store. With a stored row of 3 and a typed 5,
                    // the entry records (2,0,0).
                    var _Size = rawVolume - _shelvesComponent.gridTable.Value;
                    valueRef.Value = rawVolume;

                    string str = GlobalMath.TransformVec3ToString(_Size);

                    string[] componentPropertyNames = { ComponentName, nameof(ECS.GroundStacking_DefComponent.gridTable) };
                    Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, componentPropertyNames, str);
                },"该设备已关联模拟运动路径，当前操作会导致相关运动路径失效，是否继续？",() =>
                {
                    // Cancel branch: the field shows the stored x again, provided an entity is
                    // bound.
                    if (_shelvesComponent is not null)
                    {
                        CargoRow.text = _shelvesComponent.gridTable.Value.x.ToString();
                    }
                });
                return;
            }
            // Same steps as the confirmed branch, but with no prompt and no path removal.
            if (!int.TryParse(value, out int row2)) return;
            var valueRef2 = _shelvesComponent.gridTable;
            var rawVolume2 = valueRef2.Value;
            rawVolume2.x = row2;
            var _Size2 = rawVolume2 - _shelvesComponent.gridTable.Value;
            valueRef2.Value = rawVolume2;

            string str2 = GlobalMath.TransformVec3ToString(_Size2);

            string[] componentPropertyNames2 = { ComponentName, nameof(ECS.GroundStacking_DefComponent.gridTable) };
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, componentPropertyNames2, str2);

        });

        // Layer is the grid's z. No path check happens here.
        CargoLayer.onEndEdit.AddListener((value) =>
        {
            if (!int.TryParse(value, out int layer)) return;
            // Every layer other than 1 brings up tip 20062 and is stored as 1. For example, typing
            // 3 over a stored 1 records a change of 0.
            if (layer!=1)
            {
                this.SendMsgTipCom(20062);
                layer = 1;
            }
            var valueRef = _shelvesComponent.gridTable;
            var rawVolume = valueRef.Value;
            rawVolume.z = layer;
            var _Size = rawVolume - _shelvesComponent.gridTable.Value;
            valueRef.Value = rawVolume;

            string str = GlobalMath.TransformVec3ToString(_Size);

            string[] componentPropertyNames = { ComponentName, nameof(ECS.GroundStacking_DefComponent.gridTable) };
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, componentPropertyNames, str);

        });

        CargoColumn.onEndEdit.AddListener((value) =>
        {
            // Column is the grid's y. It is stored as typed, with no range or path check.
            if (!int.TryParse(value, out int column)) return;

            var valueRef = _shelvesComponent.gridTable;
            var rawVolume = valueRef.Value;
            rawVolume.y = column;
            var _Size = rawVolume - _shelvesComponent.gridTable.Value;
            valueRef.Value = rawVolume;

            string str = GlobalMath.TransformVec3ToString(_Size);

            string[] componentPropertyNames = { ComponentName, nameof(ECS.GroundStacking_DefComponent.gridTable) };
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, componentPropertyNames, str);

        });
        

        mGoodTypeDropdown.value = 0;

        mGoodTypeDropdown.onValueChanged.AddListener((value) =>
        {
        });

        mGoodCreateInputField.onEndEdit.AddListener((value) =>
        {
            // Non-numeric text clears the field and leaves the stored rate as it is.
            if (!int.TryParse(value, out int goodProbability)) 
            {
                mGoodCreateInputField.text = string.Empty;
                return;
            }
            
            // The rate is clamped to 0..50. Typing 80 stores 50, and typing -5 stores 0.
            if (goodProbability > 50)
            {
                mGoodCreateInputField.text = 50.ToString();
                goodProbability = 50;
            }
            
            if (goodProbability < 0)
            {
                mGoodCreateInputField.text = 0.ToString();
                goodProbability = 0;
            }

            //同步更新滑动条
            mGoodCreateSlider.value = goodProbability;
            // The % sign is added only after the value is parsed, so the field shows something
            // like "50%" while the stored rate stays a plain int.
            mGoodCreateInputField.text += "%";

            // With a stored rate of 20 and an entry of 50, the history string is "30".
            var changeValue = goodProbability - _shelvesComponent.goodsRetentionRate.Value;
            _shelvesComponent.goodsRetentionRate.Value = goodProbability;
            string[] componentPropertyNames2 = { ComponentName, nameof(ECS.GroundStacking_DefComponent.goodsRetentionRate) };
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, componentPropertyNames2, changeValue.ToString());
        });
        

        // This subscription is tied to the view's own lifetime, not to disposable, so it is made
        // once and works with whatever entity is bound at that moment.
        this.mGoodCreateSlider.OnEndDragAsObservable().Subscribe(_ =>
        {
            Debug.Log("滑条结束滑动：" + this.mGoodCreateSlider.value);
            // The cast drops any fraction, so a slider value of 37.8 becomes 37.
            var intValue = (int)this.mGoodCreateSlider.value;
            var str = intValue.ToString();
            // Skips the update when the field already holds the bare number with no % sign.
            if (this.mGoodCreateInputField.text.Equals(str)) return;
            this.mGoodCreateInputField.text = str + "%";
            
            var changeValue = intValue - _shelvesComponent.goodsRetentionRate.Value;
            _shelvesComponent.goodsRetentionRate.Value = intValue;
            string[] componentPropertyNames2 = { ComponentName, nameof(ECS.GroundStacking_DefComponent.goodsRetentionRate) };
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, componentPropertyNames2, changeValue.ToString());
        }).AddTo(this);
    }
    
    public override void UpdateUI(ECS.Entity entity)
    {
        base.UpdateUI(entity);
        
        this.mGoodCreateInputField.interactable = true;
        this.mGoodCreateSlider.interactable = true;
        this.mGoodTypeDropdown.interactable = true;
        
        // Rebinding replaces the component that every listener writes to.
        _shelvesComponent = Singleton<ECS.Coordinator>.Instance.GetComponent<ECS.GroundStacking_DefComponent>(entity);
        
        // An entity without the ground-stacking component stops the update here with an exception,
        // so none of the subscriptions below are made.
        if(_shelvesComponent==null)
            throw new System.Exception("获取地堆GroundStacking_DefComponent失败");
        
        // The fields map to the grid as row = x, layer = z and column = y.
        this.CargoRow.text = _shelvesComponent.gridTable.Value.x.ToString();
        this.CargoLayer.text = _shelvesComponent.gridTable.Value.z.ToString();
        this.CargoColumn.text = _shelvesComponent.gridTable.Value.y.ToString();
        // Added to disposable, so later changes to the grid (undo, for example) refresh all three
        // fields.
        this._shelvesComponent.gridTable.Subscribe(value =>
        {
            this.CargoRow.text = value.x.ToString();
            this.CargoLayer.text = value.z.ToString();
            this.CargoColumn.text = value.y.ToString();
        }).AddTo(this.disposable);
       
        // The size labels map the transform's Size as width = x, height = y and length = z.
        this.mShelfWidthText.text = this.targetTransformComponent.Size.Value.x.ToString()??"";
        this.mShelfHeightText.text = this.targetTransformComponent.Size.Value.y.ToString()??"";
        this.mShelfLengthText.text = this.targetTransformComponent.Size.Value.z.ToString()??"";
        this.targetTransformComponent.Size.Subscribe(_ =>
        {
            this.mShelfWidthText.text = this.targetTransformComponent.Size.Value.x.ToString()??"";
            this.mShelfHeightText.text = this.targetTransformComponent.Size.Value.y.ToString()??"";
            this.mShelfLengthText.text = this.targetTransformComponent.Size.Value.z.ToString()??"";
        }).AddTo(this.disposable);

        // The second assignment replaces "0%", so the field ends up showing the stored rate with
        // no % sign.
        this.mGoodCreateInputField.text = "0%";
        this.mGoodCreateInputField.text = this._shelvesComponent.goodsRetentionRate.Value.ToString();
        this.mGoodCreateSlider.value = this._shelvesComponent.goodsRetentionRate.Value;
        // Each UpdateUI adds a click subscription to disposable. It does the same work as the
        // end-drag handler, but returns early when there is no transform.
        this.mGoodCreateSlider.OnPointerClickAsObservable().Subscribe(_ =>
        {
            Debug.Log("滑动条点击:" + this.mGoodCreateSlider.value);
            if (this.targetTransformComponent is null)
            {
                Debug.Log("111");
               return; 
            }
            
            var intValue = (int)this.mGoodCreateSlider.value;
            var str = intValue.ToString();
            if (this.mGoodCreateInputField.text.Equals(str)) return;
            this.mGoodCreateInputField.text = str + "%";
 
            var changeValue = intValue - _shelvesComponent.goodsRetentionRate.Value;
            _shelvesComponent.goodsRetentionRate.Value = intValue;
            string[] componentPropertyNames2 = { ComponentName, nameof(ECS.GroundStacking_DefComponent.goodsRetentionRate) };
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, componentPropertyNames2, changeValue.ToString());
        }).AddTo(this.disposable);

        // The pallet picker gets the component together with the two setters below, which it calls
        // to change the pallet.
        this.mChosePalletTypeView.OnInit(_shelvesComponent,this.SetPalletName,this.SetPalletSize);
        this.mChosePalletTypeView.SetIntractable(true);
    }
    
    public override void ClearUI()
    {
        base.ClearUI();

        // Only the goods and pallet controls are disabled. The grid fields are just emptied.
        mShelfWidthText.text = string.Empty;
        mShelfHeightText.text = string.Empty;
        mShelfLengthText.text = string.Empty;

        this.mGoodCreateInputField.interactable = false;
        this.mGoodCreateSlider.interactable = false;
        this.mGoodTypeDropdown.interactable = false;
        this.mChosePalletTypeView.SetIntractable(false);
        
        this.mGoodCreateInputField.text = string.Empty;
        this.mGoodCreateSlider.value = 0;
        CargoRow.text = string.Empty;
        CargoLayer.text = string.Empty;
        CargoColumn.text = string.Empty;
    }

    /// <summary>
    /// Stores the name, then looks up that pallet's default size through the motion simulation
    /// system and writes it through SetPalletSize.
    /// </summary>
    public void SetPalletName(string palletName)
    {
        _shelvesComponent.goodsName.Value = palletName;
        var size = Singleton<ECS.Coordinator>.Instance.GetSystem<ECS.MotionSimulationSystem>().GetTheGoodsDefaultSize(palletName);
        this.SetPalletSize(size);
    }

    public void SetPalletSize(Vector3 size)
    {
        // Each axis is cast to int, which drops the fraction: (1.9, 2.5, 3) becomes (1, 2, 3).
        _shelvesComponent.goodsSize.Value = new Vector3Int((int)size.x, (int)size.y, (int)size.z);
    }
}
