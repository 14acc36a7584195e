using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;


namespace ECS.DeformationFuncs
{
    /// <summary>
    /// This reuses the lift dock lookups of the base transfer class and adds a third chain in the
    /// middle.
    /// </summary>
    public class ThreeChainTransferMachine_Def : DoubleChainTransferMachine_Def
    {
        /////前后中上 边边
        protected Transform t_F_C_VertBeamEdge;
        /// <summary>
        /// The front and rear end pieces move half the length change with their end, while the
        /// centre frame and chain stretch.
        /// </summary>
        protected Transform t_R_C_VertBeamEdge;
        /// <summary>中上 竖梁</summary>
        protected Transform t_C_VertBeam;
        /// <summary>中心链条</summary>
        protected Transform t_C_Chain;
        /// <summary>
        /// Capacities are only starting sizes; lists grow if more parts are added.
        /// </summary>
        protected override void InitializedThePartList()
        {
            //前 : 横横P 横横 竖 横 
            _length_Front_Objs = new List<Transform>(8);
            //中 : 横横P 横横 横横 横横
            _length_Middle_Objs = new List<Transform>(8);
            //后
            _length_Rear_Objs = new List<Transform>(8);

            //左 : 竖竖 竖竖 横横 横横
            _width_Left_Objs = new List<Transform>(8);
            //中 : --
            _width_Middle_Objs = new List<Transform>(2);
            //右 : 竖竖 竖竖 横横 横横
            _width_Right_Objs = new List<Transform>(8);

            //上 :链条 竖竖虚横 横横虚横 横横虚横       注：最左最右2个为端头延申
            _height_Top_Objs = new List<Transform>(5);
            //中 : 横横虚横  横横虚横
            _height_Middle_Objs = new List<Transform>(4);
            //下 : 横横虚横  横横虚横
            _height_Botton_Objs = new List<Transform>(4);
        }

        protected override void GetTheModelParts(Transform t_transformRoot)
        {
            // The base call must run first because it sets t_liftDock, which the lookups below
            // search.
            base.GetTheModelParts(t_transformRoot);

            //特殊获取边上的
            t_C_VertBeam = t_liftDock.Find("链条架中间003");

            t_F_C_VertBeamEdge = t_liftDock.Find("链条架端头005");
            t_R_C_VertBeamEdge = t_liftDock.Find("链条架端头006");

            t_C_Chain = t_liftDock.Find("链条03");
            // The centre chain shares the left chain's own material copy, as the right chain does.
            t_C_Chain.GetComponent<MeshRenderer>().sharedMaterial = t_ChainMeshR.material;
        }
       /// <summary>
       /// The chain material is shared, so its tiling is put back to 1 by 1 before the base resets
       /// the rest, or other machines using it keep the stretched tiling.
       /// </summary>
       public override void OnResetTheDeformationToDefault()
        {
            var t_defaultScale = Vector2.one;
            t_ChainMeshR?.sharedMaterial.SetTextureScale("_MainTex", t_defaultScale);
            base.OnResetTheDeformationToDefault();
        }
        protected override void AddChangeLengthPart_Front()
        {
            base.AddChangeLengthPart_Front();
            AddObjToList(_length_Front_Objs, t_F_C_VertBeamEdge);
        }

        protected override void AddChangeLengthPart_Middle()
        {
            base.AddChangeLengthPart_Middle();
            AddObjToList(_length_Middle_Objs, t_C_VertBeam);
            // The centre chain is scaled in z like the centre frame, so on length edits it
            // stretches instead of moving.
            AddObjToList(_length_Middle_Objs, t_C_Chain);
        }

        protected override void AddChangeLengthPart_Rear()
        {
            base.AddChangeLengthPart_Rear();
            AddObjToList(_length_Rear_Objs, t_R_C_VertBeamEdge);
        }
    }
}
