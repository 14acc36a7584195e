/*
 * Builds and resizes a multi-shuttle rack model from its level, row, aisle and grid-size settings,
 * and keeps the attached MultiShuttleWarehouseSystem's cached slot positions in step with the
 * geometry. OnInitialized sets fixed layout constants. OnEnterTheFuncs reads the settings,
 * converting centimetres to scene units with a 0.01 factor. CheckAndInitThisFuncs runs
 * InitThisFuncs, which finds the named child roots and gets or adds the warehouse, device-model
 * and task-center components. The public Call_ methods mostly lead into UpdateTheShelves, which
 * resizes the pooled child sets, lays every part out, resizes the model and collider, and
 * refreshes goods and cars.
 */
using System.Linq;
using Unity.VisualScripting;
using UnityEngine;


namespace ECS.DeformationFuncs {
    /// <summary>
    /// 多穿料箱库的变形功能
    /// </summary>
    public class MultiRgvShelvesDeformation : BaseDeformation {
        /// <summary>
        /// Source of the configured counts, sizes and goods name. OnEnterTheFuncs reads it, and
        /// InitThisFuncs hands it to the warehouse system.
        /// </summary>
        protected MultiRgvShelves_DefComponent _shelvesDefComponent = null;
        /// <summary>
        /// 货架的吸附-父子类
        /// </summary>
        protected AdsorptionSystem.AdsorptionInfo _adsorptionInfo = null;
        /// <summary>
        /// Lift-stretching helper created once in OnInitialized. SetTheHeightOfTheLifting re-enters
        /// it for each lift object in turn, so lift resizing calls must not overlap.
        /// </summary>
        protected LiftingOfShelvesInside_Def _lifting_Def = null;
        /// <summary>
        /// Fetched in OnEnterTheFuncs. ResetTheInterfaces uses it with _adsorptionInfo to break
        /// every link before the interface points are rebuilt.
        /// </summary>
        private AdsorptionSystem _adsorptionSystem;


        /// <summary>
        /// 放置了主轨道的挂载点
        /// </summary>
        protected Transform _mainTrackRoot = null;
        /// <summary>
        /// 放置了立柱的挂载点
        /// </summary>
        protected Transform _supportPillarRoot = null;

        /// <summary>
        /// 存货点的挂载点
        /// </summary>
        public Transform _goodsRoot = null;

        /// <summary>
        /// 立体库货架的小车物体根节点
        /// </summary>
        public Transform _carsRoot = null;

        /// <summary>
        /// 升降侧提升机的挂载点
        /// </summary>
        public Transform _goodsLiftingRoot = null;

        /// <summary>
        /// 换层侧提升机的延长点（该提升机会根据轨道的长度进行伸展）
        /// </summary>
        public Transform _switchLevelLiftingRoot = null;

        /// <summary>
        /// 载货板的挂载点
        /// </summary>
        protected Transform _goodsPlaneRoot = null;
        /// <summary>
        /// 缓存托板的根节点
        /// </summary>
        protected Transform _tempStoragePlaneRoot = null;

        /// <summary>
        /// 端头架的挂载点
        /// </summary>
        protected Transform _endOfTheShelvesRoot = null;

        /// <summary>
        /// 接口的挂载点
        /// </summary>
        protected Transform _interfaceRoot = null;

        /// <summary>
        /// Collider on the main-track root. UpdateTheSizeOfEquipment sets its size to the whole
        /// rack's total size, not to the tracks alone.
        /// </summary>
        protected BoxCollider _boxCollider = null;

        /// <summary>
        /// 层级数量
        /// </summary>
        protected int levelNumber;
        /// <summary>
        /// 排数
        /// </summary>
        protected int rowsNumber;

        /// <summary>
        /// 每个存货点的格子数
        /// </summary>
        protected int numOfGrid;

        /// <summary>
        /// 货架脚高度
        /// </summary>
        protected float _heightOfLegs;

        /// <summary>
        /// 存放点的尺寸
        /// </summary>
        protected Vector3 _gridSize;

        /// <summary>
        /// 列数（最小1列）
        /// 这个是包含的存放点的列数.
        /// </summary>
        protected int _aisleNumber;

        /// <summary>
        /// 轨道宽度
        /// </summary>
        protected float _trackWidth;

        /// <summary>
        /// 轨道间隔距离
        /// </summary>
        protected float _trackDistance;

        /// <summary>
        /// 货架之间的间距
        /// </summary>
        protected float _shelvesPadding;

        /// <summary>
        /// 变形物体的尺寸，由程序自动化计算
        /// </summary>
        protected Vector3 _totalSize;


        /// <summary>
        /// 滚筒间距
        /// </summary>
        protected float _rollerPadding;

        /// <summary>
        /// 默认的货物尺寸
        /// </summary>
        private Vector3Int goodsDefaultSize;


        /// <summary>
        /// 站台长度
        /// </summary>
        protected float _stagingPosLength;

        /// <summary>
        /// 升降侧提升机默认部件高度（默认部件指的是那些直接动的高度）
        /// </summary>
        private float _highOfGoodsLiftingDefaultParts;
        /// <summary>
        /// 换层侧提升机默认部件高度（默认部件指的是那些直接动的高度）
        /// </summary>
        private float _highOfSwitchLevelLiftingDefaultParts;

        /// <summary>
        /// Get-or-add components on the model root, filled in InitThisFuncs. UpdateTheShelves
        /// writes the level heights, slot positions, track points and station points into this
        /// system's lists.
        /// </summary>
        public MultiShuttleWarehouseSystem _warehouseSystem = null;
        public TaskCenterSystem _taskCenterSystem = null;
        public WarehouseDevModels _warehouseDevModels = null;

        /// <summary>
        /// Fixed layout constants in scene units, matching the 0.01-scaled component values. Each
        /// aisle is one track of width _trackWidth with a storage band of grid width on either
        /// side. Rails sit _trackDistance apart, aisles are _shelvesPadding apart, and a staging
        /// strip _stagingPosLength deep runs along the front. The two lift heights are passed to
        /// the lift helper as the height of the parts that do not stretch.
        /// </summary>
        public override void OnInitialized() {
            base.OnInitialized();
            _lifting_Def = new LiftingOfShelvesInside_Def();
            _lifting_Def.OnInitialized();
            _trackWidth = 1;
            _trackDistance = 0.9f;
            _shelvesPadding = 0.2f;
            _highOfGoodsLiftingDefaultParts = 1;
            _highOfSwitchLevelLiftingDefaultParts = 7.5f;
            _rollerPadding = 0.15f;
            _stagingPosLength = 1.6f;
        }

        /// <summary>
        /// Reads the rack settings and scales centimetre values by 0.01, so a legs height of 50
        /// becomes 0.5. _totalSize starts from the model's current size, not a computed one. The
        /// adsorption entry is looked up by the owner's entity ID.
        /// </summary>
        public override bool OnEnterTheFuncs(TransformComponent t_transC) {
            _shelvesDefComponent = Singleton<Coordinator>.Instance.GetComponent<MultiRgvShelves_DefComponent>(t_transC.Owner);
            rowsNumber = _shelvesDefComponent.rowsNumber.Value;
            levelNumber = _shelvesDefComponent.levelNumber.Value;
            numOfGrid = _shelvesDefComponent.posNumberOfGrid.Value;
            _aisleNumber = _shelvesDefComponent.aisleNumber.Value;
            _heightOfLegs = _shelvesDefComponent.shelvesLegsHeight.Value * 0.01f;
            _gridSize = _shelvesDefComponent.gridSize.Value;
            _gridSize *= 0.01f;
            _totalSize = t_transC.GetTheModelsSize();


            _adsorptionSystem = Singleton<Coordinator>.Instance.GetSystem<AdsorptionSystem>();
            _adsorptionInfo = _adsorptionSystem.entitys[t_transC.Owner.ID];

            base.OnEnterTheFuncs(t_transC);

            // The layout is rebuilt here only when the stored settings are 3 rows, 3 levels, 3
            // grids per position and 1 aisle. Any other stored configuration keeps the model's
            // current geometry until one of the Call_ methods runs. The method reports true either
            // way.
            if (rowsNumber == 3 && levelNumber == 3 && rowsNumber == 3 && numOfGrid == 3 && _shelvesDefComponent.aisleNumber.Value == 1) {

                CheckAndInitThisFuncs();
                UpdateTheShelves(levelNumber, rowsNumber, _aisleNumber, _gridSize);


            }

            return true;
        }

