/*
 * Reshapes a stacker model in place by moving and scaling its named child transforms. An entry
 * method stores the root and the size before editing, then a Reset method looks children up by
 * name and sorts them into end and middle lists (front/middle/rear, top/middle/bottom or
 * left/middle/right). A Call_Set method then passes the new size to a Change method, which shifts
 * the two end lists by half the change in opposite directions and adds the change, divided by a
 * default size, to the middle list's scale. OnInitialized must run before any Reset, and the
 * SetTheDeformationParts methods must supply the default sizes before any Change that divides by
 * them.
 */
using System.Collections.Generic;
using UnityEngine;
namespace ECS.DeformationFuncs
{
    /// <summary>
    /// 堆垛机 的形变功能类
    /// </summary>
    public class ForkStacker_Def
    {
        #region 零部件

        /// 
        /// 固定的对象-----------------------------------------------
        ///
        #region Field

        /// <summary>
        /// 形变物体的根节点
        /// </summary>
        private Transform _modelRoot;
        /// <summary>
        /// 上一次编辑前的地轨长度
        /// </summary>
        private float _oldTrackLength;


        #region  地轨部分-------------------------------------------

        /// <summary>
        /// 地轨（总节点）
        /// </summary>
        private Transform _LandTracks;

        /// <summary>
        /// 阻挡器[A,B]
        /// </summary>
        private Transform[] _blockers;

        /// <summary>
        /// 底座[中]
        /// </summary>
        private Transform _bottomSlider_C;

        /// <summary>
        /// 底座[前]
        /// </summary>
        private Transform _bottomSlider_F;

        /// <summary>
        /// 底座[后]
        /// </summary>
        private Transform _bottomSlider_B;

        /// <summary>
        /// 动力部分（总节点）
        /// </summary>
        protected Transform _MotorPart;

        /// <summary>
        /// 爬篓
        /// </summary>
        protected Transform _WorkBasket;

        /// <summary>
        /// 载货台（总节点）
        /// </summary>
        private Transform _liftingObj;

        /// <summary>
        /// 保护架（总节点）[前]
        /// </summary>
        private Transform _lifting_GuardBar_F;

        /// <summary>
        /// 保护架（总节点）[后]
        /// </summary>
        private Transform _lifting_GuardBar_B;

        /// <summary>
        /// 保护架（总节点）[上]
        /// </summary>
        private Transform _lifting_GuardBar_T;

        /// <summary>
        /// 载货台底板
        /// </summary>
        private Transform _lifting_Ground;

        /// <summary>
        /// 前货叉（外）
        /// </summary>
        private Transform _lifting_Forklift_FW;

        /// <summary>
        /// 后货叉（外）
        /// </summary>
        private Transform _lifting_Forklift_BW;

        /// <summary>
        /// 前货叉（中）
        /// </summary>
        private Transform _lifting_Forklift_FC;

        /// <summary>
        /// 后货叉（中）
        /// </summary>
        private Transform _lifting_Forklift_BC;

        /// <summary>
        /// 前货叉（内）
        /// </summary>
        private Transform _lifting_Forklift_FN;

        /// <summary>
        /// 后货叉（内）
        /// </summary>
        private Transform _lifting_Forklift_BN;
        #endregion

        #region 天轨部分------------------------------------------
        /// <summary>
        /// 天轨（总节点）
        /// </summary>
        private Transform _spaceTracks;

        /// <summary>
        /// 顶座[中]
        /// </summary>
        private Transform _topSlider_C;

        /// <summary>
        /// 顶座[前]
        /// </summary>
        private Transform _topSlider_F;

        /// <summary>
        /// 顶座[后]
        /// </summary>
        private Transform _topSlider_B;
        #endregion
        /// <summary>
        /// 立柱[1,2]
        /// </summary>
        private Transform[] _pillars;
        
        #region 长度部分

        /// <summary>
        /// 轨道长度变化时【前】 部分变化的节点集合
        /// </summary>
        protected List<Transform> _length_Front_Objs;


        /// <summary>
        /// 轨道长度变化时【中】 部分变化的节点集合
        /// </summary>
        protected List<Transform> _length_Middle_Objs;

        /// <summary>
        /// 轨道长度变化时【后】 部分变化的节点集合
        /// </summary>
        protected List<Transform> _length_Rear_Objs;

