/*
 * Lets the user move the selected entities with the transform gizmo, and optionally copy them
 * first, as one undoable operation. OnInitialized binds the gizmo's per-step drag callback, and
 * OnEnterState binds the start and end callbacks; OnExitState unbinds only the start and end pair.
 * At drag start the gizmo position becomes the shared pivot and the running totals are cleared; if
 * the copy hotkey is held, the selection is cloned and replaced by the clones. Each drag step goes
 * through AdsorptionSystem, which may snap the step and add a Y rotation. At release, a tiny plain
 * move is treated as a click; otherwise the summed offset and angle go to OperationHistoryMgr.
 */
using System.Collections.Generic;
using DG.Tweening;
using ECS;
using ECS.DeformationFuncs;
using EditorMode;
using SyvoZo;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using CameraVideo;

public class DragMoveState : IBaseState, IController
{

    private InteractionsSystem _interactionsSystem;
    private AdsorptionSystem _adsorptionSystem;
    private TransformGizmos _transformGizmos;
    private Transform _firstEntityObj;
    /// <summary>
    /// Sum of every drag step in this operation, in whole hundredths of a unit. It is zeroed at
    /// drag start and written into the history record at drag end.
    /// </summary>
    private Vector3Int _OperationVect3;
    /// <summary>
    /// Sum of the Y rotation in degrees that adsorption added during this operation. It is reported
    /// with the offset but is not part of the small-move test.
    /// </summary>
    private int _OperationAngle;
    /// <summary>
    /// Pivot of the dragged group. It starts at the gizmo position, advances by every step, serves
    /// as the RotateAround centre, and becomes the gizmo's position at drag end.
    /// </summary>
    private Vector3 _entitysBoundsCenterPos;
    /// <summary>
    /// True from a drag start with the copy hotkey held until the matching drag end. It picks the
    /// DragMoveCopy history type and skips the small-move shortcut.
    /// </summary>
    private bool _isTouchDownCtrl = false;
    /// <summary>
    /// String IDs of the source entities of the latest copy, in selection order, stored with the
    /// DragMoveCopy history record. The capacity of 50 is only the starting size.
    /// </summary>
    private List<string> t_idS;
    /// <summary>
    /// Resolves the two systems and the gizmo once and binds the per-step drag handler.
    /// OnEnterState and the drag handlers use these fields, so this must run first.
    /// </summary>
    public void OnInitialized()
    {
        _interactionsSystem = Coordinator.Instance.GetSystem<InteractionsSystem> ();
        _adsorptionSystem = Coordinator.Instance.GetSystem<AdsorptionSystem> ();
        _transformGizmos = GameGizmos.Instance.TransformGizmos;

        _transformGizmos.Call_BindTheDragMoveEvent(Event_DragMoveTheSelectedEntity);
        
        t_idS = new List<string> (50);
    }

    public void OnEnterState(params string[] t_Value)
    {
        Debug.Log("进入拖动状态！！！");

        // The start and end callbacks are bound on every entry and removed in OnExitState. The
        // per-step drag callback from OnInitialized is never removed here.
        _transformGizmos.Call_BindTheOperateEvent (Event_TheStartOperation, Event_TheOverOperation);
        // Passing the current selection count shows or hides the gizmo to match a selection that
        // existed before this state was entered.
        Event_OnSelectdNumChanged(_interactionsSystem.selectedEntities.Count);

        Singleton<StatesManager>.Instance._BoxSelectedState.OnEnterState();// 加载框选状态，准备接收框选功能的鼠标事件
        // Enabled here, ticked every frame by OnUpdateState and disabled in OnExitState, so the
        // raycaster only runs while this state is active.
        Singleton<StatesManager>.Instance.SortRaycaster.OnEnable();
    }

    public void OnUpdateState()
    {
        Singleton<StatesManager>.Instance.SortRaycaster.OnUpdate();
    }

    public void OnFixedUpdateState()
    {

    }

    /// <summary>
    /// Undoes OnEnterState in reverse: it stops the raycaster, leaves box selection, hides the
    /// gizmo's first child and unbinds the start and end callbacks.
    /// </summary>
    public void OnExitState()
    {
        Singleton<StatesManager>.Instance.SortRaycaster.OnDisable();
        Singleton<StatesManager>.Instance._BoxSelectedState.OnExitState();// 框选状态退出,移除接收的鼠标事件
        // Child 0 is the same object that Event_OnSelectdNumChanged shows and hides, so the gizmo
        // stays hidden until a later selection change shows it again.
        _transformGizmos.transform.GetChild(0).gameObject.SetActive(false);
        _transformGizmos.Call_CancelTheOperateEvent();
    }