        /// <summary>
        /// Left empty: size changes for this rack go through the Call_ methods, not through
        /// length/width/height.
        /// </summary>
        public override void SetTheDeformationPartsLength(float t_length, float t_width, float t_height) {
        }

        /// <summary>
        /// 用于初始化物体挂载点属性的方法
        /// </summary>
        protected override void InitThisFuncs() {
            // Transform.Find returns null for a missing name, so the model must contain every
            // child named below. The lookups rely on those exact names.
            base.InitThisFuncs();
            Transform modelTrans = _selfTransC.Owner.ModelTrans;
            //主轨道的根节点
            _mainTrackRoot = modelTrans.Find("主轨道");
            _supportPillarRoot = modelTrans.Find("立柱");
            // The collider sits on the main-track root. UpdateTheSizeOfEquipment later resizes it
            // to the full rack.
            _boxCollider = _mainTrackRoot.GetComponent<BoxCollider>();

            _goodsRoot = modelTrans.Find("存货点");
            _carsRoot = modelTrans.Find("小车根节点");

            _goodsPlaneRoot = modelTrans.Find("载货托板");
            _tempStoragePlaneRoot = modelTrans.Find("缓存台");

            _interfaceRoot = modelTrans.Find("接口");

            _goodsLiftingRoot = modelTrans.Find("多穿库提升机");
            _switchLevelLiftingRoot = modelTrans.Find("小车换层提升机");
            _endOfTheShelvesRoot = modelTrans.Find("端头架");

            // Default size of the configured goods type. Call_SetGoodsSizeOfShelves divides by it
            // to get a scale factor.
            goodsDefaultSize = _shelvesDefComponent.GetTheGoodsDefaultSize(_shelvesDefComponent.goodsName.Value);

            // TryGetComponent fills the field when the component exists; otherwise AddComponent
            // creates one. This keeps one instance per model across repeated initialisation. The
            // same pattern repeats for the next two components.
            _warehouseSystem = _selfTransC.Owner.ModelTrans.TryGetComponent<MultiShuttleWarehouseSystem>(out _warehouseSystem) ?
                _warehouseSystem : _selfTransC.Owner.ModelTrans.AddComponent<MultiShuttleWarehouseSystem>();

            _warehouseDevModels = _selfTransC.Owner.ModelTrans.TryGetComponent<WarehouseDevModels>(out _warehouseDevModels) ?
                _warehouseDevModels : _selfTransC.Owner.ModelTrans.AddComponent<WarehouseDevModels>();

            _taskCenterSystem = _selfTransC.Owner.ModelTrans.TryGetComponent<TaskCenterSystem>(out _taskCenterSystem) ?
                _taskCenterSystem : _selfTransC.Owner.ModelTrans.AddComponent<TaskCenterSystem>();
            // Must run after every root above is found, because the warehouse system receives
            // these transforms as its working parents.
            _warehouseSystem.OnInit(_shelvesDefComponent, this, _goodsRoot, _carsRoot, _goodsPlaneRoot, _goodsLiftingRoot, _switchLevelLiftingRoot, _tempStoragePlaneRoot);
        }

        /// <summary>
        /// Only the definition component is reset. The built geometry stays until the next update
        /// call.
        /// </summary>
        public override void OnResetTheDeformationToDefault() {

            _shelvesDefComponent.OnResetTheDeformationToDefault();
        }

        #region 立体库货架公开的方法

        /// <summary>
        /// 设置货架脚的高度
        /// 公开方法
        /// </summary>
        /// <param name="t_newHeightOfLegs">新高度</param>
        public void Call_SetTheShelvesLegs(float t_newHeightOfLegs) {
            // Example: legs going from 0.3 to 0.5 give an offset of 0.2. The total height and
            // every pillar grow by 0.2. Changes smaller than 0.01 are ignored.
            CheckAndInitThisFuncs();

            float offsetValue = t_newHeightOfLegs - _heightOfLegs;

            if (Mathf.Abs(offsetValue) < 0.01f) {
                return;
            }
            _totalSize.y += offsetValue;


            int i = 0;
            //修改立柱尺寸
            Vector3 temp = _supportPillarRoot.GetChild(0).localScale;
            // All pillars share one height, so child 0's scale plus the offset is applied to every
            // pillar. This needs at least one pillar child.
            temp.y += offsetValue;
            for (i = 0; i < _supportPillarRoot.childCount; i++) {
                _supportPillarRoot.GetChild(i).localScale = temp;
            }


            // Halved because the model is centred on its origin. Moving the parts up 0.1 locally
            // and the model up 0.1 keeps the base on the floor while the parts rise by the full
            // 0.2.
            offsetValue *= 0.5f;
            OverallMovementTheParts(offsetValue);



            // Stored before UpdateTheSizeOfEquipment. That call compares the model's old height
            // with _totalSize, which already includes the new legs.
            _heightOfLegs = t_newHeightOfLegs;


            UpdateTheSizeOfEquipment(_totalSize);


            // Shifting the model origin by the same half offset completes the base-stays-put
            // adjustment described above.
            temp = _selfTransC.GetTheModelsPos();
            temp.y += offsetValue;
            _selfTransC.SetTheModelsPos(temp);

            // The cached level and slot positions are local, so they move by the same half offset
            // as the parts. They must be updated before goods and cars are refreshed from them.
            UpdateAllPos(offsetValue);
            Call_UpdateTheNumOfCars();
            Call_UpdateTheNumOfGoods(true, false);

        }


        /// <summary>
        /// 对各个部件整体的移动
        /// </summary>
        /// <param name="t_highOffset"></param>
        protected virtual void OverallMovementTheParts(float t_highOffset) {

            // Moves the rails, carrier plates, buffer stations and end frames up by the given
            // local offset. Pillars are rescaled instead of moved, and lifts are stretched by
            // UpdateTheSizeOfEquipment, so neither is touched here.
            Vector3 temp;
            Transform tempChild;
            int i = 0;
            //主轨道
            for (i = 0; i < _mainTrackRoot.childCount; i++) {
                tempChild = _mainTrackRoot.GetChild(i);
                temp = tempChild.localPosition;
                temp.y += t_highOffset;
                tempChild.localPosition = temp;
            }

            //载货板
            for (i = 0; i < _goodsPlaneRoot.childCount; i++) {
                tempChild = _goodsPlaneRoot.GetChild(i);
                temp = tempChild.localPosition;
                temp.y += t_highOffset;
                tempChild.localPosition = temp;
            }
            //载物台
            for (i = 0; i < _tempStoragePlaneRoot.childCount; i++) {
                tempChild = _tempStoragePlaneRoot.GetChild(i);
                temp = tempChild.localPosition;
                temp.y += t_highOffset;
                tempChild.localPosition = temp;
            }
            //端头架
            for (i = 0; i < _endOfTheShelvesRoot.childCount; i++) {
                tempChild = _endOfTheShelvesRoot.GetChild(i);
                temp = tempChild.localPosition;
                temp.y += t_highOffset;
                tempChild.localPosition = temp;

            }


        }


