/*
 * Stores a hoist's cargo type as a byte in the entity's Type_DefComponent, chosen from a dropdown
 * whose options are built from a three-member enum. An entity without that component refuses the
 * choice, and the Y flag on the size item switches with whether the component exists.
 */
using TMPro;
using UnityEngine;

public class PropertyView_Hoist : PropertyView
{
    private enum CargoTypeEnum
    {
        链式,
        辊道,
        链板
    }
    
    [SerializeField]
    private TMP_Dropdown cargoTypeDropdown;

    public override void OnInitUI()
    {
        base.OnInitUI();
        cargoTypeDropdown.ClearOptions();
        // Options are added in enum order, so each option index equals the enum value that is
        // stored.
        foreach (CargoTypeEnum item in System.Enum.GetValues(typeof(CargoTypeEnum)))
        {
            this.cargoTypeDropdown.options.Add(new TMP_Dropdown.OptionData(item.ToString()));
        }

        this.cargoTypeDropdown.onValueChanged.AddListener(value =>
        {
            ECS.Type_DefComponent type_DefComponent = Singleton<ECS.Coordinator>.Instance.GetComponent<ECS.Type_DefComponent>(this.targetTransformComponent.Owner);
            // The entity has no type component: the dropdown goes back to option 0 without raising
            // this listener again, and tip 20164 is shown.
            if (type_DefComponent == null)
            {
                this.cargoTypeDropdown.SetValueWithoutNotify(0);
                this.SendMsgTipCom(20164);
                return;
            }
            type_DefComponent._Type.Value = (byte) value;
        });

    }
    
    public override void UpdateUI(ECS.Entity entity)
    {
        base.UpdateUI(entity);

        var type_DefComponent = Singleton<ECS.Coordinator>.Instance.GetComponent<ECS.Type_DefComponent>(entity);
        if (type_DefComponent != null)
        {
            // Setting value can raise onValueChanged, which writes the same type back to the
            // component.
            this.cargoTypeDropdown.value = type_DefComponent._Type.Value;
            // The flag passed is false when the component exists and true when it does not.
            _sizeItem.SetIntractableOnlyY(false);
        }
        else
        {
            _sizeItem.SetIntractableOnlyY(true);
        }
    }
}