    public StatesManager.E_StateType GetStateType()
    {
        return StatesManager.E_StateType.State_DragMove;
    }
    public void ApplyTheState(params string[] t_Value)
    {
    }

    #region 从实体点击事件中触发本状态所需的调用
    public void Call_OnClickTheEntity(TransformComponent t_TransComp)
    {
        // Sends a click to a different system depending on play mode. Editor mode only updates the
        // selection. AnimatorEditor mode notifies the motion simulation and the camera-video
        // system. Any other mode ignores the click.
        switch (GlobalConfig.GetPlayMode)
        {
            case PlayMode.Editor:
                Coordinator.Instance.GetSystem<InteractionsSystem>().OnEvent_MouseClick(t_TransComp);
                break;
            case PlayMode.AnimatorEditor:
                Coordinator.Instance.GetSystem<MotionSimulationSystem>().Call_ClickTheEntity(t_TransComp);
                CameraVideoSystem.ChoseCameraEntity(t_TransComp);
                break;
        }
    }
    #endregion

    #region 状态内事件
    //选中实体数改变
    public void Event_OnSelectdNumChanged(int t_entitysNum)
    {
        // A count of zero hides the gizmo's first child. Any other count shows it and asks
        // StatesManager to refresh which axes can be used, so the axes follow the new selection.
        if (t_entitysNum == 0)
        {
            _transformGizmos.transform.GetChild(0).gameObject.SetActive(false);
        }
        else
        {
            _transformGizmos.transform.GetChild(0).gameObject.SetActive(true);
            Singleton<StatesManager>.Instance.Call_UpdateTheTransformGizmosActive(); //可操作轴状态更新
        }
    }

    //拖动选中实体
    private void Event_DragMoveTheSelectedEntity(Vector3 t_dragVec3)
    {
        // Runs once for each gizmo drag step with the world-space delta. AdsorptionSystem may
        // rewrite the delta and set rotateY through the ref arguments. Its return value chooses
        // between a snapped world-space move and a plain integer move.
        int rotateY = 0;
        Vector3Int t_dragVec3Int = Vector3Int.zero;
        // On true, the selection is first rotated about the current pivot and then moved in world
        // space. On false, the raw step is added to each entity's integer Position without any
        // rotation.
        if (_adsorptionSystem.Call_CalculateTheNewDragVec3(_entitysBoundsCenterPos, ref t_dragVec3, ref rotateY))
        {
            // Step to hundredths, rounded per axis: a delta of (0.123, 0, -0.5) gives (12, 0,
            // -50), and 0.004 rounds to 0.
            t_dragVec3Int = new Vector3Int(Mathf.RoundToInt(t_dragVec3.x * 100), Mathf.RoundToInt(t_dragVec3.y * 100), Mathf.RoundToInt(t_dragVec3.z * 100));

            foreach (TransformComponent transC_Entity in _interactionsSystem.selectedEntities.Values)
            {
                // Turning every entity around the one shared pivot keeps the group's layout. The
                // resulting local euler angles are written back so the component agrees with the
                // transform. With rotateY at 0, the orientation does not change.
                transC_Entity.Owner.ModelTrans.RotateAround(_entitysBoundsCenterPos, Vector3.up, rotateY);
                transC_Entity.EulerAngles.Value = GlobalMath.TransformVec3ToVec3Int(transC_Entity.Owner.ModelTrans.localEulerAngles);
                // The position is read after the rotation, so the snapped offset is added to the
                // rotated position.
                transC_Entity.SetTheModelsPos(transC_Entity.Owner.ModelTrans.position + t_dragVec3);

            }
            // Moving the pivot with the group makes the next step's snapping and rotation work
            // from the group's current centre.
            _entitysBoundsCenterPos += t_dragVec3;
        }
        else
        {
            // The pivot takes the unrounded step, while the entities get the rounded integer
            // below. Many tiny steps can therefore move the pivot while leaving Position
            // unchanged.
            _entitysBoundsCenterPos += t_dragVec3;
            t_dragVec3Int = new Vector3Int(Mathf.RoundToInt(t_dragVec3.x * 100), Mathf.RoundToInt(t_dragVec3.y * 100), Mathf.RoundToInt(t_dragVec3.z * 100));
            foreach (TransformComponent transC_Entity in _interactionsSystem.selectedEntities.Values)
            {
                // Position is changed in the same hundredths units as t_dragVec3Int, so one step
                // of 0.05 on x adds 5 to Position.x.
                transC_Entity.Position.Value += t_dragVec3Int;
            }
        }
        // Both branches add to the same totals. Steps of 0.03 and 0.04 on x give _OperationVect3.x
        // = 3 + 4 = 7. The UI refresh then shows the new values after every step.
        _OperationVect3 += t_dragVec3Int;
        _OperationAngle += rotateY;
        _interactionsSystem.UpdateTheEntityInfoToUI();
    }

