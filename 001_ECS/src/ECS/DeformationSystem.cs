/*
 * Assigns each registered entity a deformation function by looking up its ModelTableID in the
 * DeformationComponent CSV table. Resize, reset and selection requests are then routed to that
 * function. One BaseDeformation instance per E_DeformationFunc value is built at initialisation
 * and shared by every entity of that kind, so Entities stores only the function index.
 * ResetTheDeformationData, Call_SetTheSizeOfSizeDeformation and OnEvent_MouseClick each call
 * OnEnterTheFuncs with the entity's TransformComponent before acting on it. OnEvent_MouseClick
 * also remembers the entered function as the current selection.
 */
using ECS.DeformationFuncs;
using LiftingMachines = ECS.DeformationFuncs.LiftingMachines;
using System.Collections.Generic;
using System.Data;
using UnityEngine;
using static MSDLL.SavedData;

namespace ECS
{
    public class DeformationSystem : BaseSystem
    {
        /// <summary>
        /// 其中int数据类型为DeformationFunc数据，用于dataTable中的查询；
        /// </summary>
        public Dictionary<uint, int> Entities;

        /// <summary>
        /// Indexed by the E_DeformationFunc value stored in Entities; it has 38 slots.
        /// </summary>
        private BaseDeformation[] _deformationFuncs;

        protected DataTable dataTable;
        /// <summary>
        /// Holds the table row of the entity most recently passed to AddEntity, or null if no row
        /// was found for it.
        /// </summary>
        protected DataRow row;

        /// <summary>
        /// Assigned only on a successful click; a click on an entity without a deformation leaves
        /// the previous selection in place.
        /// </summary>
        private BaseDeformation _currSelectedFunc;

        public override void OnInitialized()
        {
            base.OnInitialized();
            // The DeformationComponent table is read once and reused for every AddEntity lookup.
            dataTable = Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.DeformationComponent);
            Signature = GlobalMath.ModifyBit(Signature, (int)Coordinator.E_SystemType.DeformationSystem, 1);

            // Each slot is filled by one assignment keyed on an enum member. The foreach that
            // follows calls OnInitialized on every slot, so each of the 38 entries must hold an
            // instance by then.
            _deformationFuncs = new BaseDeformation[38];

            _deformationFuncs[(int)E_DeformationFunc.scale] = new ScaleDeformation();

            //普通框架式货架
            _deformationFuncs[(int)E_DeformationFunc.stackerFrameShelves] = new StackerFrameShelvesDeformation();
            _deformationFuncs[(int)E_DeformationFunc.linearRgv] = new LinearRGVDeformation();
            //普通板式货架
            _deformationFuncs[(int)E_DeformationFunc.stackerPlaneShelves] = new StackerPlaneShelvesDeformation();

            _deformationFuncs[(int)E_DeformationFunc.doubleChainMachineStation2] = new DoubleChainMachine2_Def();
            _deformationFuncs[(int)E_DeformationFunc.rollerConveyorMachine] = new RollerConveyorMachine_Def();
            _deformationFuncs[(int)E_DeformationFunc.rollerTransferMachine] = new RollerTransferMachine_Def();
            _deformationFuncs[(int)E_DeformationFunc.areaBox] = new AreaBoxDeformation();
            _deformationFuncs[(int)E_DeformationFunc.groundStacking] = new GroundStackingDeformation();
            _deformationFuncs[(int)E_DeformationFunc.groundFrameShelves] = new GroundFrameShelvesDeformation();
            _deformationFuncs[(int)E_DeformationFunc.threeChainMachine] = new ThreeChainMachine_Def();
            _deformationFuncs[(int)E_DeformationFunc.threeChainTransferMachine] = new ThreeChainTransferMachine_Def();
            _deformationFuncs[(int)E_DeformationFunc.wrappingMachine] = new WrappingMachineDeformation();
            _deformationFuncs[(int)E_DeformationFunc.chainPlates] = new ChainPlatesMachine_Def();
            //托盘举升机；
            _deformationFuncs[(int)E_DeformationFunc.trayLiftingMachine] = new LiftingMachines.TrayLiftingMachine_Def();
            _deformationFuncs[(int)E_DeformationFunc.baseRollerConveyorMachine] = new BaseRollerConveyorMachine_Def();
            _deformationFuncs[(int)E_DeformationFunc.groundLiftingMachine] = new GroundLiftingMachine_Def();
            _deformationFuncs[(int)E_DeformationFunc.forksRollerGroundLifting] = new ForksRollerGroundLifting_Def();