        #endregion

        #region 载货台长度部分

        /// <summary>
        /// 载货台长度变化时【前】 部分变化的节点集合
        /// </summary>
        protected List<Transform> _lengthOfFork_Front_Objs;


        /// <summary>
        /// 载货台长度变化时【中】 部分变化的节点集合
        /// </summary>
        protected List<Transform> _lengthOfFork_Middle_Objs;

        /// <summary>
        /// 载货台长度变化时【后】 部分变化的节点集合
        /// </summary>
        protected List<Transform> _lengthOfFork_Rear_Objs;

        #endregion

        #region 载货台宽度部分

        /// <summary>
        /// 载货台宽度变化时【左】 部分变化的节点集合
        /// </summary>
        protected List<Transform> _width_Left_Objs;


        /// <summary>
        /// 载货台宽度变化时【中】 部分变化的节点集合
        /// </summary>
        protected List<Transform> _width_Middle_Objs;

        /// <summary>
        /// 载货台宽度变化时【右】 部分变化的节点集合
        /// </summary>
        protected List<Transform> _width_Right_Objs;

        #endregion

        #region 高度部分

        /// <summary>
        /// 轨道高度变化时【上】 部分变化的节点集合
        /// </summary>
        protected List<Transform> _height_Top_Objs;


        /// <summary>
        /// 轨道高度变化时【中】 部分变化的节点集合
        /// </summary>
        protected List<Transform> _height_Middle_Objs;

        /// <summary>
        /// 轨道高度变化时【下】 部分变化的节点集合
        /// </summary>
        protected List<Transform> _height_Botton_Objs;

        #endregion

        /// <summary>
        /// 编辑前整体的尺寸
        /// </summary>
        protected Vector3 _sizeOfBeforeEdit;

        /// <summary>
        /// 默认的支架的高度
        /// </summary>
        protected float _defaultHighOfLeg;

        /// <summary>
        /// 默认的轨道长度
        /// </summary>
        protected float _defaultLengthOfTrack;

        /// <summary>
        /// 默认的横杆的宽度
        /// </summary>
        protected float _defaultWidthOfHorBar;

        /// <summary>
        /// 默认的货叉的长度
        /// </summary>
        protected float _defaultLengthOfForkLoad;
        #endregion

        #endregion

        #region Mono方法-----------------------------

        /// <summary>
        /// Allocates the two-slot arrays that UpdateTheForkStackerMode and the fork-length reset
        /// fill by index. Until this runs, _pillars and _blockers are null, so a Reset call before
        /// it throws. The fork-load default of 4.48 stays in force until
        /// SetTheDeformationPartsForkLoadLength replaces it.
        /// </summary>
        public void OnInitialized()
        {
            _blockers = new Transform[2];
            _pillars = new Transform[2];
            _defaultLengthOfForkLoad = 4.48f;
        }
        #endregion

        #region 形变方法-----------------------------

