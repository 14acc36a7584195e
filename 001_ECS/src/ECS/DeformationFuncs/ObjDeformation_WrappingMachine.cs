/*
 * Resizes a wrapping-machine model made of a double-chain part and a wrapping frame by moving,
 * scaling and resizing child transforms and colliders. WrappingMachineDeformation owns one
 * WrappingDoubleChain_Def and one WrappingMachine_Def. It creates them in OnInitialized and gives
 * both the same TransformComponent in OnEnterTheFuncs, so both calls must come before any resize.
 * A load-bearing resize runs the chain part first. The size difference it returns is added to the
 * current model size, which then sets the frame width and the model's stored size. Each def keeps
 * its last applied size in _sizeOfBeforeEdit and deforms by the difference from it.
 */
using UnityEngine;

namespace ECS.DeformationFuncs
{
    /// <summary>
    /// Deforms the double-chain part of the wrapping machine. Its part lists are filled from
    /// t_DoubleChainObj rather than from the model root, and its height handling is overridden
    /// here.
    /// </summary>
    public class WrappingDoubleChain_Def : DoubleChainMachine2_Def
    {
        /// <summary>
        /// Child of the owner's model, found by name on entry. It is the lookup root for the part
        /// lists, and ChangeHeight also raises it.
        /// </summary>
        Transform t_DoubleChainObj;
        /// <summary>
        /// Full difference between the requested load-bearing size and the baseline before that
        /// call, returned to WrappingMachineDeformation.
        /// </summary>
        Vector3 t_SubValue;
        public override bool OnEnterTheFuncs(TransformComponent t_transC)
        {
            // Re-entering with the same TransformComponent keeps the current parts and baseline;
            // only a different entity resets them.
            if (_selfTransC == t_transC)
            {
                return true;
            }
            _selfTransC = t_transC;
            t_DoubleChainObj = _selfTransC.Owner.ModelTrans.Find("链式机(双链)");
            _isInited = false;
            // When the owner has a WrappingMachine_DefComponent, the baseline comes from its
            // OnGetTheSizeOfChild rather than the whole model size, so later differences are
            // measured against that size.
            WrappingMachine_DefComponent wrapping_Def = Coordinator.Instance.GetComponent<WrappingMachine_DefComponent>(_selfTransC.Owner);
            if (wrapping_Def == null)
                _sizeOfBeforeEdit = t_transC.GetTheModelsSize();
            else
                _sizeOfBeforeEdit = wrapping_Def.OnGetTheSizeOfChild();
            return true;
        }
        /// <summary>
        /// Allocates all nine lists on first use and clears them on later calls, so rebuilding
        /// never appends duplicates. The null check on _length_Front_Objs stands for all nine
        /// because InitializedThePartList creates them together.
        /// </summary>
        protected override void ResetTheDeformationPartsList()
        {
            if (_length_Front_Objs == null)
            {
                InitializedThePartList();
            }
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
            // Part references must be resolved under t_DoubleChainObj before the Add* calls read
            // them, so OnEnterTheFuncs must already have set t_DoubleChainObj.
            GetTheModelParts(t_DoubleChainObj);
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
        protected override void InitializedThePartList()
        {
            // Capacities are only starting sizes; List<T> grows if more parts are added.
            _length_Front_Objs = new System.Collections.Generic.List<Transform>(10);
            _length_Middle_Objs = new System.Collections.Generic.List<Transform>(4);
            _length_Rear_Objs = new System.Collections.Generic.List<Transform>(9);
            _width_Left_Objs = new System.Collections.Generic.List<Transform>(8);
            _width_Middle_Objs = new System.Collections.Generic.List<Transform>(5);
            _width_Right_Objs = new System.Collections.Generic.List<Transform>(8);
            _height_Top_Objs = new System.Collections.Generic.List<Transform>(9);
            _height_Middle_Objs = new System.Collections.Generic.List<Transform>(4);
            _height_Botton_Objs = new System.Collections.Generic.List<Transform>(6);
        }
        /// <summary>
        /// Does nothing and reports success; this part is resized through
        /// Call_SetTheSizeOfLoadBearing instead.
        /// </summary>
        public override bool Call_SetTheSizeOfEntity(Vector3 t_newsize)
        {
            return true;
        }
        public Vector3 Call_SetTheSizeOfLoadBearing(Vector3 t_newsize)
        {
            CheckAndInitThisFuncs();
            // Taken before any change, so it is the whole requested difference, even for an axis
            // whose change is under the threshold and skipped. For example, baseline (1.0, 0.6,
            // 1.8) and request (1.2, 0.6, 1.8) give (0.2, 0, 0).
            t_SubValue = t_newsize - _sizeOfBeforeEdit;
            bool result = ChangeLength(t_newsize.z);
            // ChangeHeight sits before the || so it runs even when ChangeLength already returned
            // true. With the operands swapped, short-circuiting would skip the height change.
            result = ChangeHeight(t_newsize.y) || result;
            if (result)
            {//长度控制了螺杆末端位置，高度改变会导致杆index 改变
                ResetTheAdsorption();
            }
            // Width is applied after the adsorption reset and never triggers it.
            ChangeWidth(t_newsize.x);
            return t_SubValue;
        }
        /// <summary>
        /// Replaces the base selection without calling it. Each of these nine references moves up
        /// by half of any height change.
        /// </summary>
        protected override void AddChangeHeightPart_Top()
        {
            _height_Top_Objs.Add(t_F_T_HorBar);
            _height_Top_Objs.Add(t_R_T_HorBar);

            _height_Top_Objs.Add(t_F_L_VertBeamEdge);
            _height_Top_Objs.Add(t_F_R_VertBeamEdge);
            _height_Top_Objs.Add(t_R_L_VertBeamEdge);
            _height_Top_Objs.Add(t_R_R_VertBeamEdge);
            _height_Top_Objs.Add(t_L_VertBeam);
            _height_Top_Objs.Add(t_R_VertBeam);
            _height_Top_Objs.Add(t_InterfaceRoot);
        }
        /// <summary>
        /// A height change is split evenly between top and bottom. For example, baseline y 0.6 and
        /// new height 0.8 give subValue 0.2: top parts rise 0.1, bottom parts drop 0.1 and
        /// t_DoubleChainObj rises 0.1.
        /// </summary>
        protected override bool ChangeHeight(float t_newHeight)
        {
            float subValue = t_newHeight - _sizeOfBeforeEdit.y;
            // Differences under 0.01 return false without updating _sizeOfBeforeEdit, so small
            // steps add up until they pass the threshold.
            if (Mathf.Abs(subValue) < 0.01f) return false;
            int index = 0;
            Vector3 subVec = Vector3.up * (subValue * 0.5f);
            for (index = 0; index < _height_Top_Objs.Count; index++)
            {
                _height_Top_Objs[index].localPosition += subVec;
            }
            for (index = 0; index < _height_Botton_Objs.Count; index++)
            {
                _height_Botton_Objs[index].localPosition -= subVec;
            }
            // Moving the chain root also shifts everything under it by 0.1 in the example. For
            // parts that are its descendants, the top then ends a full 0.2 higher and the bottom
            // back where it was.
            t_DoubleChainObj.localPosition += subVec;

            // Middle parts scale by the difference relative to _defaultHighOfLeg, which must be
            // non-zero. With 0.5, the 0.2 difference adds 0.4 to localScale.y.
            subValue = subValue / _defaultHighOfLeg;
            subVec = Vector3.zero;
            subVec.y = subValue;
            for (index = 0; index < _height_Middle_Objs.Count; index++)
            {
                _height_Middle_Objs[index].localScale += subVec;
            }
            // Recorded only after a change has been applied, making it the baseline for the next
            // call.
            _sizeOfBeforeEdit.y = t_newHeight;
            return true;
        }
    }

