/*
 * Resizes a frame model built from 16 child Transforms, each found by name, by moving the parts at
 * the ends of each axis and stretching the parts that span between them. On initialisation the
 * parts are looked up under the owner's model root and sorted into front/middle/rear,
 * left/middle/right and top/middle/bottom lists, and many parts sit in the lists of several axes.
 * SetTheDeformationPartsLength supplies the reference lengths that turn a size difference into a
 * scale step. Call_SetTheSizeOfEntity then applies width, height and length against
 * _sizeOfBeforeEdit, the size read on entering the FSM and updated after each applied change.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ECS.DeformationFuncs
{
    /// <summary>
    /// 变形功能：纯模型的变形功能
    /// 
    /// PS：
    /// 要求模型的文件名规定必须相同、模型的层级结构要求：
    /// ·ModelsParent/模型本体/部件A骨架/部件A骨架模型Obj
    /// ·ModelsParent/模型本体/部件B/部件B骨架模型Obj
    /// ·ModelsParent/模型本体/部件C
    ///                      ├/部件C骨架A
    ///                      │     └/部件C骨架Aobj
    ///                      └/部件C骨架B
    ///                            └/部件C骨架Bobj
    /// 业务时的层级关系
    /// ·Furniture/Front/前左腿+前左下角+前左上角+前右腿+前右下角+前右腿上角
    ///                         ├/左上竖梁
    ///                         ├/前上横梁
    ///                         └/右上竖梁
    ///             /Rear/后左腿+后左下+后左上+后右腿+后右下+后右上
    ///                         └/后上横梁
    ///    /ModelLayers/RuntimeObjs/Furniture
    ///                            └/Coordinate
    ///    /Models/Model1/纯部件1
    ///                  └/【骨架-模型动态列表】
    /// </summary>
    public class SimpleModelDeformation : BaseDeformation
    {
        /// <summary>
        /// On a length change, front parts move along +z by half the difference, rear parts along
        /// -z, and middle parts grow in z scale.
        /// </summary>
        protected List<Transform> _length_Front_Objs; //变形—长：前面的Transform
        protected List<Transform> _length_Middle_Objs; //变形—长：中间的部分
        protected List<Transform> _length_Rear_Objs; //变形—长：后面的部分

        /// <summary>
        /// On a width change, right parts move along +x by half the difference, left parts along
        /// -x, and middle parts grow in x scale.
        /// </summary>
        protected List<Transform> _width_Left_Objs; //变形-宽：左边的Transform
        protected List<Transform> _width_Middle_Objs; //变形—宽：中间的部分
        protected List<Transform> _width_Right_Objs; //变形—宽：后边的部分

        /// <summary>
        /// On a height change, top parts move up by half the difference, bottom parts down, and
        /// middle parts grow in y scale.
        /// </summary>
        protected List<Transform> _height_Top_Objs; //变形—高：上面的Transform
        protected List<Transform> _height_Middle_Objs; //变形—高：中间的部分
        protected List<Transform> _height_Botton_Objs;//变形—高：下面的部分

        protected Transform t_F_L_Leg; //前左腿
        protected Transform t_F_R_Leg; //前右腿
        protected Transform t_R_L_Leg; //后左腿
        protected Transform t_R_R_Leg; //后右腿
        protected Transform t_B_F_L_Foot; //前左下角
        protected Transform t_B_F_R_Foot; //前右下角
        protected Transform t_B_R_L_Foot; //后左下角
        protected Transform t_B_R_R_Foot; //后右下角
        protected Transform t_T_F_L_Foot; //前左上角
        protected Transform t_T_F_R_Foot;//前右上角
        protected Transform t_T_R_L_Foot;//后左上角
        protected Transform t_T_R_R_Foot;//后右上角

        protected Transform t_T_F_HorBar;//前横梁
        protected Transform t_T_R_HorBar;//后横梁
        protected Transform t_T_L_VertBeam;//左竖梁
        protected Transform t_T_R_VertBeam;//右竖梁

        /// <summary>
        /// Holds the last applied size on each axis; every Change method diffs against it and
        /// overwrites only its own component.
        /// </summary>
        protected Vector3 _sizeOfBeforeEdit;
        /// <summary>
        /// These are divisors: height changes use _defaultHighOfLeg, length changes
        /// _defaultLengthOfVertBeam, and width changes _defaultWidthOfHorBar. Each must be nonzero
        /// before a resize on its axis.
        /// </summary>
        protected float _defaultHighOfLeg;
        protected float _defaultLengthOfVertBeam;
        protected float _defaultWidthOfHorBar;

        /// <summary>
        /// 进入FSM才触发（实体的针对性功能）
        /// 
        /// PS:解析初始化一次（数据来源：FSM）
        /// </summary>
        /// <param name="t_transC"></param>
        /// <returns></returns>
        public override bool OnEnterTheFuncs(TransformComponent t_transC)
        {
            base.OnEnterTheFuncs(t_transC);
            // Sets the baseline for the first resize; a baseline left at zero would treat the
            // whole new size as the difference.
            _sizeOfBeforeEdit = _selfTransC.GetTheModelsSize();

            return true;
        }

        public override void SetTheDeformationPartsLength(float t_length, float t_width, float t_height)
        {
            // The arguments are not stored in call order: t_height goes to the leg divisor,
            // t_length to the vertical beam divisor and t_width to the horizontal bar divisor.
            _defaultHighOfLeg = t_height;
            _defaultLengthOfVertBeam = t_length;
            _defaultWidthOfHorBar = t_width;
        }
        public override bool Call_SetTheSizeOfEntity(Vector3 t_newsize)
        {
            // Each axis is applied on its own, and this method returns true even if every Change
            // call skipped its axis because the difference was below 0.01.
            base.Call_SetTheSizeOfEntity(t_newsize);

            ChangeWidth(t_newsize.x);
            ChangeHeight(t_newsize.y);
            ChangeLength(t_newsize.z);

            return true;
        }

        protected override void InitThisFuncs()
        {
            // The part lists are built before base.InitThisFuncs runs.
            ResetTheDeformationPartsList();
            base.InitThisFuncs();
        }

        protected virtual void ResetTheDeformationPartsList()
        {
            // The first call allocates the lists; later calls clear them, so repeated
            // initialisation does not insert any part twice.
            if (_length_Front_Objs == null)//没有的情况下，才需要初始化
                InitializedThePartList();
            else
            {
                _length_Front_Objs.Clear();
                _length_Middle_Objs.Clear();
                _length_Rear_Objs.Clear();

                _width_Left_Objs.Clear();
                _width_Middle_Objs.Clear();
                _width_Right_Objs.Clear();

                _height_Top_Objs.Clear();
                _height_Middle_Objs.Clear();
                _height_Botton_Objs.Clear();
            }


            #region 初始化和变形的对应关系
            // The names are searched for under the owner's ModelTrans, and GetTheModelParts must
            // fill the fields before the Add methods read them.
            Transform t_rootTrans = _selfTransC.Owner.ModelTrans;
            GetTheModelParts(t_rootTrans);

            #region 暴力添加处理

            AddChangeLengthPart_Front();
            AddChangeLengthPart_Middle();
            AddChangeLengthPart_Rear();

            AddChangeWidthPart_Left();
            AddChangeWidthPart_Middle();
            AddChangeWidthPart_Right();

            AddChangeHeightPart_Top();
            AddChangeHeightPart_Middle();
            AddChangeHeightPart_Botton();
            #endregion
            #endregion
        }

        /// <summary>
        /// The capacities are only starting sizes, and the lists grow if an override adds more
        /// parts.
        /// </summary>
        protected virtual void InitializedThePartList()
        {
            //个数写死在这里
            _length_Front_Objs = new List<Transform>(7);
            _length_Middle_Objs = new List<Transform>(2);
            _length_Rear_Objs = new List<Transform>(7);

            _width_Left_Objs = new List<Transform>(7);
            _width_Middle_Objs = new List<Transform>(2);
            _width_Right_Objs = new List<Transform>(7);

            _height_Top_Objs = new List<Transform>(8);
            _height_Middle_Objs = new List<Transform>(4);
            _height_Botton_Objs = new List<Transform>(8);
        }

        protected virtual void GetTheModelParts(Transform t_transformRoot)
        {//查找所有的模型部件
            // Transform.Find returns null when no child matches the name or path. The Change loops
            // dereference every entry, so all 16 names must exist under the root.
            t_F_L_Leg = t_transformRoot.Find("前左腿");
            t_F_R_Leg = t_transformRoot.Find("前右腿");
            t_R_L_Leg = t_transformRoot.Find("后左腿");
            t_R_R_Leg = t_transformRoot.Find("后右腿");

            t_B_F_L_Foot = t_transformRoot.Find("前左下角");
            t_B_F_R_Foot = t_transformRoot.Find("前右下角");
            t_B_R_L_Foot = t_transformRoot.Find("后左下角");
            t_B_R_R_Foot = t_transformRoot.Find("后右下角");

            t_T_L_VertBeam = t_transformRoot.Find("左上竖梁");
            t_T_R_VertBeam = t_transformRoot.Find("右上竖梁");
            t_T_F_HorBar = t_transformRoot.Find("前上横梁");
            t_T_R_HorBar = t_transformRoot.Find("后上横梁");

            t_T_F_L_Foot = t_transformRoot.Find("前左上角");
            t_T_F_R_Foot = t_transformRoot.Find("前右上角");
            t_T_R_L_Foot = t_transformRoot.Find("后左上角");
            t_T_R_R_Foot = t_transformRoot.Find("后右上角");
        }

        #region 模型的变形设置
        #region L-长度【前-长中-后】
        protected virtual void AddChangeLengthPart_Front()
        {
            // The front legs, the front corner parts and the front horizontal bar slide along +z
            // when the length changes.
            _length_Front_Objs.Add(t_F_L_Leg);
            _length_Front_Objs.Add(t_F_R_Leg);
            _length_Front_Objs.Add(t_B_F_L_Foot);
            _length_Front_Objs.Add(t_B_F_R_Foot);
            _length_Front_Objs.Add(t_T_F_L_Foot);
            _length_Front_Objs.Add(t_T_F_R_Foot);
            _length_Front_Objs.Add(t_T_F_HorBar);
        }

        /// <summary>
        /// Only the two vertical beams are stretched in z by a length change; the bars and legs
        /// just move.
        /// </summary>
        protected virtual void AddChangeLengthPart_Middle()
        {
            //中间的变化
            _length_Middle_Objs.Add(t_T_L_VertBeam);
            _length_Middle_Objs.Add(t_T_R_VertBeam);
        }

        protected virtual void AddChangeLengthPart_Rear()
        {
            _length_Rear_Objs.Add(t_R_L_Leg);
            _length_Rear_Objs.Add(t_R_R_Leg);
            _length_Rear_Objs.Add(t_B_R_L_Foot);
            _length_Rear_Objs.Add(t_B_R_R_Foot);
            _length_Rear_Objs.Add(t_T_R_L_Foot);
            _length_Rear_Objs.Add(t_T_R_R_Foot);
            _length_Rear_Objs.Add(t_T_R_HorBar);
        }

        protected virtual bool ChangeLength(float t_newLength)
        {
            // Worked example: a stored z of 1.2 and a request of 1.0 give a difference of -0.2, so
            // front parts move -0.1 along z, rear parts +0.1, and the beams lose 0.2 divided by
            // _defaultLengthOfVertBeam in z scale.
            float t_value = t_newLength - _sizeOfBeforeEdit.z;//求差值
            if (Mathf.Abs(t_value) < 0.01f)//差值如果比较小则返回false
                return false;

            int tt_i = 0;
            //往前移动的位置
            Vector3 t_1 = Vector3.forward * (t_value * 0.5f);
            for (tt_i = 0; tt_i < _length_Front_Objs.Count; tt_i++)
            {
                _length_Front_Objs[tt_i].localPosition += t_1;
            }

            //往后移动的位置
            for (tt_i = 0; tt_i < _length_Rear_Objs.Count; tt_i++)
            {
                _length_Rear_Objs[tt_i].localPosition -= t_1;
            }

            //往两侧拉伸
            t_value = t_value / _defaultLengthOfVertBeam;
            // The difference, now divided by the beam reference length, is added to the z scale of
            // the beams rather than multiplied in.
            t_1 = Vector3.zero;
            t_1.z = t_value;

            for (tt_i = 0; tt_i < _length_Middle_Objs.Count; tt_i++)
            {
                _length_Middle_Objs[tt_i].localScale += t_1;
            }

            // A change skipped below 0.01 never reaches this line, so the stored size and the
            // parts stay in step.
            _sizeOfBeforeEdit.z = t_newLength;
            return true;
        }
        #endregion
        #region W-宽度【中-左-右】
        protected virtual void AddChangeWidthPart_Left()
        {
            // The left vertical beam is moved by width changes, stretched by length changes and
            // raised by height changes, so it appears in three lists.
            _width_Left_Objs.Add(t_T_L_VertBeam);
            _width_Left_Objs.Add(t_F_L_Leg);
            _width_Left_Objs.Add(t_R_L_Leg);
            _width_Left_Objs.Add(t_B_F_L_Foot);
            _width_Left_Objs.Add(t_B_R_L_Foot);
            _width_Left_Objs.Add(t_T_F_L_Foot);
            _width_Left_Objs.Add(t_T_R_L_Foot);
        }

        protected virtual void AddChangeWidthPart_Middle()
        {
            // The front and rear horizontal bars are the only parts stretched in x by a width
            // change.
            _width_Middle_Objs.Add(t_T_F_HorBar);
            _width_Middle_Objs.Add(t_T_R_HorBar);
        }

        protected virtual void AddChangeWidthPart_Right()
        {
            _width_Right_Objs.Add(t_T_R_VertBeam);
            _width_Right_Objs.Add(t_F_R_Leg);
            _width_Right_Objs.Add(t_R_R_Leg);
            _width_Right_Objs.Add(t_B_F_R_Foot);
            _width_Right_Objs.Add(t_B_R_R_Foot);
            _width_Right_Objs.Add(t_T_F_R_Foot);
            _width_Right_Objs.Add(t_T_R_R_Foot);
        }

        protected virtual bool ChangeWidth(float t_newWidth)
        {
            // Worked example: from a width of 1.0 to 1.5 the difference is 0.5, so right parts
            // move +0.25 along x, left parts -0.25, and the bars gain 0.5 divided by
            // _defaultWidthOfHorBar in x scale.
            float t_value = t_newWidth - _sizeOfBeforeEdit.x;//求差值
            if (Mathf.Abs(t_value) < 0.01f)//差值如果比较小则返回false
                return false;

            int tt_i = 0;
            Vector3 t_1 = Vector3.right * (t_value * 0.5f);
            for (tt_i = 0; tt_i < _width_Right_Objs.Count; tt_i++)
            {
                _width_Right_Objs[tt_i].localPosition += t_1;
            }

            for (tt_i = 0; tt_i < _width_Left_Objs.Count; tt_i++)
            {
                _width_Left_Objs[tt_i].localPosition -= t_1;
            }


            // The division by the bar reference length turns the width difference into an additive
            // x-scale step.
            t_value = t_value / _defaultWidthOfHorBar;
            t_1 = Vector3.zero;
            t_1.x = t_value;

            for (tt_i = 0; tt_i < _width_Middle_Objs.Count; tt_i++)
            {
                _width_Middle_Objs[tt_i].localScale += t_1;
            }

            _sizeOfBeforeEdit.x = t_newWidth;
            return true;
        }
        #endregion
        #region H-高度【顶-中-底】
        protected virtual void AddChangeHeightPart_Top()
        {
            // The beams, the top corner parts and both horizontal bars move up together by half of
            // a height change.
            _height_Top_Objs.Add(t_T_L_VertBeam);
            _height_Top_Objs.Add(t_T_R_VertBeam);
            _height_Top_Objs.Add(t_T_F_L_Foot);
            _height_Top_Objs.Add(t_T_F_R_Foot);
            _height_Top_Objs.Add(t_T_R_L_Foot);
            _height_Top_Objs.Add(t_T_R_R_Foot);
            _height_Top_Objs.Add(t_T_F_HorBar);
            _height_Top_Objs.Add(t_T_R_HorBar);
        }

        protected virtual void AddChangeHeightPart_Middle()
        {
            // Only the four legs are stretched in y by a height change.
            _height_Middle_Objs.Add(t_F_L_Leg);
            _height_Middle_Objs.Add(t_F_R_Leg);
            _height_Middle_Objs.Add(t_R_L_Leg);
            _height_Middle_Objs.Add(t_R_R_Leg);
        }

        protected virtual void AddChangeHeightPart_Botton()
        {
            // The four bottom corner parts move down by the same half step that the top parts move
            // up.
            _height_Botton_Objs.Add(t_B_R_R_Foot);
            _height_Botton_Objs.Add(t_B_F_L_Foot);
            _height_Botton_Objs.Add(t_B_R_L_Foot);
            _height_Botton_Objs.Add(t_B_F_R_Foot);
        }

        protected virtual bool ChangeHeight(float t_newHeight)
        {
            // A difference below 0.01 returns false and leaves the parts, the model position and
            // the stored y untouched.
            float t_value = t_newHeight - _sizeOfBeforeEdit.y;//求差值
            if (Mathf.Abs(t_value) < 0.01f)//差值如果比较小则返回false
                return false;

            int tt_i = 0;
            Transform t_rootTrans = _selfTransC.Owner.ModelTrans;

            //往上移动
            Vector3 t_1 = Vector3.up * (t_value * 0.5f);
            for (tt_i = 0; tt_i < _height_Top_Objs.Count; tt_i++)
            {
                _height_Top_Objs[tt_i].localPosition += t_1;
            }

            //往下移动
            for (tt_i = 0; tt_i < _height_Botton_Objs.Count; tt_i++)
            {
                _height_Botton_Objs[tt_i].localPosition -= t_1;
            }

            // The shift uses the model root's world-space up axis, so it follows any rotation of
            // the model. Here it is added to the float model position, whereas the 25-part class
            // writes a rounded integer position scaled by 100.
            t_1 = t_rootTrans.up * (t_value * 0.5f);
            _selfTransC.SetTheModelsPos(_selfTransC.GetTheModelsPos() + t_1);

            //往两侧拉伸
            t_value = t_value / _defaultHighOfLeg;
            // The legs gain the difference divided by _defaultHighOfLeg in y scale; for example,
            // 0.3 over 0.6 adds 0.5.
            t_1 = Vector3.zero;
            t_1.y = t_value;
            for (tt_i = 0; tt_i < _height_Middle_Objs.Count; tt_i++)
            {
                _height_Middle_Objs[tt_i].localScale += t_1;
            }

            // The stored y is updated last, after the parts, the position and the scale have all
            // changed.
            _sizeOfBeforeEdit.y = t_newHeight;
            return true;
        }
        #endregion
        #endregion
    }
}
