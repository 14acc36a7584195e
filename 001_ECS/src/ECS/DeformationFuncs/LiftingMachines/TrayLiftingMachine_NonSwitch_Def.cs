/*
 * Resizes a tray lifting machine model that has no type switching, using the same scheme of
 * shifting end parts by half the size difference and scaling middle parts by the difference over a
 * default part size. The parts are found by name and sorted into nine lists, one for each side of
 * each axis. The baseline size comes from measuring the model in OnEnterTheFuncs, or from the
 * caller in Call_OnEnterTheFuncs. Each axis update writes its new size back to the baseline.
 * Call_SetTheHeightOfEntity changes the height alone, and no loading-dock resizing or adsorption
 * rebind follows a resize here.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ECS.DeformationFuncs.LiftingMachines
{
    /// <summary>
    /// 提升机 - 无类型 的各种尺寸计算相关变量和操作。
    /// </summary>
    public class TrayLiftingMachine_NonSwitch_Def : BaseDeformation
    {
        /// <summary>
        /// Fetched in OnInitialized; used for the adsorption lookup on entry and in
        /// ResetTheAdsorption.
        /// </summary>
        protected AdsorptionSystem _adsorptionSystem;
        protected AdsorptionSystem.AdsorptionInfo _adsorptionInfo;

        #region Changed面集合
        /// <summary>
        /// Parts grouped by how a resize treats them: end groups are shifted and middle groups are
        /// scaled. They are refilled on each rebuild.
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
        /// Found by child name in GetTheModelParts; a missing name leaves null, which the list
        /// builders skip.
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
        /// Orbit colliders whose z size follows the length.
        /// </summary>
        protected BoxCollider t_L_OrbitCollider;
        protected BoxCollider t_R_OrbitCollider;
        #endregion

        /// <summary>
        /// Size before the current edit; each Change method measures its difference from it and
        /// then stores the new size.
        /// </summary>
        protected Vector3 _sizeOfBeforeEdit;

        #region 构建本体默认状态下的size
        /// <summary>
        /// Default part sizes used as divisors for the scale step, so they must not be zero.
        /// </summary>
        protected float _defaultHighOfLeg;
        protected float _defaultLengthOfVertBeam;
        protected float _defaultWidthOfHorBar;

        #endregion

        public override void OnInitialized()
        {
            base.OnInitialized();
            _adsorptionSystem = Coordinator.Instance.GetSystem<AdsorptionSystem>();
        }

        /// <summary>
        /// 改变本体前检查并初始化必要变量
        /// </summary>
        /// <param name="t_transC">被改变的ECS实体</param>
        /// <returns></returns>
        public override bool OnEnterTheFuncs(TransformComponent t_transC)
        {
            base.OnEnterTheFuncs(t_transC);
            // The baseline is measured from the model here.
            _sizeOfBeforeEdit = _selfTransC.GetTheModelsSize();

            _adsorptionInfo = null;
            // Looked up by entity ID; the field holds this entity's adsorption entry when there is
            // one.
            _adsorptionSystem.entitys.TryGetValue(_selfTransC.Owner.ID, out _adsorptionInfo);

            #region loadingDock
            Transform t_root = _selfTransC.Owner.ModelTrans;
            t_LoadingDock = t_root.Find("载货台");

            #endregion

            return true;
        }

        /// <summary>
        /// Alternative entry that takes the baseline from the caller, without measuring the model
        /// and without the adsorption lookup.
        /// </summary>
        public void Call_OnEnterTheFuncs(TransformComponent t_transC, Vector3 t_sizeOfBeforeEdit)
        {
            base.OnEnterTheFuncs(t_transC);
            _sizeOfBeforeEdit = t_sizeOfBeforeEdit;
            #region loadingDock
            Transform t_root = _selfTransC.Owner.ModelTrans;
            t_LoadingDock = t_root.Find("载货台");

            #endregion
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

            // Width, then length, then height; each result is ignored and true is returned
            // regardless.
            ChangeWidth(t_newsize.x);
            ChangeLength(t_newsize.z);
            ChangeHeight(t_newsize.y);

            return true;
        }
        
        /// <summary>
        /// Height-only resize; returns false when the change is under 0.01.
        /// </summary>
        public bool Call_SetTheHeightOfEntity(float t_newheight)
        {
            CheckAndInitThisFuncs();
            return ChangeHeight(t_newheight);
        }
        
        protected override void InitThisFuncs()
        {
            // The part lists are rebuilt before the base initialization runs.
            ResetTheDeformationPartsList();
            base.InitThisFuncs();
        }
 
        public override void OnResetTheDeformationToDefault()
        {
            base.OnResetTheDeformationToDefault();
        }

        protected void ResetTheDeformationPartsList()
        {
            // The lists are allocated on first use and cleared on later rebuilds, so no parts from
            // an earlier model remain.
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
            // Initial capacities only; a List grows past them when more parts are added.
            _length_Front_Objs = new List<Transform>(3);
            _length_Middle_Objs = new List<Transform>(7);
            _length_Rear_Objs = new List<Transform>(3);

            _width_Left_Objs = new List<Transform>(6);
            _width_Middle_Objs = new List<Transform>(3);
            _width_Right_Objs = new List<Transform>(6);

            _height_Top_Objs = new List<Transform>(4);
            _height_Middle_Objs = new List<Transform>(6);
            _height_Botton_Objs = new List<Transform>(2);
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
            // The last child counts as the conveying-direction part only when IsHadTheMoveDir is
            // 1. Otherwise the field is null, AddObjToList leaves it out, and the top list holds
            // at most three parts.
            if (_selfTransC.IsHadTheMoveDir == 1)
            {
                t_ConveyingDir = t_root.GetChild(t_root.childCount - 1);
            }
            else
            {
                t_ConveyingDir = null;
            }
        }

        private void ResetTheAdsorption()
        {
            // Starts a drag move on the entity and then auto-binds it again.
            _adsorptionSystem.Call_StartDragMove(_selfTransC.Owner);
            _adsorptionSystem.Call_OnAutoBind();
        }

        /// <summary>
        /// Front end of the length axis: the two legs and the lower horizontal beam, with no
        /// interface part in this variant.
        /// </summary>
        protected virtual void AddChangeLengthPart_Front()
        {
            AddObjToList(_length_Front_Objs, t_F_L_Leg);
            AddObjToList(_length_Front_Objs, t_F_R_Leg);
            AddObjToList(_length_Front_Objs, t_F_B_HorBeam);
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
        }

        protected virtual bool ChangeLength(float t_newLength)
        {
            // A difference under 0.01 counts as no change: nothing moves and the baseline stays as
            // it was.
            var t_dif = t_newLength - _sizeOfBeforeEdit.z;
            if (Mathf.Abs(t_dif) < 0.01f)
                return false;

            var t_i = 0;
            // Half the difference goes to each end. Example: 2.0 to 2.4 gives 0.4, so front parts
            // move +0.2 on local z and rear parts move -0.2.
            var t_add = Vector3.forward * (t_dif * 0.5f);

            #region Front Changed
            for (t_i = 0; t_i < _length_Front_Objs.Count; t_i++)
                _length_Front_Objs[t_i].localPosition += t_add;
            #endregion

            #region Rear Changed
            for (t_i = 0; t_i < _length_Rear_Objs.Count; t_i++)
                _length_Rear_Objs[t_i].localPosition -= t_add;
            #endregion

            #region Middle Changed
            // 0.4 over a default beam length of 2.0 adds 0.2 to each middle part's z scale.
            t_dif /= _defaultLengthOfVertBeam;
            t_add = Vector3.zero;
            t_add.z = t_dif;
            for (t_i = 0; t_i < _length_Middle_Objs.Count; t_i++)
                _length_Middle_Objs[t_i].localScale += t_add;
            #endregion
            #region 改变碰撞器
            // Only z is set, to the absolute new length; the left collider's x and y are copied to
            // the right collider.
            t_add = t_L_OrbitCollider.size;
            t_add.z = t_newLength;
            t_L_OrbitCollider.size = t_add;
            t_R_OrbitCollider.size = t_add;

            // Stored after every part has moved, so the next call measures from this length.
            _sizeOfBeforeEdit.z = t_newLength;
            #endregion

            return true;
        }

        protected virtual void AddChangeWidthPart_Left()
        {
            // Left side of the width axis, shifted by minus half the width change along x.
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
            // A difference under 0.01 leaves the parts and the baseline untouched.
            var t_dif = t_newWidth - _sizeOfBeforeEdit.x;
            if (Mathf.Abs(t_dif) < 0.01f)
                return false;

            var t_i = 0;
            // Example: 1.0 to 1.4 moves right parts +0.2 and left parts -0.2 on local x; collider
            // sizes are not changed.
            var t_add = Vector3.right * (t_dif * 0.5f);

            #region Right Changed
            for (t_i = 0; t_i < _width_Right_Objs.Count; t_i++)
                _width_Right_Objs[t_i].localPosition += t_add;
            #endregion

            #region Left Changed
            for (t_i = 0; t_i < _width_Left_Objs.Count; t_i++)
                _width_Left_Objs[t_i].localPosition -= t_add;
            #endregion

            #region Middle Changed
            // 0.4 over a default bar width of 0.8 adds 0.5 to the x scale of the board and both
            // lower beams.
            t_dif = t_dif / _defaultWidthOfHorBar;
            t_add = Vector3.zero;
            t_add.x = t_dif;
            for (t_i = 0; t_i < _width_Middle_Objs.Count; t_i++)
                _width_Middle_Objs[t_i].localScale += t_add;

            _sizeOfBeforeEdit.x = t_newWidth;
            #endregion

            return true;
        }

        protected virtual void AddChangeHeightPart_Top()
        {
            // Top parts of the height axis; the conveying-direction part is included only when it
            // was found.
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
            // Bottom parts of the height axis, shifted down by half the height change in local
            // space.
            AddObjToList(_height_Botton_Objs, t_L_B_VertBeam);
            AddObjToList(_height_Botton_Objs, t_R_B_VertBeam);
            AddObjToList(_height_Botton_Objs, t_F_B_HorBeam);
            AddObjToList(_height_Botton_Objs, t_R_B_HorBeam);
        }

        protected virtual bool ChangeHeight(float t_newHeight)
        {
            var t_modelTrans = _selfTransC.Owner.ModelTrans;
            // A difference under 0.01 returns false, which Call_SetTheHeightOfEntity passes on.
            var t_dif = t_newHeight - _sizeOfBeforeEdit.y;
            if (Mathf.Abs(t_dif) < 0.01f)
                return false;

            var t_i = 0;
            // Top parts rise and bottom parts drop by half the difference. Example: 1.0 to 1.6
            // moves the top +0.3 and the bottom -0.3.
            var t_add = Vector3.up * (t_dif * 0.5f);

            #region HeightItems
            for (t_i = 0; t_i < _height_Top_Objs.Count; t_i++)
                _height_Top_Objs[t_i].localPosition += t_add;

            for (t_i = 0; t_i < _height_Botton_Objs.Count; t_i++)
                _height_Botton_Objs[t_i].localPosition -= t_add;

            // The model position is then raised by half along the model's up axis, which counters
            // the bottom parts' local drop.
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

        private bool AddObjToList(List<Transform> t_models, Transform t_obj)
        {
            // Leaves null parts out of the lists; the callers ignore the returned flag.
            if (t_obj == null) return false;
            t_models.Add(t_obj);
            return true;
        }
    }
}
