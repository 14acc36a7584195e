/*
 * Rebuilds a parametric shelving unit. Each Call_ setter recomputes the unit's total size in
 * metres from levels, rows, aisles, grid size and leg height, resizes the pooled pillar and
 * top-bar children, lays them out around the model's center, then refills and places the stored
 * goods. OnEnterTheFuncs loads the settings from the entity's CommonShelves_DefComponent and
 * InitThisFuncs finds the named child roots; the setters depend on both. Part counts set by the
 * UpdateNumber methods must match the children the UpdateTransform methods index. Most setters
 * pass new values as arguments and commit the field afterwards, because the goods refill reads
 * only fields.
 */
using UnityEngine;

namespace ECS.DeformationFuncs
{
    /// <summary>
    /// 通用货架的rowsNumber、levelNumber、numOfGrid，以及gridSize的z和y参数控制
    /// </summary>
    public class CommonShelvesDeformation : BaseDeformation
    {
        /// <summary>
        /// 基础数据组件
        /// </summary>
        protected CommonShelves_DefComponent _shelvesDefComponent;
        /// <summary>
        /// Looked up by entity ID in OnEnterTheFuncs through TryGetValue; if the entity has no
        /// entry in the map it is left at its default value.
        /// </summary>
        protected AdsorptionSystem.AdsorptionInfo _adsorptionInfo;

        /// <summary>
        /// Fetched from the Coordinator on every OnEnterTheFuncs call, just before its entitys map
        /// is read for the adsorption entry.
        /// </summary>
        private AdsorptionSystem _adsorptionSystem;

        /// <summary>
        /// 支柱根节点
        /// </summary>
        protected Transform _supportPillarRoot;
        /// <summary>
        /// 存货点节点
        /// </summary>
        public Transform _goodsRoot;
        /// <summary>
        /// 顶部竖向固定杆根节点
        /// </summary>
        private Transform topVerticalEdgeRoot;
        /// <summary>
        /// 顶部横向固定杆根节点
        /// </summary>
        private Transform topHorizontalEdgeRoot;
        /// <summary>
        /// 碰撞体
        /// </summary>
        protected BoxCollider _boxCollider;

        /// <summary>
        /// 货架层数
        /// </summary>
        protected int levelNumber;
        /// <summary>
        /// 货架行数
        /// </summary>
        protected int rowsNumber;
        /// <summary>
        /// 货架品类数量
        /// </summary>
        protected int numOfGrid;
        /// <summary>
        /// 腿高
        /// </summary>
        protected float _heightOfLegs;
        /// <summary>
        /// 格口大小
        /// </summary>
        protected Vector3 _gridSize;
        /// <summary>
        /// 通道数量
        /// </summary>
        protected int _aisleNumber;
        /// <summary>
        /// 通道宽度
        /// </summary>
        protected float _aisleWidth;
        /// <summary>
        /// 货架的间隔
        /// </summary>
        protected float _shelvesPadding;
        /// <summary>
        /// 货架的类型，是否为双伸
        /// </summary>
        protected bool _doubleRow;
        /// <summary>
        /// 整个设备的大小
        /// </summary>
        protected Vector3 _totalSize;
        /// <summary>
        /// 设备的默认大小，即存货点的默认大小
        /// </summary>
        protected Vector3Int goodsDefaultSize;
        /// <summary>
        /// 存货点的值
        /// </summary>
        protected Vector3Int _beforeSizeOfGoods;

        /// <summary>
        /// Sets starting values: a 1 m aisle width, which OnEnterTheFuncs replaces from the
        /// component, and a 0.06 m gap between shelf columns, which OnEnterTheFuncs does not
        /// overwrite and which the width and placement formulas below use.
        /// </summary>
        public override void OnInitialized()
        {
            base.OnInitialized();
            _aisleWidth = 1f;
            _shelvesPadding = 0.06f;
        }

        #region 功能框架

        /// <summary>
        /// 每次进入功能调用
        /// </summary>
        /// <param name="t_transC"></param>
        /// <returns></returns>
        public override bool OnEnterTheFuncs(TransformComponent t_transC)
        {
            // The definition component stores lengths in centimetres, so aisle width, leg height
            // and grid size are multiplied by 0.01 to get metres, e.g. a 120 cm aisle becomes 1.2
            // m; counts are copied unchanged.
            _shelvesDefComponent = Singleton<Coordinator>.Instance.GetComponent<CommonShelves_DefComponent>(t_transC.Owner);
            rowsNumber = _shelvesDefComponent.rowsNumber.Value;
            levelNumber = _shelvesDefComponent.levelNumber.Value;
            numOfGrid = _shelvesDefComponent.posNumberOfGrid.Value;
            _aisleNumber = _shelvesDefComponent.aisleNumber.Value;
            _aisleWidth = _shelvesDefComponent.aisleWidth.Value * 0.01f;
            _heightOfLegs = _shelvesDefComponent.shelvesLegsHeight.Value * 0.01f;

            _gridSize = _shelvesDefComponent.gridSize.Value;
            _gridSize *= 0.01f;//将厘米单位转换为米
            // Any shelf type string other than the single-extension label counts as
            // double-extension, so an unexpected or empty value gives the four-column layout.
            _doubleRow = _shelvesDefComponent.shelvesType.Value != "单伸";
            // Taken from the model as it stands. Setters replace single axes of it, so an axis a
            // setter does not touch keeps this measured value.
            _totalSize = t_transC.GetTheModelsSize();
            // Both start as the saved goods size; InitThisFuncs then replaces goodsDefaultSize
            // with the default for the goods name, which is the divisor for every goods scale
            // ratio.
            _beforeSizeOfGoods = _shelvesDefComponent.goodsSize.Value;
            goodsDefaultSize = _beforeSizeOfGoods;

            _adsorptionSystem = Singleton<Coordinator>.Instance.GetSystem<AdsorptionSystem>();
            _adsorptionSystem.entitys.TryGetValue(t_transC.Owner.ID, out _adsorptionInfo);

            base.OnEnterTheFuncs(t_transC);
            return true;
        }

        protected override void InitThisFuncs()
        {
            base.InitThisFuncs();
            // Child roots are found by exact name under the model transform. If a child is
            // renamed, Find returns null and the later part updates fail on it.
            Transform tempModelTrans = _selfTransC.Owner.ModelTrans;

            _supportPillarRoot = tempModelTrans.Find("立柱根节点");

            _goodsRoot = tempModelTrans.Find("存货点");
            // The box collider sits on the goods root, yet UpdateTheSizeOfEquipment sizes it to
            // the whole unit's total size.
            _boxCollider = _goodsRoot.GetComponent<BoxCollider>();

            topVerticalEdgeRoot = tempModelTrans.Find("顶部竖向固定杆");
            topHorizontalEdgeRoot = tempModelTrans.Find("顶部横向固定杆");
            goodsDefaultSize = _shelvesDefComponent.GetTheGoodsDefaultSize(_shelvesDefComponent.goodsName.Value);
        }