        /// <summary>
        /// 进入功能
        /// </summary>
        /// <param name="t_transC"></param>
        /// <param name="t_sizeOfBeforeEdit"></param>
        /// <param name="t_oldTrackLength"></param>
        public bool OnEnterTheFuncs(Transform t_transC, Vector3 t_sizeOfBeforeEdit, float t_oldTrackLength)
        {
            // Only stores the root and the baselines. Unlike the other entry methods it builds no
            // part lists, so a later Change call relies on lists filled by an earlier entry call.
            _modelRoot = t_transC;

            _sizeOfBeforeEdit = t_sizeOfBeforeEdit;
            _oldTrackLength = t_oldTrackLength;

            return true;
        }
        /// <summary>
        /// 进入功能-侧视图使用
        /// </summary>
        /// <param name="t_transC"></param>
        /// <param name="t_highOfBeforeEdit"></param>
        /// <param name="t_oldTrackLength"></param>
        public void Call_OnEnterTheFuncs(Transform t_transC, float t_highOfBeforeEdit, float t_oldTrackLength)
        {
            _modelRoot = t_transC;
            // Only the height component of the baseline is overwritten. The width and fork-length
            // components keep the values that earlier entry calls stored.
            _sizeOfBeforeEdit.y = t_highOfBeforeEdit;

            _oldTrackLength = t_oldTrackLength;

            // Rebuilds the track-length and height lists from the root just stored, so the Change
            // methods act on this model's parts.
            ResetTheDeformationPartsList_TrackLengthAndHigh();
        }
        /// <summary>
        /// 更换载货台长度
        /// </summary>
        /// <param name="t_transC"></param>
        /// <param name="t_forkLengthOfBeforeEdit"></param>
        public void Call_OnEnterTheFuncs_ForkLength(Transform t_transC, float t_forkLengthOfBeforeEdit)
        {
            _modelRoot = t_transC;
            // Stores the fork length as the z baseline that ChangeLength_Fork measures its delta
            // against.
            _sizeOfBeforeEdit.z = t_forkLengthOfBeforeEdit;

            // This reset dereferences the lifting node, so the root must have a 载货台 child or the
            // call throws.
            ResetTheDeformationPartsList_LengthOfForkLoad();
        }
        /// <summary>
        /// 更换载货台宽度
        /// </summary>
        /// <param name="t_transC"></param>
        /// <param name="t_forkWidthOfBeforeEdit"></param>
        public void Call_OnEnterTheFuncs_ForkWidth(Transform t_transC, float t_forkWidthOfBeforeEdit)
        {
            _modelRoot = t_transC;
            // Stores the width as the x baseline that ChangeWidth measures its delta against.
            _sizeOfBeforeEdit.x = t_forkWidthOfBeforeEdit;

            ResetTheDeformationPartsList_WidthOfForkLoad();
        }
        /// <summary>
        /// 设置实体的变长值
        /// </summary>
        /// <param name="t_newsize"></param>
        public bool Call_SetTheSizeOfEntity(Vector3 t_newsize)
        {
            return true;
        }
        /// <summary>
        /// 设置物体变形部分的长度值
        /// </summary>
        /// <param name="t_lengthOfTrack"></param>
        /// <param name="t_height"></param>
        public void SetTheDeformationPartsLength(float t_lengthOfTrack, float t_height)
        {
            // ChangeHeight divides its delta by _defaultHighOfLeg, and ChangeLength_Track divides
            // by _defaultLengthOfTrack. Scaling by delta/default lengthens a part whose unscaled
            // length equals the default by exactly delta.
            _defaultHighOfLeg = t_height;
            _defaultLengthOfTrack = t_lengthOfTrack;
        }
        public void SetTheDeformationPartsForkLoadLength(float t_lengthOfForkLoad)
        {
            // This is the divisor for the fork-length scale change, and it replaces the 4.48 set
            // in OnInitialized.
            _defaultLengthOfForkLoad = t_lengthOfForkLoad;
        }
        public void SetTheDeformationPartsForkLoadWidth(float t_widthOfForkLoad)
        {
            // This is the divisor for the width scale change in ChangeWidth, and nothing else in
            // this class sets it.
            _defaultWidthOfHorBar = t_widthOfForkLoad;
        }
        /// <summary>
        /// 设置堆垛机的大小
        /// </summary>
        /// <param name="t_newsize"></param>
        /// <returns></returns>
        public bool Call_SetTheSizeOfForkStacker(Vector3 t_newsize)
        {
            // Height is applied before width, and the z component of t_newsize is ignored. Each
            // axis has its own 0.01 threshold, and the result is true even when neither Change
            // call altered anything.
            ChangeHeight(t_newsize.y);
            ChangeWidth(t_newsize.x);
            return true;
        }
        public bool Call_SetTheHeightOfForkStacker(float t_newHigh)
        {
            ChangeHeight(t_newHigh);
            return true;
        }
        public void Call_SetTheTrackLength(float t_newLength)
        {
            // The bool from ChangeLength_Track is discarded, so callers cannot tell whether the
            // change fell under the threshold.
            ChangeLength_Track(t_newLength);
        }
        public void Call_SetTheForkLoadLength(float t_newLength)
        {
            ChangeLength_Fork(t_newLength);
        }
        public void Call_SetTheForkLoadWidth(float t_newWidth)
        {
            ChangeWidth(t_newWidth);
        }
        /// <summary>
        /// 是否显示天轨 / 构造堆垛机
        /// </summary>
        /// <param name="t_state"></param>
        /// <returns></returns>
        public bool Call_SetTheEnableStateOfTopTrack(bool t_state)
        {
            // _spaceTracks is assigned only in UpdateTheForkStackerMode. This call therefore needs
            // the track/height reset to have run on a root that has a 天轨 child.
            _spaceTracks.gameObject.SetActive(t_state);
            return true;
        }
        #endregion

