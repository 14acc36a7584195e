/*
 * A box platform with interfaces on all four sides. Children 2 and 3 of the interface root become
 * the left and right interfaces, which move with the width end lists, so that root needs at least
 * four children. Its resize skips the base box resize and calls CheckAndInitThisFuncs instead. It
 * then applies width, height and length, and returns true only when at least one axis changed,
 * after the adsorption links are rebuilt.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ECS.DeformationFuncs
{
    public class FourDirBoxPlatform_Def : BoxPlatformMachine_Def
    {
        protected Transform t_L_Interface;
        protected Transform t_R_Interface;

        #region 变形功能
        public override bool Call_SetTheSizeOfEntity(Vector3 t_newsize)
        {
            CheckAndInitThisFuncs();
            // Each Change method compares the request with _sizeOfBeforeEdit. A request within
            // 0.01 of the current size on every axis therefore returns false and rebinds nothing.
            bool t_changed = ChangeWidth(t_newsize.x);
            t_changed |= ChangeHeight(t_newsize.y);
            t_changed |= ChangeLength(t_newsize.z);
            if (t_changed)
            { 
                ResetTheAdsorption();
                return true;
            }

            return false;
        }
        #endregion

        #region 添加部件
        /// <summary> 初始化部件列表
        /// LengthPart - 3 1 3   WidthPart - 3 1 3   HeightPart - 2 1 4
        /// </summary>
        protected override void InitializedThePartList()
        {
            _length_Front_Objs = new List<Transform>(3);
            _length_Middle_Objs = new List<Transform>(1);
            _length_Rear_Objs = new List<Transform>(3);

            // Each width side list holds three parts: two feet and one side interface.
            _width_Left_Objs = new List<Transform>(3);
            _width_Middle_Objs = new List<Transform>(1);
            _width_Right_Objs = new List<Transform>(3);

            _height_Top_Objs = new List<Transform>(2);
            _height_Middle_Objs = new List<Transform>(1);
            _height_Botton_Objs = new List<Transform>(4);
        }
        /// <summary>
        /// 寻找模型的各个零件
        /// </summary>
        protected override void GetTheModelParts(Transform t_transformRoot)
        {
            base.GetTheModelParts(t_transformRoot);
            t_L_Interface = t_InterfaceRoot.GetChild(2);
            t_R_Interface = t_InterfaceRoot.GetChild(3);
        }

        #region 宽
        //各部位参数
        protected override void AddChangeWidthPart_Left()
        {
            base.AddChangeWidthPart_Left();
            AddObjToList(_width_Left_Objs, t_L_Interface);
        }
        protected override void AddChangeWidthPart_Right()
        {
            base.AddChangeWidthPart_Right();
            AddObjToList(_width_Right_Objs, t_R_Interface);
        }
        #endregion
        #endregion
    }
}