    //开始位移拖动
    private void Event_TheStartOperation()
    {
        // The pivot is taken from the gizmo before anything else, and the totals are cleared, so
        // the values at drag end describe only this drag.
        _entitysBoundsCenterPos = GameGizmos.Instance.TransformGizmos.transform.position;
        _OperationVect3 = Vector3Int.zero;
        _OperationAngle = 0;
        var t_motionSys = Coordinator.Instance.GetSystem<MotionSimulationSystem>();
        // If any selected entity lies on a motion path, a message tip 20031 is shown with
        // RemoveTheMotionPathOfAllSelectedEntities as its callback, and the method returns early.
        // In that case no copy is made and Call_StartDragMove is not called.
        foreach (uint entityId in _interactionsSystem.selectedEntities.Keys)
        {
            if (t_motionSys.Call_WhetherTheEntityIsInTheMotionPath(entityId))
            {
                this.SendMsgTipCom(RemoveTheMotionPathOfAllSelectedEntities, 20031, null, null);
                Singleton<StatesManager>.Instance.SortRaycaster.OnDisable();
                Singleton<StatesManager>.Instance.SortRaycaster.OnEnable();
                return;
            }
        }
        Debug.Log("开始 拖动复制111！！");
        // The copy hotkey is read only at drag start. The copies replace the selection before
        // adsorption starts, so the drag then moves the copies and leaves the originals where they
        // were.
        if(HotKeyManager.InstanceMain.CheckInput(HotKey.拖动复制))
        {
            Debug.Log("开始 拖动复制！！");
            _isTouchDownCtrl = true;
            CopyTheSelectedEntity();
        }
        // Paired at drag end with either Call_OverDragMove or, for a small plain move,
        // Call_OnAutoBind.
        _adsorptionSystem.Call_StartDragMove();
    }

