/*
 * Resizes a model built from 25 child Transforms, each found by name, by moving the parts at each
 * end of an axis outward or inward and stretching the parts that lie between them. When the
 * function initialises, the parts are looked up under the owner's model root and sorted into
 * front/middle/rear, left/middle/right and top/middle/bottom lists. One part may sit in the lists
 * of several axes and collect an offset from each of them. Call_SetTheSizeOfEntity then applies
 * width, height and length in turn, each measured against _sizeOfBeforeEdit; that field is read
 * from the model on entering the FSM and updated after every applied change.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace ECS.DeformationFuncs
{
    /// <summary>
    /// 25面变形功能
    /// </summary>
    public class Base25SliceDeformation : BaseDeformation
    {
        /// <summary>
        /// On a length change, front parts move along +z by half the difference, rear parts by the
        /// same amount along -z, and middle parts grow in z scale.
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

        protected Transform t_F_L_B_Foot; //前左下
        protected Transform t_F_R_B_Foot; //前右下
        protected Transform t_R_L_B_Foot; //后左下
        protected Transform t_R_R_B_Foot; //后右下

        protected Transform t_F_L_VertEdge; //前左-长
        protected Transform t_F_R_VertEdge; //前右-长
        protected Transform t_R_L_VertEdge; //后左-长
        protected Transform t_R_R_VertEdge; //后右-长

        protected Transform t_F_L_T_Foot; //前左上
        protected Transform t_F_R_T_Foot; //前右上
        protected Transform t_R_L_T_Foot; //后左上
        protected Transform t_R_R_T_Foot;//后右上

        protected Transform t_F_T_HorEdge;//前上横梁
        protected Transform t_F_B_HorEdge; //前下横梁
        protected Transform t_Re_T_HorEdge; //后上横梁
        protected Transform t_Re_B_HorEdge; //后下横梁

        protected Transform t_L_T_HorEdge;//左上横梁
        protected Transform t_L_B_HorEdge; //左下横梁
        protected Transform t_Ri_T_HorEdge; //右上横梁
        protected Transform t_Ri_B_HorEdge; //右下横梁

        protected Transform t_F_CenterPlane;//前面面板
        protected Transform t_Re_CenterPlane; //后面面板
        protected Transform t_L_CenterPlane; //左面面板
        protected Transform t_Ri_CenterPlane; //右面面板
        protected Transform t_T_CenterPlane; //上周面板

        /// <summary>
        /// Holds the size at the last applied change on each axis. Each Change method diffs against
        /// it and then overwrites only its own component, so edits are incremental and sending the
        /// same size twice does nothing.
        /// </summary>
        protected Vector3 _sizeOfBeforeEdit;
        /// <summary>
        /// These three values divide a size difference into a localScale step for the middle parts,
        /// so they must be nonzero and in the same units as the size; for example, a difference of
        /// 0.4 over a default of 0.8 adds 0.5 to the scale.
        /// </summary>
        protected float _defaultLengthOfHeight; //变形-高：默认的
        protected float _defaultLengthOfWidth; //变形-宽：的默认
        protected float _defaultLengthOfForward; //变形-长：的默认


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
            // Sets the baseline that every Change method diffs against; if it were left at its
            // default of zero, the first resize would apply the whole new size as a difference.
            _sizeOfBeforeEdit = _selfTransC.GetTheModelsSize();

            return true;
        }

        public override void SetTheDeformationPartsLength(float t_length, float t_width, float t_height)
        {

        }

        ///设置整个尺寸
        public override bool Call_SetTheSizeOfEntity(Vector3 t_newsize)
        {
            // Each axis is handled on its own: x by ChangeWidth, y by ChangeHeight and z by
            // ChangeLength. A change smaller than 0.01 leaves that axis untouched, yet this method
            // still returns true.
            base.Call_SetTheSizeOfEntity(t_newsize);

            ChangeWidth(t_newsize.x);
            ChangeHeight(t_newsize.y);
            ChangeLength(t_newsize.z);

            return true;
        }

        /// <summary>
        /// 获取编辑前的尺寸
        /// </summary>
        /// <returns></returns>
        public Vector3 GetTheSizeOfBeforeEdit()
        {
            return _sizeOfBeforeEdit;
        }

        protected override void InitThisFuncs()
        {
            #region 获取当前的模型pickVol
            // The part names are searched for under the owner's ModelTrans, so that hierarchy must
            // hold all 25 names.
            Transform t_rootTrans = _selfTransC.Owner.ModelTrans;//获取模型的根目录
            #endregion

            // The part lists are filled before base.InitThisFuncs runs.
            ResetTheDeformationPartsList(t_rootTrans);//由于有骨架-模型的方案被废弃，这里可以固化【初始化和变形的对应关系】

            base.InitThisFuncs();
        }

        protected void ResetTheDeformationPartsList(Transform t_objRoot)
        {
            // The first call allocates the nine lists; later calls only clear them, so that
            // running the initialisation again does not add every part a second time.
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

            // The Add methods below read the fields this call fills, so it has to run first.
            GetTheModelParts(t_objRoot);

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
        /// The capacities equal the number of parts each Add method inserts into its list.
        /// </summary>
        protected virtual void InitializedThePartList()
        {
            //个数写死在这里
            _length_Front_Objs = new List<Transform>(9);
            _length_Middle_Objs = new List<Transform>(7);
            _length_Rear_Objs = new List<Transform>(9);

            _width_Left_Objs = new List<Transform>(9);
            _width_Middle_Objs = new List<Transform>(7);
            _width_Right_Objs = new List<Transform>(9);

            _height_Top_Objs = new List<Transform>(9);
            _height_Middle_Objs = new List<Transform>(8);
            _height_Botton_Objs = new List<Transform>(8);
        }

        protected virtual void GetTheModelParts(Transform t_objRoot)
        {//查找所有的模型部件
            // Transform.Find matches a child name or slash path relative to the root and returns
            // null when nothing matches. The Change loops dereference every list entry, so each of
            // these names must exist under the root.
            t_F_L_B_Foot = t_objRoot.Find("前左下");
            t_F_R_B_Foot = t_objRoot.Find("前右下");
            t_R_L_B_Foot = t_objRoot.Find("后左下");
            t_R_R_B_Foot = t_objRoot.Find("后右下");

            t_F_L_T_Foot = t_objRoot.Find("前左上");
            t_F_R_T_Foot = t_objRoot.Find("前右上");
            t_R_L_T_Foot = t_objRoot.Find("后左上");
            t_R_R_T_Foot = t_objRoot.Find("后右上");


            t_F_L_VertEdge = t_objRoot.Find("前左中");
            t_F_R_VertEdge = t_objRoot.Find("前右中");
            t_R_L_VertEdge = t_objRoot.Find("后左中");
            t_R_R_VertEdge = t_objRoot.Find("后右中");

            t_F_T_HorEdge = t_objRoot.Find("前上边");
            t_F_B_HorEdge = t_objRoot.Find("前下边");
            t_L_T_HorEdge = t_objRoot.Find("左上边");
            t_L_B_HorEdge = t_objRoot.Find("左下边");
            t_Ri_T_HorEdge = t_objRoot.Find("右上边");
            t_Ri_B_HorEdge = t_objRoot.Find("右下边");
            t_Re_T_HorEdge = t_objRoot.Find("后上边");
            t_Re_B_HorEdge = t_objRoot.Find("后下边");


            t_F_CenterPlane = t_objRoot.Find("前中面");
            t_Re_CenterPlane = t_objRoot.Find("后中面");
            t_L_CenterPlane = t_objRoot.Find("左中面");
            t_Ri_CenterPlane = t_objRoot.Find("右中面");
            t_T_CenterPlane = t_objRoot.Find("上中面");
        }

        #region 模型的变形设置
        #region L-长度【前-长中-后】
        protected virtual void AddChangeLengthPart_Front()
        {
            // Front parts are only moved by length changes; most of them are also in a width or
            // height list and collect those offsets as well.
            _length_Front_Objs.Add(t_F_CenterPlane);

            _length_Front_Objs.Add(t_F_L_B_Foot);
            _length_Front_Objs.Add(t_F_L_T_Foot);
            _length_Front_Objs.Add(t_F_R_B_Foot);
            _length_Front_Objs.Add(t_F_R_T_Foot);

            _length_Front_Objs.Add(t_F_L_VertEdge);
            _length_Front_Objs.Add(t_F_R_VertEdge);

            _length_Front_Objs.Add(t_F_B_HorEdge);
            _length_Front_Objs.Add(t_F_T_HorEdge);
        }

        protected virtual void AddChangeLengthPart_Middle()
        {
            //中间的变化
            _length_Middle_Objs.Add(t_L_CenterPlane);
            // The middle length parts are the only ones stretched in z; the front and rear groups
            // just slide.
            _length_Middle_Objs.Add(t_Ri_CenterPlane);
            _length_Middle_Objs.Add(t_T_CenterPlane);

            _length_Middle_Objs.Add(t_L_T_HorEdge);
            _length_Middle_Objs.Add(t_L_B_HorEdge);
            _length_Middle_Objs.Add(t_Ri_T_HorEdge);
            _length_Middle_Objs.Add(t_Ri_B_HorEdge);
        }

        protected virtual void AddChangeLengthPart_Rear()
        {
            _length_Rear_Objs.Add(t_Re_CenterPlane);

            _length_Rear_Objs.Add(t_R_L_B_Foot);
            _length_Rear_Objs.Add(t_R_L_T_Foot);
            _length_Rear_Objs.Add(t_R_R_B_Foot);
            _length_Rear_Objs.Add(t_R_R_T_Foot);
            _length_Rear_Objs.Add(t_R_L_VertEdge);
            _length_Rear_Objs.Add(t_R_R_VertEdge);

            _length_Rear_Objs.Add(t_Re_B_HorEdge);
            _length_Rear_Objs.Add(t_Re_T_HorEdge);
        }

        /// <summary>
        /// 长度“-”
        /// </summary>
        /// <param name="t_newLength"></param>
        /// <returns></returns>
        protected virtual bool ChangeLength(float t_newLength)
        {
            // Worked example: from a stored z of 1.0, a request of 1.4 gives t_value 0.4, while a
            // request of 1.005 returns false without touching the parts or the stored size.
            float t_value = t_newLength - _sizeOfBeforeEdit.z;//求差值
            if (Mathf.Abs(t_value) < 0.01f)//差值如果比较小则返回false
                return false;

            int tt_i = 0;
            //往前移动的位置
            Vector3 t_1 = Vector3.forward * (t_value * 0.5f);
            // Half of the change goes to each end: with a difference of 0.4, front parts move +0.2
            // along the parent's z and rear parts -0.2, so the span grows by 0.4 around an
            // unchanged centre.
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
            t_value = t_value / _defaultLengthOfForward;
            // t_value now holds the difference divided by the reference length. It is added to the
            // z scale of the middle parts rather than multiplied in, so repeated edits accumulate
            // linearly.
            t_1 = Vector3.zero;
            t_1.z = t_value;

            for (tt_i = 0; tt_i < _length_Middle_Objs.Count; tt_i++)
            {
                _length_Middle_Objs[tt_i].localScale += t_1;
            }

            // The size is recorded only after the parts have moved. A skipped change below 0.01
            // never reaches this line, so small requests are still measured against the old value.
            _sizeOfBeforeEdit.z = t_newLength;
            return true;
        }

        #endregion
        #region W-宽度【中-左-右】
        protected virtual void AddChangeWidthPart_Left()
        {
            // The left panel, the corner and vertical-edge parts on the left, and the two left
            // horizontal edges move along -x by half of a width change.
            _width_Left_Objs.Add(t_L_CenterPlane);

            _width_Left_Objs.Add(t_F_L_B_Foot);
            _width_Left_Objs.Add(t_F_L_T_Foot);
            _width_Left_Objs.Add(t_R_L_B_Foot);
            _width_Left_Objs.Add(t_R_L_T_Foot);

            _width_Left_Objs.Add(t_F_L_VertEdge);
            _width_Left_Objs.Add(t_R_L_VertEdge);

            _width_Left_Objs.Add(t_L_B_HorEdge);
            _width_Left_Objs.Add(t_L_T_HorEdge);
        }

        protected virtual void AddChangeWidthPart_Middle()
        {
            // The front, rear and top panels and the front and rear horizontal edges span the
            // width, so a width change stretches them in x instead of moving them.
            _width_Middle_Objs.Add(t_F_CenterPlane);
            _width_Middle_Objs.Add(t_Re_CenterPlane);
            _width_Middle_Objs.Add(t_T_CenterPlane);

            _width_Middle_Objs.Add(t_F_T_HorEdge);
            _width_Middle_Objs.Add(t_F_B_HorEdge);
            _width_Middle_Objs.Add(t_Re_T_HorEdge);
            _width_Middle_Objs.Add(t_Re_B_HorEdge);
        }

        protected virtual void AddChangeWidthPart_Right()
        {
            _width_Right_Objs.Add(t_Ri_CenterPlane);

            _width_Right_Objs.Add(t_F_R_B_Foot);
            _width_Right_Objs.Add(t_F_R_T_Foot);
            _width_Right_Objs.Add(t_R_R_B_Foot);
            _width_Right_Objs.Add(t_R_R_T_Foot);

            _width_Right_Objs.Add(t_F_R_VertEdge);
            _width_Right_Objs.Add(t_R_R_VertEdge);

            _width_Right_Objs.Add(t_Ri_B_HorEdge);
            _width_Right_Objs.Add(t_Ri_T_HorEdge);
        }

        /// <summary>
        /// 宽度“|”
        /// </summary>
        /// <param name="t_newWidth"></param>
        /// <returns></returns>
        protected virtual bool ChangeWidth(float t_newWidth)
        {
            // Worked example: going from 2.0 to 2.6 gives a difference of 0.6, so right parts move
            // +0.3 along x, left parts -0.3, and middle parts gain 0.6 divided by
            // _defaultLengthOfWidth in x scale.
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

            // Dividing by the reference width turns the distance into a scale step, as in
            // ChangeLength.
            t_value = t_value / _defaultLengthOfWidth;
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
            // Top parts move up by half of a height change; the top panel is here, while the four
            // side panels are stretched instead.
            _height_Top_Objs.Add(t_F_L_T_Foot);
            _height_Top_Objs.Add(t_F_R_T_Foot);
            _height_Top_Objs.Add(t_R_L_T_Foot);
            _height_Top_Objs.Add(t_R_R_T_Foot);

            _height_Top_Objs.Add(t_T_CenterPlane);

            _height_Top_Objs.Add(t_F_T_HorEdge);
            _height_Top_Objs.Add(t_L_T_HorEdge);
            _height_Top_Objs.Add(t_Ri_T_HorEdge);
            _height_Top_Objs.Add(t_Re_T_HorEdge);
        }

        protected virtual void AddChangeHeightPart_Middle()
        {
            // The vertical edges and the four side panels are the parts that grow in y scale.
            _height_Middle_Objs.Add(t_F_L_VertEdge);
            _height_Middle_Objs.Add(t_F_R_VertEdge);
            _height_Middle_Objs.Add(t_R_L_VertEdge);
            _height_Middle_Objs.Add(t_R_R_VertEdge);

            _height_Middle_Objs.Add(t_F_CenterPlane);
            _height_Middle_Objs.Add(t_Re_CenterPlane);
            _height_Middle_Objs.Add(t_Ri_CenterPlane);
            _height_Middle_Objs.Add(t_L_CenterPlane);
        }

        protected virtual void AddChangeHeightPart_Botton()
        {
            // Bottom parts move down by the same half step that the top parts move up.
            _height_Botton_Objs.Add(t_F_L_B_Foot);
            _height_Botton_Objs.Add(t_F_R_B_Foot);
            _height_Botton_Objs.Add(t_R_L_B_Foot);
            _height_Botton_Objs.Add(t_R_R_B_Foot);

            _height_Botton_Objs.Add(t_F_B_HorEdge);
            _height_Botton_Objs.Add(t_L_B_HorEdge);
            _height_Botton_Objs.Add(t_Ri_B_HorEdge);
            _height_Botton_Objs.Add(t_Re_B_HorEdge);
        }

        /// <summary>
        /// 高度“=”
        /// </summary>
        /// <param name="t_newHeight"></param>
        /// <returns></returns>
        protected virtual bool ChangeHeight(float t_newHeight)
        {
            // A difference below 0.01 returns false and leaves both the parts and the entity
            // position as they were.
            float t_value = t_newHeight - _sizeOfBeforeEdit.y;//求差值
            if (Mathf.Abs(t_value) < 0.01f)//差值如果比较小则返回false
                return false;

            int tt_i = 0;
            // The model root supplies the world-space up direction used further down to shift the
            // entity.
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

            // Transform.up is the root's up axis in world space, so the shift follows any rotation
            // of the model; it is the same half step that moved the bottom parts down.
            t_1 = t_rootTrans.up * (t_value * 0.5f);

            // The entity position is stored as Vector3Int, so the offset is scaled by 100 and
            // rounded on each axis. With an increase of 0.3 and an upright root, t_1 is (0, 0.15,
            // 0) and y grows by 15.
            Vector3Int vint = _selfTransC.Position.Value;
            vint.x += Mathf.RoundToInt(t_1.x * 100);
            vint.y += Mathf.RoundToInt(t_1.y * 100);
            vint.z += Mathf.RoundToInt(t_1.z * 100);
            _selfTransC.Position.Value = vint;


            //往两侧拉伸
            t_value = t_value / _defaultLengthOfHeight;
            // The middle parts gain the difference divided by _defaultLengthOfHeight in y scale,
            // added rather than multiplied as on the other axes.
            t_1 = Vector3.zero;
            t_1.y = t_value;

            for (tt_i = 0; tt_i < _height_Middle_Objs.Count; tt_i++)
            {
                _height_Middle_Objs[tt_i].localScale += t_1;
            }

            // The stored y is updated only after the parts, the entity position and the scale have
            // all changed.
            _sizeOfBeforeEdit.y = t_newHeight;

            return true;
        }
        #endregion
        #endregion
    }
}