            _deformationFuncs[(int)E_DeformationFunc.doubleChainMachine1] = new DoubleChainMachine1_Def();
            _deformationFuncs[(int)E_DeformationFunc.rotateConveyors] = new RoateConveyorsDeformation();
            _deformationFuncs[(int)E_DeformationFunc.palletizerMachine] = new PalletizerMachineDeformation();
            _deformationFuncs[(int)E_DeformationFunc.circularRgv] = new CircularRGVDeformation();
            _deformationFuncs[(int)E_DeformationFunc.boxTypeLifting] = new Box_typeLiftingDeformation();
            _deformationFuncs[(int)E_DeformationFunc.curveRollerMachine] = new CurveRollerMachine_Def();
            _deformationFuncs[(int)E_DeformationFunc.curveBeltMachine] = new CurveBeltMachine_Def();
            _deformationFuncs[(int)E_DeformationFunc.multiDirShelves] = new MultiDirRgvShelvesDef();
            _deformationFuncs[(int)E_DeformationFunc.variableRgvShelves] = new VariableRgvShelvesDeformation();
            _deformationFuncs[(int)E_DeformationFunc.telescopicPlatesMachine] = new TelescopicPlatesMachine_Def();
            _deformationFuncs[(int)E_DeformationFunc.trayLiftingMachine_nonSwitch] = new LiftingMachines.TrayLiftingMachine_NonSwitch_Def();
            _deformationFuncs[(int)E_DeformationFunc.miniloadShelves] = new MiniloadShelvesDeformation();
            _deformationFuncs[(int)E_DeformationFunc.multiRgvShelves] = new MultiRgvShelvesDeformation();
            _deformationFuncs[(int)E_DeformationFunc.planeShelves] = new PlaneShelvesDeformation();
            _deformationFuncs[(int)E_DeformationFunc.ctu] = new CtuDeformation();
            _deformationFuncs[(int)E_DeformationFunc.spiralElevator] = new SpiralElevatorDeformation();
            _deformationFuncs[(int)E_DeformationFunc.ScanningDoor] = new ScanningDoor_Def();
            _deformationFuncs[(int)E_DeformationFunc.WeighingMeasuringMachine] = new WeighingMeasuringMachine_Def();
            _deformationFuncs[(int)E_DeformationFunc.MecanumWheelSorter] = new MecanumWheelSorter_Def();
            _deformationFuncs[(int)E_DeformationFunc.agvParking] = new AgvParkingDeformation();

            foreach (var l_def in _deformationFuncs)
            {
                l_def.OnInitialized();
            }

            // Entities is created last, after every function has been initialised.
            Entities = new Dictionary<uint, int>((int)GlobalData.MaxEntity);
        }

        public override void AddEntity(Entity t_entity)
        {
            // A repeated add is ignored, so the entity keeps the function and part lengths it was
            // first given.
            if (Entities.ContainsKey(t_entity.ID))
            {
                return;
            }

            base.AddEntity(t_entity);

            // Rows.Find searches the table's primary key for the ModelTableID; a model with no row
            // is not registered and gets no deformation.
            row = dataTable.Rows.Find(t_entity.ModelTableID);

            if (row == null)
            {
                return;
            }

            int l_deformationFunc = 0;

            var l_value = row["DeformationFunc"].ToString();
            // An empty or non-numeric DeformationFunc parses to 0 and selects slot 0. The value
            // indexes _deformationFuncs directly, so it must lie between 0 and 37.
            int.TryParse(l_value, out l_deformationFunc);

            float l_length = 0f;
            float l_width = 0f;
            float l_height = 0f;

            // Blank part lengths stay 0. Example: LengthPart empty, WidthPart 0.5 and HeightPart 2
            // give the lengths (0, 0.5, 2).
            l_value = row["LengthPart"].ToString();
            if (l_value.Length != 0)
            {
                float.TryParse(l_value, out l_length);
            }

            l_value = row["WidthPart"].ToString();
            if (l_value.Length != 0)
            {
                float.TryParse(l_value, out l_width);
            }

            l_value = row["HeightPart"].ToString();
            if (l_value.Length != 0)
            {
                float.TryParse(l_value, out l_height);
            }

            // The function is first set up for this entity, then given the part lengths, and only
            // then is the entity recorded, so every entry in Entities has been through both calls.
            _deformationFuncs[l_deformationFunc].OnInitializedThisEntity(t_entity);
            _deformationFuncs[l_deformationFunc].SetTheDeformationPartsLength(l_length, l_width, l_height);
            Entities.Add(t_entity.ID, l_deformationFunc);
        }

