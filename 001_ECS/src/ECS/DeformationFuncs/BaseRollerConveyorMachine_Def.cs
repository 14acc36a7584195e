/*
 * Resizes a roller conveyor model. On top of the shared line-model deformation, it keeps a row of
 * rollers spaced 0.16 apart along the model's length and sets the box collider's depth to match.
 * GetTheModelParts finds the roller root and the collider, and the length change reads both. When
 * the base length change reports a change, ChangeLength works out the new roller count and
 * repositions the existing rollers. It then pulls extra rollers from the pool or returns surplus
 * ones, and sets the collider depth. The roller root is also registered as a middle-width part and
 * a top-height part, so it follows those deformations as one piece.
 */
using System.Collections.Generic;
using UnityEngine;
namespace ECS.DeformationFuncs
{
    /// <summary>
    /// 类滚筒输送机
    /// </summary>
    public class BaseRollerConveyorMachine_Def : LinesModelDeformation
    {
        /// <summary>
        /// Parent of all roller transforms. Its first child is the template copied when more
        /// rollers are needed.
        /// </summary>
        protected Transform t_RollerRoot;
        protected BoxCollider t_BoxCollider;
        protected float t_RollerPadding;

        public override void OnInitializedThisEntity(Entity t_entity)
        {
            base.OnInitializedThisEntity(t_entity);
            // Spacing between roller centres along z, in the same units as the length passed to
            // ChangeLength.
            t_RollerPadding = 0.16f;
        }

        /// <summary>
        /// 添加变换部件
        /// </summary>
        protected override void InitializedThePartList()
        {
            // These capacities are only starting sizes, and a list grows if more parts are added.
            _length_Front_Objs = new List<Transform>(6);
            _length_Middle_Objs = new List<Transform>(2);
            _length_Rear_Objs = new List<Transform>(6);
            _width_Left_Objs = new List<Transform>(5);
            _width_Middle_Objs = new List<Transform>(3);
            _width_Right_Objs = new List<Transform>(5);
            _height_Top_Objs = new List<Transform>(7);
            _height_Middle_Objs = new List<Transform>(4);
            _height_Botton_Objs = new List<Transform>(4);
        }

        /// <summary>
        /// 获取模型部件
        /// </summary>
        protected override void GetTheModelParts(Transform t_transformRoot)
        {
            base.GetTheModelParts(t_transformRoot);
            t_RollerRoot = t_transformRoot.Find("滚筒");
            // The collider is taken from t_InterfaceRoot, not from the model root.
            t_BoxCollider = t_InterfaceRoot.GetComponent<BoxCollider>();
        }

        /// <summary>
        /// 改变长度
        /// </summary>
        /// <param name="t_newLength"></param>
        protected override bool ChangeLength(float t_newLength)
        {
            bool t_isChanged = base.ChangeLength(t_newLength);
            // When the base reports no change, the rollers and collider are left untouched and
            // false is passed on.
            if (!t_isChanged)
            {
                return false;
            }

            // The count is truncated. A length of 1.0 gives 1.0 / 0.16 = 6.25, so 6 rollers, and
            // any length under 0.16 gives 0.
            int t_RollerNum = (int)(t_newLength / t_RollerPadding);
            // Rollers are laid out from the rear end at -length/2, which keeps the row centred on
            // the model origin.
            Vector3 t_rollerStartPos = Vector3.back * (t_newLength * 0.5f);
            UpdateTheRollerNum(t_RollerNum, t_rollerStartPos);
            // Only the collider's z size changes; x and y keep their current values.
            Vector3 t_theCenter = t_BoxCollider.size;
            t_theCenter.z = t_newLength;
            t_BoxCollider.size = t_theCenter;
            return true;
        }

        /// <summary>
        /// Brings the roller root to t_RollerNum children and places roller i at start + (i + 0.5)
        /// * spacing along z. For length 1.0 (start z -0.5, 6 rollers), roller 0 sits at z -0.42
        /// and roller 5 at z 0.38.
        /// </summary>
        private void UpdateTheRollerNum(int t_RollerNum, Vector3 t_rollerStartPos)
        {
            if (t_RollerRoot.childCount < t_RollerNum)
            {
                // The first child is the template for every new roller, so the root must hold at
                // least one child.
                Transform item = t_RollerRoot.GetChild(0);
                int t_index = t_RollerRoot.childCount - 1;
                //改变滚筒位置
                for (t_index = 0; t_index < t_RollerRoot.childCount; t_index++)
                {
                    t_RollerRoot.GetChild(t_index).localPosition = t_rollerStartPos + (t_index + 0.5f) * t_RollerPadding * Vector3.forward;
                }
                //实例化滚筒
                for (; t_index < t_RollerNum; t_index++)
                {
                    Transform t_instantiate = Singleton<PoolsManager>.Instance.GetObjByInstantiate(item.name, item, t_RollerRoot);
                    t_instantiate.localPosition = t_rollerStartPos + (t_index + 0.5f) * t_RollerPadding * Vector3.forward;
                    // New rollers are registered with the transform component along with the rest
                    // of the model.
                    _selfTransC.Call_AddTheNewChildObj(t_instantiate);
                }
            }
            else
            {
                //改变滚筒位置
                for (int t_index = 0; t_index < t_RollerNum; t_index++)
                {
                    t_RollerRoot.GetChild(t_index).localPosition = t_rollerStartPos + (t_index + 0.5f) * t_RollerPadding * Vector3.forward;
                }
                //回收过多的滚筒
                for (int t_index = t_RollerRoot.childCount - 1; t_index >= Mathf.Max(t_RollerNum, 1); t_index--)
                {
                    // Rollers are returned from the last child down, stopping at index 1, so one
                    // roller remains as the template even when the count is zero.
                    Singleton<PoolsManager>.Instance.PushObj(t_RollerRoot.GetChild(t_index));
                }
            }
        }

        protected override void AddChangeWidthPart_Middle()
        {
            base.AddChangeWidthPart_Middle();
            // The whole roller root is added as a single middle-width part, so all rollers follow
            // width changes as a group.
            AddObjToList(_width_Middle_Objs, t_RollerRoot);
        }

        protected override void AddChangeHeightPart_Top()
        {
            base.AddChangeHeightPart_Top();
            // The roller root also joins the top-height parts, so the rollers move with the top.
            AddObjToList(_height_Top_Objs, t_RollerRoot);
        }
    }
}