        /// <summary>
        /// 重置形变为默认值
        /// </summary>
        public override void OnResetTheDeformationToDefault()
        {
            // Resetting is handed entirely to the component; no geometry is rebuilt here.
            _shelvesDefComponent.OnResetTheDeformationToDefault();
        }
        #endregion

        #region 调用功能

        #region 货架配置功能

        /// <summary>
        /// 设置货架的层数
        /// </summary>
        /// <param name="t_newLevelNumber"></param>
        /// <returns></returns>
        public virtual bool Call_SetTheLevelNumber(int t_newLevelNumber)
        {
            CheckAndInitThisFuncs();
            // New height is one grid height per level plus the legs, e.g. 4 levels of 0.5 m on 0.2
            // m legs give 2.2 m.
            float newH = _gridSize.y * t_newLevelNumber + _heightOfLegs;
            // The change is taken against the old total height before that is overwritten: going
            // from 1.7 m to 2.2 m raises the model position by 0.25 m, so the bottom stays put
            // when the position is the model's center.
            UpdateTheHeightOfShelves(newH - _totalSize.y);
            _totalSize.y = newH;
            // Counts must be updated before transforms, because the transform pass indexes
            // children up to the new counts.
            UpdateNumberOfAllParts(_totalSize, t_newLevelNumber, rowsNumber, _aisleNumber, _doubleRow);
            UpdateTransformOfAllParts(t_newLevelNumber, rowsNumber, _aisleNumber, _doubleRow, _gridSize, _aisleWidth, _totalSize, _heightOfLegs);
            // The field is committed only after the parts are rebuilt and before the goods refill,
            // which reads levelNumber.
            levelNumber = t_newLevelNumber;

            // Retention is stored as a percentage; multiplying by 0.01 turns 75 into 0.75.
            Call_UpdateTheNumOfGoods(_shelvesDefComponent.goodsRetentionRate.Value * 0.01f);
            return true;
        }

        /// <summary>
        /// 设置货架的行数
        /// </summary>
        /// <param name="t_newRowsNumber"></param>
        /// <returns></returns>
        public virtual bool Call_SetTheRowsNumber(int t_newRowsNumber)
        {
            CheckAndInitThisFuncs();
            // Depth is rows times grid depth, e.g. 3 rows of 0.8 m give 2.4 m. No position shift
            // is made, so the unit grows equally toward front and back.
            _totalSize.z = _gridSize.z * t_newRowsNumber;
            UpdateNumberOfAllParts(_totalSize, levelNumber, t_newRowsNumber, _aisleNumber, _doubleRow);
            UpdateTransformOfAllParts(levelNumber, t_newRowsNumber, _aisleNumber, _doubleRow, _gridSize, _aisleWidth, _totalSize, _heightOfLegs);
            rowsNumber = t_newRowsNumber;
            Call_UpdateTheNumOfGoods(_shelvesDefComponent.goodsRetentionRate.Value * 0.01f);
            return true;
        }

        /// <summary>
        /// 设置格口内物品的品类的数量
        /// </summary>
        /// <param name="t_newNumOfGrid"></param>
        /// <returns></returns>
        public virtual bool Call_SetThePosNumberOfGrid(int t_newNumOfGrid)
        {
            CheckAndInitThisFuncs();
            // Only the goods layout depends on this count, which splits each grid's depth into
            // equal slots, so no part counts or part transforms change. With zero, no goods are
            // needed and the placement loops set nothing.
            numOfGrid = t_newNumOfGrid;
            Call_UpdateTheNumOfGoods(_shelvesDefComponent.goodsRetentionRate.Value * 0.01f);
            return true;
        }

        /// <summary>
        /// 设置货架，通道的数量
        /// </summary>
        /// <param name="t_newAisleNumber">设置的数量</param>
        /// <returns>成功与否</returns>
        public virtual bool Call_SetTheAisleNumber(int t_newAisleNumber)
        {
            CheckAndInitThisFuncs();
            // Double-extension width: each aisle holds four grid columns plus the aisle, with
            // three gaps per aisle minus one at the outer end. For 2 aisles, 0.5 m grids, a 1 m
            // aisle and 0.06 m gaps: 5 × 0.06 + 2 × (2 + 1) = 6.3 m.
            if (_doubleRow)
            {
                _totalSize.x = (t_newAisleNumber * 3 - 1) * _shelvesPadding + t_newAisleNumber * (4 * _gridSize.x + _aisleWidth);
            }
            else
            {
                // Single-extension width: two columns and the aisle per aisle, one gap between
                // neighbouring aisles; the same inputs give 0.06 + 2 × (1 + 1) = 4.06 m.
                _totalSize.x = (t_newAisleNumber - 1) * _shelvesPadding + t_newAisleNumber * (2 * _gridSize.x + _aisleWidth);
            }
            // The model's x is not moved, so the width changes equally on both sides of its
            // center.
            UpdateNumberOfAllParts(_totalSize, levelNumber, rowsNumber, t_newAisleNumber, _doubleRow);
            UpdateTransformOfAllParts(levelNumber, rowsNumber, t_newAisleNumber, _doubleRow, _gridSize, _aisleWidth, _totalSize, _heightOfLegs);
            _aisleNumber = t_newAisleNumber;

            Call_UpdateTheNumOfGoods(_shelvesDefComponent.goodsRetentionRate.Value * 0.01f);
            return true;
        }

        /// <summary>
        /// 设置货架通道的宽度
        /// </summary>
        /// <param name="t_newAisleWidth"></param>
        /// <returns></returns>
        public virtual bool Call_SetTheAisleWidth(float t_newAisleWidth)
        {
            CheckAndInitThisFuncs();
            // Same width formulas as Call_SetTheAisleNumber, using the new aisle width in metres
            // and the current aisle count.
            if (_doubleRow)
            {
                _totalSize.x = (_aisleNumber * 3 - 1) * _shelvesPadding + _aisleNumber * (4 * _gridSize.x + t_newAisleWidth);
            }
            else
            {
                _totalSize.x = (_aisleNumber - 1) * _shelvesPadding + _aisleNumber * (2 * _gridSize.x + t_newAisleWidth);
            }

            // No UpdateNumberOfAllParts call is needed: aisle width changes spacing only, while
            // pillar and top-bar counts depend on rows, aisles and shelf type.
            UpdateTransformOfAllParts(levelNumber, rowsNumber, _aisleNumber, _doubleRow, _gridSize, t_newAisleWidth, _totalSize, _heightOfLegs);
            _aisleWidth = t_newAisleWidth;
            Call_UpdateTheNumOfGoods(_shelvesDefComponent.goodsRetentionRate.Value * 0.01f);
            return true;
        }

