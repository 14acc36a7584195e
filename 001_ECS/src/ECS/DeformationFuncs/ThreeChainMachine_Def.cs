using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;


namespace ECS.DeformationFuncs
{
    //双链条装置
    public class ThreeChainMachine_Def : DoubleChainMachine2_Def
    {

        /////前后中上 边边
        protected Transform t_F_C_VertBeamEdge;
        /// <summary>
        /// Each corner edge goes in both the length list of its end and the top height list, so it
        /// moves with length and height edits but never with width.
        /// </summary>
        protected Transform t_R_C_VertBeamEdge;
        /// <summary>中上 竖梁</summary>
        protected Transform t_C_VertBeam;
        /// <summary>中心链条</summary>
        protected Transform t_C_Chain;

        /// <summary>
        /// The front and rear centre bars move with their end on length edits, are scaled on width
        /// edits and rise with the top on height edits.
        /// </summary>
        protected Transform t_F_TT_HorBar;
        protected Transform t_R_TT_HorBar;
        /// <summary>
        /// Capacities are only starting sizes; a list can grow past them when more parts are added.
        /// </summary>
        protected override void InitializedThePartList()
        {
            //前 : 横 横 竖 斜 斜 横 横 /  横横P  横 横 横 竖 斜 斜 横 横 横 
            _length_Front_Objs = new List<Transform>(11);
            //中 : 横 横 横 横 竖
            _length_Middle_Objs = new List<Transform>(5);
            //后
            _length_Rear_Objs = new List<Transform>(11);

            //左 : 竖 竖 竖 竖 短竖 短竖 横 横
            _width_Left_Objs = new List<Transform>(8);
            //中 : 横横横横横横
            _width_Middle_Objs = new List<Transform>(6);
            //右 : 竖 竖 竖 竖 短竖 短竖 横 横
            _width_Right_Objs = new List<Transform>(8);

            //上 : 横横P 横横 横横 横横 横横 横横
            _height_Top_Objs = new List<Transform>(17);
            //中 : 竖 竖 竖 竖 
            _height_Middle_Objs = new List<Transform>(4);
            //下 : 横横横 横横横
            _height_Botton_Objs = new List<Transform>(6);
        }

        protected override void GetTheModelParts(Transform t_transformRoot)
        {
            // The base call must run first so the shared legs, feet and beams are found before the
            // centre parts are looked up.
            base.GetTheModelParts(t_transformRoot);

            //特殊获取边上的
            t_C_VertBeam = t_transformRoot.Find("中上竖梁");
            // The centre chain is searched under the centre beam, so if the beam is missing this
            // line throws.
            t_C_Chain = t_C_VertBeam.Find("中链条");

            t_F_C_VertBeamEdge = t_transformRoot.Find("前中上角");
            t_R_C_VertBeamEdge = t_transformRoot.Find("后中上角");

            t_F_TT_HorBar = t_transformRoot.Find("前中横梁");
            t_R_TT_HorBar = t_transformRoot.Find("后中横梁");
        }

        /// <summary>
        /// Overrides call the base first, so the shared parts keep their place at the head of each
        /// list.
        /// </summary>
        protected override void AddChangeLengthPart_Front()
        {
            base.AddChangeLengthPart_Front();
            AddObjToList(_length_Front_Objs, t_F_C_VertBeamEdge);
            AddObjToList(_length_Front_Objs, t_F_TT_HorBar);
        }

        protected override void AddChangeLengthPart_Middle()
        {
            base.AddChangeLengthPart_Middle();
            // The centre beam is scaled along z with the two side beams, so it stretches with
            // length like them.
            AddObjToList(_length_Middle_Objs, t_C_VertBeam);
        }

        protected override void AddChangeLengthPart_Rear()
        {
            base.AddChangeLengthPart_Rear();
            AddObjToList(_length_Rear_Objs, t_R_C_VertBeamEdge);
            AddObjToList(_length_Rear_Objs, t_R_TT_HorBar);
        }

        protected override void AddChangeWidthPart_Middle()
        {
            base.AddChangeWidthPart_Middle();
            // Adding the centre bars to the width middle list makes them scale in x with the top
            // bars on width edits.
            AddObjToList(_width_Middle_Objs, t_F_TT_HorBar);
            AddObjToList(_width_Middle_Objs, t_R_TT_HorBar);
        }

        protected override void AddChangeHeightPart_Top()
        {
            base.AddChangeHeightPart_Top();
            AddObjToList(_height_Top_Objs, t_F_C_VertBeamEdge);
            AddObjToList(_height_Top_Objs, t_C_VertBeam);
            AddObjToList(_height_Top_Objs, t_R_C_VertBeamEdge);
            AddObjToList(_height_Top_Objs, t_F_TT_HorBar);
            AddObjToList(_height_Top_Objs, t_R_TT_HorBar);
        }

    }
}
