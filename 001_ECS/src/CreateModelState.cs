/*
 * Drives the create-model state. Entering spawns an entity from two model strings and places it on
 * the floor under the cursor, raised by a per-model offset, then starts an adsorption drag. Each
 * update moves it toward the cursor through AdsorptionSystem. A left-button release writes the
 * position and angles to the TransformComponent, records a CreateEntity history entry and selects
 * the entity. isDraging links update and exit, so leaving before a release destroys the unfinished
 * entity. ApplyTheState rebuilds an entity from five strings in the same hundredths-integer form
 * the release writes.
 */
using System.Data;
using ECS;
using UnityEngine;
using UnityEngine.EventSystems;

public class CreateModelState : IBaseState
{
    private InteractionsSystem _interactionsSystem;
    private AdsorptionSystem _adsorptionSystem;
    private int floorLayer;
    private RaycastHit raycastHit;
    private Entity _entity;
    private Vector3 _dragVec3;
    private float _hightOffset;
    private bool isDraging; // 是否仍然在创建过程中
    protected DataRow row;
    private DataTable t_transformData;
    private Vector3 t_Vec3;
    private string[] modelInfos;
    private Vector3 rotateDir;

    public void OnInitialized()
    {
        #region 成员变量初始化
        // 存储模型id和信息， 当前记录id(0:模型id,1:模型信息,2:模型位置,3:模型角度)
        floorLayer = 1 << LayerMask.NameToLayer("Floor");
        modelInfos = new string[4];
        _interactionsSystem = Singleton<Coordinator>.Instance.GetSystem<InteractionsSystem>();
        _adsorptionSystem = Singleton<Coordinator>.Instance.GetSystem<AdsorptionSystem>();
        t_transformData = Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.TransformComponent);
        #endregion
    }

    #region 状态生命周期
    public void OnEnterState(params string[] t_Value)
    {
        modelInfos[0] = t_Value[0];
        modelInfos[1] = t_Value[1];
        // A null result means no entity was made, so the state asks StatesManager to exit and
        // nothing else in this method runs.
        _entity = Singleton<Coordinator>.Instance.CreateAndInitializedEntity(Vector3.zero, GlobalData.MaxEntity, modelInfos[0], modelInfos[1]);
        if (_entity == null)
        {
            Singleton<StatesManager>.Instance.Call_ExitTheTargetState(StatesManager.E_StateType.State_CreateModel);
            return;
        }

        TransformComponent transformComponent = Singleton<Coordinator>.Instance.GetComponent<TransformComponent>(_entity);
        // If the cursor ray misses the floor within 100 units, the entity keeps whatever position
        // creation gave it.
        if (Physics.Raycast(GameGizmos.Instance.MainCamera.ScreenPointToRay(Input.mousePosition), out raycastHit, 100, floorLayer))
        {
            _entity.ModelTrans.position = raycastHit.point;
        }

        row = t_transformData.Rows.Find(_entity.ModelTableID);
        // The default offset is 50, which is 0.5 units, when the model has no table row; if a row
        // exists but Offset doesn't parse, TryParse writes 0, so the offset becomes 0.
        int t_temp = 50;
        if (row != null)
        {
            int.TryParse(row["Offset"].ToString(), out t_temp);
        }
        // Height added above every floor hit point, in world units: the Offset value divided by
        // 100.
        _hightOffset = t_temp * 0.01f;
        t_Vec3 = _entity.ModelTrans.position;
        t_Vec3.y += _hightOffset;
        _entity.ModelTrans.position = t_Vec3;
        
        _adsorptionSystem.Call_StartDragMove(_entity);
        isDraging = true;
        rotateDir = Vector3.zero;
    }

    public void OnUpdateState()
    {
        #region 移动
        // While the pointer is over UI, movement, release and the rotate hotkey are all skipped
        // for this frame.
        if (EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }
        var ray = GameGizmos.Instance.MainCamera.ScreenPointToRay(Input.mousePosition);
        if (Input.GetMouseButtonUp(0))
        {
            // The release ray reaches 200 units, while the drag ray reaches 100; if the release
            // misses, nothing is committed but the drag still ends.
            if (Physics.Raycast(ray, out raycastHit, 200, floorLayer))
            {
                var t_rotAmount = 0;
                t_Vec3 = raycastHit.point;
                t_Vec3.y += _hightOffset;
                // _dragVec3 is recomputed from the release point; the adsorption call may still
                // overwrite it.
                _dragVec3 = t_Vec3 - _entity.ModelTrans.position;
                // When the model snaps, AdsorptionSystem may replace _dragVec3 and supply a yaw in
                // degrees; the model turns about its own position before it moves.
                if (_adsorptionSystem.Call_CalculateTheNewDragVec3(t_Vec3, _entity.ModelTrans.position, ref _dragVec3, ref t_rotAmount))
                {
                    _entity.ModelTrans.RotateAround(_entity.ModelTrans.position, Vector3.up, t_rotAmount);
                }
                _entity.ModelTrans.position += _dragVec3;
                // 修改对应坐标为移动完的坐标
                var transC = Singleton<Coordinator>.Instance.GetComponent<TransformComponent>(_entity);
                // Position is stored as integers in hundredths, so x = 1.234 becomes 123; angles
                // are rounded to whole degrees.
                var t_Vec3Int = Vector3Int.one;
                t_Vec3Int.x = Mathf.RoundToInt(_entity.ModelTrans.position.x * 100);
                t_Vec3Int.y = Mathf.RoundToInt(_entity.ModelTrans.position.y * 100);
                t_Vec3Int.z = Mathf.RoundToInt(_entity.ModelTrans.position.z * 100);
                transC.Position.Value = t_Vec3Int;
                t_Vec3Int.x = Mathf.RoundToInt(_entity.ModelTrans.eulerAngles.x);
                t_Vec3Int.y = Mathf.RoundToInt(_entity.ModelTrans.eulerAngles.y);
                t_Vec3Int.z = Mathf.RoundToInt(_entity.ModelTrans.eulerAngles.z);
                transC.EulerAngles.Value = t_Vec3Int;
                modelInfos[2] = GlobalMath.TransformVec3IntToString(transC.Position.Value);
                modelInfos[3] = GlobalMath.TransformVec3IntToString(transC.EulerAngles.Value);
                // modelInfos now holds the id, info, position and angles, the record the history
                // needs to recreate this entity.
                Singleton<OperationHistoryMgr>.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.CreateEntity, modelInfos, _entity.ID.ToString());
                _interactionsSystem.ReplaceAllEntityFromSelected(_entity);
                Singleton<StatesManager>.Instance.Call_UpdateTheTransformGizmosActive();
            }
            // Clearing isDraging makes OnExitState keep the entity instead of destroying it.
            _adsorptionSystem.Call_OverDragMove();
            isDraging = false;
            return;
        }
        else
        {
            if (Physics.Raycast(ray, out raycastHit, 100, floorLayer))
            {
                var t_rotAmount = 0;
                t_Vec3 = raycastHit.point;
                t_Vec3.y += _hightOffset;
                _dragVec3 = t_Vec3 - _entity.ModelTrans.position;
                if (_adsorptionSystem.Call_CalculateTheNewDragVec3(t_Vec3, _entity.ModelTrans.position, ref _dragVec3, ref t_rotAmount))
                {
                    _entity.ModelTrans.Rotate(Vector3.up, t_rotAmount, Space.World);
                }
                _entity.ModelTrans.position += _dragVec3;
            }
        }
        #endregion

        #region 旋转
        if (EditorMode.HotKeyManager.InstanceMain.CheckInput(EditorMode.HotKey.模型旋转))
        {
            // Each press adds 90 degrees: 90, 180, 270, 360, then 450 is over 360 and wraps to 90;
            // setting localEulerAngles replaces the whole rotation, including any yaw from
            // adsorption.
            rotateDir.y += 90;
            if (rotateDir.y > 360)
            {
                rotateDir.y = 90;
            }
            _entity.ModelTrans.localEulerAngles = rotateDir;
        }
        #endregion
    }

    public void OnFixedUpdateState()
    {
    }

    /// <summary>
    /// 当状态机中当前进行的该状态结束后会调用一次
    /// </summary>
    public void OnExitState()
    {
        // Exiting mid-drag cancels creation: the drag is ended and the uncommitted entity
        // destroyed.
        if (isDraging)
        {
            _adsorptionSystem.Call_OverDragMove();
            isDraging = false;
            Singleton<Coordinator>.Instance.DestroyEntity(_entity);
        }
    }
    #endregion

    #region 状态属性和方法
    public StatesManager.E_StateType GetStateType()
    {
        return StatesManager.E_StateType.State_CreateModel;
    }

    public void ApplyTheState(params string[] t_Value)
    {
        // Expects [0] position and [1] angles as Vec3Int strings, [2] the entity id, and [3] and
        // [4] the two model strings; any other count does nothing.
        if (t_Value.Length != 5)
        {
            return;
        }
        var t_Vec3Int = GlobalMath.TransformStringToVec3Int(t_Value[0]);
        uint t_entityRes = GlobalData.MaxEntity;
        // On a failed parse, TryParse sets t_entityRes to 0, not MaxEntity.
        uint.TryParse(t_Value[2], out t_entityRes);
        // Converts hundredths back to world units, so 123 becomes 1.23.
        t_Vec3.x = t_Vec3Int.x * 0.01f;
        t_Vec3.y = t_Vec3Int.y * 0.01f;
        t_Vec3.z = t_Vec3Int.z * 0.01f;
        _entity = Singleton<Coordinator>.Instance.CreateAndInitializedEntity(t_Vec3, t_entityRes, t_Value[3], t_Value[4]);
        var t_transC = Singleton<Coordinator>.Instance.GetComponent<TransformComponent>(_entity);
        t_transC.Position.Value = t_Vec3Int;
        t_transC.EulerAngles.Value = GlobalMath.TransformStringToVec3Int(t_Value[1]);
        // Replaces the selection with just the recreated entity.
        _interactionsSystem.RemoveAllEntityFromSelected();
        _interactionsSystem.AddEntityToSelected(t_transC);
    }

    public void Call_OnClickTheEntity(TransformComponent t_TransComp)
    {
    }

    public void Event_OnSelectdNumChanged(int t_entitysNum)
    { }
    #endregion
}
