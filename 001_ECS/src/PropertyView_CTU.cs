/*
 * Edits the type number of the selected entity through a dropdown. The handler records an undo
 * entry holding the difference between the chosen index and the stored type, then stores the index
 * in Type_DefComponent._Type. UpdateUI loads that component for the new entity and shows its
 * value, and ClearUI disables the dropdown.
 */
using ECS;
using TMPro;
using UnityEngine;

public class PropertyView_CTU : PropertyView
{

    [SerializeField] TMP_Dropdown numType;

    ECS.Type_DefComponent type_De;
    public override void OnInitUI()
    {
        base.OnInitUI();
        if (numType)
        {
            numType.onValueChanged.AddListener(value =>
            {
                if (type_De == null)
                {
                    // The component is looked up lazily and then cached; it is reset when the
                    // selection changes, so each entity gets its own component.
                    type_De = Singleton<ECS.Coordinator>.Instance.GetComponent<ECS.Type_DefComponent>(targetTransformComponent.Owner);
                }

                //撤回数据创建
                string[] propertyPath = new string[] { nameof(ECS.Type_DefComponent), nameof(ECS.Type_DefComponent._Type) };
                // Stored type 3 and chosen index 1 give "-2".
                string theOperationData = (value - type_De._Type.Value).ToString();
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, propertyPath, theOperationData);

                type_De._Type.Value = value;
            });
        }
       
    }

    public override void UpdateUI(ECS.Entity entity)//加载数据
    {
        base.UpdateUI(entity);
        if (numType)
        {
            type_De = null;
            if (type_De == null)
            {
                type_De = Singleton<ECS.Coordinator>.Instance.GetComponent<ECS.Type_DefComponent>(targetTransformComponent.Owner);
            }
            // Assigning value (rather than setting it without notify) fires onValueChanged when
            // the index differs, which records a delta of "0" and writes back the same type.
            numType.value = type_De._Type.Value;
            numType.interactable = true;
        }
    }

    public override void ClearUI()
    {
        base.ClearUI();

        // The dropdown keeps its last value but cannot be edited until UpdateUI runs again.
        numType.interactable = false;
    }

}
