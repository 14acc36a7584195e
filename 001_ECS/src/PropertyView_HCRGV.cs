/*
 * Edits a circular RGV entity: the rail length and width on its TransformComponent, the vehicle
 * size, type and number on its CircularRGV_DefComponent, and two animator speeds. Rail and vehicle
 * sizes check against each other: the width must be more than twice the vehicle's x and less than
 * the length, and the length must be more than the width. A size edit saves a history entry with
 * the change before it stores the new value. UpdateUI binds one entity and subscribes the fields
 * to its reactive sizes, and ClearUI empties them.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UniRx;
using EnhancedUI.EnhancedScroller;
using ECS;
using SyvoZo;
using System.Collections.Generic;
using UniRx.Triggers;


public class PropertyView_HCRGV : PropertyView
{
    [SerializeField] 
    private EnhancedScroller enhancedScroller;

    [SerializeField] 
    private EnhancedScrollerCellView cscCellView;

    [SerializeField]
    private TMP_InputField _nameCodeInputField;

    [SerializeField]
    private TMP_Dropdown carTypeDropdown;

    /// <summary>
    /// Set by UpdateUI; the width and vehicle-size checks read it.
    /// </summary>
    private CircularRGV_DefComponent circularRgv;

    [SerializeField]
    private TMP_InputField railLengthInputField;

    [SerializeField]
    private TMP_InputField railWidthInputField;

    [SerializeField]
    private Vector3Item _rgvSizeItem;

    private AnimatorComponent animatorComponent;

    [SerializeField]
    private Vector3ItemNode moveSpeed;

    [SerializeField]
    private Vector3ItemNode putGoodsSpeed;

    public override void OnInitUI()
    {
        base.OnInitUI();
        Debug.Log("csc init");

        // Unless the field is assigned in the inspector, it is found by a breadth-first child
        // search for "gdLenthItem".
        if (!this.railLengthInputField)
            this.railLengthInputField = transform.FindComponent_BFS<TMP_InputField>("gdLenthItem").GetComponentInChildren<TMP_InputField>();

        // Integer validation limits what can be typed; TryParse below still rejects text such as
        // an empty string.
        railLengthInputField.characterValidation = TMP_InputField.CharacterValidation.Integer;
        railLengthInputField.onEndEdit.AddListener(async value =>
        {
            if (!int.TryParse(value, out int railLength))
                return;
            // Rail length is Size.z, and it must be more than the current width (Size.x). Other
            // values put the stored length back in the field and show tip 20063.
            if (railLength > this.targetTransformComponent.Size.Value.x)
            {
                // The entry records the change on z. A stored length of 400 with a typed 500 gives
                // (0,0,100).
                var format = GlobalMath.TransformVec3ToString(new Vector3(0, 0, railLength - this.targetTransformComponent.Size.Value.z)) ?? "";
                string[] componentPropertyNames = { nameof(TransformComponent), nameof(TransformComponent.Size) };
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, componentPropertyNames, format);
                railLengthInputField.text = railLength.ToString();
                this.targetTransformComponent.Size.Value = new Vector3Int(this.targetTransformComponent.Size.Value.x, this.targetTransformComponent.Size.Value.y, railLength);
                return;
            }
            railLengthInputField.text = this.targetTransformComponent.Size.Value.z.ToString();
            this.SendMsgTipCom(20063, ShowStyleEnum.RedTip);
        });

        if (!this.railWidthInputField)
            this.railWidthInputField = transform.FindComponent_BFS<TMP_InputField>("gdWidthItem").GetComponentInChildren<TMP_InputField>();

        railWidthInputField.characterValidation = TMP_InputField.CharacterValidation.Integer;
        railWidthInputField.onEndEdit.AddListener(async value =>
        {
            if (!int.TryParse(value, out var railWidth))
                return;
            // Width is Size.x. With a vehicle x of 30 and a length of 500, only values from 61 to
            // 499 are accepted; anything else puts the stored width back and shows tip 20064.
            if (railWidth > circularRgv._SizeOfRgv.Value.x * 2)
            {
                if (this.targetTransformComponent.Size.Value.z > railWidth)
                {
                    var format = GlobalMath.TransformVec3ToString(new Vector3(railWidth - this.targetTransformComponent.Size.Value.x, 0, 0)) ?? "";
                    string[] componentPropertyNames = { nameof(TransformComponent), nameof(TransformComponent.Size) };
                    Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, componentPropertyNames, format);
                    railWidthInputField.text = railWidth.ToString();
                    this.targetTransformComponent.Size.Value = new Vector3Int(railWidth, this.targetTransformComponent.Size.Value.y, this.targetTransformComponent.Size.Value.z);
                    return;
                }
            }

            railWidthInputField.text = this.targetTransformComponent.Size.Value.x.ToString();
            this.SendMsgTipCom(20064, ShowStyleEnum.RedTip);
        });

        // This lookup always runs, so it replaces whatever is assigned in the inspector.
        this._rgvSizeItem = transform.FindComponent_BFS<Vector3Item>("RGVSizeItem");
        this._rgvSizeItem.OnValueChangeEvent = vector3 =>
        {
            var value = GlobalMath.TransformVec3ToVec3Int(vector3);
            // The change string is computed before the check, but it is saved only if the check
            // passes.
            var str = GlobalMath.TransformVec3ToString(vector3 - this.circularRgv._SizeOfRgv.Value)??"";

            // The limit comes from the width field's text rather than the component; unparseable
            // text quietly drops the edit.
            if (!int.TryParse(this.railWidthInputField.text, out int railWidth))
                return;
            // railWidth/2 is integer division. With a width of 61 the limit is 30, so an x of 31
            // is rejected and the item shows the stored size again.
            if (value.x>railWidth/2)
            {
                _rgvSizeItem.UpdateUI(this.circularRgv._SizeOfRgv.Value);
                this.SendMsgTipCom(20065, ShowStyleEnum.RedTip);
                return;
            }
            string[] componentPropertyNames = { nameof(ECS.CircularRGV_DefComponent), nameof(this.circularRgv._SizeOfRgv) };
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, componentPropertyNames, str);
            this.circularRgv._SizeOfRgv.Value = value;
        };
        // The item is given the panel's path check and path removal, so it can ask before a size
        // change affects a motion path.
        this._rgvSizeItem.OnCanInvokeValueChangeEvent = this.CheckHaveMovePath;
        this._rgvSizeItem.OnNeedRemoveMovePathEvent = this.RemovePath;
        this._rgvSizeItem.SetConvertToCm(false);

        this.carTypeDropdown.onValueChanged.AddListener(value =>
        {
            if (this.circularRgv is null) return;
            // The undo entry holds the change of the vehicle type as a byte (a step down wraps, as
            // the component's byte arithmetic does), taken before it is stored.
            string[] componentPropertyNames = { nameof(ECS.CircularRGV_DefComponent), nameof(this.circularRgv._RgvType) };
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter,
                componentPropertyNames, $"{(byte)(value - this.circularRgv._RgvType.Value)}");
            this.circularRgv._RgvType.Value = (byte)value;
        });

        this._nameCodeInputField.onEndEdit.AddListener(async value =>
        {
            // Only 0..255 is accepted; other text leaves the number unchanged.
            if (byte.TryParse(value, out byte rgvNum))
            {
                circularRgv._RgvNum.Value = rgvNum;
            }
        });
        // Both speed editors fetch the AnimatorComponent again on each change, using the bound
        // transform's owner.
        if (this.moveSpeed)
        {
            this.moveSpeed.OnInit(true, 1000);
            this.moveSpeed.AddAction((input, x) =>
            {
                animatorComponent = Singleton<ECS.Coordinator>.Instance.GetComponent<AnimatorComponent>(targetTransformComponent.Owner);
                // Move speed is Speeds[1] and put-goods speed is Speeds[0]; UpdateUI reads back
                // the same indices.
                animatorComponent.Speeds[1] = input;
                this.moveSpeed.SetData(input.ToString());
            });
        }
        if (this.putGoodsSpeed)
        {
            this.putGoodsSpeed.OnInit(true, 1000);
            this.putGoodsSpeed.AddAction((input, x) =>
            {
                animatorComponent = Singleton<ECS.Coordinator>.Instance.GetComponent<AnimatorComponent>(targetTransformComponent.Owner);
                animatorComponent.Speeds[0] = input;
                this.putGoodsSpeed.SetData(input.ToString());
            });
        }

    }

   /// <summary>
   /// ClearUI empties this list.
   /// </summary>
   private List<PropertyView_CSC.CSCCodeEditorModel> mCodeModels = new();

    public override void UpdateUI(ECS.Entity entity)
    {
        base.UpdateUI(entity);

        // The local is named linearRgv, but it holds the circular RGV component.
        var linearRgv = Singleton<ECS.Coordinator>.Instance.GetComponent<ECS.CircularRGV_DefComponent>(entity);
        this.circularRgv = linearRgv;
        
        this.targetTransformComponent = Singleton<ECS.Coordinator>.Instance.GetComponent<ECS.TransformComponent>(entity);
        this.animatorComponent = Singleton<ECS.Coordinator>.Instance.GetComponent<ECS.AnimatorComponent>(entity);

        this._nameCodeInputField.text = linearRgv._RgvNum.Value.ToString();
        // The dropdown follows the vehicle type (also as undo and redo set it) without recording a change.
        linearRgv._RgvType.Subscribe(v => this.carTypeDropdown.SetValueWithoutNotify(v)).AddTo(this.disposable);

        // Rail length shows Size.z and width shows Size.x, the same axes the listeners write.
        this.railLengthInputField.text = targetTransformComponent.Size.Value.z.ToString();
        this.railWidthInputField.text = targetTransformComponent.Size.Value.x.ToString();

        targetTransformComponent.Size.Subscribe(value =>
        {
            this.railLengthInputField.text = value.z.ToString();
            this.railWidthInputField.text = value.x.ToString();
        }).AddTo(this.disposable);

        if (this._rgvSizeItem)
        {
            this._rgvSizeItem.UpdateUI(linearRgv._SizeOfRgv.Value);
        }

        // Refreshes the size item whenever the vehicle size changes, including changes stored by
        // its own listener.
        linearRgv._SizeOfRgv.Subscribe(_ =>
            {
                this._rgvSizeItem.UpdateUI(linearRgv._SizeOfRgv.Value);
            }).AddTo(this.disposable);
        this._rgvSizeItem.SetIntractable(true);

        moveSpeed.Interactable(true);
        putGoodsSpeed.Interactable(true);
        if (this.moveSpeed)
        {
            // Speeds[1] fills the move-speed editor and Speeds[0] fills the put-goods editor.
            var v = animatorComponent.Speeds[1];
            this.moveSpeed.SetData(v.ToString());
        }
        if (this.putGoodsSpeed)
        {
            var v = animatorComponent.Speeds[0];
            this.putGoodsSpeed.SetData(v.ToString());
        }
    }

    public override void ClearUI()
    {
        base.ClearUI();
        // The scroller reload runs after the list is emptied.
        this.mCodeModels.Clear();
        this._nameCodeInputField.text = string.Empty;
        this.railLengthInputField.text = string.Empty;
        this.railWidthInputField.text = string.Empty;
        this.enhancedScroller.ReloadData();
        this._rgvSizeItem.ClearUI();
        moveSpeed.Interactable(false);
        putGoodsSpeed.Interactable(false);
    }

    // 滚动列表以下代码为固定代码
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Each scroller cell is given the same size of 28.
        return 28;
    }

}