        /// <summary>
        /// 托盘的类型变换
        /// </summary>
        public void Call_SetTheShelvesGoodsName(string t_newName) {
            // Replaces every stored pallet with the new goods type while keeping each one's pose.
            // goodsDefaultSize is updated first so later size calls scale against the new type's
            // default.
            CheckAndInitThisFuncs();

            Transform temp;
            goodsDefaultSize = _shelvesDefComponent.GetTheGoodsDefaultSize(t_newName);
            for (int i = 0; i < _goodsRoot.childCount; i++) {
                Transform child = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_newName, _goodsRoot);
                Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(false, child);//只有存放的时候，才会开启碰撞器
                // Child 0 is treated as the next original pallet on each pass. Each new pallet is
                // added at the end of the root, and the old pallet is handed to the pool after its
                // pose is copied.
                temp = _goodsRoot.GetChild(0);
                child.position = temp.position;
                child.rotation = temp.rotation;
                temp.localScale = Vector3.one;
                child.localScale = Vector3.one;
                // Lets the warehouse system move its record from the old pallet to the new one
                // before the old one is pooled.
                _warehouseSystem.RefreshPalletInfo(temp, child);


                Singleton<PoolsManager>.Instance.PushObj(temp);
            }

        }


        /// <summary>
        /// 货物的尺寸变换（当变换货物种类的时候，外加该参数来调整大小）
        /// </summary>
        /// <param name="t_newSize"></param>
        public void Call_SetGoodsSizeOfShelves(Vector3Int t_newSize) {
            CheckAndInitThisFuncs();

            int i;
            // Scale is the new size divided by the type's default size, per axis. Example: default
            // (120,100,150) and new (60,100,150) give scale (0.5,1,1), applied to every goods
            // child.
            Vector3 scale = new Vector3((t_newSize.x * 1f) / goodsDefaultSize.x, (t_newSize.y * 1f / goodsDefaultSize.y), (t_newSize.z * 1f) / goodsDefaultSize.z);
            for (i = 0; i < _goodsRoot.childCount; i++) {
                _goodsRoot.GetChild(i).localScale = scale;
            }
        }


        /// <summary>
        /// Public entry taking grid size in centimetres. Only the grid size is converted; the
        /// counts pass through unchanged.
        /// </summary>
        public void Call_UpdateTheShelves(int t_levelNum, int t_rowNum, int aisleNum, Vector3 gridSize) {
            UpdateTheShelves(t_levelNum, t_rowNum, aisleNum, gridSize * 0.01f);
        }

        /// <summary>
        /// 更新货物数量
        /// </summary>
        public void Call_UpdateTheNumOfGoods(bool isShelveChange = false, bool isClear = false) {
            CheckAndInitThisFuncs();

            // Goods handling lives in the warehouse system. This only ensures the roots are
            // initialised and forwards the flags.
            _warehouseSystem.Call_UpdateTheNumOfGoods(isShelveChange, isClear);


        }

        /// <summary>
        /// 更新小车数量
        /// </summary>
        public void Call_UpdateTheNumOfCars() {
            CheckAndInitThisFuncs();
            // Car counts are updated through a coroutine in the warehouse system, so the change
            // completes after this call returns.
            _warehouseSystem.StartUpdateNumOfCarsCoroutine();
        }

        public bool Call_AddInWarehouseTask(GALDEREXGoodsHoist hoist, AnimatorSystem.GoodsInfo goodsInfo, int layer, TaskTypeEnum inOrOut) {
            CheckAndInitThisFuncs();
            return true;
        }
        #endregion


        /// <summary>
        /// 层数更新（如果方法中包含了排数更新或者单列数更新的功能，那么这个方法应该被覆盖）
        /// </summary>
        /// <param name="t_newLevelNumber"></param>
        /// <returns></returns>
        public virtual bool Call_SetTheLevelNumber(int t_newLevelNumber) {
            // UpdateTheShelves stores the new level count itself once the layout is done.
            return UpdateTheShelves(t_newLevelNumber, rowsNumber, _aisleNumber, _gridSize);
        }
        /// <summary>
        /// 排数更新（如果方法中包含了层数更新或者单列数更新的功能，那么这个方法应该被覆盖）
        /// </summary>
        /// <param name="t_newRowsNumber"></param>
        /// <returns></returns>
        public virtual bool Call_SetTheRowsNumber(int t_newRowsNumber) {
            return UpdateTheShelves(levelNumber, t_newRowsNumber, _aisleNumber, _gridSize);
        }
        /// <summary>
        /// 每排货物数量更新（如果方法中包含了排数更新或者层数更新的功能，那么这个方法应该被覆盖）
        /// </summary>
        /// <param name="t_newNumOfGrid"></param>
        /// <returns></returns>
        public virtual bool Call_SetThePosNumberOfGrid(int t_newNumOfGrid) {
            // Stored before the rebuild because UpdateTheShelves reads numOfGrid from the field,
            // not from a parameter, when it builds the slot keys and depths.
            numOfGrid = t_newNumOfGrid;
            return UpdateTheShelves(levelNumber, rowsNumber, _aisleNumber, _gridSize);

        }

        /// <summary>
        /// 单列数更新（如果方法中包含了层数更新或者排数更新的功能，那么这个方法应该被覆盖）
        /// </summary>
        /// <param name="t_newAisleNumber"></param>
        /// <returns></returns>
        public virtual bool Call_SetTheAisleNumber(int t_newAisleNumber) {
            return UpdateTheShelves(levelNumber, rowsNumber, t_newAisleNumber, _gridSize);

        }

        /// <summary>
        /// 存放点的尺寸修改
        /// </summary>
        /// <param name="t_gridSize"></param>
        public virtual bool Call_SetTheGridSize(Vector3Int t_gridSize) {
            // Converts centimetres to scene units: (60,40,80) becomes (0.6,0.4,0.8).
            Vector3 temp = t_gridSize;
            temp.x *= 0.01f;
            temp.y *= 0.01f;
            temp.z *= 0.01f;

            return UpdateTheShelves(levelNumber, rowsNumber, _aisleNumber, temp);
        }