        /// <summary>
        /// 设置货架格子尺寸
        /// </summary>
        /// <param name="t_newSize">长、宽、高，单位米</param>
        /// <returns>成功与否</returns>
        public virtual bool Call_SetTheGridSize(Vector3 t_newSize)
        {
            CheckAndInitThisFuncs();
            // Grid size arrives in metres and changes all three totals; part counts do not depend
            // on it, so only transforms are rebuilt.
            if (_doubleRow)
            {
                _totalSize.x = (_aisleNumber * 3 - 1) * _shelvesPadding + _aisleNumber * (4 * t_newSize.x + _aisleWidth);
            }
            else
            {
                _totalSize.x = (_aisleNumber - 1) * _shelvesPadding + _aisleNumber * (2 * t_newSize.x + _aisleWidth);
            }
            // The height shift is taken against the old total height before it is replaced.
            float newH = t_newSize.y * levelNumber + _heightOfLegs;
            UpdateTheHeightOfShelves(newH - _totalSize.y);
            _totalSize.y = newH;
            _totalSize.z = t_newSize.z * rowsNumber;
            UpdateTransformOfAllParts(levelNumber, rowsNumber, _aisleNumber, _doubleRow, t_newSize, _aisleWidth, _totalSize, _heightOfLegs);
            // Committed after the transform pass, which received the new size as an argument, and
            // before the goods refill, which reads _gridSize.
            _gridSize = t_newSize;
            Call_UpdateTheNumOfGoods(_shelvesDefComponent.goodsRetentionRate.Value * 0.01f);
            return true;
        }

        /// <summary>
        /// 设置货架的腿高
        /// </summary>
        /// <param name="t_newShelvesLegs"></param>
        /// <returns></returns>
        public virtual bool Call_SetTheShelvesLegs(float t_newShelvesLegs)
        {
            CheckAndInitThisFuncs();
            // Leg height is in metres; total height is recomputed from the current level count.
            _totalSize.y = _gridSize.y * levelNumber + t_newShelvesLegs;
            UpdateTransformOfAllParts(levelNumber, rowsNumber, _aisleNumber, _doubleRow, _gridSize, _aisleWidth, _totalSize, t_newShelvesLegs);
            // The model is raised by half the change in leg height, computed before _heightOfLegs
            // is overwritten; legs going from 0.2 m to 0.3 m raise it by 0.05 m.
            UpdateTheHeightOfShelves(t_newShelvesLegs - _heightOfLegs);
            _heightOfLegs = t_newShelvesLegs;
            Call_UpdateTheNumOfGoods(_shelvesDefComponent.goodsRetentionRate.Value * 0.01f);
            return true;
        }

        /// <summary>
        /// 设置货架为单双伸
        /// </summary>
        /// <param name="t_newShelvesType"></param>
        /// <returns></returns>
        public virtual bool Call_SetTheShelvesType(string t_newShelvesType)
        {
            CheckAndInitThisFuncs();
            // Here the field is committed first, but the update calls still receive it as an
            // argument. Pillar and top-bar counts double or halve with the type, so counts are
            // updated before transforms.
            _doubleRow = t_newShelvesType != "单伸";
            if (_doubleRow)
            {
                _totalSize.x = (_aisleNumber * 3 - 1) * _shelvesPadding + _aisleNumber * (4 * _gridSize.x + _aisleWidth);
            }
            else
            {
                _totalSize.x = (_aisleNumber - 1) * _shelvesPadding + _aisleNumber * (2 * _gridSize.x + _aisleWidth);
            }
            UpdateNumberOfAllParts(_totalSize, levelNumber, rowsNumber, _aisleNumber, _doubleRow);
            UpdateTransformOfAllParts(levelNumber, rowsNumber, _aisleNumber, _doubleRow, _gridSize, _aisleWidth, _totalSize, _heightOfLegs);

            Call_UpdateTheNumOfGoods(_shelvesDefComponent.goodsRetentionRate.Value * 0.01f);
            return true;
        }
        #endregion

        #region 存货点调整框架

        /// <summary>
        /// 设置新的存货物品
        /// </summary>
        /// <param name="t_newName"></param>
        public void Call_SetTheShelvesGoodsName(string t_newName)
        {
            CheckAndInitThisFuncs();
            // The recorded goods size becomes this default at the end, since new items are set to
            // scale one and a default-over-default ratio is also one.
            goodsDefaultSize = _shelvesDefComponent.GetTheGoodsDefaultSize(t_newName);
            Transform tempGoods;
            // The bound is re-read each pass. Each pass adds one new item at the end and retires
            // child 0, so if PushObj detaches the child the count stays constant and the old items
            // are replaced front to back, each new item taking its predecessor's position and
            // rotation.
            for (int i = 0; i < _goodsRoot.childCount; i++)
            {
                tempGoods = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_newName, _goodsRoot);
                // Colliders on goods items are switched off.
                Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(false, tempGoods);
                var _parent = _goodsRoot.GetChild(0);
                tempGoods.position = _parent.position;
                tempGoods.rotation = _parent.rotation;
                // The retired item's scale is reset to one before it goes back to the pool, as in
                // the other removal paths in this class.
                _parent.localScale = UnityEngine.Vector3.one;
                tempGoods.localScale = Vector3.one;
                Singleton<PoolsManager>.Instance.PushObj(_parent);
            }
            _beforeSizeOfGoods = goodsDefaultSize;
        }

        /// <summary>
        /// 设置存货点的尺寸
        /// </summary>
        /// <param name="t_newSize">新的尺寸</param>
        public virtual void Call_SetGoodsSizeOfShelves(Vector3Int t_newSize)
        {
            CheckAndInitThisFuncs();

            // An unchanged size returns early; the comparison is against the last applied size,
            // not the default.
            if (t_newSize.x == _beforeSizeOfGoods.x && t_newSize.y == _beforeSizeOfGoods.y && t_newSize.z == _beforeSizeOfGoods.z)
            {
                return;
            }

            int count = _goodsRoot.childCount;
            // Scale is new size over default size per axis, e.g. default (40, 30, 50) and new (60,
            // 30, 25) give (1.5, 1, 0.5); default components must be nonzero.
            Vector3 scale = new Vector3(t_newSize.x * 1f / goodsDefaultSize.x, t_newSize.y * 1f / goodsDefaultSize.y, t_newSize.z * 1f / goodsDefaultSize.z);
            for (int i = 0; i < count; i++)
            {
                _goodsRoot.GetChild(i).localScale = scale;
            }
            _beforeSizeOfGoods = t_newSize;
        }