    /// <summary>
    /// Combines the chain and frame deformations for one entity. OnInitialized must run before
    /// OnEnterTheFuncs, because OnEnterTheFuncs dereferences both sub-defs.
    /// </summary>
    public class WrappingMachineDeformation : CombinedMachineDef
    {
        WrappingDoubleChain_Def _chain_Def;
        WrappingMachine_Def _wrappingMachine_Def;
        public override void OnInitialized()
        {
            base.OnInitialized();
            // Sub-defs are created once and reused across entities, but both are initialised again
            // on every call.
            if (_chain_Def == null)
                _chain_Def = new WrappingDoubleChain_Def();
            if (_wrappingMachine_Def == null)
                _wrappingMachine_Def = new WrappingMachine_Def();
            _chain_Def.OnInitialized();
            _wrappingMachine_Def.OnInitialized();
        }
        public override bool OnEnterTheFuncs(TransformComponent t_transC)
        {
            // Both sub-defs share this TransformComponent, so they deform the same model.
            _selfTransC = t_transC;
            _chain_Def.OnEnterTheFuncs(t_transC);
            _wrappingMachine_Def.OnEnterTheFuncs(t_transC);
            return true;
        }
        public override bool Call_SetTheSizeOfEntity(Vector3 t_newsize)
        {
            return true;
        }
        public override void SetTheDeformationPartsLength(float t_length, float t_width, float t_height)
        {
            // The chain part always gets these fixed values in the length, width and height
            // positions, whatever is passed in; only the frame uses the arguments.
            _chain_Def.SetTheDeformationPartsLength(1.82f, 1.108f, 0.57f);
            _wrappingMachine_Def.SetTheDeformationPartsLength(t_length, t_width, t_height);
        }
        public override void OnResetTheDeformationToDefault()
        {
            // The reset goes to the WrappingMachine_DefComponent on the owner with fixed
            // arguments; the sub-defs are not called here.
            Coordinator.Instance.GetComponent<WrappingMachine_DefComponent>(_selfTransC.Owner).OnResetTheDeformationToDefault(new Vector3Int(120, 70, 200), 235);
        }
        public override void SetTheSizeOfLoadBearing(Vector3 t_newSize)
        {
            // The chain part runs first. Its returned difference, e.g. (0.1, 0.2, 0), is added to
            // the current model size, say (2.0, 1.5, 3.0), to give (2.1, 1.7, 3.0). The frame
            // width then follows x = 2.1, and that size is stored on the model.
            Vector3 subValue = _chain_Def.Call_SetTheSizeOfLoadBearing(t_newSize);
            t_newSize = _selfTransC.GetTheModelsSize();
            t_newSize += subValue;
            _wrappingMachine_Def.SetTheWidthOfWrappingMachine(t_newSize.x);
            _selfTransC.SetTheModelSize(t_newSize);
        }
        public override void SetTheHeightOfMounted(float t_height)
        {
            // The mounted height drives only the frame; the chain part is not changed.
            _wrappingMachine_Def.SetTheHeightOfWrappingMachine(t_height);
        }
    }
    /// <summary>
    /// 自动缠绕膜机
    /// </summary>
    public class WrappingMachine_Def : BeamEndLinesModel_Def
    {
        #region 零件 引用
        /// <summary>
        /// Resolved by name in GetTheModelParts on top of the parts the base resolves, then sorted
        /// into the width and height groups below.
        /// </summary>
        Transform t_ChainMachine;
        Transform t_T_C1_VertBeam;
        Transform t_T_C2_VertBeam;
        Transform t_L_C_VertBeam;
        Transform t_R_C_VertBeam;
        Transform t_B_R_VertBeam;
        Transform t_B_L_VertBeam;
        Transform t_T_Board;
        Transform t_RotateBoom;
        Transform t_WrappingParts;
        Transform t_ConveyingDir;
        #endregion

