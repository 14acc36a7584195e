using ECS;
using TMPro;
using UniRx;
using UI.DataViews;
using UnityEngine;

/// <summary>
/// Conveyor panel with a dropdown for the cargo type.
/// </summary>
public class PropertView_LDJ : PropertyView
{
   

    [SerializeField] TMP_Dropdown cargoTypeDropdown;


    #region enum
    enum CargoTypeEnum
    {
        链式,
        辊道
    }
    #endregion
    public override void OnInitUI()
    {
        base.OnInitUI();
        cargoTypeDropdown.ClearOptions();   //清除原有选项
        // Options are added in enum order, so dropdown index 0 and 1 match the byte values stored
        // in _Type.
        foreach (CargoTypeEnum item in System.Enum.GetValues(typeof(CargoTypeEnum)))
        {
            cargoTypeDropdown.options.Add(new TMP_Dropdown.OptionData(item.ToString()));
        }


        cargoTypeDropdown.onValueChanged.AddListener(value =>
        {
            var type = Coordinator.Instance.GetComponent<Type_DefComponent>(targetTransformComponent.Owner);
            // The undo entry holds the change of the type index, taken before it is stored.
            OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter,
                new[] { nameof(Type_DefComponent), nameof(Type_DefComponent._Type) }, (value - type._Type.Value).ToString());
            // The dropdown index is stored directly as the type byte.
            type._Type.Value = (byte)value;
        });
    }

    public override void UpdateUI(Entity entity)
    {
        base.UpdateUI(entity);
        // The dropdown follows the type (also as undo and redo set it) without recording a change.
        Coordinator.Instance.GetComponent<Type_DefComponent>(entity)._Type.Subscribe(v => cargoTypeDropdown.SetValueWithoutNotify(v)).AddTo(disposable);

    }
}
