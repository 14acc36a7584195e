/*
 * Resizes a conveyor model piece by piece rather than scaling it as a whole. On entry it records
 * the model size as a baseline, and each resize request applies only the difference from that
 * baseline. A height change moves the top parts up, moves the foot down and stretches the leg. A
 * length change widens the frame, pushes the four interface points outward and rebuilds the roller
 * row to fit. The part lists must be filled and the baseline recorded before any resize, and
 * adsorption is re-run after each one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ECS.DeformationFuncs
{
    public class RoateConveyorsDeformation : BaseDeformation
    {
        protected AdsorptionSystem _adsorptionSystem;
        /// <summary>
        /// Height-edit groups: top parts are shifted up, middle parts are stretched on y and bottom
        /// parts are shifted down.
        /// </summary>
        protected List<Transform> _height_Top_Objs;
        protected List<Transform> _height_Middle_Objs;
        protected List<Transform> _height_Botton_Objs;

        private Transform t_interfaceRoot;
        private Transform t_L_interface;
        private Transform t_R_interface;
        private Transform t_F_interface;
        private Transform t_B_interface;
        private Transform t_Foot;
        private Transform t_VertBeam;
        private Transform t_Leg;
        private Transform t_Chassis;
        private Transform t_LinkParts;
        private Transform t_LoadingDock;
        private Transform t_RollerRoot;

        private BoxCollider t_boxCollider;

        /// <summary>
        /// Baseline for every delta; it is set to the applied value after each change, so repeated
        /// calls apply only the new difference.
        /// </summary>
        protected Vector3 _sizeOfBeforeEdit;

        /// <summary>
        /// Divisor that turns a height change into a leg y-scale increment; it must be nonzero
        /// before any height change.
        /// </summary>
        protected float _defaultHighOfLeg;

        protected float _defaultLengthOfVertBeam;

        protected float _defaultWidthOfHorBar;

        /// <summary>
        /// Roller spacing along z, and the end margin as a fraction of the link parts' x scale.
        /// </summary>
        protected float t_RollerPadding;
        protected float t_RollerBeamEdge;


        public override void OnInitialized()
        {
            base.OnInitialized();
            _adsorptionSystem = Singleton<Coordinator>.Instance.GetSystem<AdsorptionSystem>();
            t_RollerPadding = 0.2f;
            t_RollerBeamEdge = 0.25f;
        }

        public override bool OnEnterTheFuncs(TransformComponent t_transC)
        {
            base.OnEnterTheFuncs(t_transC);

            _sizeOfBeforeEdit = _selfTransC.GetTheModelsSize();
            return true;
        }

        public override void SetTheDeformationPartsLength(float t_length, float t_width, float t_height)
        {
            _defaultHighOfLeg = t_height;
            _defaultLengthOfVertBeam = t_length;
            _defaultWidthOfHorBar = t_width;
        }

        public override bool Call_SetTheSizeOfEntity(Vector3 t_newsize)
        {
            base.Call_SetTheSizeOfEntity(t_newsize);

            // Only the z component drives the horizontal resize, and it is applied to both x and
            // z, so the footprint stays square.
            ChangeHeight(t_newsize.y);
            ChangeWidthAndLength(t_newsize.z);

            // Runs after both resizes, once the interface points are in their new places.
            ResetTheAdsorption();

            return true;
        }

        protected override void InitThisFuncs()
        {
            ResetTheDeformationPartsList();
            base.InitThisFuncs();
        }

        protected virtual void ResetTheDeformationPartsList()
        {
            // The three lists are created together, so checking the bottom one stands for the
            // whole set.
            if (_height_Botton_Objs == null)
            {
                InitializedThePartList();
            }
            else
            {
                _height_Top_Objs.Clear();
                _height_Middle_Objs.Clear();
                _height_Botton_Objs.Clear();
            }
            GetTheModelParts(_selfTransC.Owner.ModelTrans);
            AddChangeHeightPart_Top();
            AddChangeHeightPart_Middle();
            AddChangeHeightPart_Botton();
        }

        protected virtual void InitializedThePartList()
        {
            _height_Top_Objs = new List<Transform>(8);
            _height_Middle_Objs = new List<Transform>(4);
            _height_Botton_Objs = new List<Transform>(8);
        }

        protected virtual void GetTheModelParts(Transform t_transformRoot)
        {
            // Every named child must exist, because the resize steps use these references
            // directly.
            t_interfaceRoot = t_transformRoot.Find("接口");

            // Interfaces 0 to 3 are back, front, left and right; front and back later move on z,
            // left and right on x.
            t_B_interface = t_interfaceRoot.Find("接口0");
            t_F_interface = t_interfaceRoot.Find("接口1");
            t_L_interface = t_interfaceRoot.Find("接口2");
            t_R_interface = t_interfaceRoot.Find("接口3");

            t_Leg = t_transformRoot.Find("腿");
            t_Foot = t_transformRoot.Find("脚");
            t_LoadingDock = t_transformRoot.Find("载货台");
            t_LinkParts = t_transformRoot.Find("连接件");
            t_Chassis = t_transformRoot.Find("底座");
            t_VertBeam = t_transformRoot.Find("竖梁");
            t_RollerRoot = t_LoadingDock.Find("滚筒");
            t_boxCollider = t_LoadingDock.GetComponent<BoxCollider>();
        }

        protected void ResetTheAdsorption()
        {
            _adsorptionSystem.Call_StartDragMove(_selfTransC.Owner);
            _adsorptionSystem.Call_OnAutoBind();
        }


        protected virtual bool ChangeWidthAndLength(float t_newLength)
        {
            float t_val = t_newLength - _sizeOfBeforeEdit.z;
            if (Mathf.Abs(t_val) < 0.01f)
            {
                return false;
            }

            Vector3 t_v = Vector3.zero;

            // Each side grows by half the change, so opposite interfaces spread apart by the full
            // change; for example, going from 2 to 2.4 gives a step of 0.2.
            t_v.x = t_v.z = t_val * 0.5f;
            t_Foot.localScale += t_v;
            t_Leg.localScale += t_v;
            t_LinkParts.localScale += t_v;
            t_Chassis.localScale += t_v;
            t_VertBeam.localScale += t_v;
            t_LoadingDock.GetChild(0).localScale += t_v;


            // The vector is reused as a z-only step for the front/back pair.
            t_v.x = 0;
            t_F_interface.localPosition += t_v;
            t_B_interface.localPosition -= t_v;


            // The step moves to x for the left/right pair and stays x-only for the dock children
            // below.
            t_v.x = t_v.z;
            t_v.z = 0;
            t_R_interface.localPosition += t_v;
            t_L_interface.localPosition -= t_v;


            //滚筒非等比扩容，类似皮筋效果
            Vector3 t_v1 = Vector3.zero;
            // The margin scales with the already widened link parts. For example, length 2 and
            // link x scale 1 give a margin of 0.25, a roller span of 1.5 and 7 rollers (1.5/0.2
            // truncated), starting at z -0.75.
            t_val = t_LinkParts.localScale.x * t_RollerBeamEdge;
            float t_roleLength = t_newLength - t_val * 2;
            int t_RollerNum = (int)(t_roleLength / t_RollerPadding);
            t_v1.z = -t_roleLength * 0.5f;
            UpdateTheRollerNum(t_RollerNum, t_v1);

            t_v1.y = t_RollerRoot.localPosition.y;

            // End pieces sit half a margin outside the roller span: in that example, child 2 lands
            // at -0.875 and child 1 at 0.875.
            t_v1.z -= t_val * 0.5f;
            t_LoadingDock.GetChild(2).localPosition = t_v1;

            t_v1.z += t_val + t_roleLength;
            t_LoadingDock.GetChild(1).localPosition = t_v1;


            // Every dock child after the first widens on x only; the first already received both x
            // and z above.
            for (int i = 1; i < t_LoadingDock.childCount; i++)
            {
                t_LoadingDock.GetChild(i).localScale += t_v;
            }

            _sizeOfBeforeEdit.x = _sizeOfBeforeEdit.z = t_newLength;

            // The collider keeps its height and takes the new footprint.
            t_v1 = t_boxCollider.size;
            t_v1.x = _sizeOfBeforeEdit.x;
            t_v1.z = _sizeOfBeforeEdit.z;
            t_boxCollider.size = t_v1;
            return true;
        }

        /// <summary>
        /// Places t_RollerNum rollers at start + (i + 0.5) * spacing along local forward, taking
        /// extra copies of the first roller from the pool or pushing surplus ones back.
        /// </summary>
        private void UpdateTheRollerNum(int t_RollerNum, Vector3 t_rollerStartPos)
        {
            Transform t_item;
            int i;
            Transform t_newRoller;


            if (t_RollerRoot.childCount < t_RollerNum)
            {
                // Growing needs at least one existing roller to copy.
                t_item = t_RollerRoot.GetChild(0);

                for (i = 0; i < t_RollerRoot.childCount; i++)
                {
                    t_RollerRoot.GetChild(i).localPosition = t_rollerStartPos + (i + 0.5f) * t_RollerPadding * Vector3.forward;
                }

                for (; i < t_RollerNum; i++)
                {
                    t_newRoller = Singleton<PoolsManager>.Instance.GetObjByInstantiate(t_item.name, t_item, t_RollerRoot);
                    t_newRoller.localPosition = t_rollerStartPos + (i + 0.5f) * t_RollerPadding * Vector3.forward;
                    // Each new roller is registered with the transform component as an added
                    // child.
                    _selfTransC.Call_AddTheNewChildObj(t_newRoller);
                }
            }
            else
            {
                for (i = 0; i < t_RollerNum; i++)
                {
                    t_RollerRoot.GetChild(i).localPosition = t_rollerStartPos + (i + 0.5f) * t_RollerPadding * Vector3.forward;
                }
                // Walks down from the last index and never removes index 0, so one roller always
                // remains as the template for later growth.
                for (i = t_RollerRoot.childCount - 1; i >= Mathf.Max(t_RollerNum, 1); i--)
                {
                    Singleton<PoolsManager>.Instance.PushObj(t_RollerRoot.GetChild(i));
                }
            }
        }

        protected virtual void AddChangeHeightPart_Top()
        {
            _height_Top_Objs.Add(t_interfaceRoot);
            _height_Top_Objs.Add(t_LinkParts);
            _height_Top_Objs.Add(t_Chassis);
            _height_Top_Objs.Add(t_LoadingDock);
        }

        protected virtual void AddChangeHeightPart_Middle()
        {
            _height_Middle_Objs.Add(t_Leg);
        }

        protected virtual void AddChangeHeightPart_Botton()
        {
            _height_Botton_Objs.Add(t_Foot);
        }


        protected virtual bool ChangeHeight(float t_newHeight)
        {
            float t_val = t_newHeight - _sizeOfBeforeEdit.y;
            if (Mathf.Abs(t_val) < 0.01f)
            {
                return false;
            }

            int i = 0;
            Transform t_Trans_model = _selfTransC.Owner.ModelTrans;
            // Top parts rise by half the change and bottom parts sink by half, in local space.
            Vector3 t_Vec_offestPos = Vector3.up * (t_val * 0.5f);

            for (i = 0; i < _height_Top_Objs.Count; i++)
            {
                _height_Top_Objs[i].localPosition += t_Vec_offestPos;
            }
            for (i = 0; i < _height_Botton_Objs.Count; i++)
            {
                _height_Botton_Objs[i].localPosition -= t_Vec_offestPos;
            }

            // The whole model is lifted by half the change along its own up axis, which offsets
            // the bottom parts' sink; for example, +0.4 moves the top +0.2, the foot -0.2 and the
            // model +0.2.
            t_Vec_offestPos = t_Trans_model.up * (t_val * 0.5f);
            _selfTransC.SetTheModelsPos(_selfTransC.GetTheModelsPos() + t_Vec_offestPos);

            // Leg y scale grows by the change divided by the default leg height; for example, 0.4
            // / 1 adds 0.4.
            t_val /= _defaultHighOfLeg;
            t_Vec_offestPos = Vector3.zero;
            t_Vec_offestPos.y = t_val;
            for (i = 0; i < _height_Middle_Objs.Count; i++)
            {
                _height_Middle_Objs[i].localScale += t_Vec_offestPos;
            }

            _sizeOfBeforeEdit.y = t_newHeight;
            return true;
        }






    }
}