        #region 组件
        //平台
        protected BoxCollider t_TopBoardCollider;


        //脚架
        protected BoxCollider t_L_FootCollider;
        /// <summary>
        /// The foot colliders sit on t_L_C_VertBeam and t_R_C_VertBeam and are resized together in
        /// ChangeHeight.
        /// </summary>
        protected BoxCollider t_R_FootCollider;
        #endregion


        /// <summary>
        /// Allocates the width and height lists with starting capacities.
        /// </summary>
        protected override void InitializedThePartList()
        {
            _width_Left_Objs = new System.Collections.Generic.List<Transform>(9);
            _width_Middle_Objs = new System.Collections.Generic.List<Transform>(3);
            _width_Right_Objs = new System.Collections.Generic.List<Transform>(10);

            _height_Top_Objs = new System.Collections.Generic.List<Transform>(14);
            _height_Middle_Objs = new System.Collections.Generic.List<Transform>(4);
            _height_Botton_Objs = new System.Collections.Generic.List<Transform>(11);
        }
        /// <summary>
        /// Unlike the chain part, this always resets on entry and takes the whole model size as its
        /// baseline.
        /// </summary>
        public override bool OnEnterTheFuncs(TransformComponent t_transC)
        {
            _selfTransC = t_transC;
            _isInited = false;
            _sizeOfBeforeEdit = t_transC.GetTheModelsSize();
            return true;
        }
        protected override void ResetTheDeformationPartsList()
        {
            if (_length_Front_Objs == null)
            {
                InitializedThePartList();
            }
            else
            {
                _width_Left_Objs.Clear();
                _width_Middle_Objs.Clear();
                _width_Right_Objs.Clear();
                _height_Top_Objs.Clear();
                _height_Middle_Objs.Clear();
                _height_Botton_Objs.Clear();
            }
            // Parts come from the owner's model root, the same root under which the chain child is
            // found.
            GetTheModelParts(_selfTransC.Owner.ModelTrans);
            AddChangeWidthPart_Left();
            AddChangeWidthPart_Middle();
            AddChangeWidthPart_Right();
            AddChangeHeightPart_Top();
            AddChangeHeightPart_Middle();
            AddChangeHeightPart_Botton();
        }
        protected override void GetTheModelParts(Transform t_transformRoot)
        {
            // Base references are resolved first. The lookups below use plain names, and
            // Transform.Find with a plain name searches only direct children of the root.
            base.GetTheModelParts(t_transformRoot);
            t_ChainMachine = t_transformRoot.Find("链式机(双链)");
            t_T_C1_VertBeam = t_transformRoot.Find("中上竖梁01");
            t_T_C2_VertBeam = t_transformRoot.Find("中上竖梁02");
            t_L_C_VertBeam = t_transformRoot.Find("中左竖梁");
            t_R_C_VertBeam = t_transformRoot.Find("中右竖梁");
            t_B_L_VertBeam = t_transformRoot.Find("左下竖梁");
            t_B_R_VertBeam = t_transformRoot.Find("右下竖梁");
            t_RotateBoom = t_transformRoot.Find("顶部吊臂");
            t_T_Board = t_transformRoot.Find("顶板");
            t_WrappingParts = t_transformRoot.Find("缠膜部件");

            // These collider lookups depend on the Finds above having found their children.
            t_TopBoardCollider = t_T_Board.GetComponent<BoxCollider>();
            t_L_FootCollider = t_L_C_VertBeam.GetComponent<BoxCollider>();
            t_R_FootCollider = t_R_C_VertBeam.GetComponent<BoxCollider>();
        }

