/*
 * Adds the front and rear lower horizontal bars, the root children "前下横梁" and "后下横梁", to the
 * double-chain deformation. It keeps the chain material tiling from DoubleChainMachine1_Def. Each
 * bar moves with its end on length changes, scales with the middle on width changes, and moves
 * down with the feet on height changes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ECS.DeformationFuncs
{
    /// <summary>
    /// 双链板组合机 的长度变形：变外形的部分
    /// </summary>
    public class DoubleChainMachine2_Def : DoubleChainMachine1_Def
    {
        protected Transform t_F_B_HorBar;
        protected Transform t_R_B_HorBar;

        /// <summary> 初始化部件列表
        /// LengthPart - 9 4 9   WidthPart - 8 4 8   HeightPart - 12 4 6
        /// </summary>
        protected override void InitializedThePartList()
        {
            // The larger capacities make room for the two bars on top of the inherited parts.
            _length_Front_Objs = new List<Transform>(9);
            _length_Middle_Objs = new List<Transform>(4);
            _length_Rear_Objs = new List<Transform>(9);

            _width_Left_Objs = new List<Transform>(8);
            _width_Middle_Objs = new List<Transform>(4);
            _width_Right_Objs = new List<Transform>(8);

            _height_Top_Objs = new List<Transform>(12);
            _height_Middle_Objs = new List<Transform>(4);
            _height_Botton_Objs = new List<Transform>(6);
        }
        /// <summary>
        /// 寻找模型的各个零件
        /// </summary>
        protected override void GetTheModelParts(Transform t_transformRoot)
        {
            base.GetTheModelParts(t_transformRoot);

            // Either field is null when its name is missing, and it is then passed to AddObjToList
            // as it is.
            t_F_B_HorBar = t_transformRoot.Find("前下横梁");
            t_R_B_HorBar = t_transformRoot.Find("后下横梁");
        }

        #region 长
        protected override void AddChangeLengthPart_Front()
        {
            base.AddChangeLengthPart_Front();
            // The front bar shifts by half the length offset along +z, together with the front
            // feet and interface.
            AddObjToList(_length_Front_Objs, t_F_B_HorBar);
        }
        protected override void AddChangeLengthPart_Rear()
        {
            base.AddChangeLengthPart_Rear();
            AddObjToList(_length_Rear_Objs, t_R_B_HorBar);
        }
        #endregion
        #region 宽
        protected override void AddChangeWidthPart_Middle()
        {
            base.AddChangeWidthPart_Middle();
            // Because the bars sit in the width middle list, they are scaled in x instead of moved
            // sideways.
            AddObjToList(_width_Middle_Objs, t_F_B_HorBar);
            AddObjToList(_width_Middle_Objs, t_R_B_HorBar);
        }
        #endregion
        #region 高
        protected override void AddChangeHeightPart_Botton()
        {
            base.AddChangeHeightPart_Botton();
            // Like the feet, the bars are pushed down by half of a height increase.
            AddObjToList(_height_Botton_Objs, t_F_B_HorBar);
            AddObjToList(_height_Botton_Objs, t_R_B_HorBar);
        }
        #endregion
    }
}
