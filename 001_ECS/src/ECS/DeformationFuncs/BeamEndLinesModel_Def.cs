/*
 * Extends the line-model deformation with four corner end pieces on top of the vertical beams,
 * found by child name under the model root. The length lists are rebuilt here without calling the
 * base. Front and rear each take the legs, feet, top bar, two corner pieces and interface, eight
 * parts in all, and the middle takes the two vertical beams. The width and height lists keep the
 * base parts and add the matching corner pieces, so the corners move with length, width and
 * top-height changes. The corner fields are null until GetTheModelParts has run, and the Add
 * overrides read them.
 */
using System.Collections.Generic;
using UnityEngine;
namespace ECS.DeformationFuncs
{
    public class BeamEndLinesModel_Def : LinesModelDeformation
    {
        #region 模型变量
        /// <summary>
        /// Each corner appears in one length list, one width list and the top-height list.
        /// </summary>
        protected Transform t_F_L_VertBeamEdge; // 前左垂直梁端头
        protected Transform t_F_R_VertBeamEdge; // 前右垂直梁端头
        protected Transform t_R_L_VertBeamEdge; // 后左垂直梁端头
        protected Transform t_R_R_VertBeamEdge; // 后右垂直梁端头
        #endregion

        /// <summary>
        /// 添加变换部件
        /// </summary>
        protected override void InitializedThePartList()
        {
            // The front and rear capacities of 8 and the middle capacity of 2 match exactly the
            // parts added by the length overrides below.
            _length_Front_Objs = new List<Transform>(8);
            _length_Middle_Objs = new List<Transform>(2);
            _length_Rear_Objs = new List<Transform>(8);
            _width_Left_Objs = new List<Transform>(7);
            _width_Middle_Objs = new List<Transform>(2);
            _width_Right_Objs = new List<Transform>(7);
            _height_Top_Objs = new List<Transform>(10);
            _height_Middle_Objs = new List<Transform>(4);
            _height_Botton_Objs = new List<Transform>(4);
        }

        /// <summary>
        /// 获取模型部件
        /// </summary>
        protected override void GetTheModelParts(Transform t_transformRoot)
        {
            // Base parts are looked up first. The corner pieces are then found by direct child
            // name, and any piece that is not found stays null.
            base.GetTheModelParts(t_transformRoot);
            // 查找模型中的各个部件
            t_F_L_VertBeamEdge = t_transformRoot.Find("前左上角");
            t_F_R_VertBeamEdge = t_transformRoot.Find("前右上角");
            t_R_L_VertBeamEdge = t_transformRoot.Find("后左上角");
            t_R_R_VertBeamEdge = t_transformRoot.Find("后右上角");
        }
        #region 修改部件
        /// <summary>
        /// 变换长度_前面
        /// </summary>
        protected override void AddChangeLengthPart_Front()
        {
            // There is no base call here, so this list holds only these eight parts; the base
            // front parts are replaced rather than extended.
            AddObjToList(_length_Front_Objs, t_F_L_Leg);
            AddObjToList(_length_Front_Objs, t_F_R_Leg);
            AddObjToList(_length_Front_Objs, t_F_L_Foot);
            AddObjToList(_length_Front_Objs, t_F_R_Foot);
            AddObjToList(_length_Front_Objs, t_F_T_HorBar);
            AddObjToList(_length_Front_Objs, t_F_L_VertBeamEdge);
            AddObjToList(_length_Front_Objs, t_F_R_VertBeamEdge);
            AddObjToList(_length_Front_Objs, t_F_Interface);
        }
        /// <summary>
        /// 变换长度中间
        /// </summary>
        protected override void AddChangeLengthPart_Middle()
        {
            // Only the two vertical beams change with the middle of the length.
            AddObjToList(_length_Middle_Objs, t_L_VertBeam);
            AddObjToList(_length_Middle_Objs, t_R_VertBeam);
        }

        /// <summary>
        /// 变换长度_後面
        /// </summary>
        protected override void AddChangeLengthPart_Rear()
        {
            AddObjToList(_length_Rear_Objs, t_R_L_Leg);
            AddObjToList(_length_Rear_Objs, t_R_R_Leg);
            AddObjToList(_length_Rear_Objs, t_R_L_Foot);
            AddObjToList(_length_Rear_Objs, t_R_R_Foot);
            AddObjToList(_length_Rear_Objs, t_R_T_HorBar);
            AddObjToList(_length_Rear_Objs, t_R_L_VertBeamEdge);
            AddObjToList(_length_Rear_Objs, t_R_R_VertBeamEdge);
            AddObjToList(_length_Rear_Objs, t_R_Interface);
        }

        /// <summary>
        /// 变换宽度左边
        /// </summary>
        protected override void AddChangeWidthPart_Left()
        {
            // The left corners join the base left-width parts, so they shift with the left side.
            base.AddChangeWidthPart_Left();
            AddObjToList(_width_Left_Objs, t_F_L_VertBeamEdge);
            AddObjToList(_width_Left_Objs, t_R_L_VertBeamEdge);
        }
        
        /// <summary>
        /// 变换宽度右边
        /// </summary>
        protected override void AddChangeWidthPart_Right()
        {
            // The right corners join the base right-width parts, so they shift with the right
            // side.
            base.AddChangeWidthPart_Right();
            AddObjToList(_width_Right_Objs, t_F_R_VertBeamEdge);
            AddObjToList(_width_Right_Objs, t_R_R_VertBeamEdge);
        }

        /// <summary>
        /// 变换高度顶部
        /// </summary>
        protected override void AddChangeHeightPart_Top()
        {
            // All four corners sit on top, so they follow height changes together with the top
            // parts.
            base.AddChangeHeightPart_Top();
            AddObjToList(_height_Top_Objs, t_F_L_VertBeamEdge);
            AddObjToList(_height_Top_Objs, t_F_R_VertBeamEdge);
            AddObjToList(_height_Top_Objs, t_R_L_VertBeamEdge);
            AddObjToList(_height_Top_Objs, t_R_R_VertBeamEdge);
        }
        #endregion
    }
}
