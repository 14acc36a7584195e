/*
 * Extends the ground lift with the front and rear crossbars of the double-chain model, fetched by
 * child name under t_LoadingDock. Each bar is added to the part groups the base class moves when
 * length or width changes: the front bar to the front length group, the rear bar to the rear
 * length group, and both to the middle width group.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ECS.DeformationFuncs
{
    /// <summary>
    /// 双链条地面举升机类脚本
    /// </summary>
    public class DoubleChaingGroundLifting_Def : GroundLiftingMachine_Def
    {
        #region 举升机部件   双链速模型部分（关于横梁升降）

        /// <summary>
        ///横梁升降
        /// </summary>
        protected Transform t_LoadingDock_F_HorBar;
        /// <summary>
        ///横梁升降镜像物体
        /// </summary>
        protected Transform t_LoadingDock_R_HorBar;

        #endregion

        /// <summary>
        /// 初始化部件列表
        /// </summary>
        protected override void InitializedThePartList()
        {
            // These counts are only starting capacities; the lists still grow if the base adders
            // put in more parts.
            _length_Front_Objs = new List<Transform>(10);
            _length_Middle_Objs = new List<Transform>(8);
            _length_Rear_Objs = new List<Transform>(10);
            _width_Left_Objs = new List<Transform>(13);
            _width_Middle_Objs = new List<Transform>(2);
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
            // Transform.Find returns null when no child has that name, and that null would then go
            // into the lists below.
            t_LoadingDock_F_HorBar = t_LoadingDock.Find("前横梁");
            t_LoadingDock_R_HorBar = t_LoadingDock.Find("后横梁");
        }

        /// <summary>
        /// 添加变长部分前物体
        /// </summary>
        protected override void AddChangeLengthPart_Front()
        {
            base.AddChangeLengthPart_Front();
            _length_Front_Objs.Add(t_LoadingDock_F_HorBar);
        }

        /// <summary>
        /// 添加变长部分后物体
        /// </summary>
        protected override void AddChangeLengthPart_Rear()
        {
            base.AddChangeLengthPart_Rear();
            _length_Rear_Objs.Add(t_LoadingDock_R_HorBar);
        }

        /// <summary>
        /// 添加变宽部分中间物体
        /// </summary>
        protected override void AddChangeWidthPart_Middle()
        {
            base.AddChangeWidthPart_Middle();
            // Both bars join the middle width group as well as the length group of their own end.
            _width_Middle_Objs.Add(t_LoadingDock_F_HorBar);
            _width_Middle_Objs.Add(t_LoadingDock_R_HorBar);
        }
    }
}
