/*
 * Resizes a lift with a load dock whose named parts are collected into front/middle/rear,
 * left/middle/right and top/middle/bottom lists. As ChangeLength shows, end parts move by half the
 * delta in opposite directions and middle parts are scaled, so the dock stays centred. The lifting
 * type, 'C' or 'Z', decides whether the top interface travels with the front end or the rear end.
 * A length change also relays the rollers at 0.1 spacing through the pool. A length or height
 * change makes the adsorption system rebind the entity.
 */
namespace ECS.DeformationFuncs
{
    using System.Collections.Generic;
    using UnityEngine;
    public class Box_typeLiftingDeformation : Base25SliceDeformation
    {

        protected AdsorptionSystem _adsorptionSystem;

        protected UnityEngine.Transform
            t_LoadDock_L_VertEdge,
            t_LoadDock_R_VertEdge,
            t_LoadDock_Plane,
            t_LoadDock_F_HorBar,
            t_LoadDock_Re_HorBar,

            t_LoadDock_F_L_BeamEdge,
            t_LoadDock_F_R_BeamEdge,
            t_LoadDock_R_L_BeamEdge,
            t_LoadDock_R_R_BeamEdge;

        protected UnityEngine.Transform
            t_RollerRoot;
        protected float
            t_RollerPadding;


        protected UnityEngine.Transform
            t_InterfaceRoot,
            t_B_Interface,
            t_T_Interface;

        protected UnityEngine.Transform t_ConveyingDir;

        protected BoxCollider
            t_boxCollider;

        /// <summary> 升降机类型（C、Z） </summary>
        private char t_liftingType;

        /// <summary>
        /// Must run before any resize, because ResetTheAdsorption and the roller count both rely on
        /// the system and spacing set here.
        /// </summary>
        public override void OnInitialized()
        {
            base.OnInitialized();
            _adsorptionSystem = Singleton<Coordinator>.Instance.GetSystem<AdsorptionSystem>();

            t_RollerPadding = 0.1f;
        }


        public override bool OnEnterTheFuncs(TransformComponent t_transC)
        {
            // Takes the second-to-last character of the table name, so a name ending in "C1" gives
            // 'C'. A name shorter than two characters throws.
            t_liftingType = t_transC.Owner.ModelTableName[t_transC.Owner.ModelTableName.Length - 2];
            return base.OnEnterTheFuncs(t_transC);
        }


        /// <summary>
        /// These base dimensions turn deltas into scale increments; ChangeLength divides by
        /// _defaultLengthOfForward, so that value must not be zero.
        /// </summary>
        public override void SetTheDeformationPartsLength(float t_length, float t_width, float t_height)
        {
            _defaultLengthOfHeight = t_height;
            _defaultLengthOfForward = t_length;
            _defaultLengthOfWidth = t_width;
        }

        protected override void InitializedThePartList()
        {
            _length_Front_Objs = new List<Transform>(14);
            _length_Rear_Objs = new List<Transform>(13);
            _length_Middle_Objs = new List<Transform>(10);

            _width_Left_Objs = new List<Transform>(12);
            _width_Middle_Objs = new List<Transform>(11);
            _width_Right_Objs = new List<Transform>(12);

            _height_Top_Objs = new List<Transform>(11);
            _height_Middle_Objs = new List<Transform>(8);
            _height_Botton_Objs = new List<Transform>(9);
        }

        protected override void GetTheModelParts(UnityEngine.Transform t_objRoot)
        {
            base.GetTheModelParts(t_objRoot);
            // Find yields null for a missing name, and GetChild then throws. "接口" needs at least
            // two children: the bottom interface first and the top interface second.
            t_InterfaceRoot = t_objRoot.Find("接口");
            t_B_Interface = t_InterfaceRoot.GetChild(0);
            t_T_Interface = t_InterfaceRoot.GetChild(1);

            t_boxCollider = t_objRoot.Find("碰撞盒").GetComponent<BoxCollider>();

            // When the model has a move direction, its last child is taken as the
            // conveying-direction marker; otherwise this field is not assigned here.
            if (_selfTransC.IsHadTheMoveDir == 1)
            {
                t_ConveyingDir = _selfTransC.Owner.ModelTrans.GetChild(_selfTransC.Owner.ModelTrans.childCount - 1);
            }

            Transform t_loadDock = t_objRoot.Find("载货台");
            t_RollerRoot = t_loadDock.Find("滚筒");
            t_LoadDock_R_VertEdge = t_loadDock.Find("右竖梁");
            t_LoadDock_L_VertEdge = t_loadDock.Find("左竖梁");
            t_LoadDock_Plane = t_loadDock.Find("地板");

            t_LoadDock_F_L_BeamEdge = t_loadDock.Find("前左角");
            t_LoadDock_F_R_BeamEdge = t_loadDock.Find("前右角");
            t_LoadDock_R_L_BeamEdge = t_loadDock.Find("后左角");
            t_LoadDock_R_R_BeamEdge = t_loadDock.Find("后右角");

            t_LoadDock_Re_HorBar = t_loadDock.Find("后横梁");
            t_LoadDock_F_HorBar = t_loadDock.Find("前横梁");
        }