    //把当前选中实体中存在运动仿真路径上的运动仿真路径移除
    private void RemoveTheMotionPathOfAllSelectedEntities()
    {
        // Runs as the tip's callback and passes every entity ID selected at that moment to the
        // motion system's Call_TheEntityIsChange.
        var t_motionSys = Coordinator.Instance.GetSystem<MotionSimulationSystem>();
        foreach (uint entityId in _interactionsSystem.selectedEntities.Keys)
        {
            t_motionSys.Call_TheEntityIsChange(entityId);
        }
    }
    //完成位移拖动
    private void Event_TheOverOperation()
    {

        // Small-move test: the Manhattan length of the total offset in hundredths. (2,0,2) sums to
        // 4, so it counts as a click: the method runs auto-bind and returns with no history entry
        // and no gizmo move. (3,0,2) sums to 5 and is recorded. Copy drags always skip this test.
        if (!_isTouchDownCtrl && Mathf.Abs(_OperationVect3.x) + Mathf.Abs(_OperationVect3.y) + Mathf.Abs(_OperationVect3.z) < 5)
        {
            _adsorptionSystem.Call_OnAutoBind();
            return;
        }

        _adsorptionSystem.Call_OverDragMove();

        // Places the gizmo on the tracked pivot, which includes any snapped steps, rather than
        // leaving it where the pointer released it.
        _transformGizmos.transform.position = _entitysBoundsCenterPos;

        
        // The history payload is the formatted offset vector, a comma, then the total angle. For
        // example, a total angle of 90 adds ",90" at the end.
        string offsetData = GlobalMath.TransformVec3IntToString(_OperationVect3)+","+_OperationAngle.ToString();

        // The copy flag is cleared only here. A copy drag records the source IDs from t_idS, while
        // a plain move records no IDs because it refers to the current selection.
        if (_isTouchDownCtrl)
        {
            _isTouchDownCtrl = false;
            OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.DragMoveCopy, t_idS.ToArray(), offsetData);
        }
        else
        {
            OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.DragMove,null,offsetData);
        }
    }
    
    //复制当前选中实体
    private void CopyTheSelectedEntity()
    {
        // The keys are copied first because the selection is replaced at the end. Index i links
        // each source, its copy in t_newEntitys and its ID in t_idS, and CopyTheAdsorptionData
        // depends on that alignment.
        List<uint> t_oldData = new List<uint>(_interactionsSystem.selectedEntities.Keys);
        Entity[] t_newEntitys = new Entity[t_oldData.Count];
        t_idS.Clear();
        for (int i = 0; i < t_oldData.Count; i++)
        {
            var t_id = t_oldData[i];
            TransformComponent t_transC_Source = _interactionsSystem.selectedEntities[t_id];

            Vector3 t_pos = t_transC_Source.Owner.ModelTrans.position;
            // Each copy is created at its source's world position with the source's model table ID
            // and transform name, before any per-component data is copied.
            Entity t_entity = Coordinator.Instance.CreateAndInitializedEntity(t_pos, GlobalData.MaxEntity, t_transC_Source.Owner.ModelTableID, t_transC_Source.Owner.ModelTrans.name);
            // The suffixes stack on repeated copies: a modelID of "A" becomes "A_000", and a copy
            // of that copy becomes "A_000_000".
            t_entity.modelName.Value = t_transC_Source.Owner.modelName.Value + "_副本";
            t_entity.modelID.Value = t_transC_Source.Owner.modelID.Value + "_000";
            t_newEntitys[i] = t_entity;

            TransformComponent t_transC_target = Coordinator.Instance.GetComponent<TransformComponent>(t_entity);

            // This stores the source ID, not the new entity's ID, as the history payload for
            // DragMoveCopy.
            t_idS.Add(t_id.ToString());

            CopyTheDataOfEntityToOther(t_transC_Source, t_transC_target, t_pos);


        }
        // Links are remapped only after every copy exists, because a source linked to another
        // selected source must point to that source's copy.
        CopyTheAdsorptionData(t_oldData, t_newEntitys);

        // From here on the selection, and so the drag, holds the copies.
        _interactionsSystem.ReplaceAllEntityFromSelected(t_newEntitys);
    }

    //将数据从t_transC_Source复制到t_transC_target
    private void CopyTheDataOfEntityToOther(TransformComponent t_transC_Source, TransformComponent t_transC_target, Vector3 t_pos)
    {
        // Copies the interaction flag and rotation first. Then it copies the data of every module
        // named in the source's UIInteractionComponents. Size, scale and position come last.
        t_transC_target.CanInteractions = t_transC_Source.CanInteractions;
        t_transC_target.EulerAngles.Value = t_transC_Source.EulerAngles.Value;

        // Module names are matched as literal strings. Names not listed in the switch are skipped,
        // and each case ends with continue to go to the next name.
        for (int i = 0; i < t_transC_Source.UIInteractionComponents.Count; i++)
        {
            string t_moduleName = t_transC_Source.UIInteractionComponents[i];
            switch (t_moduleName)
            {
                case "AnimatorComponent":
                    AnimatorComponent animC_Source = Coordinator.Instance.GetComponent<AnimatorComponent>(t_transC_Source.Owner);
                    if (animC_Source != null)
                    {
                        var t_animC = Coordinator.Instance.GetComponent<AnimatorComponent>(t_transC_target.Owner);

                        // Exactly the first three speed entries are copied by index. Both speed
                        // arrays must have at least three entries, and the target must have an
                        // AnimatorComponent.
                        t_animC.Speeds[0] = animC_Source.Speeds[0];
                        t_animC.Speeds[1] = animC_Source.Speeds[1];
                        t_animC.Speeds[2] = animC_Source.Speeds[2];
                    }
                    continue;
                case "Shelves_DefComponent":
                    Shelves_DefComponent t_comp = Coordinator.Instance.GetComponent<Shelves_DefComponent>(t_transC_Source.Owner);

                    if (t_comp != null)
                    {
                        // In each deformation branch, the target's deformation function is entered
                        // before the target's component is fetched and written. This pattern
                        // repeats in the cases below.
                        ShelvesDeformation deformationFunc = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<ShelvesDeformation>(t_transC_target.Owner);
                        deformationFunc.OnEnterTheFuncs(t_transC_target);

                        Shelves_DefComponent t_ShelvesDef = Coordinator.Instance.GetComponent<Shelves_DefComponent>(t_transC_target.Owner);
                        t_ShelvesDef.gridSize.Value = t_comp.gridSize.Value;
                        t_ShelvesDef.gridTable.Value = t_comp.gridTable.Value;
                        t_ShelvesDef.shelvesLegsHeight.Value = t_comp.shelvesLegsHeight.Value;
                        t_ShelvesDef._shelvesInterval.Value = t_comp._shelvesInterval.Value;
                        t_ShelvesDef.goodsName.Value = t_comp.goodsName.Value;
                        t_ShelvesDef.goodsRetentionRate.Value = t_comp.goodsRetentionRate.Value;
                    }
                    continue;
                case "GroundStacking_DefComponent":
                    GroundStacking_DefComponent t_comp2 = Coordinator.Instance.GetComponent<GroundStacking_DefComponent>(t_transC_Source.Owner);
                    if (t_comp2 != null)
                    {
                        GroundStackingDeformation deformationFunc = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<GroundStackingDeformation>(t_transC_target.Owner);
                        deformationFunc.OnEnterTheFuncs(t_transC_target);

                        GroundStacking_DefComponent t_GroundDef = Coordinator.Instance.GetComponent<GroundStacking_DefComponent>(t_transC_target.Owner);
                        t_GroundDef.goodsSize.Value = t_comp2.goodsSize.Value;
                        t_GroundDef.gridTable.Value = t_comp2.gridTable.Value;
                        t_GroundDef._goodsInterval.Value = t_comp2._goodsInterval.Value;
                        t_GroundDef.goodsName.Value = t_comp2.goodsName.Value;
                        t_GroundDef.goodsDir.Value = t_comp2.goodsDir.Value;
                        t_GroundDef.goodsRetentionRate.Value = t_comp2.goodsRetentionRate.Value;
                    }
                    continue;
                case "GroundShelves_DefComponent":
                    GroundShelves_DefComponent t_comp3 = Coordinator.Instance.GetComponent<GroundShelves_DefComponent>(t_transC_Source.Owner);
                    if (t_comp3 != null)
                    {
                        GroundShelvesDeformation deformationFunc = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<GroundShelvesDeformation>(t_transC_target.Owner);
                        deformationFunc.OnEnterTheFuncs(t_transC_target);

                        GroundShelves_DefComponent t_GroundShelvesDef = Coordinator.Instance.GetComponent<GroundShelves_DefComponent>(t_transC_target.Owner);
                        t_GroundShelvesDef.gridSize.Value = t_comp3.gridSize.Value;
                        t_GroundShelvesDef.gridTable.Value = t_comp3.gridTable.Value;
                        t_GroundShelvesDef._shelvesInterval.Value = t_comp3._shelvesInterval.Value;
                        t_GroundShelvesDef.goodsName.Value = t_comp3.goodsName.Value;
                        t_GroundShelvesDef.goodsRetentionRate.Value = t_comp3.goodsRetentionRate.Value;
                    }
                    continue;
                case "LinearRGV_DefComponent":
                    LinearRGV_DefComponent t_comp4 = Coordinator.Instance.GetComponent<LinearRGV_DefComponent>(t_transC_Source.Owner);
                    if (t_comp4 != null)
                    {
                        LinearRGVDeformation deformationFunc = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<LinearRGVDeformation>(t_transC_target.Owner);
                        deformationFunc.OnEnterTheFuncs(t_transC_target);

                        LinearRGV_DefComponent t_GroundShelvesDef = Coordinator.Instance.GetComponent<LinearRGV_DefComponent>(t_transC_target.Owner);
                        t_GroundShelvesDef._LengthOfTrack.Value = t_comp4._LengthOfTrack.Value;
                        t_GroundShelvesDef._RgvType.Value = t_comp4._RgvType.Value;
                        t_GroundShelvesDef._RgvNum.Value = t_comp4._RgvNum.Value;
                        t_GroundShelvesDef._SizeOfRgv.Value = t_comp4._SizeOfRgv.Value;
                    }
                    continue;
                case "CircularRGV_DefComponent":
                    CircularRGV_DefComponent t_comp5 = Coordinator.Instance.GetComponent<CircularRGV_DefComponent>(t_transC_Source.Owner);
                    if (t_comp5 != null)
                    {
                        CircularRGVDeformation deformationFunc = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<CircularRGVDeformation>(t_transC_target.Owner);
                        deformationFunc.OnEnterTheFuncs(t_transC_target);

                        CircularRGV_DefComponent t_GroundShelvesDef = Coordinator.Instance.GetComponent<CircularRGV_DefComponent>(t_transC_target.Owner);
                        t_GroundShelvesDef._RgvType.Value = t_comp5._RgvType.Value;
                        t_GroundShelvesDef._RgvNum.Value = t_comp5._RgvNum.Value;
                        t_GroundShelvesDef._SizeOfRgv.Value = t_comp5._SizeOfRgv.Value;
                    }
                    continue;
                case "AppearanceComponent":
                    AppearanceComponent t_appearance = Coordinator.Instance.GetComponent<AppearanceComponent>(t_transC_Source.Owner);
                    if (t_appearance == null)
                    {
                        continue;
                    }
                    AppearanceComponent t_AppearanceComponent = Coordinator.Instance.GetComponent<AppearanceComponent>(t_transC_target.Owner);
                    // Colours are copied part by part using the source's part index, so the target
                    // needs at least as many parts as the source.
                    for (int t_appNum = 0; t_appNum < t_appearance._PartsColors.Count; t_appNum++)
                    {
                        t_AppearanceComponent.SetThePartsColor(t_appearance._PartsColors[t_appNum], t_appNum);
                    }
                    continue;
                case "ForkStacker_DefComponent":
                    ForkStacker_DefComponent t_comp6 = Coordinator.Instance.GetComponent<ForkStacker_DefComponent>(t_transC_Source.Owner);
                    if (t_comp6 != null)
                    {
                        ForkStackerDeformation deformationFunc = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<ForkStackerDeformation>(t_transC_target.Owner);
                        deformationFunc.OnEnterTheFuncs(t_transC_target);

                        ForkStacker_DefComponent t_GroundShelvesDef = Coordinator.Instance.GetComponent<ForkStacker_DefComponent>(t_transC_target.Owner);
                        t_GroundShelvesDef._SizeOfForkStacker.Value = t_comp6._SizeOfForkStacker.Value;
                        t_GroundShelvesDef._TrackLength.Value = t_comp6._TrackLength.Value;
                        t_GroundShelvesDef._EnableTopTrack.Value = t_comp6._EnableTopTrack.Value;
                    }
                    continue;
                case "Type_DefComponent":
                    Type_DefComponent t_type = Coordinator.Instance.GetComponent<Type_DefComponent>(t_transC_Source.Owner);
                    if (t_type == null)
                    {
                        continue;
                    }
                    SwitchTypeDeformation t_typeDeformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<SwitchTypeDeformation>(t_transC_target.Owner);
                    t_typeDeformation.OnEnterTheFuncs(t_transC_target);
                    Coordinator.Instance.GetComponent<Type_DefComponent>(t_transC_target.Owner)._Type.Value = t_type._Type.Value;

                    continue;
                case "WrappingMachine_DefComponent":
                    WrappingMachine_DefComponent t_comp7 = Coordinator.Instance.GetComponent<WrappingMachine_DefComponent>(t_transC_Source.Owner);
                    // Unlike the other branches, the deformation function is fetched and entered
                    // even when the source has no WrappingMachine_DefComponent. Only a null
                    // function skips entering it.
                    CombinedMachineDef t_deformationFunc = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<CombinedMachineDef>(t_transC_target.Owner);
                    if (t_deformationFunc != null)
                    {
                        t_deformationFunc.OnEnterTheFuncs(t_transC_target);
                    }
                    if (t_comp7 != null)
                    {
                        WrappingMachine_DefComponent t_GroundShelvesDef = Coordinator.Instance.GetComponent<WrappingMachine_DefComponent>(t_transC_target.Owner);
                        t_GroundShelvesDef._SizeOfChild.Value = t_comp7._SizeOfChild.Value;
                        t_GroundShelvesDef._HeightOfWrappingMachine.Value = t_comp7._HeightOfWrappingMachine.Value;
                    }
                    continue;
                case "CurveTrack_DefComponent":
                    CurveTrack_DefComponent t_comp8 = Coordinator.Instance.GetComponent<CurveTrack_DefComponent>(t_transC_Source.Owner);
                    if (t_comp8 != null)
                    {
                        CurveModelDeformation t_deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<CurveModelDeformation>(t_transC_target.Owner);
                        t_deformation.OnEnterTheFuncs(t_transC_target);
                        // The curve track's three values are set through one call instead of field
                        // by field.
                        Coordinator.Instance.GetComponent<CurveTrack_DefComponent>(t_transC_target.Owner).Call_SetAllValuesOfAllParameters(t_comp8._CircleRadius.Value, t_comp8._TrackWidth.Value, t_comp8._CurveAngle.Value);
                    }
                    continue;
                case "SpiralElevator_DefComponent":
                    SpiralElevator_DefComponent t_comp9 = Coordinator.Instance.GetComponent<SpiralElevator_DefComponent>(t_transC_Source.Owner);
                    if (t_comp9 != null)
                    {
                        SpiralElevatorDeformation t_deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<SpiralElevatorDeformation>(t_transC_target.Owner);
                        t_deformation.OnEnterTheFuncs(t_transC_target);
                        Coordinator.Instance.GetComponent<SpiralElevator_DefComponent>(t_transC_target.Owner).Call_SetAllValuesOfAllParameters(t_comp9._PillarRadius.Value, t_comp9._TrackWidth.Value, t_comp9._CurveAngle.Value, t_comp9._ElevatorHeight.Value, t_comp9._ElevatorTotalAngle, t_comp9._HeightOfElevator2Ground.Value);
                    }
                    continue;
                case "RgvShelves_DefComponent":
                    RgvShelves_DefComponent t_comp10 = Coordinator.Instance.GetComponent<RgvShelves_DefComponent>(t_transC_Source.Owner);
                    if (t_comp10 != null)
                    {
                        RgvShelvesDeformation t_deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<RgvShelvesDeformation>(t_transC_target.Owner);
                        t_deformation.OnEnterTheFuncs(t_transC_target);
                        RgvShelves_DefComponent t_def = Coordinator.Instance.GetComponent<RgvShelves_DefComponent>(t_transC_target.Owner);
                        t_def.gridTable.Value = t_comp10.gridTable.Value;
                        t_def.shelvesLegsHeight.Value = t_comp10.shelvesLegsHeight.Value;
                        t_def.goodsName.Value = t_comp10.goodsName.Value;
                        t_def.goodsRetentionRate.Value = t_comp10.goodsRetentionRate.Value;
                        t_def.goodsSize.Value = t_comp10.goodsSize.Value;
                        t_def.carCnt.Value = t_comp10.carCnt.Value;
                        t_def.carMaxSpeed.Value = t_comp10.carMaxSpeed.Value;
                        t_def.liftingSpeed.Value = t_comp10.liftingSpeed.Value;
                        // The lifting positions are added to whatever the target's list already
                        // holds before Call_ResetTheLiftingPoses runs.
                        for (int j = 0; j < t_comp10.liftingPoses.Count; j++)
                        {
                            t_def.liftingPoses.Add(t_comp10.liftingPoses[j]);
                        }
                        t_def.Call_ResetTheLiftingPoses();
                    }
                    continue;
                case "VariableRgvShelves_DefComponent":
                    VariableRgvShelves_DefComponent t_comp11 = Coordinator.Instance.GetComponent<VariableRgvShelves_DefComponent>(t_transC_Source.Owner);
                    if (t_comp11 != null)
                    {
                        VariableRgvShelvesDeformation t_deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<VariableRgvShelvesDeformation>(t_transC_target.Owner);
                        t_deformation.OnEnterTheFuncs(t_transC_target);
                        VariableRgvShelves_DefComponent t_def = Coordinator.Instance.GetComponent<VariableRgvShelves_DefComponent>(t_transC_target.Owner);
                        // levelCnt is a plain field and is set before the reactive values.
                        t_def.levelCnt = t_comp11.levelCnt;
                        // The source's column grid numbers are copied into a new collection. They
                        // are then written index by index into the target's existing collection,
                        // which must have at least as many entries.
                        ReactiveCollection<int> t_list = new ReactiveCollection<int>(t_comp11.colsGridNumber);
                        t_def.aisleNumber.Value = t_comp11.aisleNumber.Value;
                        t_def.rowsNumber.Value = t_comp11.rowsNumber.Value;
                        t_def.levelNumber.Value = t_comp11.levelNumber.Value;
                        for (int j = 0; j < t_list.Count; j++)
                        {
                            t_def.colsGridNumber[j] = t_list[j];
                        }
                        t_def.shelvesLegsHeight.Value = t_comp11.shelvesLegsHeight.Value;
                        t_def.goodsName.Value = t_comp11.goodsName.Value;
                        t_def.goodsRetentionRate.Value = t_comp11.goodsRetentionRate.Value;
                        t_def.goodsSize.Value = t_comp11.goodsSize.Value;
                        t_def.carCnt.Value = t_comp11.carCnt.Value;
                        t_def.ParentCarMaxSpeed.Value = t_comp11.ParentCarMaxSpeed.Value;
                        t_def.ChildCarMaxSpeed.Value = t_comp11.ChildCarMaxSpeed.Value;
                    }
                    continue;
                case "MultiRgvShelves_DefComponent":
                    MultiRgvShelves_DefComponent t_comp12 = Coordinator.Instance.GetComponent<MultiRgvShelves_DefComponent>(t_transC_Source.Owner);
                    if (t_comp12 != null)
                    {
                        MultiRgvShelvesDeformation t_deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<MultiRgvShelvesDeformation>(t_transC_target.Owner);
                        t_deformation.OnEnterTheFuncs(t_transC_target);
                        MultiRgvShelves_DefComponent t_def = Coordinator.Instance.GetComponent<MultiRgvShelves_DefComponent>(t_transC_target.Owner);
                        t_def.levelCnt = t_comp12.levelCnt;
                        t_def.gridSize.Value = t_comp12.gridSize.Value;
                        t_def.levelNumber.Value = t_comp12.levelNumber.Value;
                        t_def.rowsNumber.Value = t_comp12.rowsNumber.Value;
                        t_def.aisleNumber.Value = t_comp12.aisleNumber.Value;
                        t_def.posNumberOfGrid.Value = t_comp12.posNumberOfGrid.Value;
                        t_def.shelvesLegsHeight.Value = t_comp12.shelvesLegsHeight.Value;
                        t_def.goodsName.Value = t_comp12.goodsName.Value;
                        t_def.goodsSize.Value = t_comp12.goodsSize.Value;
                        t_def.goodsRetentionRate.Value = t_comp12.goodsRetentionRate.Value;
                        t_def.carCnt.Value = t_comp12.carCnt.Value;
                        t_def.carMaxSpeed.Value = t_comp12.carMaxSpeed.Value;
                    }
                    continue;
                case "CommonShelves_DefComponent":
                    CommonShelves_DefComponent t_comp13 = Coordinator.Instance.GetComponent<CommonShelves_DefComponent>(t_transC_Source.Owner);
                    if (t_comp13 != null)
                    {
                        CommonShelvesDeformation t_deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<CommonShelvesDeformation>(t_transC_target.Owner);
                        t_deformation.OnEnterTheFuncs(t_transC_target);
                        CommonShelves_DefComponent t_def = Coordinator.Instance.GetComponent<CommonShelves_DefComponent>(t_transC_target.Owner);
                        t_def.gridSize.Value = t_comp13.gridSize.Value;
                        t_def.levelNumber.Value = t_comp13.levelNumber.Value;
                        t_def.rowsNumber.Value = t_comp13.rowsNumber.Value;
                        t_def.aisleNumber.Value = t_comp13.aisleNumber.Value;
                        t_def.aisleWidth.Value = t_comp13.aisleWidth.Value;
                        t_def.posNumberOfGrid.Value = t_comp13.posNumberOfGrid.Value;
                        t_def.shelvesLegsHeight.Value = t_comp13.shelvesLegsHeight.Value;
                        t_def.shelvesType.Value = t_comp13.shelvesType.Value;
                        t_def.goodsName.Value = t_comp13.goodsName.Value;
                        t_def.goodsSize.Value = t_comp13.goodsSize.Value;
                        t_def.goodsRetentionRate.Value = t_comp13.goodsRetentionRate.Value;
                    }
                    continue;
            }

        }
        // After the module loop, the size goes through DeformationSystem, then the scale is set.
        // Position comes last, at the source's world position.
        Coordinator.Instance.GetSystem<DeformationSystem>().Call_SetTheSizeOfSizeDeformation(t_transC_target, t_transC_Source.Size.Value);
        t_transC_target.Scale.Value = t_transC_Source.Scale.Value;
        t_transC_target.SetTheModelsPos(t_pos);
    }

    //将旧数据中实体的邻接关系维护万t_newEntitys
    private void CopyTheAdsorptionData(List<uint> t_oldData, Entity[] t_newEntitys)
    {
        // For each source known to AdsorptionSystem, the copy gets the source's interface count
        // and a remapped link list. The copy of each source is expected to be registered there
        // too. A link to another selected source points to that source's copy, and any other link
        // is left as GlobalData.MaxEntity. Example: sources [5,7] with copies [105,107], and 5
        // links to [7,9]; 105 then links to [107, MaxEntity].
        AdsorptionSystem.AdsorptionInfo t_oldAI;
        AdsorptionSystem.AdsorptionInfo t_newAI;
        for (int i = t_oldData.Count - 1; i >= 0; i--)
        {
            if (_adsorptionSystem.entitys.TryGetValue(t_oldData[i], out t_oldAI))
            {
                t_newAI = _adsorptionSystem.entitys[t_newEntitys[i].ID];
                t_newAI._AdsorptionComponent.InterfaceNum = t_oldAI._AdsorptionComponent.InterfaceNum;

                // Pads the copy's link list with GlobalData.MaxEntity until it is as long as the
                // source's list, so the index writes below stay in range.
                for (int j = t_newAI._InterfaceLinkedID.Count; j < t_oldAI._InterfaceLinkedID.Count; j++)
                {
                    t_newAI._InterfaceLinkedID.Add(GlobalData.MaxEntity);
                }
                for (int j = 0; j < t_oldAI._InterfaceLinkedID.Count; j++)
                {

                    // Linear search of the copied set, so each remap costs O(selection size). A
                    // link matching no source keeps the value already in the copy's list.
                    for (int k = 0; k < t_oldData.Count; k++)
                    {
                        if (t_oldData[k] == t_oldAI._InterfaceLinkedID[j])
                        {
                            t_newAI._InterfaceLinkedID[j] = t_newEntitys[k].ID;
                            break;
                        }
                    }
                }
                // Walks backwards from the end down to InterfaceNum and removes unlinked slots. In
                // the example, an InterfaceNum of 1 drops the MaxEntity at index 1 and keeps
                // [107].
                for (int j = t_newAI._InterfaceLinkedID.Count - 1; j >= t_newAI._AdsorptionComponent.InterfaceNum; j--)
                {
                    if (t_newAI._InterfaceLinkedID[j] == GlobalData.MaxEntity)
                    {
                        t_newAI._InterfaceLinkedID.RemoveAt(j);
                    }
                }
            }

        }
    }

    #endregion

    /// <summary>
    /// Supplies the UIArch architecture interface that IController requires.
    /// </summary>
    public IArchitecture GetArchitecture()
    {
        return Architecture<UIArch>.Interface;
    }
}
