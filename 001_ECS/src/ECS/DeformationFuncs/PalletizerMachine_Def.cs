/*
 * Resizes a palletizer model in width and height by moving, scaling and resizing named child
 * transforms and box colliders. OnEnterTheFuncs records the entity and its current size.
 * InitThisFuncs then resolves the parts by name and sorts them into left/middle/right and
 * top/middle/bottom lists. ChangeWidth and ChangeHeight take the difference from
 * _sizeOfBeforeEdit, split it equally between the two outer groups, scale the middle group by that
 * difference divided by a stored default, and update the colliders. SetTheDeformationPartsLength
 * must supply non-zero defaults before any resize, because they are used as divisors.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ECS.DeformationFuncs
{
    /// <summary>
    /// 码垛机
    /// </summary>
    public class PalletizerMachine_Def : BaseDeformation
    {
        //宽____________________________________________________________________________
        //底部一体
        #region Property

        /// <summary>控制宽度拉伸、定位的部件 ，左</summary>
        protected List<Transform> _width_Left_Objs;

        /// <summary>控制宽度拉伸、定位的部件  ，中</summary>
        protected List<Transform> _width_Middle_Objs;

        /// <summary>控制宽度拉伸、定位的部件 ，右</summary>
        protected List<Transform> _width_Right_Objs;


        //高____________________________________________________________________________
        /// <summary>控制高度拉伸、定位的部件，上</summary>
        protected List<Transform> _height_Top_Objs;

        /// <summary>控制高度拉伸、定位的部件，中</summary>
        protected List<Transform> _height_Middle_Objs;

        /// <summary>控制高度拉伸、定位的部件，下</summary>
        protected List<Transform> _height_Botton_Objs;
        #endregion

        #region 零件 引用
        /// <summary>
        /// Resolved by name in GetTheModelParts. The protected references are also visible to
        /// subclasses.
        /// </summary>
        private Transform t_ChainMachine;
        /// <summary> 顶部</summary>
        private Transform t_T_Parts;
        private Transform t_L_T_VertBeam;
        private Transform t_R_T_VertBeam;
        private Transform t_F_L_T_Foot;
        private Transform t_F_R_T_Foot;
        private Transform t_R_L_T_Foot;
        private Transform t_R_R_T_Foot;
        protected Transform t_F_T_HorBar;
        protected Transform t_R_T_HorBar;

        /// <summary> 左侧</summary>
        private Transform t_L_Parts;
        private Transform t_L_B_VertBeam;
        private Transform t_F_L_B_Bracket;
        private Transform t_R_L_B_Bracket;
        protected Transform t_F_L_B_Foot;
        protected Transform t_R_L_B_Foot;
        protected Transform t_L_Chassis;
        private Transform t_F_L_T_Bracket;
        private Transform t_R_L_T_Bracket;

        /// <summary> 右侧</summary>
        private Transform t_R_Parts;
        private Transform t_R_B_VertBeam;
        private Transform t_F_R_B_Bracket;
        private Transform t_R_R_B_Bracket;
        protected Transform t_F_R_B_Foot;
        protected Transform t_R_R_B_Foot;
        protected Transform t_R_Chassis;
        private Transform t_F_R_T_Bracket;
        private Transform t_R_R_T_Bracket;
        protected Transform t_F_B_HorBar;
        protected Transform t_R_B_HorBar;

        /// <summary> 载货台</summary>
        protected Transform t_LoadingDock;
        protected Transform t_F_L_Forks;
        protected Transform t_F_R_Forks;
        protected Transform t_R_L_Forks;
        protected Transform t_R_R_Forks;
		
		/// <summary>
		/// Last applied size, with x as width and y as height here; each Change* method measures
		/// from it.
		/// </summary>
		protected Vector3 _sizeOfBeforeEdit;
        #endregion

        #region 各个组件的长度


        /// <summary>
        /// 物体生成时的部件长度和可编辑尺寸
        /// </summary>
        /// <param name="t_transC"></param>
        public override bool OnEnterTheFuncs(TransformComponent t_transC)
        {
            // No part lookup happens here; only the entity, the reset flag and the baseline size
            // are set.
            _selfTransC = t_transC;
            _isInited = false;
            _sizeOfBeforeEdit = t_transC.GetTheModelsSize();
            return true;
        }

        /// <summary>
        /// 记录cube的原始尺寸
        /// </summary>
        protected float _defaultHighOfLeg;
        protected float _defaultLengthOfVertBeam;
        protected float _defaultWidthOfHorBar;
        public override void SetTheDeformationPartsLength(float t_length, float t_width, float t_height)
        {
            // The stored defaults are divisors: the height one for the middle height parts' scale
            // and the width one for the middle width parts'. The length value is stored but not
            // read in this class.
            _defaultHighOfLeg = t_height;
            _defaultLengthOfVertBeam = t_length;
            _defaultWidthOfHorBar = t_width;
        }
        #endregion

        /// <summary>
        /// Optional marker; it stays null unless the model's last child has the expected name.
        /// </summary>
        private Transform t_ConveyingDir;

        #region 组件
        //顶部
        protected BoxCollider t_TopPartsCollider;

        //左右两侧
        protected BoxCollider t_L_PartsCollider;
        /// <summary>
        /// Both side colliders are sized together in ChangeHeight.
        /// </summary>
        protected BoxCollider t_R_PartsCollider;
        #endregion

        /// <summary>
        /// 初始化
        /// </summary>
        protected override void InitThisFuncs()
        {
            // Every initialisation resolves the parts again from the current model, so references
            // from a previous entity are replaced.
            ResetTheDeformationPartsList();
            base.InitThisFuncs();
        }
        /************************************************************************************************************/
        protected void ResetTheDeformationPartsList()
        {
            // The first call allocates and later calls clear, so entries from an earlier build are
            // not kept twice.
            if (_width_Left_Objs == null)
            {
                InitializedThePartList();
            }
            else
            {
                _width_Left_Objs.Clear();
                _width_Middle_Objs.Clear();
                _width_Right_Objs.Clear();
                _height_Top_Objs.Clear();
                _height_Middle_Objs.Clear();
                _height_Botton_Objs.Clear();
            }
            // Parts must be resolved before the Add* calls read the references.
            GetTheModelParts(_selfTransC.Owner.ModelTrans);
            AddChangeWidthPart_Left();
            AddChangeWidthPart_Middle();
            AddChangeWidthPart_Right();
            AddChangeHeightPart_Top();
            AddChangeHeightPart_Middle();
            AddChangeHeightPart_Botton();
        }
        protected void InitializedThePartList()
        {
            // Capacities are starting sizes only.
            _width_Left_Objs = new List<Transform>(6);
            _width_Middle_Objs = new List<Transform>(4);
            _width_Right_Objs = new List<Transform>(6);

            _height_Top_Objs = new List<Transform>(9);
            _height_Middle_Objs = new List<Transform>(4);
            _height_Botton_Objs = new List<Transform>(9);
        }
        /// <summary>
        /// 给默认的几个变量赋值
        /// </summary>
        protected void GetTheModelParts(Transform t_transformRoot)
        {
            // Later lookups go through the section roots, so each section must exist before its
            // children are searched.
            t_ChainMachine = t_transformRoot.Find("链式机(双链)");
            /* 顶部 */
            t_T_Parts = t_transformRoot.Find("顶部");
            t_L_T_VertBeam = t_T_Parts.Find("左上竖梁");
            t_R_T_VertBeam = t_T_Parts.Find("右上竖梁");
            t_F_L_T_Foot = t_T_Parts.Find("前左上角");
            t_F_R_T_Foot = t_T_Parts.Find("前右上角");
            t_R_L_T_Foot = t_T_Parts.Find("后左上角");
            t_R_R_T_Foot = t_T_Parts.Find("后右上角");
            t_F_T_HorBar = t_T_Parts.Find("前上横梁");
            t_R_T_HorBar = t_T_Parts.Find("后上横梁");
            /* 左侧 */
            t_L_Parts = t_transformRoot.Find("左侧");
            t_F_L_B_Bracket = t_L_Parts.Find("前左下支架");
            t_R_L_B_Bracket = t_L_Parts.Find("后左下支架");
            t_F_L_B_Foot = t_L_Parts.Find("前左下角");
            t_R_L_B_Foot = t_L_Parts.Find("后左下角");
            t_L_B_VertBeam = t_L_Parts.Find("左下竖梁");
            t_L_Chassis = t_L_Parts.Find("左机箱");
            t_F_L_T_Bracket = t_L_Parts.Find("前左上支架");
            t_R_L_T_Bracket = t_L_Parts.Find("后左上支架");
            /* 右侧 */
            t_R_Parts = t_transformRoot.Find("右侧");
            t_F_R_B_Bracket = t_R_Parts.Find("前右下支架");
            t_R_R_B_Bracket = t_R_Parts.Find("后右下支架");
            t_F_R_B_Foot = t_R_Parts.Find("前右下角");
            t_R_R_B_Foot = t_R_Parts.Find("后右下角");
            t_R_B_VertBeam = t_R_Parts.Find("右下竖梁");
            t_R_Chassis = t_R_Parts.Find("右机箱");
            t_F_R_T_Bracket = t_R_Parts.Find("前右上支架");
            t_R_R_T_Bracket = t_R_Parts.Find("后右上支架");
            t_F_B_HorBar = t_transformRoot.Find("前下横梁");
            t_R_B_HorBar = t_transformRoot.Find("后下横梁");
            /* 载货台 */
            t_LoadingDock = t_transformRoot.Find("载货台");
            t_F_L_Forks = t_LoadingDock.Find("前左货叉");
            t_F_R_Forks = t_LoadingDock.Find("前右货叉");
            t_R_L_Forks = t_LoadingDock.Find("后左货叉");
            t_R_R_Forks = t_LoadingDock.Find("后右货叉");
            /* 输送方向 */
            t_ConveyingDir = t_transformRoot.GetChild(t_transformRoot.childCount - 1);
            if (!t_ConveyingDir.name.Equals("输送方向"))
            {
                t_ConveyingDir = null;
            }
            // The colliders sit on the section roots, so resizing them changes each section's
            // whole collision box.
            t_TopPartsCollider = t_T_Parts.GetComponent<BoxCollider>();
            t_L_PartsCollider = t_L_Parts.GetComponent<BoxCollider>();
            t_R_PartsCollider = t_R_Parts.GetComponent<BoxCollider>();
        }

        /************************************************************************************************************/

        #region 拼接整体的大小改变
        public override bool Call_SetTheSizeOfEntity(Vector3 t_newsize)
        {
            // Applies width and then height; the z component is ignored.
            CheckAndInitThisFuncs();
            ChangeWidth(t_newsize.x);
            ChangeHeight(t_newsize.y);
            return true;
        }
        /// <summary>
        /// Same height path as Call_SetTheSizeOfEntity, for callers that change one axis only.
        /// </summary>
        public void SetTheHeightOfWrappingMachine(float t_height)//还有其他因素影响高度改变
        {
            CheckAndInitThisFuncs();
            ChangeHeight(t_height);
        }
        public void SetTheWidthOfWrappingMachine(float t_width)//还有其他因素影响宽度改变
        {
            CheckAndInitThisFuncs();
            ChangeWidth(t_width);
        }
        #endregion

        //_______________________

        /// <summary>
        /// 改变宽度
        /// </summary>
        protected void AddChangeWidthPart_Left()
        {
            // The left group moves toward -x by half of any width change.
            AddObjToList(_width_Left_Objs, t_L_Parts);
            AddObjToList(_width_Left_Objs, t_F_L_T_Foot);
            AddObjToList(_width_Left_Objs, t_R_L_T_Foot);
            AddObjToList(_width_Left_Objs, t_L_T_VertBeam);
            AddObjToList(_width_Left_Objs, t_F_L_Forks);
            AddObjToList(_width_Left_Objs, t_R_L_Forks);
        }
        protected void AddChangeWidthPart_Middle()
        {
            // The middle group is the four horizontal bars, which are scaled in x rather than
            // moved.
            AddObjToList(_width_Middle_Objs, t_F_B_HorBar);
            AddObjToList(_width_Middle_Objs, t_R_B_HorBar);

            AddObjToList(_width_Middle_Objs, t_F_T_HorBar);
            AddObjToList(_width_Middle_Objs, t_R_T_HorBar);
        }
        protected void AddChangeWidthPart_Right()
        {
            // The right group mirrors the left and moves toward +x.
            AddObjToList(_width_Right_Objs, t_R_Parts);
            AddObjToList(_width_Right_Objs, t_F_R_T_Foot);
            AddObjToList(_width_Right_Objs, t_R_R_T_Foot);
            AddObjToList(_width_Right_Objs, t_R_T_VertBeam);
            AddObjToList(_width_Right_Objs, t_F_R_Forks);
            AddObjToList(_width_Right_Objs, t_R_R_Forks);
        }
		
		protected bool ChangeWidth(float t_newWidth)
        {
            // For example, baseline 2.0 and new width 2.4 give 0.4, so right parts move +0.2 and
            // left parts -0.2 in local x.
            float subValue = t_newWidth - _sizeOfBeforeEdit.x;
            // Changes under 0.01 return false and leave both the baseline and the collider
            // unchanged, so small steps accumulate.
            if (Mathf.Abs(subValue) < 0.01f) return false;
            int index = 0;
            Vector3 subVec = Vector3.right * (subValue * 0.5f);
            for (index = 0; index < _width_Right_Objs.Count; index++)
            {
                _width_Right_Objs[index].localPosition += subVec;
            }
            for (index = 0; index < _width_Left_Objs.Count; index++)
            {
                _width_Left_Objs[index].localPosition -= subVec;
            }
            // With _defaultWidthOfHorBar at 2.0, the 0.4 difference adds 0.2 to each bar's
            // localScale.x. A zero default would give an infinite or NaN scale.
            subValue = subValue / _defaultWidthOfHorBar;
            subVec = Vector3.zero;
            subVec.x = subValue;
            for (index = 0; index < _width_Middle_Objs.Count; index++)
            {
                _width_Middle_Objs[index].localScale += subVec;
            }
            // The baseline is updated before the collider, so the next call measures from 2.4.
            _sizeOfBeforeEdit.x = t_newWidth;

            Vector3 tempVec = t_TopPartsCollider.size;
            // The top collider is 0.8 narrower than the model, e.g. 1.6 for a width of 2.4; its
            // other axes keep their values.
            tempVec.x = t_newWidth - 0.8f;
            t_TopPartsCollider.size = tempVec;
            return true;
        }
        /// <summary>
        /// 更改高度
        /// </summary>
        protected void AddChangeHeightPart_Top()
        {
            // The top group (t_T_Parts, t_LoadingDock, t_ConveyingDir, the upper brackets and both
            // chassis) rises by half of any height change.
            AddObjToList(_height_Top_Objs, t_T_Parts);
            AddObjToList(_height_Top_Objs, t_LoadingDock);
            AddObjToList(_height_Top_Objs, t_ConveyingDir);
            AddObjToList(_height_Top_Objs, t_F_L_T_Bracket);
            AddObjToList(_height_Top_Objs, t_R_L_T_Bracket);
            AddObjToList(_height_Top_Objs, t_F_R_T_Bracket);
            AddObjToList(_height_Top_Objs, t_R_R_T_Bracket);
            AddObjToList(_height_Top_Objs, t_L_Chassis);
            AddObjToList(_height_Top_Objs, t_R_Chassis);
        }
        protected void AddChangeHeightPart_Middle()
        {
            // The middle height group is the four lower brackets, which are scaled in y.
            AddObjToList(_height_Middle_Objs, t_F_L_B_Bracket);
            AddObjToList(_height_Middle_Objs, t_R_L_B_Bracket);
            AddObjToList(_height_Middle_Objs, t_F_R_B_Bracket);
            AddObjToList(_height_Middle_Objs, t_R_R_B_Bracket);
        }
        protected void AddChangeHeightPart_Botton()
        {
            // The bottom group, including t_ChainMachine and the lower horizontal bars, moves down
            // by half of any height change.
            AddObjToList(_height_Botton_Objs, t_ChainMachine);
            AddObjToList(_height_Botton_Objs, t_F_L_B_Foot);
            AddObjToList(_height_Botton_Objs, t_R_L_B_Foot);
            AddObjToList(_height_Botton_Objs, t_L_B_VertBeam);
            AddObjToList(_height_Botton_Objs, t_F_R_B_Foot);
            AddObjToList(_height_Botton_Objs, t_R_R_B_Foot);
            AddObjToList(_height_Botton_Objs, t_R_B_VertBeam);
            AddObjToList(_height_Botton_Objs, t_F_B_HorBar);
            AddObjToList(_height_Botton_Objs, t_R_B_HorBar);
        }
		
		protected bool ChangeHeight(float t_newHeight)
        {
            // For example, baseline 1.5 and new height 1.9 give 0.4, so top parts move +0.2 and
            // bottom parts -0.2 in local y.
            float subValue = t_newHeight - _sizeOfBeforeEdit.y;
            if (Mathf.Abs(subValue) < 0.01f) return false;
            int index = 0;
            // Part shifts below are in each part's parent space, while the model shift uses the
            // model's world up direction.
            Transform coreModel = _selfTransC.Owner.ModelTrans;
            Vector3 subVec = Vector3.up * (subValue * 0.5f);
            for (index = 0; index < _height_Top_Objs.Count; index++)
            {
                _height_Top_Objs[index].localPosition += subVec;
            }
            for (index = 0; index < _height_Botton_Objs.Count; index++)
            {
                _height_Botton_Objs[index].localPosition -= subVec;
            }
            subVec = coreModel.up * (subValue * 0.5f);
            // The whole model then moves 0.2 along its own up. With unit scale, the bottom ends
            // near its old world position and the top about 0.4 higher.
            _selfTransC.SetTheModelsPos(_selfTransC.GetTheModelsPos() + subVec);
            // The lower brackets scale by 0.4 / _defaultHighOfLeg, e.g. +0.5 in y for a default of
            // 0.8.
            subValue = subValue / _defaultHighOfLeg;
            subVec = Vector3.zero;
            subVec.y = subValue;
            for (index = 0; index < _height_Middle_Objs.Count; index++)
            {
                _height_Middle_Objs[index].localScale += subVec;
            }

            // Both side colliders take the full new height. The right collider also copies the
            // left one's x and z, because it is assigned the same vector.
            Vector3 tempVec = t_L_PartsCollider.size;
            tempVec.y = t_newHeight;
            t_L_PartsCollider.size = tempVec;
            t_R_PartsCollider.size = tempVec;
            // The baseline is recorded last, after all parts and colliders reflect the new height.
            _sizeOfBeforeEdit.y = t_newHeight;
            return true;
        }
    }
}
