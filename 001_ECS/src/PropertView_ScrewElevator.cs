/*
 * Property panel for a spiral elevator entity. Each numeric field parses an integer on end of
 * edit. It then records an undo entry made of the component name, the field name, and the
 * difference from the old value as a string, and only then writes the new value. Pillar height is
 * written to the transform's Size.y. The other values go to a SpiralElevator_DefComponent fetched
 * from the target's owner. UpdateUI fills the fields from the selected entity, and ClearUI empties
 * them.
 */
using ECS;
using TMPro;
using UI.DataViews;
using UnityEngine;
using UnityEngine.UI;

public class PropertView_ScrewElevator : PropertyView
{
    [SerializeField] Toggle mRatioToggle;
    [SerializeField] TMP_InputField mZhuziHeightInput;//柱子的高度
    [SerializeField] TMP_InputField mZhuziradiusInput;//柱子的半径
    [SerializeField] TMP_InputField mTailHeightInput;//料筒高度
    [SerializeField] TMP_InputField mTailWidthInput;//料筒宽度
    [SerializeField] TMP_InputField mGuiDaoLiDiGaoDuInput;//轨道离地高度
    [SerializeField] TMP_Dropdown mAngleDropdown;//弯曲角度
     
    /// <summary>
    /// Cached component of the current entity. UpdateUI sets it, ClearUI drops it, and the handlers
    /// fetch it again when it is null.
    /// </summary>
    SpiralElevator_DefComponent spiralElevator_DefComponent;
    public override void OnInitUI()
    {
        base.OnInitUI();

        mZhuziHeightInput.onEndEdit.AddListener(value =>
        {
            // Text that is not an integer is ignored, with no undo entry and no change.
            if (int.TryParse(value,out int height))
            {
                if (targetTransformComponent == null)
                {
                    Debug.LogError("targetTransformComponent is null");
                    return;
                }

                // Only y changes, so the recorded delta is (0, new − old, 0). For example, size
                // (4,10,4) with input 15 gives (0,5,0).
                Vector3 afterModify = new Vector3Int(targetTransformComponent.Size.Value.x, height, targetTransformComponent.Size.Value.z)
                    - targetTransformComponent.Size.Value;
                 
                // 添加记录以便撤销
                string afterModifyvalue = GlobalMath.TransformVec3ToString(afterModify) ?? "";
                // The undo entry names the size component and field as strings, with the delta as
                // its value.
                var componentInfo = new[] { "Size_DefComponent", "Size" };
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, componentInfo, afterModifyvalue);
              
                // 修改属性值
                targetTransformComponent.Size.Value = new Vector3Int(targetTransformComponent.Size.Value.x, height, targetTransformComponent.Size.Value.z);
                 
            }
        });