        #region 拼接整体的大小改变

        /// <summary>
        /// Does nothing; WrappingMachineDeformation resizes this part through the width and height
        /// methods instead.
        /// </summary>
        public override bool Call_SetTheSizeOfEntity(Vector3 t_newsize)
        {
            return true;
        }
        public void SetTheHeightOfWrappingMachine(float t_height)//还有其他因素影响高度改变
        {
            CheckAndInitThisFuncs();
            ChangeHeight(t_height);
        }
        public void SetTheWidthOfWrappingMachine(float t_width)//还有其他因素影响宽度改变
        {
            CheckAndInitThisFuncs();
            ChangeWidth(t_width);
        }
        #endregion

        //_______________________

        protected override void AddChangeLengthPart_Middle()
        {
            base.AddChangeLengthPart_Middle();
            _length_Middle_Objs.Add(t_T_C1_VertBeam);
            _length_Middle_Objs.Add(t_T_C2_VertBeam);
            _length_Middle_Objs.Add(t_L_C_VertBeam);
            _length_Middle_Objs.Add(t_R_C_VertBeam);
            _length_Middle_Objs.Add(t_B_L_VertBeam);
            _length_Middle_Objs.Add(t_B_R_VertBeam);
        }
        protected override bool ChangeLength(float t_newLength)
        {
            // The top board collider's z follows the new length only when the base applied a
            // length change; sub-threshold changes leave it as it was.
            if (!base.ChangeLength(t_newLength)) return false;
            Vector3 tempVec = t_TopBoardCollider.size;
            tempVec.z = t_newLength;
            t_TopBoardCollider.size = tempVec;
            return true;
        }

