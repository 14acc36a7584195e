using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;


namespace ECS.DeformationFuncs
{
    /// <summary>
    /// The weighing machine adds lower side beams and a display stand on the right side, which
    /// follow width and height edits.
    /// </summary>
    public class WeighingMeasuringMachine_Def : DoubleChainMachine2_Def
    {
        //左下 竖梁
        protected Transform t_L_B_VertBeam;
        protected Transform t_R_B_VertBeam;

        /// <summary>显示屏底座</summary>
        protected Transform t_PC_R_Foot;
        /// <summary>显示屏侧 着地腿</summary>
        protected Transform t_PC_R_Leg;
        /// <summary>显示屏侧 上边角 </summary>
        protected Transform t_PC_R_T_Edge;
        /// <summary>
        /// The right width list starts larger because the display foot, leg and top corner also
        /// move with the right side.
        /// </summary>
        protected override void InitializedThePartList()
        {
            //前 : 横 横 保护弧 横 横 竖 竖 横 横
            _length_Front_Objs = new List<Transform>(9);
            //中 : 横 横 横 横 竖 竖
            _length_Middle_Objs = new List<Transform>(6);
            //后
            _length_Rear_Objs = new List<Transform>(9);

            //左 : 竖 竖 竖 竖 虚竖 横 横 横 横
            _width_Left_Objs = new List<Transform>(9);
            //中 : --
            _width_Middle_Objs = new List<Transform>(4);
            //右 : 竖 竖 竖 竖 虚竖 横 横 横 横 横 横
            _width_Right_Objs = new List<Transform>(11);

            //上 : 横横 横P 横横 横P 横横 横横 横横 横横 横横 横横 虚横 虚横 虚横 
            _height_Top_Objs = new List<Transform>(13);
            //中 : 竖 竖 虚竖 虚竖 虚竖
            _height_Middle_Objs = new List<Transform>(5);
            //下 : 横横P 横横 横横P 横横P 横横横
            _height_Botton_Objs = new List<Transform>(9);
        }

        protected override void GetTheModelParts(Transform t_transformRoot)
        {
            // The base call runs first so the shared parts lead each list.
            base.GetTheModelParts(t_transformRoot);

            //特殊获取边上的
            t_L_B_VertBeam = t_transformRoot.Find("左下竖梁");
            t_R_B_VertBeam = t_transformRoot.Find("右下竖梁");

            t_PC_R_Foot = t_transformRoot.Find("显示器右脚");
            t_PC_R_Leg = t_transformRoot.Find("显示器右腿");
            t_PC_R_T_Edge = t_transformRoot.Find("显示器右上角");
        }


        protected override void AddChangeLengthPart_Middle()
        {
            base.AddChangeLengthPart_Middle();
            // The lower side beams are scaled along z with the upper ones, so they stretch with
            // length.
            AddObjToList(_length_Middle_Objs, t_L_B_VertBeam);
            AddObjToList(_length_Middle_Objs, t_R_B_VertBeam);
        }

        protected override void AddChangeWidthPart_Left()
        {
            base.AddChangeWidthPart_Left();
            AddObjToList(_width_Left_Objs, t_L_B_VertBeam);
        }

        protected override void AddChangeWidthPart_Right()
        {
            base.AddChangeWidthPart_Right();
            AddObjToList(_width_Right_Objs, t_R_B_VertBeam);
            // The display parts sit on the right only, so on width edits they move with the right
            // side and the left side has no match.
            AddObjToList(_width_Right_Objs, t_PC_R_Foot);
            AddObjToList(_width_Right_Objs, t_PC_R_Leg);
            AddObjToList(_width_Right_Objs, t_PC_R_T_Edge);
        }

        protected override void AddChangeHeightPart_Top()
        {
            base.AddChangeHeightPart_Top();
            // The display top corner rises with the top, the leg is scaled and the foot moves down
            // with the feet.
            AddObjToList(_height_Top_Objs, t_PC_R_T_Edge);
        }

        protected override void AddChangeHeightPart_Middle()
        {
            base.AddChangeHeightPart_Middle();
            AddObjToList(_height_Middle_Objs, t_PC_R_Leg);
        }

        protected override void AddChangeHeightPart_Botton()
        {
            base.AddChangeHeightPart_Botton();
            // The lower side beams move with the feet on height edits, not scaled like the legs.
            AddObjToList(_height_Botton_Objs, t_L_B_VertBeam);
            AddObjToList(_height_Botton_Objs, t_R_B_VertBeam);
            AddObjToList(_height_Botton_Objs, t_PC_R_Foot);
        }

    }
}
