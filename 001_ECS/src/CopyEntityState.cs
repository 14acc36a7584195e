/*
 * Duplicates the selected entities when the copy state is entered. Each copy is placed one unit
 * along X and Z from its source and receives the source's interaction flag, rotation,
 * per-component deformation and appearance data, size, scale and position. ApplyTheState drives
 * the work: it creates each copy through Coordinator and hands the source and copy
 * TransformComponents to CopyTheDataOfEntityToOther. When no IDs are supplied, it also remaps
 * adsorption links between copies with CopyTheAdsorptionData, then passes the copies to
 * ReplaceAllEntityFromSelected. ApplyTheState refills the shared t_idS list with source IDs, and
 * OnEnterState reads it afterwards to record the operation in the history. OnInitialized must run
 * first, since it fetches both systems and creates the offset and the list.
 */
using ECS;
using DeformationFuncs = ECS.DeformationFuncs;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class CopyEntityState : IBaseState
{
    /// <summary>
    /// Supplies selectedEntities, the map from entity key to TransformComponent that both copy
    /// branches iterate, and receives the finished copies through ReplaceAllEntityFromSelected.
    /// </summary>
    private InteractionsSystem _interactionsSystem;
    /// <summary>
    /// Used only by CopyTheAdsorptionData, which reads each entity's adsorption info from the
    /// entitys map, keyed by entity ID.
    /// </summary>
    private AdsorptionSystem _adsorptionSystem;

    /// <summary>
    /// 存储选中物体的ID用名用的
    /// </summary>
    List<string> t_idS;
    //偏移量
    private Vector3 _ModelOffset;

    //初始化
    public void OnInitialized()
    {
        _interactionsSystem = Coordinator.Instance.GetSystem<InteractionsSystem>();
        _adsorptionSystem = Coordinator.Instance.GetSystem<AdsorptionSystem>();
        // Every copy and the gizmo are shifted by this amount, so a source at (3, 0, 5) gets a
        // copy at (4, 0, 6); height is left unchanged.
        _ModelOffset = new Vector3(1,0,1);
        // Reused across copy operations: both branches of ApplyTheState clear it before filling
        // it, so it only ever holds the IDs from the latest call.
        t_idS = new List<string>(100);
    }
    public void OnEnterState(params string[] t_Value)
    {
        // With nothing selected, no copy is made and nothing is written to the operation history.
        if (_interactionsSystem.selectedEntities.Count == 0)
        {
            return;
        }
        // An empty t_Value produces fresh copies; otherwise its strings are parsed as the entity
        // IDs to give the copies.
        ApplyTheState(t_Value);
        // This runs after ApplyTheState so t_idS holds this copy's source keys; both branches
        // refill t_idS.
        Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.CopyEntitys, t_idS.ToArray(), null);
    }

    /// <summary>
    /// The copy runs once on entry, so the per-frame, fixed-step and exit hooks have nothing to do.
    /// </summary>
    public void OnUpdateState()
    {
    }

    public void OnFixedUpdateState()
    {
    }

    public void OnExitState()
    {
    }
    public StatesManager.E_StateType GetStateType()
    {
        return StatesManager.E_StateType.State_Copy;
    }

    /// <summary>
    /// 应用该状态下的操作
    /// </summary>
    public void ApplyTheState(params string[] t_Value)
    {
        //将ischanged设为true
        GlobalData.isChanged = true;
        // Reassigned for every entity before use; it carries the copy's position into
        // CopyTheDataOfEntityToOther.
        Vector3 t_pos = Vector3.zero;
        if (t_Value.Length == 0)
        {
            // The keys are taken into a list so that index i ties together the source key,
            // t_newEntitys[i] and the pairing that CopyTheAdsorptionData relies on.
            List<uint> t_SelectedKeyS = new List<uint>(_interactionsSystem.selectedEntities.Keys);
            var t_newEntitys = new Entity[t_SelectedKeyS.Count];
            t_idS.Clear();
            for (int i = 0; i < t_SelectedKeyS.Count; i++)
            {
                uint t_curKey = t_SelectedKeyS[i];
                // Owner of the selected TransformComponent is the source entity whose model, names
                // and IDs are read below.
                var t_CurTransC = _interactionsSystem.selectedEntities[t_curKey];
                t_pos = t_CurTransC.Owner.ModelTrans.position + _ModelOffset;
                // The copy reuses the source's ModelTableID and transform name, with
                // GlobalData.MaxEntity passed as the requested ID.
                Entity t_CopyEntity = Coordinator.Instance.CreateAndInitializedEntity(t_pos, GlobalData.MaxEntity,
                    t_CurTransC.Owner.ModelTableID, t_CurTransC.Owner.ModelTrans.name);
                // Fixed suffixes are appended, so a model named A with modelID M1 gets a copy
                // named A_副本 with modelID M1_000, and copying that copy again yields A_副本_副本 and
                // M1_000_000.
                t_CopyEntity.modelName.Value = t_CurTransC.Owner.modelName.Value + "_副本";
                t_CopyEntity.modelID.Value = t_CurTransC.Owner.modelID.Value + "_000";
                
                t_newEntitys[i] = t_CopyEntity;

                // The copy's TransformComponent is the target that CopyTheDataOfEntityToOther
                // fills from the source component.
                var t_CopyTrans = Coordinator.Instance.GetComponent<TransformComponent>(t_CopyEntity);
                //记录ID 用于历史文件的保存
                t_idS.Add(t_curKey.ToString());

                //拷贝组件数据的顺序不能改变
                CopyTheDataOfEntityToOther(t_CurTransC, t_CopyTrans, t_pos);
            }
            //拷贝适配器的数据
            CopyTheAdsorptionData(t_SelectedKeyS, t_newEntitys);

            //替换现有的组件
            _interactionsSystem.ReplaceAllEntityFromSelected(t_newEntitys);
        }
        else
        {
            // The array is sized by t_Value, but the loop below runs once per selected entity and
            // reads t_Value[t_Counter], so t_Value needs at least as many entries as there are
            // selected entities; the k-th string pairs with the k-th entity in selectedEntities
            // enumeration order.
            Entity[] t_newEntitys = new Entity[t_Value.Length];
            int t_Counter = 0;
            t_idS.Clear();

            // Unlike the first branch, this one keeps the names given at creation and does not
            // call CopyTheAdsorptionData.
            foreach (TransformComponent t_CurTransC in _interactionsSystem.selectedEntities.Values)
            {
                t_pos = t_CurTransC.Owner.ModelTrans.position + _ModelOffset;
                uint t_ID = GlobalData.MaxEntity;
                // The k-th string is parsed as an unsigned number, so "42" requests entity ID 42
                // for the k-th copy.
                uint.TryParse(t_Value[t_Counter], out t_ID);
                Entity t_CopyEntity = Coordinator.Instance.CreateAndInitializedEntity(t_pos, t_ID,
                    t_CurTransC.Owner.ModelTableID, t_CurTransC.Owner.ModelTrans.name);
                t_newEntitys[t_Counter] = t_CopyEntity;
                // The history here records the source's Owner.ID, whereas the first branch records
                // the selection key.
                t_idS.Add(t_CurTransC.Owner.ID.ToString());

                var t_CopyTrans = Coordinator.Instance.GetComponent<TransformComponent>(t_CopyEntity);

                //拷贝组件数据的顺序不能改变
                CopyTheDataOfEntityToOther(t_CurTransC, t_CopyTrans, t_pos);

                // A single counter indexes both t_Value and t_newEntitys, keeping each copy in the
                // same slot as its ID string.
                t_Counter++;
            }
            //替换现有的组件
            _interactionsSystem.ReplaceAllEntityFromSelected(t_newEntitys);
        }
        //使得gizmo的位置也发生偏移
        GameGizmos.Instance.TransformGizmos.transform.position += _ModelOffset;
        //1、通知界面更新，显示更新后的实体数据
        _interactionsSystem.UpdateTheEntityInfoToUI();

        // Runs after the selection has been replaced and the gizmo moved, so it works on the new
        // copies.
        Singleton<StatesManager>.Instance.Call_UpdateTheTransformGizmosActive();

    }

    //调用于interactionSystem的UpdateClickingEntity
    public void Call_OnClickTheEntity(TransformComponent t_TransComp)
    {
    }
    //subject 发出的响应函数
    public void Event_OnSelectdNumChanged(int t_entitysNum)
    {
    }
    //将一个实体的数据拷贝到另一个实体中(切记不能改变组件顺序)
    void CopyTheDataOfEntityToOther(TransformComponent t_transC_Source, TransformComponent t_transC_target, Vector3 t_pos)
    {
        //修改实体的可交互状态
        t_transC_target.CanInteractions = t_transC_Source.CanInteractions;
        // Rotation is copied before the component loop; size through DeformationSystem, scale, and
        // finally the position t_pos are applied after the loop, in that order.
        t_transC_target.EulerAngles.Value = t_transC_Source.EulerAngles.Value;
        // Only components named in the source's UIInteractionComponents are copied, and a name
        // without a case is ignored; a continue inside the switch moves on to the next name when
        // the source lacks that component.
        for (int t_UIInteractionCounter = 0; t_UIInteractionCounter < t_transC_Source.UIInteractionComponents.Count;
             t_UIInteractionCounter++)
        {
            var t_ComponentName = t_transC_Source.UIInteractionComponents[t_UIInteractionCounter];
            switch (t_ComponentName)
            {
                // Copies the first three Speeds entries; the copy's AnimatorComponent is used
                // without a null check, so it must already exist on the copy.
                case "AnimatorComponent":

                    var t_animatorC_In = Coordinator.Instance.GetComponent<AnimatorComponent>
                        (t_transC_Source.Owner);
                    if (t_animatorC_In == null)
                    {
                        continue;
                    }
                     var t_animatorC_target =
                        Coordinator.Instance.GetComponent<AnimatorComponent>
                            (t_transC_target.Owner);
                    //修改动画运动的速度
                    t_animatorC_target.Speeds[0] = t_animatorC_In.Speeds[0];
                    t_animatorC_target.Speeds[1] = t_animatorC_In.Speeds[1];
                    t_animatorC_target.Speeds[2] = t_animatorC_In.Speeds[2];
                    break;
                
                // Pattern for the deformation cases: read the source component, skip if it is
                // absent, run OnEnterTheFuncs of the matching deformation function on the copy,
                // then fetch the copy's component and assign its values.
                case "Shelves_DefComponent":

                    var t_DefC_In = Coordinator.Instance.GetComponent<Shelves_DefComponent>
                        (t_transC_Source.Owner);
                    if (t_DefC_In == null)
                    {
                        continue;
                    }
                    // The copy's Shelves_DefComponent is fetched only after this call, which keeps
                    // the order that the method's header comment requires.
                    Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<DeformationFuncs.ShelvesDeformation>(t_transC_target.Owner).OnEnterTheFuncs(t_transC_target);
                    var t_DefC_Out = Coordinator.Instance.GetComponent<Shelves_DefComponent>
                        (t_transC_target.Owner);
                    // Assigning through .Value changes the copy's existing reactive properties
                    // rather than replacing them with the source's property objects.
                    t_DefC_Out.gridSize.Value = t_DefC_In.gridSize.Value;
                    t_DefC_Out.gridTable.Value = t_DefC_In.gridTable.Value;
                    t_DefC_Out.shelvesLegsHeight.Value = t_DefC_In.shelvesLegsHeight.Value;
                    t_DefC_Out._shelvesInterval.Value = t_DefC_In._shelvesInterval.Value;
                    t_DefC_Out.goodsName.Value = t_DefC_In.goodsName.Value;
                    t_DefC_Out.goodsRetentionRate.Value = t_DefC_In.goodsRetentionRate.Value;
                    break;
                // Copies goodsSize and goodsDir, and no grid size or leg height.
                case "GroundStacking_DefComponent":

                    var t_GroundStacking_DefC_In = Coordinator.Instance.GetComponent<GroundStacking_DefComponent>
                        (t_transC_Source.Owner);
                    if (t_GroundStacking_DefC_In == null)
                    {
                        continue;
                    }
                    
                    Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<DeformationFuncs.GroundStackingDeformation>(t_transC_target.Owner).OnEnterTheFuncs(t_transC_target);
                    var t_GroundStacking_DefC_Out =
                        Coordinator.Instance.GetComponent<GroundStacking_DefComponent>(t_transC_target.Owner);
                   
                    t_GroundStacking_DefC_Out.goodsSize.Value = t_GroundStacking_DefC_In.goodsSize.Value;
                    t_GroundStacking_DefC_Out.gridTable.Value = t_GroundStacking_DefC_In.gridTable.Value;
                    t_GroundStacking_DefC_Out._goodsInterval.Value = t_GroundStacking_DefC_In._goodsInterval.Value;
                    t_GroundStacking_DefC_Out.goodsName.Value = t_GroundStacking_DefC_In.goodsName.Value;
                    t_GroundStacking_DefC_Out.goodsDir.Value = t_GroundStacking_DefC_In.goodsDir.Value;
                    t_GroundStacking_DefC_Out.goodsRetentionRate.Value = t_GroundStacking_DefC_In.goodsRetentionRate.Value;
                    break;
                // Copies the same values as the Shelves case except shelvesLegsHeight.
                case "GroundShelves_DefComponent":

                    var t_GroundShelves_DefC_In = Coordinator.Instance.GetComponent<GroundShelves_DefComponent>
                        (t_transC_Source.Owner);
                    if (t_GroundShelves_DefC_In == null)
                    {
                        continue;
                    }
                     Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<DeformationFuncs.GroundShelvesDeformation>(t_transC_target.Owner).OnEnterTheFuncs(t_transC_target);
                    var t_GroundShelves_DefC_Out =
                        Coordinator.Instance.GetComponent<GroundShelves_DefComponent>(t_transC_target.Owner);
                    t_GroundShelves_DefC_Out.gridSize.Value = t_GroundShelves_DefC_In.gridSize.Value;
                    t_GroundShelves_DefC_Out.gridTable.Value = t_GroundShelves_DefC_In.gridTable.Value;
                    t_GroundShelves_DefC_Out._shelvesInterval.Value = t_GroundShelves_DefC_In._shelvesInterval.Value;
                    t_GroundShelves_DefC_Out.goodsName.Value = t_GroundShelves_DefC_In.goodsName.Value;
                    t_GroundShelves_DefC_Out.goodsRetentionRate.Value = t_GroundShelves_DefC_In.goodsRetentionRate.Value;
                    break;
                // The circular RGV case below copies the same values except _LengthOfTrack.
                case "LinearRGV_DefComponent":

                    var t_LinearRGV_DefC_In = Coordinator.Instance.GetComponent<LinearRGV_DefComponent>
                        (t_transC_Source.Owner);
                    if (t_LinearRGV_DefC_In == null)
                    {
                        continue;
                    }

                    Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<DeformationFuncs.LinearRGVDeformation>(t_transC_target.Owner).OnEnterTheFuncs(t_transC_target);
                    var t_LinearRGV_DefC_Out =
                        Coordinator.Instance.GetComponent<LinearRGV_DefComponent>(t_transC_target.Owner);
                    t_LinearRGV_DefC_Out._LengthOfTrack.Value = t_LinearRGV_DefC_In._LengthOfTrack.Value;
                    t_LinearRGV_DefC_Out._RgvType.Value = t_LinearRGV_DefC_In._RgvType.Value;
                    t_LinearRGV_DefC_Out._RgvNum.Value = t_LinearRGV_DefC_In._RgvNum.Value;
                    t_LinearRGV_DefC_Out._SizeOfRgv.Value = t_LinearRGV_DefC_In._SizeOfRgv.Value;
                    break;
                case "CircularRGV_DefComponent":

                    var t_CircularRGV_DefC_In = Coordinator.Instance.GetComponent<CircularRGV_DefComponent>
                        (t_transC_Source.Owner);
                    if (t_CircularRGV_DefC_In == null)
                    {
                        continue;
                    }
                    Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<DeformationFuncs.CircularRGVDeformation>(t_transC_target.Owner).OnEnterTheFuncs(t_transC_target);
                    var t_CircularRGV_DefC_Out =
                        Coordinator.Instance.GetComponent<CircularRGV_DefComponent>(t_transC_target.Owner);
                    t_CircularRGV_DefC_Out._RgvType.Value = t_CircularRGV_DefC_In._RgvType.Value;
                    t_CircularRGV_DefC_Out._RgvNum.Value = t_CircularRGV_DefC_In._RgvNum.Value;
                    t_CircularRGV_DefC_Out._SizeOfRgv.Value = t_CircularRGV_DefC_In._SizeOfRgv.Value;
                    break;
                // No deformation function is entered for appearance. Part colours are copied by
                // index, so source colour k is set on part k of the copy through SetThePartsColor.
                case "AppearanceComponent":

                    var t_AppearanceC_In = Coordinator.Instance.GetComponent<AppearanceComponent>(t_transC_Source.Owner);
                    if (t_AppearanceC_In == null)
                    {
                        continue;
                    }
                    var t_AppearanceC_Out =
                        Coordinator.Instance.GetComponent<AppearanceComponent>(t_transC_target.Owner);
                    //颜色的修改
                    for (int t_ColorCounter = 0; t_ColorCounter < t_AppearanceC_In._PartsColors.Count; t_ColorCounter++)
                    {
                        t_AppearanceC_Out.SetThePartsColor(t_AppearanceC_In._PartsColors[t_ColorCounter],
                            t_ColorCounter);
                    }
                    break;
                // Copies the stacker's size, track length and top-track flag.
                case "ForkStacker_DefComponent":

                    var t_ForkStacker_DefC_In = Coordinator.Instance.GetComponent<ForkStacker_DefComponent>
                        (t_transC_Source.Owner);
                    if (t_ForkStacker_DefC_In == null)
                    {
                        continue;
                    }
                    Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<DeformationFuncs.ForkStackerDeformation>(t_transC_target.Owner).OnEnterTheFuncs(t_transC_target);
                    var t_ForkStacker_DefC_Out =
                        Coordinator.Instance.GetComponent<ForkStacker_DefComponent>(t_transC_target.Owner);
                    t_ForkStacker_DefC_Out._SizeOfForkStacker.Value = t_ForkStacker_DefC_In._SizeOfForkStacker.Value;
                    t_ForkStacker_DefC_Out._TrackLength.Value = t_ForkStacker_DefC_In._TrackLength.Value;
                    t_ForkStacker_DefC_Out._EnableTopTrack.Value = t_ForkStacker_DefC_In._EnableTopTrack.Value;
                    break;
                    // Only the _Type value is carried over, after SwitchTypeDeformation has been
                    // entered on the copy.
                    case "Type_DefComponent":
                        var t_Type_DefC_In = Coordinator.Instance.GetComponent<Type_DefComponent>(t_transC_Source.Owner);
                        if (t_Type_DefC_In == null)
                        {
                            continue;
                        }
                            Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<DeformationFuncs.SwitchTypeDeformation>(t_transC_target.Owner).OnEnterTheFuncs(t_transC_target);
                        var t_Type_DefC_Out =
                            Coordinator.Instance.GetComponent<Type_DefComponent>(t_transC_target.Owner);
                        t_Type_DefC_Out._Type.Value = t_Type_DefC_In._Type.Value;
                        break;
                        // Here the deformation function is entered before the source is checked,
                        // and only if GetDeformationFunction returns non-null. A copy whose source
                        // lacks wrapping machine data still has OnEnterTheFuncs run on it.
                        case "WrappingMachine_DefComponent":
                            //为拷贝模型修改设置形变功能
                            var t_WrappingMachine_DefC_In = Coordinator.Instance.GetComponent<WrappingMachine_DefComponent>
                                (t_transC_Source.Owner);
                            var t_WrappingMachine_DefSystem =
                                Coordinator.Instance.GetSystem<DeformationSystem>()
                                    .GetDeformationFunction<DeformationFuncs.CombinedMachineDef>(t_transC_target.Owner);
                            if (t_WrappingMachine_DefSystem != null)
                            {
                                t_WrappingMachine_DefSystem.OnEnterTheFuncs(t_transC_target);
                            }
                            if (t_WrappingMachine_DefC_In == null)
                            {
                                continue;
                            }

                            var t_WrappingMachine_DefC_Out = Coordinator.Instance.GetComponent<WrappingMachine_DefComponent>
                                (t_transC_target.Owner);
                            t_WrappingMachine_DefC_Out._SizeOfChild.Value = t_WrappingMachine_DefC_In._SizeOfChild.Value;
                            t_WrappingMachine_DefC_Out._HeightOfWrappingMachine.Value =
                                t_WrappingMachine_DefC_In._HeightOfWrappingMachine.Value;
                            break;
                        case "CurveTrack_DefComponent":

                            var t_CurveTrackDefC_In = Coordinator.Instance.GetComponent<CurveTrack_DefComponent>
                                (t_transC_Source.Owner);
                            if (t_CurveTrackDefC_In == null)
                            {
                                continue;
                            }
                            Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<DeformationFuncs.CurveModelDeformation>(t_transC_target.Owner).OnEnterTheFuncs(t_transC_target);
                            var t_CurveTrackDefC_OUt =
                                Coordinator.Instance.GetComponent<CurveTrack_DefComponent>(t_transC_target.Owner);
                           
                             // All three curve parameters go through one
                             // Call_SetAllValuesOfAllParameters call instead of separate .Value
                             // assignments.
                             t_CurveTrackDefC_OUt.Call_SetAllValuesOfAllParameters
                               (t_CurveTrackDefC_In._CircleRadius.Value, t_CurveTrackDefC_In._TrackWidth.Value, t_CurveTrackDefC_In._CurveAngle.Value); 
                            
                            break;
                        case "SpiralElevator_DefComponent":

                            var t_SpiralElevatorDefC_In = Coordinator.Instance.GetComponent<SpiralElevator_DefComponent>
                                (t_transC_Source.Owner);
                            if (t_SpiralElevatorDefC_In == null)
                            {
                                continue;
                            }
                            Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<DeformationFuncs.SpiralElevatorDeformation>(t_transC_target.Owner).OnEnterTheFuncs(t_transC_target);

                            var t_SpiralElevatorDefC_Out = Coordinator.Instance.GetComponent<SpiralElevator_DefComponent>
                                (t_transC_target.Owner); 
                            // _ElevatorTotalAngle is passed as it stands, without .Value, unlike
                            // the other five arguments.
                            t_SpiralElevatorDefC_Out.Call_SetAllValuesOfAllParameters(
                                t_SpiralElevatorDefC_In._PillarRadius.Value, t_SpiralElevatorDefC_In._TrackWidth.Value,
                                t_SpiralElevatorDefC_In._CurveAngle.Value, t_SpiralElevatorDefC_In._ElevatorHeight.Value,
                                t_SpiralElevatorDefC_In._ElevatorTotalAngle, t_SpiralElevatorDefC_In._HeightOfElevator2Ground.Value);
                            break;
                        case "RgvShelves_DefComponent":

                            var t_RgvShelves_DefC_In = Coordinator.Instance.GetComponent<RgvShelves_DefComponent>
                                (t_transC_Source.Owner);
                            if (t_RgvShelves_DefC_In == null)
                            {
                                continue;
                            }
                            Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<DeformationFuncs.RgvShelvesDeformation>(t_transC_target.Owner).OnEnterTheFuncs(t_transC_target);
                            var t_RgvShelves_DefC_Out = Coordinator.Instance.GetComponent<RgvShelves_DefComponent>
                                (t_transC_target.Owner);
                            t_RgvShelves_DefC_Out.gridTable.Value = t_RgvShelves_DefC_In.gridTable.Value;
                            t_RgvShelves_DefC_Out.shelvesLegsHeight.Value = t_RgvShelves_DefC_In.shelvesLegsHeight.Value;
                           
                            t_RgvShelves_DefC_Out.goodsName.Value = t_RgvShelves_DefC_In.goodsName.Value;
                            t_RgvShelves_DefC_Out.goodsRetentionRate.Value = t_RgvShelves_DefC_In.goodsRetentionRate.Value;
                            t_RgvShelves_DefC_Out.goodsSize.Value = t_RgvShelves_DefC_In.goodsSize.Value;
                            t_RgvShelves_DefC_Out.carCnt.Value = t_RgvShelves_DefC_In.carCnt.Value;
                            t_RgvShelves_DefC_Out.carMaxSpeed.Value = t_RgvShelves_DefC_In.carMaxSpeed.Value;
                            t_RgvShelves_DefC_Out.liftingSpeed.Value = t_RgvShelves_DefC_In.liftingSpeed.Value;
                            // Source lifting positions are appended with Add after any entries the
                            // copy's list already holds; Call_ResetTheLiftingPoses is then invoked
                            // on the copy.
                            for (int t_CarCnts = 0; t_CarCnts < t_RgvShelves_DefC_In.liftingPoses.Count; t_CarCnts++)
                            {
                                t_RgvShelves_DefC_Out.liftingPoses.Add(t_RgvShelves_DefC_In.liftingPoses[t_CarCnts]);
                            }
                            t_RgvShelves_DefC_Out.Call_ResetTheLiftingPoses();
                            break;
                        
                        case "VariableRgvShelves_DefComponent":
                            var t_VariableShelves_DefC_In =
                                Coordinator.Instance.GetComponent<VariableRgvShelves_DefComponent>
                                    (t_transC_Source.Owner);
                            if (t_VariableShelves_DefC_In == null )
                            {
                                continue;
                            }
                            Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<DeformationFuncs.VariableRgvShelvesDeformation>(t_transC_target.Owner).OnEnterTheFuncs(t_transC_target);
                            var t_VariableShelves_DefC_Out =
                                Coordinator.Instance.GetComponent<VariableRgvShelves_DefComponent>(t_transC_target.Owner);
                            // levelCnt is a plain field copied by assignment, while the values
                            // below go through reactive .Value.
                            t_VariableShelves_DefC_Out.levelCnt = t_VariableShelves_DefC_In.levelCnt;
                            // Snapshot of the source's colsGridNumber. Entries are written into
                            // the copy by index, so the copy's collection must already have at
                            // least that many elements; for example, a source with 4 columns needs
                            // indices 0 to 3 to exist on the copy.
                            var t_VariableShelves_PGridNumberIn = new ReactiveCollection<int>(t_VariableShelves_DefC_In.colsGridNumber);
                            t_VariableShelves_DefC_Out.aisleNumber.Value = t_VariableShelves_DefC_In.aisleNumber.Value;
                            t_VariableShelves_DefC_Out.rowsNumber.Value = t_VariableShelves_DefC_In.rowsNumber.Value;
                            t_VariableShelves_DefC_Out.levelNumber.Value = t_VariableShelves_DefC_In.levelNumber.Value;
                            for (int t_GridCounter = 0; t_GridCounter < t_VariableShelves_PGridNumberIn.Count; t_GridCounter++)
                            {
                                t_VariableShelves_DefC_Out.colsGridNumber[t_GridCounter] =
                                    t_VariableShelves_PGridNumberIn[t_GridCounter];
                            }
                            t_VariableShelves_DefC_Out.shelvesLegsHeight.Value = t_VariableShelves_DefC_In.shelvesLegsHeight.Value;
                            t_VariableShelves_DefC_Out.goodsName.Value = t_VariableShelves_DefC_In.goodsName.Value;
                            t_VariableShelves_DefC_Out.goodsRetentionRate.Value = t_VariableShelves_DefC_In.goodsRetentionRate.Value;
                            t_VariableShelves_DefC_Out.goodsSize.Value = t_VariableShelves_DefC_In.goodsSize.Value;
                            t_VariableShelves_DefC_Out.carCnt.Value = t_VariableShelves_DefC_In.carCnt.Value;
                            t_VariableShelves_DefC_Out.ParentCarMaxSpeed.Value = t_VariableShelves_DefC_In.ParentCarMaxSpeed.Value;
                            t_VariableShelves_DefC_Out.ChildCarMaxSpeed.Value = t_VariableShelves_DefC_In.ChildCarMaxSpeed.Value;
                            break;
                        case "MultiRgvShelves_DefComponent":

                            var t_MultiRgvC_In =
                                Coordinator.Instance.GetComponent<MultiRgvShelves_DefComponent>(t_transC_Source.Owner);
                            if (t_MultiRgvC_In == null)
                            {
                                continue;
                            }
                            Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<DeformationFuncs.MultiRgvShelvesDeformation>(t_transC_target.Owner).OnEnterTheFuncs(t_transC_target);
                            var t_MultiRgvC_Out =
                                Coordinator.Instance.GetComponent<MultiRgvShelves_DefComponent>(t_transC_target.Owner);
                            // As in the variable case, levelCnt is assigned directly and every
                            // other value goes through .Value.
                            t_MultiRgvC_Out.levelCnt = t_MultiRgvC_In.levelCnt;
                            t_MultiRgvC_Out.gridSize.Value = t_MultiRgvC_In.gridSize.Value;
                            t_MultiRgvC_Out.levelNumber.Value = t_MultiRgvC_In.levelNumber.Value;
                            t_MultiRgvC_Out.rowsNumber.Value = t_MultiRgvC_In.rowsNumber.Value;
                            t_MultiRgvC_Out.aisleNumber.Value = t_MultiRgvC_In.aisleNumber.Value;
                            t_MultiRgvC_Out.posNumberOfGrid.Value = t_MultiRgvC_In.posNumberOfGrid.Value;
                            t_MultiRgvC_Out.shelvesLegsHeight.Value = t_MultiRgvC_In.shelvesLegsHeight.Value;
                            t_MultiRgvC_Out.goodsName.Value = t_MultiRgvC_In.goodsName.Value;
                            t_MultiRgvC_Out.goodsSize.Value = t_MultiRgvC_In.goodsSize.Value;
                            t_MultiRgvC_Out.goodsRetentionRate.Value = t_MultiRgvC_In.goodsRetentionRate.Value;
                            t_MultiRgvC_Out.carCnt.Value = t_MultiRgvC_In.carCnt.Value;
                            t_MultiRgvC_Out.carMaxSpeed.Value = t_MultiRgvC_In.carMaxSpeed.Value;
                            break;

                        // The null test is inverted here: when the source has no CommonShelves
                        // data, the case falls through to break without entering any deformation
                        // function.
                        case "CommonShelves_DefComponent":
                            
                            var t_CommonShelves_DefC_In = Coordinator.Instance.GetComponent<CommonShelves_DefComponent>
                                (t_transC_Source.Owner);
                            //很可能发生拷贝的是置物架机械臂而不是拷贝的普通置物架
                            if (t_CommonShelves_DefC_In != null) 
                            {
                            Coordinator.Instance.GetSystem<DeformationSystem>()
                                    .GetDeformationFunction<DeformationFuncs.CommonShelvesDeformation>(
                                        t_transC_target.Owner).OnEnterTheFuncs(t_transC_target);

                                var t_CommonShelves_DefC_Out =
                                    Coordinator.Instance.GetComponent<CommonShelves_DefComponent>(t_transC_target.Owner);
                            t_CommonShelves_DefC_Out.gridSize.Value = t_CommonShelves_DefC_In.gridSize.Value;
                            t_CommonShelves_DefC_Out.levelNumber.Value = t_CommonShelves_DefC_In.levelNumber.Value;
                                t_CommonShelves_DefC_Out.rowsNumber.Value = t_CommonShelves_DefC_In.rowsNumber.Value;
                            t_CommonShelves_DefC_Out.aisleNumber.Value = t_CommonShelves_DefC_In.aisleNumber.Value;
                            t_CommonShelves_DefC_Out.aisleWidth.Value = t_CommonShelves_DefC_In.aisleWidth.Value;
                                t_CommonShelves_DefC_Out.posNumberOfGrid.Value = t_CommonShelves_DefC_In.posNumberOfGrid.Value;
                                t_CommonShelves_DefC_Out.shelvesLegsHeight.Value = t_CommonShelves_DefC_In.shelvesLegsHeight.Value;
                            t_CommonShelves_DefC_Out.shelvesType.Value = t_CommonShelves_DefC_In.shelvesType.Value;
                             
                            t_CommonShelves_DefC_Out.goodsName.Value = t_CommonShelves_DefC_In.goodsName.Value;
                            t_CommonShelves_DefC_Out.goodsSize.Value = t_CommonShelves_DefC_In.goodsSize.Value;
                            t_CommonShelves_DefC_Out.goodsRetentionRate.Value =
                                t_CommonShelves_DefC_In.goodsRetentionRate.Value;
                            }
                            break;
                    }
            }

        //修改实体大小
        Coordinator.Instance.GetSystem<DeformationSystem>().Call_SetTheSizeOfSizeDeformation
               (t_transC_target, t_transC_Source.Size.Value); 
        

        //修改实体放大倍数
        t_transC_target.Scale.Value = t_transC_Source.Scale.Value;

        //修改实体位置信息t_pos
        t_transC_target.SetTheModelsPos(t_pos);
    }

    //将适配器的数据进行拷贝t_oldData为需要拷贝的实体 ,t_newEntitys为拷贝产生的新实体
    void CopyTheAdsorptionData(List<uint> t_oldData, Entity[] t_newEntitys)
    {
        AdsorptionSystem.AdsorptionInfo t_oldAdsorptionInfo = null;
        AdsorptionSystem.AdsorptionInfo t_CopyAdaptionInfo = null;

        // Walks the sources from last to first and relies on t_newEntitys[i] being the copy of
        // t_oldData[i]. It runs after every copy exists, so a link can point at a copy made later
        // in the list.
        for (int t_Counter = t_oldData.Count - 1; t_Counter >= 0; t_Counter--)
        {
            // Sources without adsorption info are skipped. For the rest, the copy's entry is read
            // with the indexer, so the copy must already be registered in entitys or the lookup
            // throws KeyNotFoundException.
            if (_adsorptionSystem.entitys.TryGetValue(t_oldData[t_Counter], out t_oldAdsorptionInfo))
            {
                //获取副本体的数据
                t_CopyAdaptionInfo = _adsorptionSystem.entitys[t_newEntitys[t_Counter].ID];
                // InterfaceNum is set first because the trimming loop at the end uses it as its
                // lower bound.
                t_CopyAdaptionInfo._AdsorptionComponent.InterfaceNum = t_oldAdsorptionInfo._AdsorptionComponent.InterfaceNum;
                //开始寻找适配器链接的实体
                int t_CopyLinedIDNums = t_CopyAdaptionInfo._InterfaceLinkedID.Count;
                // Pads the copy's link list with GlobalData.MaxEntity until it is as long as the
                // source's, so each source slot has a matching index to write into.
                for (; t_CopyLinedIDNums < t_oldAdsorptionInfo._InterfaceLinkedID.Count; t_CopyLinedIDNums++)
                {
                    t_CopyAdaptionInfo._InterfaceLinkedID.Add(GlobalData.MaxEntity);

                }

                //将链接的实体ID赋值
                for (int t_LinkedEntitysCounter = 0; t_LinkedEntitysCounter < t_oldAdsorptionInfo._InterfaceLinkedID.Count; t_LinkedEntitysCounter++)
                {
                    //寻找在输入的实体队列中，适配器链接的实体ID
                    for (int t_EntitysLinedCounter = 0; t_EntitysLinedCounter < t_oldData.Count;
                         t_EntitysLinedCounter++)
                    {
                        // A link whose target is also being copied is redirected to that target's
                        // copy. A link to an entity outside the copied set keeps the copy's
                        // existing value, which is MaxEntity for padded slots.
                        if (t_oldData[t_EntitysLinedCounter] ==
                            t_oldAdsorptionInfo._InterfaceLinkedID[t_LinkedEntitysCounter])
                        {
                            // Example: keys [5, 9] are copied to IDs [20, 21], source 5 links [9,
                            // 7], copy 20 starts empty, and InterfaceNum is 1. Padding gives [Max,
                            // Max]; slot 0 becomes 21 because 9 sits at index 1; slot 1 stays Max
                            // because 7 was not copied.
                            t_CopyAdaptionInfo._InterfaceLinkedID[t_LinkedEntitysCounter] =
                                t_newEntitys[t_EntitysLinedCounter].ID;
                            break;
                        }
                    }
                }

                //删除适配器多余的数据
                for (int t_LinedEntitysNumC = t_CopyAdaptionInfo._InterfaceLinkedID.Count - 1;
                     t_LinedEntitysNumC >= t_CopyAdaptionInfo._AdsorptionComponent.InterfaceNum; t_LinedEntitysNumC--)
                {
                    // From the end down to InterfaceNum, each slot still holding MaxEntity is
                    // removed; slots below InterfaceNum are kept even when unlinked. In the
                    // example, slot 1 is removed, leaving [21].
                    if (t_CopyAdaptionInfo._InterfaceLinkedID[t_LinedEntitysNumC] == GlobalData.MaxEntity)
                    {
                        t_CopyAdaptionInfo._InterfaceLinkedID.RemoveAt(t_LinedEntitysNumC);
                    }
                }
            }
        }
    }
}