        public override void RemoveEntity(Entity t_entity)
        {
            if (Entities.ContainsKey(t_entity.ID))
            {
                Entities.Remove(t_entity.ID);
            }
        }

        /// <summary>
        /// 重置可变形设备的数据；
        /// </summary>
        /// <param name="t_transC"></param>
        public void ResetTheDeformationData(TransformComponent t_transC)
        {
            int l_deformationFunc = 0;
            if (Entities.TryGetValue(t_transC.Owner.ID, out l_deformationFunc))
            {
                // Enters the entity's function, then asks it to restore its default deformation;
                // unregistered entities are ignored.
                _deformationFuncs[l_deformationFunc].OnEnterTheFuncs(t_transC);
                _deformationFuncs[l_deformationFunc].OnResetTheDeformationToDefault();
            }
        }

        public override void ClearData()
        {
            base.ClearData();
            Entities.Clear();
        }

        public override bool IsContainsTheEntity(uint t_entityID)
        {
            return Entities.ContainsKey(t_entityID);
        }

        public T GetDeformationFunction<T>(Entity t_entity) where T : BaseDeformation
        {
            int l_deformationFunc = 0;
            if (Entities.TryGetValue(t_entity.ID, out l_deformationFunc))
            {
                // The as T cast gives null when the entity's function is not of type T, the same
                // result as for an unregistered entity.
                return _deformationFuncs[l_deformationFunc] as T;
            }

            return null;
        }

        /// <summary>
        /// 仅大小调整方法调用；
        /// </summary>
        /// <param name="t_transC"></param>
        /// <param name="t_newSize"></param>
        /// <returns></returns>
        public bool Call_SetTheSizeOfSizeDeformation(TransformComponent t_transC, Vector3Int t_newSize)
        {
            int l_deformationFunc = 0;
            // Returns false only when the entity has no Size_DefComponent. An entity that has one
            // but is not registered here returns true without its size being changed.
            if (Singleton<Coordinator>.Instance.GetComponent<Size_DefComponent>(t_transC.Owner) == null)
            {
                return false;
            }
            if (Entities.TryGetValue(t_transC.Owner.ID, out l_deformationFunc))
            {
                _deformationFuncs[l_deformationFunc].OnEnterTheFuncs(t_transC);
                // Size is written after OnEnterTheFuncs, so the function entered for this entity
                // is the current one when the new size is assigned.
                t_transC.Size.Value = t_newSize;
            }

            return true;
        }

        public bool Call_SetTheSizeOfEntity(uint t_entityID, Vector3 t_newSize)
        {
            // The change flag is raised even when the entity is not registered; the &&
            // short-circuit then returns false without calling any function.
            GlobalData.isChanged = true;
            int l_deformationFunc;

            return Entities.TryGetValue(t_entityID, out l_deformationFunc) && _deformationFuncs[l_deformationFunc].Call_SetTheSizeOfEntity(t_newSize);
        }

        public bool OnEvent_MouseClick(TransformComponent t_transC)
        {
            int l_deformationFunc = 0;
            if (Entities.TryGetValue(t_transC.Owner.ID, out l_deformationFunc))
            {
                _currSelectedFunc = _deformationFuncs[l_deformationFunc];
                _currSelectedFunc.OnEnterTheFuncs(t_transC);
                return true;
            }

            return false;
        }
    }
}