        public override bool Call_SetTheSizeOfEntity(Vector3 t_newsize)
        {
            CheckAndInitThisFuncs();

            // The full delta is taken before ChangeLength records the new length in
            // _sizeOfBeforeEdit, so the collider below still grows by the whole change.
            Vector3 t_offset = t_newsize - _sizeOfBeforeEdit;

            // A width change on its own does not trigger rebinding; only the length and height
            // results are combined.
            ChangeWidth(t_newsize.x);
            bool t_isNeedResetAdsorption = ChangeLength(t_newsize.z);

            // ChangeHeight comes first in the || so it always runs, even when the length change
            // has already asked for a rebind.
            t_isNeedResetAdsorption = ChangeHeight(t_newsize.y) || t_isNeedResetAdsorption;

            if (t_isNeedResetAdsorption)
            {
                ResetTheAdsorption();
            }
            // Example: going from size (1, 2, 1) to (1.5, 2, 1) adds 0.5 to the collider's x size.
            t_boxCollider.size += t_offset;
            return true;
        }

        /// <summary>
        /// Starts a drag-move for the owner and then auto-binds, so its attachments are worked out
        /// again at the new size.
        /// </summary>
        protected void ResetTheAdsorption()
        {
            _adsorptionSystem.Call_StartDragMove(_selfTransC.Owner);
            _adsorptionSystem.Call_OnAutoBind();
        }

        protected override void AddChangeLengthPart_Front()
        {
            base.AddChangeLengthPart_Front();

            _length_Front_Objs.Add(t_B_Interface);

            _length_Front_Objs.Add(t_LoadDock_F_HorBar);

            _length_Front_Objs.Add(t_LoadDock_F_L_BeamEdge);
            _length_Front_Objs.Add(t_LoadDock_F_R_BeamEdge);

            // For a 'C' lift the top interface follows the front end; AddChangeLengthPart_Rear
            // gives it to the rear for 'Z'.
            if (t_liftingType == 'C')
            {
                _length_Front_Objs.Add(t_T_Interface);
            }
        }

        protected override void AddChangeLengthPart_Middle()
        {
            base.AddChangeLengthPart_Middle();
            _length_Middle_Objs.Add(t_LoadDock_L_VertEdge);
            _length_Middle_Objs.Add(t_LoadDock_R_VertEdge);
            _length_Middle_Objs.Add(t_LoadDock_Plane);
        }
        protected override void AddChangeLengthPart_Rear()
        {
            base.AddChangeLengthPart_Rear();

            _length_Rear_Objs.Add(t_LoadDock_Re_HorBar);

            _length_Rear_Objs.Add(t_LoadDock_R_L_BeamEdge);
            _length_Rear_Objs.Add(t_LoadDock_R_R_BeamEdge);
            if (t_liftingType == 'Z')
            {
                _length_Rear_Objs.Add(t_T_Interface);
            }
        }


        protected override bool ChangeLength(float t_newLength)
        {
            float t_offset = t_newLength - _sizeOfBeforeEdit.z;

            // Changes under 0.01 are ignored and _sizeOfBeforeEdit is left as it is, so small
            // steps add up until they pass the threshold.
            if (Mathf.Abs(t_offset) < 0.01f)
            {
                return false;
            }

            int i = 0;
            Vector3 t_offsetVec;

            // Example with a default length of 1, going from 1.0 to 1.45: front parts move +0.225
            // on z, rear parts move -0.225, middle parts gain 0.45 scale on z, and 1.45 / 0.1
            // truncates to 14 rollers laid from z = -0.725.
            t_offsetVec = Vector3.forward * (t_offset * 0.5f);
            for (i = 0; i < _length_Front_Objs.Count; i++)
            {
                _length_Front_Objs[i].localPosition += t_offsetVec;
            }

            for (i = 0; i < _length_Rear_Objs.Count; i++)
            {
                _length_Rear_Objs[i].localPosition -= t_offsetVec;
            }

            // Adding delta/default keeps scale.z equal to length/default for a middle part that
            // started at scale 1 with the default length.
            t_offset /= _defaultLengthOfForward;
            t_offsetVec = Vector3.zero;
            t_offsetVec.z = t_offset;

            for (i = 0; i < _length_Middle_Objs.Count; i++)
            {
                _length_Middle_Objs[i].localScale += t_offsetVec;
            }


            int t_RollerNum = (int)(t_newLength / t_RollerPadding);
            Vector3 t_rollerStartPos = Vector3.back * (t_newLength * 0.5f);

            UpdateTheRollerNum(t_RollerNum, t_rollerStartPos);

            _sizeOfBeforeEdit.z = t_newLength;
            return true;
        }

