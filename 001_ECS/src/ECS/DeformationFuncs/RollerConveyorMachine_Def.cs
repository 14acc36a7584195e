/*
 * Extends the base roller conveyor's deformation groups with two lower crossbars, found by name
 * under the model root. The front crossbar follows the front length group and the rear one the
 * rear length group. Both stretch with the middle width group and both sit in the bottom height
 * group. Each override calls base first, so these parts are appended after the base class's
 * entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ECS.DeformationFuncs
{
    /// <summary>
    /// 滚筒输送机
    /// </summary>
    public class RollerConveyorMachine_Def : BaseRollerConveyorMachine_Def
    {
        protected Transform t_F_B_HorBar;         //前下横梁
        protected Transform t_R_B_HorBar;         //后下横梁


        /// <summary>
        /// 对部件列表初始化
        /// </summary>
        protected override void InitializedThePartList()
        {
            // These are starting capacities only; the lists grow if more parts are added.
            _length_Front_Objs = new List<Transform>(7);
            _length_Middle_Objs = new List<Transform>(2);
            _length_Rear_Objs = new List<Transform>(7);
            _width_Left_Objs = new List<Transform>(5);
            _width_Middle_Objs = new List<Transform>(5);
            _width_Right_Objs = new List<Transform>(5);
            _height_Top_Objs = new List<Transform>(7);
            _height_Middle_Objs = new List<Transform>(4);
            _height_Botton_Objs = new List<Transform>(6);
        }
        protected override void GetTheModelParts(Transform t_transformRoot)
        {
            base.GetTheModelParts(t_transformRoot);
            //下部横梁
            t_F_B_HorBar = t_transformRoot.Find("前下横梁");
            t_R_B_HorBar = t_transformRoot.Find("后下横梁");
        }
        protected override void AddChangeLengthPart_Front()
        {
            base.AddChangeLengthPart_Front();
            AddObjToList(_length_Front_Objs, t_F_B_HorBar);
        }
        protected override void AddChangeLengthPart_Rear()
        {
            base.AddChangeLengthPart_Rear();
            AddObjToList(_length_Rear_Objs, t_R_B_HorBar);
        }
        protected override void AddChangeWidthPart_Middle()
        {
            base.AddChangeWidthPart_Middle();
            // Both crossbars span the full width, so they go in the middle width group rather than
            // a side group.
            AddObjToList(_width_Middle_Objs, t_F_B_HorBar);
            AddObjToList(_width_Middle_Objs, t_R_B_HorBar);
        }
        protected override void AddChangeHeightPart_Botton()
        {
            base.AddChangeHeightPart_Botton();
            AddObjToList(_height_Botton_Objs, t_F_B_HorBar);
            AddObjToList(_height_Botton_Objs, t_R_B_HorBar);
        }
    }
}