        /// <summary>
        /// 货架更新函数（会进行各种刷新操作）
        /// 这个是Unity中的尺寸值
        /// </summary>
        /// <param name="t_levelNum">层级数</param>
        /// <param name="t_rowNum">排数</param>
        /// <param name="t_aisleNumber">列数</param>
        /// <param name="t_gridSize">存放点尺寸</param>
        protected virtual bool UpdateTheShelves(int t_levelNum, int t_rowNum, int t_aisleNumber, Vector3 t_gridSize) {
            // Child counts: pillars stand on rows+2 lines across the depth (front edge, end of
            // staging, then each row boundary), with 4 pillars per aisle on each line. There are 2
            // rails, 2 plates and 2 buffer stations per aisle per level. Example: 3 rows, 1 aisle
            // and 3 levels give 20 pillars and 6 of each track part.
            CheckAndInitThisFuncs();

            //需要的立柱数量
            int numOfPillar = (t_rowNum + 2) * t_aisleNumber * 4;
            //需要的轨道数
            int numOfTracks = t_aisleNumber * t_levelNum * 2;

            // Width of one aisle is two storage bands plus the track, with padding between aisles.
            // A grid width of 0.6 and one aisle give (1.2+1)*1 = 2.2.
            _totalSize.x = (t_gridSize.x * 2 + _trackWidth) * t_aisleNumber + (t_aisleNumber - 1) * _shelvesPadding;

            // Depth is the rows plus the front staging strip: 3 rows of 0.9 give 2.7+1.6 = 4.3.
            _totalSize.z = t_gridSize.z * t_rowNum + _stagingPosLength;

            _totalSize.y = t_gridSize.y * t_levelNum + _heightOfLegs;


            // Pools are resized before layout because the loops below address children by a
            // running index and need exactly the counts computed above.
            UpdateNumOfTheObj(_goodsPlaneRoot, numOfTracks);
            UpdateNumOfTheTempStoragePlane(_tempStoragePlaneRoot, numOfTracks);
            UpdateNumOfTheObj(_supportPillarRoot, numOfPillar);
            UpdateNumOfTheObj(_mainTrackRoot, numOfTracks);


            Vector3 tempPos;
            Vector3 temp;
            Vector3 tempScale;
            int i = 0;
            // Starts at the centre of the first aisle's track. Example: -1.1+0.6+0.5 = 0 for a
            // 2.2-wide single aisle.
            tempPos.x = -(_totalSize.x * 0.5f) + t_gridSize.x + _trackWidth * 0.5f;
            // The origin is the model centre, so the first level sits at the bottom face plus the
            // legs height.
            tempPos.y = -(_totalSize.y * 0.5f);
            tempPos.y += _heightOfLegs;
            tempPos.z = 0;


            // Plates cover only the rows. The thin rails also span the staging strip, which is why
            // they are centred at z = 0 while the plates are not.
            float trackLength = t_gridSize.z * t_rowNum;
            tempScale = new Vector3(t_gridSize.x, 0.06f, trackLength);
            Vector3 trackScale = new Vector3(0.02f, 0.04f, trackLength + _stagingPosLength);
            Vector3 tempPos2 = new Vector3(tempPos.x, tempPos.y, tempPos.z);


            // Rails sit half the rail spacing (0.45) either side of the aisle centre.
            float deviationValue = _trackDistance * 0.5f;
            // Offset from aisle centre to storage-band centre: 0.3+0.5 = 0.8 for a 0.6 grid width.
            float standardValue = t_gridSize.x * 0.5f + _trackWidth * 0.5f;
            // The rows region runs from the staging edge to the back face, so its centre is always
            // half the staging depth (0.8) in front of the model's z centre.
            float stagingPosZ = _stagingPosLength * 0.5f;
            // Centre of the front staging strip, where the buffer stations go.
            float initStagingZGoods = -_totalSize.z * 0.5f + stagingPosZ;//初始站台的物体的z值

            //清除上一次的缓存位置
            _warehouseSystem._goodsLevelPosList.Clear();

            // Reused as a running child index shared by the rail, plate and buffer-station roots.
            // Their children are paired by index.
            numOfTracks = 0;
            // For each level, each aisle gets a left rail/plate/buffer set and then a right one.
            for (i = 0; i < t_levelNum; i++) {//对层数进行循环
                tempPos.x = tempPos2.x;

                for (int j = 0; j < t_aisleNumber; j++) {//对列数进行循环
                    //设置主轨道的位置和大小
                    Transform child = _mainTrackRoot.GetChild(numOfTracks);
                    // Rails sit 0.02 below the level height, under the plate surface.
                    temp.x = tempPos.x - deviationValue;
                    temp.y = tempPos.y - 0.02f;
                    temp.z = 0;
                    child.localPosition = temp;
                    child.localScale = trackScale;
                    //设置载物板（载货板）的位置和大小
                    child = _goodsPlaneRoot.GetChild(numOfTracks);
                    temp.x = tempPos.x - standardValue;
                    temp.y = tempPos.y;
                    temp.z = stagingPosZ;
                    child.localPosition = temp;
                    child.localScale = tempScale;
                    //设置缓存台的位置
                    temp.z = initStagingZGoods;
                    // The buffer station keeps the plate's x and y and moves forward to the
                    // staging strip.
                    _tempStoragePlaneRoot.GetChild(numOfTracks).localPosition = temp;

                    numOfTracks++;

                    child = _mainTrackRoot.GetChild(numOfTracks);
                    temp.x = tempPos.x + deviationValue;
                    temp.y = tempPos.y - 0.02f;
                    temp.z = 0;
                    child.localPosition = temp;
                    child.localScale = trackScale;
                    child = _goodsPlaneRoot.GetChild(numOfTracks);
                    temp.x = tempPos.x + standardValue;
                    temp.y = tempPos.y;
                    temp.z = stagingPosZ;
                    child.localPosition = temp;
                    child.localScale = tempScale;
                    temp.z = initStagingZGoods;
                    _tempStoragePlaneRoot.GetChild(numOfTracks).localPosition = temp;

                    numOfTracks++;

                    // Advances by one aisle pitch, 0.8+0.6+0.8+padding. This equals two grid
                    // widths plus track width plus padding, matching the total-width formula.
                    tempPos.x += standardValue + t_gridSize.x + standardValue + _shelvesPadding;
                }

                // Records the local height of each level, from the bottom level up.
                _warehouseSystem._goodsLevelPosList.Add(tempPos.y);
                tempPos.y += t_gridSize.y;
            }

            //初始立柱位置
            tempPos.x = tempPos2.x;
            // Pillars are as tall as the whole rack, so they are centred at y = 0.
            tempPos.y = 0;
            // Pillar lines start at the front face.
            tempPos.z = -_totalSize.z * 0.5f;

            temp.y = 0;
            tempScale.x = 0.04f;
            tempScale.z = 0.08f;
            tempScale.y = _totalSize.y;
            numOfTracks = 0;
            // Reused names: inner pillars sit at aisle centre ±(half track + half pillar width) =
            // ±0.52. Outer pillars sit grid width minus pillar width (0.56) further out. They
            // reach -1.08, whose outer edge meets the aisle edge at -1.1.
            stagingPosZ = _trackWidth * 0.5f + tempScale.x * 0.5f;
            deviationValue = t_gridSize.x - tempScale.x;
            // Aisle pitch, the same value the track loop advanced by.
            standardValue = t_gridSize.x + t_gridSize.x + _trackWidth + _shelvesPadding;


            numOfPillar = t_rowNum + 2;
            // The lists are cleared before refilling. Dictionary.Add throws on a repeated key, so
            // leftover entries from the last build would break the next one.
            _warehouseSystem._goodsSingLevelPosDict.Clear();
            _warehouseSystem._trackPosList.Clear();
            _warehouseSystem._stationRowPosList.Clear();
            // Per aisle, pillars are placed in the order inner-left, outer-left, inner-right,
            // outer-right.
            for (i = 0; i < numOfPillar; i++) {
                tempPos.x = tempPos2.x;
                temp.z = tempPos.z;

                for (int j = 0; j < t_aisleNumber; j++) {
                    Transform child = _supportPillarRoot.GetChild(numOfTracks);
                    temp.x = tempPos.x - stagingPosZ;
                    child.localPosition = temp;
                    child.localScale = tempScale;
                    numOfTracks++;
                    if (i == 0) {
                        // On the front line only, records a track entry point half the track width
                        // right of the inner-left pillar, at the staging strip's depth centre.
                        _warehouseSystem._trackPosList.Add(new Vector3(temp.x + _trackWidth / 2, 0, temp.z + _stagingPosLength / 2));
                    }

                    child = _supportPillarRoot.GetChild(numOfTracks);
                    temp.x -= deviationValue;
                    child.localPosition = temp;
                    child.localScale = tempScale;
                    numOfTracks++;
                    if (i == 0) {
                        _warehouseSystem._stationRowPosList.Add(new Vector3(temp.x + t_gridSize.x / 2, 0, temp.z + _stagingPosLength / 2));
                    }
                    if (i > 0 && i != numOfPillar - 1) {
                        for (int s = 0; s < 2; s++) {
                            for (int g = 0; g < numOfGrid; g++) {
                                // Each storage band is split into two half-width columns, so an
                                // aisle has four columns keyed j*4+s. Depth is split into
                                // numOfGrid cells keyed (row)*numOfGrid+g. Example with grid depth
                                // 0.9 and 3 cells: centres at +0.15, +0.45 and +0.75 past the
                                // line. y is stored as 0.
                                _warehouseSystem._goodsSingLevelPosDict.Add($"{j * 4 + s}-{(i - 1) * numOfGrid + g}", new Vector3(temp.x + t_gridSize.x / 2 * (s + 1) - t_gridSize.x / 2 / 2, 0, temp.z + t_gridSize.z / numOfGrid * (g + 1) - t_gridSize.z / numOfGrid / 2));
                            }
                        }
                    }

                    child = _supportPillarRoot.GetChild(numOfTracks);
                    temp.x = tempPos.x + stagingPosZ;
                    child.localPosition = temp;
                    child.localScale = tempScale;
                    numOfTracks++;
                    if (i == 0) {
                        _warehouseSystem._stationRowPosList.Add(new Vector3(temp.x + t_gridSize.x / 2, 0, temp.z + _stagingPosLength / 2));
                    }
                    if (i > 0 && i != numOfPillar - 1) {
                        for (int s = 2; s < 4; s++) {
                            for (int g = 0; g < numOfGrid; g++) {
                                // Columns 2 and 3 are measured from the inner-right pillar, a
                                // quarter and three quarters of the grid width across.
                                _warehouseSystem._goodsSingLevelPosDict.Add($"{j * 4 + s}-{(i - 1) * numOfGrid + g}", new Vector3(temp.x + t_gridSize.x / 2 * (s - 1) - t_gridSize.x / 2 / 2, 0, temp.z + t_gridSize.z / numOfGrid * (g + 1) - t_gridSize.z / numOfGrid / 2));
                            }
                        }
                    }

                    child = _supportPillarRoot.GetChild(numOfTracks);
                    temp.x += deviationValue;
                    child.localPosition = temp;
                    child.localScale = tempScale;
                    numOfTracks++;


                    tempPos.x += standardValue;
                }
                // The first step covers the staging strip; each later step covers one row.
                if (i == 0) {
                    tempPos.z += _stagingPosLength;
                } else {
                    tempPos.z += t_gridSize.z;
                }
            }


            // Takes the stored old grid size and the new one and works from their difference. It
            // must run before _gridSize is overwritten below.
            UpdateSizeOfTheTempStoragePlane(_tempStoragePlaneRoot, _gridSize, t_gridSize);


            UpdateTheOtherParts(t_aisleNumber, t_levelNum, t_rowNum, t_gridSize);

            // Interface points depend on aisle count, width and depth, so they are rebuilt only
            // when rows, aisles or the x/z grid size change. The comparisons use the fields, which
            // still hold the old values.
            if (rowsNumber != t_rowNum || _aisleNumber != t_aisleNumber || !Mathf.Approximately(_gridSize.x, t_gridSize.x) || !Mathf.Approximately(_gridSize.z, t_gridSize.z)) {
                ResetTheInterfaces(t_aisleNumber, t_gridSize.x);
            }


            // Must come before the model is moved. It reads the model's current height to stretch
            // the lifts from old to new.
            UpdateTheSizeOfEquipment(_totalSize);



            // Keeps the base on the floor. Example: 3 to 5 levels with grid height 0.4 moves the
            // model up (2*0.4)/2 = 0.4.
            if (levelNumber != t_levelNum) {
                tempPos = _selfTransC.GetTheModelsPos();
                tempPos.y += (t_levelNum - levelNumber) * _gridSize.y * 0.5f;
                _selfTransC.SetTheModelsPos(tempPos);
            }

            // Uses the new level count. Combined with the step above, the total shift is
            // (newLevels*newHeight - oldLevels*oldHeight)/2, which is half the total height
            // change.
            if (!Mathf.Approximately(_gridSize.y, t_gridSize.y)) {
                tempPos = _selfTransC.GetTheModelsPos();
                tempPos.y += t_levelNum * (t_gridSize.y - _gridSize.y) * 0.5f;
                _selfTransC.SetTheModelsPos(tempPos);
            }

            // New values are stored last because every earlier step compares old with new.
            rowsNumber = t_rowNum;
            levelNumber = t_levelNum;
            _aisleNumber = t_aisleNumber;
            _gridSize = t_gridSize;
            // The warehouse system recomputes positions from the freshly filled lists before goods
            // and cars are refreshed.
            _warehouseSystem.GetTheGoodsPos();
            _warehouseSystem.GetStationPos();
            Call_UpdateTheNumOfGoods(true);
            Call_UpdateTheNumOfCars();
            return true;
        }