        #region 辅助方法-----------------------------
        /// <summary>
        /// 重置轨道与高度的变化的零件表
        /// </summary>
        protected virtual void ResetTheDeformationPartsList_TrackLengthAndHigh()
        {
            //初始化形变零部件表
            if (_length_Front_Objs == null)
            {
                // The first call creates the lists and later calls clear them, so parts from an
                // earlier root never linger. The constructor arguments are starting capacities,
                // not limits. Only _length_Front_Objs is null-checked because all six lists are
                // created together.
                _length_Front_Objs = new List<Transform>(1);
                _length_Middle_Objs = new List<Transform>(2);
                _length_Rear_Objs = new List<Transform>(1);

                //拖拽变化高度入口[中,底]
                _height_Top_Objs = new List<Transform>(5);
                _height_Middle_Objs = new List<Transform>(2);

                _height_Botton_Objs = new List<Transform>(8);
            }
            else
            {
                _length_Front_Objs.Clear();
                _length_Middle_Objs.Clear();
                _length_Rear_Objs.Clear();

                //拖拽变化高度入口[中,底]
                _height_Top_Objs.Clear();
                _height_Middle_Objs.Clear();
                _height_Botton_Objs.Clear();
            }

            //获取堆垛机模型的组成部分
            UpdateTheForkStackerMode(_modelRoot);
            //添加[前] 部分
            AddChangeLengthPart_Track_Front();
            //添加[中] 部分
            AddChangeLengthPart_Track_Middle();
            //添加[后] 部分
            AddChangeLengthPart_Track_Rear();

            //添加[高度-上] 部分
            AddChangeHeightPart_Top();
            //添加[高度-中] 部分
            AddChangeHeightPart_Middle();
            //添加[高度-底] 部分
            AddChangeHeightPart_Botton();
        }
        /// <summary>
        /// 重置横杆宽度的变化的零件表
        /// </summary>
        protected virtual void ResetTheDeformationPartsList_WidthOfForkLoad()
        {
            //初始化形变零部件表
            if (_width_Left_Objs == null)
            {
                // The left and right lists receive no parts in this class. With them empty,
                // ChangeWidth only scales the middle list unless an override of
                // AddChangeWidthPart_Left or AddChangeWidthPart_Right adds parts.
                _width_Left_Objs = new List<Transform>(0);
                _width_Middle_Objs = new List<Transform>(1);
                _width_Right_Objs = new List<Transform>(0);
            }
            else
            {
                _width_Left_Objs.Clear();
                _width_Middle_Objs.Clear();
                _width_Right_Objs.Clear();
            }
            //找到载货台节点
            _liftingObj = _modelRoot.Find("载货台");

            //添加[左] 部分
            AddChangeWidthPart_Left();
            //添加[中] 部分
            AddChangeWidthPart_Middle();
            //添加[右] 部分
            AddChangeWidthPart_Right();

        }
        /// <summary>
        /// 重置载货台长度变化的零件表
        /// </summary>
        protected virtual void ResetTheDeformationPartsList_LengthOfForkLoad()
        {

            //初始化形变零部件表
            if (_lengthOfFork_Front_Objs == null)
            {
                // These lists are created on first use and cleared on later calls, so refilling
                // never duplicates parts.
                _lengthOfFork_Front_Objs = new List<Transform>(8);
                _lengthOfFork_Middle_Objs = new List<Transform>(4);
                _lengthOfFork_Rear_Objs = new List<Transform>(8);
            }
            else
            {
                _lengthOfFork_Front_Objs.Clear();
                _lengthOfFork_Middle_Objs.Clear();
                _lengthOfFork_Rear_Objs.Clear();


            }


            //获取节点
            _bottomSlider_B = _modelRoot.Find("底座-后");
            // The fork-length reset looks parts up itself instead of through
            // UpdateTheForkStackerMode, because it also needs the lifting sub-parts. A missing
            // child comes back null from Find, and AddObjToList then skips it.
            _bottomSlider_C = _modelRoot.Find("底座-中");
            _bottomSlider_F = _modelRoot.Find("底座-前");

            _topSlider_B = _modelRoot.Find("顶座-后");
            _topSlider_C = _modelRoot.Find("顶座-中");
            _topSlider_F = _modelRoot.Find("顶座-前");

            // This writes into the array allocated by OnInitialized.
            _pillars[0] = _modelRoot.Find("立柱-1");
            _pillars[1] = _modelRoot.Find("立柱-2");

            _MotorPart = _modelRoot.Find("动力部分");
            _WorkBasket = _modelRoot.Find("爬篓");
            _liftingObj = _modelRoot.Find("载货台");

            // These lookups dereference _liftingObj, so they throw if the root has no 载货台 child.
            _lifting_GuardBar_F = _liftingObj.Find("前护栏");
            _lifting_GuardBar_T = _liftingObj.Find("上护栏");
            _lifting_GuardBar_B = _liftingObj.Find("后护栏");
            _lifting_Ground = _liftingObj.Find("底板");

            _lifting_Forklift_FW = _liftingObj.Find("前外货叉");
            _lifting_Forklift_BW = _liftingObj.Find("后外货叉");
            _lifting_Forklift_FC = _liftingObj.Find("前中货叉");
            _lifting_Forklift_BC = _liftingObj.Find("后中货叉");
            _lifting_Forklift_FN = _liftingObj.Find("前内货叉");
            _lifting_Forklift_BN = _liftingObj.Find("后内货叉");


            //添加[前] 部分
            AddChangeLengthPart_Fork_Front();
            //添加[中] 部分
            AddChangeLengthPart_Fork_Middle();
            //添加[后] 部分
            AddChangeLengthPart_Fork_Rear();

        }

