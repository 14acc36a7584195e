/*
 * Builds and resizes the procedural model of a grid-style shuttle storage rack: support pillars,
 * connecting beams, primary and secondary tracks, goods slots and in-rack lifts. OnEnterTheFuncs
 * reads the grid counts, leg height, goods size and overall model size from the entity's
 * RgvShelves_DefComponent. The Call_ methods then change one aspect at a time, and each first
 * calls CheckAndInitThisFuncs so the part roots are resolved. Geometry changes pool or unpool
 * child objects to match the new counts, lay them out around the model's local centre, then push
 * the new total size to the model, the collider and every lift. Lift entries in liftingPoses are
 * kept index-aligned with the children of the lift root and with the AdsorptionSystem interfaces.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using ECS;
using Object = System.Object;
using Random = UnityEngine.Random;
namespace ECS.DeformationFuncs
{
    public class RgvShelvesDeformation : BaseDeformation
    {
        #region Funcs
        protected AdsorptionSystem _adsorptionSys;
        protected RgvShelves_DefComponent _shelvesDefComponent;
        /// <summary>
        /// Part roots are looked up by child name in InitThisFuncs; _boxCollider sits on the
        /// main-track root and is resized together with the model.
        /// </summary>
        protected Transform _mainTrackRoot;//主轨道
        protected Transform _secondaryTrackRoot;//次轨道
        protected Transform _verticalBeamRoot;//连接竖梁
        protected Transform _supportPillarRoot;//立柱
        protected Transform _liftingRoot;//库内提升机
        public Transform _goodsRoot;//存货点
        public Transform _rgvRoot;//小车根节点
        protected BoxCollider _boxCollider;

        /// <summary>
        /// Current grid counts: x cells along the X axis, y levels, z cells along the Z axis.
        /// Call_SetTheGridTable compares against it to detect changes and reads the old level count
        /// before overwriting it.
        /// </summary>
        private Vector3Int gridTable;

        /// <summary>
        /// Stored in model units: OnEnterTheFuncs multiplies the component value by 0.01, while
        /// Call_SetTheShelvesLegs stores its argument unchanged.
        /// </summary>
        protected float _heightOfLegs;//货架底部空间高度
        /// <summary>
        /// Spacing of one grid cell: x is the cell width, y the height of one level, z the cell
        /// length, filled by SetTheDeformationPartsLength.
        /// </summary>
        protected Vector3 _gridSize;//货架横向和纵向间隔

        /// <summary>
        /// Running overall size, kept in step with every geometry change and passed to
        /// UpdateTheSizeOfEquipment.
        /// </summary>
        protected Vector3 _totalSize;//货架总长宽高
        /// <summary>
        /// Baseline the goods scale is divided by in Call_SetGoodsSizeOfShelves.
        /// </summary>
        private Vector3Int goodsDefaultSize;//货物默认长宽高数

        /*
         * 库内提升机相关
         */
        protected LiftingOfShelvesInside_Def _lifting_Def;

        /// <summary>
        /// 库内提升机 子部件的默认高度
        /// </summary>
        private float _highOfGoodsLiftingDefaultParts;

        /// <summary>
        /// Creates the single lift helper reused by every SetTheHeightOfTheLifting call, and fixes
        /// the default lift-part height at 9.8.
        /// </summary>
        public override void OnInitialized()
        {
            base.OnInitialized();
            _lifting_Def = new LiftingOfShelvesInside_Def();
            _lifting_Def.OnInitialized();

            _highOfGoodsLiftingDefaultParts = 9.8f;
        }

        /// <summary>
        /// Caches the entity's data component and the adsorption system, then snapshots the grid,
        /// leg height, goods size and model size before the base class binds the transform.
        /// </summary>
        public override bool OnEnterTheFuncs(TransformComponent t_transC)
        {
            _shelvesDefComponent = Coordinator.Instance.GetComponent<RgvShelves_DefComponent>(t_transC.Owner);
            _adsorptionSys = Coordinator.Instance.GetSystem<AdsorptionSystem>();
            gridTable = _shelvesDefComponent.gridTable.Value;
            _heightOfLegs = _shelvesDefComponent.shelvesLegsHeight.Value * 0.01f;
            goodsDefaultSize = _shelvesDefComponent.GetTheGoodsDefaultSize(_shelvesDefComponent.goodsName.Value);
            _totalSize = t_transC.GetTheModelsSize();

            return base.OnEnterTheFuncs(t_transC);
        }

        /// <summary>
        /// Only records the cell spacing, mapping length to z, width to x and height to y; nothing
        /// moves until Call_SetTheGridTable lays out the parts with it.
        /// </summary>
        public override void SetTheDeformationPartsLength(float t_length, float t_width, float t_height)
        {
            _gridSize.x = t_width;
            _gridSize.y = t_height;
            _gridSize.z = t_length;
        }

        protected override void InitThisFuncs()
        {
            base.InitThisFuncs();
            var t_root = _selfTransC.Owner.ModelTrans;
            _mainTrackRoot = t_root.Find("主轨道");
            _secondaryTrackRoot = t_root.Find("次轨道");
            _verticalBeamRoot = t_root.Find("连接竖梁");
            _supportPillarRoot = t_root.Find("立柱");
            _boxCollider = _mainTrackRoot.GetComponent<BoxCollider>();
            _goodsRoot = t_root.Find("存货点");
            _rgvRoot = t_root.Find("小车根节点");
            _liftingRoot = t_root.Find("库内提升机");
        }

        /// <summary>
        /// The component is reset first, so that ResetTheInterfaces then works over the component's
        /// liftingPoses in their post-reset state.
        /// </summary>
        public override void OnResetTheDeformationToDefault()
        {
            _shelvesDefComponent.OnResetTheDeformationToDefault();
            CheckAndInitThisFuncs();
            ResetTheInterfaces();
        }

        #region 修改货架规模相关

        /// <summary>
        /// 设置货架腿部分的高度
        /// </summary>
        /// <param name="t_newHeightOfLegs"></param>
        public void Call_SetTheShelvesLegs(float t_newHeightOfLegs)
        {
            // Changes below 0.01 in either direction are ignored, so tiny edits move nothing.
            CheckAndInitThisFuncs();
            float t_Y = t_newHeightOfLegs - _heightOfLegs;
            if (Mathf.Abs(t_Y) < 0.01f)
            {
                return;
            }

            // Every pillar gets child 0's scale plus the delta, so all pillars end up with the
            // same height even if they differed before.
            _totalSize.y += t_Y;
            //更新货架立柱的高度规模

            int i = 0;
            Vector3 t_newPillarSize = _supportPillarRoot.GetChild(0).localScale;
            t_newPillarSize.y += t_Y;
            for (; i < _supportPillarRoot.childCount; i++)
            {
                _supportPillarRoot.GetChild(i).localScale = t_newPillarSize;
            }

            // The parts and the model centre each move up by half the delta, which keeps the
            // bottom fixed in world space. Example: legs 0.5 to 0.8 gives delta 0.3, total height
            // +0.3, parts +0.15 locally and model +0.15, so the tracks rise 0.3 in the world.
            t_Y *= 0.5f;
            OverallMovementTheParts(t_Y);
            _heightOfLegs = t_newHeightOfLegs;
            // _heightOfLegs is updated before the resize so later layouts use the new leg height;
            // the model position is shifted last, reusing the vector variable.
            UpdateTheSizeOfEquipment(_totalSize);
            //重新设置设备的位置中心点
            t_newPillarSize = _selfTransC.GetTheModelsPos();
            t_newPillarSize.y += t_Y;
            _selfTransC.SetTheModelsPos(t_newPillarSize);
        }

        /// <summary>
        /// 整体移动 货架AGV的相关部分
        /// </summary>
        /// <param name="t_highOffset"></param>
        protected virtual void OverallMovementTheParts(float t_highOffset)
        {
            // Shifts only beams and tracks; pillars are rescaled by the caller, and goods and
            // lifts are left in place.
            Vector3 t_pos;

            int t_i = 0;
            for (t_i = 0; t_i < _verticalBeamRoot.childCount; t_i++)
            {
                Transform t = _verticalBeamRoot.GetChild(t_i);
                t_pos = t.localPosition;
                t_pos.y += t_highOffset;
                t.localPosition = t_pos;
            }

            for (t_i = 0; t_i < _secondaryTrackRoot.childCount; t_i++)
            {
                Transform t = _secondaryTrackRoot.GetChild(t_i);
                t_pos = t.localPosition;
                t_pos.y += t_highOffset;
                t.localPosition = t_pos;
            }

            for (t_i = 0; t_i < _mainTrackRoot.childCount; t_i++)
            {
                Transform t = _mainTrackRoot.GetChild(t_i);
                t_pos = t.localPosition;
                t_pos.y += t_highOffset;
                t.localPosition = t_pos;
            }
        }

        /// <summary>
        /// Only replaces the baseline size used by the next Call_SetGoodsSizeOfShelves; existing
        /// goods keep their current scale.
        /// </summary>
        public void Call_SetTheShelvesGoodsName(string t_newName)
        {
            CheckAndInitThisFuncs();
            goodsDefaultSize = _shelvesDefComponent.GetTheGoodsDefaultSize(t_newName);
        }

        public void Call_SetGoodsSizeOfShelves(Vector3Int t_newSize)
        {
            CheckAndInitThisFuncs();
            // The scale is new size over baseline per axis. Example: baseline (4,2,4) and new
            // (6,2,4) give (1.5,1,1) on every goods slot.
            if (t_newSize.x == goodsDefaultSize.x && t_newSize.y == goodsDefaultSize.y && t_newSize.z == goodsDefaultSize.z)
            {
                //若设置数据没有改变 直接跳过
                return;
            }

            int i;
            Vector3 t_scale = new Vector3(t_newSize.x * 1.0f / goodsDefaultSize.x,
                t_newSize.y * 1.0f / goodsDefaultSize.y,
                t_newSize.z * 1.0f / goodsDefaultSize.z);
            for (i = 0; i < _goodsRoot.childCount; i++)
            {
                _goodsRoot.GetChild(i).localScale = t_scale;
            }
        }

        /// <summary>
        /// Only makes sure the part roots are resolved.
        /// </summary>
        public void Call_ResetThePartsOfShelves()
        {
            CheckAndInitThisFuncs();
        }

        /// <summary>
        /// 设置货架网格规模
        /// </summary>
        /// <param name="t_newGridTable"></param>
        /// <returns></returns>
        public virtual bool Call_SetTheGridTable(Vector3Int t_newGridTable)
        {
            CheckAndInitThisFuncs();
            // A change in X or Z count rebuilds the whole layout, so every lift interface is
            // cleared first. A change in the level count alone keeps them, and an unchanged grid
            // returns false without touching anything.
            if (t_newGridTable.x != gridTable.x || t_newGridTable.z != gridTable.z)
            {
                //若横向或纵向格子数有发生变化 则重置货架衔接道口
                ResetTheInterfaces();
            }
            else
            {
                if (t_newGridTable.y == gridTable.y)
                {
                    return false;
                }
            }

            #region 更新对象池

            // Pool counts: beams (x+1) per level, pillars (x+1)*(z+1), secondary tracks two per Z
            // row per level. Example: grid (3,2,4) needs 8 beams, 16 tracks and 20 pillars.
            int t_HCheckNum = (t_newGridTable.x + 1) * t_newGridTable.y;
            int t_VCheckNum = (t_newGridTable.z + 1) * (t_newGridTable.x + 1);
            int t_CNum = (t_newGridTable.z * t_newGridTable.y) << 1;
            // Example: spacing (1.2,1.5,1.4), grid (3,2,4) and legs 0.5 give a total size of (3.6,
            // 3.5, 5.6).
            _totalSize.x = _gridSize.x * t_newGridTable.x;
            _totalSize.z = _gridSize.z * t_newGridTable.z;
            _totalSize.y = _gridSize.y * t_newGridTable.y + _heightOfLegs;
            // Pool counts must be updated before the loops below, which index children directly up
            // to the counts just computed.
            UpdateNumOfTheObj(_verticalBeamRoot, t_HCheckNum);
            UpdateNumOfTheObj(_secondaryTrackRoot, t_CNum);
            UpdateNumOfTheObj(_supportPillarRoot, t_VCheckNum);

            #endregion

            int i, j;

            #region 连接竖梁设置

            //一层只有一横排 但高层数乘以横排列数 
            //横排间隔为Y轴间隔
            //竖排间隔为X轴间隔
            Vector3 t_pos = Vector3.zero;
            Vector3 t_scale, t_tempPos;
            int t_thisIndex = 0;
            // Beams start at the left edge and at the bottom of the first level, just above the
            // legs; they span the full Z depth. With the example above, x runs -1.8, -0.6, 0.6,
            // 1.8 and y is -1.25 on level 0 and 0.25 on level 1.
            t_pos.x = -(_totalSize.x * 0.5f);
            t_pos.y = -(_totalSize.y * 0.5f);
            t_pos.y += _heightOfLegs;
            t_scale = new Vector3(0.05f, 0.05f, _totalSize.z);

            for (i = 0; i < t_newGridTable.y; i++)
            {
                t_tempPos = t_pos;
                t_tempPos.y += _gridSize.y * i;
                for (j = 0; j <= t_newGridTable.x; j++)
                {
                    Transform t_Beam = _verticalBeamRoot.GetChild(t_thisIndex);
                    t_Beam.localPosition = t_tempPos;
                    t_Beam.localScale = t_scale;
                    t_tempPos.x += _gridSize.x;
                    ++t_thisIndex;
                }
            }

            #endregion

            #region 次轨道组件设置

            //次轨道为双层横轨道 有一份是货架的
            //因此需要增加一排
            t_pos.x = 0;
            // Each row gets a pair of rails 1 unit apart, then a gap to the next pair, so
            // pairs run _gridSize.z apart.
            t_pos.y = -(_totalSize.y * 0.5f);
            t_pos.y += _heightOfLegs;
            // Rails are centred on X and span the full width. With total Z 5.6 and spacing 1.4,
            // the first pair sits at -2.55 and -1.55 and the next pair starts at -1.15.
            t_pos.z = -_totalSize.z * 0.5f + 0.25f;
            t_scale.y = t_scale.z = 0.05f;
            t_scale.x = _totalSize.x;
            t_thisIndex = 0;

            for (i = 0; i < t_newGridTable.y; i++)
            {
                t_tempPos = t_pos;
                t_tempPos.y += _gridSize.y * i;
                for (j = 0; j < t_newGridTable.z; j++)
                {
                    Transform t_Track = _secondaryTrackRoot.GetChild(t_thisIndex);
                    t_Track.localPosition = t_tempPos;
                    t_Track.localScale = t_scale;
                    t_tempPos.z += 1;

                    ++t_thisIndex;
                    t_Track = _secondaryTrackRoot.GetChild(t_thisIndex);
                    t_Track.localPosition = t_tempPos;
                    t_Track.localScale = t_scale;
                    t_tempPos.z += _gridSize.z - 1;
                    ++t_thisIndex;
                }
            }

            #endregion

            #region 设置立柱组件

            t_pos.x = -(_totalSize.x * 0.5f);
            // Pillars are centred vertically and take the full height, so they need no leg offset;
            // they stand on every grid corner of the X-Z plane.
            t_pos.y = 0;
            t_pos.z = -_totalSize.z * 0.5f;
            t_scale.x = t_scale.z = 0.1f;
            t_scale.y = _totalSize.y;
            t_thisIndex = 0;

            for (i = 0; i <= t_newGridTable.z; i++)
            {
                t_tempPos = t_pos;
                t_tempPos.z += _gridSize.z * i;
                for (j = 0; j <= t_newGridTable.x; j++)
                {
                    Transform t_Pillar = _supportPillarRoot.GetChild(t_thisIndex);
                    t_Pillar.localPosition = t_tempPos;
                    t_Pillar.localScale = t_scale;
                    t_tempPos.x += _gridSize.x;
                    ++t_thisIndex;
                }
            }

            #endregion

            #region 通过总长宽高 重新设置设备本体大小

            // Resizes the lifts from the old model height before the model itself takes the new
            // size.
            UpdateTheSizeOfEquipment(_totalSize);

            #endregion
            t_tempPos = _selfTransC.GetTheModelsPos();
            // The model centre moves up half of the added height so the base stays put. Example:
            // levels 2 to 4 with level height 1.5 moves it up 1.5. gridTable is overwritten only
            // after this, because the shift needs the old level count.
            t_tempPos.y += (t_newGridTable.y - gridTable.y) * _gridSize.y * 0.5f;
            _selfTransC.SetTheModelsPos(t_tempPos);
            gridTable = t_newGridTable;
            return true;
        }

        protected void UpdateTheMainTracks(int t_firstNum, int t_H_AreaNum, int t_H_Remain, int t_LevelsNum)
        {
            // Lays out t_H_AreaNum track pairs per level for t_LevelsNum levels, starting
            // t_firstNum cells in from the left edge plus 0.15.
            int t_numOfNeed = t_H_AreaNum * t_LevelsNum * 2;
            UpdateNumOfTheObj(_mainTrackRoot, t_numOfNeed);
            Vector3 t_pos = Vector3.zero, t_tempPos, t_scale;
            int t_index = 0;

            t_pos.x = -(_totalSize.x * 0.5f) + 0.15f + t_firstNum * _gridSize.x;
            t_pos.y = -(_totalSize.y * 0.5f);
            t_pos.y += _heightOfLegs;
            t_scale.z = _totalSize.z;
            t_scale.x = t_scale.y = 0.05f;
            int i, j;
            //主轨道为两两双向轨道 若货架为单横排则需要和配套位置设计相匹配
            for (i = 0; i < t_LevelsNum; i++)
            {
                t_tempPos = t_pos;
                t_tempPos.y += _gridSize.y * i;
                for (j = 0; j < t_H_AreaNum; j++)
                {
                    Transform t_Track = _mainTrackRoot.GetChild(t_index);
                    t_Track.localPosition = t_tempPos;
                    t_Track.localScale = t_scale;
                    t_tempPos.x += 1;
                    ++t_index;

                    t_Track = _mainTrackRoot.GetChild(t_index);
                    t_Track.localPosition = t_tempPos;
                    t_Track.localScale = t_scale;
                    // Rails in a pair are 1 apart, and the next pair starts 0.3 + 6 cells after
                    // the second rail. Example: with a cell width of 1.2, pairs start at x0 and x0
                    // + 8.5.
                    t_tempPos.x += 0.3f + _gridSize.x * 6;
                    ++t_index;
                }
            }
        }

        /// <summary>
        /// 更新对应对象池数目
        /// </summary>
        /// <param name="t_objRoot"></param>
        /// <param name="t_numOfNeed"></param>
        protected void UpdateNumOfTheObj(Transform t_objRoot, int t_numOfNeed)
        {
            int i;
            Transform t_copyObj;
            // Surplus children are returned to the pool from the last index down, with their scale
            // reset to one so a reused object starts from unit scale.
            if (t_objRoot.childCount > t_numOfNeed)
            {
                //当前对象数量大于需求数量
                for (i = t_objRoot.childCount - 1; i >= t_numOfNeed; i--)
                {
                    t_copyObj = t_objRoot.GetChild(i);
                    t_copyObj.localScale = Vector3.one;
                    PoolsManager.Instance.PushObj(t_copyObj);
                }
            }
            else
            {
                // Growing clones child 0, so the root must keep at least one child. Each clone
                // gets child 0's shared material; when the counts are equal the loop adds nothing.
                t_copyObj = t_objRoot.GetChild(0);
                Material t_material = t_copyObj.GetComponent<MeshRenderer>().sharedMaterial;
                string t_name = t_copyObj.name;
                for (i = t_objRoot.childCount; i < t_numOfNeed; i++)
                {
                    PoolsManager.Instance.GetObjByInstantiate(t_name, t_copyObj, t_objRoot).GetComponent<MeshRenderer>().sharedMaterial = t_material;
                }
            }
        }

        /// <summary>
        /// 更新设备的规模大小
        /// </summary>
        /// <param name="t_newSize"></param>
        protected void UpdateTheSizeOfEquipment(Vector3 t_newSize)
        {
            // Must run before SetTheModelSize, because the current model height is read as the
            // lifts' old height.
            UpdateAllTheLiftingObj(_selfTransC.GetTheModelsSize().y, t_newSize.y);
            _selfTransC.SetTheModelSize(t_newSize);
            _boxCollider.size = t_newSize;
        }

        /// <summary>
        /// 重置货架衔接道口
        /// </summary>
        protected virtual void ResetTheInterfaces()
        {
            // Walks liftingPoses backwards so that RemoveAt and the index-based interface removal
            // stay aligned with the lift children. Each lift is restored from the current model
            // height to height 10.
            float t_oldH = _selfTransC.GetTheModelsSize().y;

            float t_oldHighOfDefaultParts = 10;

            for (int i = _shelvesDefComponent.liftingPoses.Count - 1; i > -1; i--)
            {
                SetTheHeightOfTheLifting(_liftingRoot.GetChild(i), t_oldH, t_oldHighOfDefaultParts, _highOfGoodsLiftingDefaultParts);
                _adsorptionSys.Call_RemoveLiftingModelInterfaceByIndex_MultiDirRgvShelves(_shelvesDefComponent.Owner.ID, i, _shelvesDefComponent);
                _shelvesDefComponent.liftingPoses.RemoveAt(i);
            }
        }

        /// <summary>
        /// 更新 库内提升机
        /// </summary>
        /// <param name="t_oldHigh"></param>
        /// <param name="t_newHigh"></param>
        protected void UpdateAllTheLiftingObj(float t_oldHigh, float t_newHigh)
        {
            if (Mathf.Abs(t_oldHigh - t_newHigh) > 0.1f)
            {
                //若发生变化
                int i = 0;
                for (i = 0; i < _liftingRoot.childCount; i++)
                {
                    SetTheHeightOfTheLifting(_liftingRoot.GetChild(i), t_oldHigh, t_newHigh, _highOfGoodsLiftingDefaultParts);
                }
            }
        }

        /// <summary>
        /// 设置 库内提升机 的高度
        /// </summary>
        /// <param name="t_liftingObj"></param>
        /// <param name="t_oldHigh"></param>
        /// <param name="t_newHigh"></param>
        /// <param name="t_highOfDefaultParts"></param>
        protected void SetTheHeightOfTheLifting(Transform t_liftingObj, float t_oldHigh, float t_newHigh, float t_highOfDefaultParts)
        {
            // The one helper is rebound to each lift: entering with the old height, then fixing
            // the part height, then setting the new height, in that order.
            _lifting_Def.Call_OnEnterTheFuncs(t_liftingObj, t_oldHigh);
            _lifting_Def.SetTheHeightOfDeformationParts(t_highOfDefaultParts);
            _lifting_Def.Call_SetTheHeightOfEntity(t_newHigh);
        }
        #endregion

        #region 修改货架数据相关

        public void Call_ResetTheLiftingPoses()
        {
            CheckAndInitThisFuncs();
            int i;

            // Every existing lift is first returned to height 10 and pooled, so each lift is
            // rebuilt from the same baseline.
            float t_heightOfTheEquipment = _selfTransC.GetTheModelsSize().y;
            float t_defaultHigh = 10;
            //在设置之前 将旧的库内提升机进行清除
            for (i = _liftingRoot.childCount - 1; i >= 0; i--)
            {
                Transform t_liftingObj = _liftingRoot.GetChild(i);
                SetTheHeightOfTheLifting(t_liftingObj, t_heightOfTheEquipment, t_defaultHigh, _highOfGoodsLiftingDefaultParts);
                PoolsManager.Instance.PushObj(t_liftingObj);
            }

            //设置需要的 库内提升机 实体数据
            for (i = 0; i < _shelvesDefComponent.liftingPoses.Count; i++)
            {
                Vector3Int t_pos = _shelvesDefComponent.liftingPoses[i];
                Vector3 t_worldPos = _shelvesDefComponent.GetThePosOfTheShelvesGrid(t_pos.x, t_pos.y);
                byte t_dir, t_posType;
                // Side checks run in order left, right, bottom, top, so corner cells count as left
                // or right. Example: with gridTable.x = 4, a pose at x = 5 is treated as the right
                // side with direction 1.
                if (t_pos.x == 0)
                {
                    //左侧
                    t_dir = 3;
                    t_posType = 0;
                }
                else if (t_pos.x == gridTable.x + 1)
                {
                    //右侧
                    t_dir = 1;
                    t_posType = 0;
                }
                else if (t_pos.y == 0)
                {
                    //下侧
                    t_dir = 2;
                    t_posType = 0;
                }
                else if (t_pos.y == gridTable.z + 1)
                {
                    //上侧
                    t_dir = 0;
                    t_posType = 0;
                }
                else
                {
                    // Cells inside the outer ring use position type 2, facing 0 on the last Z row
                    // and 1 otherwise.
                    t_posType = 2;
                    if (t_pos.y == gridTable.z)
                    {
                        //货架上侧延伸位置
                        t_dir = 0;
                    }
                    else
                    {
                        //货架下侧延伸位置
                        t_dir = 1;
                    }
                }

                _adsorptionSys.Call_AddTheNewInterface_MultiDirRgvShelves(_shelvesDefComponent.Owner.ID, _liftingRoot, t_worldPos, t_dir, t_posType);
                // The lift child at the same index as the pose is raised from 10 to the current
                // equipment height.
                Transform t_trans = _liftingRoot.GetChild(i);
                SetTheHeightOfTheLifting(t_trans, t_defaultHigh, t_heightOfTheEquipment, _highOfGoodsLiftingDefaultParts);
            }
        }

        /// <summary>
        /// 货架衔接道口发生变化时调用
        /// </summary>
        public void Call_UpdateTheDataToTheShelves()
        {
            CheckAndInitThisFuncs();
            float t_heightOfTheEquipment = _selfTransC.GetTheModelsSize().y;
            float t_defaultHigh = 10;

            // Cells in shelvesData are read as [y, x], and a value of 3 marks a docking cell. This
            // backward pass drops every pose whose cell is no longer 3, keeping indices aligned as
            // in ResetTheInterfaces.
            int i = _shelvesDefComponent.liftingPoses.Count - 1;
            for (; i > -1; i--)
            {
                Vector3Int t_pos = _shelvesDefComponent.liftingPoses[i];
                //由于横向和纵向无变化值 因此只需要检测是否移除道口数据
                int t_data = _shelvesDefComponent.shelvesData[t_pos.y, t_pos.x];
                if (t_data != 3)
                {
                    Transform t_spawnObj = _liftingRoot.GetChild(i);
                    SetTheHeightOfTheLifting(t_spawnObj, t_heightOfTheEquipment, t_defaultHigh, _highOfGoodsLiftingDefaultParts);
                    _adsorptionSys.Call_RemoveLiftingModelInterfaceByIndex_MultiDirRgvShelves(_shelvesDefComponent.Owner.ID, i, _shelvesDefComponent);
                    _shelvesDefComponent.liftingPoses.RemoveAt(i);
                }
            }
            //检测是否存在新增的对接位置
            Vector3Int t_newData = Vector3Int.zero;
            // t_num is taken after the removals, so only poses that survived are checked for
            // duplicates; each cell is visited once, so a new cell is never added twice.
            int x, y, a, t_num = _shelvesDefComponent.liftingPoses.Count;
            for (i = 0; i < _shelvesDefComponent.shelvesData.GetLength(0); i++)
            {
                for (x = 0; x < _shelvesDefComponent.shelvesData.GetLength(1); x++)
                {
                    int t_data = _shelvesDefComponent.shelvesData[i, x];
                    if (t_data == 3)
                    {
                        //若当前位置是道口
                        t_newData.x = x;
                        t_newData.y = i;
                        for (a = 0; a < t_num; a++)
                        {
                            //检测当前数据中是否已存在
                            if (x == _shelvesDefComponent.liftingPoses[a].x &&
                                i == _shelvesDefComponent.liftingPoses[a].y)
                            {
                                break;
                            }
                        }

                        // The inner loop ran to the end without a match, so this docking cell has
                        // no pose yet.
                        if (a == t_num)
                        {
                            //表示当前对接口不存在 需要生成新的对接口
                            Vector3 t_worldPos = _shelvesDefComponent.GetThePosOfTheShelvesGrid(x, i);
                            byte t_dir, t_posType;
                            if (x == 0)
                            {
                                //左侧
                                t_dir = 3;
                                t_posType = 0;
                                t_newData.z = 1;
                            }
                            else if (x == gridTable.x + 1)
                            {
                                //右侧
                                t_dir = 1;
                                t_posType = 0;
                                t_newData.z = 1;
                            }
                            else if (i == 0)
                            {
                                //下侧
                                t_dir = 2;
                                t_posType = 0;
                                t_newData.z = 1;
                            }
                            else if (i == gridTable.z + 1)
                            {
                                //上侧
                                t_dir = 0;
                                t_posType = 0;
                                t_newData.z = 1;
                            }
                            else
                            {
                                t_posType = 2;
                                if (i == gridTable.z)
                                {
                                    //货架上侧延伸位置
                                    t_dir = 0;
                                }
                                else
                                {
                                    //货架下侧延伸位置
                                    t_dir = 1;
                                }

                                // The z component records the kind of position: 1 for the outer
                                // ring, 2 for an inner extension cell.
                                t_newData.z = 2;
                            }

                            _adsorptionSys.Call_AddTheNewInterface_MultiDirRgvShelves(_shelvesDefComponent.Owner.ID, _liftingRoot,
                                t_worldPos, t_dir, t_posType);
                            // The lift child is taken at the pose count before Add, so the new
                            // pose and this child share an index.
                            Transform t_trans = _liftingRoot.GetChild(_shelvesDefComponent.liftingPoses.Count);
                            _shelvesDefComponent.liftingPoses.Add(t_newData);
                            SetTheHeightOfTheLifting(t_trans, t_defaultHigh, t_heightOfTheEquipment, _highOfGoodsLiftingDefaultParts);
                        }
                    }
                }
            }
        }

        #endregion
        #endregion
    }
}