        /// <summary>
        /// 更新存货点的数量
        /// </summary>
        /// <param name="t_goodsRetentionRate">存货率</param>
        public void Call_UpdateTheNumOfGoods(float t_goodsRetentionRate)
        {
            CheckAndInitThisFuncs();
            //计算单排所需的数量
            int rowNum = rowsNumber * numOfGrid;
            // rowNum is the number of storage slots along the depth, rows times slots per grid,
            // and the per-column count is rowNum × levels × rate, rounded. Rows 3, 2 slots per
            // grid, 4 levels and rate 0.5 give rowNum 6 and 12. Mathf.RoundToInt rounds halves to
            // the even integer, so 2.5 becomes 2.
            int numOfNeedGoods_Single = Mathf.RoundToInt(rowNum * levelNumber * t_goodsRetentionRate);
            int numOfNeedGoods = numOfNeedGoods_Single;
            // Each aisle has four columns when double-extension and two otherwise, so the example
            // needs 12 × 4 × 2 = 96 items for 2 double aisles, or 48 for 2 single ones.
            if (_doubleRow)
            {
                numOfNeedGoods *= 4 * _aisleNumber;
            }
            else
            {
                numOfNeedGoods *= 2 * _aisleNumber;
            }

            int index = _goodsRoot.childCount;
            // Newly spawned items are turned 90 degrees about Y and scaled by the last applied
            // goods size over the default, so they match the existing items.
            Quaternion _rotat = Quaternion.Euler(0, 90, 0);
            Transform tempGoods;
            Vector3 localScale = new Vector3(_beforeSizeOfGoods.x * 1f / goodsDefaultSize.x, _beforeSizeOfGoods.y * 1f / goodsDefaultSize.y, _beforeSizeOfGoods.z * 1f / goodsDefaultSize.z);
            // Extras are removed from the end, which keeps children 0 to numOfNeedGoods−1; the
            // placement methods index exactly those in order.
            if (_goodsRoot.childCount < numOfNeedGoods)
            {
                //补对应数量的存货
                for (; index < numOfNeedGoods; index++)
                {
                    tempGoods = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(_shelvesDefComponent.goodsName.Value, _goodsRoot);
                    tempGoods.localRotation = _rotat;
                    tempGoods.localScale = localScale;
                }
            }
            else
            {
                //删掉多的存货
                for (index = _goodsRoot.childCount - 1; index >= numOfNeedGoods; index--)
                {
                    tempGoods = _goodsRoot.GetChild(index);
                    // Scale is reset to one before pooling, matching the other return paths.
                    tempGoods.localScale = UnityEngine.Vector3.one;
                    Singleton<PoolsManager>.Instance.PushObj(tempGoods);
                }
            }
            if (_doubleRow)
            {
                // The placement methods take the per-column count, not the total, and stop each
                // aisle once that many positions are filled.
                ResetPositionOfAllTheGoods_DoubleRow(rowNum, numOfNeedGoods_Single);
            }
            else
            {
                ResetPositionOfAllTheGoods_SingleRow(rowNum, numOfNeedGoods_Single);
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// 设置设备碰撞器
        /// </summary>
        /// <param name="t_newSize"></param>
        protected virtual void UpdateTheSizeOfEquipment(Vector3 t_newSize)
        {
            _selfTransC.SetTheModelSize(t_newSize);
            // Model size and the goods-root collider are set to the same total size, so the
            // collider spans the whole unit after every transform pass.
            _boxCollider.size = t_newSize;
        }

        /// <summary>
        /// 更新货架的高度，主要在腿高改变处调用带动整个货架，因为改变腿高的轻度小于0.001在此会休眠
        /// </summary>
        /// <param name="t_subHigh"></param>
        protected void UpdateTheHeightOfShelves(float t_subHigh)
        {
            // Changes under 1 mm are ignored, so a recomputed height equal to the old one leaves
            // the model where it is.
            if (Mathf.Abs(t_subHigh) < 0.001f)
            {
                return;
            }
            var tempPos = _selfTransC.GetTheModelsPos();
            // Only half the change is applied because the parts are laid out around the model's
            // center: raising the center by half a height change keeps the bottom at the same
            // level.
            tempPos.y += t_subHigh * 0.5f;
            _selfTransC.SetTheModelsPos(tempPos);
        }

        /// <summary>
        /// 重置双伸货架上的存货点的位置
        /// </summary>
        /// <param name="t_rowNum">总排数</param>
        /// <param name="t_numOfNeedGoods_Single">一排需要的</param>
        private void ResetPositionOfAllTheGoods_DoubleRow(int t_rowNum, int t_numOfNeedGoods_Single)
        {
            int i, j, k, goodsIndex = 0, singleRowGoodsIndex = 0;
            Vector3 startPos, position, nextPosition;
            float aisleOffset, colTopVertOffset, offsetZ;
            // Slot depth is grid depth over slots per grid, e.g. 0.8 m / 2 = 0.4 m; the first slot
            // center sits half a slot in from the front face.
            float spaceOfZ = _gridSize.z / numOfGrid;

            // Starts at the center of the first aisle: from the left edge one column, one gap, one
            // column and half the aisle. Y starts at the top of the legs.
            startPos.x = -_totalSize.x * 0.5f + _shelvesPadding + _gridSize.x * 2f + _aisleWidth * 0.5f;
            startPos.y = -_totalSize.y * 0.5f + _heightOfLegs;
            startPos.z = -_totalSize.z * 0.5f + spaceOfZ * 0.5f;
            // Logs the start position and leg height on every refill.
            Debug.Log($"坐标{startPos}其中腿高{_heightOfLegs}");
            nextPosition = startPos;
            // Distance between successive aisle centers: the aisle, four columns and three gaps,
            // two inside the column pairs and one between aisles.
            aisleOffset = _aisleWidth + (_gridSize.x * 4) + (_shelvesPadding * 3);
            // Despite its name this is an x offset: from the aisle center to the center of each
            // column beside the aisle, half an aisle plus half a grid.
            offsetZ = (_gridSize.x + _aisleWidth) * 0.5f;
            // From the aisle center to each outer column center: one more column width and one
            // gap.
            colTopVertOffset = offsetZ + _gridSize.x + _shelvesPadding;
            // Order is aisle, then depth slot, then level, so each slot is filled bottom to top
            // before the next slot back. With 6 slots, 4 levels and 12 per column, three slots are
            // filled and the aisle stops at the fourth.
            for (i = 0; i < _aisleNumber; i++)
            {
                bool aisleFull = false;
                for (j = 0; j < t_rowNum; j++)
                {
                    for (k = 0; k < levelNumber; k++)
                    {
                        // Stops the aisle once its per-column quota is placed. Y is reset here
                        // because the break skips the reset at the end of the slot loop.
                        if (singleRowGoodsIndex == t_numOfNeedGoods_Single)
                        {
                            singleRowGoodsIndex = 0;
                            nextPosition.y = startPos.y;
                            aisleFull = true;
                            break;
                        }
                        //左边从前往后摆放
                        position.x = nextPosition.x - colTopVertOffset;
                        position.y = nextPosition.y;
                        position.z = nextPosition.z;
                        // Four items share each slot and level, one per column, on consecutive
                        // child indices; goodsIndex runs on across aisles, so children stay in
                        // aisle, slot, level order.
                        _goodsRoot.GetChild(goodsIndex).localPosition = position; goodsIndex++;//前
                        //左边从后往前摆放
                        position.x = nextPosition.x + colTopVertOffset;
                        _goodsRoot.GetChild(goodsIndex).localPosition = position; goodsIndex++;//后
                        //右边从前往后摆放
                        position.x = nextPosition.x - offsetZ;
                        _goodsRoot.GetChild(goodsIndex).localPosition = position; goodsIndex++;//前
                        //右边从后往前摆放
                        position.x = nextPosition.x + offsetZ;
                        _goodsRoot.GetChild(goodsIndex).localPosition = position; goodsIndex++;//后

                        nextPosition.y += _gridSize.y;
                        singleRowGoodsIndex++;
                    }
                    if (aisleFull)
                    {
                        break;
                    }

                    nextPosition.y = startPos.y;
                    nextPosition.z += spaceOfZ;
                }
                //准备下一个通道
                singleRowGoodsIndex = 0;
                nextPosition.z = startPos.z;
                // Moves to the next aisle center and back to the front slot.
                nextPosition.x += aisleOffset;
            }
        }

        /// <summary>
        /// 重置单伸货架上的存货点的位置
        /// </summary>
        /// <param name="t_rowNum">总排数</param>
        /// <param name="t_numOfNeedGoods_Single">一排需要的</param>
        private void ResetPositionOfAllTheGoods_SingleRow(int t_rowNum, int t_numOfNeedGoods_Single)
        {
            int i, j, k, goodsIndex = 0;
            Vector3 startPos, position, nextPosition;
            float aisleOffset, colTopVertOffset;
            float spaceOfZ = _gridSize.z / numOfGrid;

            // Starts at the center of the first aisle: one grid column and half the aisle in from
            // the left edge.
            startPos.x = -_totalSize.x * 0.5f + _gridSize.x + _aisleWidth * 0.5f;
            startPos.y = -_totalSize.y * 0.5f + _heightOfLegs;
            startPos.z = -_totalSize.z * 0.5f + spaceOfZ * 0.5f;
            nextPosition = startPos;
            // Aisle centers are one aisle, two columns and one gap apart, matching the
            // single-extension width formula.
            aisleOffset = _aisleWidth + _gridSize.x * 2 + _shelvesPadding;
            // Distance from the aisle center to each of its two column centers.
            colTopVertOffset = (_gridSize.x + _aisleWidth) * 0.5f;
            int tempGoodsNum = 0;
            for (i = 0; i < _aisleNumber; i++)
            {
                bool aisleFull = false;
                for (j = 0; j < t_rowNum; j++)
                {
                    for (k = 0; k < levelNumber; k++)
                    {
                        // Same per-aisle quota stop as the double layout, with y reset because the
                        // break skips the slot-end reset.
                        if (tempGoodsNum == t_numOfNeedGoods_Single)
                        {
                            tempGoodsNum = 0;
                            nextPosition.y = startPos.y;
                            aisleFull = true;
                            break;
                        }
                        //左边从前往后摆放
                        position.x = nextPosition.x - colTopVertOffset;
                        position.y = nextPosition.y;
                        position.z = nextPosition.z;
                        // Two items per slot and level, one on each side of the aisle, on
                        // consecutive child indices.
                        _goodsRoot.GetChild(goodsIndex).localPosition = position; goodsIndex++;//前
                        //右边从前往后摆放
                        position.x = nextPosition.x + colTopVertOffset;
                        _goodsRoot.GetChild(goodsIndex).localPosition = position; goodsIndex++;//后

                        nextPosition.y += _gridSize.y;
                        tempGoodsNum++;
                    }
                    if (aisleFull)
                    {
                        break;
                    }

                    nextPosition.y = startPos.y;
                    nextPosition.z += spaceOfZ;
                }
                //准备下一个通道
                tempGoodsNum = 0;
                nextPosition.z = startPos.z;
                nextPosition.x += aisleOffset;
            }
        }

        /// <summary>
        /// 更新货架各个部分的数量
        /// </summary>
        protected virtual void UpdateNumberOfAllParts(Vector3 t_totalSize, int t_levelNum, int t_rowNum, int t_aisleNum, bool t_doubleRow)
        {
            // The horizontal-part hook is empty here, so pillars and top bars are the only counts
            // this class sets.
            UpdateNumberOfTheSupportPillar(t_totalSize, t_rowNum, t_aisleNum, t_doubleRow);
            UpdateNumberOfTheHorizontalParts(t_totalSize, t_levelNum, t_rowNum, t_aisleNum, t_doubleRow);
            UpdateNumberOfTheOtherParts(t_totalSize, t_levelNum, t_rowNum, t_aisleNum, t_doubleRow);
        }

        /// <summary>
        /// 更新货架各个部分的位置
        /// </summary>
        /// <param name="t_levelNum">货架层数</param>
        /// <param name="t_rowNum">货架行数</param>
        /// <param name="t_aisleNum">通道数量</param>
        /// <param name="t_doubleRow">是否为双伸</param>
        /// <param name="t_gridSize">货架格子大小</param>
        /// <param name="t_aisleWidth">通道宽度</param>
        /// <param name="t_totalSize">货架大小</param>
        /// <param name="t_shelvesLegHeight">腿高</param>
        protected virtual void UpdateTransformOfAllParts(int t_levelNum, int t_rowNum, int t_aisleNum, bool t_doubleRow, Vector3 t_gridSize, float t_aisleWidth, Vector3 t_totalSize, float t_shelvesLegHeight)
        {
            Vector3 leftEdgePos = Vector3.zero;
            // Parts are placed in the model's local space around its origin, so the left edge is
            // at minus half the width; y and z start at 0.
            leftEdgePos.x -= t_totalSize.x * 0.5f;

            UpdateTransformOfTheSupportPillar(t_totalSize, leftEdgePos, t_levelNum, t_rowNum, t_aisleNum, t_doubleRow, t_aisleWidth, _shelvesPadding, t_gridSize);
            UpdateTransformOfTheHorizontalParts(t_totalSize, leftEdgePos, t_levelNum, t_rowNum, t_aisleNum, t_doubleRow, t_aisleWidth, _shelvesPadding, t_gridSize, t_shelvesLegHeight);
            UpdateTransformOfTheOtherParts(t_totalSize, leftEdgePos, t_levelNum, t_rowNum, t_aisleNum, t_doubleRow, t_aisleWidth, _shelvesPadding, t_gridSize, t_shelvesLegHeight);

            // Runs after the parts so the model size and the collider both take the same total
            // size.
            UpdateTheSizeOfEquipment(t_totalSize);
        }

        #region 各个部位的位置

        /// <summary>
        /// 更新支柱的数量
        /// </summary>
        protected virtual void UpdateNumberOfTheSupportPillar(Vector3 t_totalSize, int t_rowNum, int t_aisleNum, bool t_isDoubleRow)
        {
            int numOfNeed = t_isDoubleRow ? 2 : 1;
            // Each of the rows + 1 row lines gets, per aisle, two posts per column: two columns
            // when single, four when double. Rows 3, 2 aisles, double: 2 × 4 × 2 × 4 = 64.
            numOfNeed *= (t_rowNum + 1) * t_aisleNum * 4;
            // UpdateNumOfTheObj clones or pools children to reach this count, and the double and
            // single transform loops index exactly this many.
            UpdateNumOfTheObj(_supportPillarRoot, numOfNeed);
        }

        /// <summary>
        /// 更新横向件的数量
        /// </summary>
        /// <param name="t_totalSize"></param>
        /// <param name="t_levelNum"></param>
        /// <param name="t_rowNum"></param>
        /// <param name="t_aisleNum"></param>
        /// <param name="t_isDoubleRow"></param>
        protected virtual void UpdateNumberOfTheHorizontalParts(Vector3 t_totalSize, int t_levelNum, int t_rowNum, int t_aisleNum, bool t_isDoubleRow)
        {
        }

        /// <summary>
        ///  更新支柱的位置和大小
        /// </summary>
        /// <param name="t_totalSize"></param>
        /// <param name="t_leftEdgePos"></param>
        /// <param name="t_levelNum"></param>
        /// <param name="t_rowNum"></param>
        /// <param name="t_aisleNum"></param>
        /// <param name="t_isDoubleRow"></param>
        /// <param name="t_aisleWidth"></param>
        /// <param name="t_shelvesPadding"></param>
        /// <param name="t_gridSize"></param>

        protected virtual void UpdateTransformOfTheSupportPillar(Vector3 t_totalSize, Vector3 t_leftEdgePos, int t_levelNum,
            int t_rowNum, int t_aisleNum, bool t_isDoubleRow, float t_aisleWidth, float t_shelvesPadding, Vector3 t_gridSize)
        {
            // Posts are 0.04 m square and as tall as the whole unit; their y stays 0, the model's
            // vertical center.
            Vector3 scale = new Vector3(0.04f, t_totalSize.y, 0.04f);
            float offset = t_gridSize.x * 0.5f;

            Vector3 startPos = t_leftEdgePos;
            startPos.x += offset;
            startPos.z = -t_totalSize.z * 0.5f;
            // The offset shrinks by half a post width so each post sits just inside its column's
            // edge, e.g. a 0.5 m grid puts posts 0.23 m either side of the column center.
            offset -= scale.x * 0.5f;

            Vector3 position = startPos, nextPosition = position;
            int index = 0;
            if (t_isDoubleRow)
            {
                // Per row line and aisle, column centers step by grid plus gap, grid plus aisle,
                // grid plus gap, then grid plus gap into the next aisle, matching the width
                // formula; each column gets a left and a right post.
                for (int row_i = 0; row_i < t_rowNum + 1; row_i++)
                {
                    for (int aisle_i = 0; aisle_i < t_aisleNum; aisle_i++)
                    {
                        position = nextPosition;
                        position.x -= offset;
                        Transform temp = _supportPillarRoot.GetChild(index);
                        temp.localPosition = position; temp.localScale = scale; temp.localRotation = Quaternion.identity;
                        index++;
                        position = nextPosition;
                        position.x += offset;
                        temp = _supportPillarRoot.GetChild(index);
                        temp.localPosition = position; temp.localScale = scale; temp.localRotation = Quaternion.identity;
                        index++;
                        nextPosition.x += t_gridSize.x + t_shelvesPadding;

                        position = nextPosition;
                        position.x -= offset;
                        temp = _supportPillarRoot.GetChild(index);
                        temp.localPosition = position; temp.localScale = scale; temp.localRotation = Quaternion.identity;
                        index++;
                        position = nextPosition;
                        position.x += offset;
                        temp = _supportPillarRoot.GetChild(index);
                        temp.localPosition = position; temp.localScale = scale; temp.localRotation = Quaternion.identity;
                        index++;
                        nextPosition.x += t_gridSize.x + t_aisleWidth;

                        position = nextPosition;
                        position.x -= offset;
                        temp = _supportPillarRoot.GetChild(index);
                        temp.localPosition = position; temp.localScale = scale; temp.localRotation = Quaternion.identity;
                        index++;
                        position = nextPosition;
                        position.x += offset;
                        temp = _supportPillarRoot.GetChild(index);
                        temp.localPosition = position; temp.localScale = scale; temp.localRotation = Quaternion.identity;
                        index++;
                        nextPosition.x += t_gridSize.x + t_shelvesPadding;

                        position = nextPosition;
                        position.x -= offset;
                        temp = _supportPillarRoot.GetChild(index);
                        temp.localPosition = position; temp.localScale = scale; temp.localRotation = Quaternion.identity;
                        index++;
                        position = nextPosition;
                        position.x += offset;
                        temp = _supportPillarRoot.GetChild(index);
                        temp.localPosition = position; temp.localScale = scale; temp.localRotation = Quaternion.identity;
                        index++;
                        nextPosition.x += t_gridSize.x + t_shelvesPadding;
                    }

                    // Back to the first column and one grid depth further back for the next row
                    // line.
                    nextPosition.x = startPos.x;
                    nextPosition.z += t_gridSize.z;
                }
            }
            else
            {
                // Single layout: two columns across the aisle, then one gap to the next aisle.
                for (int row_i = 0; row_i < t_rowNum + 1; row_i++)
                {
                    for (int aisle_i = 0; aisle_i < t_aisleNum; aisle_i++)
                    {
                        position = nextPosition;
                        position.x -= offset;
                        Transform temp = _supportPillarRoot.GetChild(index);
                        temp.localPosition = position; temp.localScale = scale; temp.localRotation = Quaternion.identity;
                        index++;
                        position = nextPosition;
                        position.x += offset;
                        temp = _supportPillarRoot.GetChild(index);
                        temp.localPosition = position; temp.localScale = scale; temp.localRotation = Quaternion.identity;
                        index++;
                        nextPosition.x += t_gridSize.x + t_aisleWidth;

                        position = nextPosition;
                        position.x -= offset;
                        temp = _supportPillarRoot.GetChild(index);
                        temp.localPosition = position; temp.localScale = scale; temp.localRotation = Quaternion.identity;
                        index++;
                        position = nextPosition;
                        position.x += offset;
                        temp = _supportPillarRoot.GetChild(index);
                        temp.localPosition = position; temp.localScale = scale; temp.localRotation = Quaternion.identity;
                        index++;
                        nextPosition.x += t_gridSize.x + t_shelvesPadding;
                    }

                    nextPosition.x = startPos.x;
                    nextPosition.z += t_gridSize.z;
                }
            }
        }

        /// <summary>
        /// 更新横向件的位置和大小
        /// </summary>
        /// <param name="t_totalSize"></param>
        /// <param name="t_levelNum"></param>
        /// <param name="t_rowNum"></param>
        /// <param name="t_aisleNum"></param>
        /// <param name="t_isDoubleRow"></param>
        /// <param name="t_aisleWidth"></param>
        /// <param name="t_shelvesPadding"></param>
        /// <param name="t_gridSize"></param>
        protected virtual void UpdateTransformOfTheHorizontalParts(Vector3 t_totalSize, Vector3 t_leftEdgePos, int t_levelNum,
            int t_rowNum, int t_aisleNum, bool t_isDoubleRow, float t_aisleWidth, float t_shelvesPadding, Vector3 t_gridSize, float t_shelvesLegHeight)
        {
        }

        /// <summary>
        /// 更新其他件的数量
        /// </summary>
        /// <param name="t_totalSize"></param>
        /// <param name="t_levelNum"></param>
        /// <param name="t_rowNum"></param>
        /// <param name="t_aisleNum"></param>
        /// <param name="t_isDoubleRow"></param>
        protected virtual void UpdateNumberOfTheOtherParts(Vector3 t_totalSize, int t_levelNum, int t_rowNum, int t_aisleNum, bool t_isDoubleRow)
        {
            int numOfNeed = t_isDoubleRow ? 2 : 1;
            // Each column gets one front-left and one back-right call, each taking one bar from
            // both roots, so single needs 4 per aisle and double 8.
            numOfNeed *= t_aisleNum * 4;
            UpdateNumOfTheObj(topVerticalEdgeRoot, numOfNeed);
            UpdateNumOfTheObj(topHorizontalEdgeRoot, numOfNeed);
        }

        /// <summary>
        /// 更新其他件的位置和大小
        /// </summary>
        /// <param name="t_totalSize"></param>
        /// <param name="t_levelNum"></param>
        /// <param name="t_rowNum"></param>
        /// <param name="t_aisleNum"></param>
        /// <param name="t_isDoubleRow"></param>
        /// <param name="t_aisleWidth"></param>
        /// <param name="t_shelvesPadding"></param>
        /// <param name="t_gridSize"></param>
        protected virtual void UpdateTransformOfTheOtherParts(Vector3 t_totalSize, Vector3 t_leftEdgePos, int t_levelNum,
            int t_rowNum, int t_aisleNum, bool t_isDoubleRow, float t_aisleWidth, float t_shelvesPadding, Vector3 t_gridSize, float t_shelvesLegHeight)
        {
            // Depth bars are 0.06 m wide, 0.03 m tall and run the full depth plus 0.03 m at each
            // end; cross bars span the column width less 0.06 m, the width of two half depth bars.
            Vector3 verticalScale = new Vector3(0.06f, 0.03f, t_totalSize.z + 0.06f);
            Vector3 horizontalScale = new Vector3(t_gridSize.x - 0.06f, 0.03f, 0.06f);
            int colTopPillarIndex = 0;
            float verticalOffset = t_gridSize.x * 0.5f;
            // Cross bars sit on the front and back faces, half the depth from center.
            float horizontalOffset = t_totalSize.z * 0.5f;

            //计算货架中心
            Vector3 shelvesCenter = t_leftEdgePos;
            // Bars go at the top of the unit, half the height above center, starting at the first
            // column's center.
            shelvesCenter.y += t_totalSize.y * 0.5f;
            shelvesCenter.x += verticalOffset;
            // The side offset shrinks by half a bar width so the depth bars sit just inside the
            // column edges.
            verticalOffset -= 0.03f;

            if (t_isDoubleRow)
            {
                // Same column stepping as the pillars; each column gets a left and front pair from
                // the Negative call and a right and back pair from the Positive call.
                for (int aisle_i = 0; aisle_i < t_aisleNum; aisle_i++)
                {
                    SetTrancformOfTheTopParts_Negative(topVerticalEdgeRoot, topHorizontalEdgeRoot, shelvesCenter, verticalOffset, horizontalOffset, verticalScale, horizontalScale, ref colTopPillarIndex);
                    SetTrancformOfTheTopParts_Positive(topVerticalEdgeRoot, topHorizontalEdgeRoot, shelvesCenter, verticalOffset, horizontalOffset, verticalScale, horizontalScale, ref colTopPillarIndex);
                    shelvesCenter.x += t_gridSize.x + t_shelvesPadding;
                    SetTrancformOfTheTopParts_Negative(topVerticalEdgeRoot, topHorizontalEdgeRoot, shelvesCenter, verticalOffset, horizontalOffset, verticalScale, horizontalScale, ref colTopPillarIndex);
                    SetTrancformOfTheTopParts_Positive(topVerticalEdgeRoot, topHorizontalEdgeRoot, shelvesCenter, verticalOffset, horizontalOffset, verticalScale, horizontalScale, ref colTopPillarIndex);
                    shelvesCenter.x += t_gridSize.x + t_aisleWidth;
                    SetTrancformOfTheTopParts_Negative(topVerticalEdgeRoot, topHorizontalEdgeRoot, shelvesCenter, verticalOffset, horizontalOffset, verticalScale, horizontalScale, ref colTopPillarIndex);
                    SetTrancformOfTheTopParts_Positive(topVerticalEdgeRoot, topHorizontalEdgeRoot, shelvesCenter, verticalOffset, horizontalOffset, verticalScale, horizontalScale, ref colTopPillarIndex);
                    shelvesCenter.x += t_gridSize.x + t_shelvesPadding;
                    SetTrancformOfTheTopParts_Negative(topVerticalEdgeRoot, topHorizontalEdgeRoot, shelvesCenter, verticalOffset, horizontalOffset, verticalScale, horizontalScale, ref colTopPillarIndex);
                    SetTrancformOfTheTopParts_Positive(topVerticalEdgeRoot, topHorizontalEdgeRoot, shelvesCenter, verticalOffset, horizontalOffset, verticalScale, horizontalScale, ref colTopPillarIndex);
                    shelvesCenter.x += t_gridSize.x + t_shelvesPadding;
                }
            }
            else
            {
                for (int aisle_i = 0; aisle_i < t_aisleNum; aisle_i++)
                {
                    SetTrancformOfTheTopParts_Negative(topVerticalEdgeRoot, topHorizontalEdgeRoot, shelvesCenter, verticalOffset, horizontalOffset, verticalScale, horizontalScale, ref colTopPillarIndex);
                    SetTrancformOfTheTopParts_Positive(topVerticalEdgeRoot, topHorizontalEdgeRoot, shelvesCenter, verticalOffset, horizontalOffset, verticalScale, horizontalScale, ref colTopPillarIndex);
                    shelvesCenter.x += t_gridSize.x + t_aisleWidth;
                    SetTrancformOfTheTopParts_Negative(topVerticalEdgeRoot, topHorizontalEdgeRoot, shelvesCenter, verticalOffset, horizontalOffset, verticalScale, horizontalScale, ref colTopPillarIndex);
                    SetTrancformOfTheTopParts_Positive(topVerticalEdgeRoot, topHorizontalEdgeRoot, shelvesCenter, verticalOffset, horizontalOffset, verticalScale, horizontalScale, ref colTopPillarIndex);
                    shelvesCenter.x += t_gridSize.x + t_shelvesPadding;
                }
            }
        }

        /// <summary>
        /// 设置顶部横竖杆前部分的坐标
        /// </summary>
        /// <param name="t_vertRoot"></param>
        /// <param name="t_horiRoot"></param>
        /// <param name="t_shelvesCenter"></param>
        /// <param name="t_verticalOffset"></param>
        /// <param name="t_horizontalOffset"></param>
        /// <param name="t_verticalScale"></param>
        /// <param name="t_horizontalScale"></param>
        /// <param name="pillarIndex"></param>
        protected void SetTrancformOfTheTopParts_Positive(Transform t_vertRoot, Transform t_horiRoot, Vector3 t_shelvesCenter, float t_verticalOffset, float t_horizontalOffset, Vector3 t_verticalScale, Vector3 t_horizontalScale, ref int pillarIndex)
        {
            // Places the depth bar on the column's right side and the cross bar on its back face,
            // then advances the shared index once, so both roots are filled in lockstep.
            Vector3 position = t_shelvesCenter;
            Transform tempTrans;
            position.x += t_verticalOffset;
            tempTrans = t_vertRoot.GetChild(pillarIndex);
            tempTrans.localPosition = position;
            tempTrans.localRotation = Quaternion.identity;
            tempTrans.localScale = t_verticalScale;

            position = t_shelvesCenter;
            position.z += t_horizontalOffset;
            tempTrans = t_horiRoot.GetChild(pillarIndex);
            tempTrans.localPosition = position;
            tempTrans.localRotation = Quaternion.identity;
            tempTrans.localScale = t_horizontalScale;
            pillarIndex++;
        }

        /// <summary>
        /// 设置顶部横竖杆后部分的坐标
        /// </summary>
        /// <param name="t_vertRoot"></param>
        /// <param name="t_horiRoot"></param>
        /// <param name="t_shelvesCenter"></param>
        /// <param name="t_verticalOffset"></param>
        /// <param name="t_horizontalOffset"></param>
        /// <param name="t_verticalScale"></param>
        /// <param name="t_horizontalScale"></param>
        /// <param name="pillarIndex"></param>
        protected void SetTrancformOfTheTopParts_Negative(Transform t_vertRoot, Transform t_horiRoot, Vector3 t_shelvesCenter, float t_verticalOffset, float t_horizontalOffset, Vector3 t_verticalScale, Vector3 t_horizontalScale, ref int pillarIndex)
        {
            // Mirror of the Positive method: left side and front face, with the same single index
            // step.
            Vector3 position = t_shelvesCenter;
            Transform tempTrans;
            position.x -= t_verticalOffset;
            tempTrans = t_vertRoot.GetChild(pillarIndex);
            tempTrans.localPosition = position;
            tempTrans.localRotation = Quaternion.identity;
            tempTrans.localScale = t_verticalScale;

            position = t_shelvesCenter;
            position.z -= t_horizontalOffset;
            tempTrans = t_horiRoot.GetChild(pillarIndex);
            tempTrans.localPosition = position;
            tempTrans.localRotation = Quaternion.identity;
            tempTrans.localScale = t_horizontalScale;
            pillarIndex++;
        }

        /// <summary>
        /// 更新对象的数量
        /// </summary>
        /// <param name="t_objRoot">跟节点</param>
        /// <param name="t_numOfNeed">目标数量</param>
        protected void UpdateNumOfTheObj(Transform t_objRoot, int t_numOfNeed)
        {
            int i;
            Transform temp;
            // Extras are pooled from the end, keeping the lower indices that the transform passes
            // use.
            if (t_objRoot.childCount > t_numOfNeed)
            {
                for (i = t_objRoot.childCount - 1; i >= t_numOfNeed; i--)
                {
                    temp = t_objRoot.GetChild(i);
                    temp.localScale = Vector3.one;
                    Singleton<PoolsManager>.Instance.PushObj(temp);
                }
            }
            else
            {
                // Child 0 is the template for clones and their material. This branch also runs
                // when the count already matches, creating nothing but still reading child 0, so
                // the root needs at least one child.
                Transform _parent = t_objRoot.GetChild(0);
                // The template's shared material is assigned to each clone, so the parts under one
                // root share one material.
                Material material = _parent.GetComponent<MeshRenderer>().sharedMaterial;
                string objName = _parent.name;
                for (i = t_objRoot.childCount; i < t_numOfNeed; i++)
                {
                    Singleton<PoolsManager>.Instance
                        .GetObjByInstantiate(objName, _parent, t_objRoot)
                        .GetComponent<MeshRenderer>().sharedMaterial = material;
                }
            }
        }

        /// <summary>
        /// 重设加工设备所在的路径
        /// </summary>
        protected void ResetTheMotionPath()
        {
            var _system = Singleton<Coordinator>.Instance.GetSystem<MotionSimulationSystem>();
            // Only entities already on a motion path are reported as changed.
            if (_system.Call_WhetherTheEntityIsInTheMotionPath(_selfTransC.Owner.ID))
            {
                _system.Call_TheEntityIsChange(_selfTransC.Owner.ID);
            }
        }
        #endregion
    }
}
