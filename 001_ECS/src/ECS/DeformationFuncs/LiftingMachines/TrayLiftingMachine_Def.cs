/*
 * Resizes a tray lifting machine model in place by moving and stretching its child parts, and
 * keeps a loading-dock helper and the adsorption binding in step with it. OnEnterTheFuncs records
 * the model's current size as the baseline and prepares the dock helper. InitThisFuncs rebuilds
 * nine part lists, one for each side of each axis, from transforms found by name.
 * Call_SetTheSizeOfEntity then applies width, length and height in that order: end parts move by
 * half the size difference each way, and middle parts scale by the difference divided by a default
 * part size. Each axis writes its new size back to the baseline, so later calls work from the new
 * size, and Call_ChangeTheType swaps the dock type and reapplies the part materials.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ECS.DeformationFuncs.LiftingMachines
{
    /// <summary>
    /// 提升机 - 类型2 的各种尺寸计算相关变量和操作。
    /// </summary>
    public class TrayLiftingMachine_Def : SwitchTypeDeformation
    {
        /// <summary>
        /// Fetched in OnInitialized; used for the adsorption lookup on entry and to restart
        /// dragging and auto-binding after a length or height change.
        /// </summary>
        protected AdsorptionSystem _adsorptionSystem;
        protected AdsorptionSystem.AdsorptionInfo _adsorptionInfo;
        protected Type_DefComponent _typeComponent;

        #region Changed面集合
        /// <summary>
        /// Parts grouped by how a resize treats them: end groups along an axis are shifted and
        /// middle groups are scaled. The AddChange methods fill them, and each rebuild empties them
        /// first.
        /// </summary>
        protected List<Transform> _length_Front_Objs;
        protected List<Transform> _length_Middle_Objs;
        protected List<Transform> _length_Rear_Objs;

        protected List<Transform> _width_Left_Objs;
        protected List<Transform> _width_Middle_Objs;
        protected List<Transform> _width_Right_Objs;

        protected List<Transform> _height_Top_Objs;
        protected List<Transform> _height_Middle_Objs;
        protected List<Transform> _height_Botton_Objs;
        #endregion

        #region 部件遍历
        /// <summary>
        /// Part references found by child name in GetTheModelParts; a missing name leaves the field
        /// null, and the list builders skip null parts.
        /// </summary>
        protected Transform t_F_L_Leg;
        protected Transform t_F_R_Leg;
        protected Transform t_R_L_Leg;
        protected Transform t_R_R_Leg;

        protected Transform t_L_B_VertBeam;
        protected Transform t_L_C_VertBeam;
        protected Transform t_L_T_VertBeam;
        protected Transform t_R_B_VertBeam;
        protected Transform t_R_C_VertBeam;
        protected Transform t_R_T_VertBeam;

        protected Transform t_F_B_HorBeam;
        protected Transform t_R_B_HorBeam;

        private Transform t_T_Board;

        protected Transform t_L_LiftingOrbit;
        protected Transform t_R_LiftingOrbit;

        protected Transform t_ConveyingDir;
        protected Transform t_LoadingDock;


        /// <summary>
        /// Box colliders of the two orbits; each length change sets their z size to the new length.
        /// </summary>
        protected BoxCollider t_L_OrbitCollider;
        protected BoxCollider t_R_OrbitCollider;
        #endregion

        /// <summary>
        /// Size before the current edit; each Change method measures its difference from this value
        /// and then stores the new size, so repeated calls are incremental.
        /// </summary>
        protected Vector3 _sizeOfBeforeEdit;

        #region 构建本体默认状态下的size
        /// <summary>
        /// Default part sizes set by SetTheDeformationPartsLength and used as divisors to turn a
        /// size difference into a scale step, so they must not be zero.
        /// </summary>
        protected float _defaultHighOfLeg;
        protected float _defaultLengthOfVertBeam;
        protected float _defaultWidthOfHorBar;

        #endregion

        /// <summary>
        /// Interface node and its first two children, which move with the rear and front ends when
        /// the length changes.
        /// </summary>
        protected Transform t_InterfaceRoot;
        protected Transform t_R_Interface;
        protected Transform t_F_Interface;

        /// <summary>
        /// Helper that resizes and switches the loading dock; created once and reused across later
        /// initializations.
        /// </summary>
        protected LoadingDock_Def _loadingDock_Def;

        public override void OnInitialized()
        {
            base.OnInitialized();
            _adsorptionSystem = Coordinator.Instance.GetSystem<AdsorptionSystem>();
            // Created only when absent, so a repeated initialization keeps the same helper but
            // still runs its OnInitialized.
            if (_loadingDock_Def == null)
                _loadingDock_Def = new LoadingDock_Def();
            _loadingDock_Def.OnInitialized();
        }

        /// <summary>
        /// 改变本体前检查并初始化必要变量
        /// </summary>
        /// <param name="t_transC">被改变的ECS实体</param>
        /// <returns></returns>
        public override bool OnEnterTheFuncs(TransformComponent t_transC)
        {
            base.OnEnterTheFuncs(t_transC);

            //获取当前类型
            _typeComponent = Coordinator.Instance.GetComponent<Type_DefComponent>(_selfTransC.Owner);

            // Baseline for the differences computed by ChangeWidth, ChangeLength and ChangeHeight.
            _sizeOfBeforeEdit = _selfTransC.GetTheModelsSize();

            _adsorptionInfo = null;
            // Looked up by entity ID; _adsorptionInfo holds this entity's adsorption entry when
            // there is one.
            _adsorptionSystem.entitys.TryGetValue(_selfTransC.Owner.ID, out _adsorptionInfo);

            #region loadingDock
            // The model root must have this named child, and that child must have at least one
            // child of its own; otherwise GetChild fails. The dock helper gets that first child
            // and the current type value.
            Transform t_root = _selfTransC.Owner.ModelTrans;
            t_LoadingDock = t_root.Find("载货台");
            _loadingDock_Def.OnEnterFunc(t_LoadingDock.GetChild(0), _typeComponent._Type.Value, _selfTransC);
            #endregion

            return true;
        }

        /// <summary>
        /// The parameters come in the order length, width, height, and map to the vertical-beam
        /// length, the horizontal-bar width and the leg height.
        /// </summary>
        public override void SetTheDeformationPartsLength(float t_length, float t_width, float t_height)
        {
            _defaultHighOfLeg = t_height;
            _defaultLengthOfVertBeam = t_length;
            _defaultWidthOfHorBar = t_width;

        }

        public override bool Call_SetTheSizeOfEntity(Vector3 t_newsize)
        {
            CheckAndInitThisFuncs();

            // Width is applied first and its result is not kept in t_changed, so the adsorption
            // reset follows only a length or height change.
            ChangeWidth(t_newsize.x);
            var t_changed = ChangeLength(t_newsize.z);
            // ChangeHeight stands before the || so it always runs; with t_changed first, a length
            // change would short-circuit and skip the height update.
            t_changed = ChangeHeight(t_newsize.y) || t_changed;

            if (t_changed)
                ResetTheAdsorption();
            // Returns true whatever was changed.
            return true;
        }

        protected override void InitThisFuncs()
        {
            // The part lists are rebuilt before the base initialization runs.
            ResetTheDeformationPartsList();
            base.InitThisFuncs();
        }

        public override void Call_ChangeTheType(int t_type)
        {
            var t_appearance = Coordinator.Instance.GetComponent<AppearanceComponent>(_selfTransC.Owner);
            // Colors go back to default before the dock switches, and the part materials are
            // applied again after the dock has been swapped and registered.
            t_appearance?.OnResetTheMatColorToDefault();

            #region 切换载货台
            _loadingDock_Def.OnSetLoadingDockType(t_type, true, _selfTransC);
            // Registers the dock node with the transform component again after the type switch.
            _selfTransC.Call_AddTheNewChildObj(t_LoadingDock);
            #endregion

            if (t_appearance != null)
                t_appearance.UpdateAndSetThePartsMats();
        }

        public override void OnResetTheDeformationToDefault()
        {
            base.OnResetTheDeformationToDefault();
            // Resets the type component after the base deformation, then the dock helper.
            _typeComponent.OnResetTheDeformationToDefault();

            _loadingDock_Def.OnResetLoadingDockToDefault();
        }

        protected void ResetTheDeformationPartsList()
        {
            // The lists are allocated on first use and cleared on later rebuilds, so no parts from
            // an earlier model are kept.
            if (_length_Front_Objs == null)
                InitializedThePartList();
            else
            {
                _length_Front_Objs.Clear();
                _length_Middle_Objs.Clear();
                _length_Rear_Objs.Clear();

                _width_Left_Objs.Clear();
                _width_Middle_Objs.Clear();
                _width_Right_Objs.Clear();

                _height_Top_Objs.Clear();
                _height_Middle_Objs.Clear();
                _height_Botton_Objs.Clear();
            }

            // Must run before the Add methods, which read the part fields it sets.
            GetTheModelParts();
            AddChangeLengthPart_Front();
            AddChangeLengthPart_Middle();
            AddChangeLengthPart_Rear();

            AddChangeWidthPart_Left();
            AddChangeWidthPart_Middle();
            AddChangeWidthPart_Right();

            AddChangeHeightPart_Top();
            AddChangeHeightPart_Middle();
            AddChangeHeightPart_Botton();
        }

        protected virtual void InitializedThePartList()
        {
            // Each capacity equals the number of parts its Add method can add.
            _length_Front_Objs = new List<Transform>(4);
            _length_Middle_Objs = new List<Transform>(7);
            _length_Rear_Objs = new List<Transform>(4);

            _width_Left_Objs = new List<Transform>(6);
            _width_Middle_Objs = new List<Transform>(3);
            _width_Right_Objs = new List<Transform>(6);

            _height_Top_Objs = new List<Transform>(4);
            _height_Middle_Objs = new List<Transform>(6);
            _height_Botton_Objs = new List<Transform>(4);
        }

        protected virtual void GetTheModelParts()
        {
            Transform t_root = _selfTransC.Owner.ModelTrans;

            // Transform.Find with a plain name searches direct children and returns null when none
            // matches.
            t_F_L_Leg = t_root.Find("前左腿");
            t_F_R_Leg = t_root.Find("前右腿");
            t_R_L_Leg = t_root.Find("后左腿");
            t_R_R_Leg = t_root.Find("后右腿");

            t_L_B_VertBeam = t_root.Find("左下竖梁");
            t_L_C_VertBeam = t_root.Find("左中竖梁");
            t_L_T_VertBeam = t_root.Find("左上竖梁");
            t_R_B_VertBeam = t_root.Find("右下竖梁");
            t_R_C_VertBeam = t_root.Find("右中竖梁");
            t_R_T_VertBeam = t_root.Find("右上竖梁");

            t_F_B_HorBeam = t_root.Find("前下横梁");
            t_R_B_HorBeam = t_root.Find("后下横梁");

            t_L_LiftingOrbit = t_root.Find("左提升轨道");
            t_R_LiftingOrbit = t_root.Find("右提升轨道");

            // Both orbits must exist, since GetComponent is called on them without a null check.
            t_L_OrbitCollider = t_L_LiftingOrbit.GetComponent<BoxCollider>();
            t_R_OrbitCollider = t_R_LiftingOrbit.GetComponent<BoxCollider>();

            t_T_Board = t_root.Find("顶板");
            // The last child of the model root is taken as the conveying-direction part, chosen by
            // position and not by name.
            t_ConveyingDir = t_root.GetChild(t_root.childCount - 1);

            t_InterfaceRoot = t_root.Find("接口");
            // Child 0 is the rear interface and child 1 the front interface; the interface node
            // needs both.
            t_R_Interface = t_InterfaceRoot.GetChild(0);
            t_F_Interface = t_InterfaceRoot.GetChild(1);
        }

        private void ResetTheAdsorption()
        {
            // Starts a drag move on the entity and then auto-binds, so its binding is redone after
            // the resize.
            _adsorptionSystem.Call_StartDragMove(_selfTransC.Owner);
            _adsorptionSystem.Call_OnAutoBind();
        }

        /// <summary>
        /// Front end of the length axis: legs, lower horizontal beam and interface, shifted by half
        /// the length change.
        /// </summary>
        protected virtual void AddChangeLengthPart_Front()
        {
            AddObjToList(_length_Front_Objs, t_F_L_Leg);
            AddObjToList(_length_Front_Objs, t_F_R_Leg);
            AddObjToList(_length_Front_Objs, t_F_B_HorBeam);
            AddObjToList(_length_Front_Objs, t_F_Interface);
        }

        protected virtual void AddChangeLengthPart_Middle()
        {
            AddObjToList(_length_Middle_Objs, t_T_Board);
            AddObjToList(_length_Middle_Objs, t_L_T_VertBeam);
            AddObjToList(_length_Middle_Objs, t_L_C_VertBeam);
            AddObjToList(_length_Middle_Objs, t_L_B_VertBeam);
            AddObjToList(_length_Middle_Objs, t_R_T_VertBeam);
            AddObjToList(_length_Middle_Objs, t_R_C_VertBeam);
            AddObjToList(_length_Middle_Objs, t_R_B_VertBeam);
        }

        protected virtual void AddChangeLengthPart_Rear()
        {
            AddObjToList(_length_Rear_Objs, t_R_L_Leg);
            AddObjToList(_length_Rear_Objs, t_R_R_Leg);
            AddObjToList(_length_Rear_Objs, t_R_B_HorBeam);
            AddObjToList(_length_Rear_Objs, t_R_Interface);
        }

        protected virtual bool ChangeLength(float t_newLength)
        {
            // A difference under 0.01 counts as no change: nothing moves and the baseline stays as
            // it was.
            var t_dif = t_newLength - _sizeOfBeforeEdit.z;
            if (Mathf.Abs(t_dif) < 0.01f)
                return false;

            var t_i = 0;
            // Half the difference goes to each end, so the model grows evenly about its center.
            // Example: 2.0 to 2.4 gives 0.4, so front parts move +0.2 on local z and rear parts
            // move -0.2.
            var t_add = Vector3.forward * (t_dif * 0.5f);

            #region Front Changed
            for (t_i = 0; t_i < _length_Front_Objs.Count; t_i++)
                _length_Front_Objs[t_i].localPosition += t_add;
            #endregion

            #region Rear Changed
            for (t_i = 0; t_i < _length_Rear_Objs.Count; t_i++)
                _length_Rear_Objs[t_i].localPosition -= t_add;
            #endregion

            // The dock helper gets the full difference, not the half.
            _loadingDock_Def.ChangeLength(t_dif);

            #region Middle Changed
            // The scale step is the difference over the default beam length: 0.4 over 2.0 adds 0.2
            // to each middle part's z scale, so scale changes in proportion to length.
            t_dif /= _defaultLengthOfVertBeam;
            t_add = Vector3.zero;
            t_add.z = t_dif;
            for (t_i = 0; t_i < _length_Middle_Objs.Count; t_i++)
                _length_Middle_Objs[t_i].localScale += t_add;
            #endregion
            #region 改变碰撞器
            // Only z is set, to the absolute new length; the left collider's x and y are copied to
            // the right collider as well.
            t_add = t_L_OrbitCollider.size;
            t_add.z = t_newLength;
            t_L_OrbitCollider.size = t_add;
            t_R_OrbitCollider.size = t_add;

            // Stored after every part has moved, so the next call measures from this length.
            _sizeOfBeforeEdit.z = t_newLength;
            #endregion

            return true;
        }

        /// <summary>
        /// Left side of the width axis: legs, orbit and vertical beams, shifted by minus half the
        /// width change along x.
        /// </summary>
        protected virtual void AddChangeWidthPart_Left()
        {
            AddObjToList(_width_Left_Objs, t_F_L_Leg);
            AddObjToList(_width_Left_Objs, t_R_L_Leg);
            AddObjToList(_width_Left_Objs, t_L_LiftingOrbit);
            AddObjToList(_width_Left_Objs, t_L_B_VertBeam);
            AddObjToList(_width_Left_Objs, t_L_C_VertBeam);
            AddObjToList(_width_Left_Objs, t_L_T_VertBeam);
        }

        protected virtual void AddChangeWidthPart_Middle()
        {
            AddObjToList(_width_Middle_Objs, t_T_Board);
            AddObjToList(_width_Middle_Objs, t_F_B_HorBeam);
            AddObjToList(_width_Middle_Objs, t_R_B_HorBeam);
        }

        protected virtual void AddChangeWidthPart_Right()
        {
            AddObjToList(_width_Right_Objs, t_F_R_Leg);
            AddObjToList(_width_Right_Objs, t_R_R_Leg);
            AddObjToList(_width_Right_Objs, t_R_LiftingOrbit);
            AddObjToList(_width_Right_Objs, t_R_B_VertBeam);
            AddObjToList(_width_Right_Objs, t_R_C_VertBeam);
            AddObjToList(_width_Right_Objs, t_R_T_VertBeam);
        }

        protected virtual bool ChangeWidth(float t_newWidth)
        {
            // Same scheme as ChangeLength, but on x: the right side moves +half, the left side
            // -half, the dock gets the full difference, and collider sizes are left alone.
            var t_dif = t_newWidth - _sizeOfBeforeEdit.x;
            if (Mathf.Abs(t_dif) < 0.01f)
                return false;

            var t_i = 0;
            var t_add = Vector3.right * (t_dif * 0.5f);

            #region Right Changed
            for (t_i = 0; t_i < _width_Right_Objs.Count; t_i++)
                _width_Right_Objs[t_i].localPosition += t_add;
            #endregion

            #region Left Changed
            for (t_i = 0; t_i < _width_Left_Objs.Count; t_i++)
                _width_Left_Objs[t_i].localPosition -= t_add;
            #endregion

            _loadingDock_Def.ChangeWidth(t_dif);

            #region Middle Changed
            // 0.6 wider with a default bar width of 1.2 adds 0.5 to the x scale of the board and
            // both lower beams.
            t_dif = t_dif / _defaultWidthOfHorBar;
            t_add = Vector3.zero;
            t_add.x = t_dif;
            for (t_i = 0; t_i < _width_Middle_Objs.Count; t_i++)
                _width_Middle_Objs[t_i].localScale += t_add;

            _sizeOfBeforeEdit.x = t_newWidth;
            #endregion

            return true;
        }

        /// <summary>
        /// Top parts of the height axis; the conveying-direction part moves with the top.
        /// </summary>
        protected virtual void AddChangeHeightPart_Top()
        {
            AddObjToList(_height_Top_Objs, t_T_Board);
            AddObjToList(_height_Top_Objs, t_L_T_VertBeam);
            AddObjToList(_height_Top_Objs, t_R_T_VertBeam);
            AddObjToList(_height_Top_Objs, t_ConveyingDir);
        }

        protected virtual void AddChangeHeightPart_Middle()
        {
            AddObjToList(_height_Middle_Objs, t_F_L_Leg);
            AddObjToList(_height_Middle_Objs, t_F_R_Leg);
            AddObjToList(_height_Middle_Objs, t_R_L_Leg);
            AddObjToList(_height_Middle_Objs, t_R_R_Leg);
            AddObjToList(_height_Middle_Objs, t_L_LiftingOrbit);
            AddObjToList(_height_Middle_Objs, t_R_LiftingOrbit);
        }

        protected virtual void AddChangeHeightPart_Botton()
        {
            // Bottom parts include both lower horizontal beams, so those beams take part in all
            // three axes.
            AddObjToList(_height_Botton_Objs, t_L_B_VertBeam);
            AddObjToList(_height_Botton_Objs, t_R_B_VertBeam);
            AddObjToList(_height_Botton_Objs, t_F_B_HorBeam);
            AddObjToList(_height_Botton_Objs, t_R_B_HorBeam);
        }

        protected virtual bool ChangeHeight(float t_newHeight)
        {
            var t_modelTrans = _selfTransC.Owner.ModelTrans;
            var t_dif = t_newHeight - _sizeOfBeforeEdit.y;
            if (Mathf.Abs(t_dif) < 0.01f)
                return false;

            var t_i = 0;
            // Top parts rise and bottom parts drop by half the difference in local space. Example:
            // 1.0 to 1.6 moves the top +0.3 and the bottom -0.3.
            var t_add = Vector3.up * (t_dif * 0.5f);

            #region HeightItems
            for (t_i = 0; t_i < _height_Top_Objs.Count; t_i++)
                _height_Top_Objs[t_i].localPosition += t_add;

            for (t_i = 0; t_i < _height_Botton_Objs.Count; t_i++)
                _height_Botton_Objs[t_i].localPosition -= t_add;

            // The model position is then raised by half the difference along the model's up axis,
            // which counters the bottom parts' local drop.
            t_add = t_modelTrans.up * (t_dif * 0.5f);
            _selfTransC.SetTheModelsPos(_selfTransC.GetTheModelsPos() + t_add);
            #endregion

            #region MiddleItems
            // Legs and orbits scale on y by the difference over the default leg height: 0.6 over
            // 1.2 adds 0.5.
            t_dif = t_dif / _defaultHighOfLeg;
            t_add = Vector3.zero;
            t_add.y = t_dif;
            for (t_i = 0; t_i < _height_Middle_Objs.Count; t_i++)
                _height_Middle_Objs[t_i].localScale += t_add;
            #endregion

            _sizeOfBeforeEdit.y = t_newHeight;
            return true;
        }

        /// <summary>
        /// Leaves null parts out of the lists; the callers here ignore the returned flag.
        /// </summary>
        private bool AddObjToList(List<Transform> t_models, Transform t_obj)
        {
            if (t_obj == null) return false;
            t_models.Add(t_obj);
            return true;
        }
    }
}