        /// <summary>
        /// 初始化零件表
        /// </summary>
        protected virtual void InitializedThePartList()
        {
            // Creates all twelve lists anew, which discards any parts they held.
            _length_Front_Objs = new List<Transform>(1);
            _length_Middle_Objs = new List<Transform>(2);
            _length_Rear_Objs = new List<Transform>(1);
            _lengthOfFork_Front_Objs = new List<Transform>(2);
            _lengthOfFork_Middle_Objs = new List<Transform>(3);
            _lengthOfFork_Rear_Objs = new List<Transform>(2);
            _width_Left_Objs = new List<Transform>(0);
            _width_Middle_Objs = new List<Transform>(1);
            _width_Right_Objs = new List<Transform>(0);
            _height_Top_Objs = new List<Transform>(3);
            _height_Middle_Objs = new List<Transform>(2);
            _height_Botton_Objs = new List<Transform>(5);
        }

        /// <summary>
        /// 更新堆垛机的形变部分节点值
        /// </summary>
        /// <param name="t_modelRoot"></param>
        private void UpdateTheForkStackerMode(Transform t_modelRoot)
        {
            // Transform.Find with a plain name searches only the root's direct children, so every
            // part must sit directly under the root. Absent parts come back null.
            _LandTracks = t_modelRoot.Find("地轨");
            _spaceTracks = t_modelRoot.Find("天轨");

            _blockers[0] = t_modelRoot.Find("地轨端头-A");
            _blockers[1] = t_modelRoot.Find("地轨端头-B");

            _bottomSlider_B = t_modelRoot.Find("底座-后");
            _bottomSlider_C = t_modelRoot.Find("底座-中");
            _bottomSlider_F = t_modelRoot.Find("底座-前");

            _topSlider_B = t_modelRoot.Find("顶座-后");
            _topSlider_C = t_modelRoot.Find("顶座-中");
            _topSlider_F = t_modelRoot.Find("顶座-前");

            _pillars[0] = t_modelRoot.Find("立柱-1");
            _pillars[1] = t_modelRoot.Find("立柱-2");

            _liftingObj = t_modelRoot.Find("载货台");
            _MotorPart = t_modelRoot.Find("动力部分");
            _WorkBasket = t_modelRoot.Find("爬篓");
        }

