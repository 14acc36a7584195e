/*
 * Binds a property panel to the selected entity's ForkStacker_DefComponent in both directions.
 * Edits to the track length field, the size item and the show/hide rail toggles are written into
 * the component's reactive properties, and changes to those properties are pushed back into the
 * widgets. OnInitUI wires the widget handlers once. UpdateUI then runs for each selected entity,
 * sets the shared curStackerDefComponent and adds per-entity subscriptions to the base class's
 * disposable. Length and size edits are logged to OperationHistoryMgr as the difference between
 * the new and old value before the new value is applied.
 */
using System;
using ECS;
using SyvoZo;
using TMPro;
using UniRx;
using UnityEngine;

public class PropertyView_Stacker : PropertyView
{
    [SerializeField] private TMP_InputField trackLengthInputField;
    /// <summary>
    /// Set by UpdateUI and null until a stacker is found; every widget handler checks it, so input
    /// arriving with no stacker selected is ignored.
    /// </summary>
    private ForkStacker_DefComponent curStackerDefComponent;
    [SerializeField] private Vector3Item stackerSizeItem;
    [SerializeField] private SerToggle mShowRailTog;
    [SerializeField] private SerToggle mHideRailTog;

    public override void OnInitUI()
    {
        base.OnInitUI();

        if (!trackLengthInputField)
        {
            trackLengthInputField = transform.FindComponent_BFS<TMP_InputField>("RailLenthItem").GetComponentInChildren<TMP_InputField>();
        }

        trackLengthInputField.characterValidation = TMP_InputField.CharacterValidation.Integer;
        // The history entry is saved before the assignment because it logs the change from the
        // current value; for example, old length 10 with 25 typed logs "25 - 10", which is 15.
        trackLengthInputField.onEndEdit.AddListener(async value =>
        {
            if (!int.TryParse(value, out int railLenth))
            {
                return;
            }

            if (curStackerDefComponent == null)
            {
                return;
            }

            // Rewrites the field with the parsed number, so input such as "007" is shown as "7".
            trackLengthInputField.text = railLenth.ToString();

            string[] logArgs = new[] { "ForkStacker_DefComponent", "_TrackLength" };
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, logArgs, (railLenth - curStackerDefComponent._TrackLength.Value).ToString());

            curStackerDefComponent._TrackLength.Value = railLenth;
        });

        stackerSizeItem = transform.FindComponent_BFS<Vector3Item>("StackerSizeItem");
        stackerSizeItem.OnValueChangeEvent = vector3 =>
        {
            if (curStackerDefComponent == null)
            {
                return;
            }

            Vector3Int modifyValue = GlobalMath.TransformVec3ToVec3Int(vector3);

            // The logged string is the new vector minus the stored size, not the old size itself.
            string oldValue = GlobalMath.TransformVec3ToString(vector3 - curStackerDefComponent._SizeOfForkStacker.Value) ?? "";
            string[] logArgs = new[] { "ForkStacker_DefComponent", "_SizeOfForkStacker" };
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, logArgs, oldValue);

            if (curStackerDefComponent != null)
            {
                curStackerDefComponent._SizeOfForkStacker.Value = modifyValue;
            }
        };
        // Whether a size change may apply, and removal of an existing move path, are left to the
        // view's CheckHaveMovePath and RemovePath.
        stackerSizeItem.OnCanInvokeValueChangeEvent = CheckHaveMovePath;
        stackerSizeItem.OnNeedRemoveMovePathEvent = RemovePath;

        stackerSizeItem.SetConvertToCm(false);
        mShowRailTog = transform.FindComponent_BFS<SerToggle>("ShowRailTog");
        mHideRailTog = transform.FindComponent_BFS<SerToggle>("HideRailTog");

        // The two toggles work as a pair: only the toggle being switched on acts, so the one
        // switching off writes nothing. These subscriptions last for the view's lifetime, not per
        // entity.
        mShowRailTog.onValueChanged.AsObservable().Where(isOn => isOn).Subscribe(_ =>
        {
            if (curStackerDefComponent != null)
            {
                curStackerDefComponent._EnableTopTrack.Value = true;
            }
        }).AddTo(this);

        mHideRailTog.onValueChanged.AsObservable().Where(isOn => isOn).Subscribe(_ =>
        {
            if (curStackerDefComponent != null)
            {
                curStackerDefComponent._EnableTopTrack.Value = false;
            }
        }).AddTo(this);
    }

    public override void UpdateUI(Entity entity)
    {
        base.UpdateUI(entity);

        // For an entity without this component the field becomes null, so widget input is ignored
        // until another stacker is shown.
        curStackerDefComponent = Singleton<Coordinator>.Instance.GetComponent<ForkStacker_DefComponent>(entity);

        if (curStackerDefComponent == null)
        {
            return;
        }

        trackLengthInputField.text = curStackerDefComponent._TrackLength + "";
        curStackerDefComponent._TrackLength.Subscribe((value) =>
        {
            trackLengthInputField.text = value.ToString();
        }).AddTo(disposable);

        if (stackerSizeItem)
        {
            stackerSizeItem.UpdateUI(curStackerDefComponent._SizeOfForkStacker.Value);
        }

        curStackerDefComponent._SizeOfForkStacker.Subscribe(_ =>
        {
            stackerSizeItem.UpdateUI(curStackerDefComponent._SizeOfForkStacker.Value);
        }).AddTo(disposable);

        stackerSizeItem.SetIntractable(true);

        // SetIsOnWithoutNotify updates the toggles without firing their handlers, so showing the
        // stored value does not write it back to the component.
        if (curStackerDefComponent._EnableTopTrack.Value)
        {
            mShowRailTog.SetIsOnWithoutNotify(true);
            mHideRailTog.SetIsOnWithoutNotify(false);
        }
        else
        {
            mShowRailTog.SetIsOnWithoutNotify(false);
            mHideRailTog.SetIsOnWithoutNotify(true);
        }
        curStackerDefComponent._EnableTopTrack.Subscribe(value =>
        {
            if (value)
            {
                mShowRailTog.SetIsOnWithoutNotify(true);
                mHideRailTog.SetIsOnWithoutNotify(false);
            }
            else
            {
                mShowRailTog.SetIsOnWithoutNotify(false);
                mHideRailTog.SetIsOnWithoutNotify(true);
            }
        }).AddTo(disposable);
    }
}
