/*
 * Adds a door frame to the double-chain machine's deformation groups. The base class resolves its
 * own parts first, then the door's legs, bottom feet, top corners and top crossbar are looked up
 * by name under the model root. Each Add* override calls base first and then appends the door
 * parts. Left and right pieces follow their width side, and the crossbar stretches with the middle
 * width group. The top corners and crossbar follow the top height group, the legs the middle one
 * and the bottom feet the bottom one.
 */
using UnityEngine;

namespace ECS.DeformationFuncs
{
    /// <summary>
    /// 扫描门
    /// </summary>
    public class ScanningDoor_Def : DoubleChainMachine2_Def
    {
        /// <summary>
        /// 门左脚
        /// </summary>
        protected Transform t_Door_L_B_Foot;
        /// <summary>
        /// 门右脚
        /// </summary>
        protected Transform t_Door_R_B_Foot;
        protected Transform t_Door_L_T_Foot;
        protected Transform t_Door_R_T_Foot;
        protected Transform t_Door_L_Leg;
        protected Transform t_Door_R_Leg;
        /// <summary>
        /// 门上横梁
        /// </summary>
        protected Transform t_Door_T_HorBar;

        protected override void InitializedThePartList()
        {
            // These are starting capacities only; each list grows if more parts are added.
            _length_Front_Objs = new System.Collections.Generic.List<Transform>(9);
            _length_Middle_Objs = new System.Collections.Generic.List<Transform>(4);
            _length_Rear_Objs = new System.Collections.Generic.List<Transform>(9);
            _width_Left_Objs = new System.Collections.Generic.List<Transform>(11);
            _width_Middle_Objs = new System.Collections.Generic.List<Transform>(5);
            _width_Right_Objs = new System.Collections.Generic.List<Transform>(11);
            _height_Top_Objs = new System.Collections.Generic.List<Transform>(15);
            _height_Middle_Objs = new System.Collections.Generic.List<Transform>(6);
            _height_Botton_Objs = new System.Collections.Generic.List<Transform>(8);
        }
        protected override void GetTheModelParts(Transform t_transformRoot)
        {
            base.GetTheModelParts(t_transformRoot);
            // Resolved after base, so the machine's own parts are already set when the door parts
            // are looked up.
            t_Door_L_B_Foot = t_transformRoot.Find("门左脚");
            t_Door_R_B_Foot = t_transformRoot.Find("门右脚");

            t_Door_L_T_Foot = t_transformRoot.Find("门左上角");
            t_Door_R_T_Foot = t_transformRoot.Find("门右上角");
            t_Door_L_Leg = t_transformRoot.Find("门左腿");
            t_Door_R_Leg = t_transformRoot.Find("门右腿");
            t_Door_T_HorBar = t_transformRoot.Find("门上横梁");
        }

        protected override void AddChangeWidthPart_Left()
        {
            base.AddChangeWidthPart_Left();
            // Every left-side door piece follows the left width shift, top corner included, so the
            // corner stays above its leg.
            AddObjToList(_width_Left_Objs, t_Door_L_Leg);
            AddObjToList(_width_Left_Objs, t_Door_L_B_Foot);
            AddObjToList(_width_Left_Objs, t_Door_L_T_Foot);
        }
        protected override void AddChangeWidthPart_Middle()
        {
            base.AddChangeWidthPart_Middle();
            // The crossbar spans the door opening, so it belongs to the middle width group instead
            // of a side group.
            AddObjToList(_width_Middle_Objs, t_Door_T_HorBar);
        }
        protected override void AddChangeWidthPart_Right()
        {
            base.AddChangeWidthPart_Right();
            AddObjToList(_width_Right_Objs, t_Door_R_Leg);
            AddObjToList(_width_Right_Objs, t_Door_R_B_Foot);
            AddObjToList(_width_Right_Objs, t_Door_R_T_Foot);
        }
        protected override void AddChangeHeightPart_Top()
        {
            base.AddChangeHeightPart_Top();
            // Both top corners and the crossbar are in the top group, so the frame's top moves as
            // one piece.
            AddObjToList(_height_Top_Objs, t_Door_R_T_Foot);
            AddObjToList(_height_Top_Objs, t_Door_L_T_Foot);
            AddObjToList(_height_Top_Objs, t_Door_T_HorBar);
        }
        protected override void AddChangeHeightPart_Middle()
        {
            base.AddChangeHeightPart_Middle();
            // The legs are in the middle height group, between the top corners and the feet that
            // move apart.
            AddObjToList(_height_Middle_Objs, t_Door_R_Leg);
            AddObjToList(_height_Middle_Objs, t_Door_L_Leg);
        }
        protected override void AddChangeHeightPart_Botton()
        {
            base.AddChangeHeightPart_Botton();
            AddObjToList(_height_Botton_Objs, t_Door_R_B_Foot);
            AddObjToList(_height_Botton_Objs, t_Door_L_B_Foot);
        }
    }
}