        /// <summary>
        /// 添加长度变化部分的零件[货叉[前]]
        /// </summary>
        protected virtual void AddChangeLengthPart_Fork_Front()
        {
            //1 前-----------------------------前
            AddObjToList(_lengthOfFork_Front_Objs, _pillars[1]);
            // Without a work basket the motor part moves with the front end. With one, the basket
            // takes the front slot and the rear list takes the motor part, so the motor part is in
            // exactly one end list.
            if (_WorkBasket == null) { AddObjToList(_lengthOfFork_Front_Objs, _MotorPart); }
            else { AddObjToList(_lengthOfFork_Front_Objs, _WorkBasket); }

            AddObjToList(_lengthOfFork_Front_Objs, _bottomSlider_F);
            AddObjToList(_lengthOfFork_Front_Objs, _topSlider_F);
            AddObjToList(_lengthOfFork_Front_Objs, _lifting_Forklift_FW);
            AddObjToList(_lengthOfFork_Front_Objs, _lifting_Forklift_FC);
            AddObjToList(_lengthOfFork_Front_Objs, _lifting_Forklift_FN);
            AddObjToList(_lengthOfFork_Front_Objs, _lifting_GuardBar_F);

        }

        /// <summary>
        /// 添加长度变化部分的零件[货叉[中]]
        /// </summary>
        protected virtual void AddChangeLengthPart_Fork_Middle()
        {
            // The middle parts are scaled, not moved, when the fork length changes.
            AddObjToList(_lengthOfFork_Middle_Objs, _topSlider_C);
            AddObjToList(_lengthOfFork_Middle_Objs, _bottomSlider_C);
            AddObjToList(_lengthOfFork_Middle_Objs, _lifting_GuardBar_T);
            AddObjToList(_lengthOfFork_Middle_Objs, _lifting_Ground);

        }

        /// <summary>
        /// 添加长度变化部分的零件[货叉[后]]
        /// </summary>
        protected virtual void AddChangeLengthPart_Fork_Rear()
        {
            AddObjToList(_lengthOfFork_Rear_Objs, _pillars[0]);
            if (_WorkBasket != null)
            {
                AddObjToList(_lengthOfFork_Rear_Objs, _MotorPart);
            }
            AddObjToList(_lengthOfFork_Rear_Objs, _bottomSlider_B);
            AddObjToList(_lengthOfFork_Rear_Objs, _topSlider_B);
            AddObjToList(_lengthOfFork_Rear_Objs, _lifting_Forklift_BW);
            AddObjToList(_lengthOfFork_Rear_Objs, _lifting_Forklift_BC);
            AddObjToList(_lengthOfFork_Rear_Objs, _lifting_Forklift_BN);
            AddObjToList(_lengthOfFork_Rear_Objs, _lifting_GuardBar_B);


        }

        /// <summary>
        /// 改变货叉长度
        /// </summary>
        /// <param name="t_newLength"></param>
        /// <returns></returns>
        protected virtual bool ChangeLength_Fork(float t_newLength)
        {

            // The delta is measured against the stored z baseline. Changes under 0.01 return false
            // without updating the baseline, so repeated tiny edits accumulate against the old
            // value until they pass the threshold.
            float delta = t_newLength - _sizeOfBeforeEdit.z;
            if (Mathf.Abs(delta) < 0.01f)
            {
                return false;
            }

            int i = 0;
            // Each end moves by half the delta, so the model grows evenly about its local origin.
            // For example, going from 4.48 to 5.48 moves the front parts +0.5 and the rear parts
            // -0.5 on local z.
            Vector3 ofs = Vector3.forward * (delta * 0.5f);

            for (i = 0; i < _lengthOfFork_Front_Objs.Count; i++)
            {
                _lengthOfFork_Front_Objs[i].localPosition += ofs;
            }

            for (i = 0; i < _lengthOfFork_Rear_Objs.Count; i++)
            {
                _lengthOfFork_Rear_Objs[i].localPosition -= ofs;
            }

            // Scale changes additively by delta over the default length. With a default of 4.48
            // and a delta of 1, the middle parts' z scale rises by about 0.223.
            delta /= _defaultLengthOfForkLoad;
            ofs = Vector3.zero;
            ofs.z = delta;

            for (i = 0; i < _lengthOfFork_Middle_Objs.Count; i++)
            {
                _lengthOfFork_Middle_Objs[i].localScale += ofs;
            }

            // Storing the new length makes the next call relative to this one. Without it, every
            // call would reapply the full change from the old baseline.
            _sizeOfBeforeEdit.z = t_newLength;

            return true;
        }
         

