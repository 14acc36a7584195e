/*
 * Resizes a stacker crane model by moving and stretching its named child parts along length, width
 * and height. InitThisFuncs looks the parts up by child name and sorts them into three groups per
 * axis: two outer groups and one middle group. Each Change method moves the outer groups apart or
 * together by half the size change and adds the change, divided by a default part length, to the
 * middle group's local scale. The last applied sizes are kept in _sizeOfBeforeEdit and
 * _oldTrackLength, so each call works only from the difference. The public Call methods run
 * CheckAndInitThisFuncs first, then write the new size back to the transform component.
 */
using UnityEngine;
using System.Collections.Generic;
using UniRx;

namespace ECS.DeformationFuncs
{
    /// <summary>
    /// 长宽高比例缩放堆垛机
    /// </summary>
    public class ForkStackerDeformation : BaseDeformation
    {
        //堆垛机变形组件
        private ForkStacker_DefComponent _forkStackerDefComponent;

        private Transform _modelRoot;

        //旧的天轨大小
        private float _oldTrackLength;

        //地轨 
        private Transform _LandTracks;
        //地轨端头
        private Transform[] _blockers;
        //底座
        private Transform _bottomSlider;
        //动力部分
        protected Transform _MotorPart;
        //爬笼
        protected Transform _WorkBasket;

        //载物台
        private Transform _liftingObj;

        //天轨
        private Transform _spaceTracks;
        //上滑块
        private Transform _topSlider;
        //立柱
        private Transform[] _pillars;

        #region 编辑中的数据
        //长度的配件列表 --- 前方
        protected List<Transform> _length_Front_Objs;

        //长度的配件列表 ---中间
        protected List<Transform> _length_Middle_Objs;

        //长度的配件列表 ---后方
        protected List<Transform> _length_Rear_Objs;

        //长度叉的长度的配件列表 --- 前方
        protected List<Transform> _lengthOfFork_Front_Objs;

        //长度叉的长度的配件列表 ---中间
        protected List<Transform> _lengthOfFork_Middle_Objs;

        //长度叉的长度的配件列表 ---后方
        protected List<Transform> _lengthOfFork_Rear_Objs;

        //宽度的配件列表 --- 左边
        protected List<Transform> _width_Left_Objs;

        //宽度的配件列表 ---中间
        protected List<Transform> _width_Middle_Objs;

        //宽度的配件列表 --- 右边
        protected List<Transform> _width_Right_Objs;

        //高度的配件列表----上部
        protected List<Transform> _height_Top_Objs;

        //高度的配件列表----中部
        protected List<Transform> _height_Middle_Objs;

        //高度的配件列表----下部
        protected List<Transform> _height_Botton_Objs;
        #endregion

        /// <summary>
        /// 编辑前的数值
        /// </summary>
        protected Vector3 _sizeOfBeforeEdit;

        /// <summary>
        /// 默认的立柱高度
        /// </summary>
        protected float _defaultHighOfLeg;
        /// <summary>
        /// 默认的立柱横梁长度
        /// </summary>
        protected float _defaultLengthOfVertBeam;

        /// <summary>
        /// 默认的横杆宽度
        /// </summary>
        protected float _defaultWidthOfHorBar;

        /// <summary>
        /// 默认的滑块长度
        /// </summary>
        protected float _defaultLengthOfSlider;

        
        #region 基础
        /// <summary>
        /// Runs once at setup, before any part lookup.
        /// </summary>
        public override void OnInitialized()
        {
            base.OnInitialized();

            // Both arrays hold exactly two slots because UpdateTheForkStackerMode writes indexes 0
            // and 1 into them without allocating them.
            _blockers = new Transform[2];
            _pillars = new Transform[2];

            // This is the divisor for fork length scaling; for example, a fork length change of
            // 0.448 adds 0.1 to each fork-middle part's z scale.
            _defaultLengthOfSlider = 4.48f;
        }


        public override bool OnEnterTheFuncs(TransformComponent t_transC)
        {
            base.OnEnterTheFuncs(t_transC);

            // Reads the deformation data of the entity that owns the selected transform.
            _forkStackerDefComponent = Coordinator.Instance.GetComponent<ForkStacker_DefComponent>(_selfTransC.Owner);
            // The stored size is multiplied by 0.01, so 250 becomes 2.5; the Change methods take
            // their deltas against these scaled values.
            _sizeOfBeforeEdit = (Vector3)_forkStackerDefComponent._SizeOfForkStacker.Value;
            _sizeOfBeforeEdit *= 0.01f;
            // The track length gets the same 0.01 scaling and is tracked apart from the z of
            // _sizeOfBeforeEdit.
            _oldTrackLength = _forkStackerDefComponent._TrackLength.Value * 0.01f;

            return true;
        }

