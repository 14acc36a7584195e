/*
 * Shows and edits the basic model properties of the selected entity: type, name, id, position,
 * size, rotation and scale. OnInitUI finds the controls by name once and gives each Vector3Item a
 * handler that records an undo entry in OperationHistoryMgr and writes the TransformComponent
 * cached by UpdateUI. Position changes, and rotations above 5 degrees, also rerun the adsorption
 * system's drag sequence so that the model's bindings follow it. UpdateUI caches the component,
 * fills the items and subscribes them to its reactive values through the shared disposable, and
 * ClearUI empties everything and clears those subscriptions. The motion-path callbacks let each
 * item check and clear the entity's motion path through MotionSimulationSystem.
 */
using SyvoZo;
using System;
using TMPro;
using UnityEngine;
using UniRx;
using ECS;

public class PropertyView_Fbx : PropertyView, IController
{
    public override void OnInitUI()
    {
        base.OnInitUI();
        // The base initialisation runs on every call, but the lookups and wiring below run only
        // once, so repeated calls do not stack handlers.
        if (isInit) return;
        // Each control is found by a breadth-first search for the name of its container.
        _typeTmp = ComponentExtends.FindComponent_BFS<Transform>(transform, "TypeItem").GetComponentInChildren<TextMeshProUGUI>();

        _nameInputField = ComponentExtends.FindComponent_BFS<Transform>(transform, "NameItem").GetComponentInChildren<TMP_InputField>();
      
        _idInputField = ComponentExtends.FindComponent_BFS<Transform>(transform, "IDItem").GetComponentInChildren<TMP_InputField>();

        _posItem = ComponentExtends.FindComponent_BFS<Vector3Item>(transform, "PosItem");

        _sizeItem = ComponentExtends.FindComponent_BFS<Vector3Item>(transform, "SizeItem");

        _rotateItem = ComponentExtends.FindComponent_BFS<Vector3Item>(transform, "RotateItem");


        _scaleItem = ComponentExtends.FindComponent_BFS<Vector3Item>(transform, "ScaleItem");

        //牵扯到撤回操作，禁止外部无脑修改Vector3Int
        _posItem.OnValueChangeEvent = vector3 =>
        {
            // The position is stored as a rounded integer vector.
            var newValue = GlobalMath.TransformVec3ToVec3Int(vector3);
            //撤回数据创建
            string theOperationData = GlobalMath.TransformVec3IntToString(newValue - targetTransformComponent.Position.Value) + $",{0}";
            // A move entry has no property path; its data is the integer position delta followed
            // by ",0".
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.DragMove, null, theOperationData);
            targetTransformComponent.Position.Value = newValue;
            // The gizmo is placed at the position the component reports for the models, not at the
            // raw Position value.
            GameGizmos.Instance.TransformGizmos.transform.position = targetTransformComponent.GetTheModelsPos();

            // Starting a drag, calculating with the same old and new position (zero movement) and
            // then auto-binding recomputes the bindings for the model where it now stands.
            var system = Singleton<ECS.Coordinator>.Instance.GetSystem<ECS.AdsorptionSystem>();
            system.Call_StartDragMove();
            Vector3 forward = Vector3.zero;
            int dragOffest = 0;
            var pos = targetTransformComponent.Owner.ModelTrans.position;
            system.Call_CalculateTheNewDragVec3(pos, pos, ref forward, ref dragOffest);//更新绑定索引器
            system.Call_OnAutoBind();//列表绑定数据
        };
        //牵扯到撤回操作，禁止外部无脑修改Vector3Int
        _posItem.OnCanInvokeValueChangeEvent = CheckHaveMovePath;
        _posItem.OnNeedRemoveMovePathEvent = RemovePath;
        _posItem.SetConvertToCm(false);
        if (_sizeItem)
        {
            //牵扯到撤回操作，禁止外部无脑修改Vector3Int
            _sizeItem.OnValueChangeEvent = vector3 =>
            {
                var newValue = GlobalMath.TransformVec3ToVec3Int(vector3);
                //撤回数据创建
                string theOperationData = GlobalMath.TransformVec3ToString(newValue - targetTransformComponent.Size.Value) ?? "";
                // Size is recorded as a parameter change with a path, unlike move, rotate and
                // scale, which use their own operation types and a null path; the delta here comes
                // from the rounded value.
                var propertyPath = new string[] { nameof(ECS.Size_DefComponent), nameof(ECS.Size_DefComponent.Size) };
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.UISetTheParameter, propertyPath, theOperationData);

                targetTransformComponent.Size.Value = newValue;
            };
            _sizeItem.SetConvertToCm(false);
            //牵扯到撤回操作，禁止外部无脑修改Vector3Int
            _sizeItem.OnCanInvokeValueChangeEvent = CheckHaveMovePath;
            _sizeItem.OnNeedRemoveMovePathEvent = RemovePath;
        }
        _rotateItem.OnValueChangeEvent = vector3 =>
        {
            var newValue = GlobalMath.TransformVec3ToVec3Int(vector3); 
            Vector3 dragDir = Vector3.zero;
            int dragOffest = 0;

            UnityEngine.Vector3Int oldAngle = targetTransformComponent.EulerAngles.Value;
            // Only the first axis whose change exceeds 1 degree is used, checked x, then y, then
            // z. For example, old (0,90,0) and new (0,95,3) give x 0, y 5, z 3, so the up axis
            // with offset 5 is chosen. If no axis changes by more than 1, nothing is stored.
            int offsetX_Angle = Math.Abs(oldAngle.x - newValue.x);
            int offsetY_Angle = Math.Abs(oldAngle.y - newValue.y);
            int offsetZ_Angle = Math.Abs(oldAngle.z - newValue.z);
            if(offsetX_Angle > 1)
            {
                dragDir = targetTransformComponent.Owner.ModelTrans.right;
                dragOffest = newValue.x - oldAngle.x;
            }
            else if (offsetY_Angle > 1)
            {
                dragDir = targetTransformComponent.Owner.ModelTrans.up;
                dragOffest = newValue.y - oldAngle.y;
            }
            else if (offsetZ_Angle > 1)
            {
                dragDir = targetTransformComponent.Owner.ModelTrans.forward;
                dragOffest = newValue.z - oldAngle.z;
            }
            if(dragDir == Vector3.zero)
            {
                return;
            }

            // The whole new vector is stored, including changes on axes the undo entry does not
            // describe.
            targetTransformComponent.EulerAngles.Value = newValue;//只修改最基础的组件的值，将行为放在系统
            // Bindings are recomputed only when some axis moved more than 5 degrees, so small
            // adjustments keep the current bindings.
            if (offsetX_Angle > 5 || offsetY_Angle > 5 || offsetZ_Angle > 5)
            {
                var system = Singleton<ECS.Coordinator>.Instance.GetSystem<ECS.AdsorptionSystem>();
                system.Call_StartDragMove();
                Vector3 forward = Vector3.zero;
                int offset = 0;
                var pos = targetTransformComponent.Owner.ModelTrans.position;
                system.Call_CalculateTheNewDragVec3(pos, pos, ref forward, ref offset);//更新绑定索引器
                system.Call_OnAutoBind();//列表绑定数据
            }
            // The undo data is the world-space rotation axis followed by the signed degree offset
            // around it.
            string theOperationData = $"{GlobalMath.TransformVec3ToString(dragDir)},{dragOffest}";
            Singleton<StatesManager>.Instance.Call_UpdateTheTransformGizmosActive();
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.DragRotate, null, theOperationData);
        };
        _rotateItem.OnCanInvokeValueChangeEvent = CheckHaveMovePath;
        _rotateItem.OnNeedRemoveMovePathEvent = RemovePath;
        _rotateItem.SetConvertToCm(false);
        _scaleItem.OnValueChangeEvent = vector3 =>
        {
            //撤回数据创建
            string theOperationData = GlobalMath.TransformVec3ToString(vector3 - targetTransformComponent.Scale.Value) ?? "";
            // Scale is stored unrounded, and its undo delta comes from the same unrounded vector.
            Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.DragScale, null, theOperationData);
            targetTransformComponent.Scale.Value = vector3;
        };
        // Only the scale item is shown with centimetre conversion.
        _scaleItem.SetConvertToCm(true);
        //牵扯到撤回操作，禁止外部无脑修改Vector3Int
        _scaleItem.OnCanInvokeValueChangeEvent = CheckHaveMovePath;
        _scaleItem.OnNeedRemoveMovePathEvent = RemovePath;

        isInit = true;
    }

    protected bool CheckHaveMovePath()
    {
        // Asks MotionSimulationSystem, by entity ID, whether the entity is part of a motion path.
        return Singleton<ECS.Coordinator>.Instance.GetSystem<ECS.MotionSimulationSystem>().Call_WhetherTheEntityIsInTheMotionPath(targetTransformComponent.Owner.ID);
    }

    protected void RemovePath()
    {
        // Tells MotionSimulationSystem, by entity ID, that the entity has changed.
        Singleton<ECS.Coordinator>.Instance.GetSystem<ECS.MotionSimulationSystem>().Call_TheEntityIsChange(targetTransformComponent.Owner.ID);
    }

    #region Fbx 模型

    public override void UpdateUI(ECS.Entity entity)
    {
   
        // No base.UpdateUI call precedes this; the transform component is cached directly for the
        // handlers.
        targetTransformComponent = Singleton<ECS.Coordinator>.Instance.GetComponent<ECS.TransformComponent>(entity);


        var item = MainInterfaceUI.AnalysisModeEX.GetModelButtonDataById(entity.ModelTableID);
        // When no model data is found, the line reads "模型类型: 未获取-" with an empty name after the
        // dash.
        if (_typeTmp) _typeTmp.text = "模型类型: " + (item != null ? item.modelType : "未获取") + "-" + item?.modelName;
        
        _nameInputField.text = item?.modelName ?? string.Empty;
        _idInputField.text = entity.ID.ToString();

        if (_posItem)
        {
            _posItem.UpdateUI(targetTransformComponent.Position.Value);
        }
        var size = Singleton<ECS.Coordinator>.Instance.GetComponent<ECS.Size_DefComponent>(entity);
        if (_sizeItem)
        {
            _sizeItem.UpdateUI(targetTransformComponent.Size.Value);
            targetTransformComponent.Size.Subscribe(delegate
            {
                _sizeItem.UpdateUI(targetTransformComponent.Size.Value);
            }).AddTo(disposable);
            // Size editing is enabled only when the entity has a Size_DefComponent, although the
            // shown size comes from the transform component.
            _sizeItem.SetIntractable(size != null);
        }
        if (_rotateItem)
        {
            _rotateItem.UpdateUI(targetTransformComponent.EulerAngles.Value);
        }
        if (_scaleItem)
        {
            _scaleItem.UpdateUI(targetTransformComponent.Scale.Value );
        }


        // Each subscription fires at once with the current value and after every later change,
        // such as undo or a gizmo drag.
        targetTransformComponent.Position.Subscribe(delegate { _posItem.UpdateUI(targetTransformComponent.Position.Value); }).AddTo(disposable);
        targetTransformComponent.EulerAngles.Subscribe(delegate { _rotateItem.UpdateUI(targetTransformComponent.EulerAngles.Value); }).AddTo(disposable);
        targetTransformComponent.Scale.Subscribe(delegate { _scaleItem.UpdateUI(targetTransformComponent.Scale.Value); }).AddTo(disposable);
        var animatorComponent = Singleton<ECS.Coordinator>.Instance.GetComponent<ECS.AnimatorComponent>(entity);
    }

    public override void ClearUI()
    {
        // Before the first OnInitUI the controls are unassigned, so clearing is skipped.
        if (!isInit) return;
        _typeTmp.text = "模型类型: ";
        _nameInputField.text = string.Empty;
        _idInputField.text = string.Empty;
        _posItem.ClearUI();
        _sizeItem.ClearUI();
        _rotateItem.ClearUI();
        _scaleItem.ClearUI();
        // Releases the subscriptions made in UpdateUI, so the items stop following the previous
        // entity.
        disposable.Clear();
    }
    #endregion

    public IArchitecture GetArchitecture()
    {
        // Provides the UI architecture instance that IController requires.
        return Architecture<UIArch>.Interface;
    }
}