        /// <summary>
        /// 添加长度变化部分的零件[轨道[前]]
        /// </summary>
        protected virtual void AddChangeLengthPart_Track_Front()
        {
            // The front track list holds only end stop B, and the rear list holds end stop A.
            AddObjToList(_length_Front_Objs, _blockers[1]);


        }

        /// <summary>
        /// 添加长度变化部分的零件[轨道[中]]
        /// </summary>
        protected virtual void AddChangeLengthPart_Track_Middle()
        {
            // _spaceTracks is also in the height-top list, so it is scaled for track length and
            // moved for height.
            AddObjToList(_length_Middle_Objs, _spaceTracks);
            AddObjToList(_length_Middle_Objs, _LandTracks);

        }

        /// <summary>
        /// 添加长度变化部分的零件[轨道[后]]
        /// </summary>
        protected virtual void AddChangeLengthPart_Track_Rear()
        {
            AddObjToList(_length_Rear_Objs, _blockers[0]);

        }

        /// <summary>
        /// 改变堆垛机轨道长度
        /// </summary>
        /// <param name="t_newLength"></param>
        /// <returns></returns>
        protected virtual bool ChangeLength_Track(float t_newLength)
        {

            // This uses the same scheme as ChangeLength_Fork against _oldTrackLength. For example,
            // going from 10 to 12 with a default of 10 moves stop B +1 and stop A -1 on z, and
            // adds 0.2 to the z scale of both tracks.
            float delta = t_newLength - _oldTrackLength;
            if (Mathf.Abs(delta) < 0.01f)
            {
                return false;
            }

            int i = 0;
            Vector3 ofs = Vector3.forward * (delta * 0.5f);

            for (i = 0; i < _length_Front_Objs.Count; i++)
            {
                _length_Front_Objs[i].localPosition += ofs;
            }

            for (i = 0; i < _length_Rear_Objs.Count; i++)
            {
                _length_Rear_Objs[i].localPosition -= ofs;
            }

            delta /= _defaultLengthOfTrack;
            ofs = Vector3.zero;
            ofs.z = delta;

            for (i = 0; i < _length_Middle_Objs.Count; i++)
            {
                _length_Middle_Objs[i].localScale += ofs;
            }

            // Storing the new length makes the next call relative to this one.
            _oldTrackLength = t_newLength;

            return true;
        }
        

        /// <summary>
        /// 添加宽度变化部分的零件[[左]]
        /// </summary>
        protected virtual void AddChangeWidthPart_Left()
        {

        }

        /// <summary>
        /// 添加宽度变化部分的零件[[中]]
        /// </summary>
        protected virtual void AddChangeWidthPart_Middle()
        {
            AddObjToList(_width_Middle_Objs, _liftingObj);

        }

        /// <summary>
        /// 添加宽度变化部分的零件[右]]
        /// </summary>
        protected virtual void AddChangeWidthPart_Right()
        {

        }

        /// <summary>
        /// 改变货叉宽度
        /// </summary>
        /// <param name="t_newWidth"></param>
        /// <returns></returns>
        protected virtual bool ChangeWidth(float t_newWidth)
        {

            // The width delta is measured against the x baseline. Changes under 0.01 are ignored
            // without updating the baseline.
            float delta = t_newWidth - _sizeOfBeforeEdit.x;
            if (Mathf.Abs(delta) < 0.01f)
            {
                return false;
            }


            int i = 0; 
            // Right-side parts move by +x and left-side parts by -x, each half the delta.
            Vector3 ofs = Vector3.right * (delta * 0.5f);

            for (i = 0; i < _width_Right_Objs.Count; i++)
            {
                _width_Right_Objs[i].localPosition += ofs;
            }

            for (i = 0; i < _width_Left_Objs.Count; i++)
            {
                _width_Left_Objs[i].localPosition -= ofs;
            }



            // For example, a default of 2 and a width change from 2 to 3 adds 0.5 to the x scale
            // of the lifting node.
            delta /= _defaultWidthOfHorBar;
            ofs = Vector3.zero;
            ofs.x = delta;
            for (i = 0; i < _width_Middle_Objs.Count; i++)
            {
                _width_Middle_Objs[i].localScale += ofs;
            }

            _sizeOfBeforeEdit.x = t_newWidth;

            return true;
        }


