/*
 * Builds and resizes a ground shelf model: one or more shelves side by side along local x, each
 * made of vertical poles, horizontal poles and connecting poles laid over a grid of columns (x)
 * and layers (y), with pooled goods placed on randomly chosen grid slots. OnEnterTheFuncs reads
 * the component's centimetre values into metre fields and draws the slot list. The lazy init
 * (CheckAndInitThisFuncs → InitThisFuncs → OnInitlaziedShelves) caches the pole roots. Each Call_
 * setter then moves, scales or clones poles, refreshes the colliders and model size, may
 * re-trigger path finding, and repositions or recounts the goods. Throughout, child i of
 * _goodsRoot is paired with entry i of _goodsGridIndex.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace ECS.DeformationFuncs
{
    /// <summary>
    /// Expects ModelTrans to hold the goods root at child 0 and one shelf root per shelf at
    /// children 1..gridTable.z. Each shelf root holds its vertical, horizontal and connecting pole
    /// roots at children 0, 1 and 2, in that order.
    /// </summary>
    public class GroundShelvesDeformation : BaseDeformation
    {
        /// <summary>
        /// 吸附系统实例（缓存以提高性能）
        /// </summary>
        private AdsorptionSystem _adsorptionSystem;
        private AdsorptionSystem.AdsorptionInfo _adsorptionInfo;
        /// <summary>
        /// Source of the persisted values in centimetres; it is set in OnEnterTheFuncs, which must
        /// run before any setter or the lazy init.
        /// </summary>
        private GroundShelves_DefComponent _shelvesComponent;
        /// <summary>
        /// 货架根节点
        /// </summary>
        private Transform shelvesRoot;
        /// <summary>
        /// 每个货物节点大小
        /// </summary>
        private Vector3 gridSize;
        /// <summary>
        /// Read as x = columns per layer, y = layers, z = number of shelves; the same Vector3Int
        /// indexes the random goods slots.
        /// </summary>
        private Vector3Int gridTable;
        //每个商品的默认大小
        private Vector3Int goodsDefaultSize;
        /// <summary>
        /// Gap in metres between neighbouring shelves along local x; the setters add it to the
        /// shelf depth gridSize.y to get the centre-to-centre step.
        /// </summary>
        protected float _shelvesInterval;
        /// <summary>
        /// 各个货架的竖杆根节点
        /// </summary>
        private List<Transform> verticalPoleRoots;
        /// <summary>
        /// 各个货架的横杆根节点
        /// </summary>
        private List<Transform> horizontalPoleRoots;
        /// <summary>
        ///  各个货架的连接横杆根节点
        /// </summary>
        private List<Transform> connectHorizontalPoleRoots;
        //货物节点
        private Transform _goodsRoot;
        //货架碰撞体事件
        private ModelEvent _shelvesColliderEvent;
        //货物的行列与位置索引
        private List<Shelves_DefComponent.ShelvesGridInfo> _goodsGridIndex;

        /// <summary>
        /// Allocates the transform lists once; OnInitlaziedShelves and the shelf add/remove code
        /// refill them, so they are cleared and never replaced.
        /// </summary>
        public override void OnInitialized()
        {
            base.OnInitialized();
            
            // 获取吸附系统实例（缓存以提高性能）
            _adsorptionSystem = Coordinator.Instance.GetSystem<AdsorptionSystem>();
            
            verticalPoleRoots = new List<Transform>(2);
            horizontalPoleRoots = new List<Transform>(2);
            connectHorizontalPoleRoots = new List<Transform>(2);
            // Sized for up to 1000 goods, so the slot list does not regrow for ordinary tables.
            _goodsGridIndex = new List<Shelves_DefComponent.ShelvesGridInfo>(1000);
        }

        /// <summary>
        /// Captures the component of the owning entity and converts its sizes to metres. It also
        /// generates the slot list before the model transforms are cached, so the goods count is
        /// known before any goods object exists.
        /// </summary>
        public override bool OnEnterTheFuncs(TransformComponent t_transC)
        {
            base.OnEnterTheFuncs(t_transC);
           
            _shelvesComponent = Coordinator.Instance.GetComponent<GroundShelves_DefComponent>(_selfTransC.Owner);
            _shelvesInterval = _shelvesComponent._shelvesInterval.Value*0.01f;
            
            gridTable = _shelvesComponent.gridTable.Value;

            // gridSize.x is the column width (along local z), y is the shelf depth (along local x)
            // and z is the layer height (along local y), as the collider layout below confirms.
            gridSize.x = _shelvesComponent.gridSize.Value.x * 0.01f;
            gridSize.y = _shelvesComponent.gridSize.Value.y * 0.01f;
            gridSize.z = _shelvesComponent.gridSize.Value.z * 0.01f;
            
            // Goods count is cells × retention × 0.02, so a retention of 50 fills half of the 2 ×
            // cells slots. For example, 4 cols × 3 layers × 2 shelves with retention 50 gives
            // RoundToInt(24 × 50 × 0.02) = 24 goods out of 48 slots.
            int goodsNum = Mathf.RoundToInt(
                _shelvesComponent.gridTable.Value.x *
                _shelvesComponent.gridTable.Value.y *
                _shelvesComponent.gridTable.Value.z *
                _shelvesComponent.goodsRetentionRate.Value*0.02f);

            GenerateShelvesGridInfos(_shelvesComponent,goodsNum);
            
            return true;
        }
        
        /// <summary>
        /// Caches the shelf transforms first, then runs the base init, so the fields are already
        /// filled when the base part proceeds.
        /// </summary>
        protected override void InitThisFuncs()
        {
            OnInitlaziedShelves();
            base.InitThisFuncs();
        }
        
        public override void OnResetTheDeformationToDefault()
        {
            _shelvesComponent.OnResetTheDeformationToDefault();
        }
        
        /// <summary>
        /// Always refuses a direct resize; the entity's size is instead derived from the grid in
        /// UpdateTheShelvsCollider.
        /// </summary>
        public override bool Call_SetTheSizeOfEntity(Vector3 t_newsize)
        {
            return false;
        }
        /// <summary>
        /// 初始化货架
        /// </summary>
        private void OnInitlaziedShelves()
        {
            //获取每个货架的根节点
            shelvesRoot = _selfTransC.Owner.ModelTrans;
            _goodsRoot = shelvesRoot.GetChild(0);
            // The lists are cleared before refilling, so a repeated init does not duplicate
            // entries.
            verticalPoleRoots.Clear();
            horizontalPoleRoots.Clear();
            connectHorizontalPoleRoots.Clear();
        
            for (int i = 0; i < gridTable.z; i++)
            {
                // Child 0 is the goods root, so shelf i sits at child i + 1.
                Transform shelfRoot = shelvesRoot.GetChild(i + 1);
                verticalPoleRoots.Add(shelfRoot.GetChild(0));
                horizontalPoleRoots.Add(shelfRoot.GetChild(1));
                connectHorizontalPoleRoots.Add(shelfRoot.GetChild(2));
            }
            _shelvesColliderEvent = shelvesRoot.GetComponent<ModelEvent>();
            
            // Stores the reference size of the current goods, which Call_SetGoodsSizeOfShelves
            // divides by to get a scale.
            goodsDefaultSize = _shelvesComponent.GetTheGoodsDefaultSize(_shelvesComponent.goodsName.Value);
        }
        
        //货架大小与间距调整类
        public void Call_SetGridSizeOfShelves(Vector3 size)
        {
            // The size is in metres and is compared with gridSize axis by axis; only axes that
            // differ by more than 0.01 m are rebuilt.
            CheckAndInitThisFuncs();
            bool isUpdateTheModel = false;
            
            // Per-axis change from the current size; the axis branches read this delta plus the
            // new size, and gridSize itself is only updated after all branches.
            Vector3 value = size - gridSize;
            // Column width changed: re-lays the vertical pole pairs, lengthens the horizontal
            // poles and re-lays the connecting pole grid.
            if (Mathf.Abs(value.x) > 0.01f)
            {
                Vector3 parOffset = Vector3.zero;
                Vector3 offset = Vector3.zero;
                Vector3 parAxis = Vector3.zero;
                Vector3 axis = Vector3.zero;
                // Poles start at half the total run behind the centre. For example, 3 cols at 0.5
                // m start at z = -0.75, and pairs land at -0.75, -0.25, 0.25 and 0.75 (cols + 1
                // pairs).
                axis.z = -(gridTable.x * size.x * 0.5f);
                // Each pair straddles the shelf centre by half the depth on local x.
                parAxis.x = size.y * 0.5f;
                foreach (Transform verticalPoleRoot in verticalPoleRoots)
                {
                    parOffset = axis;
                    for (int i = 0; i < verticalPoleRoot.childCount; i++)
                    {
                        verticalPoleRoot.GetChild(i).localPosition = parOffset - parAxis;
                        // Poles come in pairs, so each pass sets two children and advances one
                        // column; this relies on an even child count.
                        i++;
                        verticalPoleRoot.GetChild(i).localPosition = parOffset + parAxis;
                        parOffset.z += size.x;
                    }
                }
        
                offset = Vector3.zero;
                // Horizontal poles run along all columns, so their y scale grows by the width
                // change times the column count.
                offset.y = value.x * gridTable.x;
                foreach (Transform horizontalPoleRoot in horizontalPoleRoots)
                {
                    for (int i = 0; i < horizontalPoleRoot.childCount; i++)
                    {
                        horizontalPoleRoot.GetChild(i).localScale += offset;
                    }
                }
                offset = parAxis = axis = Vector3.zero;
                offset.z = size.x;
                axis.y = size.z;
                // Connecting poles form a (cols + 1) × (layers + 1) grid indexed row × (cols + 1)
                // + column. It is centred on both z and y, starting at the bottom layer line.
                parAxis.z = -offset.z * (gridTable.x * 0.5f);
                parAxis.y -= size.z * gridTable.y * 0.5f;
                foreach (Transform connectHorizontalPoleRoot in connectHorizontalPoleRoots)
                {
                    axis = parAxis;
                    for (int j = 0; j < gridTable.y + 1; j++)
                    {
                        for (int i = 0; i < gridTable.x + 1; i++)
                        {
                            connectHorizontalPoleRoot.GetChild(j * (gridTable.x + 1) + i).localPosition =
                                axis + offset * i;
                        }
                        axis.y += size.z;
                    }
                }
                isUpdateTheModel = true;
            }
            
            // Shelf depth changed: recentres every shelf root along x, then widens the connecting
            // poles and pushes each pole pair apart by half the change.
            if (Mathf.Abs(value.y) > 0.01f)
            {
                // First shelf offset so the row of shelves is centred. For example, 3 shelves, 0.6
                // m deep with 0.2 m gaps, give a step of 0.8 and centres at -0.8, 0 and 0.8.
                float valueAxis = -(gridTable.z - 1) * 0.5f * (size.y + _shelvesInterval);
                Vector3 singleOffset = Vector3.zero;

                //获取根节点之下的每个货架根节点并更改货架间隔
                for (int i = 0; i < gridTable.z; i++)
                {
                    singleOffset.x = valueAxis + i * (size.y + _shelvesInterval);
                    shelvesRoot.GetChild(1 + i).localPosition = singleOffset;
                }
                singleOffset.x = 0;
                singleOffset.z = 0;
                // Connecting poles span the depth, so their y scale grows by exactly the depth
                // change.
                singleOffset.y = value.y;
                
                //修改横向连接杆的长度
                foreach (Transform connectHorizontalPoleRoot in connectHorizontalPoleRoots)
                {
                    for (int i = 0; i < connectHorizontalPoleRoot.childCount; i++)
                    {
                        // 只设置缩放
                        connectHorizontalPoleRoot.GetChild(i).localScale += singleOffset;
                    }
                }
                
                //横竖杆
                valueAxis = value.y * 0.5f;
                // Each half of a pair moves by half the change, so the pair stays centred: the
                // first child goes toward -x and the second toward +x.
                singleOffset.x = valueAxis;
                singleOffset.y = 0;
                singleOffset.z = 0;
                
                foreach (Transform poleRoots in verticalPoleRoots)
                {
                    for (int i = 0; i < poleRoots.childCount; i++)
                    {
                        poleRoots.GetChild(i).localPosition-=singleOffset;
                        i++;
                        poleRoots.GetChild(i).localPosition += singleOffset;
                    }
                }
                foreach (Transform poleRoots in horizontalPoleRoots)
                {
                    for (int i = 0; i < poleRoots.childCount; i++)
                    {
                        poleRoots.GetChild(i).localPosition -= singleOffset;
                        i++;
                        poleRoots.GetChild(i).localPosition += singleOffset;
                    }
                }
            }

            // Layer height changed: lengthens the vertical poles, re-lays the horizontal pairs and
            // the connecting grid, then lifts the model so its bottom stays put.
            if (Mathf.Abs(value.z) > 0.01f)
            {
                isUpdateTheModel = true;
                
                //竖杆
                Vector3 parOffset = Vector3.zero;
                Vector3 offset = Vector3.zero;
                Vector3 parAxis = Vector3.zero;
                Vector3 axis = Vector3.zero;
                // Vertical poles span every layer, so their y scale grows by the height change
                // times the layer count.
                offset.y = value.z * gridTable.y; 
                foreach (Transform poleRoots in verticalPoleRoots)
                {
                    for (int i = 0; i < poleRoots.childCount; i++)
                    {
                        // 只设置缩放
                        poleRoots.GetChild(i).localScale += offset;
                    }
                }
                //横杆
                parOffset = parAxis = axis = Vector3.zero;
                // Bottom of the stack is half the total height below the centre.
                axis.y = -size.z * gridTable.y * 0.5f;
                parOffset.x = size.y * 0.5f;
                foreach (Transform poleRoots in horizontalPoleRoots)
                {
                    parAxis = axis;
                    for (int i = 0; i < poleRoots.childCount; i++)
                    {
                        // The height is added before each pair is placed, so pairs sit at the top
                        // of layers 1..y and none at the floor.
                        parAxis.y += size.z;
                        // 只设置位置
                        poleRoots.GetChild(i).localPosition = parAxis - parOffset;
                        i++;
                        poleRoots.GetChild(i).localPosition = parAxis + parOffset;
                    }
                }
                
                //横向连接杆
                parAxis=parOffset = offset = Vector3.zero;
                offset.z = size.x;
                // axis.y still holds the bottom value from the horizontal-pole step; only z is
                // added here for the column start.
                axis.z = -gridTable.x * size.x * 0.5f;
                foreach (Transform connectHorizontalPoleRoot in connectHorizontalPoleRoots)
                {
                    parAxis = axis;
                    for (int j = 0; j < gridTable.y + 1; j++)
                    {
                        for (int i = 0; i < gridTable.x + 1; i++)
                        {
                            connectHorizontalPoleRoot.GetChild(j * (gridTable.x + 1) + i).localPosition =
                                parAxis + i * offset;
                        }
                        parAxis.y += size.z;
                    }
                }
                // Half of the total height change is added along up. For example, 3 layers growing
                // 0.1 m each give a 0.3 m taller frame and a 0.15 m lift, which keeps the base on
                // the ground.
                axis = value.z * gridTable.y * 0.5f * shelvesRoot.up;

                _selfTransC.SetTheModelsPos(axis + _selfTransC.GetTheModelsPos());
            }
            
            // Updated last because every branch above worked from the old size plus the delta.
            gridSize += value;
            UpdateTheShelvsCollider();
            
            if (isUpdateTheModel)
            {
                // Path recalculation only follows width or height changes; depth changes fall
                // through to the collider and goods updates only.
                ResetTheMotionPath();
            }
            // GetThePosByGrid reads the component's centimetre values rather than gridSize, so
            // goods follow whatever the component holds at this point.
            Call_UpdateThePosOfGoods();
        }
        
        //货架列数类
        public void Call_SetGridTableXOfShelves(int t_col)
        {
            // An unchanged column count returns before the lazy init, leaving the model untouched.
            if (t_col==gridTable.x)
            {
                return;
            }
            
            CheckAndInitThisFuncs();
            int num=t_col - gridTable.x;
            for (int i =0;i<gridTable.z;i++)
            {
                // Each shelf needs (cols + 1) pole pairs and a (cols + 1) × (layers + 1)
                // connecting grid; missing children are cloned from child 0 and extra ones are
                // pooled.
                MakeObjToNeedNum(verticalPoleRoots[i],(t_col+1)*2, verticalPoleRoots[i].GetChild(0).gameObject);
                MakeObjToNeedNum(connectHorizontalPoleRoots[i], (t_col+1)*(1+gridTable.y), connectHorizontalPoleRoots[i].GetChild(0).gameObject);
            }
            
            Vector3 parOffset = Vector3.zero;
            Vector3 offset = Vector3.zero;
            // All horizontal poles share one scale, taken from the first pole of the first shelf
            // and lengthened by the added columns times the width.
            Vector3 parAxis = horizontalPoleRoots[0].GetChild(0).localScale;
            parAxis.y += num * gridSize.x;
            
            foreach (var horizontalPoleRoot in horizontalPoleRoots)
            {
                for (int i =horizontalPoleRoot.childCount-1;i>-1;i--)
                {
                    horizontalPoleRoot.GetChild(i).localScale=parAxis;
                }
            }
            
            offset = Vector3.zero;
            offset.x = gridSize.y * 0.5f;
            parOffset = Vector3.zero;
            // Pole pairs restart at half the new run behind the centre, using t_col because
            // gridTable.x still holds the old count.
            parOffset.z =-gridSize.x * t_col * 0.5f;

            foreach (var verticalPoleRoot in verticalPoleRoots)
            {
                parAxis = parOffset;
                for (int i = 0; i < verticalPoleRoot.childCount; i++)
                {
                    verticalPoleRoot.GetChild(i).localPosition=parAxis-offset;
                    i++;
                    verticalPoleRoot.GetChild(i).localPosition=parAxis+offset;
                    parAxis.z += gridSize.x;
                }
            }

            parOffset = Vector3.zero;
            parOffset.z=-gridSize.x*(t_col*0.5f);
            parOffset.y=-0.5f*(gridTable.y*gridSize.z);
            offset.x = 0;
            offset.z = gridSize.x;
            foreach (var connectHorizontalPoleRoot in connectHorizontalPoleRoots)
            {
                parAxis=parOffset;
                for (int i =0;i<gridTable.y+1;i++)
                {
                    for (int j = 0; j < t_col + 1; j++)
                    {
                        // Same row × (cols + 1) + column indexing as MakeObjToNeedNum produced
                        // above, now with the new column count.
                        connectHorizontalPoleRoot.GetChild(i*(t_col+1)+j).localPosition=parAxis+j*offset;
                    }
                    parAxis.y += gridSize.z;
                }
            }
            // The field changes only after layout, so UpdateTheShelvsCollider sees the new column
            // count.
            gridTable.x = t_col;
            UpdateTheShelvsCollider();

            ResetTheMotionPath();
            
            // This step rebuilds the goods from the component's gridTable rather than this field,
            // so the component must already hold the new count.
            Call_UpdateTheNumOfGoods_ChangeTable();
        }
        //货架层数类
        public void Call_SetGridTableYOfShelves(int t_row)
        {
            // An unchanged layer count returns before any work.
            if (t_row==gridTable.y)
            {
                return;
            }
            
            CheckAndInitThisFuncs();
            int num=t_row-gridTable.y;
            for (int i =0;i<gridTable.z;i++)
            {
                // Horizontal poles need one pair per layer (t_row × 2), and the connecting grid
                // needs (cols + 1) × (t_row + 1) entries.
                MakeObjToNeedNum(horizontalPoleRoots[i], t_row * 2, horizontalPoleRoots[i].GetChild(0).gameObject);
                MakeObjToNeedNum(connectHorizontalPoleRoots[i], (t_row+1)*(gridTable.x+1),
                    connectHorizontalPoleRoots[i].GetChild(0).gameObject);
            }
            
            Vector3 parOffset = Vector3.zero;
            Vector3 offset = Vector3.zero;
            offset = verticalPoleRoots[0].GetChild(0).localScale;
            // All vertical poles share the first pole's scale, lengthened by the added layers
            // times the layer height.
            offset.y += num * gridSize.z;
            
            foreach (var verticalPoleRoot in verticalPoleRoots)
            {
                for (int i =verticalPoleRoot.childCount-1;i>-1;i--)
                {
                    verticalPoleRoot.GetChild(i).localScale=offset;
                }
            }
            
            // The model is lifted by half the added height so the frame grows upward from a fixed
            // base.
            offset=shelvesRoot.up * (num * gridSize.z * 0.5f);

            _selfTransC.SetTheModelsPos(_selfTransC.GetTheModelsPos() + offset);
            
            Vector3 val1=offset = Vector3.zero;
            offset.x = gridSize.y * 0.5f;
            // First horizontal pair sits one layer above the bottom. For example, t_row = 3 at 0.4
            // m gives a bottom of -0.6 and pairs at -0.2, 0.2 and 0.6.
            val1.y = -(0.5f * t_row * gridSize.z) + gridSize.z;

            foreach (var horizontalPoleRoot in horizontalPoleRoots)
            {
                parOffset = val1;
                for (int i = 0; i < horizontalPoleRoot.childCount; i++)
                {
                    horizontalPoleRoot.GetChild(i).localPosition=parOffset-offset;
                    i++;
                    horizontalPoleRoot.GetChild(i).localPosition=parOffset+offset;
                    parOffset.y += gridSize.z;
                }
            }
            
            offset = Vector3.zero;
            offset.z = gridSize.x;
            // The connecting grid starts at the very bottom and has t_row + 1 rows, one more than
            // the horizontal pairs.
            val1.y = -(0.5f * t_row * gridSize.z);
            val1.z = -0.5f * (gridTable.x) * (gridSize.x);
            foreach (var connectHorizontalPoleRoot in connectHorizontalPoleRoots)
            {
                parOffset=val1;
                for (int i =0;i<t_row+1;i++)
                {
                    for (int j = 0; j < gridTable.x + 1; j++)
                    {
                        connectHorizontalPoleRoot.GetChild(i*(gridTable.x+1)+j).localPosition=parOffset+j*offset;
                    }
                    parOffset.y += gridSize.z;
                }
            }
            
            gridTable.y = t_row;

            UpdateTheShelvsCollider();
            
            Call_UpdateTheNumOfGoods_ChangeTable();
        }
        
        /// <summary>
        /// 货架个数类
        /// </summary>
        /// <param name="t_row"></param>
        public void Call_SetGridTableZOfShelves(int t_row)
        {
            // An unchanged shelf count returns immediately.
            if (t_row==gridTable.z)
            {
                return;
            }
            
            CheckAndInitThisFuncs();
            int count=t_row-gridTable.z;
            if (count>0)
            {
                // Both helpers read gridTable.z as the old count, which is why the field is
                // assigned only afterwards.
                CreateTheNewShelves(count);
            }
            else
            {
                DestroyTheShelves(Mathf.Abs(count));
            }
            gridTable.z = t_row;
            UpdateTheShelvsCollider();
            
            Call_UpdateTheNumOfGoods_ChangeTable();
        }
        
        
        /// <summary>
        /// The interval is in metres here and is used as given; shelves are recentred with the same
        /// step formula as the depth branch.
        /// </summary>
        public void Call_SetTheShelvesInterval(float t_newInterval)
        {
            CheckAndInitThisFuncs();
            float valueAxis = -(gridTable.z - 1) * 0.5f * (gridSize.y + t_newInterval);
            Vector3 singleOffset = Vector3.zero;
                
            //获取根节点之下的每个货架根节点并更改货架间隔
            for (int i = 0; i < gridTable.z; i++)
            {
                singleOffset.x = valueAxis + i * (gridSize.y + t_newInterval);
                shelvesRoot.GetChild(1 + i).localPosition = singleOffset;
            }
            // Stored after the move so UpdateTheShelvsCollider includes the new gap in the total
            // width.
            _shelvesInterval = t_newInterval;
            
            UpdateTheShelvsCollider();

            Call_UpdateThePosOfGoods();
        }
        
        /// <summary>
        /// 更改货物类
        /// </summary>
        /// <param name="t_goodsName"></param>
        public void Call_SetTheShelvesGoodsName(string t_goodsName)
        {
            // An already initialised instance just refreshes the default size from the component's
            // current goods name; otherwise the lazy init loads it.
            if (_isInited)
            {
                goodsDefaultSize = _shelvesComponent.GetTheGoodsDefaultSize(_shelvesComponent.goodsName.Value);
            }
            else
            {
                CheckAndInitThisFuncs();
            }
            
            
            // Each pass spawns a new goods object under _goodsRoot, gives it the position and
            // rotation of the current first child, then returns that child to the pool. Both
            // scales are reset to one, so the new goods are not resized here.
            for (int i = 0; i < _goodsRoot.childCount; i++)
            {
                Transform t_goods = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_goodsName, _goodsRoot);
                Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(false, t_goods);

                Transform temp_goods = _goodsRoot.GetChild((0));
                t_goods.position = temp_goods.position;
                t_goods.rotation = temp_goods.rotation;
                temp_goods.localScale = Vector3.one;
                t_goods.localScale = Vector3.one;
                Singleton<PoolsManager>.Instance.PushObj(temp_goods);
            }
        }

        /// <summary>
        /// 调整商品大小类
        /// </summary>
        /// <param name="t_newSize"></param>
        public void Call_SetGoodsSizeOfShelves(Vector3Int t_newSize)
        {
            // Scale is the requested size over the default size per axis. For example, a default
            // of (20, 30, 10) and a request of (40, 30, 5) give (2, 1, 0.5).
            CheckAndInitThisFuncs();
            Vector3 changeSize = new Vector3(t_newSize.x*1.0f / goodsDefaultSize.x, t_newSize.y * 1.0f / goodsDefaultSize.y,
                t_newSize.z * 1.0f / goodsDefaultSize.z);    
            for (int i = 0; i < _goodsRoot.childCount; i++)
            {
                _goodsRoot.GetChild(i).localScale = changeSize;
            }
        }
        
        /// <summary>
        /// 修改货架个数后让所有商品的位置重新规范
        /// </summary>
        public void Call_UpdateThePosOfGoods()
        {
            // Assumes _goodsGridIndex holds at least as many entries as _goodsRoot has children,
            // pairing them by index.
            var count = _goodsRoot.childCount;
            for (int i=0;i<count;i++)
            {
                Transform goods = _goodsRoot.GetChild(i);
                Shelves_DefComponent.ShelvesGridInfo goodInfo = _goodsGridIndex[i];
                goods.position = GetThePosByGrid(
                    goodInfo._girdRow,
                    goodInfo._girdCol,
                    goodInfo._positionIndex,
                    goodInfo._shelvesIndex);
            }
        }
        
        /// <summary>
        /// 调整货物数量
        /// </summary>
        public void Call_UpdateTheNumOfGoods()
        {
            // Adjusts the goods count while keeping the existing slot assignments, unlike the
            // _ChangeTable variant.
            CheckAndInitThisFuncs();
            Vector3 changeSize;
            if (_goodsRoot.childCount!=0)
            {
                // New goods copy the first existing goods' scale, so a prior size change carries
                // over.
                changeSize = _goodsRoot.GetChild(0).localScale;
            }
            else
            {
                changeSize = new Vector3(_shelvesComponent.goodsSize.Value.x * 1.0f / goodsDefaultSize.x,
                    _shelvesComponent.goodsSize.Value.y * 1.0f / goodsDefaultSize.y,
                    _shelvesComponent.goodsSize.Value.z * 1.0f / goodsDefaultSize.z);
            }
            string goodsName = _shelvesComponent.goodsName.Value;
            int num=Mathf.RoundToInt(
                _shelvesComponent.gridTable.Value.x *
                _shelvesComponent.gridTable.Value.y *
                _shelvesComponent.gridTable.Value.z *
                _shelvesComponent.goodsRetentionRate.Value*0.02f);
            //需要改变的物体个数大于节点下的子物体个数时，需要补上
            if (num>_goodsRoot.childCount)
            {
                // Same seed as GenerateShelvesGridInfos, so the generator replays the sequence
                // that produced the existing slots.
                System.Random random = new System.Random(_shelvesComponent.gridTable.Value.x 
                                                          + _shelvesComponent.gridTable.Value.y*1000 
                                                          + _shelvesComponent.gridTable.Value.z*100000
                                                          + (int)_shelvesComponent.Owner.ID*10000000);
                int dec = 0;
                //删除赋予给子物体的随机数
                if (_goodsRoot.childCount>0)
                {
                    // Discards four draws for each existing goods except the last, matching the
                    // four draws used per slot.
                    for (; dec < _goodsRoot.childCount - 1; dec++)
                    {
                        random.Next(0, _shelvesComponent.gridTable.Value.y);
                        random.Next(0, _shelvesComponent.gridTable.Value.x);
                        random.Next(0, 2);
                        random.Next(0, _shelvesComponent.gridTable.Value.z);
                    }
                    Shelves_DefComponent.ShelvesGridInfo info;

                    // Keeps drawing until it reproduces the last existing slot, which
                    // fast-forwards the generator past it.
                    do
                    {
                        info._girdRow = random.Next(0, _shelvesComponent.gridTable.Value.y);
                        info._girdCol = random.Next(0, _shelvesComponent.gridTable.Value.x);
                        info._positionIndex = random.Next(0, 2);
                        info._shelvesIndex = random.Next(0, _shelvesComponent.gridTable.Value.z);
                    } while (!info.Equals(_goodsGridIndex[dec]));
                    dec++;
                }

                // New slots are drawn until one is not already in the list, so every goods object
                // gets a distinct slot.
                for (;dec<num;dec++)
                {
                    Shelves_DefComponent.ShelvesGridInfo info;
                    do
                    {
                        info._girdRow = random.Next(0, _shelvesComponent.gridTable.Value.y);
                        info._girdCol = random.Next(0, _shelvesComponent.gridTable.Value.x);
                        info._positionIndex = random.Next(0, 2);
                        info._shelvesIndex = random.Next(0, _shelvesComponent.gridTable.Value.z);
                    } while (_goodsGridIndex.Contains(info));

                    Transform t_goods = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(goodsName, _goodsRoot);
                    Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(false, t_goods);
                    //设置随机商品位置
                    t_goods.position = GetThePosByGrid(
                        info._girdRow,
                        info._girdCol,
                        info._positionIndex,
                        info._shelvesIndex);
                    // Goods are turned 90° about local y to face along the shelf.
                    t_goods.localEulerAngles = new Vector3(0,90,0);
                    //设置商品大小
                    t_goods.localScale = changeSize;
                    
                    // The entry is appended after its child, keeping child i and entry i paired.
                    _goodsGridIndex.Add(info);
                }
            }
            else
            {
                //删除多余的
                for (int i=_goodsRoot.childCount-1;i>=num;i--)
                {
                    // Children are removed from the end down to index num, together with their
                    // slot entries, so the pairing survives. When the count is unchanged this loop
                    // does nothing.
                    _goodsRoot.GetChild(i).localScale=Vector3.one;
                    Singleton<PoolsManager>.Instance.PushObj(_goodsRoot.GetChild(i));
                    _goodsGridIndex.RemoveAt(i);
                }
            }
        }
        
        /// <summary>
        /// 调整货物数量
        /// </summary>
        public void Call_UpdateTheNumOfGoods_ChangeTable()
        {
            string goodsName = _shelvesComponent.goodsName.Value;
            // Redraws the whole slot list from scratch, so existing goods may move to different
            // slots after a table change.
            GenerateShelvesGridInfos(_shelvesComponent, Mathf.RoundToInt(  _shelvesComponent.gridTable.Value.x *  _shelvesComponent.gridTable.Value.y *  _shelvesComponent.gridTable.Value.z *  _shelvesComponent.goodsRetentionRate.Value*0.02f));

            int num = Mathf.RoundToInt(  _shelvesComponent.gridTable.Value.x *  _shelvesComponent.gridTable.Value.y *  _shelvesComponent.gridTable.Value.z *  _shelvesComponent.goodsRetentionRate.Value*0.02f);

            Vector3 changeSize;
            if (_goodsRoot.childCount!=0)
            {
                // Existing goods keep their scale for new ones; with no goods, the scale comes
                // from the component size over the default size.
                changeSize = _goodsRoot.GetChild(0).localScale;
            }
            else
            {
                changeSize = new Vector3(_shelvesComponent.goodsSize.Value.x * 1.0f / goodsDefaultSize.x,
                    _shelvesComponent.goodsSize.Value.y * 1.0f / goodsDefaultSize.y,
                    _shelvesComponent.goodsSize.Value.z * 1.0f / goodsDefaultSize.z);
            }
            //需要改变的物体个数大于节点下的子物体个数时，需要补上
            if (num>_goodsRoot.childCount)
            {
                int g = 0;
                // Existing goods are moved to their newly drawn slots first, then the missing ones
                // are spawned for the remaining entries.
                for (; g < _goodsRoot.childCount; g++)
                {
                    Shelves_DefComponent.ShelvesGridInfo info = _goodsGridIndex[g];
                    _goodsRoot.GetChild(g).position = GetThePosByGrid(
                        info._girdRow,
                        info._girdCol,
                        info._positionIndex,
                        info._shelvesIndex);
                }
                
                for (;g<num;g++)
                {
                    Shelves_DefComponent.ShelvesGridInfo info = _goodsGridIndex[g];
                    
                    Transform t_goods = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(goodsName, _goodsRoot);
                    Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(false, t_goods);
                    //设置随机商品位置
                    t_goods.position = GetThePosByGrid(
                        info._girdRow,
                        info._girdCol,
                        info._positionIndex,
                        info._shelvesIndex);
                    t_goods.localEulerAngles = new Vector3(0,90,0);
                    //设置商品大小
                    t_goods.localScale = changeSize;
                }
            }
            else
            {
                //删除多余的
                for (int i=_goodsRoot.childCount-1;i>num-1;i--)
                {
                    _goodsRoot.GetChild(i).localScale=Vector3.one;
                    Singleton<PoolsManager>.Instance.PushObj(_goodsRoot.GetChild(i));
                }
                //设置随机商品位置
                for (int i=0;i<num;i++)
                {
                    Transform t_goods = _goodsRoot.GetChild(i);
                    Shelves_DefComponent.ShelvesGridInfo info = _goodsGridIndex[i];
                    t_goods.position = GetThePosByGrid(
                        info._girdRow,
                        info._girdCol,
                        info._positionIndex,
                        info._shelvesIndex);
                }
            }
        }

        /// <summary>
        /// 将objRoot的子物体个数统一为needNum，多余的子物体进栈，少于则用instanceObj出栈拷贝补上。用于多个竖杆保持一致，多个横杆保持一致，多个连接杆保持一致
        /// </summary>
        /// <param name="objRoot"></param>
        /// <param name="needNum"></param>
        /// <param name="instanceObj"></param>
        private void MakeObjToNeedNum(Transform objRoot,int needNum,GameObject instanceObj)
        {
            // Positive count means clones are needed and negative means surplus; zero passes
            // through the clone branch with no iterations.
            int count = needNum - objRoot.childCount;
            if (count<0)
            {
                // Indices above needNum are pooled from the end, then needNum itself, so children
                // needNum..count-1 are returned with their scale reset to one.
                for (int i = objRoot.childCount - 1; i > needNum; i--)
                {
                    objRoot.GetChild(i).localScale=Vector3.one;
                    Singleton<PoolsManager>.Instance.PushObj(objRoot.GetChild(i));
                }
                objRoot.GetChild(needNum).localScale=Vector3.one;
                Singleton<PoolsManager>.Instance.PushObj(objRoot.GetChild(needNum));
            }
            else
            {
                MeshRenderer meshRenderer = instanceObj.GetComponent<MeshRenderer>();
                for (int i = 0; i < count; i++)
                {
                    Transform instance = Singleton<PoolsManager>.Instance.GetObjByInstantiate(
                        instanceObj.name, instanceObj.transform, objRoot);
                    
                    Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(false, instance);
                    //发生材质丢失问题，通过设置材质共享材质解决
                    if (meshRenderer!=null)
                    {
                        MeshRenderer meshRenderer2 = instance.GetComponent<MeshRenderer>();
                        // Clones take the template's shared material when theirs differs.
                        if (meshRenderer2 != null && meshRenderer2.material != meshRenderer.sharedMaterial)
                        {
                            meshRenderer2.sharedMaterial = meshRenderer.sharedMaterial;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 根据货位索引获取商品的位置
        /// </summary>
        /// <param name="t_row">行</param>
        /// <param name="t_col">列</param>
        /// <param name="t_seatOffset">货位偏移</param>
        /// <param name="t_shelvesIndex">第几个货架</param>
        /// <returns></returns>
        private Vector3 GetThePosByGrid(int t_row,int t_col,int t_seatOffset,int t_shelvesIndex)
        {
            // Works in the component's centimetre values (times 0.01) from the root position: the
            // shelf index moves across along -right, the column centre along forward and the row
            // along up from the model's bottom. The seat index (0 or 1) adds ∓ a quarter column
            // width. For example, a 40 cm width, 3 cols, col 0, seat 1 gives -0.4 + 0.1 = -0.3 m
            // along forward.
            Vector3 targetPos=shelvesRoot.position-_goodsRoot.right*(((_selfTransC.Size.Value.x-_shelvesComponent.gridSize.Value.y)*0.5f-t_shelvesIndex*(_shelvesComponent.gridSize.Value.y+_shelvesComponent._shelvesInterval.Value))*0.01f)
                                  -(_shelvesComponent.gridSize.Value.x*0.01f*((_shelvesComponent.gridTable.Value.x-1)*0.5f-t_col))*_selfTransC.Owner.ModelTrans.forward
                                  +_selfTransC.Owner.ModelTrans.forward* (( t_seatOffset*2-1)*_shelvesComponent.gridSize.Value.x*0.0025f)
                                  -((_selfTransC.GetTheModelsSize().y*0.5f-t_row*_shelvesComponent.gridSize.Value.z*0.01f)*_selfTransC.Owner.ModelTrans.up);
            
            
                                return targetPos;
        }
        
        
        
        /// <summary>
        /// 更新货架碰撞箱
        /// </summary>
        protected void UpdateTheShelvsCollider()
        {
            // Per-shelf box is depth × (height × layers) × (width × cols) in local x, y, z;
            // gridSize axes are reordered to match.
            Vector3 colliderSize=new Vector3(gridSize.y,gridSize.z,gridSize.x);
            colliderSize.z*=gridTable.x;
            colliderSize.y *= gridTable.y;
            Transform t_trans;
            BoxCollider t_collider;
            for (int i = 0; i < gridTable.z; i++)
            {
                t_trans = shelvesRoot.GetChild(i + 1);
                t_collider = t_trans.GetComponent<BoxCollider>();
                t_collider.size = colliderSize;
            }
            
            // Total model width adds every shelf's depth plus the gaps between them. For example,
            // 3 shelves 0.6 m deep with 0.2 m gaps give 1.8 + 0.4 = 2.2 m.
            colliderSize.x*=gridTable.z;
            colliderSize.x+=_shelvesInterval*(gridTable.z-1);
            _selfTransC.SetTheModelSize(colliderSize);
        }
        /// <summary>
        /// 重设实体大小的时候，重寻路
        /// </summary>
        private void ResetTheMotionPath()
        {
            // Notifies the motion system only when this entity already sits on a motion path.
            MotionSimulationSystem t_system = Coordinator.Instance.GetSystem<MotionSimulationSystem>();
            if (t_system.Call_WhetherTheEntityIsInTheMotionPath(_selfTransC.Owner.ID))
            {
                t_system.Call_TheEntityIsChange(_selfTransC.Owner.ID);
            }
        }

        #region 货位与生成货物

        /// <summary>
        /// 生成随机商品位置索引
        /// </summary>
        /// <param name="t_shelvesC"></param>
        /// <param name="goodsNum"></param>
        public void GenerateShelvesGridInfos(GroundShelves_DefComponent t_shelvesC, int goodsNum)
        {
            // Rebuilds the slot list from scratch with a seed taken from the table counts and the
            // owner ID, so the same configuration always yields the same layout. For example, 4 ×
            // 3 × 2 on ID 5 gives 4 + 3000 + 200000 + 50000000.
            if (_goodsGridIndex.Count>0)
            {
                _goodsGridIndex.Clear();
            }
            
            // 生成基于行、列、偏移和货架索引的随机种子
            int seed = t_shelvesC.gridTable.Value.x 
                       + t_shelvesC.gridTable.Value.y*1000 
                       + t_shelvesC.gridTable.Value.z*100000
                       + (int)t_shelvesC.Owner.ID*10000000;
            // Tuples compare by value, so the set rejects any repeat of (row, col, seat, shelf).
            HashSet<Tuple<int, int, int, int>> hashSet = new HashSet<Tuple<int, int, int, int>>();
            System.Random random = new System.Random(seed);
            for (int i=0;i<goodsNum;i++)
            {
                Tuple<int, int, int, int> tuple;
                bool isNew;
                // Random draws are capped at rows × cols × 4 per goods before falling back to a
                // deterministic scan.
                int maxAttempts = t_shelvesC.gridTable.Value.y * t_shelvesC.gridTable.Value.x * 4; // 最大尝试次数
                int attemptCount = 0;
                do
                {
                    tuple = Tuple.Create(
                        random.Next(0, t_shelvesC.gridTable.Value.y),
                        random.Next(0, t_shelvesC.gridTable.Value.x), 
                        random.Next(0, 2),
                        random.Next(0, t_shelvesC.gridTable.Value.z));
                    isNew = hashSet.Add(tuple);
                    attemptCount++;
                } while (!isNew && attemptCount < maxAttempts);
                
                if (!isNew)
                {
                    // The scan returns the first unused slot in shelf, row, column, seat order, or
                    // null when all are taken.
                    tuple = FindFreeGridSlot(t_shelvesC.gridTable.Value, hashSet);
                    isNew = tuple != null && hashSet.Add(tuple);
                }
                
                if (!isNew)
                {
                    // Reached only when no free slot is left, which happens when goodsNum exceeds
                    // the rows × cols × 2 × shelves slot count.
                    throw new InvalidOperationException("无法为所有商品找到唯一的货架位置索引。");
                }
                // Tuple items map in draw order: Item1 row, Item2 column, Item3 seat, Item4 shelf.
                _goodsGridIndex.Add(new Shelves_DefComponent.ShelvesGridInfo()
                    {_girdRow = tuple.Item1, _girdCol = tuple.Item2, _positionIndex = tuple.Item3,_shelvesIndex=tuple.Item4});
            }
        }
        
        /// <summary>
        /// Visits each of the z × y × x × 2 slots once; it returns null only when every slot is in
        /// used.
        /// </summary>
        private static Tuple<int, int, int, int> FindFreeGridSlot(Vector3Int table, HashSet<Tuple<int, int, int, int>> used)
        {
            for (int s = 0; s < table.z; s++)
                for (int r = 0; r < table.y; r++)
                    for (int c = 0; c < table.x; c++)
                        for (int p = 0; p < 2; p++)
                        {
                            Tuple<int, int, int, int> t = Tuple.Create(r, c, p, s);
                            if (!used.Contains(t)) return t;
                        }
            return null;
        }
        
        /// <summary>
        /// 创建新货架
        /// </summary>
        /// <param name="t_needNum"></param>
        public void CreateTheNewShelves(int t_needNum)
        {
            int num = 0;
            
            // The first shelf serves as the template for the collider, layer and pole children of
            // every new shelf.
            BoxCollider boxCollider = shelvesRoot.GetChild(1).GetComponent<BoxCollider>();
            int objLayer = shelvesRoot.gameObject.layer;
            for (num = 0; num < t_needNum; num++)
            {
                GameObject t_shelvesRoot = new GameObject("货架");
                t_shelvesRoot.transform.SetParent(shelvesRoot);
                BoxCollider t_shelvesCollider = t_shelvesRoot.AddComponent<BoxCollider>();
                t_shelvesCollider.center = boxCollider.center;
                t_shelvesCollider.size = boxCollider.size;
                t_shelvesRoot.layer = objLayer;
                // Registers the new shelf with the model's collider event so its collider raises
                // the same events as the existing ones.
                _shelvesColliderEvent.Call_AddTheNewChildObj(t_shelvesRoot);
                
                
                // Roots are created in the order vertical, horizontal, connecting so that
                // GetChild(0/1/2) elsewhere finds them, and each is appended to the matching list.
                GameObject verticalPoleRoot = new GameObject("竖杆根节点");
                verticalPoleRoot.transform.SetParent(t_shelvesRoot.transform);
                verticalPoleRoots.Add(verticalPoleRoot.transform);
                verticalPoleRoot.layer = objLayer;
                GameObject horizontalPoleRoot = new GameObject("横杆根节点");
                horizontalPoleRoot.transform.SetParent(t_shelvesRoot.transform);
                horizontalPoleRoots.Add(horizontalPoleRoot.transform);
                horizontalPoleRoot.layer = objLayer;
                GameObject horizontalConnectPoleRoot = new GameObject("横向连接杆根节点");
                horizontalConnectPoleRoot.transform.SetParent(t_shelvesRoot.transform);
                connectHorizontalPoleRoots.Add(horizontalConnectPoleRoot.transform);
                horizontalConnectPoleRoot.layer = objLayer;

                int i = 0;
                
                Transform childTrans = null;
                int childCount = verticalPoleRoots[0].childCount;
                MeshRenderer meshRenderer = verticalPoleRoots[0].GetChild(0).GetComponent<MeshRenderer>();
                 // Clones every vertical pole of the first shelf. Local positions are copied
                 // because all shelves share the same local layout.
                 for(i=0; i < childCount; i++)
                {
                   
                        childTrans = verticalPoleRoots[0].GetChild(i);
                        Transform t_Children=Singleton<PoolsManager>.Instance.GetObjByInstantiate(
                            childTrans.name, childTrans, verticalPoleRoot.transform);
                        Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(false, t_Children);
                        
                        //发生材质丢失问题，通过设置材质共享材质解决
                        if (meshRenderer!=null)
                        {
                            MeshRenderer meshRenderer2 = t_Children.GetComponent<MeshRenderer>();
                            if (meshRenderer2 != null && meshRenderer2.material != meshRenderer.sharedMaterial)
                            {
                                meshRenderer2.sharedMaterial = meshRenderer.sharedMaterial;
                            }
                        }
                        
                        //必须赋予不能用position
                        t_Children.localPosition = childTrans.localPosition;
                }
                childCount = horizontalPoleRoots[0].childCount;
                meshRenderer = horizontalPoleRoots[0].GetChild(0).GetComponent<MeshRenderer>();
                // Clones the first shelf's horizontal poles the same way.
                for(i=0; i <childCount; i++)
                {
                    childTrans = horizontalPoleRoots[0].GetChild(i);
                    Transform t_Children=Singleton<PoolsManager>.Instance.GetObjByInstantiate(
                        childTrans.name, childTrans, horizontalPoleRoot.transform);
                    Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(false, t_Children);
                    
                    //发生材质丢失问题，通过设置材质共享材质解决
                    if (meshRenderer!=null)
                    {
                        MeshRenderer meshRenderer2 = t_Children.GetComponent<MeshRenderer>();
                        if (meshRenderer2 != null && meshRenderer2.material != meshRenderer.sharedMaterial)
                        {
                            meshRenderer2.sharedMaterial = meshRenderer.sharedMaterial;
                        }
                    }
                    t_Children.localPosition = childTrans.localPosition;
                }
                childCount = connectHorizontalPoleRoots[0].childCount;
                meshRenderer = connectHorizontalPoleRoots[0].GetChild(0).GetComponent<MeshRenderer>();
                // Clones the first shelf's connecting poles the same way.
                for (i=0; (i <childCount); i++)
                {
                        childTrans = connectHorizontalPoleRoots[0].GetChild(i);
                        Transform t_Children=Singleton<PoolsManager>.Instance.GetObjByInstantiate(
                            childTrans.name, childTrans, horizontalConnectPoleRoot.transform);
                        Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(false, t_Children);
                        //发生材质丢失问题，通过设置材质共享材质解决
                        if (meshRenderer!=null)
                        {
                            MeshRenderer meshRenderer2 = t_Children.GetComponent<MeshRenderer>();
                            if (meshRenderer2 != null && meshRenderer2.material != meshRenderer.sharedMaterial)
                            {
                                meshRenderer2.sharedMaterial = meshRenderer.sharedMaterial;
                            }
                        }
                        
                        t_Children.localPosition = childTrans.localPosition;
                }
                
            }
            // Total shelves after the addition; all of them are recentred. For example, 2 + 1
            // shelves, 0.6 m deep with 0.2 m gaps, start at -0.8.
            t_needNum += gridTable.z;
            Vector3 axis = Vector3.zero;
            axis.x = -(t_needNum - 1) * 0.5f * (gridSize.y + _shelvesInterval);
            // Shelf roots are children 1..total, so the upper bound is raised by one.
            t_needNum++;
            for (num = 1; num < t_needNum; num++)
            {
                shelvesRoot.GetChild(num).localPosition = axis;
                // New roots are parented without resetting their local pose, so rotation is zeroed
                // here along with the position.
                shelvesRoot.GetChild(num).localRotation = Quaternion.identity;
                axis.x += gridSize.y + _shelvesInterval;
            }
        }
        
        /// <summary>
        /// 销毁货架
        /// </summary>
        /// <param name="t_destroyNum"></param>
        private void DestroyTheShelves(int t_destroyNum)
        {
            int i = 0;
            int nodeCount = verticalPoleRoots.Count;
            // gridTable.z is also the child index of the last shelf, because child 0 is the goods
            // root, so shelves are removed from the end.
            int curShelvesNum = gridTable.z;
            for (i = 0; i < t_destroyNum; i++)
            {
                nodeCount--;
                Transform t_shelvesTrans = shelvesRoot.GetChild(curShelvesNum);
                Transform parentPoleTrans = t_shelvesTrans.GetChild(0);
                for (int j = parentPoleTrans.childCount-1; j > -1; j--)
                {
                    Singleton<PoolsManager>.Instance.PushObj(parentPoleTrans.GetChild(j));
                }
                // List entries are removed from the tail in step with the shelf children.
                verticalPoleRoots.RemoveAt(nodeCount);
                parentPoleTrans = t_shelvesTrans.GetChild(1);
                for (int j = parentPoleTrans.childCount-1; j > -1; j--)
                {
                    Singleton<PoolsManager>.Instance.PushObj(parentPoleTrans.GetChild(j));
                }
                horizontalPoleRoots.RemoveAt(nodeCount);
                parentPoleTrans = t_shelvesTrans.GetChild(2);
                for (int j = parentPoleTrans.childCount-1; j > -1; j--)
                {
                    Singleton<PoolsManager>.Instance.PushObj(parentPoleTrans.GetChild(j));
                }
                connectHorizontalPoleRoots.RemoveAt(nodeCount);
                _shelvesColliderEvent.Call_ClearTheEventOfChildObj(t_shelvesTrans.gameObject);
                //修改父节点
                t_shelvesTrans.SetParent(null);
                UnityEngine.Object.Destroy(t_shelvesTrans.gameObject);
                curShelvesNum--;
            }

            // Remaining shelf count; the survivors are recentred with the same step formula used
            // when adding shelves.
            t_destroyNum=gridTable.z-t_destroyNum;
            float valueAxis = -(t_destroyNum - 1) * 0.5f * (gridSize.y + _shelvesInterval);
            Vector3 singleOffset = Vector3.zero;
            //获取根节点之下的每个货架根节点并更改货架间隔

            for (i = 0; i < t_destroyNum; i++)
            {
                singleOffset.x = valueAxis + i * (gridSize.y + _shelvesInterval);
                shelvesRoot.GetChild(1 + i).localPosition = singleOffset;
            }
        }
        #endregion
    }
}