        /// <summary>
        /// Places t_RollerNum rollers one spacing apart, each centred in its slot from
        /// t_rollerStartPos. When more rollers are needed, it clones child 0 through the pool and
        /// registers each clone with the transform component. Otherwise it repositions the first
        /// rollers and returns the rest to the pool.
        /// </summary>
        private void UpdateTheRollerNum(int t_RollerNum, Vector3 t_rollerStartPos)
        {
            if (t_RollerRoot.childCount < t_RollerNum)
            {
                int t_startIndex = 0;

                t_startIndex = 0;

                for (; t_startIndex < t_RollerRoot.childCount; t_startIndex++)
                {
                    t_RollerRoot.GetChild(t_startIndex).localPosition = t_rollerStartPos + (t_startIndex + 0.5f) * t_RollerPadding * Vector3.forward;
                }

                // Child 0 is the template for every clone, so the root must hold at least one
                // roller.
                Transform t_prototypeRoller = t_RollerRoot.GetChild(0);

                for (; t_startIndex < t_RollerNum; t_startIndex++)
                {
                    Transform t_newRoller = Singleton<PoolsManager>.Instance.GetObjByInstantiate(t_prototypeRoller.name, t_prototypeRoller, t_RollerRoot);

                    t_newRoller.localPosition = t_rollerStartPos + (t_startIndex + 0.5f) * t_RollerPadding * Vector3.forward;

                    _selfTransC.Call_AddTheNewChildObj(t_newRoller);
                }

                return;
            }

            int i = 0;
            for (; i < t_RollerNum; i++)
            {
                t_RollerRoot.GetChild(i).localPosition = t_rollerStartPos + (i + 0.5f) * t_RollerPadding * Vector3.forward;
            }

            i = t_RollerRoot.childCount - 1;
            // The loop stops at index 1 at the lowest, so child 0 is never returned and stays
            // available as the template even when no roller fits.
            for (; i >= Mathf.Max(t_RollerNum, 1); i--)
            {
                Singleton<PoolsManager>.Instance.PushObj(t_RollerRoot.GetChild(i));
            }
        }


        /// <summary>
        /// The dock's left edges go with the left side. AddChangeWidthPart_Middle and
        /// AddChangeWidthPart_Right sort the floor, the crossbars, the roller root and the right
        /// edges in the same way.
        /// </summary>
        protected override void AddChangeWidthPart_Left()
        {
            base.AddChangeWidthPart_Left();

            _width_Left_Objs.Add(t_LoadDock_L_VertEdge);

            _width_Left_Objs.Add(t_LoadDock_F_L_BeamEdge);
            _width_Left_Objs.Add(t_LoadDock_R_L_BeamEdge);
        }
        protected override void AddChangeWidthPart_Middle()
        {
            base.AddChangeWidthPart_Middle();

            _width_Middle_Objs.Add(t_LoadDock_Plane);
            _width_Middle_Objs.Add(t_LoadDock_F_HorBar);
            _width_Middle_Objs.Add(t_LoadDock_Re_HorBar);

            _width_Middle_Objs.Add(t_RollerRoot);
        }
        protected override void AddChangeWidthPart_Right()
        {
            base.AddChangeWidthPart_Right();

            _width_Right_Objs.Add(t_LoadDock_R_VertEdge);

            _width_Right_Objs.Add(t_LoadDock_F_R_BeamEdge);
            _width_Right_Objs.Add(t_LoadDock_R_R_BeamEdge);
        }

        protected override void AddChangeHeightPart_Top()
        {
            base.AddChangeHeightPart_Top();
            // The marker exists only for models with a move direction, so it is added only when it
            // was found.
            if (t_ConveyingDir != null)
            {
                _height_Top_Objs.Add(t_ConveyingDir);
            }
            _height_Top_Objs.Add(t_T_Interface);
        }
        protected override void AddChangeHeightPart_Botton()
        {
            base.AddChangeHeightPart_Botton();

            _height_Botton_Objs.Add(t_B_Interface);
        }

    }
}
