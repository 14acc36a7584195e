/*
 * Edits a wrapping machine's child size through a Vector3Item bound to the entity's
 * WrappingMachine_DefComponent. UpdateUI binds the component and keeps the item in step with it.
 * An edit saves a history entry with the change, then stores the value rounded to ints. ClearUI
 * drops the reference, and the next edit fetches the component again from the transform's owner.
 */
using ECS;
using System;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class PropertyView_MF : PropertyView
{
    [SerializeField]
    protected Vector3Item _SizeOfChild;

    private ECS.WrappingMachine_DefComponent _WrappingMachine;

    public override void OnInitUI()
    {
        base.OnInitUI();

        if (_SizeOfChild)
        {
            _SizeOfChild.OnValueChangeEvent = (vector3) =>
            {
                // The reference is null after ClearUI, so it is fetched again from the bound
                // transform's owner.
                if(_WrappingMachine == null)
                {
                    _WrappingMachine = Singleton<ECS.Coordinator>.Instance.GetComponent<ECS.WrappingMachine_DefComponent>(this.targetTransformComponent.Owner);
                }
                // The value is converted to ints before the change is taken, so the stored size
                // and the recorded change match.
                var value = GlobalMath.TransformVec3ToVec3Int(vector3);
                // The undo delta is taken against the previous child size.
                var str = GlobalMath.TransformVec3ToString((Vector3)(value - _WrappingMachine._SizeOfChild.Value)) ?? "";
                string[] componentPropertyNames = { nameof(ECS.WrappingMachine_DefComponent), nameof(this._WrappingMachine._SizeOfChild) };
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, componentPropertyNames, str);

                // The component is stored only when the entity has one; the history entry has
                // already been saved by then.
                if(_WrappingMachine != null)
                {
                    this._WrappingMachine._SizeOfChild.Value = value;
                }
            };
            _SizeOfChild.SetIntractable(true);
            _SizeOfChild.SetConvertToCm(false);
            // Motion-path handling is the same as on other size items: the item is given the
            // panel's path check and removal.
            _SizeOfChild.OnCanInvokeValueChangeEvent = this.CheckHaveMovePath;
            _SizeOfChild.OnNeedRemoveMovePathEvent = this.RemovePath;
        }
    }

    public override void UpdateUI(ECS.Entity entity)
    {
        base.UpdateUI(entity);

        if (_SizeOfChild)
        {
            this._WrappingMachine = Singleton<ECS.Coordinator>.Instance.GetComponent<ECS.WrappingMachine_DefComponent>(entity);
            _SizeOfChild.SetIntractable(true);
            _SizeOfChild.UpdateUI(_WrappingMachine._SizeOfChild.Value);
            // Added to disposable, so external changes such as undo refresh the item.
            this._WrappingMachine._SizeOfChild.Subscribe(_ =>
            {
                _SizeOfChild.UpdateUI(_WrappingMachine._SizeOfChild.Value);
            }).AddTo(this.disposable);
        }
    }

    public override void ClearUI()
    {
        base.ClearUI();
        if (_SizeOfChild)
        {
            // The listener in OnInitUI fetches the component again on the next edit.
            this._WrappingMachine = null;
            _SizeOfChild.ClearUI();
            _SizeOfChild.SetIntractable(false);
        }
    }
}
