/*
 * Rebuilds a shuttle-vehicle rack model in place when its level count, row count, column groups or
 * leg height change, and then republishes the positions that result. OnEnterTheFuncs reads the
 * counts from VariableRgvShelves_DefComponent. InitThisFuncs then finds the named child roots and
 * attaches GALDEREXSystem, WarehouseDevModels and TaskCenterSystem. UpdateTheShelves resizes the
 * pooled beam and pillar sets, lays them on a grid of cells and track slots, and hands trays, main
 * tracks, lifts and interfaces to UpdateTheOtherParts and ResetTheInterfaces. Level heights, cell
 * centres and station positions are written into collections on _galderexSystem, which is then
 * asked to recompute goods, stations, cars and goods counts.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace ECS.DeformationFuncs
{
    /// <summary>
    /// Deformation handler for the shuttle-vehicle rack. It rebuilds beams, pillars, tray brackets,
    /// main tracks, lifts and interfaces from level, row and column-group counts, then pushes the
    /// resulting goods and station positions into _galderexSystem.
    /// </summary>
    public class VariableRgvShelvesDeformation : BaseDeformation
    {
        /// <summary>
        /// Set in OnEnterTheFuncs from the owner entity; it supplies the counts, colsGridNumber and
        /// goods sizes that every rebuild reads.
        /// </summary>
        protected VariableRgvShelves_DefComponent _shelvesDefComponent;
        /// <summary>
        /// Adsorption record for the owner entity; ResetTheInterfaces keeps its InterfaceNum and
        /// _InterfaceLinkedID in step with the interface children.
        /// </summary>
        protected AdsorptionSystem.AdsorptionInfo _adsorptionInfo;
        /// <summary>
        /// Single helper reused by SetTheHeightOfTheLifting for every lift, so lift height changes
        /// run one after another through this shared instance.
        /// </summary>
        protected LiftingOfShelvesInside_Def _lifting_Def;

        /// <summary>
        /// 穿梭车轨道根节点
        /// </summary>
        protected Transform _mainTrackRoot;
        /// <summary>
        /// 连接货架层架的竖梁
        /// </summary>
        protected Transform _verticalBeamRoot;
        /// <summary>
        /// 底盘支撑柱
        /// </summary>
        protected Transform _supportPillarRoot;
        /// <summary>
        /// 存货点根节点
        /// </summary>
        public Transform _goodsRoot;
        /// <summary>
        /// 小车的模型根节点
        /// </summary>
        public Transform _carsRoot;
        /// <summary>
        /// 货物提升机根节点
        /// </summary>
        public Transform _goodsLiftingRoot;
        /// <summary>
        /// 换层提升机根节点
        /// </summary>
        public Transform _switchLevelLiftingRoot;
        /// <summary>
        /// 刀片根节点
        /// </summary>
        protected Transform _trayBracketRoot;
        /// <summary>
        /// 接口根节点
        /// </summary>
        protected Transform _interfaceRoot;
        /// <summary>
        /// 自身碰撞盒体
        /// </summary>
        protected BoxCollider _boxCollider;
        /// <summary>
        /// 层数
        /// </summary>
        protected int levelNumber;
        /// <summary>
        /// 排数
        /// </summary>
        protected int rowsNumber;
        /// <summary>
        /// 货架底座高度
        /// </summary>
        protected float _heightOfLegs;
        /// <summary>
        /// 单个内侧主轨道的宽度
        /// </summary>
        protected float _trackWidth;
        /// <summary>
        /// 轨道之间的间隙
        /// </summary>
        protected float _trackDistance;
        /// <summary>
        /// 每个格位的尺寸
        /// </summary>
        protected Vector3 _gridSize;
        /// <summary>
        /// 货架总尺寸
        /// </summary>
        protected Vector3 _totalSize;
        /// <summary>
        /// 接口的偏移值
        /// </summary>
        protected float _interfaceRootOffset;
        /// <summary>
        /// 主轨道的偏移值
        /// </summary>
        protected float t_mainTrackOffset;

        /// <summary>
        /// 货物默认尺寸,按照1-1的缩放尺寸时的载物尺寸
        /// </summary>
        public Vector3Int goodsDefaultSize;

        /// <summary>
        /// 货物提升机在载物部分的高度
        /// </summary>
        private float _highOfGoodsLiftingDefaultParts;
        /// <summary>
        /// 层间转移提升机在载物部分的高度
        /// </summary>
        private float _highOfSwitchLevelLiftingDefaultParts;
        /// <summary>
        /// 链式托架的名称
        /// </summary>
        private string _chainTrackName;
        /// <summary>
        /// 107滚筒的名字
        /// </summary>
        private string _rollerName;
        /// <summary>
        /// 子行为的中转系统
        /// </summary>
        public GALDEREXSystem _galderexSystem;

        /// <summary>
        /// Like _galderexSystem and _warehouseDevModels, reused from the model if present,
        /// otherwise added in InitThisFuncs.
        /// </summary>
        public TaskCenterSystem _taskCenterSystem;
        
        public WarehouseDevModels _warehouseDevModels;
        /// <summary>
        /// Creates the shared lift helper and fixes the geometry constants that every layout
        /// calculation below depends on.
        /// </summary>
        public override void OnInitialized()
        {
            base.OnInitialized();
            _lifting_Def = new LiftingOfShelvesInside_Def();
            _lifting_Def.OnInitialized();

            // Default heights of the load-carrying part of each lift type, passed to
            // SetTheHeightOfTheLifting as the deformable part height.
            _highOfGoodsLiftingDefaultParts = 9.8f;
            _highOfSwitchLevelLiftingDefaultParts = 7.5f;
            // Track slot width and the spacing between the two rails of one aisle; 1.4 - 1.26
            // leaves 0.14, which is split as a 0.07 inset on each side of the rails.
            _trackWidth = 1.4f;
            _trackDistance = 1.26f;
            _interfaceRootOffset = 0.1f;
            t_mainTrackOffset = -0.07f;
            // Asset names fetched from PoolsManager for the interface chain trays and rollers.
            _chainTrackName = "链式托架";
            _rollerName = "107滚筒";
        }

        public override bool OnEnterTheFuncs(TransformComponent t_transC)
        {
            // Reads the current layout before base.OnEnterTheFuncs runs; leg height is stored
            // multiplied by 0.01, and Call_SetTheShelvesLegs compares new values directly with
            // this scaled field.
            _shelvesDefComponent = Singleton<Coordinator>.Instance.GetComponent<VariableRgvShelves_DefComponent>(t_transC.Owner);
            rowsNumber = _shelvesDefComponent.rowsNumber.Value;
            levelNumber = _shelvesDefComponent.levelNumber.Value;
            _heightOfLegs = _shelvesDefComponent.shelvesLegsHeight.Value * 0.01f;
            _totalSize = t_transC.GetTheModelsSize();
            AdsorptionSystem _adsorptionSystem = Singleton<Coordinator>.Instance.GetSystem<AdsorptionSystem>();
            // Adsorption data is looked up by the owner's entity ID and kept for
            // ResetTheInterfaces.
            _adsorptionInfo = _adsorptionSystem.entitys[t_transC.Owner.ID];
            base.OnEnterTheFuncs(t_transC);
            // A rebuild on entry happens only for exactly 3 rows, 1 level, 1 aisle and column
            // groups starting 1 and 7; any other layout returns true without touching the model.
            if(rowsNumber == 3 && levelNumber == 1 && _shelvesDefComponent.aisleNumber.Value == 1
                && _shelvesDefComponent.colsGridNumber[0] == 1 && _shelvesDefComponent.colsGridNumber[1] == 7)
            {
                CheckAndInitThisFuncs();
                UpdateTheShelves(levelNumber, rowsNumber, _shelvesDefComponent.colsGridNumber);
            }
            return true;
        }

        /// <summary>
        /// 告知外部应该依据什么数据来构建形变对象
        /// </summary>
        /// <param name="t_length">长度(深度)</param>
        /// <param name="t_width">宽度</param>
        /// <param name="t_height">高度</param>
        public override void SetTheDeformationPartsLength(float t_length, float t_width, float t_height)
        {
            // Maps width to x, height to y and length (depth) to z; _gridSize is the cell size
            // every layout formula multiplies by, so it must be set before any rebuild.
            _gridSize.x = t_width;
            _gridSize.y = t_height;
            _gridSize.z = t_length;
        }

        protected override void InitThisFuncs()
        {
            base.InitThisFuncs();
            // Each root is looked up by child name on the model; a missing name leaves its field
            // null, and the layout code later dereferences these roots.
            Transform _tempTrans = _selfTransC.Owner.ModelTrans;
            _mainTrackRoot = _tempTrans.Find("主轨道");
            _verticalBeamRoot = _tempTrans.Find("连接竖梁");
            _supportPillarRoot = _tempTrans.Find("立柱");
            // The collider on the main track root is the one UpdateTheSizeOfEquipment resizes to
            // the whole rack.
            _boxCollider = _mainTrackRoot.GetComponent<BoxCollider>();
            _goodsRoot = _tempTrans.Find("存货点");
            _carsRoot = _tempTrans.Find("小车根节点");
            _trayBracketRoot = _tempTrans.Find("托盘架");
            _interfaceRoot = _tempTrans.Find("接口");
            _goodsLiftingRoot = _tempTrans.Find("库内提升机");
            _switchLevelLiftingRoot = _tempTrans.Find("小车换层提升机");
            /// <summary>
            /// 层间小车
            /// </summary>
            _galderexSystem = _selfTransC.Owner.ModelTrans.TryGetComponent(out _galderexSystem)
                       ? _galderexSystem : _selfTransC.Owner.ModelTrans.gameObject.AddComponent<GALDEREXSystem>();
            // TryGetComponent reuses an existing component, so repeated initialisation does not
            // stack duplicates; AddComponent only runs when none is present.
            _warehouseDevModels = _selfTransC.Owner.ModelTrans.TryGetComponent(out _warehouseDevModels)
                ? _warehouseDevModels : _selfTransC.Owner.ModelTrans.gameObject.AddComponent<WarehouseDevModels>();
            
            _taskCenterSystem = _selfTransC.Owner.ModelTrans.TryGetComponent(out _taskCenterSystem)
                ? _taskCenterSystem : _selfTransC.Owner.ModelTrans.gameObject.AddComponent<TaskCenterSystem>();

            // _galderexSystem receives the roots before goodsDefaultSize is read. The later
            // Call_UpdateTheNumOf* calls depend on this setup.
            _galderexSystem.OnInit(_shelvesDefComponent, this, _goodsRoot, _carsRoot, _verticalBeamRoot, _goodsLiftingRoot, _switchLevelLiftingRoot);
        
            goodsDefaultSize = _shelvesDefComponent.GetTheGoodsDefaultSize(_shelvesDefComponent.goodsName.Value);
        }

        /// <summary>
        /// Reset is delegated to the definition component; no geometry is rebuilt here.
        /// </summary>
        public override void OnResetTheDeformationToDefault()
        {
            _shelvesDefComponent.OnResetTheDeformationToDefault();
        }

        /// <summary>
        /// 设置货架腿的高度
        /// </summary>
        /// <param name="t_newHeightOfLegs"></param>
        public void Call_SetTheShelvesLegs(float t_newHeightOfLegs)
        {
            // Initialisation runs first so the roots are resolved before any child is scaled or
            // moved.
            CheckAndInitThisFuncs();
            float _num = t_newHeightOfLegs - _heightOfLegs;
            // Changes smaller than 0.01 are ignored, so repeated calls with nearly equal values do
            // nothing.
            if(Mathf.Abs(_num) < 0.01f)
            {
                return;
            }
            _totalSize.y += _num;
            int _index = 0;
            // Child 0's scale is the template: every pillar gets the same scale with its y grown
            // by the difference, so all pillars end up the same height.
            Vector3 _tempLS = _supportPillarRoot.GetChild(0).localScale;
            _tempLS.y += _num;
            for (; _index < _supportPillarRoot.childCount; _index++)
            {
                _supportPillarRoot.GetChild(_index).localScale = _tempLS;
            }
            // The model is centred, so height growth is split: parts and model both move up by
            // half. Example: legs 0.5 to 0.8 gives a difference of 0.3, total height +0.3, parts
            // local +0.15, model +0.15, so the parts rise 0.3 in world space while the base stays
            // put.
            _num *= 0.5f;
            OverallMovementTheParts(_num);
          
            _heightOfLegs = t_newHeightOfLegs;
            // Called after _totalSize is updated; it reads the old model height first, so lifts
            // are resized from old to new.
            UpdateTheSizeOfEquipment(_totalSize);
            _tempLS = _selfTransC.GetTheModelsPos();
            _tempLS.y += _num;
            _selfTransC.SetTheModelsPos(_tempLS);

            // Shifts the level heights and cell centres already stored in _galderexSystem by the
            // same half offset, then re-derives goods and station positions.
            UpdateAllPos(_num);

            // Cars and goods are recounted last, after all positions are final.
            Call_UpdateTheNumOfCars();
            Call_UpdateTheNumOfGoods(true);
        }

        /// <summary>
        /// 移动所有的部件高度
        /// </summary>
        /// <param name="t_highOffset"></param>
        protected virtual void OverallMovementTheParts(float t_highOffset)
        {
            // Moves beams, main tracks, tray brackets and the interface root by the same local y
            // offset; pillars are left alone because their scale carries the change.
            Vector3 _tempP;
            int _index = 0;
            for (_index = 0; _index < _verticalBeamRoot.childCount; _index++)
            {
                Transform _model = _verticalBeamRoot.GetChild(_index);
                _tempP = _model.localPosition;
                _tempP.y += t_highOffset;
                _model.localPosition = _tempP;
            }
            for (_index = 0; _index < _mainTrackRoot.childCount; _index++)
            {
                Transform _model = _mainTrackRoot.GetChild(_index);
                _tempP = _model.localPosition;
                _tempP.y += t_highOffset;
                _model.localPosition = _tempP;
            }
            for (_index = 0; _index < _trayBracketRoot.childCount; _index++)
            {
                Transform _model = _trayBracketRoot.GetChild(_index);
                _tempP = _model.localPosition;
                _tempP.y += t_highOffset;
                _model.localPosition = _tempP;
            }
            // Only the interface root moves, so its children keep their relative layout.
            _tempP = _interfaceRoot.localPosition;
            _tempP.y += t_highOffset;
            _interfaceRoot.localPosition = _tempP;
        }

        /// <summary>
        /// 设置货架存储货物的名称
        /// </summary>
        /// <param name="t_newName"></param>
        public void Call_SetTheShelvesGoodsName(string t_newName)
        {
            // Refreshes the default size from the new goods name so later
            // Call_SetGoodsSizeOfShelves ratios are taken against the new model.
            CheckAndInitThisFuncs();
            goodsDefaultSize = _shelvesDefComponent.GetTheGoodsDefaultSize(t_newName);
            int _index = 0;
            
            //加入新的货物
            for (_index = 0; _index < _goodsRoot.childCount; _index++)
            {
                // Each pass fetches a new goods model into _goodsRoot, copies the pose of child 0,
                // resets both scales to one, passes old and new to RefreshPalletInfo, then returns
                // child 0 to the pool.
                Transform _newGoods = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_newName, _goodsRoot);
                Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(false, _newGoods);
                Transform _parent = _goodsRoot.GetChild(0);
                _newGoods.position = _parent.position;
                _newGoods.rotation = _parent.rotation;
                _parent.localScale = Vector3.one;
                _newGoods.localScale = Vector3.one;
                _galderexSystem.RefreshPalletInfo(_parent, _newGoods);
                Singleton<PoolsManager>.Instance.PushObj(_parent);
            }
        }

        /// <summary>
        /// 保持模型大小,通过提高拉伸值来模拟单个存货点能存储更高的货物
        /// </summary>
        /// <param name="t_newSize"></param>
        public void Call_SetGoodsSizeOfShelves(Vector3Int t_newSize)
        {
            CheckAndInitThisFuncs();
            int _index;
            // Scale is the ratio of the requested size to goodsDefaultSize per axis, computed in
            // float; goodsDefaultSize must have no zero component. Example: new (2,3,4) against
            // default (1,1,2) gives scale (2,3,2). Only the goods change; the rack model is left
            // at its size.
            Vector3 _newScale = new Vector3(t_newSize.x * 1.0f / goodsDefaultSize.x, t_newSize.y * 1.0f / goodsDefaultSize.y, t_newSize.z * 1.0f / goodsDefaultSize.z);
            //缩放对应的货物 
            for (_index = 0; _index < _goodsRoot.childCount; _index++)
            {
                _goodsRoot.GetChild(_index).localScale = _newScale;
            }
        }

        #region 更新货架尺寸

        /// <summary>
        /// 该接口给蓝图使用,确保不会出现线与断裂的情况
        /// </summary>
        /// <param name="t_levelNum"></param>
        /// <param name="t_rowNum"></param>
        /// <param name="t_colsNum"></param>
        public void Call_UpdateTheShelves(int t_levelNum, int t_rowNum, IList<int> t_colsNum)
        {
            // Thin public entry that runs the full rebuild with the given counts.
            UpdateTheShelves(t_levelNum, t_rowNum, t_colsNum);
        }

        /// <summary>
        /// 改变了货架的格位之后,允许存储的货物数量也要肉眼可见的改变
        /// isClear 是否强制清空占位
        /// </summary>
        public void Call_UpdateTheNumOfGoods(bool isShelveChange, bool isClear = false)
        {
            CheckAndInitThisFuncs();
            // Forwards to _galderexSystem; isClear is passed through unchanged.
            _galderexSystem.Call_UpdateTheNumOfGoods(isShelveChange, isClear);
        }

        /// <summary>
        /// 改变了货架的格位之后,提升机的数量要匹配对应的格位数量
        /// </summary>
        public void Call_UpdateTheNumOfCars()
        {
            CheckAndInitThisFuncs();
            // Car counts are updated by a coroutine on _galderexSystem, so the update can complete
            // after this call returns.
            _galderexSystem.StartUpdateNumOfCarsCoroutine();
        }

        /// <summary>
        /// 设置层数
        /// </summary>
        /// <param name="t_newLevelNumber"></param>
        public virtual bool Call_SetTheLevelNumber(int t_newLevelNumber)
        {
            // Each setter below rebuilds through UpdateTheShelves using the stored values for the
            // counts it does not change; colsGridNumber is always read from the component, so it
            // must already hold the new groups.
            return UpdateTheShelves(t_newLevelNumber, rowsNumber, _shelvesDefComponent.colsGridNumber);
        }

        /// <summary>
        /// 设置排数
        /// </summary>
        /// <param name="t_newRowsNumber"></param>
        public virtual bool Call_SetTheRowsNumber(int t_newRowsNumber)
        {
            return UpdateTheShelves(levelNumber, t_newRowsNumber, _shelvesDefComponent.colsGridNumber);
        }

        /// <summary>
        /// 设置巷道数
        /// </summary>
        /// <param name="t_newAisleNumber"></param>
        public virtual bool Call_SetTheAisleNumber(int t_newAisleNumber)
        {
            return UpdateTheShelves(levelNumber, rowsNumber, _shelvesDefComponent.colsGridNumber);
        }

        /// <summary>
        /// 保存完后再刷新即可
        /// </summary>
        public virtual bool Call_SetTheColsGridNumber()
        {
            // Rebuilds from the values currently stored in the component.
            return UpdateTheShelves(levelNumber, rowsNumber, _shelvesDefComponent.colsGridNumber);
        }

        protected virtual bool UpdateTheShelves(int t_levelNum, int t_rowNum, IList<int> t_colsNum)
        {
            // Initialises roots first; the rebuild assumes _gridSize was set through
            // SetTheDeformationPartsLength.
            CheckAndInitThisFuncs();
            int _index, _index2, _offset;
            // _tempNum is the number of slots per row: all cells plus one track slot between
            // adjacent groups. Example: groups [1,7] give 1 + 1 + 7 = 9 slots. Beams then number
            // (9 + 1) per level and pillars (rows + 1) * 10, so 40 for 3 rows.
            int _tempNum = t_colsNum.Count - 1;
            //主轨道需要的节点数量  这个数量比实际形变的格位数量多1
            for (_index = 0; _index < t_colsNum.Count; _index++)
            {
                // Each group adds its cell count to the starting Count - 1 track slots.
                _tempNum += t_colsNum[_index];

            }
            //支撑存货板的竖梁数量
            int _numOfBeam = (_tempNum + 1) * t_levelNum;
            //支撑立柱的数量
            int _numOfPillar = (t_rowNum + 1) * (_tempNum + 1);

            //更新一下整体尺寸
            _totalSize.x = _gridSize.x * _tempNum;
            // Track slots are counted as cells above, so each one is corrected from cell width to
            // track width. For [1,7] with cell width g: 9g + (1.4 - g) = 8g + 1.4.
            _totalSize.x += (_trackWidth - _gridSize.x) * (t_colsNum.Count - 1);
            _totalSize.z = _gridSize.z * t_rowNum;
            // Height is levels times cell height plus the legs; width and depth come from the slot
            // and row counts.
            _totalSize.y = _gridSize.y * t_levelNum + _heightOfLegs;

            //初步更新每个格位和外壳的节点数量
            UpdateNumOfTheObj(_verticalBeamRoot, _numOfBeam);
            // Pillar and beam children are pooled clones, resized to exactly the count needed
            // before positions are assigned by child index.
            UpdateNumOfTheObj(_supportPillarRoot, _numOfPillar);

            Vector3 _tempPos = Vector3.zero;
            Vector3 _posY, _scale;
            int _Ts = 0;
            // Layout starts at the left edge and at the top of the legs, because the model is
            // centred on its size.
            _tempPos.x = -_totalSize.x * 0.5f;
            _tempPos.y = -_totalSize.y * 0.5f;
            _tempPos.y += _heightOfLegs;
            //竖梁的尺寸
            _scale = new Vector3(0.05f, 0.05f, _totalSize.z);
            // Cleared before one height is added per level, so the list index matches the level
            // index for UpdateTheOtherParts.
            _galderexSystem._goodsLevelPosList.Clear();
            //更新存货位本身的摆列节点 - 层架的竖梁
            for (_index = 0; _index < t_levelNum; _index++)
            {
                // Each level restarts at the left edge, raised by one cell height per level.
                _posY = _tempPos;
                _posY.y += _gridSize.y * _index;
                for (_index2 = 0; _index2 < t_colsNum.Count; _index2++)
                {
                    for (_offset = 0; _offset < t_colsNum[_index2]; _offset++)
                    {
                        Transform _beam = _verticalBeamRoot.GetChild(_Ts);
                        _beam.localPosition = _posY;
                        _beam.localScale = _scale;
                        // One beam per cell, advancing by cell width; _Ts is the running child
                        // index shared across all levels.
                        _posY.x += _gridSize.x;
                        _Ts++;
                    }
                    // After each group, a beam is placed at the group's right edge and x jumps by
                    // a track width; after the last group this jump goes past the right edge
                    // without placing anything.
                    Transform _beam2 = _verticalBeamRoot.GetChild(_Ts);
                    _beam2.localPosition = _posY;
                    _beam2.localScale = _scale;
                    _posY.x += _trackWidth;
                    _Ts++;
                }
                // Stores the level's y, which is the leg top plus cell height times the level
                // index.
                _galderexSystem._goodsLevelPosList.Add(_posY.y);
            }

            // 更新实际形变位置的节点
            //处理主轨道与立柱的摆放方位
            _tempPos.x = -_totalSize.x * 0.5f;
            // Pillars stand at y 0 on the centre and start at the front edge, so their y scale of
            // the full height covers the whole rack.
            _tempPos.y = 0;
            _tempPos.z = -_totalSize.z * 0.5f;
            //立柱尺寸
            _scale.x = _scale.z = 0.1f;
            _scale.y = _totalSize.y;
            _Ts = 0;
            // Cleared so the Add calls below do not meet keys from a previous layout.
            _galderexSystem._goodsSingLevelPosDict.Clear();
            // Slot counter within one pillar row; it counts cells and track slots alike and gives
            // the first half of each key.
            int _singleRowOffset = 0;
            //更新实际形变位置的节点
            for (_index = 0; _index <= t_rowNum; _index++)
            {
                _posY = _tempPos;
                _posY.z += _gridSize.z * _index;
                _singleRowOffset = 0;
                for (_index2 = 0; _index2 < t_colsNum.Count; _index2++)
                {
                    for (_offset = 0; _offset < t_colsNum[_index2]; _offset++)
                    {
                        Transform _pillar = _supportPillarRoot.GetChild(_Ts);
                        _pillar.localPosition = _posY;
                        _pillar.localScale = _scale;
                        // Keys are "slot-row" and hold the slot centre at y 0. The last pillar row
                        // and the final slot index are skipped because they mark far edges, not
                        // cells. For [1,7]: keys 0 to 8 per row, and slot 1 is the track slot.
                        if (_index != t_rowNum && _singleRowOffset != _tempNum)
                        {
                            _galderexSystem._goodsSingLevelPosDict.Add(
                                $"{_singleRowOffset}-{_index}",
                                new Vector3(_posY.x + _gridSize.x / 2, 0,
                                    _posY.z + _gridSize.z / 2));
                        }
                        _posY.x += _gridSize.x;
                        _Ts++;
                        _singleRowOffset++;
                    }
                    // Group-end pillar at the track slot; its centre uses half the track width
                    // rather than half the cell width.
                    Transform _pillar2 = _supportPillarRoot.GetChild(_Ts);
                    _pillar2.localPosition = _posY;
                    _pillar2.localScale = _scale;
                    if (_index != t_rowNum && _singleRowOffset != _tempNum)
                    {
                        _galderexSystem._goodsSingLevelPosDict.Add(
                            $"{_singleRowOffset}-{_index}",
                            new Vector3(_posY.x + _trackWidth / 2, 0,
                                _posY.z + _gridSize.z / 2));
                    }
                    // Advances across the track slot to the first cell of the next group.
                    _posY.x += _trackWidth;
                    _Ts++;
                    _singleRowOffset++;
                }
            }

            //处理其他部件
            UpdateTheOtherParts(t_colsNum, t_levelNum, t_rowNum);
            //更新接口
            ResetTheInterfaces(t_colsNum, _gridSize.x, _gridSize.z, t_levelNum, _gridSize.y);
            //更新整体形变大小
            UpdateTheSizeOfEquipment(_totalSize);
            //设置实体偏移位置
            _posY = _selfTransC.GetTheModelsPos();
            // The model is centred, so changing levels moves its centre by half the height
            // difference. Example: 2 to 4 levels with cell height 1.5 moves it up 1.5. This must
            // run before levelNumber is overwritten below.
            _posY.y += (t_levelNum - levelNumber) * _gridSize.y * 0.5f;//层数减要,属于调配层数,那必须要减去位移变化,静止时再另算
            _selfTransC.SetTheModelsPos(_posY);
            // Counts are stored only after all layout steps, since the step above still needs the
            // previous levelNumber.
            rowsNumber = t_rowNum;
            levelNumber = t_levelNum;
            // Goods and station positions are derived after the level list, cell dictionary and
            // station list are refilled.
            _galderexSystem.GetTheGoodsPos();
            _galderexSystem.GetStationPos();
            //更新穿梭车数量
            Call_UpdateTheNumOfCars();
            // Refreshes goods occupancy; the true argument tells _galderexSystem the rack itself
            // changed.
            Call_UpdateTheNumOfGoods(true);
            return true;
        }

        private void UpdateAllPos(float t_highOffset)
        {
            // Adds the offset to every stored level height.
            for (int index = 0; index < _galderexSystem._goodsLevelPosList.Count; index++)
            {
                _galderexSystem._goodsLevelPosList[index] += t_highOffset;
            }
            // Iterates a ToList snapshot, because assigning to a Dictionary while enumerating it
            // throws.
            foreach (var item in _galderexSystem._goodsSingLevelPosDict.ToList())
            {
                Vector3 newPos = new Vector3(item.Value.x, item.Value.y + t_highOffset, item.Value.z);
                _galderexSystem._goodsSingLevelPosDict[item.Key] = newPos;
            }

            _galderexSystem.GetTheGoodsPos();
            _galderexSystem.GetStationPos();
        }

        /// <summary>
        /// 更新除了存储区之外的其他部件
        /// 主轨道与托架的摆放相同
        /// </summary>
        protected void UpdateTheOtherParts(IList<int> t_colsNum, int t_LevelsNum, int t_rowsNum)
        {
            #region //主轨道
            // Two rails per aisle per level; an aisle is the gap between two adjacent column
            // groups.
            int _num = (t_colsNum.Count - 1) * t_LevelsNum * 2;
            UpdateNumOfTheObj(_mainTrackRoot, _num);
            Vector3 _startP = Vector3.zero;
            Vector3 _tempP, _trackSize, _offsetP, _posY;
            int _index = 0;
            _startP.x = -_totalSize.x * 0.5f;
            _startP.y = -_totalSize.y * 0.5f;
            // Brackets sit 0.12 above the leg top and 0.2 in from the front edge.
            _startP.y += _heightOfLegs + 0.12f;
            _startP.z = -_totalSize.z * 0.5f + 0.2f;
            _trackSize.y = 1.0f;
            _trackSize.z = 1.0f;
            _offsetP.x = 0;
            // The front bracket of each pair is rotated 180 degrees about y; its partner, 1.1
            // further back, has no rotation.
            _offsetP.y = 180;
            _offsetP.z = 0;
            // Two tray brackets per column group, per row, per level.
            _num = t_colsNum.Count * t_rowsNum * t_LevelsNum * 2;
            UpdateNumOfTheObj(_trayBracketRoot, _num);
            _tempP = _startP;

            //佚需要考虑托架,确保托架能够摆放
            for (int i = 0; i < t_colsNum.Count; i++)
            {
                // A bracket spans its whole group: its length is cell width times the cell count,
                // and x moves to the group centre.
                _trackSize.x = _gridSize.x * t_colsNum[i];
                _tempP.x += _trackSize.x * 0.5f;
                _tempP.z = _startP.z;
                for (int j = 0; j < t_rowsNum; j++)
                {
                    for (int k = 0; k < t_LevelsNum; k++)
                    {
                        // y is reset per level from the start height, so levels differ only by
                        // multiples of the cell height.
                        _tempP.y = _startP.y + _gridSize.y * k;

                        Transform _track = _trayBracketRoot.GetChild(_index);
                        _track.localPosition = _tempP;
                        _track.localScale = _trackSize;
                        _track.localEulerAngles = _offsetP;
                        _index++;

                        _posY = _tempP;
                        // Second bracket of the pair, placed 1.1 deeper in the same cell row.
                        _posY.z += 1.1f;
                        Transform _track2 = _trayBracketRoot.GetChild(_index);
                        _track2.localPosition = _posY;
                        _track2.localScale = _trackSize;
                        _track2.localRotation = Quaternion.identity;
                        _index++;

                    }
                    _tempP.z += _gridSize.z;
                }
                // Moves from the group centre to its right edge, then over the track slot to the
                // next group's left edge.
                _tempP.x += _trackSize.x * 0.5f;
                _tempP.x += _trackWidth;
            }
            //更新主轨道
            _num = (t_colsNum.Count - 1) * t_LevelsNum * 2;
            // Same count as above, so the rail set already matches before the rails are placed.
            UpdateNumOfTheObj(_mainTrackRoot, _num);
            //更新主轨道的摆放
            float _garderLength = 1.5f;
            // Inset of each rail from its track slot edge: (1.4 - 1.26) / 2 = 0.07.
            float _offsetOfX = (_trackWidth - _trackDistance) * 0.5f;
            _startP.x += _offsetOfX;
            // Rails are 1.5 longer than the rack depth, with their centre moved 0.75 towards the
            // front.
            _startP.z = -_garderLength * 0.5f;
            _startP.y -= 0.12f;
            _startP.y += t_mainTrackOffset;
            // Rail height works out as the leg top plus t_mainTrackOffset, because the 0.12
            // bracket lift is taken off again just above.
            _trackSize.z = _totalSize.z + _garderLength;
            _trackSize.x = _trackSize.y = 0.05f;
            _index = 0;
            for (int i = 0; i < t_LevelsNum; i++)
            {
                _tempP = _startP;
                _tempP.y += _gridSize.y * i;
                for (int j = 0; j < t_colsNum.Count - 1; j++)
                {
                    // Skips group j's cells to reach the left rail of the aisle after it.
                    _tempP.x += _gridSize.x * t_colsNum[j];
                    Transform _track = _mainTrackRoot.GetChild(_index);
                    _track.localPosition = _tempP;
                    _track.localScale = _trackSize;
                    _index++;
                    // The right rail is _trackDistance further on; the final 2 * 0.07 step crosses
                    // the inset to the next group's left edge.
                    _tempP.x += _trackDistance;
                    Transform _track2 = _mainTrackRoot.GetChild(_index);
                    _track2.localPosition = _tempP;
                    _track2.localScale = _trackSize;
                    _index++;
                    _tempP.x += _offsetOfX * 2;
                }
                // Needs _goodsLevelPosList filled for every level, which UpdateTheShelves does
                // first. Both heights grow by the same cell height per level, so the stored
                // difference works out to t_mainTrackOffset, -0.07, on each pass.
                _galderexSystem._mainTrackHeightOffset = (_tempP.y - _galderexSystem._goodsLevelPosList[i]);
            }

            #endregion

            #region //库内提升机与换层提升机的摆放
            // Starting half a track width left of the rack edge makes each x step below land on
            // the centre of an aisle slot.
            _startP.x = -_totalSize.x * 0.5f - _trackWidth * 0.5f;
            _startP.y = 0;
            // Goods lifts stand in front of the rack, at z -(depth + 1.8) / 2.
            _startP.z = -(_totalSize.z + _garderLength * 2 - 1.2f) * 0.5f;
            // Two goods lifts per aisle, one on each side.
            _num = (t_colsNum.Count - 1) * 2;
            UpdateNumOfTheLifting(_goodsLiftingRoot, _num, _highOfGoodsLiftingDefaultParts, true);
            _index = 0;
            _tempP = _startP;
            // Side offset from the aisle centre: half the rail spacing, one cell width, half a
            // cell depth and 0.15.
            float _posOfOffsetX = _trackDistance * 0.5f + _gridSize.x + _gridSize.z * 0.5f + 0.15f;
            for (int i = 0; i < t_colsNum.Count - 1; i++)
            {
                // Accumulates: after aisle i, x is at the centre of the track slot that follows
                // group i.
                _tempP.x += _gridSize.x * t_colsNum[i] + _trackWidth;
                _posY = _tempP;
                _posY.x -= _posOfOffsetX;
                Transform _lifting = _goodsLiftingRoot.GetChild(_index);
                _lifting.localPosition = _posY;
                _lifting.localRotation = Quaternion.identity;
                _posY = _lifting.localEulerAngles;
                // The left lift faces +90 degrees about y and the right lift faces -90, so the two
                // face each other across the aisle.
                _posY.y = 90;
                _lifting.localEulerAngles = _posY;
                _index++;
                _posY = _tempP;
                _posY.x += _posOfOffsetX;
                Transform _lifting2 = _goodsLiftingRoot.GetChild(_index);
                _lifting2.localPosition = _posY;
                _posY = _lifting2.localEulerAngles;
                _posY.y = -90;
                _lifting2.localEulerAngles = _posY;
                _index++;
            }

            //换层提升机
            _startP.x = -_totalSize.x * 0.5f - _trackWidth * 0.5f;
            _startP.y = 0;
            // One level-change lift per aisle, behind the rack at half depth plus 1.575, turned
            // 180 degrees.
            _startP.z = _totalSize.z * 0.5f + 1.2f + 0.375f;
            _num = t_colsNum.Count - 1;
            UpdateNumOfTheLifting(_switchLevelLiftingRoot, _num, _highOfSwitchLevelLiftingDefaultParts, false);
            _tempP = _startP;
            for (int i = 0; i < t_colsNum.Count - 1; i++)
            {
                _tempP.x += _gridSize.x * t_colsNum[i] + _trackWidth;
                Transform _lifting = _switchLevelLiftingRoot.GetChild(i);
                _lifting.localPosition = _tempP;
                _lifting.localRotation = Quaternion.identity;
                _posY = _lifting.localEulerAngles;
                _posY.y = 180f;
                _lifting.localEulerAngles = _posY;
                // Fixed scale (1.25, 1, 1.4) applied to each level-change lift.
                _posY.x = 1.25f;
                _posY.z = 1.4f;
                _posY.y = 1f;
                _lifting.localScale = _posY;
            }
            #endregion

            _startP.x = 0.0f;
            // Interface root sits at the leg top plus _interfaceRootOffset plus 0.1.
            _startP.y = -_totalSize.y * 0.5f + _heightOfLegs + _interfaceRootOffset + 0.1f;
            _startP.z = 0.0f;
            _interfaceRoot.localPosition = _startP;
        }

        #endregion
        /// <summary>
        /// 更新李托架与立柱的数量 - 立柱与托架数量相同
        /// </summary>
        /// <param name="t_objRoot"></param>
        /// <param name="t_numOfNeed"></param>
        protected void UpdateNumOfTheObj(Transform t_objRoot, int t_numOfNeed)
        {
            // Trims from the last child down or clones up to the needed count, so existing
            // children keep their indices and the layout loops can address them by position.
            int _index = 0;
            //减去多余的节点
            if (t_objRoot.childCount > t_numOfNeed)
            {
                // Removed children get their scale reset to one before they return to the pool.
                for (_index = t_objRoot.childCount - 1; _index >= t_numOfNeed; _index--)
                {
                    Transform _model = t_objRoot.GetChild(_index);
                    _model.localScale = Vector3.one;
                    Singleton<PoolsManager>.Instance.PushObj(_model);
                }
            }
            //补充形变节点
            else if (t_objRoot.childCount < t_numOfNeed)
            {
                //克隆出来的使用同一份材质
                Transform _parent = t_objRoot.GetChild(0);
                // Growing requires at least one child as a template; clones take its name and
                // share its material.
                Material _mat = _parent.GetComponent<MeshRenderer>().sharedMaterial;
                string _name = _parent.name;
                for (_index = t_objRoot.childCount; _index < t_numOfNeed; _index++)
                {
                    Transform _model = Singleton<PoolsManager>.Instance.GetObjByInstantiate(_name, _parent, t_objRoot);
                    _model.GetComponent<MeshRenderer>().sharedMaterial = _mat;
                }
            }
        }

        /// <summary>
        /// 更新提升机的数量
        /// </summary>
        /// <param name="t_objRoot"></param>
        /// <param name="t_numOfNeed"></param>
        protected void UpdateNumOfTheLifting(Transform t_objRoot, int t_numOfNeed, float t_highOfDefaultParts, bool t_isLiftingOfGoods)
        {
            // The pool key is the root's own name, so taking and returning lifts use the same
            // name.
            int _index = 0;
            string _name = t_objRoot.name;
            //减去多余的节点
            if (t_objRoot.childCount > t_numOfNeed)
            {
                // When trimming, the current model height is used: UpdateTheShelves calls this
                // before UpdateTheSizeOfEquipment, so it is still the old height.
                float _tempH = _selfTransC.GetTheModelsSize().y + 0.55f;
                if (t_isLiftingOfGoods)
                {
                    float _newHigh = 10f;
                    for (_index = t_objRoot.childCount - 1; _index >= t_numOfNeed; _index--)
                    {
                        Transform _model = t_objRoot.GetChild(_index);
                        SetTheHeightOfTheLifting(_model, _tempH, _newHigh, t_highOfDefaultParts);
                        Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(true, _model);
                        // Removed goods lifts are set from the current height back to 10, get
                        // their collider re-enabled and are pushed to the pool; level-change lifts
                        // go back to 3.
                        Singleton<PoolsManager>.Instance.PushObj(_name, _model);
                    }
                }
                else
                {
                    float _newHigh = 3f;
                    for (_index = t_objRoot.childCount - 1; _index >= t_numOfNeed; _index--)
                    {
                        Transform _model = t_objRoot.GetChild(_index);
                        SetTheHeightOfTheLifting(_model, _tempH, _newHigh, t_highOfDefaultParts);
                        Singleton<PoolsManager>.Instance.PushObj(_name, _model);
                    }
                }
            }
            //补充形变节点
            else
            {
                Transform _model = null;
                float _newHigh;
                // New lifts use the new total height; each is raised from its default (10 or 3) to
                // total height plus 0.55.
                float _tempH = _totalSize.y + 0.55f;
                if (t_isLiftingOfGoods)
                {
                    _newHigh = 10f;
                    for (_index = t_objRoot.childCount; _index < t_numOfNeed; _index++)
                    {
                        _model = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(_name, t_objRoot);
                        SetTheHeightOfTheLifting(_model, _newHigh, _tempH, t_highOfDefaultParts);
                        Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(false, _model);
                        _model.localPosition = Vector3.zero;
                        // New lifts are registered with the transform component, and goods lifts
                        // have their collider disabled.
                        _selfTransC.Call_AddTheNewChildObj(_model);
                    }
                }
                else
                {
                    _newHigh = 3f;
                    for (_index = t_objRoot.childCount; _index < t_numOfNeed; _index++)
                    {
                        _model = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(_name, t_objRoot);
                        SetTheHeightOfTheLifting(_model, _newHigh, _tempH, t_highOfDefaultParts);
                        _model.localPosition = Vector3.zero;
                        _selfTransC.Call_AddTheNewChildObj(_model);
                    }
                }


            }
        }

        /// <summary>
        /// 更新外形的大小
        /// </summary>
        /// <param name="t_newSize"></param>
        protected void UpdateTheSizeOfEquipment(Vector3 t_newSize)
        {
            // The old height is read before SetTheModelSize overwrites it, so the lifts are
            // resized from old to new; reversing these lines would make the heights equal and skip
            // the resize.
            UpdateAllTheLiftingObj(_selfTransC.GetTheModelsSize().y, t_newSize.y);
            this._selfTransC.SetTheModelSize(t_newSize);
            this._boxCollider.size = t_newSize;
        }

        protected void UpdateAllTheLiftingObj(float t_oldHigh, float t_newHigh)
        {
            // Lifts are resized only when the height changes by more than 0.1, and 0.55 is added
            // to both heights. Example: 3.0 to 4.5 resizes lifts from 3.55 to 5.05.
            if (Mathf.Abs(t_oldHigh - t_newHigh) > 0.1f)//当高度变化差距过大时,更新提升机的高度
            {
                t_oldHigh += 0.55f;
                t_newHigh += 0.55f;
                int _index = 0;
                for (_index = 0; _index < _goodsLiftingRoot.childCount; _index++)
                {
                    SetTheHeightOfTheLifting(_goodsLiftingRoot.GetChild(_index), t_oldHigh, t_newHigh, _highOfGoodsLiftingDefaultParts);
                }
                for (_index = 0; _index < _switchLevelLiftingRoot.childCount; _index++)
                {
                    SetTheHeightOfTheLifting(_switchLevelLiftingRoot.GetChild(_index), t_oldHigh, t_newHigh, _highOfSwitchLevelLiftingDefaultParts);
                }
            }
        }

        protected void SetTheHeightOfTheLifting(Transform t_liftingObj, float t_oldHigh, float t_newHigh, float t_highOfDefaultParts)
        {
            // Binds the shared helper to this lift at its current height, sets the default part
            // height, then applies the new height; this order is required for each lift.
            _lifting_Def.Call_OnEnterTheFuncs(t_liftingObj, t_oldHigh);
            _lifting_Def.SetTheHeightOfDeformationParts(t_highOfDefaultParts);
            _lifting_Def.Call_SetTheHeightOfEntity(t_newHigh);
        }

        /// <summary>
        /// 更新接口
        /// </summary>
        /// <param name="t_levelsNum"></param>
        /// <param name="t_gridWidth"></param>
        /// <param name="t_gridLength"></param>
        protected virtual void ResetTheInterfaces(IList<int> t_colsNum, float t_gridWidth, float t_gridLength, int t_levelsNum, float t_gridHeight)
        {
            // One interface pair per aisle, one on each side of it.
            int _numOfTrans = t_colsNum.Count - 1; //接口链式托架之间的数量
            //更新接口节点的数量
            int _index, _index2;
            int _tempNum = _numOfTrans * 2; //每个接口接两个链式托架实体
            /*这里存储的是每个接口绑定的实体ID的指针,
            因为每个节点的链式负载不固定,所以要先初始化每个接口绑定实体ID的指针,避免绑定错误*/
            _adsorptionInfo._AdsorptionComponent.InterfaceNum = _tempNum;
            // Extra depth added to the rail length to place the interfaces; the rails already
            // exceed the rack depth by this same 1.5.
            float _offset = 1.5f;
            Vector3 _offSetR = new Vector3(0, 180, 0);
            Vector3 _tempP, _scaleP;
            Transform _tempInterfaceParts;
            // Each interface of a pair sits this far from the aisle centre: half of rail spacing
            // plus cell width, plus 0.05.
            float halfG = (_trackDistance + t_gridWidth) * 0.5f + 0.05f;
            if (_interfaceRoot.childCount > _tempNum)
            {
                // Excess interfaces are removed from the end: their children are pooled, the
                // container is detached and destroyed, and the linked ID at the same index is
                // removed so the list stays aligned with child order.
                for (_index = _interfaceRoot.childCount - 1; _index >= _tempNum; _index--)
                {
                    _tempInterfaceParts = _interfaceRoot.GetChild(_index);
                    for (_index2 = _tempInterfaceParts.childCount - 1; _index2 >= 0; _index2--)
                    {
                        Transform ct = _tempInterfaceParts.GetChild(_index2);
                        ct.localScale = Vector3.one;
                        Singleton<PoolsManager>.Instance.PushObj(ct);
                    }
                    // Detached before Destroy so the child is gone from _interfaceRoot at once,
                    // before the destroy completes.
                    _tempInterfaceParts.SetParent(null);
                    GameObject.Destroy(_tempInterfaceParts.gameObject);
                    _adsorptionInfo._InterfaceLinkedID.RemoveAt(_index);
                }
            }
            else
            {
                _scaleP.x = 0.05f;
                _scaleP.y = 0.1f;
                _scaleP.z = 1f;
                //克隆出来的使用同一份材质
                for (_index = _interfaceRoot.childCount; _index < _tempNum; _index++)
                {
                    // Each new interface is an empty container turned 180 degrees, with one linked
                    // ID entry set to GlobalData.MaxEntity.
                    GameObject _interface = new GameObject();
                    _interface.name = "接口";
                    _interface.layer = _interfaceRoot.gameObject.layer;
                    _interface.transform.SetParent(_interfaceRoot);
                    _interface.transform.localEulerAngles = _offSetR;
                    _adsorptionInfo._InterfaceLinkedID.Add(GlobalData.MaxEntity);
                    // Child order is fixed: two bars at indices 0 and 1, six rollers at 2 to 7 and
                    // a face quad at 8, so chain trays start at index 9 in
                    // CreateTheInterfaceParts_Center.
                    Transform _tempChild = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle("方杆", _interface.transform);
                    _tempP.x = 0.52f;
                    _tempP.z = -0.6f;
                    _tempP.y = -0.03f;
                    _tempChild.localPosition = _tempP;
                    _tempChild.localRotation = Quaternion.identity;
                    _tempChild.localScale = _scaleP;
                    _selfTransC.Call_AddTheNewChildObj(_tempChild);
                    _tempChild = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle("方杆", _interface.transform);
                    _tempP.x = -0.52f;
                    _tempP.z = -0.6f;
                    _tempP.y = -0.03f;
                    _tempChild.localPosition = _tempP;
                    _tempChild.localRotation = Quaternion.identity;
                    _tempChild.localScale = _scaleP;
                    _selfTransC.Call_AddTheNewChildObj(_tempChild);
                    _tempP.x = 0f;
                    _tempP.z = -1f;
                    _tempP.y = -0.02f;
                    // Six rollers spaced 0.15 apart in z, starting at z -1.
                    for (_index2 = 2; _index2 < 8; _index2++)
                    {
                        _tempChild = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(_rollerName, _interface.transform);
                        _tempChild.localPosition = _tempP;
                        _tempChild.localRotation = Quaternion.identity;
                        _tempChild.localScale = Vector3.one;
                        _selfTransC.Call_AddTheNewChildObj(_tempChild);
                        _tempP.z += 0.15f;
                    }
                    // The face quad lies flat (90 degrees about x) just above the rollers and uses
                    // the double-direction material from AdsorptionSystem.
                    _tempInterfaceParts = Singleton<PoolsManager>.Instance.GetObjFromResources("面片", "Model/面片", true, _interface.transform);
                    _tempInterfaceParts.name = "面片";
                    _tempInterfaceParts.localScale = new Vector3(0.5f, 0.5f, 1f);
                    _tempInterfaceParts.localEulerAngles = new Vector3(90, 0, 0);
                    _tempP.y = 0.02f;
                    _tempInterfaceParts.localPosition = _tempP;
                    var _t = Singleton<Coordinator>.Instance.GetSystem<AdsorptionSystem>();
                    _tempInterfaceParts.GetComponent<MeshRenderer>().sharedMaterial = _t._doubleDir_Mat;
                }
            }
            // Every rail has depth + 1.5 as its z scale, so newOffset is depth / 2 + 1.5, which
            // places the interfaces in front of the rack.
            _tempInterfaceParts = _mainTrackRoot.GetChild(0);
            float newOffset = (_tempInterfaceParts.localScale.z + _offset) * 0.5f;
            _index2 = 0;
            _galderexSystem._stationRowPosList.Clear();
            //重新摆放接口
            for (_index = 0; _index < _numOfTrans; _index++)
            {
                // For level 0, rails sit at child indices 2i and 2i + 1, because the rail loop
                // places all of level 0 first.
                _index2 = _index * 2;
                _tempInterfaceParts = _mainTrackRoot.GetChild(_index2);
                // The aisle centre is the left rail's x plus half the rail spacing.
                _tempP.x = _tempInterfaceParts.localPosition.x + _trackDistance * 0.5f;
                _tempP.y = 0;
                _tempP.z = -newOffset;
                _tempInterfaceParts = _interfaceRoot.GetChild(_index2);
                _scaleP = _tempP;
                // The left interface goes at centre - halfG and the right at centre + halfG; their
                // chain trays are nudged +0.05 and -0.05 in x.
                _scaleP.x -= halfG;
                _tempInterfaceParts.localPosition = _scaleP;
                CreateTheInterfaceParts_Center(_tempInterfaceParts, t_levelsNum, t_gridHeight, t_gridWidth, 0.05f);
                // Station positions are added in left-right order per aisle and match the
                // "aisle-side" names given to the interfaces.
                _galderexSystem._stationRowPosList.Add(_tempInterfaceParts.localPosition);
                _tempInterfaceParts.name = _index + "-0";
                _index2++;
                _tempInterfaceParts = _interfaceRoot.GetChild(_index2);
                _scaleP = _tempP;
                _scaleP.x += halfG;
                _tempInterfaceParts.localPosition = _scaleP;
                CreateTheInterfaceParts_Center(_tempInterfaceParts, t_levelsNum, t_gridHeight, t_gridWidth, -0.05f);
                _galderexSystem._stationRowPosList.Add(_tempInterfaceParts.localPosition);
                _tempInterfaceParts.name = _index + "-1";
            }
        }


        #region 结算不同零件的高度

        /// <summary>
        /// Reuses the first two children or fetches new ones, then places them at x -0.45 and 0.45,
        /// z -0.6, with scale (0.05, 0.05, 0.9).
        /// </summary>
        private void CreateTheInterfaceParts_End(Transform t_parents, string t_partsName)
        {
            Vector3 _p;
            Transform tempParts;
            if (t_parents.childCount > 0)
            {
                tempParts = t_parents.GetChild(0);
            }
            else
            {
                tempParts = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_partsName, t_parents);
            }

            _p.x = -0.45f;
            _p.z = -0.6f;
            _p.y = 0f;
            tempParts.localPosition = _p;
            tempParts.localRotation = Quaternion.identity;
            _p.x = 0.05f;
            _p.y = 0.05f;
            _p.z = 0.9f;
            tempParts.localScale = _p;
            if (t_parents.childCount > 1)
            {
                tempParts = t_parents.GetChild(1);
            }
            else
            {
                tempParts = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_partsName, t_parents);
            }
            _p.x = 0.45f;
            _p.z = -0.6f;
            _p.y = 0f;
            tempParts.localPosition = _p;
            tempParts.localRotation = Quaternion.identity;
            _p.x = 0.05f;
            _p.y = 0.05f;
            _p.z = 0.9f;
            tempParts.localScale = _p;
        }
        private void CreateTheInterfaceParts_Center(Transform t_parents, int t_levelsNum,
             float t_gridHeight, float t_gridWidth, float t_posxOffset)
        {
            Vector3 _point1, _point2, _scale, _angle;
            Transform tempParts;
            int _index = 1;
            // Indices 0 to 8 hold the fixed parts, so chain trays fill from 9 with two per level.
            // Example: 2 levels gives 13 children, with trays at 9 to 12.
            int _maxIndex = 9 + t_levelsNum * 2;
            if (t_parents.childCount > _maxIndex)
            {
                _index = t_parents.childCount - 1;
                for (; _index >= _maxIndex; _index--)
                {
                    Transform _child = t_parents.GetChild(_index);
                    Singleton<PoolsManager>.Instance.PushObj(_child);
                }
            }
            else
            {
                // Missing trays are fetched by name and registered with the transform component.
                _index = t_parents.childCount;
                for (; _index < _maxIndex; _index++)
                {
                    Transform _child = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(_chainTrackName, t_parents);
                    _selfTransC.Call_AddTheNewChildObj(_child);
                }
            }

            _point1.x = t_posxOffset;
            _point1.z = -1.1f;
            _point1.y = -0.03f;
            _point2.x = t_posxOffset;
            _point2.z = -0.05f;
            _point2.y = -0.03f;
            _scale.x = 0.05f;
            _scale.y = 0.1f;
            _scale.z = t_gridWidth;
            _angle.x = 0;
            _angle.y = 90;
            _angle.z = 0;
            // Each pass places a front tray at z -1.1 and a rear tray at z -0.05, both turned 90
            // degrees and as long as one cell width.
            _index = 9;
            for (; _index < _maxIndex; _index++)
            {
                tempParts = t_parents.GetChild(_index);
                tempParts.localPosition = _point1;
                tempParts.localEulerAngles = _angle;
                tempParts.localScale = _scale;
                // The index also advances inside the loop, so each pass uses two children and the
                // loop runs once per level.
                _index++;
                tempParts = t_parents.GetChild(_index);
                tempParts.localPosition = _point2;
                tempParts.localEulerAngles = _angle;
                tempParts.localScale = _scale;
                // The next level's pair is raised by one cell height.
                _point1.y += t_gridHeight;
                _point2.y += t_gridHeight;
            }
        }
        #endregion
    }
}
