/*
 * Shows and edits the properties of a linear rail cart entity: its number, cart type, track
 * length, body size and two animator speeds. OnInitUI wires each control once. Each handler that
 * changes the component first records an undo entry in OperationHistoryMgr, made of a property
 * path naming the component and field plus the difference between the new and current value. It
 * then writes the new value into the reactive properties of the LinearRGV_DefComponent cached by
 * UpdateUI. UpdateUI fills the controls and subscribes them to those values through the shared
 * disposable, ClearUI empties them, and the scroller delegate methods serve rows from mCodeModels.
 */
using EnhancedUI.EnhancedScroller;
using System;
using System.Collections.Generic;
using TMPro;
using UniRx;
using UnityEngine;
using SyvoZo;
using UnityEngine.UI;
using static EnhancedUI.EnhancedScroller.EnhancedScroller;

/// <summary>
/// 小车属性界面
/// </summary>
public class PropertyView_CSC : PropertyView, IEnhancedScrollerDelegate
{

    [SerializeField]
    private EnhancedScroller enhancedScroller;

    [SerializeField]
    private EnhancedScrollerCellView cscCellView;
    public override void OnInitUI()
    {
        base.OnInitUI();
        // Registering this view as the delegate makes the scroller ask GetNumberOfCells,
        // GetCellViewSize and GetCellView for its rows.
        enhancedScroller.Delegate = this;
        Debug.Log("csc init");
        // When the serialized field is unassigned, a breadth-first search finds the object named
        // "gdLenthItem" and takes the first input field below it.
        if (!railLengthInputField)
        {
            railLengthInputField = ComponentExtends.FindComponent_BFS<TMP_InputField>(transform, "gdLenthItem").GetComponentInChildren<TMP_InputField>();
        }
        // Integer validation restricts typing to a whole number, so the TryParse below mainly
        // fails on empty text; a failed parse leaves the component unchanged.
        railLengthInputField.characterValidation = TMP_InputField.CharacterValidation.Integer;
        railLengthInputField.onEndEdit.AddListener(async value =>
        {
            if (!int.TryParse(value, out var railLength))
            {
                return;
            }
            // The undo data is the delta, not the new value: a current length of 500 and a typed
            // 800 records "300". The rail length and size handlers read curLinearRgv without a
            // null check, so they rely on UpdateUI having set it.
            string memberValue = $"{railLength - curLinearRgv._LengthOfTrack.Value}";
            string[] propertyPath = new string[] {nameof(ECS.LinearRGV_DefComponent), nameof(ECS.LinearRGV_DefComponent._LengthOfTrack) };
            Singleton<OperationHistoryMgr>.Instance
                .SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, 
                    propertyPath, memberValue);
            // Rewrites the text with the parsed number, so input such as "007" is shown as "7".
            railLengthInputField.text = railLength.ToString();
            // Setting the reactive value also triggers the subscription made in UpdateUI, which
            // writes the same text again.
            curLinearRgv._LengthOfTrack.Value = railLength;
        });

        _rgvSizeItem = ComponentExtends.FindComponent_BFS<Vector3Item>(transform, "RGVSizeItem");
        _rgvSizeItem.OnValueChangeEvent = vector3 =>
        {
            // The stored size is rounded to integers, while the undo delta on the next line is
            // computed from the unrounded vector minus the current size.
            var newValue = GlobalMath.TransformVec3ToVec3Int(vector3);
            string theOperationData = GlobalMath.TransformVec3ToString(vector3 - curLinearRgv._SizeOfRgv.Value) ?? "";

            //撤回数据创建
            string[] propertyPath = new string[] { nameof(ECS.LinearRGV_DefComponent), nameof(ECS.LinearRGV_DefComponent._SizeOfRgv) };
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, propertyPath, theOperationData);