        mZhuziradiusInput.onEndEdit.AddListener(value =>
        {
            if (int.TryParse(value, out int radius))
            {
                if (spiralElevator_DefComponent == null)
                    spiralElevator_DefComponent = Coordinator.Instance.GetComponent<SpiralElevator_DefComponent>(targetTransformComponent.Owner);


                // 添加记录以便撤销
                string afterModifyvalue = $"{radius - spiralElevator_DefComponent._PillarRadius.Value}";
                var componentInfo = new[] { "SpiralElevator_DefComponent", "_PillarRadius" };
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, componentInfo, afterModifyvalue);

                // 修改属性值
                spiralElevator_DefComponent._PillarRadius.Value = radius;
                 
            }
        });


        mTailHeightInput.onEndEdit.AddListener(value =>
        {
            if (int.TryParse(value, out int height))
            {
                if (spiralElevator_DefComponent == null)
                    spiralElevator_DefComponent = Coordinator.Instance.GetComponent<SpiralElevator_DefComponent>(targetTransformComponent.Owner);

                // 添加记录以便撤销
                string afterModifyvalue = $"{height - spiralElevator_DefComponent._ElevatorHeight.Value}";
                var componentInfo = new[] { "SpiralElevator_DefComponent", "_ElevatorHeight" };
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, componentInfo, afterModifyvalue);

                // 修改属性值
                spiralElevator_DefComponent._ElevatorHeight.Value = height;
                 
            }
        });

        mTailWidthInput.onEndEdit.AddListener(value =>
        {
            if (int.TryParse(value, out int width))
            {
                if (spiralElevator_DefComponent == null)
                    spiralElevator_DefComponent = Coordinator.Instance.GetComponent<SpiralElevator_DefComponent>(targetTransformComponent.Owner);

                // 添加记录以便撤销
                string afterModifyvalue = $"{width - spiralElevator_DefComponent._TrackWidth.Value}";
                var componentInfo = new[] { "SpiralElevator_DefComponent", "_TrackWidth" };
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, componentInfo, afterModifyvalue);


                // 修改属性值
                spiralElevator_DefComponent._TrackWidth.Value = width;
                 
            }
        });

        mGuiDaoLiDiGaoDuInput.onEndEdit.AddListener(value =>
        {
            if (int.TryParse(value, out int height))
            {
                if (spiralElevator_DefComponent == null)
                    spiralElevator_DefComponent = Coordinator.Instance.GetComponent<SpiralElevator_DefComponent>(targetTransformComponent.Owner);
                
                // 添加记录以便撤销
                string afterModifyvalue = $"{height - spiralElevator_DefComponent._HeightOfElevator2Ground.Value}";
                var componentInfo = new[] { "SpiralElevator_DefComponent", "_HeightOfElevator2Ground" };
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, componentInfo, afterModifyvalue);

                // 修改属性值
                spiralElevator_DefComponent._HeightOfElevator2Ground.Value = height;
                 
            }
        });

        mAngleDropdown.onValueChanged.AddListener(value =>
        {
            // Dropdown index times 90 gives degrees. For example, index 2 becomes 180, and from an
            // old angle of 90 the recorded delta is "90".
            int angle = value * 90;
            if (spiralElevator_DefComponent == null)
                spiralElevator_DefComponent = Coordinator.Instance.GetComponent<SpiralElevator_DefComponent>(targetTransformComponent.Owner);

            // 添加记录以便撤销
            string afterModifyvalue = $"{angle - spiralElevator_DefComponent._CurveAngle.Value}";
            var componentInfo = new[] { "SpiralElevator_DefComponent", "_CurveAngle" };
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, componentInfo, afterModifyvalue);


            Debug.Log("changeValue");
            spiralElevator_DefComponent._CurveAngle.Value = angle;
              
        });
    }

    public override void UpdateUI(Entity entity)
    {
        base.UpdateUI(entity);

        mAngleDropdown.interactable = true;
        // The component is fetched again for the newly selected entity so the handlers act on it.
        spiralElevator_DefComponent = Coordinator.Instance.GetComponent<SpiralElevator_DefComponent>(targetTransformComponent.Owner);
        if (mZhuziHeightInput) mZhuziHeightInput.text = targetTransformComponent.Size.Value.y.ToString();
        if (mZhuziradiusInput) mZhuziradiusInput.text = spiralElevator_DefComponent._PillarRadius.Value.ToString();
        if (mTailHeightInput)  mTailHeightInput.text = spiralElevator_DefComponent._ElevatorHeight.Value.ToString();
        if (mTailWidthInput)    mTailWidthInput.text = spiralElevator_DefComponent._TrackWidth.Value.ToString();
        if (mGuiDaoLiDiGaoDuInput)    mGuiDaoLiDiGaoDuInput.text = spiralElevator_DefComponent._HeightOfElevator2Ground.Value.ToString();
        if (mAngleDropdown)
        {
            int angle = spiralElevator_DefComponent._CurveAngle.Value;
            Debug.Log("name:" + targetTransformComponent.Owner.ID.ToString() + "angle:" + angle.ToString());
            // Degrees map back to an index by integer division, for example 270 to 3. Setting it
            // without notify avoids writing a new undo entry.
            mAngleDropdown.SetValueWithoutNotify(angle / 90);
        }
    }

    public override void ClearUI()
    {
        base.ClearUI();

        // Dropping the cache makes the next handler fetch the component for whichever entity is
        // bound then.
        spiralElevator_DefComponent = null;
        mZhuziHeightInput.text = "";
        mZhuziradiusInput.text = "";
        mTailHeightInput.text = "";
        mTailWidthInput.text = "";
        // The angle dropdown stays disabled until UpdateUI enables it again.
        mAngleDropdown.interactable = false;
    }

}
