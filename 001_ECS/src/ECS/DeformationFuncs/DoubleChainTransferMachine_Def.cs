/*
 * Deforms a lift-and-transfer model whose lift dock, the child "载货台", carries the chain frame, the
 * chains and its own body. Every Add method is replaced without calling base, so each group holds
 * just the parts listed here. Legs, feet, frame ends and interfaces move with the ends. Chain
 * frame middles, chains, dock body and chassis scale along length; chassis and dock body scale
 * across width; legs scale for height. After the base accepts a length or width change, the dock's
 * BoxCollider takes the new size on that axis, and a length change also retiles both chains from
 * the left chain's scale.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 双链提升转运机 变形脚本
/// </summary>
namespace ECS.DeformationFuncs
{
    public class DoubleChainTransferMachine_Def : LinesModelDeformation
    {
        /// <summary>
        /// Moved as one unit in the height top group, so its children keep their places relative to
        /// it when the height changes.
        /// </summary>
        protected Transform t_liftDock;
        protected Transform t_ConveyingDir;
        protected Transform t_LiftBody;
        protected Transform t_Chassis;
        protected Transform t_SupportBars;

        protected Transform t_F_L_VertBeamEdge;
        protected Transform t_F_R_VertBeamEdge;
        protected Transform t_R_L_VertBeamEdge;
        protected Transform t_R_R_VertBeamEdge;
        protected Transform t_L_Chain;
        protected Transform t_R_Chain;

        /// <summary>
        /// The left chain's renderer. Its material instance is retiled and then given to the right
        /// chain.
        /// </summary>
        protected MeshRenderer t_ChainMeshR;

        /// <summary> 初始化部件列表
        /// LengthPart - 7 6 7   WidthPart - 8 2 8   HeightPart - 5 4 4
        /// </summary>
        protected override void InitializedThePartList()
        {
            _length_Front_Objs = new List<Transform>(7);
            _length_Middle_Objs = new List<Transform>(6);
            _length_Rear_Objs = new List<Transform>(7);

            _width_Left_Objs = new List<Transform>(8); 
            _width_Middle_Objs = new List<Transform>(2);
            _width_Right_Objs = new List<Transform>(8);

            _height_Top_Objs = new List<Transform>(5);
            _height_Middle_Objs = new List<Transform>(4);
            _height_Botton_Objs = new List<Transform>(4);
        }
        /// <summary>
        /// 寻找模型的各个零件
        /// </summary>
        protected override void GetTheModelParts(Transform t_transformRoot)
        {
            base.GetTheModelParts(t_transformRoot);

            // These inherited fields are filled by name, and a missing name leaves the field null.
            t_F_L_Foot = t_transformRoot.Find("前左脚");
            t_F_R_Foot = t_transformRoot.Find("前右脚");
            t_R_L_Foot = t_transformRoot.Find("后左脚");
            t_R_R_Foot = t_transformRoot.Find("后右脚");

            t_F_L_Leg = t_transformRoot.Find("前左腿");
            t_F_R_Leg = t_transformRoot.Find("前右腿");
            t_R_L_Leg = t_transformRoot.Find("后左腿");
            t_R_R_Leg = t_transformRoot.Find("后右腿");

            t_SupportBars = t_transformRoot.Find("底盘连接处");
            t_Chassis = t_transformRoot.Find("底盘");

            // t_liftDock must exist, because the lookups below call Find on it and ChangeLength
            // and ChangeWidth read its BoxCollider.
            t_liftDock = t_transformRoot.Find("载货台");
            t_ConveyingDir = t_transformRoot.Find("输送方向");
            t_LiftBody = t_liftDock.Find("主体");
            // The two middle chain-frame pieces are scaled by the length middle list and moved by
            // the width side lists.
            t_L_VertBeam = t_liftDock.Find("链条架中间001");
            t_R_VertBeam = t_liftDock.Find("链条架中间002");
            t_F_L_VertBeamEdge = t_liftDock.Find("链条架端头001");
            t_F_R_VertBeamEdge = t_liftDock.Find("链条架端头002");
            t_R_L_VertBeamEdge = t_liftDock.Find("链条架端头003");
            t_R_R_VertBeamEdge = t_liftDock.Find("链条架端头004");
            t_L_Chain = t_liftDock.Find("链条01");
            t_R_Chain = t_liftDock.Find("链条02");

            t_ChainMeshR = t_L_Chain.GetComponent<MeshRenderer>();
        }

        /// <summary>
        /// 变形设置为初始状态
        /// </summary>
        public override void OnResetTheDeformationToDefault()
        {
            //链纹理的重置
            Vector2 t_tiling = Vector2.one;
            // The tiling is reset before the base reset runs, and ?. skips it when the left chain
            // has no renderer.
            t_ChainMeshR?.material.SetTextureScale("_MainTex", t_tiling);

            base.OnResetTheDeformationToDefault();
        }

        #region 长
        protected override void AddChangeLengthPart_Front()
        {
            AddObjToList(_length_Front_Objs, t_F_L_Leg);
            AddObjToList(_length_Front_Objs, t_F_R_Leg);
            AddObjToList(_length_Front_Objs, t_F_L_Foot);
            AddObjToList(_length_Front_Objs, t_F_R_Foot);
            AddObjToList(_length_Front_Objs, t_F_L_VertBeamEdge);
            AddObjToList(_length_Front_Objs, t_F_R_VertBeamEdge);
            AddObjToList(_length_Front_Objs, t_F_Interface);
        }
        protected override void AddChangeLengthPart_Middle()
        {
            AddObjToList(_length_Middle_Objs, t_L_VertBeam);
            AddObjToList(_length_Middle_Objs, t_R_VertBeam);
            AddObjToList(_length_Middle_Objs, t_LiftBody);
            // The chassis is in three groups: it is scaled on z here, scaled on x in the width
            // middle list, and moved in the height top group.
            AddObjToList(_length_Middle_Objs, t_Chassis);
            AddObjToList(_length_Middle_Objs, t_L_Chain);
            AddObjToList(_length_Middle_Objs, t_R_Chain);
        }
        protected override void AddChangeLengthPart_Rear()
        {
            AddObjToList(_length_Rear_Objs, t_R_L_Leg);
            AddObjToList(_length_Rear_Objs, t_R_R_Leg);
            AddObjToList(_length_Rear_Objs, t_R_L_Foot);
            AddObjToList(_length_Rear_Objs, t_R_R_Foot);
            AddObjToList(_length_Rear_Objs, t_R_L_VertBeamEdge);
            AddObjToList(_length_Rear_Objs, t_R_R_VertBeamEdge);
            AddObjToList(_length_Rear_Objs, t_R_Interface);
        }
        protected override bool ChangeLength(float t_newLength)
        {
            if (!base.ChangeLength(t_newLength)) { return false; }

            //设置载货台碰撞体
            BoxCollider t_boxCol = t_liftDock.GetComponent<BoxCollider>();
            Vector3 t_boxColSize = t_boxCol.size;
            // The collider gets the absolute new length, not an offset, so a 3.0 request gives a z
            // size of 3.0.
            t_boxColSize.z = t_newLength;
            t_boxCol.size = t_boxColSize;

            //链纹理的变化  模型在z轴放大了多少  纹理在y轴延展多少
            Vector2 t_tiling = Vector2.one;
            // Example: a left chain z scale of 1.8 gives tiling (1, 1.8). The x tiling stays 1
            // because width changes do not retile here.
            t_tiling.y = t_L_Chain.localScale.z;
            t_ChainMeshR.material.SetTextureScale("_MainTex", t_tiling);
            // The right chain's shared material is replaced by the left chain's instance, so both
            // chains show the same tiling.
            t_R_Chain.GetComponent<MeshRenderer>().sharedMaterial = t_ChainMeshR.material;

            return true;
        }
        #endregion
        #region 宽
        protected override void AddChangeWidthPart_Left()
        {
            AddObjToList(_width_Left_Objs, t_F_L_Leg);
            AddObjToList(_width_Left_Objs, t_R_L_Leg);
            AddObjToList(_width_Left_Objs, t_F_L_Foot);
            AddObjToList(_width_Left_Objs, t_R_L_Foot);
            AddObjToList(_width_Left_Objs, t_F_L_VertBeamEdge);
            AddObjToList(_width_Left_Objs, t_R_L_VertBeamEdge);
            AddObjToList(_width_Left_Objs, t_L_VertBeam);
            // Chains and side frame pieces move sideways with their side; only the chassis and
            // dock body are widened.
            AddObjToList(_width_Left_Objs, t_L_Chain);
        }
        protected override void AddChangeWidthPart_Middle()
        {
            AddObjToList(_width_Middle_Objs, t_Chassis);
            AddObjToList(_width_Middle_Objs, t_LiftBody);
        }
        protected override void AddChangeWidthPart_Right()
        {
            AddObjToList(_width_Right_Objs, t_F_R_Leg);
            AddObjToList(_width_Right_Objs, t_R_R_Leg);
            AddObjToList(_width_Right_Objs, t_F_R_Foot);
            AddObjToList(_width_Right_Objs, t_R_R_Foot);
            AddObjToList(_width_Right_Objs, t_R_VertBeam);
            AddObjToList(_width_Right_Objs, t_F_R_VertBeamEdge);
            AddObjToList(_width_Right_Objs, t_R_R_VertBeamEdge);
            AddObjToList(_width_Right_Objs, t_R_Chain);
        }
        protected override bool ChangeWidth(float t_newWidth)
        {
            if (!base.ChangeWidth(t_newWidth)) { return false; }

            //设置载货台碰撞体
            BoxCollider t_boxCol = t_liftDock.GetComponent<BoxCollider>();
            Vector3 t_boxColSize = t_boxCol.size;
            // Example: a 1.5 request sets the collider x size to 1.5 and keeps y and z.
            t_boxColSize.x = t_newWidth;
            t_boxCol.size = t_boxColSize;

            return true;
        }
        #endregion
        #region 高
        protected override void AddChangeHeightPart_Top()
        {
            AddObjToList(_height_Top_Objs, t_SupportBars);
            // Raising the dock as a whole carries its chain frame and chains with it, while the
            // legs in the middle group are scaled in y.
            AddObjToList(_height_Top_Objs, t_liftDock);
            AddObjToList(_height_Top_Objs, t_Chassis);
            AddObjToList(_height_Top_Objs, t_InterfaceRoot);
            AddObjToList(_height_Top_Objs, t_ConveyingDir);
        }
        protected override void AddChangeHeightPart_Middle()
        {
            AddObjToList(_height_Middle_Objs, t_F_L_Leg);
            AddObjToList(_height_Middle_Objs, t_F_R_Leg);
            AddObjToList(_height_Middle_Objs, t_R_L_Leg);
            AddObjToList(_height_Middle_Objs, t_R_R_Leg);
        }
        protected override void AddChangeHeightPart_Botton()
        {
            AddObjToList(_height_Botton_Objs, t_F_L_Foot);
            AddObjToList(_height_Botton_Objs, t_F_R_Foot);
            AddObjToList(_height_Botton_Objs, t_R_L_Foot);
            AddObjToList(_height_Botton_Objs, t_R_R_Foot);
        }
        #endregion
    }
}