        /// <summary>
        /// Shifts every cached level height and slot position by a local y offset, then has the
        /// warehouse system recompute from them.
        /// </summary>
        private void UpdateAllPos(float t_highOffset) {
            for (int i = 0; i < _warehouseSystem._goodsLevelPosList.Count; i++) {
                _warehouseSystem._goodsLevelPosList[i] += t_highOffset;
            }

            // Iterates over a copy. Assigning to a Dictionary while enumerating it throws
            // InvalidOperationException.
            foreach (var item in _warehouseSystem._goodsSingLevelPosDict.ToList()) {
                Vector3 posTemp = new Vector3(item.Value.x, (item.Value.y + t_highOffset), item.Value.z);
                _warehouseSystem._goodsSingLevelPosDict[item.Key] = posTemp;
            }
            _warehouseSystem.GetTheGoodsPos();
            _warehouseSystem.GetStationPos();
        }


        /// <summary>
        /// 更新其他部件（提升机、端头架）
        /// </summary>
        /// <param name="t_aisleNumber"></param>
        /// <param name="t_gridSize"></param>
        protected void UpdateTheOtherParts(int t_aisleNumber, int t_LevelsNum, int t_rowsNum, Vector3 t_gridSize) {
            //根据货架的规模将提升机移到指定位置
            int numOfNeed = 0;
            // Lays out the lifts and end frames, using the aisle pitch and _totalSize that
            // UpdateTheShelves has already set.
            Vector3 v3Root = Vector3.zero;
            Vector3 tempPos;
            Vector3 targetPos;

            int i = 0;
            // One aisle pitch before the first aisle centre, because each loop step below adds the
            // pitch before placing.
            v3Root.x = -(_totalSize.x * 0.5f) - t_gridSize.x - _trackWidth * 0.5f - _shelvesPadding;
            v3Root.y = 0;
            // Goods lifts sit 0.67 in front of the front face.
            v3Root.z = -(_totalSize.z + 1.340f) * 0.5f;

            // Two goods lifts per aisle, one for each storage band.
            numOfNeed = t_aisleNumber * 2;

            UpdateNumOfTheLifting(_goodsLiftingRoot, numOfNeed, _highOfGoodsLiftingDefaultParts, true);
            //更新载货侧提升机的位置
            i = 0;
            tempPos = v3Root;
            // Example: 0.45+0.3+0.185 = 0.935 either side of the aisle centre.
            float offset = _trackDistance * 0.5f + t_gridSize.x * 0.5f + 0.185f;
            int k;
            for (k = 0; k < t_aisleNumber; k++) {
                tempPos.x += t_gridSize.x * 2 + _trackWidth + _shelvesPadding;
                targetPos = tempPos;
                targetPos.x -= offset;
                Transform child = _goodsLiftingRoot.GetChild(i);
                child.localPosition = targetPos;
                child.localRotation = Quaternion.identity;
                i++;

                targetPos = tempPos;
                targetPos.x += offset;
                child = _goodsLiftingRoot.GetChild(i);
                child.localPosition = targetPos;
                child.localRotation = Quaternion.identity;
                // The right-hand lift is turned 180 degrees about y to face the aisle.
                targetPos.x = 0;
                targetPos.y = 180;
                targetPos.z = 0;
                child.localEulerAngles = targetPos;
                i++;
            }



            v3Root.y = 0;
            // Switch-level lifts sit further forward, 1.125 in front of the front face, one per
            // aisle at the aisle centre.
            v3Root.z = -(_totalSize.z + 2.250f) * 0.5f;

            numOfNeed = t_aisleNumber;

            UpdateNumOfTheLifting(_switchLevelLiftingRoot, numOfNeed, _highOfSwitchLevelLiftingDefaultParts, false);
            //更新换层侧提升机的位置
            tempPos = v3Root;

            for (k = 0; k < t_aisleNumber; k++) {
                tempPos.x += t_gridSize.x * 2 + _trackWidth + _shelvesPadding;
                Transform child = _switchLevelLiftingRoot.GetChild(k);
                child.localPosition = tempPos;
                child.localRotation = Quaternion.identity;
                child.localScale = Vector3.one;

            }

            // Four lengthwise top beams per aisle, plus one cross beam.
            numOfNeed = t_aisleNumber * 4 + 1;
            UpdateNumOfTheObj(_endOfTheShelvesRoot, numOfNeed);
            v3Root.z = 0;
            tempPos = v3Root;
            // Beams are placed at the top of the rack.
            tempPos.y = _totalSize.y * 0.5f;
            i = 0;
            // Lengthwise beams span the full depth. The cross beam spans the full width plus 0.1.
            Vector3 scale = new Vector3(0.1f, 0.05f, _totalSize.z);
            Vector3 scale2 = new Vector3(_totalSize.x + 0.1f, 0.05f, (0.1f));
            // Inner beams sit at ±0.52 from the aisle centre and outer beams 0.56 further out,
            // matching the pillar positions.
            offset = _trackWidth * 0.5f + 0.02f;
            float deviationValue = t_gridSize.x - 0.04f;
            for (k = 0; k < t_aisleNumber; k++) {
                tempPos.x += t_gridSize.x * 2 + _trackWidth + _shelvesPadding;
                targetPos = tempPos;
                targetPos.x -= offset;
                Transform child = _endOfTheShelvesRoot.GetChild(i);
                child.localPosition = targetPos;
                child.localRotation = Quaternion.identity;
                child.localScale = scale;
                i++;
                targetPos.x -= deviationValue;
                child = _endOfTheShelvesRoot.GetChild(i);
                child.localPosition = targetPos;
                child.localRotation = Quaternion.identity;
                child.localScale = scale;
                i++;

                targetPos = tempPos;
                targetPos.x += offset;
                child = _endOfTheShelvesRoot.GetChild(i);
                child.localPosition = targetPos;
                child.localRotation = Quaternion.identity;
                child.localScale = scale;
                i++;
                targetPos.x += deviationValue;
                child = _endOfTheShelvesRoot.GetChild(i);
                child.localPosition = targetPos;
                child.localRotation = Quaternion.identity;
                child.localScale = scale;
                i++;
            }
            // The last child is the cross beam along the front top edge, centred in x.
            tempPos.x = 0;
            tempPos.z = -_totalSize.z * 0.5f;

            Transform child2 = _endOfTheShelvesRoot.GetChild(i);
            child2.localPosition = tempPos;
            child2.localRotation = Quaternion.identity;
            child2.localScale = scale2;
        }

