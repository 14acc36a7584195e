/*
 * Deforms a roller transfer unit whose lift dock carries a row of rollers, and rebuilds that row
 * whenever the length changes. GetTheModelParts resolves legs, feet, chassis and dock parts by
 * name. The Add* overrides do not call base, so each group holds only what is listed here.
 * ChangeLength and ChangeWidth defer to the base first and, only when it reports a change, resize
 * the dock's BoxCollider. ChangeLength also computes how many rollers fit and passes that count to
 * UpdateTheRollerNum, which repositions, instantiates or pools children of the roller root.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ECS.DeformationFuncs
{
    /// <summary>
    /// 滚筒线体
    /// </summary>
    public class RollerTransferMachine_Def : LinesModelDeformation
    {
        protected Transform t_liftDock;
        protected Transform t_SumTransRoot;
        protected Transform t_LiftBody;      //升降装置主体
        /// <summary>
        /// 底座
        /// </summary>
        protected Transform t_Chassis;                
        protected Transform t_SupportBars;      //连接用杆子
        protected Transform t_RollerRoot;
        /// <summary>
        /// Centre-to-centre spacing of the rollers along the length, set after the entity is
        /// initialised.
        /// </summary>
        protected float t_RollerPadding;
        public override void OnInitializedThisEntity(Entity t_entity)
        {
            base.OnInitializedThisEntity(t_entity);
            t_RollerPadding = 0.160f;
        }

        protected override void InitializedThePartList()
        {
            _length_Front_Objs = new List<Transform>(5);
            _length_Middle_Objs = new List<Transform>(4);
            _length_Rear_Objs = new List<Transform>(5);
            _width_Left_Objs = new List<Transform>(5);
            _width_Middle_Objs = new List<Transform>(3);
            _width_Right_Objs = new List<Transform>(5);
            _height_Top_Objs = new List<Transform>(3);
            _height_Middle_Objs = new List<Transform>(1);
            _height_Botton_Objs = new List<Transform>(11);
        }
        protected override void GetTheModelParts(Transform t_transformRoot)
        {
            base.GetTheModelParts(t_transformRoot);
            t_F_L_Foot = t_transformRoot.Find("支架垫片01");
            t_F_R_Foot = t_transformRoot.Find("支架垫片02");
            t_R_L_Foot = t_transformRoot.Find("支架垫片03");
            t_R_R_Foot = t_transformRoot.Find("支架垫片04");
            t_F_L_Leg = t_transformRoot.Find("支架01");
            t_F_R_Leg = t_transformRoot.Find("支架02");
            t_R_L_Leg = t_transformRoot.Find("支架03");
            t_R_R_Leg = t_transformRoot.Find("支架04");
            t_SupportBars = t_transformRoot.Find("底座链接件");
            t_Chassis = t_transformRoot.Find("底座");
            t_liftDock = t_transformRoot.Find("载货台");
            // The roller root, the lift body and both roller frames are looked up under the lift
            // dock, so the dock must exist before these lookups run.
            t_RollerRoot = t_liftDock.Find("滚筒");
            t_LiftBody = t_liftDock.Find("主体");
            t_L_VertBeam = t_liftDock.Find("滚筒架01");
            t_R_VertBeam = t_liftDock.Find("滚筒架02");
        }
        /// <summary>
        /// No base call here or in the other Add* overrides, so each group contains exactly the
        /// parts added in this class.
        /// </summary>
        protected override void AddChangeLengthPart_Front()
        {
            AddObjToList(_length_Front_Objs, t_F_L_Leg);
            AddObjToList(_length_Front_Objs, t_F_R_Leg);
            AddObjToList(_length_Front_Objs, t_F_L_Foot);
            AddObjToList(_length_Front_Objs, t_F_R_Foot);
            AddObjToList(_length_Front_Objs, t_F_Interface);
        }
        protected override void AddChangeLengthPart_Middle()
        {
            AddObjToList(_length_Middle_Objs, t_L_VertBeam);
            AddObjToList(_length_Middle_Objs, t_R_VertBeam);
            AddObjToList(_length_Middle_Objs, t_LiftBody);
            AddObjToList(_length_Middle_Objs, t_Chassis);
        }
        protected override void AddChangeLengthPart_Rear()
        {
            AddObjToList(_length_Rear_Objs, t_R_L_Leg);
            AddObjToList(_length_Rear_Objs, t_R_R_Leg);
            AddObjToList(_length_Rear_Objs, t_R_L_Foot);
            AddObjToList(_length_Rear_Objs, t_R_R_Foot);
            AddObjToList(_length_Rear_Objs, t_R_Interface);
        }
        protected override bool ChangeLength(float t_newLength)
        {
            if (!base.ChangeLength(t_newLength))
                return false;
            // The dock must carry a BoxCollider. Only its z size changes, so the other axes keep
            // their values.
            BoxCollider t_col = t_liftDock.GetComponent<BoxCollider>();
            Vector3 t_size = t_col.size;
            t_size.z = t_newLength;
            t_col.size = t_size;
            // Truncating division: a length of 1.0 gives (int)6.25 = 6 rollers.
            int rollerNum = (int)(t_newLength / t_RollerPadding);
            // Roller slots start at the rear edge; for a length of 1.0 this is z = -0.5.
            t_size = Vector3.back * (t_newLength * 0.5f);
            UpdateTheRollerNum(rollerNum, t_size);
            return true;
        }
        private void UpdateTheRollerNum(int t_RollerNum, Vector3 t_rollerStartPos)
        {
            if (t_RollerRoot.childCount < t_RollerNum)
            {
                //生成更多的滚筒物件
                Transform t_rollerTemplate = t_RollerRoot.GetChild(0);
                int childIndex = 0;
                while (childIndex < t_RollerRoot.childCount)
                {
                    // Roller i sits at the middle of slot i: with a start of -0.5 and spacing
                    // 0.16, roller 0 is at z = -0.42 and roller 5 at z = 0.38.
                    t_RollerRoot.GetChild(childIndex).localPosition = t_rollerStartPos + (childIndex + 0.5f) * t_RollerPadding * Vector3.forward;
                    childIndex++;
                }
                while (childIndex < t_RollerNum)
                {
                    // New rollers are made from the template by name through the pool. They are
                    // then registered with the transform component so they are tracked as part of
                    // this entity.
                    Transform newRoller = PoolsManager.Instance.GetObjByInstantiate(t_rollerTemplate.name, t_rollerTemplate, t_RollerRoot);
                    newRoller.localPosition = t_rollerStartPos + (childIndex + 0.5f) * t_RollerPadding * Vector3.forward;
                    _selfTransC.Call_AddTheNewChildObj(newRoller);
                    childIndex++;
                }
            }
            else
            {
                //需要少一点物件
                int childIndex = 0;
                // This branch also runs when the count is unchanged; every roller is then
                // repositioned and none is returned.
                while (childIndex < t_RollerNum)
                {
                    t_RollerRoot.GetChild(childIndex).localPosition = t_rollerStartPos + (childIndex + 0.5f) * t_RollerPadding * Vector3.forward;
                    childIndex++;
                }
                childIndex = t_RollerRoot.childCount - 1;
                // Stops at index 1 even for a count of 0, which keeps child 0 as the template for
                // later growth. In that case child 0 is not repositioned.
                while (childIndex >= Mathf.Max(t_RollerNum, 1))
                {
                    PoolsManager.Instance.PushObj(t_RollerRoot.GetChild(childIndex));
                    childIndex--;
                }
            }
        }

        protected override void AddChangeWidthPart_Left()
        {
            AddObjToList(_width_Left_Objs, t_F_L_Leg);
            AddObjToList(_width_Left_Objs, t_R_L_Leg);
            AddObjToList(_width_Left_Objs, t_F_L_Foot);
            AddObjToList(_width_Left_Objs, t_R_L_Foot);
            AddObjToList(_width_Left_Objs, t_L_VertBeam);
        }
        protected override void AddChangeWidthPart_Middle()
        {
            AddObjToList(_width_Middle_Objs, t_Chassis);
            AddObjToList(_width_Middle_Objs, t_LiftBody);
            AddObjToList(_width_Middle_Objs, t_RollerRoot);
        }
        protected override void AddChangeWidthPart_Right()
        {
            AddObjToList(_width_Right_Objs, t_F_R_Leg);
            AddObjToList(_width_Right_Objs, t_R_R_Leg);
            AddObjToList(_width_Right_Objs, t_F_R_Foot);
            AddObjToList(_width_Right_Objs, t_R_R_Foot);
            AddObjToList(_width_Right_Objs, t_R_VertBeam);
        }
        protected override bool ChangeWidth(float t_newWidth)
        {
            if (!base.ChangeWidth(t_newWidth))
                return false;
            // Width changes only the collider here. The roller count depends on length alone, and
            // the roller root sits in the middle width group.
            BoxCollider t_col = t_liftDock.GetComponent<BoxCollider>();
            Vector3 t_size = t_col.size;
            t_size.x = t_newWidth;
            t_col.size = t_size;
            return true;
        }
        protected override void AddChangeHeightPart_Top()
        {
            // The whole lift dock moves with the top group, carrying its rollers and frames. The
            // lift body appears in both the middle and bottom height groups.
            AddObjToList(_height_Top_Objs, t_liftDock);
            AddObjToList(_height_Top_Objs, t_InterfaceRoot);
            AddObjToList(_height_Top_Objs, t_SumTransRoot);
        }
        protected override void AddChangeHeightPart_Middle()
        {
            AddObjToList(_height_Middle_Objs, t_LiftBody);
        }
        protected override void AddChangeHeightPart_Botton()
        {
            AddObjToList(_height_Botton_Objs, t_F_L_Foot);
            AddObjToList(_height_Botton_Objs, t_F_R_Foot);
            AddObjToList(_height_Botton_Objs, t_R_L_Foot);
            AddObjToList(_height_Botton_Objs, t_R_R_Foot);
            AddObjToList(_height_Botton_Objs, t_F_L_Leg);
            AddObjToList(_height_Botton_Objs, t_F_R_Leg);
            AddObjToList(_height_Botton_Objs, t_R_L_Leg);
            AddObjToList(_height_Botton_Objs, t_R_R_Leg);
            AddObjToList(_height_Botton_Objs, t_Chassis);
            AddObjToList(_height_Botton_Objs, t_SupportBars);
            AddObjToList(_height_Botton_Objs, t_LiftBody);
        }
    }
}