        /// <summary>
        /// The generic size setter does nothing and reports success; this class resizes only
        /// through Call_SetTheSizeOfForkStacker and Call_SetTheTrackLength.
        /// </summary>
        public override bool Call_SetTheSizeOfEntity(Vector3 t_newsize)
        {
            return true;
        }

        /// <summary>
        /// The three values become the divisors that turn a size change into a scale change: height
        /// goes to the pillars, length to the tracks and width to the lifting platform. Each should
        /// be nonzero.
        /// </summary>
        public override void SetTheDeformationPartsLength(float t_length, float t_width, float t_height)
        {
            _defaultHighOfLeg = t_height;
            _defaultLengthOfVertBeam = t_length;
            _defaultWidthOfHorBar = t_width;
        }


        /// <summary>
        /// 修改堆垛机尺寸，面板上的 数值是厘米为单位
        /// </summary>
        /// <param name="t_newsize"></param>
        /// <returns></returns>
        public bool Call_SetTheSizeOfForkStacker(Vector3 t_newsize)
        {
            CheckAndInitThisFuncs();

            // Only y and x of t_newsize are applied here. Each Change call compares against
            // _sizeOfBeforeEdit, which is in the same units as t_newsize.
            ChangeHeight(t_newsize.y);
            ChangeWidth(t_newsize.x);

            //重写整体大小
            Vector3 tempsize = _selfTransC.GetTheModelsSize();
            // z is taken from the current model size, so the track length set by
            // Call_SetTheTrackLength is kept.
            tempsize.x = t_newsize.x;
            tempsize.y = t_newsize.y;
            _selfTransC.SetTheModelSize(tempsize);

            return true;
        }

        protected override void InitThisFuncs()
        {
            // _modelRoot is only stored here; the part lookup reads the owner's ModelTrans
            // directly.
            _modelRoot = _selfTransC.Owner.ModelTrans;

            // The part lists are rebuilt before the base initialisation runs.
            ResetTheDeformationPartsList();

            base.InitThisFuncs();
        }
        #endregion

        /// <summary>
        /// 设置天轨长度
        /// </summary>
        /// <param name="t_newLength">轨道长度</param>
        public void Call_SetTheTrackLength(float t_newLength)
        {
            CheckAndInitThisFuncs();

            // The model size z is written even when ChangeLength_Track skips a change smaller than
            // 0.01.
            ChangeLength_Track(t_newLength);
            Vector3 tempsize = _selfTransC.GetTheModelsSize();
            tempsize.z = t_newLength;
            _selfTransC.SetTheModelSize(tempsize);
        }

        /// <summary>
        /// 设置天轨是否显示
        /// </summary>
        /// <param name="t_state"></param>
        /// <returns></returns>
        public bool Call_SetTheEnableStateOfTopTrack(bool t_state)
        {
            CheckAndInitThisFuncs();

            // _spaceTracks is the child named by the top-track lookup in UpdateTheForkStackerMode.
            _spaceTracks.gameObject.SetActive(t_state);

            return true;
        }

        /// <summary>
        /// 重置变形对象列表
        /// </summary>
        protected virtual void ResetTheDeformationPartsList()
        {
            // The first list stands in for all twelve, because InitializedThePartList creates them
            // together. Later calls clear the lists so parts are not added twice.
            if (_length_Front_Objs == null)
            {
                InitializedThePartList();
            }
            else
            {
                _length_Front_Objs.Clear();
                _length_Middle_Objs.Clear();
                _length_Rear_Objs.Clear();

                _lengthOfFork_Front_Objs.Clear();
                _lengthOfFork_Middle_Objs.Clear();
                _lengthOfFork_Rear_Objs.Clear();

                _width_Left_Objs.Clear();
                _width_Middle_Objs.Clear();
                _width_Right_Objs.Clear();

                _height_Top_Objs.Clear();
                _height_Middle_Objs.Clear();
                _height_Botton_Objs.Clear();
            }



            // The lookup must come before the Add methods, since they read the fields it fills.
            UpdateTheForkStackerMode(_selfTransC.Owner.ModelTrans);

            AddChangeLengthPart_Fork_Front();
            AddChangeLengthPart_Fork_Middle();
            AddChangeLengthPart_Fork_Rear();

            AddChangeLengthPart_Track_Front();
            AddChangeLengthPart_Track_Middle();
            AddChangeLengthPart_Track_Rear();

            AddChangeWidthPart_Left();
            AddChangeWidthPart_Middle();
            AddChangeWidthPart_Right();

            AddChangeHeightPart_Top();
            AddChangeHeightPart_Middle();
            AddChangeHeightPart_Botton();
        }