            curLinearRgv._SizeOfRgv.Value = newValue;
        };
        // The size item receives the motion-path check and the path removal as callbacks, so a
        // size edit can take into account whether the entity lies on a motion path.
        _rgvSizeItem.OnCanInvokeValueChangeEvent = CheckHaveMovePath;
        _rgvSizeItem.OnNeedRemoveMovePathEvent = RemovePath;
        _rgvSizeItem.SetConvertToCm(false);

        carTypeDropdown.onValueChanged.AddListener(value =>
        {
            // The dropdown can fire before UpdateUI has chosen an entity; such a change is ignored
            // and records nothing.
            if (curLinearRgv == null)
            {
                return;
            }
            // The undo entry holds the change of the cart type as a byte (a step down wraps, as the
            // component's byte arithmetic does), taken before it is stored.
            string[] propertyPath = new string[] { nameof(ECS.LinearRGV_DefComponent), nameof(ECS.LinearRGV_DefComponent._RgvType) };
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter,
                propertyPath, $"{(byte)(value - curLinearRgv._RgvType.Value)}");
            // The dropdown index itself becomes the cart type, so the option order must match the
            // type codes.
            curLinearRgv._RgvType.Value = (byte)value;
        });
        // The name code field only validates and never writes the component. Any value above 1,
        // such as 2, shows tip 20061 and empties the field, while 0, 1 and negatives stay and
        // non-numeric text is ignored.
        _nameCodeInputField.onEndEdit.AddListener(async value =>
        {
            if(!int.TryParse(value, out int _value))
            {
                return;
            }
            if (_value > 1)
            {
                this.SendMsgTipCom(20061);
                _nameCodeInputField.text = string.Empty;
            }
        });

        // Each speed node is optional; without it the matching speed can be neither shown nor
        // edited.
        if (moveSpeed)
        {
            moveSpeed.OnInit(true, 1000, 1);
            moveSpeed.AddAction((num, x) =>       {
                // The animator is looked up again from the owner on every change, so the write
                // reaches the entity selected now. Speed changes record no undo entry.
                animatorComponent = Singleton<ECS.Coordinator>.Instance.GetComponent<ECS.AnimatorComponent>(targetTransformComponent.Owner);
                // Slot 1 of Speeds holds the move speed and slot 0 the put-goods speed, the same
                // slots UpdateUI reads.
                animatorComponent.Speeds[1] = num; 
                moveSpeed.SetData(num.ToString());
            }, null, null);
        }
        if (putGoodsSpeed)
        {
            putGoodsSpeed.OnInit(true, 1000, 1);
            putGoodsSpeed.AddAction((num, x) =>
            {
                animatorComponent = Singleton<ECS.Coordinator>.Instance.GetComponent<ECS.AnimatorComponent>(targetTransformComponent.Owner);
                animatorComponent.Speeds[0] = num;
                putGoodsSpeed.SetData(num.ToString());
            }, null, null);
        }
    }

    /// <summary>
    /// Rows of the scroller: Count is the number of cells, and each index is handed to one cell
    /// view.
    /// </summary>
    private List<CSCCodeEditorModel> mCodeModels =new List<CSCCodeEditorModel>();

    /// <summary>
    /// Component of the entity last passed to UpdateUI, from which the handlers take the old value
    /// for their undo deltas.
    /// </summary>
    ECS.LinearRGV_DefComponent curLinearRgv;

    [SerializeField]
    TMP_InputField _nameCodeInputField; 
    [SerializeField] 
    TMP_Dropdown carTypeDropdown; 
    [SerializeField]
    TMP_InputField railLengthInputField;
    [SerializeField]
    Vector3Item _rgvSizeItem;

    [SerializeField]
    Vector3ItemNode moveSpeed;
    [SerializeField]
    Vector3ItemNode putGoodsSpeed;

    /// <summary>
    /// Set by UpdateUI to read the initial speeds and refreshed by the speed handlers before they
    /// write.
    /// </summary>
    ECS.AnimatorComponent animatorComponent;
    public override void UpdateUI(ECS.Entity entity)
    {
        base.UpdateUI(entity);
        ECS.LinearRGV_DefComponent linearRgv = Singleton<ECS.Coordinator>.Instance.GetComponent<ECS.LinearRGV_DefComponent>(entity);
        curLinearRgv = linearRgv;


        _nameCodeInputField.text = linearRgv._RgvNum.Value.ToString();
        // The dropdown follows the cart type (also as undo and redo set it) without recording a change.
        linearRgv._RgvType.Subscribe(v => carTypeDropdown.SetValueWithoutNotify(v)).AddTo(disposable);
        railLengthInputField.text = linearRgv._LengthOfTrack.ToString();


        //订阅轨道长度的改变
        linearRgv._LengthOfTrack.Subscribe(v =>
        {
            // A UniRx ReactiveProperty emits its current value on subscribe, so this runs at once
            // and replaces the text set above, then again on every change, including undo and
            // redo.
            railLengthInputField.text = v.ToString();
        }).AddTo(disposable);

        animatorComponent = Singleton<ECS.Coordinator>.Instance.GetComponent<ECS.AnimatorComponent>(entity);

        if (_rgvSizeItem)
        {
            _rgvSizeItem.UpdateUI(linearRgv._SizeOfRgv.Value);
        }

        // Like the other subscriptions, it is added to disposable so that all of them can be
        // released together.
        linearRgv._SizeOfRgv.Subscribe(delegate
        {
            _rgvSizeItem.UpdateUI(linearRgv._SizeOfRgv.Value);
        }).AddTo(disposable);


        // The controls become editable only after an entity is loaded; ClearUI turns the speed
        // nodes off again.
        _rgvSizeItem.SetIntractable(true);
        moveSpeed.Interactable(true);
        putGoodsSpeed.Interactable(true);

        if (moveSpeed)
        {
            int num = animatorComponent.Speeds[1];
            moveSpeed.SetData(num.ToString());
        }
        if (putGoodsSpeed)
        {
            int num = animatorComponent.Speeds[0];
            putGoodsSpeed.SetData(num.ToString());
        }
    }

    public override void ClearUI()
    {
        base.ClearUI();
        // The rows are dropped with the selection; the scroller keeps drawing nothing until the
        // list is filled again.
        mCodeModels.Clear();
        _nameCodeInputField.text = string.Empty;
        railLengthInputField.text = string.Empty;
        _rgvSizeItem.ClearUI();
        moveSpeed.Interactable(false);
        putGoodsSpeed.Interactable(false);
    }

    #region 滚动条绘制CSC参数的回调

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return mCodeModels.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Every row has the same fixed height of 28 units.
        return 28;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        // Reuses a pooled cell of the cscCellView prefab; the cast assumes that prefab carries a
        // CscNumCellView.
        var cscNumCellView = scroller.GetCellView(cscCellView) as CscNumCellView;
        cscNumCellView.SetData(mCodeModels[dataIndex]);
        return cscNumCellView;
    }
    #endregion

    #region 数据结构相关

    /// <summary>
    /// Data for one scroller row: an id, a cart name and its code.
    /// </summary>
    public class CSCCodeEditorModel
    {
        public int Id;
        public string CarName;
        public string Code;
    }
    #endregion
}
