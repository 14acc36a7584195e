/*
 * Resizes a ground lifting machine whose loading dock carries a row of rollers. The roller root is
 * found under the loading dock after the base part lookup. On each length change, rollers are laid
 * out, added or pooled at 0.16 spacing before the base changes the rest of the model. The rollers
 * are updated even when the base reports no change, because the roller step runs first and the
 * base result is returned unchanged. The roller root is also added as a middle-width part.
 */
using System.Collections.Generic;
using UnityEngine;
namespace ECS.DeformationFuncs
{
    /// <summary>
    /// 滚筒举升机
    /// </summary>
    public class RollerGroundLifting_Def : GroundLiftingMachine_Def
    {
        /// <summary>
        /// Found under t_LoadingDock. Its first child is the template for added rollers.
        /// </summary>
        protected Transform t_LoadingDock_RollerRoot;
        protected float t_RollerPadding;

        public override void OnInitializedThisEntity(Entity t_entity)
        {
            base.OnInitializedThisEntity(t_entity);
            // Spacing between roller centres along z.
            t_RollerPadding = 0.16f;
        }

        /// <summary>
        /// 添加变换部件
        /// </summary>
        protected override void InitializedThePartList()
        {
            _length_Front_Objs = new List<Transform>(9);
            _length_Middle_Objs = new List<Transform>(8);
            _length_Rear_Objs = new List<Transform>(9);
            _width_Left_Objs = new List<Transform>(13);
            _width_Middle_Objs = new List<Transform>(1);
            _width_Right_Objs = new List<Transform>(13);
            _height_Top_Objs = new List<Transform>(8);
            _height_Middle_Objs = new List<Transform>(6);
            _height_Botton_Objs = new List<Transform>(6);
        }

        /// <summary>
        /// 获取模型部件
        /// </summary>
        protected override void GetTheModelParts()
        {
            base.GetTheModelParts();
            t_LoadingDock_RollerRoot = t_LoadingDock.Find("滚筒");
        }

        /// <summary>
        /// 改变长度
        /// </summary>
        /// <param name="t_newLength"></param>
        protected override bool ChangeLength(float t_newLength)
        {
            // The count is truncated. Length 1.2 gives 7.5, so 7 rollers, and with a start z of
            // -0.6 the centres run from -0.52 to 0.44.
            int t_RollerNum = (int)(t_newLength / t_RollerPadding);
            Vector3 t_rollerStartPos = Vector3.zero;
            t_rollerStartPos.z = -(t_newLength * 0.5f);
            UpdateTheRollerNum(t_RollerNum, t_rollerStartPos);

            return base.ChangeLength(t_newLength);
        }

        private void UpdateTheRollerNum(int t_RollerNum, Vector3 t_rollerStartPos)
        {
            if (t_LoadingDock_RollerRoot.childCount < t_RollerNum)
            {
                // New rollers copy this child, so the root must have at least one child.
                Transform item = t_LoadingDock_RollerRoot.GetChild(0);
                int t_index = t_LoadingDock_RollerRoot.childCount - 1;
                //改变滚筒位置
                for (t_index = 0; t_index < t_LoadingDock_RollerRoot.childCount; t_index++)
                {
                    t_LoadingDock_RollerRoot.GetChild(t_index).localPosition = t_rollerStartPos + (t_index + 0.5f) * t_RollerPadding * Vector3.forward;
                }
                //实例化滚筒
                for (; t_index < t_RollerNum; t_index++)
                {
                    Transform t_instantiate = Singleton<PoolsManager>.Instance.GetObjByInstantiate(item.name, item, t_LoadingDock_RollerRoot);
                    t_instantiate.localPosition = t_rollerStartPos + (t_index + 0.5f) * t_RollerPadding * Vector3.forward;
                    _selfTransC.Call_AddTheNewChildObj(t_instantiate);
                }
            }
            else
            {
                //改变滚筒位置
                for (int t_index = 0; t_index < t_RollerNum; t_index++)
                {
                    t_LoadingDock_RollerRoot.GetChild(t_index).localPosition = t_rollerStartPos + (t_index + 0.5f) * t_RollerPadding * Vector3.forward;
                }
                //回收过多的滚筒
                for (int t_index = t_LoadingDock_RollerRoot.childCount - 1; t_index >= Mathf.Max(t_RollerNum, 1); t_index--)
                {
                    // Surplus rollers are pooled from the last child down, stopping at index 1, so
                    // one roller remains as the template.
                    Singleton<PoolsManager>.Instance.PushObj(t_LoadingDock_RollerRoot.GetChild(t_index));
                }
            }
        }

        protected override void AddChangeWidthPart_Middle()
        {
            base.AddChangeWidthPart_Middle();
            // The roller root follows width changes as one middle part, added after the base
            // parts.
            _width_Middle_Objs.Add(t_LoadingDock_RollerRoot);
        }
    }
}