        /// <summary>
        /// 添加高度变化部分的零件[[上]]
        /// </summary>
        protected virtual void AddChangeHeightPart_Top()
        {
            // Top parts move up by half of any height change. A null work basket is skipped by
            // AddObjToList.
            AddObjToList(_height_Top_Objs, _spaceTracks);
            AddObjToList(_height_Top_Objs, _topSlider_B);
            AddObjToList(_height_Top_Objs, _topSlider_F);
            AddObjToList(_height_Top_Objs, _topSlider_C);
            AddObjToList(_height_Top_Objs, _WorkBasket);
        }

        /// <summary>
        /// 添加高度变化部分的零件[[中]]
        /// </summary>
        protected virtual void AddChangeHeightPart_Middle()
        {
            // The pillars are the only height parts that are scaled rather than moved.
            AddObjToList(_height_Middle_Objs, _pillars[0]);
            AddObjToList(_height_Middle_Objs, _pillars[1]);

        }

        /// <summary>
        /// 添加高度变化部分的零件[[下]]
        /// </summary>
        protected virtual void AddChangeHeightPart_Botton()
        {
            // Bottom parts, including the lifting node, move down by half the height change.
            AddObjToList(_height_Botton_Objs, _blockers[0]);
            AddObjToList(_height_Botton_Objs, _blockers[1]);
            AddObjToList(_height_Botton_Objs, _LandTracks);
            AddObjToList(_height_Botton_Objs, _bottomSlider_B);
            AddObjToList(_height_Botton_Objs, _bottomSlider_F);
            AddObjToList(_height_Botton_Objs, _bottomSlider_C);
            AddObjToList(_height_Botton_Objs, _MotorPart);
            AddObjToList(_height_Botton_Objs, _liftingObj);

        }

        /// <summary>
        /// 改变高度
        /// </summary>
        /// <param name="t_newHeight"></param>
        /// <returns></returns>
        protected virtual bool ChangeHeight(float t_newHeight)
        {

            // The height delta is measured against the y baseline. Changes under 0.01 return false
            // and leave the baseline as it was.
            float delta = t_newHeight - _sizeOfBeforeEdit.y;
            if (Mathf.Abs(delta) < 0.01f)
            {
                return false;
            }

            int i = 0;
            Vector3 ofs;//位移方向
            #region 变化Pos
            float delta_tmp = delta;
            // For example, going from height 5 to 7 moves top parts +1 and bottom parts -1 on y.
            // With _defaultHighOfLeg at 5, the pillar y scale rises by 2/5 = 0.4.
            delta_tmp *= 0.5f;

            for (i = 0; i < _height_Top_Objs.Count; i++)
            {
                // localPosition is a Vector3 struct, so it is read, edited on y, and written back
                // as a whole.
                ofs = _height_Top_Objs[i].localPosition;
                ofs.y += delta_tmp;
                _height_Top_Objs[i].localPosition = ofs;
            }

            for (i = 0; i < _height_Botton_Objs.Count; i++)
            {
                ofs = _height_Botton_Objs[i].localPosition;
                ofs.y -= delta_tmp;
                _height_Botton_Objs[i].localPosition = ofs;
            }
            #endregion

            #region 变化Scale

            delta_tmp = delta / _defaultHighOfLeg;

            for (i = 0; i < _height_Middle_Objs.Count; i++)
            {
                ofs = _height_Middle_Objs[i].localScale;
                ofs.y += delta_tmp;
                _height_Middle_Objs[i].localScale = ofs;
            }

            #endregion

            // Storing the new height makes the next call relative to this one.
            _sizeOfBeforeEdit.y = t_newHeight;

            return true;
        }

        private bool AddObjToList(List<Transform> t_models, Transform t_obj)
        {
            // Nulls from failed Find lookups are dropped here, so the Change loops never touch a
            // missing part. None of the callers shown use the bool result.
            if (t_obj == null)
            {
                return false;
            }
            t_models.Add(t_obj);
            return true;
        }
        #endregion


    }
}
