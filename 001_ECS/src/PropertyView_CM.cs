/*
 * Binds a property panel to an entity's WrappingMachine_DefComponent, editing _SizeOfChild through
 * a Vector3Item and _HeightOfWrappingMachine through a text field. OnInitUI wires the edit
 * handlers once; UpdateUI then loads the component for an entity, shows its values and subscribes
 * so later changes refresh the controls, and ClearUI empties and disables them. Each edit records
 * the difference between the new and stored value with OperationHistoryMgr before writing the new
 * value.
 */
using ECS;
using UniRx;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PropertyView_CM : PropertyView
{
    [SerializeField] protected Vector3Item _SizeOfChild;
    [SerializeField] protected TMP_InputField _HeightOfWrappingMachine;

    private WrappingMachine_DefComponent _WrappingMachine;

    public override void OnInitUI()
    {
        base.OnInitUI();

        if (_SizeOfChild)
        {
            // An edit made while no component is held looks it up from targetTransformComponent's
            // owner.
            _SizeOfChild.OnValueChangeEvent = vector3 =>
            {
                if (_WrappingMachine == null)
                {
                    _WrappingMachine =
                        Coordinator.Instance.GetComponent<WrappingMachine_DefComponent>(targetTransformComponent.Owner);
                }

                // The size is converted to integers before the delta is taken. The history entry
                // is the new size minus the child's size, and a null string is replaced with an
                // empty one.
                var value = GlobalMath.TransformVec3ToVec3Int(vector3);

                var str = GlobalMath.TransformVec3ToString(value - _WrappingMachine._SizeOfChild.Value) ?? "";
                OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter,
                    new[] {"WrappingMachine_DefComponent", "_SizeOfChild"}, str);

                if (_WrappingMachine != null)
                {
                    _WrappingMachine._SizeOfChild.Value = value;
                }
            };
            // The item asks CheckHaveMovePath whether it may raise its change event, and calls
            // RemovePath through OnNeedRemoveMovePathEvent.
            _SizeOfChild.SetIntractable(true);
            // Conversion to cm is switched off for this item.
            _SizeOfChild.SetConvertToCm(false);
            _SizeOfChild.OnCanInvokeValueChangeEvent = () => CheckHaveMovePath();
            _SizeOfChild.OnNeedRemoveMovePathEvent = () => RemovePath();
        }

        // Non-integer text is ignored and stays in the field; the delta is taken before the new
        // height is stored, e.g. stored 100 and typed 120 records 20.
        _HeightOfWrappingMachine.onEndEdit.AddListener((value) =>
        {
            if (!int.TryParse(value, out var predictableInstructionsPackageNum))
            {
                return;
            }

            if (_WrappingMachine == null)
            {
                _WrappingMachine =
                    Coordinator.Instance.GetComponent<WrappingMachine_DefComponent>(targetTransformComponent.Owner);
            }

            OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter,
                new[] {"WrappingMachine_DefComponent", "_HeightOfWrappingMachine"}, $"{predictableInstructionsPackageNum - _WrappingMachine._HeightOfWrappingMachine.Value}");

            _WrappingMachine._HeightOfWrappingMachine.Value = predictableInstructionsPackageNum;
        });
    }

    public override void UpdateUI(Entity entity)
    {
        base.UpdateUI(entity);

        if (_SizeOfChild)
        {
            // The component is fetched in each block so either control works without the other.
            _WrappingMachine = Coordinator.Instance.GetComponent<WrappingMachine_DefComponent>(entity);

            _SizeOfChild.SetIntractable(true);
            _SizeOfChild.UpdateUI(_WrappingMachine._SizeOfChild.Value);
            // The handler reads the component's current value instead of the emitted one; the
            // subscription is disposed through disposable.
            _WrappingMachine._SizeOfChild.Subscribe(value =>
            {
                _SizeOfChild.UpdateUI(_WrappingMachine._SizeOfChild.Value);
            }).AddTo(disposable);
        }

        if (_HeightOfWrappingMachine)
        {
            _WrappingMachine = Coordinator.Instance.GetComponent<WrappingMachine_DefComponent>(entity);

            _HeightOfWrappingMachine.interactable = true;
            _HeightOfWrappingMachine.text = _WrappingMachine._HeightOfWrappingMachine.Value.ToString();
            _WrappingMachine._HeightOfWrappingMachine.Subscribe(value =>
            {
                _HeightOfWrappingMachine.text = _WrappingMachine._HeightOfWrappingMachine.Value.ToString();
            }).AddTo(disposable);
        }
    }

    public override void ClearUI()
    {
        base.ClearUI();

        if (_SizeOfChild)
        {
            _SizeOfChild.ClearUI();
            _SizeOfChild.SetIntractable(false);
        }

        // With the reference cleared, an edit before the next UpdateUI looks the component up
        // again.
        _WrappingMachine = null;
        _HeightOfWrappingMachine.text = "";
        _HeightOfWrappingMachine.interactable = false;
    }
}