        /// <summary>
        /// 更新指定物体的数量
        /// </summary>
        /// <param name="t_objRoot"></param>
        /// <param name="t_numOfNeed"></param>
        protected void UpdateNumOfTheObj(Transform t_objRoot, int t_numOfNeed) {
            // Adjusts a root's child count. Surplus children are taken from the end, reset to unit
            // scale and pooled, so they are reused at scale one. Missing children are cloned by
            // name from child 0 and given child 0's shared material, so growth needs at least one
            // child to copy.
            int i;
            Transform tempChild;
            if (t_objRoot.childCount > t_numOfNeed) {
                for (i = t_objRoot.childCount - 1; i >= t_numOfNeed; i--) {
                    tempChild = t_objRoot.GetChild(i);
                    tempChild.localScale = Vector3.one;
                    Singleton<PoolsManager>.Instance.PushObj(tempChild);
                }
            } else {
                Transform temp = t_objRoot.GetChild(0);

                Material mat = temp.GetComponent<MeshRenderer>().sharedMaterial;
                string name = temp.name;
                for (i = t_objRoot.childCount; i < t_numOfNeed; i++) {
                    Singleton<PoolsManager>.Instance.GetObjByInstantiate(name, temp, t_objRoot).GetComponent<MeshRenderer>().sharedMaterial = mat;
                }
            }

        }
        /// <summary>
        /// 更新缓存台的数量
        /// </summary>
        /// <param name="t_objRoot"></param>
        /// <param name="t_numOfNeed"></param>
        protected void UpdateNumOfTheTempStoragePlane(Transform t_objRoot, int t_numOfNeed) {
            // Each buffer station is an empty container. Removing one pools its parts and destroys
            // the container itself.
            int i;
            Transform tempChild;
            Transform tempChild2;
            GameObject temp = null;
            int i2;
            if (t_objRoot.childCount > t_numOfNeed) {
                for (i = t_objRoot.childCount - 1; i >= t_numOfNeed; i--) {
                    tempChild = t_objRoot.GetChild(i);
                    for (i2 = tempChild.childCount - 1; i2 >= 0; i2--) {
                        tempChild2 = tempChild.GetChild(i2);
                        tempChild2.localScale = Vector3.one;
                        Singleton<PoolsManager>.Instance.PushObj(tempChild2);
                    }
                    tempChild.SetParent(null);
                    UnityEngine.Object.Destroy(tempChild.gameObject);
                }

            } else {
                // New stations copy only the first two parts of station 0 (pose, scale and shared
                // material of station 0's first part). Rollers are added later by
                // UpdateSizeOfTheTempStoragePlane.
                Transform child = t_objRoot.GetChild(0);
                Material mat = child.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial;

                for (i = t_objRoot.childCount; i < t_numOfNeed; i++) {
                    temp = new GameObject("缓存台");
                    temp.transform.SetParent(t_objRoot);
                    // New containers take the root's layer so they match the rest of the model.
                    temp.layer = t_objRoot.gameObject.layer;

                    for (i2 = 0; i2 < 2; i2++) {
                        tempChild = child.GetChild(i2);
                        tempChild2 = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(tempChild.name, temp.transform);
                        tempChild2.localScale = tempChild.localScale;
                        tempChild2.localPosition = tempChild.localPosition;
                        tempChild2.localRotation = tempChild.localRotation;
                        tempChild2.GetComponent<MeshRenderer>().sharedMaterial = mat;
                    }
                }

            }

        }

        /// <summary>
        /// 修改缓存台的尺寸
        /// </summary>
        /// <param name="t_planeRoot"></param>
        /// <param name="t_oldSize"></param>
        /// <param name="t_newSize"></param>
        protected void UpdateSizeOfTheTempStoragePlane(Transform t_planeRoot, Vector3 t_oldSize, Vector3 t_newSize) {
            // Station 0 is the template. Its side parts (children 0 and 1) and first roller (child
            // 2) set the values written to every station.
            Transform singlePlane = t_planeRoot.GetChild(0);
            // Example: grid width 0.6 to 0.8 gives offset 0.2. Rollers become 0.2 wider and each
            // side part moves out by 0.1.
            float offset = t_newSize.x - t_oldSize.x;
            Vector3 temp = singlePlane.GetChild(2).localScale;
            temp.x += offset;
            offset *= 0.5f;
            Vector3 v1 = singlePlane.GetChild(0).localPosition;
            v1.x -= offset;
            Vector3 v2 = singlePlane.GetChild(1).localPosition;
            v2.x += offset;

            //修改滚筒的数量
            int num = Mathf.FloorToInt(_stagingPosLength / _rollerPadding);
            // With 1.6 depth and 0.15 spacing: floor(10.67) = 10 rollers and start
            // (1.6-1.5)/2+0.075 = 0.125. The rollers run from -0.675 to +0.675, centred in the
            // strip.
            float initPos = (_stagingPosLength - num * _rollerPadding) * 0.5f + 0.075f;
            // The roller material is read from station 0's child 2, so station 0 needs a roller
            // before the count update.
            Material rollerMat = t_planeRoot.GetChild(0).GetChild(2).GetComponent<MeshRenderer>().sharedMaterial;
            UpdateRollerNumOfTheAllTempStoragePlane(t_planeRoot, "65滚筒", num, rollerMat);

            //修改滚筒位置
            Vector3 v3 = Vector3.zero;
            v3.z = -_stagingPosLength * 0.5f + initPos;
            Vector3 v4 = v3;
            // Every station gets the same side positions and the same roller row. The roller z
            // restarts from the first position for each station.
            for (int i = 0; i < t_planeRoot.childCount; i++) {
                singlePlane = t_planeRoot.GetChild(i);
                singlePlane.GetChild(0).localPosition = v1;
                singlePlane.GetChild(1).localPosition = v2;

                for (int j = 2; j < singlePlane.childCount; j++) {
                    Transform child = singlePlane.GetChild(j);
                    child.localPosition = v4;
                    child.localScale = temp;
                    v4.z += _rollerPadding;
                }
                v4 = v3;
            }

        }

