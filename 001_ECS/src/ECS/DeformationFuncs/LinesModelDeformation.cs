/*
 * Stretches a conveyor model, built from named parts, to a new size. On entry the current model
 * size is stored as the baseline. InitThisFuncs rebuilds nine part lists from children found by
 * name under the model root: front, middle and rear for length; left, middle and right for width;
 * top, middle and bottom for height. Call_SetTheSizeOfEntity applies width, then length, then
 * height: the end groups move half the change in opposite directions, and the middle group grows
 * in scale by the change divided by a default part size. Subclasses add parts by overriding
 * GetTheModelParts and the Add methods.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace ECS.DeformationFuncs
{
    /// <summary>
    /// 按部件名称划分，格式统一的滚筒对象
    /// </summary>
    /// 
    public class LinesModelDeformation : BaseDeformation
    {
        /// <summary>
        /// Fetched from the Coordinator in OnInitialized; used only by ResetTheAdsorption after a
        /// length or height change.
        /// </summary>
        protected AdsorptionSystem _adsorptionSystem;

        //每一个方向,三条一组 : 每一个方向的3个轴, 变换不同的部件
        protected List<Transform> _length_Front_Objs;
        protected List<Transform> _length_Middle_Objs;
        protected List<Transform> _length_Rear_Objs;

        protected List<Transform> _width_Left_Objs;
        protected List<Transform> _width_Middle_Objs;
        protected List<Transform> _width_Right_Objs;

        protected List<Transform> _height_Top_Objs;
        protected List<Transform> _height_Middle_Objs;
        protected List<Transform> _height_Botton_Objs;

        //不同部件
        protected Transform t_F_L_Leg;
        protected Transform t_F_R_Leg;
        protected Transform t_R_L_Leg;
        protected Transform t_R_R_Leg;

        protected Transform t_F_L_Foot;
        protected Transform t_F_R_Foot;
        protected Transform t_R_L_Foot;
        protected Transform t_R_R_Foot;

        protected Transform t_F_T_HorBar;
        protected Transform t_R_T_HorBar;
        protected Transform t_L_VertBeam;
        protected Transform t_R_VertBeam;

        /// <summary> 尾部接口 </summary>
        protected Transform t_InterfaceRoot;
        protected Transform t_R_Interface;
        /// <summary> 头部接口 </summary>
        protected Transform t_F_Interface;
        //尾部特殊部件
        protected Transform t_R_SpecialPart;

        //进入时单位默认数值
        protected Vector3 _sizeOfBeforeEdit;

        /// <summary>
        /// These three divisors are set only by SetTheDeformationPartsLength, so that call must
        /// give them non-zero values before any resize.
        /// </summary>
        protected float _defaultHighOfLeg;
        protected float _defaultLengthOfVertBeam;
        protected float _defaultWidthOfHorBar;

        public override void OnInitialized()
        {
            base.OnInitialized();
            _adsorptionSystem = Coordinator.Instance.GetSystem<AdsorptionSystem>();
        }
        public override bool OnEnterTheFuncs(TransformComponent t_transC)
        {
            base.OnEnterTheFuncs(t_transC);
            // This baseline is what each Change method measures its delta against and then
            // overwrites, so repeated resize calls act incrementally.
            _sizeOfBeforeEdit = _selfTransC.GetTheModelsSize();

            return true;
        }
        /// <summary>
        /// 进入时的部件大小 : 长 高 宽 ... 设置
        /// </summary>
        public override void SetTheDeformationPartsLength(float t_length, float t_width, float t_height)
        {
            // Mind the mapping: the height value feeds the leg divisor, the length value the
            // vertical beam divisor and the width value the horizontal bar divisor.
            _defaultHighOfLeg = t_height;
            _defaultLengthOfVertBeam = t_length;
            _defaultWidthOfHorBar = t_width;
        }

        public override bool Call_SetTheSizeOfEntity(Vector3 t_newsize)
        {
            base.Call_SetTheSizeOfEntity(t_newsize);

            // The width result is discarded, so a width-only change does not trigger
            // re-adsorption.
            ChangeWidth(t_newsize.x);
            var t_isChange = ChangeLength(t_newsize.z);
            //因为有返回值不同, 重写逻辑。
            t_isChange = ChangeHeight(t_newsize.y) || t_isChange;
            if (t_isChange)
            {
                //重新捕捉
                ResetTheAdsorption();
            }

            return true;
        }

        #region 初始化

        protected override void InitThisFuncs()
        {
            //当初始化时为防止获取值不同, 重新加载所有组件
            ResetTheDeformationPartsList();
            base.InitThisFuncs();
        }

        //当初始化时为防止获取值不同, 需要重新加载零件信息
        protected virtual void ResetTheDeformationPartsList()
        {
            // The first call creates the lists; later calls clear them instead, so rebuilding
            // never appends the same transforms a second time.
            if (_length_Front_Objs == null)
            {
                InitializedThePartList();
            }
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
            // Part fields are found again on every rebuild before the lists are filled. One part
            // can sit in several lists: the front-left leg moves with front length and left width,
            // and it also scales with middle height.
            GetTheModelParts(_selfTransC.Owner.ModelTrans);

            AddChangeLengthPart_Front();
            AddChangeLengthPart_Middle();
            AddChangeLengthPart_Rear();

            AddChangeWidthPart_Left();
            AddChangeWidthPart_Middle();
            AddChangeWidthPart_Right();

            AddChangeHeightPart_Top();
            AddChangeHeightPart_Middle();
            AddChangeHeightPart_Botton();
        }

        //初始化 每一组 都应该 预加载 (Add) 不同大小的零件
        protected virtual void InitializedThePartList()
        {
            //部件类型, 添加数组: 长宽高 * 前中后 + 3 * 3
            //前 : 横 横 横横横 竖 横 横
            _length_Front_Objs = new List<Transform>(6);
            //左 : 竖 竖
            _length_Middle_Objs = new List<Transform>(2);
            //后
            _length_Rear_Objs = new List<Transform>(6);
            //左 : 竖 竖 横横 横横
            _width_Left_Objs = new List<Transform>(5);
            //中 : 横横
            _width_Middle_Objs = new List<Transform>(2);
            //右 : 竖 竖 横横 横横
            _width_Right_Objs = new List<Transform>(5);
            //上 : 横横 横横 横 竖 竖 竖 横横横横横
            _height_Top_Objs = new List<Transform>(6);
            //中 : 竖 竖 竖 竖
            _height_Middle_Objs = new List<Transform>(4);
            //下 : 横横横 横横横  
            _height_Botton_Objs = new List<Transform>(4);
        }

        /// <summary>
        /// 按父物体信息 对 所有的基本链条传送机零件做初始化(当初始化时为防止获取值不同, 重新加载获取方法)
        /// </summary>
        /// <param name="t_transformRoot">链条传送机的模型"根"父对象</param>
        protected virtual void GetTheModelParts(Transform t_transformRoot)
        {
            //公共的未获取部件
            t_InterfaceRoot = _selfTransC.Owner.ModelTrans.Find("接口");
            // The interface parts are taken by index, so "接口" must exist with at least two
            // children: child 0 is the rear interface and child 1 is the front interface.
            t_R_Interface = t_InterfaceRoot.GetChild(0);
            t_F_Interface = t_InterfaceRoot.GetChild(1);
            // When IsHadTheMoveDir is 0, no special part is taken. Otherwise the root's last child
            // is used and moves with the top group in height changes.
            t_R_SpecialPart = (_selfTransC.IsHadTheMoveDir == 0) ? null : t_transformRoot.GetChild(t_transformRoot.childCount - 1);

            //part1 - 主轴架 - 多个大小的零件
            t_F_L_Leg = t_transformRoot.Find("前左腿");
            t_F_R_Leg = t_transformRoot.Find("前右腿");
            t_R_L_Leg = t_transformRoot.Find("后左腿");
            t_R_R_Leg = t_transformRoot.Find("后右腿");

            t_F_L_Foot = t_transformRoot.Find("前左脚");
            t_F_R_Foot = t_transformRoot.Find("前右脚");
            t_R_L_Foot = t_transformRoot.Find("后左脚");
            t_R_R_Foot = t_transformRoot.Find("后右脚");

            t_F_T_HorBar = t_transformRoot.Find("前上横梁");
            t_R_T_HorBar = t_transformRoot.Find("后上横梁");

            t_L_VertBeam = t_transformRoot.Find("左上竖梁");
            t_R_VertBeam = t_transformRoot.Find("右上竖梁");

        }
        #endregion

        protected void ResetTheAdsorption()
        {
            // Starts a drag move on the owner and then auto-binds, so the owner's connections are
            // found again at its new size.
            _adsorptionSystem.Call_StartDragMove(_selfTransC.Owner);
            _adsorptionSystem.Call_OnAutoBind();
        }

        //不同方向不同零件

        #region 改变长度
        //改变长度：设置为长度的1/2
        protected virtual void AddChangeLengthPart_Front()
        {
            AddObjToList(_length_Front_Objs, t_F_L_Leg);
            AddObjToList(_length_Front_Objs, t_F_R_Leg);
            AddObjToList(_length_Front_Objs, t_F_L_Foot);
            AddObjToList(_length_Front_Objs, t_F_R_Foot);
            AddObjToList(_length_Front_Objs, t_F_T_HorBar);
            AddObjToList(_length_Front_Objs, t_F_Interface);
        }

        protected virtual void AddChangeLengthPart_Middle()
        {
            AddObjToList(_length_Middle_Objs, t_L_VertBeam);
            AddObjToList(_length_Middle_Objs, t_R_VertBeam);
        }

        protected virtual void AddChangeLengthPart_Rear()
        {
            AddObjToList(_length_Rear_Objs, t_R_L_Leg);
            AddObjToList(_length_Rear_Objs, t_R_R_Leg);
            AddObjToList(_length_Rear_Objs, t_R_L_Foot);
            AddObjToList(_length_Rear_Objs, t_R_R_Foot);
            AddObjToList(_length_Rear_Objs, t_R_T_HorBar);
            AddObjToList(_length_Rear_Objs, t_R_Interface);
        }

        protected virtual bool ChangeLength(float t_newLength)
        {
            var t_lengthChange = t_newLength - _sizeOfBeforeEdit.z;
            // Changes under 0.01 return false and leave the baseline unchanged, so the next call
            // still measures from the old length.
            if (Mathf.Abs(t_lengthChange) < 0.01f) return false;

            var i = 0;
            //前后: 相反或相同
            var t_frontsMove = Vector3.forward * (t_lengthChange * 0.5f);
            for (i = 0; i < _length_Front_Objs.Count; i++)
            {
                _length_Front_Objs[i].localPosition += t_frontsMove;
            }
            for (i = 0; i < _length_Rear_Objs.Count; i++)
            {
                _length_Rear_Objs[i].localPosition -= t_frontsMove;
            }
            //变长变形-直接等比例
            t_lengthChange /= _defaultLengthOfVertBeam;
            t_frontsMove = Vector3.zero;
             t_frontsMove.z = t_lengthChange;
            for (i = 0; i < _length_Middle_Objs.Count; i++)
            {
                _length_Middle_Objs[i].localScale += t_frontsMove;
            }

            // The baseline is written only after the parts have moved, which keeps it equal to the
            // size the parts now show.
            _sizeOfBeforeEdit.z = t_newLength;

            return true;
        }
        #endregion

        #region 改变宽度
        protected virtual void AddChangeWidthPart_Left()
        {
            AddObjToList(_width_Left_Objs, t_F_L_Leg);
            AddObjToList(_width_Left_Objs, t_R_L_Leg);
            AddObjToList(_width_Left_Objs, t_F_L_Foot);
            AddObjToList(_width_Left_Objs, t_R_L_Foot);
            AddObjToList(_width_Left_Objs, t_L_VertBeam);
        }

        protected virtual void AddChangeWidthPart_Middle()
        {
            AddObjToList(_width_Middle_Objs, t_F_T_HorBar);
            AddObjToList(_width_Middle_Objs, t_R_T_HorBar);
        }

        protected virtual void AddChangeWidthPart_Right()
        {
            AddObjToList(_width_Right_Objs, t_F_R_Leg);
            AddObjToList(_width_Right_Objs, t_R_R_Leg);
            AddObjToList(_width_Right_Objs, t_F_R_Foot);
            AddObjToList(_width_Right_Objs, t_R_R_Foot);
            AddObjToList(_width_Right_Objs, t_R_VertBeam);
        }

        protected virtual bool ChangeWidth(float t_newWidth)
        {
            var t_widthChange = t_newWidth - _sizeOfBeforeEdit.x;
            // Same rule as length on x: below 0.01 nothing moves and the baseline stays.
            if (Mathf.Abs(t_widthChange) < 0.01f) return false;

            var i = 0;
            // Right parts move +half on local x and left parts −half; widening by 0.6 moves each
            // side by 0.3.
            var t_widthMoveOff = Vector3.right * (t_widthChange * 0.5f);
            for (i = 0; i < _width_Right_Objs.Count; i++)
            {
                _width_Right_Objs[i].localPosition += t_widthMoveOff;
            }
            for (i = 0; i < _width_Left_Objs.Count; i++)
            {
                _width_Left_Objs[i].localPosition -= t_widthMoveOff;
            }
            //变长变形-直接等比例
            t_widthChange /= _defaultWidthOfHorBar;
             t_widthMoveOff = Vector3.zero;
            t_widthMoveOff.x = t_widthChange;
            for (i = 0; i < _width_Middle_Objs.Count; i++)
            {
                _width_Middle_Objs[i].localScale += t_widthMoveOff;
            }
            _sizeOfBeforeEdit.x = t_newWidth;
            return true;
        }
        #endregion

        #region 改变高度
        protected virtual void AddChangeHeightPart_Top()
        {
            AddObjToList(_height_Top_Objs, t_F_T_HorBar);
            AddObjToList(_height_Top_Objs, t_R_T_HorBar);
            AddObjToList(_height_Top_Objs, t_L_VertBeam);
            AddObjToList(_height_Top_Objs, t_R_VertBeam);
            AddObjToList(_height_Top_Objs, t_InterfaceRoot);
            AddObjToList(_height_Top_Objs, t_R_SpecialPart);
        }

        protected virtual void AddChangeHeightPart_Middle()
        {
            AddObjToList(_height_Middle_Objs, t_F_L_Leg);
            AddObjToList(_height_Middle_Objs, t_F_R_Leg);
            AddObjToList(_height_Middle_Objs, t_R_L_Leg);
            AddObjToList(_height_Middle_Objs, t_R_R_Leg);

        }

        protected virtual void AddChangeHeightPart_Botton()
        {
            AddObjToList(_height_Botton_Objs, t_F_L_Foot);
            AddObjToList(_height_Botton_Objs, t_F_R_Foot);
            AddObjToList(_height_Botton_Objs, t_R_L_Foot);
            AddObjToList(_height_Botton_Objs, t_R_R_Foot);
        }

        //上下腿相同，与其他部件不同 - 特殊处理
        protected virtual bool ChangeHeight(float t_newHeight)
        {
            var t_heightChange = t_newHeight - _sizeOfBeforeEdit.y;
            // Same 0.01 threshold as the other axes; in that case no part moves and the model is
            // not moved.
            if (Mathf.Abs(t_heightChange) < 0.01f) return false;

            var i = 0;
            var t_obj = _selfTransC.Owner.ModelTrans;

            var t_heightMoveOff = Vector3.up * (t_heightChange * 0.5f);
            //上面为 heightMoveOff, 下为 -heightMoveOff, 符合：局部坐标发生变化 - 同时改变位置
            for (i = 0; i < _height_Top_Objs.Count; i++)
            {
                // Top parts rise by half the change and bottom parts (feet) drop by half, both in
                // local space.
                _height_Top_Objs[i].localPosition += t_heightMoveOff;
            }
            for (i = 0; i < _height_Botton_Objs.Count; i++)
            {
                _height_Botton_Objs[i].localPosition -= t_heightMoveOff;
            }

            //身体移动 - 往哪边 - 主对象
            t_heightMoveOff = t_obj.up * (t_heightChange * 0.5f);
            _selfTransC.SetTheModelsPos(_selfTransC.GetTheModelsPos() + t_heightMoveOff);

            //上下腿动态变形
            t_heightChange /= _defaultHighOfLeg;
            t_heightMoveOff = Vector3.zero;
             t_heightMoveOff.y = t_heightChange;
            for (i = 0; i < _height_Middle_Objs.Count; i++)
            {
                _height_Middle_Objs[i].localScale += t_heightMoveOff;
            }
            // Baseline height is updated last, so the next call measures from this new height.
            _sizeOfBeforeEdit.y = t_newHeight;

            return true;
        }
        #endregion
    }
}