        /// <summary>
        /// 初始化次级部件列表，所有部件列表都需要在这里初始化
        /// </summary>
        protected virtual void InitializedThePartList()
        {
            // The numbers are only starting capacities, and the lists grow as needed. The left and
            // right width lists start at 0 because their Add methods add nothing here.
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
        /// 将变形变回默认
        /// </summary>
        public override void OnResetTheDeformationToDefault()
        {
            // Resetting is handed to the component; no transforms are changed here.
            _forkStackerDefComponent.OnResetTheDeformationToDefault();
        }


        /// <summary>
        /// 向列表中加入变形对象
        /// </summary>
        /// <param name="t_modelRoot"></param>
        private void UpdateTheForkStackerMode(Transform t_modelRoot)
        {
            // Transform.Find with a plain name searches only direct children. A missing name
            // leaves the field null, and AddObjToList then skips it.
            _LandTracks = t_modelRoot.Find("地轨");
            _spaceTracks = t_modelRoot.Find("天轨");

            _blockers[0] = t_modelRoot.Find("地轨端头-1");
            _blockers[1] = t_modelRoot.Find("地轨端头-2");


            _bottomSlider = t_modelRoot.Find("底座");
            _topSlider = t_modelRoot.Find("顶座");

            _pillars[0] = t_modelRoot.Find("立柱-1");
            _pillars[1] = t_modelRoot.Find("立柱-2");

            _liftingObj = t_modelRoot.Find("载货台");

            _MotorPart = t_modelRoot.Find("动力部分");
            _WorkBasket = t_modelRoot.Find("爬篓");
        }

        #region 长度缩放相关功能
        protected virtual void AddChangeLengthPart_Fork_Front()
        {
            // Pillar 2 sits at the front end and moves forward as the fork lengthens.
            AddObjToList(_lengthOfFork_Front_Objs, _pillars[1]);

            // The motor part goes to the front group when there is no work basket, and to the rear
            // group when there is one, as the branch in AddChangeLengthPart_Fork_Rear shows.
            if (_WorkBasket == null)
            {
                AddObjToList(_lengthOfFork_Front_Objs, _MotorPart);
            }
        }

        protected virtual void AddChangeLengthPart_Fork_Middle()
        {
            AddObjToList(_lengthOfFork_Middle_Objs, _topSlider);
            AddObjToList(_lengthOfFork_Middle_Objs, _bottomSlider);
            AddObjToList(_lengthOfFork_Middle_Objs, _liftingObj);
        }

        protected virtual void AddChangeLengthPart_Fork_Rear()
        {
            AddObjToList(_lengthOfFork_Rear_Objs, _pillars[0]);

            if (_WorkBasket != null)
            {
                AddObjToList(_lengthOfFork_Rear_Objs, _MotorPart);
            }
        }

        /// <summary>
        /// 修改叉长度
        /// </summary>
        /// <param name="t_newLength"> 一般传进来来为 0.1 - 16 之间</param>
        /// <returns></returns>
        protected virtual bool ChangeLength_Fork(float t_newLength)
        {
            // Example: with a stored z of 3 and a new length of 3.448, the delta is 0.448. Front
            // parts move +0.224 in local z, rear parts move -0.224, and middle parts gain 0.448 /
            // 4.48 = 0.1 in z scale.
            float tt_deltaSize = t_newLength - _sizeOfBeforeEdit.z;

            // A skipped change leaves the stored size unchanged, so several small steps add up
            // until their total reaches 0.01.
            if (Mathf.Abs(tt_deltaSize) < 0.01f)
            {
                return false;
            }

            int i = 0;
            //设定位置修改值
            Vector3 tt_deltaPos = Vector3.forward * (tt_deltaSize * 0.5f);

            for (i = 0; i < _lengthOfFork_Front_Objs.Count; i++)
            {
                _lengthOfFork_Front_Objs[i].localPosition += tt_deltaPos;
            }


            for (i = 0; i < _lengthOfFork_Rear_Objs.Count; i++)
            {
                _lengthOfFork_Rear_Objs[i].localPosition -= tt_deltaPos;
            }

            //设定缩放值
            tt_deltaSize /= _defaultLengthOfSlider;
            // The same vector is reused for the scale step, with only z set.
            tt_deltaPos = Vector3.zero;
            tt_deltaPos.z = tt_deltaSize;

            for (i = 0; i < _lengthOfFork_Middle_Objs.Count; i++)
            {
                _lengthOfFork_Middle_Objs[i].localScale += tt_deltaPos;
            }

            // Storing the new length makes the next call work from this one.
            _sizeOfBeforeEdit.z = t_newLength;

            return true;
        }

        protected virtual void AddChangeLengthPart_Track_Front()
        {
            // Blocker 2 is the front end stop and blocker 0 the rear one, so the track ends move
            // outward as the middle stretches.
            AddObjToList(_length_Front_Objs, _blockers[1]);
        }

        protected virtual void AddChangeLengthPart_Track_Middle()
        {
            // The top track and the ground track both stretch in z; the top track also appears in
            // the height top group.
            AddObjToList(_length_Middle_Objs, _spaceTracks);
            AddObjToList(_length_Middle_Objs, _LandTracks);
        }

        protected virtual void AddChangeLengthPart_Track_Rear()
        {
            AddObjToList(_length_Rear_Objs, _blockers[0]);
        }

        /// <summary>
        /// 修改轨道长度
        /// </summary>
        /// <param name="t_newLength"> 一般传进来来为 0.1 - 16 之间</param>
        /// <returns></returns>
        protected virtual bool ChangeLength_Track(float t_newLength)
        {
            // Example: an old length of 10 and a new one of 12 give a delta of 2. The end stops
            // move ±1, and each track gains 2 / _defaultLengthOfVertBeam in z scale.
            float tt_deltaSize = t_newLength - _oldTrackLength;

            if (Mathf.Abs(tt_deltaSize) < 0.01f)
            {
                return false;
            }

            int i = 0;
            //设定位置修改值
            Vector3 tt_deltaPos = Vector3.forward * (tt_deltaSize * 0.5f);

            for (i = 0; i < _length_Front_Objs.Count; i++)
            {
                _length_Front_Objs[i].localPosition += tt_deltaPos;
            }


            for (i = 0; i < _length_Rear_Objs.Count; i++)
            {
                _length_Rear_Objs[i].localPosition -= tt_deltaPos;
            }

            //设定缩放值
            tt_deltaSize /= _defaultLengthOfVertBeam;
            tt_deltaPos = Vector3.zero;
            tt_deltaPos.z = tt_deltaSize;

            for (i = 0; i < _length_Middle_Objs.Count; i++)
            {
                _length_Middle_Objs[i].localScale += tt_deltaPos;
            }

            // This updates _oldTrackLength, not _sizeOfBeforeEdit.z, so track and fork lengths are
            // tracked apart.
            _oldTrackLength = t_newLength;

            return true;
        }
        #endregion

        #region 宽度缩放
        /// <summary>
        /// Left and right stay empty here, so a width change only scales the lifting platform,
        /// unless a subclass fills these groups.
        /// </summary>
        protected virtual void AddChangeWidthPart_Left()
        {
        }

        protected virtual void AddChangeWidthPart_Middle()
        {
            AddObjToList(_width_Middle_Objs, _liftingObj);
        }

        protected virtual void AddChangeWidthPart_Right()
        {
        }

        /// <summary>
        /// 修改宽度
        /// </summary>
        /// <param name="t_newWidth"> 一般传进来来为 0.1 - 16 之间</param>
        /// <returns></returns>
        protected virtual bool ChangeWidth(float t_newWidth)
        {
            // The left and right loops only matter for subclasses that fill those groups.
            float tt_deltaSize = t_newWidth - _sizeOfBeforeEdit.x;

            if (Mathf.Abs(tt_deltaSize) < 0.01f)
            {
                return false;
            }

            int i = 0;
            //设定位置修改值
            Vector3 tt_deltaPos = Vector3.right * (tt_deltaSize * 0.5f);

            for (i = 0; i < _width_Right_Objs.Count; i++)
            {
                _width_Right_Objs[i].localPosition += tt_deltaPos;
            }


            for (i = 0; i < _width_Left_Objs.Count; i++)
            {
                _width_Left_Objs[i].localPosition -= tt_deltaPos;
            }

            //设定缩放值
            tt_deltaSize /= _defaultWidthOfHorBar;
            tt_deltaPos = Vector3.zero;
            tt_deltaPos.x = tt_deltaSize;

            for (i = 0; i < _width_Middle_Objs.Count; i++)
            {
                _width_Middle_Objs[i].localScale += tt_deltaPos;
            }

            // The stored width is updated only after a change has been applied.
            _sizeOfBeforeEdit.x = t_newWidth;

            return true;
        }
        #endregion

        #region 高度缩放
        protected virtual void AddChangeHeightPart_Top()
        {
            // Top parts move up by half the height change.
            AddObjToList(_height_Top_Objs, _spaceTracks);
            AddObjToList(_height_Top_Objs, _topSlider);
            AddObjToList(_height_Top_Objs, _WorkBasket);
        }

        protected virtual void AddChangeHeightPart_Middle()
        {
            // Both pillars form the middle group, so they stretch in y instead of moving.
            AddObjToList(_height_Middle_Objs, _pillars[0]);
            AddObjToList(_height_Middle_Objs, _pillars[1]);
        }

        protected virtual void AddChangeHeightPart_Botton()
        {
            AddObjToList(_height_Botton_Objs, _blockers[0]);
            AddObjToList(_height_Botton_Objs, _blockers[1]);
            AddObjToList(_height_Botton_Objs, _LandTracks);
            AddObjToList(_height_Botton_Objs, _bottomSlider);
            // The motor part is in the bottom group here and also in one of the fork length
            // groups.
            AddObjToList(_height_Botton_Objs, _MotorPart);
        }

        /// <summary>
        /// 修改高度
        /// </summary>
        /// <param name="t_newHeight"> 一般传进来来为 0.1 - 16 之间</param>
        /// <returns></returns>
        protected virtual bool ChangeHeight(float t_newHeight)
        {
            // Example: going from 2 to 3 gives a delta of 1. Top parts move +0.5 in local y,
            // bottom parts move -0.5, the model moves +0.5 along its own up axis, and the pillars
            // gain 1 / _defaultHighOfLeg in y scale.
            float tt_deltaSize = t_newHeight - _sizeOfBeforeEdit.y;

            if (Mathf.Abs(tt_deltaSize) < 0.01f)
            {
                return false;
            }

            int i = 0;
            // The model's own up axis is used for the position shift, so a rotated model moves
            // along its own vertical.
            Transform tt_trans = _selfTransC.Owner.ModelTrans;
            //设定位置修改值
            Vector3 tt_deltaPos = Vector3.up * (tt_deltaSize * 0.5f);

            for (i = 0; i < _height_Top_Objs.Count; i++)
            {
                _height_Top_Objs[i].localPosition += tt_deltaPos;
            }


            for (i = 0; i < _height_Botton_Objs.Count; i++)
            {
                _height_Botton_Objs[i].localPosition -= tt_deltaPos;
            }

            // Moving the model up by half the delta offsets the bottom group's downward shift.
            // With unit scale, the bottom parts keep their height and the top parts rise by the
            // full delta.
            tt_deltaPos = tt_trans.up * (tt_deltaSize * 0.5f);
            _selfTransC.SetTheModelsPos(_selfTransC.GetTheModelsPos() + tt_deltaPos);

            //设定缩放值
            tt_deltaSize /= _defaultHighOfLeg;
            tt_deltaPos = Vector3.zero;
            tt_deltaPos.y = tt_deltaSize;

            for (i = 0; i < _height_Middle_Objs.Count; i++)
            {
                _height_Middle_Objs[i].localScale += tt_deltaPos;
            }

            // Recording the applied height makes the next call work from the difference.
            _sizeOfBeforeEdit.y = t_newHeight;

            return true;
        }
        #endregion

        #region 工具功能函数
        /// <summary>
        /// 将部件加入列表
        /// </summary>
        /// <param name="t_models">部件列表</param>
        /// <param name="t_obj">要添加的部件</param>
        /// <returns>添加是否成功</returns>
        private bool AddObjToList(List<Transform> t_models, Transform t_obj)
        {
            // Parts not found by name are skipped instead of being added as null. Nothing checks
            // for duplicates, so adding the same part twice would apply its move or scale twice.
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