        /// <summary>
        /// 修改所有缓存台的滚筒数量
        /// </summary>
        /// <param name="t_planeRoot"></param>
        /// <param name="t_rollerName"></param>
        /// <param name="t_numOfNeed"></param>
        /// <param name="t_rollerMat"></param>
        protected void UpdateRollerNumOfTheAllTempStoragePlane(Transform t_planeRoot, string t_rollerName, int t_numOfNeed, Material t_rollerMat) {
            // Applies the same roller count to every buffer station.
            for (int i = 0; i < t_planeRoot.childCount; i++) {
                Transform child = t_planeRoot.GetChild(i);
                UpdateRollerNumOfTheTempStoragePlane(child, t_rollerName, t_numOfNeed, t_rollerMat);
            }
        }

        /// <summary>
        /// 修改单个缓存台的滚筒数量
        /// </summary>
        /// <param name="t_planeObj"></param>
        /// <param name="t_rollerName"></param>
        /// <param name="t_numOfNeed"></param>
        /// <param name="t_rollerMat"></param>
        protected void UpdateRollerNumOfTheTempStoragePlane(Transform t_planeObj, string t_rollerName, int t_numOfNeed, Material t_rollerMat) {
            // The first two children of a station are its side parts, so childCount-2 is the
            // current roller count. New rollers come from the asset bundle; surplus ones are taken
            // from the end, reset to unit scale and pooled.
            if (t_planeObj.childCount - 2 < t_numOfNeed) {
                for (int i = t_planeObj.childCount - 2; i < t_numOfNeed; i++) {
                    Transform temp = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_rollerName, t_planeObj);
                    temp.localRotation = Quaternion.identity;
                    temp.GetComponent<MeshRenderer>().sharedMaterial = t_rollerMat;
                }
            } else {
                t_numOfNeed += 2;
                for (int i = t_planeObj.childCount - 1; i >= t_numOfNeed; i--) {
                    Transform temp = t_planeObj.GetChild(i);
                    temp.localScale = Vector3.one;
                    Singleton<PoolsManager>.Instance.PushObj(temp);
                }
            }
        }

        /// <summary>
        /// 更新指定物体的数量（针对提升机这种会伸缩的设备）
        /// </summary>
        /// <param name="t_objRoot"></param>
        /// <param name="t_numOfNeed"></param>
        /// <param name="t_highOfDefaultParts"></param>
        protected void UpdateNumOfTheLifting(Transform t_objRoot, int t_numOfNeed, float t_highOfDefaultParts, bool t_isLiftingOfGoods) {

            // The root's name is the pool and asset key for the lift type.
            string name = t_objRoot.name;

            if (t_objRoot.childCount > t_numOfNeed) {
                // Current lift height is the model height plus a 0.55 margin. Removed lifts are
                // shrunk back to the template height (1.6 goods, 3.1 switch-level) and their
                // colliders are re-enabled, so pooled lifts are stored in template form.
                float oldLifingHigh = _selfTransC.GetTheModelsSize().y + 0.55f;
                if (t_isLiftingOfGoods) {
                    float rootHighOfLifting = 1.6f;
                    for (int i = t_objRoot.childCount - 1; i >= t_numOfNeed; i--) {
                        Transform child = t_objRoot.GetChild(i);
                        SetTheHeightOfTheLifting(child, oldLifingHigh, rootHighOfLifting, t_highOfDefaultParts);

                        Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(true, child);
                        Singleton<PoolsManager>.Instance.PushObj(name, child);
                    }
                } else {
                    float rootHighOfLifting = 3.1f;
                    for (int i = t_objRoot.childCount - 1; i >= t_numOfNeed; i--) {
                        Transform child = t_objRoot.GetChild(i);
                        SetTheHeightOfTheLifting(child, oldLifingHigh, rootHighOfLifting, t_highOfDefaultParts);

                        Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(true, child);
                        Singleton<PoolsManager>.Instance.PushObj(name, child);
                    }
                }
            } else {
                Transform temp = null;
                float rootHighOfLifting;
                // New lifts come from the template root height and are stretched to the current
                // model height; UpdateTheSizeOfEquipment then stretches them with the others. The
                // 0.55 is the fixed margin above the rack, also used in UpdateAllTheLiftingObj.
                float newLifingHigh = _selfTransC.GetTheModelsSize().y + 0.55f;
                if (t_isLiftingOfGoods) {
                    rootHighOfLifting = 1.6f;
                    for (int i = t_objRoot.childCount; i < t_numOfNeed; i++) {


                        temp = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(name, t_objRoot);

                        // Stretches from the template height to the current height, the reverse of
                        // the removal path. New goods lifts have their collider turned off, while
                        // switch-level lifts keep theirs.
                        SetTheHeightOfTheLifting(temp, rootHighOfLifting, newLifingHigh, t_highOfDefaultParts);
                        Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(false, temp);
                        temp.localPosition = Vector3.zero;

                        // New lifts are registered as new child objects of this model.
                        _selfTransC.Call_AddTheNewChildObj(temp);


                    }
                } else {
                    rootHighOfLifting = 3.1f;
                    for (int i = t_objRoot.childCount; i < t_numOfNeed; i++) {


                        temp = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(name, t_objRoot);

                        SetTheHeightOfTheLifting(temp, rootHighOfLifting, newLifingHigh, t_highOfDefaultParts);

                        temp.localPosition = Vector3.zero;

                        _selfTransC.Call_AddTheNewChildObj(temp);

                    }
                }
            }


        }

        /// <summary>
        /// 更新变形物体的尺寸（同时更新提升机高度和碰撞器尺寸）
        /// </summary>
        /// <param name="t_newSize"></param>
        protected void UpdateTheSizeOfEquipment(Vector3 t_newSize) {
            // Lifts are stretched from the model's current height before SetTheModelSize changes
            // it; the reverse order would read the new height as the old one.
            UpdateAllTheLiftingObj(_selfTransC.GetTheModelsSize().y, t_newSize.y);
            _selfTransC.SetTheModelSize(t_newSize);
            _boxCollider.size = t_newSize;
        }

        /// <summary>
        /// 更新提升机子物体的高度
        /// </summary>
        /// <param name="t_oldHigh"></param>
        /// <param name="t_newHigh"></param>
        protected void UpdateAllTheLiftingObj(float t_oldHigh, float t_newHigh) {
            // Changes of 0.1 or less leave the lifts as they are. Both heights get the same 0.55
            // margin used when lifts are created and removed.
            if (Mathf.Abs(t_oldHigh - t_newHigh) > 0.1f) {
                t_oldHigh += 0.55f;
                t_newHigh += 0.55f;

                int i = 0;

                for (i = 0; i < _goodsLiftingRoot.childCount; i++) {
                    SetTheHeightOfTheLifting(_goodsLiftingRoot.GetChild(i), t_oldHigh, t_newHigh, _highOfGoodsLiftingDefaultParts);
                }

                for (i = 0; i < _switchLevelLiftingRoot.childCount; i++) {
                    SetTheHeightOfTheLifting(_switchLevelLiftingRoot.GetChild(i), t_oldHigh, t_newHigh, _highOfSwitchLevelLiftingDefaultParts);
                }
            }
        }

        /// <summary>
        /// 变更（提升机，输送机）高度
        /// </summary>
        protected void SetTheHeightOfTheLifting(Transform t_liftingObj, float t_oldHigh, float t_newHigh, float t_highOfDefaultParts) {
            // Re-enters the shared helper with the lift and its current height, sets the
            // non-stretching parts' height, then applies the new height. The three calls must stay
            // in this order.
            _lifting_Def.Call_OnEnterTheFuncs(t_liftingObj, t_oldHigh);
            _lifting_Def.SetTheHeightOfDeformationParts(t_highOfDefaultParts);
            _lifting_Def.Call_SetTheHeightOfEntity(t_newHigh);
        }

        /// <summary>
        /// 重置接口功能
        /// </summary>
        /// <param name="t_aisleNumber"></param>
        protected virtual void ResetTheInterfaces(int t_aisleNumber, float t_gridWidth) {
            // Two interface points per aisle. Every existing link is broken first, because the
            // points may move or disappear.
            int interfaceNum = t_aisleNumber * 2;
            //会将之前建立起来的都断开连接
            for (int i = _adsorptionInfo._InterfaceLinkedID.Count - 1; i >= 0; i--) {
                // Walks the list from the end, which stays valid if each disconnect removes its
                // entry.
                _adsorptionSystem.Call_SetInterfaceToDisconnect(_adsorptionInfo, _adsorptionInfo._InterfaceLinkedID[i]);
            }

            // Surplus points are detached and destroyed. Missing ones are created as empty objects
            // with the root's layer and child 0's rotation.
            if (_interfaceRoot.childCount > interfaceNum) {
                for (int i = _interfaceRoot.childCount - 1; i >= interfaceNum; i--) {
                    Transform child = _interfaceRoot.GetChild(i);
                    child.SetParent(null);
                    UnityEngine.Object.Destroy(child.gameObject);
                }

            } else {
                for (int i = _interfaceRoot.childCount; i < interfaceNum; i++) {
                    GameObject temp = new GameObject();
                    temp.name = "接口";
                    temp.layer = _interfaceRoot.gameObject.layer;
                    temp.transform.localRotation = _interfaceRoot.GetChild(0).localRotation;
                    temp.transform.SetParent(_interfaceRoot);
                }
            }


            Vector3 v3_Root;
            // Same start as the goods lifts: one aisle pitch before the first aisle centre.
            v3_Root.x = -(_totalSize.x * 0.5f) - t_gridWidth - _trackWidth * 0.5f - _shelvesPadding;
            v3_Root.y = 0;
            // Interface points sit 1.34 in front of the front face.
            v3_Root.z = -(_totalSize.z * 0.5f) - 1.340f;

            int childIndex = 0;
            Vector3 tempPos = v3_Root;//用来辅助累加计算实际位置的
            Vector3 posOffset;//坐标偏移
            // Points sit at the storage-band centres, ±0.8 from the aisle centre in the example.
            float offsetValue = (_trackWidth + t_gridWidth) * 0.5f;
            for (int i = 0; i < t_aisleNumber; i++) {

                tempPos.x += t_gridWidth * 2 + _trackWidth + _shelvesPadding;

                posOffset = tempPos;
                posOffset.x -= offsetValue;
                _interfaceRoot.GetChild(childIndex).localPosition = posOffset;
                childIndex++;

                posOffset = tempPos;
                posOffset.x += offsetValue;
                _interfaceRoot.GetChild(childIndex).localPosition = posOffset;
                childIndex++;
            }
        }


        /// <summary>
        /// 端头架接口部件的生成
        /// </summary>
        /// <param name="t_parents"></param>
        /// <param name="t_partsName"></param>
        private void CreateTheInterfaceParts_End(Transform t_parents, string t_partsName) {
            // Puts two parts at x ±0.45, z -0.6 with scale (0.05,0.05,0.9). Existing children 0
            // and 1 are reused; otherwise parts come from the asset bundle.
            Vector3 tempPos;
            Transform child;
            if (t_parents.childCount > 0) {
                child = t_parents.GetChild(0);
            } else {
                child = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_partsName, t_parents);
            }
            tempPos.x = -0.450f;
            tempPos.z = -0.6f;
            tempPos.y = 0;
            child.localPosition = tempPos;
            child.localRotation = Quaternion.identity;
            tempPos.x = 0.05f;
            tempPos.y = 0.05f;
            tempPos.z = 0.9f;
            child.localScale = tempPos;


            if (t_parents.childCount > 1) {
                child = t_parents.GetChild(1);
            } else {
                child = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_partsName, t_parents);
            }
            tempPos.x = 0.450f;
            tempPos.z = -0.6f;
            tempPos.y = 0;
            child.localPosition = tempPos;
            child.localRotation = Quaternion.identity;
            tempPos.x = 0.05f;
            tempPos.y = 0.05f;
            tempPos.z = 0.9f;
            child.localScale = tempPos;
        }

        /// <summary>
        /// 中间部分接口生成
        /// </summary>
        /// <param name="t_parents"></param>
        /// <param name="t_partsName"></param>
        private void CreateTheInterfaceParts_Center(Transform t_parents, string t_partsName, int t_levelsNum, float t_gridHeight) {
            // Builds two stacks of parts: a left stack from x -0.5 and a right stack from x 0.5,
            // both at z -2.2 with scale (0.05,0.05,1.3). Copies are stepped up by the grid height
            // for each level. For 3 levels, children 0–2 form the left stack and 3–5 the right.
            Vector3 tempPos;
            Transform child;
            if (t_parents.childCount > 0) {
                child = t_parents.GetChild(0);
            } else {
                child = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_partsName, t_parents);
            }
            tempPos.x = -0.5f;
            tempPos.z = -2.2f;
            tempPos.y = 0;
            child.localPosition = tempPos;
            child.localRotation = Quaternion.identity;
            tempPos.x = 0.05f;
            tempPos.y = 0.05f;
            tempPos.z = 1.3f;
            child.localScale = tempPos;
            Transform child2;

            // Copies start at index 1; the base part already holds index 0. With one level or
            // fewer this loop is skipped and childIndex stays 1.
            int childIndex = 1;
            for (; childIndex < t_levelsNum; childIndex++) {
                if (t_parents.childCount > childIndex) {
                    child2 = t_parents.GetChild(childIndex);

                } else {
                    child2 = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_partsName, t_parents);

                }
                // Each copy takes the base part's position plus one grid height per level above
                // it, with the base part's rotation and scale.
                tempPos = child.localPosition;
                tempPos.y += t_gridHeight * childIndex;
                child2.localPosition = tempPos;
                child2.localRotation = child.localRotation;
                child2.localScale = child.localScale;
            }

            // The right stack's base goes at the index right after the left stack, reusing that
            // child if it exists.
            if (t_parents.childCount > childIndex) {
                child = t_parents.GetChild(childIndex);
            } else {
                child = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_partsName, t_parents);
            }

            tempPos.x = 0.5f;
            tempPos.z = -2.2f;
            tempPos.y = 0;
            child.localPosition = tempPos;
            child.localRotation = Quaternion.identity;
            tempPos.x = 0.05f;
            tempPos.y = 0.05f;
            tempPos.z = 1.3f;
            child.localScale = tempPos;

            // Copies for the right stack fill the indices after its base, stepped up per level
            // like the left stack.
            for (int i = 1; i < t_levelsNum; i++) {
                if (t_parents.childCount > childIndex + i) {
                    child2 = t_parents.GetChild(childIndex + i);

                } else {
                    child2 = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_partsName, t_parents);
                }
                tempPos = child.localPosition;
                tempPos.y += t_gridHeight * i;
                child2.localPosition = tempPos;
                child2.localRotation = child.localRotation;
                child2.localScale = child.localScale;
            }
        }
    }
}