        /// <summary>
        /// 改变宽度
        /// </summary>
        protected override void AddChangeWidthPart_Left()
        {
            // Appended after the base parts, so the base entries come first in the list.
            base.AddChangeWidthPart_Left();
            _width_Left_Objs.Add(t_B_L_VertBeam);
            _width_Left_Objs.Add(t_L_C_VertBeam);
        }
        protected override void AddChangeWidthPart_Middle()
        {
            base.AddChangeWidthPart_Middle();
            // t_RotateBoom joins the middle width group that the base ChangeWidth handles.
            _width_Middle_Objs.Add(t_RotateBoom);
        }
        protected override void AddChangeWidthPart_Right()
        {
            base.AddChangeWidthPart_Right();
            _width_Right_Objs.Add(t_B_R_VertBeam);
            _width_Right_Objs.Add(t_R_C_VertBeam);
            // t_WrappingParts moves with the right side only.
            _width_Right_Objs.Add(t_WrappingParts);
        }
        protected override bool ChangeWidth(float t_newWidth)
        {
            // The top board collider's x equals the new width exactly, e.g. 2.1 for a width of
            // 2.1.
            if (!base.ChangeWidth(t_newWidth)) return false;
            Vector3 tempVec = t_TopBoardCollider.size;
            tempVec.x = t_newWidth;
            t_TopBoardCollider.size = tempVec;
            return true;
        }
        /// <summary>
        /// 更改高度
        /// </summary>
        protected override void AddChangeHeightPart_Top()
        {
            // t_RotateBoom and t_WrappingParts are in both a width group and the top height group,
            // so they follow both kinds of resize.
            base.AddChangeHeightPart_Top();
            _height_Top_Objs.Add(t_T_C1_VertBeam);
            _height_Top_Objs.Add(t_T_C2_VertBeam);
            _height_Top_Objs.Add(t_T_Board);
            _height_Top_Objs.Add(t_RotateBoom);
            _height_Top_Objs.Add(t_WrappingParts);
        }
        protected override void AddChangeHeightPart_Botton()
        {
            base.AddChangeHeightPart_Botton();
            _height_Botton_Objs.Add(t_B_R_VertBeam);
            _height_Botton_Objs.Add(t_B_L_VertBeam);
            // Because t_ChainMachine is in the bottom group, the chain child moves with the bottom
            // on height changes.
            _height_Botton_Objs.Add(t_ChainMachine);
        }
        protected override bool ChangeHeight(float t_newHeight)
        {
            if (!base.ChangeHeight(t_newHeight)) return false;

            Vector3 tempVec = t_L_FootCollider.size;
            // Foot colliders are 0.5 shorter than the new height, e.g. 1.2 for 1.7. The right
            // collider also takes the left collider's x and z, because it is assigned the same
            // tempVec.
            tempVec.y = t_newHeight - 0.5f;
            t_L_FootCollider.size = tempVec;
            t_R_FootCollider.size = tempVec;
            return true;
        }
    }
}
