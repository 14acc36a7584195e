/*
 * Keeps the grid of a multi-layer shuttle warehouse in a Unity scene and coordinates inbound and
 * outbound goods tasks between lifts (TiShengjI components) and RGV shuttles (sxRgv). NewGridMap
 * builds one GridData array per layer with a one-cell border ring, groups layer-1 HuoJia cells
 * into areas and spawns shuttles; SetTiShengJi then places lifts and their side or transfer cells.
 * Inbound work goes CanGetGoods (reserve a slot) → PutGoods → TryDispatchInboundGoods, which
 * queues a lift task and a waiting shuttle task linked by callbacks; outbound work goes TakeGoods
 * → shuttle task → lift task → caller callback. The cell flags isGoods, isPreGoods, hasCar and
 * stateOwnerTaskId are shared by all of these and are paired with a lift ledger, a floor registry
 * and per-path snapshots so that a failed or cancelled task can be rolled back.
 * UpdateRuntimeState, when called repeatedly, retries pending inbound goods and rebuilds shuttle
 * occupancy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Unity.VisualScripting;
using UnityEngine;

public class GridMap
{
    /// <summary>
    /// Width and Height include the border ring: NewGridMap stores the requested size plus 2, so a
    /// 10×8 request gives Width 12, Height 10 and indices 0..11 and 0..9.
    /// </summary>
    public int Width;
    public int Height;
    /// <summary>
    /// Number of layers; nodesMap keys run from 1 to layer, and every per-layer loop in this class
    /// starts at 1.
    /// </summary>
    public int layer;
    private Transform parentTransform;
    private Transform carTransform;
    /// <summary>
    /// Counts interior non-track cells over all layers, because NewGridMap increments it inside its
    /// per-layer loop; a 3-layer map reports three times one layer's count.
    /// </summary>
    public int huoGeCount;
    /// <summary>
    /// Vertical offset of each layer in metres, indexed by layer - 1 and centred on zero; used for
    /// cell positions and by GetFloorHeight.
    /// </summary>
    public float[] YArray;
    /// <summary>
    /// Set by NewGridMap; TryPositionToRowCol refuses to convert positions until it is true.
    /// </summary>
    public bool isInit = false;
    private ECS.RgvShelves_DefComponent _shelvesComponent;
    /// <summary>
    /// Speeds are held in centimetres per second, so multiplying by 0.01 gives Unity units per
    /// second.
    /// </summary>
    private const float CmToUnityUnit = 0.01f;
    /// <summary>
    /// Lower bound on tween durations, so a zero-length move still gets a positive duration.
    /// </summary>
    private const float MinTweenDuration = 0.01f;
    /// <summary>
    /// Stage names kept in liftTaskLedger; a stage opened with TryAdd is closed with Complete using
    /// the same lift, executor, stage and path, so the same constant must be used at both ends.
    /// </summary>
    private const string LiftTaskStageInboundLift = "InboundLift";
    private const string LiftTaskStageInboundRgv = "InboundRgv";
    private const string LiftTaskStageInboundReady = "InboundReady";
    private const string LiftTaskStageInboundReservation = "InboundReservation";
    private const string LiftTaskStageOutboundRgv = "OutboundRgv";
    private const string LiftTaskStageOutboundLift = "OutboundLift";
    /// <summary>
    /// Reasons passed to TrackTaskGridState; only these two also assign the task's layer in
    /// floorTaskRegistry, which is the set of layers that TryGetTaskPosByAvailableLayer skips.
    /// </summary>
    private const string GridTaskStateInboundTarget = "InboundTargetPreGoods";
    private const string GridTaskStateOutboundSource = "OutboundSource";
    /// <summary>
    /// Reservations with an empty path name are dropped after this many real-time seconds by
    /// CleanupExpiredInboundReservations; those with a path name are dropped only once they become
    /// invalid.
    /// </summary>
    private const float InboundReservationTimeoutSeconds = 60f;
    /// <summary>
    /// Next Time.realtimeSinceStartup at which UpdateRuntimeState does work; it moves forward by
    /// RuntimeStateUpdateIntervalSeconds on each run.
    /// </summary>
    private float nextRuntimeStateUpdateTime;
    private const float RuntimeStateUpdateIntervalSeconds = 5f;
    /// <summary>
    /// Snapshot of one cell's flags taken the first time a task touches it, so
    /// RestoreTaskGridStateRecord can put the cell back if that task fails or is cancelled.
    /// </summary>
    private class GridTaskStateRecord
    {
        public long taskId;
        public int layer;
        public (int x, int y) pos;
        public bool isGoods;
        public bool isPreGoods;
        /// <summary>
        /// Owner id the cell had before this task claimed it; restoring writes it back, so
        /// ownership unwinds to the earlier task instead of to zero.
        /// </summary>
        public long originalOwnerTaskId;
        /// <summary>
        /// Tag naming why the cell was tracked; the restore logic handles "OutboundSource" and
        /// "InboundStartGoods" differently from the other tags.
        /// </summary>
        public string reason;
    }

    /// <summary>
    /// Goods are parented under this transform, and GetWorldPos turns local cell positions into
    /// world positions through it.
    /// </summary>
    public Transform GetGoodsTransform()
    {
        return parentTransform;
    }

    /// <summary>
    /// Straight-line distance between the two points divided by the configured car speed; see
    /// GetMoveDuration for the conversion.
    /// </summary>
    public float GetCarMoveDuration(Vector3 startPos, Vector3 endPos)
    {
        return GetMoveDuration(Vector3.Distance(startPos, endPos), CarSpeed);
    }

    /// <summary>
    /// Only the vertical gap counts for a lift move, so the lifting speed applies to |endY -
    /// startY|.
    /// </summary>
    public float GetLiftingMoveDuration(float startY, float endY)
    {
        return GetMoveDuration(Mathf.Abs(endY - startY), liftingSpeed);
    }

    /// <summary>
    /// Example: speed 150 cm/s gives 1.5 units/s, so a 3-unit move takes 2 s. A speed of 0 or less
    /// is clamped to 1 cm/s, and a distance of 0 returns MinTweenDuration (0.01 s).
    /// </summary>
    private float GetMoveDuration(float distance, int speed)
    {
        float moveSpeed = Mathf.Max(1, speed) * CmToUnityUnit;
        return Mathf.Max(distance / moveSpeed, MinTweenDuration);
    }

    /// <summary>
    /// Must run before any other member is used. It clears the previous shuttles and goods, then
    /// builds nodesMap with a padded size, fills the caller's maps array (0 for border, shelf and
    /// far-edge track cells, 2 for interior track cells, 3 for the component's lift poses), builds
    /// the areas and creates one shuttle per layer.
    /// </summary>
    public void NewGridMap(int width, int height, int layer, Transform ParentTransform, Transform carTransform,
        ECS.RgvShelves_DefComponent component, ref int[,] maps)
    {
        _shelvesComponent = component;
        // Speeds come from the component, so GetCarMoveDuration and GetLiftingMoveDuration use the
        // configured values from here on.
        CarSpeed = _shelvesComponent.carMaxSpeed.Value;
        liftingSpeed = _shelvesComponent.liftingSpeed.Value;
        
        this.carTransform = carTransform;
        ClearChildren(carTransform);
        parentTransform = ParentTransform;
        // ClearGoods and ClearCar run while the old nodesMap and rgvMap still exist, so old goods
        // and shuttles go back to the pool before the maps are rebuilt.
        ClearGoods();
        ClearCar();
        isInit = true;
        // nodesMap is emptied here and refilled one layer at a time below, so calling NewGridMap
        // again replaces the whole layout.
        nodesMap.Clear();
        huoGeCount = 0;
        Width = width + 2;
        Height = height + 2;
        this.layer = layer;
        Debug.Log("x:" + Width.ToString() + " y:" + Height.ToString());
        // The local width and height are padded as well so the arrays below match Width and
        // Height.
        width += 2;
        height += 2;
        // maps is passed by ref and replaced with a new array of the padded size; any array the
        // caller held before is not reused.
        maps = new int[width, height];
        // Layers are numbered from 1 to match the nodesMap keys and the layer value given to
        // GridData.
        for (int k = 1; k <= layer; k++)
        {
            GridData[,] grids = new GridData[width, height];
            float[] XArray = new float[width];
            float XInterval = 1.5f;  // 固定1.5米间距
            YArray = new float[layer]; 
            float YInterval = 1.9f;  // 固定1.9米间距

            // 初始化YArray
            if (layer % 2 == 0)
            {
                // Y轴偶数层
                int half = layer / 2;
                // Even layer count: offsets sit at ±(i + 0.5) × 1.9, e.g. 4 layers give [-2.85,
                // -0.95, 0.95, 2.85].
                for (int i = 0; i < half; i++)
                {
                    float y = (i + 0.5f) * YInterval;
                    YArray[half - 1 - i] = -y;
                    YArray[half + i] = y;
                }
            }
            else
            {
                // Y轴奇数层
                int mid = (layer - 1) / 2;
                // Odd layer count: the middle layer sits at 0, e.g. 3 layers give [-1.9, 0, 1.9].
                YArray[mid] = 0;
                for (int i = 1; i <= mid; i++)
                {
                    float y = i * YInterval;
                    YArray[mid - i] = -y;
                    YArray[mid + i] = y;
                }
            }
            
            // 初始化XArray
            if (width % 2 == 0)
            {
                // X轴偶数列
                int half = width / 2;
                // Columns use the same centring with 1.5 m spacing, e.g. a padded width of 6 gives
                // ±0.75, ±2.25 and ±3.75.
                for (int i = 0; i < half; i++)
                {
                    float x = (i + 0.5f) * XInterval;
                    XArray[half - 1 - i] = -x;
                    XArray[half + i] = x;
                }
            }
            else
            {
                // X轴奇数列
                int mid = (width - 1) / 2;
                // Odd padded width, e.g. 5 gives [-3, -1.5, 0, 1.5, 3].
                XArray[mid] = 0;
                for (int i = 1; i <= mid; i++)
                {
                    XArray[mid - i] = -i * 1.5f;
                    XArray[mid + i] = i * 1.5f;
                }
            }

            // 同理处理Z轴（假设高度为Y轴）
            float[] ZArray = new float[height];
            float ZInterval = 1.3f;  // 固定1.3米间距
            // Rows use 1.3 m spacing with the same even/odd centring, e.g. a padded height of 4
            // gives [-1.95, -0.65, 0.65, 1.95].
            if (height % 2 == 0)
            {
                // Z轴偶数行
                int half = height / 2;
                for (int i = 0; i < half; i++)
                {
                    float z = (i + 0.5f) * ZInterval;
                    ZArray[half - 1 - i] = -z;
                    ZArray[half + i] = z;
                }
            }
            else
            {
                // Z轴奇数行
                int mid = (height - 1) / 2;
                ZArray[mid] = 0;
                for (int i = 1; i <= mid; i++)
                {
                    ZArray[mid - i] = -i * 1.3f;
                    ZArray[mid + i] = i * 1.3f;
                }
            }
            //布局货位
            for (int row = 0; row < width; row++)
            {
                for (int col = 0; col < height; col++)
                {
                    // The first row and first column of the border become plain cells with map
                    // value 0 and no track or main-track flags.
                    if (col == 0 || row == 0)
                    {
                        maps[row, col] = 0;
                        // The row index goes to world Z through XArray and the column index to
                        // world X through ZArray; Y is the layer offset minus a fixed 0.36.
                        grids[row, col] = new GridData(row, col, new Vector3(ZArray[col], YArray[k - 1] - 0.36f, XArray[row]), k);
                    }
                    else
                    {
                        // The track checks work on interior coordinates, hence the -1 on the
                        // indices and the -2 on the sizes.
                        bool isMovePoint = ECS.RgvShelves_DefComponent.IsTrackOnTheShelves(col - 1, row - 1, height - 2, width - 2);
                        bool isMainTrack = ECS.RgvShelves_DefComponent.IsVerticalMainTrackOnTheShelves(col - 1, height - 2);
                        // Non-track cells are counted in huoGeCount and written as 0.
                        if (!isMovePoint)
                        {
                            huoGeCount++;
                            maps[row, col] = 0;
                        }
                        else
                        {
                            // Track cells on the last row or column (the far side of the border
                            // ring) are written as 0; every other track cell is 2.
                            if (row == width - 1 || col == height - 1)
                            {
                                maps[row, col] = 0;
                            }
                            else
                            {
                                maps[row, col] = 2;
                            }
                        }
                        // Only cells on the far border row or column get isWalkable true.
                        bool isWalkable = row == width - 1 || col == height - 1 ? true : false;
                        grids[row, col] = new GridData(row,col,new Vector3(ZArray[col], YArray[k - 1] - 0.36f, XArray[row]), 
                            k,
                            isMovePoint, // 是否可通行
                            isWalkable, isMainTrack: isMainTrack);
                    }
                }
            }
            nodesMap.Add(k,grids);
        }

        // Lift poses are written as maps[y, x], so a pose's y picks the first index; this runs
        // after all layers so these values win over 0 or 2.
        foreach (var item in _shelvesComponent.liftingPoses)
        {
            maps[item.y, item.x] = 3;
        }
        
        // Areas come from layer 1 only and are reused for every layer; CreateCar relies on them,
        // placing its shuttles on area start cells.
        CreateAreaData();
        CreateCar(1);
    }

    /// <summary>
    /// Number of areas found by CreateAreaData, which is also the most shuttles CreateCar can put
    /// on one layer.
    /// </summary>
    public int GetMaxCarCount()
    {
        return mAreaMap.Values.Count;
    }
    
    /// <summary>
    /// Groups layer-1 HuoJia cells into areas keyed by their first cell, scanning x from 2 and y
    /// from 1 inside the border. From each start cell it takes up to a 6×6 block, cutting each x
    /// column short at the first non-HuoJia cell; the area's extents are the counts of distinct x
    /// and y values, and the side flags record whether the cell just before or just after its y
    /// range is GuiDao.
    /// </summary>
    private void CreateAreaData()
    {
        mAreaDataMap.Clear();
        mAreaMap.Clear();
        GridData[,] grids = nodesMap[1];
        int i = 2;
        while (i < Width - 2)
        {
            int columnCount = 0; 
            int j = 1;
            while (j < Height - 1)
            {
                if (grids[i, j].type == GridType.HuoJia)
                {
                    var validCoords = new List<(int x, int y)>();
                    // The break only ends the dy loop, so a short column does not stop later
                    // columns; e.g. if column i has 6 HuoJia cells and column i+1 has 4,
                    // validCoords holds 10 cells with xValue 2 and yValue 6.
                    for (int dx = 0; dx < 6; dx++) 
                    {
                        for (int dy = 0; dy < 6; dy++) 
                        {
                            int newX = i + dx;
                            int newY = j + dy;
                            // Bounds stop the block at the border ring: x stays below Width - 2
                            // and y below Height - 1.
                            if (newX < 2 || newX >= Width - 2 || newY < 1 || newY >= Height - 1)
                            {
                                break;
                            }
                            if (grids[newX, newY].type != GridType.HuoJia)
                            {
                                break; 
                            }
                            validCoords.Add((newX, newY));
                            columnCount++;
                        }
                    }
                    var uniqueX = new HashSet<int>();
                    var uniqueY = new HashSet<int>();
                    foreach (var coord in validCoords)
                    {
                        uniqueX.Add(coord.x);
                        uniqueY.Add(coord.y);
                    }
                    AreaData 数据 = new AreaData();
                    数据.startPoint = (i, j);
                    数据.xValue = uniqueX.Count;
                    数据.yValue = uniqueY.Count;
                    if (j - 1 >= 0)
                    {
                        // leftGuiDao is true when the cell just before the area's first y is
                        // GuiDao.
                        数据.leftGuiDao = grids[i, j - 1].type == GridType.GuiDao;
                    }
                    else
                    {
                        数据.rightGuiDao = true;
                    }

                    if (j + 数据.yValue < Height)
                    {
                        // rightGuiDao checks the cell just past the area's last y, e.g. start y 3
                        // with yValue 4 checks y 7.
                        数据.rightGuiDao = grids[i, j + 数据.yValue].type == GridType.GuiDao;
                    }
                    else
                    {
                        数据.leftGuiDao = true;
                    }
                    
                    DicExtends.Set(mAreaMap,(i, j), 数据, false);
                    DicExtends.Set(mAreaDataMap,(i, j), validCoords, false);
                    // Skip past the area's y span so none of its cells starts another area on this
                    // row.
                    j += uniqueY.Count;
                }
                else
                {
                    j++; 
                }
            }
        
            // 判断是否跳过数据检查
            if (columnCount == 0)
            {
                // columnCount sums cells over the whole y pass; once any area was found the scan
                // jumps 6 x values ahead, the block depth, so rows already covered by those areas
                // are not started again.
                i++; // 无数据则单步前进
            }
            else
            {
                i += 6; // 有数据则跳6步（直接定位下一列）
            }
        }
    }

    /// <summary>
    /// Returns null silently for a layer that is not in nodesMap; for an x or y outside the array
    /// the index exception is caught, logged, and null returned, so callers test for null rather
    /// than bounds.
    /// </summary>
    public GridData GetGridData(int x, int y, int layer)
    {
        GridData grid;
        if (nodesMap.ContainsKey(layer))
        {
            var node = nodesMap[layer];
            try
            {
                grid = node[x, y];
            }
            catch
            {
                Debug.LogError("can not find grid data,x:" + x.ToString() + " y:" + y.ToString() + " layer:" + layer.ToString());
                grid = null;
            }
        }
        else
        {
            return null;
        }
        
        return grid;
    }
    
    /// <summary>
    /// 清除预约的提生机任务
    /// </summary>
    public void ClearTiShengJi()
    {
        // Order matters: reservations are released while floorTaskRegistry still holds them, which
        // clears isPreGoods on their reserved cells, and only then is the registry cleared. The
        // ledger is left empty, so lifts must be registered again through SetTiShengJi.
        runtimeState.Clear(null);
        ClearAllInboundReservations("ClearTiShengJi");
        tiShenjiMap.Clear();
        liftTaskLedger.Clear();
        gridTaskStateRecordsMap.Clear();
        pendingExternalInboundReadyLiftSet.Clear();
        inboundEntryFailureLogKeys.Clear();
        unreachableInboundTargets.Clear();
        floorTaskRegistry.Clear();
        // On every layer each lift cell reverts to HuoJia on the outer ring and to GuiDao inside,
        // and all transfer flags are cleared; LianShiJi cells are only made on layer 1, so only
        // layer 1 is checked for them.
        for (int i = 1; i <= layer; i++)
        {
            var node = nodesMap[i];
            for (int x = 0; x < Width; x++)
            {
                for (int y = 0; y < Height; y++)
                {
                    var grid = node[x, y];
                    grid.isTiShengJiTransfer = false;
                    if (grid.type == GridType.TiShengJi)
                    {
                        grid.tiShengjI = null;
                        grid.type = (IsOuterRing(x, y) ? GridType.HuoJia : GridType.GuiDao);
                    }
                    if (i == 1 && grid.type == GridType.LianShiJi)
                    {
                        grid.type = GridType.GuiDao;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 设置提升机
    /// </summary>
    /// <param name="lie"></param>
    /// <param name="hang"></param>
    /// <param name="tiShengJi"></param>
    public void SetTiShengJi(int lie, int hang, Transform tiShengJi)
    {
        // An existing TiShengjI component is reused, otherwise one is added; the same instance is
        // then set on the lift cell of every layer.
        var tiShengComponent = tiShengJi.GetComponent<TiShengjI>();
        if (tiShengComponent == null)
        {
            tiShengComponent = tiShengJi.gameObject.AddComponent<TiShengjI>();
        }
        for (int i = 1; i <= layer; i++)
        {
            var grid = nodesMap[i];
            grid[lie, hang].type = GridType.TiShengJi;
            grid[lie, hang].tiShengjI = tiShengComponent;
        }
        // Side cells change only on layer 1 for embedded lifts: up to two cells on each side along
        // y become LianShiJi (SetLianShiJi skips cells outside the map and lift cells). An
        // external lift instead flags its inward neighbour as a transfer cell on every layer.
        var node = nodesMap[1];
        if (IsEmbeddedTiShengJi((lie, hang)))
        {
            // 内嵌提升机：两侧各两格设为链式机位。
            SetLianShiJi(node, lie, hang - 1);
            SetLianShiJi(node, lie, hang - 2);
            SetLianShiJi(node, lie, hang + 1);
            SetLianShiJi(node, lie, hang + 2);
        }
        else if (TryGetExternalTiShengJiDirection((lie, hang), out var dir))
        {
            // 外接提升机：按朝向面对的工作台侧作为单个转板口。
            SetTiShengJiTransfer(lie + dir.x, hang + dir.y);
        }
        tiShengComponent.SetTiShengJiType(IsEmbeddedTiShengJi((lie, hang)) ? TiShengJiType.Embedded : TiShengJiType.External);
        tiShengComponent.SetGridMap(this);
        // Entering the lift in tiShenjiMap and the ledger is what lets GetTiShengJi,
        // TryGetTiShengJiByPoint and the ledger checks find it later.
        DicExtends.Set(tiShenjiMap,(lie, hang), tiShengComponent, false);
        liftTaskLedger.RegisterLift((lie, hang));
        Debug.Log("[SXRGV][LiftRegister] grid:" + (lie, hang).ToString() +
                  " embedded:" + IsEmbeddedTiShengJi((lie, hang)).ToString() +
                  " map:" + Width.ToString() + "x" + Height.ToString() +
                  " left:" + DebugGridData(1, (lie, hang - 1)) +
                  " right:" + DebugGridData(1, (lie, hang + 1)));
    }

    /// <summary>
    /// True for any cell of the border ring, i.e. index 0 or the last index on either axis.
    /// </summary>
    private bool IsOuterRing(int x, int y)
    {
        return x == 0 || y == 0 || x == Width - 1 || y == Height - 1;
    }

    private void SetTiShengJiTransfer(int x, int y)
    {
        if (!IsInMap(x, y))
        {
            return;
        }

        for (int i = 1; i <= layer; i++)
        {
            nodesMap[i][x, y].isTiShengJiTransfer = true;
        }
    }

    /// <summary>
    /// Marks one layer-1 cell as LianShiJi; out-of-map positions are ignored and a cell that
    /// already holds a lift keeps its type, so two nearby lifts do not overwrite each other.
    /// </summary>
    private void SetLianShiJi(GridData[,] node, int x, int y)
    {
        if (x < 0 || x >= Width || y < 0 || y >= Height)
        {
            return;
        }
        if (node[x, y].type == GridType.TiShengJi)
        {
            return;
        }
        node[x, y].type = GridType.LianShiJi;
    }

    /// <summary>
    /// Embedded means strictly inside the border ring; e.g. in a 12×10 map (5,0) is external and
    /// (5,1) is embedded.
    /// </summary>
    private bool IsEmbeddedTiShengJi((int x, int y) tiShengJi)
    {
        return tiShengJi.x > 0 && tiShengJi.x < Width - 1 && tiShengJi.y > 0 && tiShengJi.y < Height - 1;
    }

    /// <summary>
    /// Returns the unit step from an external lift into the map. The checks run x == 0, x == Width
    /// - 1, y == 0, y == Height - 1 in that order, so a corner such as (0,0) gets (1,0); interior
    /// positions return false with (0,0).
    /// </summary>
    private bool TryGetExternalTiShengJiDirection((int x, int y) tiShengJi, out (int x, int y) dir)
    {
        dir = (0, 0);
        if (tiShengJi.x == 0)
        {
            dir = (1, 0);
            return true;
        }
        if (tiShengJi.x == Width - 1)
        {
            dir = (-1, 0);
            return true;
        }
        if (tiShengJi.y == 0)
        {
            dir = (0, 1);
            return true;
        }
        if (tiShengJi.y == Height - 1)
        {
            dir = (0, -1);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 统一处理出库逻辑传入点与内部转板口的一致性。
    /// </summary>
    private bool TryResolveOutboundTargetPos((int x, int y) tiShengJi, (int x, int y) requestedTargetPos, out (int x, int y) resolvedTargetPos)
    {
        // Fails only for an unregistered lift or an embedded lift with no usable side cell;
        // otherwise resolvedTargetPos is always set.
        resolvedTargetPos = (-1, -1);
        if (!tiShenjiMap.ContainsKey(tiShengJi))
        {
            return false;
        }

        // Embedded lifts always exit on the layer-1 side cell facing the requested point; e.g.
        // lift (4,7) with requested (4,9) resolves to (4,8), and with (4,3) to (4,6).
        if (IsEmbeddedTiShengJi(tiShengJi))
        {
            if (!TryGetTiShengJiTransferPos(tiShengJi, requestedTargetPos, 1, out resolvedTargetPos))
            {
                return false;
            }
            if (!IsSameGridPos(requestedTargetPos, resolvedTargetPos))
            {
                Debug.Log("[SXRGV][OutboundTarget] 内嵌提升机出口点归一到相邻链式机 lift:" + tiShengJi +
                          " requested:" + requestedTargetPos + " resolved:" + resolvedTargetPos);
            }
            return true;
        }

        // For an external lift the requested point is kept only if TryGetTiShengJiByPoint maps it
        // back to this same lift; anything else is replaced by the lift cell itself.
        if (IsInMap(requestedTargetPos.x, requestedTargetPos.y) &&
            TryGetTiShengJiByPoint(requestedTargetPos, out var inputTishengji) &&
            IsSameGridPos(inputTishengji, tiShengJi))
        {
            resolvedTargetPos = requestedTargetPos;
            return true;
        }

        resolvedTargetPos = tiShengJi;
        Debug.LogWarning("[SXRGV][OutboundTarget] 修正外接提升机出口点 lift:" + tiShengJi +
                         " requested:" + requestedTargetPos + " resolved:" + resolvedTargetPos);
        return true;
    }

    private bool IsInMap(int x, int y)
    {
        return x >= 0 && x < Width && y >= 0 && y < Height;
    }

    /// <summary>
    /// Picks the +y neighbour when comparePos lies at a greater y, otherwise the -y neighbour, so
    /// an equal y chooses the -y side.
    /// </summary>
    private (int x, int y) GetEmbeddedTiShengJiSidePos((int x, int y) tiShengJi, (int x, int y) comparePos)
    {
        if (comparePos.y > tiShengJi.y)
        {
            return (tiShengJi.x, tiShengJi.y + 1);
        }
        return (tiShengJi.x, tiShengJi.y - 1);
    }

    /// <summary>
    /// Finds the cell where goods pass between lift and shuttle: the side cell facing comparePos
    /// for embedded lifts, the inward neighbour for external lifts. It fails when that cell is
    /// outside the map, missing on targetLayer, a lift or HuoJia. For external lifts it also sets
    /// isTiShengJiTransfer on that layer's cell as a side effect.
    /// </summary>
    private bool TryGetTiShengJiTransferPos((int x, int y) tiShengJi, (int x, int y) comparePos, int targetLayer, out (int x, int y) transferPos)
    {
        transferPos = (-1, -1);
        bool isEmbedded = IsEmbeddedTiShengJi(tiShengJi);
        if (isEmbedded)
        {
            transferPos = GetEmbeddedTiShengJiSidePos(tiShengJi, comparePos);
        }
        else if (TryGetExternalTiShengJiDirection(tiShengJi, out var dir))
        {
            transferPos = (tiShengJi.x + dir.x, tiShengJi.y + dir.y);
        }
        else
        {
            return false;
        }

        if (!IsInMap(transferPos.x, transferPos.y))
        {
            transferPos = (-1, -1);
            return false;
        }
        var transferGrid = GetGridData(transferPos.x, transferPos.y, targetLayer);
        if (transferGrid == null || transferGrid.type == GridType.TiShengJi || transferGrid.type == GridType.HuoJia)
        {
            return false;
        }

        // 内嵌提升机同一测试序列中入库/出库可能分别选择左右侧，因此不能作为全程单向固定点。
        if (!isEmbedded)
        {
            transferGrid.isTiShengJiTransfer = true;
        }
        return true;
    }

    /// <summary>
    /// External lifts have one fixed transfer cell: it is returned when the shuttle can reach it,
    /// and also when waitWhenBlocked is set, so the caller commits to it and the shuttle retries
    /// later. Embedded lifts try the side facing sideReferencePos, then the opposite side if
    /// allowOppositeSide, then the preferred side again if waitWhenBlocked; otherwise (-1,-1) and
    /// false.
    /// </summary>
    private bool TryGetReachableTiShengJiTransferPos((int x, int y) tiShengJi, (int x, int y) sideReferencePos, (int x, int y) routeFromPos, int targetLayer, sxRgv rgv, GameObject rgvGoods, bool allowOppositeSide, bool waitWhenBlocked, out (int x, int y) transferPos)
    {
        transferPos = (-1, -1);
        if (!IsEmbeddedTiShengJi(tiShengJi))
        {
            if (!TryGetTiShengJiTransferPos(tiShengJi, sideReferencePos, targetLayer, out transferPos))
            {
                return false;
            }
            if (CanRgvReachTransferPos(targetLayer, routeFromPos, transferPos, rgv, rgvGoods))
            {
                return true;
            }
            if (waitWhenBlocked)
            {
                Debug.LogWarning("[SXRGV][TransferPos] 入库锁定外接提升机固定交接点，当前不可达时交由RGV重试 lift:" + tiShengJi +
                                 " layer:" + targetLayer + " sideReference:" + sideReferencePos +
                                 " routeFrom:" + routeFromPos + " required:" + transferPos);
                return true;
            }
            Debug.LogWarning("[SXRGV][TransferPos] 外接提升机交接点不可达 lift:" + tiShengJi +
                             " layer:" + targetLayer + " sideReference:" + sideReferencePos +
                             " routeFrom:" + routeFromPos + " transfer:" + transferPos);
            transferPos = (-1, -1);
            return false;
        }

        var preferredPos = GetEmbeddedTiShengJiSidePos(tiShengJi, sideReferencePos);
        // otherPos mirrors preferredPos across the lift along y, e.g. lift (4,7) with preferred
        // (4,6) gives (4,8).
        var otherPos = preferredPos.y < tiShengJi.y ? (tiShengJi.x, tiShengJi.y + 1) : (tiShengJi.x, tiShengJi.y - 1);
        if (CanRgvReachTransferPos(targetLayer, routeFromPos, preferredPos, rgv, rgvGoods))
        {
            transferPos = preferredPos;
            return true;
        }
        if (allowOppositeSide && CanRgvReachTransferPos(targetLayer, routeFromPos, otherPos, rgv, rgvGoods))
        {
            transferPos = otherPos;
            Debug.Log("[SXRGV][TransferPos] 内嵌提升机首选交接点不可达，切换到另一侧 lift:" + tiShengJi +
                      " layer:" + targetLayer + " sideReference:" + sideReferencePos +
                      " routeFrom:" + routeFromPos + " preferred:" + preferredPos + " selected:" + transferPos);
            return true;
        }
        if (waitWhenBlocked)
        {
            transferPos = preferredPos;
            Debug.LogWarning("[SXRGV][TransferPos] 内嵌提升机当前无可达交接侧，锁定首选侧并等待重试 lift:" + tiShengJi +
                             " layer:" + targetLayer + " sideReference:" + sideReferencePos +
                             " routeFrom:" + routeFromPos + " required:" + preferredPos + " other:" + otherPos);
            return true;
        }
        Debug.LogError("[SXRGV][TransferPos] 内嵌提升机两侧交接点都不可达 lift:" + tiShengJi +
                       " layer:" + targetLayer + " sideReference:" + sideReferencePos +
                       " routeFrom:" + routeFromPos + " preferred:" + preferredPos + " other:" + otherPos);
        return false;
    }

    /// <summary>
    /// Tells whether AStarPathfinding finds a path from fromPos to transferPos as if rgv stood at
    /// fromPos carrying rgvGoods. It moves the rgv's hasCar mark to fromPos, clears the goods flags
    /// there and swaps rgv.goods for the search, and the finally block restores all of them even if
    /// FindPath throws. With rgv null only bounds, layer and cell type are checked.
    /// </summary>
    private bool CanRgvReachTransferPos(int targetLayer, (int x, int y) fromPos, (int x, int y) transferPos, sxRgv rgv, GameObject rgvGoods)
    {
        if (!IsInMap(fromPos.x, fromPos.y) || !IsInMap(transferPos.x, transferPos.y))
        {
            return false;
        }
        if (!nodesMap.ContainsKey(targetLayer))
        {
            return false;
        }

        var node = nodesMap[targetLayer];
        var fromGrid = node[fromPos.x, fromPos.y];
        var transferGrid = node[transferPos.x, transferPos.y];
        // The target may be a lift's transfer cell or a storage slot (a shelf cell) that goods are
        // carried to; only a lift cell itself is never driven into.
        if (transferGrid == null || transferGrid.type == GridType.TiShengJi)
        {
            return false;
        }
        if (rgv == null)
        {
            return true;
        }

        // Originals are saved before any change so the finally block can put each back; when
        // fromPos is the rgv's own cell both saved hasCar values match and the cell ends as it
        // started.
        GameObject oldGoods = rgv.goods;
        bool fromHadCar = fromGrid.hasCar;
        bool fromWasGoods = fromGrid.isGoods;
        bool fromWasPreGoods = fromGrid.isPreGoods;
        GridData rgvGrid = null;
        bool rgvHadCar = false;
        var rgvPos = rgv.GetPos();
        if (IsInMap(rgvPos.x, rgvPos.y))
        {
            rgvGrid = node[rgvPos.x, rgvPos.y];
            rgvHadCar = rgvGrid.hasCar;
        }

        try
        {
            rgv.goods = rgvGoods;
            if (rgvGrid != null)
            {
                // The rgv's current cell loses its car mark and fromPos gains one, so the search
                // sees the car at fromPos only.
                rgvGrid.hasCar = false;
            }
            fromGrid.hasCar = true;
            fromGrid.isGoods = false;
            fromGrid.isPreGoods = false;
            return AStarPathfinding.FindPath(this, fromGrid, transferGrid, rgv, targetLayer) != null;
        }
        finally
        {
            rgv.goods = oldGoods;
            fromGrid.hasCar = fromHadCar;
            fromGrid.isGoods = fromWasGoods;
            fromGrid.isPreGoods = fromWasPreGoods;
            if (rgvGrid != null)
            {
                rgvGrid.hasCar = rgvHadCar;
            }
        }
    }

    /// <summary>
    /// 使用载货路由约束，而不是只判断静态格子是否可通过。
    /// </summary>
    public bool CanRgvCarryGoods(int targetLayer, (int x, int y) fromPos, (int x, int y) targetPos, sxRgv rgv, GameObject rgvGoods)
    {
        // Same simulated check as CanRgvReachTransferPos, open to other classes; the target may be
        // a storage slot as well as a transfer cell.
        return CanRgvReachTransferPos(targetLayer, fromPos, targetPos, rgv, rgvGoods);
    }

    /// <summary>
    /// 载货路由失败后会把任务临时置空，这里用车辆登记重建本层车位，避免车辆继续按不存在路线发车。
    /// </summary>
    public void ReconcileRgvOccupancy(int targetLayer)
    {
        // Wipes every hasCar mark on the layer, then marks only the cells where a registered rgv
        // is now, so marks left behind by aborted routes disappear. Example: 3 marks before and 2
        // rgvs inside the map give staleMarks 1; rgvs whose position is outside the array are
        // skipped.
        if (!nodesMap.TryGetValue(targetLayer, out var node))
        {
            return;
        }

        int previousMarks = 0;
        for (int x = 0; x < node.GetLength(0); x++)
        {
            for (int y = 0; y < node.GetLength(1); y++)
            {
                if (node[x, y].hasCar)
                {
                    previousMarks++;
                }
                node[x, y].hasCar = false;
            }
        }

        if (!rgvMap.TryGetValue(targetLayer, out var rgvs))
        {
            Debug.LogWarning("[SXRGV][GridState][RgvOccupancyRebuilt] layer:" + targetLayer +
                             " previousMarks:" + previousMarks + " assignedCars:0 reason:no-rgv-list");
            return;
        }

        int assignedCars = 0;
        foreach (var rgv in rgvs)
        {
            if (rgv == null)
            {
                continue;
            }
            var pos = rgv.GetPos();
            if (pos.x >= 0 && pos.x < node.GetLength(0) && pos.y >= 0 && pos.y < node.GetLength(1))
            {
                node[pos.x, pos.y].hasCar = true;
                assignedCars++;
            }
        }
        Debug.Log("[SXRGV][GridState][RgvOccupancyRebuilt] layer:" + targetLayer +
                  " previousMarks:" + previousMarks + " assignedCars:" + assignedCars +
                  " staleMarks:" + Mathf.Max(0, previousMarks - assignedCars));
    }

    /// <summary>
    /// A transfer cell is usable only if it is in the map, is neither a lift nor HuoJia, and has no
    /// goods or pre-reservation.
    /// </summary>
    private bool CanUseTransferPos(GridData[,] node, (int x, int y) pos)
    {
        if (!IsInMap(pos.x, pos.y))
        {
            return false;
        }
        var grid = node[pos.x, pos.y];
        return grid.type != GridType.TiShengJi && grid.type != GridType.HuoJia && !grid.isGoods && !grid.isPreGoods;
    }

    /// <summary>
    /// The key is fixed per lift, so Reserve, Consume and Release all name the same ledger entry
    /// without storing it.
    /// </summary>
    private string GetInboundReservationPathName((int x, int y) tiShengJi)
    {
        return "SXRGV_InboundReservation_" + tiShengJi.x + "_" + tiShengJi.y;
    }

    /// <summary>
    /// A reservation stays valid while its layer exists, its goods cell is in the map and that cell
    /// is still pre-reserved without goods; once goods arrive or the pre-mark is cleared elsewhere
    /// it is treated as stale.
    /// </summary>
    private bool IsInboundReservationValid(SxInboundReservation reservation)
    {
        if (reservation == null || reservation.targetLayer < 1 || reservation.targetLayer > layer ||
            !IsInMap(reservation.goodsPos.x, reservation.goodsPos.y))
        {
            return false;
        }
        var grid = GetGridData(reservation.goodsPos.x, reservation.goodsPos.y, reservation.targetLayer);
        return grid != null && !grid.isGoods && grid.isPreGoods;
    }

    /// <summary>
    /// Releases reservations that are invalid, or that have no path name and are at least 60 s old;
    /// e.g. one made at 100 s with an empty path is released by a call at 160 s.
    /// </summary>
    private void CleanupExpiredInboundReservations()
    {
        if (floorTaskRegistry.InboundReservationCount == 0)
        {
            return;
        }
        float now = Time.realtimeSinceStartup;
        foreach (var tiShengJi in floorTaskRegistry.GetInboundLiftPositions())
        {
            if (!floorTaskRegistry.TryGetInboundReservation(tiShengJi, out var reservation))
            {
                continue;
            }
            if (!IsInboundReservationValid(reservation) ||
                (string.IsNullOrEmpty(reservation.pathName) && now - reservation.reservedAt >= InboundReservationTimeoutSeconds))
            {
                ReleaseInboundReservation(tiShengJi, "ExpiredOrInvalid");
            }
        }
    }

    /// <summary>
    /// Cleans up first, then returns the lift's reservation only if its entry cell matches and
    /// pathName is empty or equal; an invalid one found here is released and false returned.
    /// </summary>
    private bool TryGetInboundReservation((int x, int y) tiShengJi, (int x, int y) entryPos, string pathName, out SxInboundReservation reservation)
    {
        reservation = null;
        CleanupExpiredInboundReservations();
        if (!floorTaskRegistry.TryGetInboundReservation(tiShengJi, out var existing))
        {
            return false;
        }
        if (!IsInboundReservationValid(existing))
        {
            ReleaseInboundReservation(tiShengJi, "Invalid");
            return false;
        }
        if (!IsSameGridPos(existing.entryPos, entryPos) ||
            (!string.IsNullOrEmpty(pathName) && existing.pathName != pathName))
        {
            return false;
        }
        reservation = existing;
        return true;
    }

    /// <summary>
    /// Reuses a matching reservation if one exists. Otherwise it needs an idle-quiet ledger for
    /// embedded lifts, no other reservation on the lift, and a free preview slot from the same
    /// selection that dispatch uses; it then opens the reservation ledger stage, pre-marks the slot
    /// and stores the reservation.
    /// </summary>
    private bool TryReserveInboundSlot((int x, int y) tiShengJi, (int x, int y) entryPos, string pathName, out SxInboundReservation reservation)
    {
        reservation = null;
        if (TryGetInboundReservation(tiShengJi, entryPos, pathName, out reservation))
        {
            return true;
        }
        // Embedded lifts only accept a new reservation when the ledger reports them idle-quiet,
        // and each lift holds at most one reservation.
        if (IsEmbeddedTiShengJi(tiShengJi) && !liftTaskLedger.IsIdleQuiet(tiShengJi))
        {
            return false;
        }
        if (floorTaskRegistry.HasInboundReservation(tiShengJi))
        {
            return false;
        }
        if (!TryGetNextTaskPos(tiShengJi, true, out int previewLayer, out var previewAreaPos, out var previewGoodsPos))
        {
            return false;
        }
        var previewGrid = GetGridData(previewGoodsPos.x, previewGoodsPos.y, previewLayer);
        if (previewGrid == null || previewGrid.isGoods || previewGrid.isPreGoods)
        {
            return false;
        }

        // Ledger entry first, then the pre-mark, then the registry; if the registry rejects the
        // reservation, the pre-mark and the ledger stage are undone.
        var pathKey = GetInboundReservationPathName(tiShengJi);
        if (!liftTaskLedger.TryAdd(tiShengJi, TiShengJiTaskDirection.Inbound, TiShengJiTaskExecutor.TiShengJi,
                LiftTaskStageInboundReservation, pathKey, true))
        {
            return false;
        }
        previewGrid.isPreGoods = true;
        reservation = new SxInboundReservation
        {
            pathName = pathName,
            entryPos = entryPos,
            targetLayer = previewLayer,
            areaPos = previewAreaPos,
            goodsPos = previewGoodsPos,
            reservedAt = Time.realtimeSinceStartup
        };
        if (!floorTaskRegistry.TryAddInboundReservation(tiShengJi, reservation))
        {
            previewGrid.isPreGoods = false;
            liftTaskLedger.Complete(tiShengJi, TiShengJiTaskExecutor.TiShengJi,
                LiftTaskStageInboundReservation, pathKey);
            reservation = null;
            return false;
        }

        Debug.Log("[SXRGV][InboundReservation] Reserve lift:" + tiShengJi + " entry:" + entryPos +
                  " path:" + pathName + " layer:" + previewLayer + " area:" + previewAreaPos +
                  " goods:" + previewGoodsPos);
        return true;
    }

    /// <summary>
    /// Removes the reservation and closes its ledger stage but leaves isPreGoods on the goods cell,
    /// because TryDispatchInboundGoods takes that cell over as its target.
    /// </summary>
    private bool TryConsumeInboundReservation((int x, int y) tiShengJi, string pathName, out SxInboundReservation reservation)
    {
        reservation = null;
        if (!floorTaskRegistry.TryGetInboundReservation(tiShengJi, out var existing))
        {
            return false;
        }
        if (!IsInboundReservationValid(existing))
        {
            ReleaseInboundReservation(tiShengJi, "ConsumeInvalid");
            return false;
        }
        if (!string.IsNullOrEmpty(pathName) && existing.pathName != pathName)
        {
            return false;
        }
        if (!floorTaskRegistry.TryRemoveInboundReservation(tiShengJi, out _))
        {
            return false;
        }
        liftTaskLedger.Complete(tiShengJi, TiShengJiTaskExecutor.TiShengJi,
            LiftTaskStageInboundReservation, GetInboundReservationPathName(tiShengJi));
        reservation = existing;
        Debug.Log("[SXRGV][InboundReservation] Consume lift:" + tiShengJi + " entry:" + reservation.entryPos +
                  " path:" + reservation.pathName + " goods:" + reservation.goodsPos);
        return true;
    }

    /// <summary>
    /// Unlike consuming, releasing clears isPreGoods on the reserved cell unless goods have already
    /// arrived there, then closes the reservation ledger stage.
    /// </summary>
    private void ReleaseInboundReservation((int x, int y) tiShengJi, string reason)
    {
        if (!floorTaskRegistry.TryRemoveInboundReservation(tiShengJi, out var reservation))
        {
            return;
        }
        var grid = GetGridData(reservation.goodsPos.x, reservation.goodsPos.y, reservation.targetLayer);
        if (grid != null && !grid.isGoods)
        {
            grid.isPreGoods = false;
        }
        liftTaskLedger.Complete(tiShengJi, TiShengJiTaskExecutor.TiShengJi,
            LiftTaskStageInboundReservation, GetInboundReservationPathName(tiShengJi));
        Debug.Log("[SXRGV][InboundReservation] Release lift:" + tiShengJi + " goods:" + reservation.goodsPos + " reason:" + reason);
    }

    private void ClearAllInboundReservations(string reason)
    {
        foreach (var tiShengJi in floorTaskRegistry.GetInboundLiftPositions())
        {
            ReleaseInboundReservation(tiShengJi, reason);
        }
    }

    private void ReleaseInboundReservationsByPath(string pathName, string reason)
    {
        foreach (var tiShengJi in floorTaskRegistry.GetInboundLiftPositionsByPath(pathName))
        {
            ReleaseInboundReservation(tiShengJi, reason);
        }
    }

    /// <summary>
    /// Returns true only when the external lift is idle at floor 1. Otherwise it queues, once, a
    /// move-only task to floor 1 under a per-lift path name and returns false; further calls keep
    /// returning false while that task is queued. If the pending mark remains but the task is gone,
    /// mark and ledger stage are cleared and a new task is queued.
    /// </summary>
    private bool EnsureExternalTiShengJiReadyForInbound((int x, int y) tiShengJi, (int x, int y) transferPos)
    {
        var tiShengJiComponent = GetTiShengJi(tiShengJi.x, tiShengJi.y);
        if (tiShengJiComponent == null)
        {
            return false;
        }

        var pathName = GetExternalInboundReadyPathName(tiShengJi);
        if (tiShengJiComponent.IsIdleAtFloor(1))
        {
            ClearExternalInboundReadyTask(tiShengJi, pathName);
            return true;
        }

        if (pendingExternalInboundReadyLiftSet.Contains(tiShengJi))
        {
            bool hasActiveReadyTask = tiShengJiComponent.tiShengJiTasks.Exists(task => task.t_PathName == pathName);
            if (hasActiveReadyTask)
            {
                return false;
            }
            ClearExternalInboundReadyTask(tiShengJi, pathName);
        }

        if (!liftTaskLedger.TryAdd(tiShengJi, TiShengJiTaskDirection.Inbound, TiShengJiTaskExecutor.TiShengJi,
                LiftTaskStageInboundReady, pathName, true))
        {
            return false;
        }
        pendingExternalInboundReadyLiftSet.Add(tiShengJi);
        // The task's endFunction clears the pending mark and ledger stage, so the next call finds
        // the lift idle at floor 1 and returns true.
        TiShengJiTask readyTask = new TiShengJiTask
        {
            isOnlyMoveStart = true,
            startFloorHeight = 1,
            endFloorHeight = 1,
            takeGoodsPos = transferPos,
            targetPos = transferPos,
            t_PathName = pathName,
            endFunction = () => { ClearExternalInboundReadyTask(tiShengJi, pathName); }
        };
        Debug.Log("[SXRGV][CanGetGoods][ExternalReady] 外接提升机等待载货台到一层 lift:" +
                  tiShengJi + " transfer:" + transferPos + " path:" + pathName);
        tiShengJiComponent.PushTask(readyTask);
        return false;
    }

    private string GetExternalInboundReadyPathName((int x, int y) tiShengJi)
    {
        return "SXRGV_ExternalInboundReady_" + tiShengJi.x + "_" + tiShengJi.y;
    }

    private void ClearExternalInboundReadyTask((int x, int y) tiShengJi, string pathName)
    {
        pendingExternalInboundReadyLiftSet.Remove(tiShengJi);
        liftTaskLedger.Complete(tiShengJi, TiShengJiTaskExecutor.TiShengJi, LiftTaskStageInboundReady, pathName);
    }

    private bool IsSameGridPos((int x, int y) left, (int x, int y) right)
    {
        return left.x == right.x && left.y == right.y;
    }

    /// <summary>
    /// Returns null when no lift is registered at that cell.
    /// </summary>
    public TiShengjI GetTiShengJi(int lie, int hang)
    {
        if (tiShenjiMap.ContainsKey((lie, hang)))
        {
            return tiShenjiMap[(lie, hang)];
        }
        return null;
    }

    /// <summary>
    /// Turns a pending inbound runtime task into a lift task plus a waiting shuttle task. It
    /// settles lift and target slot (from a consumed reservation or a fresh search), claims the
    /// target and start cells, picks a shuttle and transfer cell, opens the lift and shuttle ledger
    /// stages, links both tasks with callbacks and hands them to the devices. Every failure goes
    /// through FailInboundDispatch and returns false; cells tracked so far are restored first.
    /// </summary>
    private bool TryDispatchInboundGoods(SxWarehouseTaskContext runtimeTask)
    {
        runtimeState.MarkDispatching(runtimeTask);
        var goods = runtimeTask.goods != null ? runtimeTask.goods.transform : null;
        var tiShengJi = runtimeTask.liftPos;
        var startPos = runtimeTask.sourcePos;
        var pathName = runtimeTask.pathName;
        CleanupExpiredInboundReservations();
        var requestedTishengji = tiShengJi;
        // If this path and start cell already hold a reservation, the dispatch switches to the
        // lift it was made on and writes that back into runtimeTask, so the goods go where the
        // slot was reserved even if another lift was requested.
        if (floorTaskRegistry.TryGetInboundReservationByPath(pathName, startPos, out var transactionalLift,
                out var transactionReservation))
        {
            tiShengJi = transactionalLift;
            runtimeTask.liftPos = tiShengJi;
            Debug.Log("[SXRGV][InboundOwner] path:" + pathName +
                      " goods:" + (goods != null ? goods.name + "#" + goods.gameObject.GetInstanceID() : "null") +
                      " requestedLift:" + requestedTishengji +
                      " reservedLift:" + transactionalLift +
                      " actualStart:" + startPos +
                      " reservedEntry:" + transactionReservation.entryPos +
                      " corrected:" + (!IsSameGridPos(requestedTishengji, transactionalLift)));
        }
        if (goods == null || !tiShenjiMap.ContainsKey(tiShengJi))
        {
            Debug.LogError("入库任务缺少货物或提升机，lift:" + tiShengJi + " path:" + pathName);
            return FailInboundDispatch(runtimeTask, "MissingGoodsOrLift");
        }

        int targetLayer;
        (int x, int y) areaPos;
        (int x, int y) pos;
        // A consumed reservation supplies the layer, area and cell chosen at CanGetGoods time, and
        // its cell is already pre-marked.
        bool consumedReservation = TryConsumeInboundReservation(tiShengJi, pathName, out var reservation);
        if (consumedReservation)
        {
            targetLayer = reservation.targetLayer;
            areaPos = reservation.areaPos;
            pos = reservation.goodsPos;
        }
        else
        {
            var liftForIdleCheck = GetTiShengJi(tiShengJi.x, tiShengJi.y);
            // Without a reservation the lift must allow the inbound direction, an external lift
            // must be idle on floor 1, and a free slot must exist.
            if (!liftTaskLedger.CanUseDirection(tiShengJi, TiShengJiTaskDirection.Inbound) ||
                (!IsEmbeddedTiShengJi(tiShengJi) &&
                 (liftForIdleCheck == null || !liftForIdleCheck.IsIdleAtFloor(1))) ||
                !TryGetNextTaskPos(tiShengJi, true, out targetLayer, out areaPos, out pos))
            {
                Debug.LogError("没有找到可入库货位或提升机尚未就绪，lift:" + tiShengJi + " path:" + pathName);
                return FailInboundDispatch(runtimeTask, "NoInboundSlotOrLiftNotReady");
            }
        }
        long taskId = floorTaskRegistry.CreateTaskId();
        var gridData = GetGridData(pos.x, pos.y, targetLayer);
        // The original isGoods is recorded as true only if a goods object exists there, and
        // isPreGoods as false, so a later restore clears this task's pre-mark instead of bringing
        // it back. This reason also assigns targetLayer to the task in floorTaskRegistry.
        TrackTaskGridState(pathName, taskId, targetLayer, pos, GridTaskStateInboundTarget,
            gridData.isGoods && GetGoods(targetLayer, pos) != null, false);
        gridData.isPreGoods = true;
        Debug.Log("[SXRGV][PutGoods] lift:" + tiShengJi + " embedded:" + IsEmbeddedTiShengJi(tiShengJi) +
                  " type:入库 layer:" + targetLayer +
                  " area:" + areaPos + " pos:" + pos + "startPos:" + startPos);
        // The layer-1 start cell is marked as holding goods and tracked as InboundStartGoods, so a
        // rollback clears it when no goods object or pending inbound is left there.
        MarkInboundStartGoods(startPos, pathName, taskId);
        sxRgv rgv = null;
        // The shuttle assigned to the target area on that layer is used; otherwise the one whose
        // area position is nearest.
        var dic = rgvAreaMap[targetLayer];
        if (!dic.ContainsKey(areaPos))
        {
            rgv = GetNearRgv(targetLayer,areaPos);
        }
        else
        {
            rgv = dic[areaPos];
        }

        if (rgv == null)
        {
            // Failures after tracking started restore the tracked cells before reporting, so no
            // pre-mark is left behind.
            RestoreTaskGridStates(pathName, taskId);
            Debug.LogError("没有找到可执行入库任务的RGV");
            return FailInboundDispatch(runtimeTask, "NoRgv");
        }

        bool isEmbeddedTiShengJi = IsEmbeddedTiShengJi(tiShengJi);
        var inboundReferencePos = pos;
        string inboundSideSource = "target";
        // For embedded lifts the side comes from the area's rail side: entering from the left uses
        // the -y side cell, e.g. lift (4,7) gives reference (4,6). Without a resolvable side on
        // layer 1, the entry cell (reserved or actual) decides; otherwise the target cell decides.
        if (isEmbeddedTiShengJi)
        {
            if (mAreaMap.TryGetValue(areaPos, out var inboundArea) && TryResolveAreaEntrySide(inboundArea, tiShengJi, out var enterFromLeft))
            {
                inboundReferencePos = (tiShengJi.x, tiShengJi.y + (enterFromLeft ? -1 : 1));
                inboundSideSource = enterFromLeft ? "area-left" : "area-right";
            }
            else if (targetLayer == 1)
            {
                inboundReferencePos = reservation != null ? reservation.entryPos : startPos;
                inboundSideSource = reservation != null ? "reserved-entry-fallback" : "entry-fallback";
            }
        }
        // waitWhenBlocked is true here, so a transfer cell that is unreachable right now is still
        // committed and the shuttle retries; only embedded lifts may switch to the opposite side.
        if (!TryGetReachableTiShengJiTransferPos(tiShengJi, inboundReferencePos, pos, targetLayer, rgv, goods.gameObject,
                isEmbeddedTiShengJi, true, out var transferPos))
        {
            RestoreTaskGridStates(pathName, taskId);
            Debug.LogError("没有找到入库提升机交接点");
            return FailInboundDispatch(runtimeTask, "NoReachableTransfer");
        }
        TrackTaskGridState(pathName,taskId,targetLayer,transferPos, "InboundTransfer");
        Debug.Log("[SXRGV][InboundTransfer] path:" + pathName + " lift:" + tiShengJi +
                  " layer:" + targetLayer + " start:" + startPos + " target:" + pos +
                  " sideReference:" + inboundReferencePos + " sideSource:" + inboundSideSource +
                  " selected:" + transferPos);
        if (targetLayer == 1 && isEmbeddedTiShengJi)
        {
            var entryPos = consumedReservation ? reservation.entryPos :
                GetEmbeddedTiShengJiSidePos(tiShengJi, startPos);
            Debug.Log("[SXRGV][InboundSameFloorTransfer] path:" + pathName + " lift:" + tiShengJi +
                      " entry:" + entryPos + " take:" + startPos +
                      " targetTransfer:" + transferPos + " switchSide:" +
                      (!IsSameGridPos(entryPos, transferPos)));
        }
        // The lift stage is opened before the shuttle stage; if the shuttle stage is rejected
        // below, this one is closed again.
        if (!liftTaskLedger.TryAdd(tiShengJi, TiShengJiTaskDirection.Inbound, TiShengJiTaskExecutor.TiShengJi,
                LiftTaskStageInboundLift, pathName, true))
        {
            RestoreTaskGridStates(pathName, taskId);
            Debug.Log("[SXRGV][PutGoods] Lift task record add failed lift:" + tiShengJi + " path:" + pathName);
            return FailInboundDispatch(runtimeTask, "LiftLedgerRejected");
        }
        TiShengJiTask task = new TiShengJiTask();
        task.startFloorHeight = 1;
        task.endFloorHeight = targetLayer;
        task.goods = goods.gameObject;
        task.takeGoodsPos = startPos;
        task.t_PathName = pathName;
        task.targetPos = transferPos;
        task.runtimeTaskId = runtimeTask.runtimeTaskId;
        // 货物先对齐到一层入库起点。
        var movePos = GetWorldPos(startPos.x, startPos.y, 1);
        // The goods slide to the layer-1 start cell over 0.5 s; the tween carries pathName as its
        // id.
        goods.DOMove(movePos, 0.5f).SetId(pathName);
        task.startFunction = () =>
        {
            goods.transform.SetParent(parentTransform);
        };
        // The shuttle waits at the transfer cell and, once the lift has put the goods there,
        // carries them to the target slot.
        SxRGVTask waitingRgvTask = new SxRGVTask();
        waitingRgvTask.startPos = task.targetPos;
        waitingRgvTask.endPos = pos;
        waitingRgvTask.goods = goods.gameObject;
        waitingRgvTask.t_PathName = pathName;
        waitingRgvTask.runtimeTaskId = runtimeTask.runtimeTaskId;
        // Stays false until the lift's endFunction sets it, so cancelling before the lift
        // hand-over does not recycle the goods through the shuttle task.
        waitingRgvTask.recycleGoodsOnCancel = false;
        // RGV沿设备标准执行路线完成最终偏移后才拥有载货对象；预取点被其他任务占用时标记本次入库目标不可用，下一个货位由标准链路寻址生成。
        waitingRgvTask.pathRecoveryFunction = currentRgv =>
        {
            // Quarantines the failed target on this layer, then keeps asking GetAreaGoodsPos for
            // the deepest free slot in the same area as seen from the shuttle's current cell. The
            // loop ends because each unreachable choice is quarantined and quarantined cells are
            // not chosen again. A reachable choice is pre-marked and written to pos, so
            // preparePutGoodsFunction and the shuttle's endFunction use the new target.
            var failedTarget = waitingRgvTask.endPos;
            var failedGrid = GetGridData(failedTarget.x, failedTarget.y, targetLayer);
            bool failedGridWasPreGoods = failedGrid != null && failedGrid.isPreGoods;
            if (failedGrid != null && !failedGrid.isGoods)
            {
                failedGrid.isPreGoods = false;
            }
            QuarantineInboundTarget(targetLayer, failedTarget);
            Debug.LogWarning("[SXRGV][PathRecovery][TargetQuarantined] layer:" + targetLayer +
                             " path:" + pathName + " target:" + failedTarget +
                             " area:" + areaPos + " current:" + currentRgv.GetPos());

            while (true)
            {
                var selectedTarget = GetAreaGoodsPos(targetLayer, areaPos, true, currentRgv.GetPos());
                // No slot left: the failed cell gets back its earlier pre-mark unless goods
                // arrived, and false is returned.
                if (selectedTarget.x < 0 || selectedTarget.y < 0)
                {
                    if (failedGrid != null && !failedGrid.isGoods)
                    {
                        failedGrid.isPreGoods = failedGridWasPreGoods;
                    }
                    return false;
                }
                if (CanRgvReachTransferPos(targetLayer, currentRgv.GetPos(), selectedTarget, currentRgv, goods.gameObject))
                {
                    var selectedGrid = GetGridData(selectedTarget.x, selectedTarget.y, targetLayer);
                    TrackTaskGridState(pathName, taskId, targetLayer, selectedTarget,
                        GridTaskStateInboundTarget, false, false);
                    selectedGrid.isPreGoods = true;
                    pos = selectedTarget;
                    waitingRgvTask.endPos = selectedTarget;
                    Debug.Log("[SXRGV][PathRecovery][InboundTargetChanged] layer:" + targetLayer +
                              " path:" + pathName + " previous:" + failedTarget +
                              " selected:" + selectedTarget + " area:" + areaPos);
                    return true;
                }
                QuarantineInboundTarget(targetLayer, selectedTarget);
                Debug.LogWarning("[SXRGV][PathRecovery][TargetQuarantined] layer:" + targetLayer +
                                 " path:" + pathName + " target:" + selectedTarget + " area:" + areaPos +
                                 " current:" + currentRgv.GetPos());
            }
        };
        // 放货前复核交接点；内嵌提升机当前侧不可用时切换到另一侧。
        task.preparePutGoodsFunction = () =>
        {
            // Before the lift puts goods down, the current transfer cell must accept them and the
            // shuttle must reach the target slot from it; embedded lifts may then switch to the
            // mirrored side, which updates both the lift target and the shuttle's start.
            var targetTransfer = task.targetPos;
            if (CanPutGoods(targetLayer, targetTransfer.x, targetTransfer.y, task.canPutOnGoods) &&
                CanRgvReachTransferPos(targetLayer, targetTransfer, pos, rgv, goods.gameObject))
            {
                return true;
            }
            if (!isEmbeddedTiShengJi)
            {
                return false;
            }
            // Mirror of the current transfer cell across the lift along y; Item1 and Item2 are its
            // x and y.
            var alternateTransfer = targetTransfer.y < tiShengJi.y ? (tiShengJi.x, tiShengJi.y + 1) : (tiShengJi.x, tiShengJi.y - 1);
            if (!CanPutGoods(targetLayer, alternateTransfer.Item1, alternateTransfer.Item2, task.canPutOnGoods) ||
                !CanRgvReachTransferPos(targetLayer, alternateTransfer, pos, rgv, goods.gameObject))
            {
                return false;
            }
            TrackTaskGridState(pathName, taskId, targetLayer, alternateTransfer, "InboundTransferDynamic");
            task.targetPos = alternateTransfer;
            waitingRgvTask.startPos = alternateTransfer;
            Debug.Log("[SXRGV][InboundTransfer][DynamicSwitch] path:" + pathName + " lift:" + tiShengJi + " layer:" + targetLayer +
                      " previous:" + targetTransfer + " selected:" + alternateTransfer + " target:" + pos);
            return true;
        };
        // Runs when the shuttle has put the goods into the slot: the cell on the shuttle's layer
        // gets goods and loses its pre-mark, the object is registered there, the shuttle stage
        // closes, the tracking records are dropped without restoring, and the runtime task ends as
        // Stored.
        waitingRgvTask.endFunction = (a) =>
        {
            var grids = nodesMap[rgv.Layer];
            grids[pos.x, pos.y].isPreGoods = false;
            grids[pos.x, pos.y].isGoods = true;
            AddGoods(rgv.Layer, pos, a);
            liftTaskLedger.Complete(tiShengJi, TiShengJiTaskExecutor.Rgv, LiftTaskStageInboundRgv, pathName);
            ClearTaskGridStates(pathName, taskId);
            runtimeState.Complete(runtimeTask.runtimeTaskId, SxWarehouseTaskPhase.Stored,
                SxWarehouseGoodsOwner.Grid, "InboundStored");
        };
        // Opened only after both tasks are built; on rejection the lift stage and tracked cells
        // are rolled back.
        if (!liftTaskLedger.TryAdd(tiShengJi, TiShengJiTaskDirection.Inbound, TiShengJiTaskExecutor.Rgv,
                LiftTaskStageInboundRgv, pathName, true))
        {
            liftTaskLedger.Complete(tiShengJi, TiShengJiTaskExecutor.TiShengJi,
                LiftTaskStageInboundLift, pathName);
            RestoreTaskGridStates(pathName, taskId);
            Debug.LogError("[SXRGV][PutGoods] RGV wait task record add failed lift:" + tiShengJi + " path:" + pathName);
            return FailInboundDispatch(runtimeTask, "RgvLedgerRejected");
        }
        // Runs when the lift has put the goods on the transfer cell: that cell is marked, the
        // goods are reparented, and from now on cancelling the shuttle task recycles them.
        task.endFunction = () =>
        {
            nodesMap[rgv.Layer][task.targetPos.x, task.targetPos.y].isGoods = true;
            goods.transform.SetParent(parentTransform);
            waitingRgvTask.recycleGoodsOnCancel = true;
            liftTaskLedger.Complete(tiShengJi, TiShengJiTaskExecutor.TiShengJi,
                LiftTaskStageInboundLift, pathName);
            runtimeState.Transition(runtimeTask.runtimeTaskId, SxWarehouseTaskPhase.WaitingRgv,
                SxWarehouseGoodsOwner.Grid, "InboundReadyForRgv");
            Debug.Log("[SXRGV][InboundPreposition][GoodsReady] path:" + pathName +
                      " goods:" + goods.name + "#" + goods.gameObject.GetInstanceID() +
                      " lift:" + tiShengJi + " layer:" + targetLayer + " transfer:" + task.targetPos +
                      " rgvPos:" + rgv.GetPos());
        };
        // RGV不直接抢提升机，而是在转板口等候；这样货物和目标单都明确归属当前任务。
        Debug.Log("[SXRGV][InboundPreposition][Queue] path:" + pathName +
                  " goods:" + goods.name + "#" + goods.gameObject.GetInstanceID() +
                  " lift:" + tiShengJi + " layer:" + targetLayer +
                  " rgvPos:" + rgv.GetPos() + " waitAt:" + waitingRgvTask.startPos +
                  " target:" + waitingRgvTask.endPos);
        // The plan is bound to the runtime task before the devices get their tasks; the shuttle
        // gets its waiting task before the lift gets its task.
        var tiShengJiComponent = GetTiShengJi(tiShengJi.x, tiShengJi.y);
        runtimeState.BindPlan(runtimeTask, taskId, targetLayer, transferPos, pos, rgv, tiShengJiComponent);
        rgv.SetTask(waitingRgvTask);
        tiShengJiComponent.PushTask(task);
        return true;
    }

    /// <summary>
    /// Always returns false. Stops the goods' tweens, moves them back over the source cell at their
    /// current height, marks the layer-1 source cell as holding goods with no owner, and marks the
    /// runtime task as dispatch-failed; the log tags it PendingRetry.
    /// </summary>
    private bool FailInboundDispatch(SxWarehouseTaskContext runtimeTask, string reason)
    {
        if (runtimeTask != null && runtimeTask.goods != null)
        {
            runtimeTask.goods.transform.DOKill();
            if (IsInMap(runtimeTask.sourcePos.x, runtimeTask.sourcePos.y))
            {
                var grid = GetGridData(runtimeTask.sourcePos.x, runtimeTask.sourcePos.y, 1);
                var originalPosition = GetWorldPos(runtimeTask.sourcePos.x, runtimeTask.sourcePos.y, 1);
                var currentPosition = runtimeTask.goods.transform.position;
                runtimeTask.goods.transform.position = new Vector3(originalPosition.x, currentPosition.y, originalPosition.z);
                grid.isGoods = true;
                grid.isPreGoods = false;
                grid.stateOwnerTaskId = 0L;
            }
        }
        runtimeState.MarkDispatchFailed(runtimeTask, reason);
        Debug.LogWarning("[SXRGV][Inbound][PendingRetry] task:" + (runtimeTask != null ? runtimeTask.runtimeTaskId : 0L) +
                         " path:" + (runtimeTask != null ? runtimeTask.pathName : "null") +
                         " reason:" + reason);
        return false;
    }

    /// <summary>
    /// Works at most every 5 s: retries every pending inbound, fails those whose goods object has
    /// been destroyed, rebuilds hasCar on every layer, then sets the flags again for pending source
    /// cells and for cells under shuttles holding goods.
    /// </summary>
    public void UpdateRuntimeState()
    {
        if (Time.realtimeSinceStartup < nextRuntimeStateUpdateTime)
        {
            return;
        }
        nextRuntimeStateUpdateTime = Time.realtimeSinceStartup + RuntimeStateUpdateIntervalSeconds;
        foreach (var pending in runtimeState.GetPendingInboundSnapshot())
        {
            // Unity's overloaded == makes a destroyed GameObject compare equal to null, so such
            // tasks fail instead of being retried.
            if (pending.goods == null)
            {
                runtimeState.Fail(pending.runtimeTaskId, "PendingInboundGoodsDestroyed");
                continue;
            }
            TryDispatchInboundGoods(pending);
        }

        // RGV持有中间层后，货物真实承载对象变化但货位布尔字段没有同步保留；每轮校正持有中间层的车位。
        for (int layer = 1; layer <= this.layer; layer++)
        {
            // hasCar is rebuilt before the pass below, so the marks set there for shuttles holding
            // goods are not wiped again in the same update.
            ReconcileRgvOccupancy(layer);
        }

        // Pending inbound source cells and the cell under a shuttle that owns goods are flagged
        // again on each pass.
        foreach (var task in runtimeState.GetSnapshot())
        {
            if (task.goods == null)
            {
                continue;
            }
            if (task.phase == SxWarehouseTaskPhase.PendingInbound &&
                IsInMap(task.sourcePos.x, task.sourcePos.y))
            {
                var sourceGrid = GetGridData(task.sourcePos.x, task.sourcePos.y, 1);
                sourceGrid.isGoods = true;
                sourceGrid.isPreGoods = false;
            }
            else if (task.owner == SxWarehouseGoodsOwner.Rgv && task.rgv != null &&
                     nodesMap.TryGetValue(task.rgv.Layer, out var grids))
            {
                var pos = task.rgv.GetPos();
                if (pos.x >= 0 && pos.x < grids.GetLength(0) && pos.y >= 0 && pos.y < grids.GetLength(1))
                {
                    grids[pos.x, pos.y].isGoods = true;
                    grids[pos.x, pos.y].hasCar = true;
                }
            }
        }
    }

    public void NotifyWarehouseTaskOnLift(long runtimeTaskId)
    {
        // Each Notify method moves one runtime task to a fixed phase and owner; this one records
        // OnLift with the lift as owner.
        runtimeState.Transition(runtimeTaskId, SxWarehouseTaskPhase.OnLift, SxWarehouseGoodsOwner.TiShengJi, "LiftPickedGoods");
    }

    public void NotifyWarehouseTaskWaitingRgv(long runtimeTaskId)
    {
        runtimeState.Transition(runtimeTaskId, SxWarehouseTaskPhase.WaitingRgv, SxWarehouseGoodsOwner.Grid, "LiftPutGoods");
    }

    public void NotifyWarehouseTaskOnRgv(long runtimeTaskId)
    {
        runtimeState.Transition(runtimeTaskId, SxWarehouseTaskPhase.OnRgv, SxWarehouseGoodsOwner.Rgv, "RgvPickedGoods");
    }

    public void NotifyWarehouseTaskFailure(long runtimeTaskId, string reason)
    {
        runtimeState.Fail(runtimeTaskId, reason);
    }

    /// <summary>
    /// Pending inbound goods always wait on layer 1, so other layers return false without scanning.
    /// </summary>
    private bool HasPendingInboundAt(int targetLayer, (int x, int y) pos)
    {
        if (targetLayer != 1)
        {
            return false;
        }
        foreach (var task in runtimeState.GetPendingInboundSnapshot())
        {
            if (IsSameGridPos(task.sourcePos, pos))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 出库任务：RGV把货物送到提升机交接点，再由提升机送到一层出口。
    /// </summary>
    public bool TakeGoods((int x, int y) tiShengJi, (int x, int y) targetPos, Action<GameObject, string> callback, string t_path)
    {
        // Resolves the exit cell, picks the shuttle-nearest source slot and a reachable transfer
        // cell, claims source, transfer and (for embedded lifts) exit cells, then gives the
        // shuttle a task whose endFunction either hands the goods off directly or queues a lift
        // task down to layer 1. Returns false, with earlier claims rolled back, when any step
        // fails.
        var requestedTargetPos = targetPos;
        if (!TryResolveOutboundTargetPos(tiShengJi, requestedTargetPos, out var resolvedTargetPos))
        {
            Debug.LogError("[SXRGV][TakeGoods] 无法解析提升机出口点 lift:" + tiShengJi +
                           " requested:" + requestedTargetPos + " path:" + t_path);
            return false;
        }
        targetPos = resolvedTargetPos;
        // The lift cell is the reference, so the nearest area with pickable goods is chosen, and
        // inside it the slot closest to the exit side.
        if (!TryGetNextTaskPos(tiShengJi, false, out int sourceLayer, out var areaPos, out var pos))
        {
            Debug.LogError("没有找到可出库货位");
            return false;
        }
        sxRgv rgv = null;
        var dic = rgvAreaMap[sourceLayer];
        if (!dic.ContainsKey(areaPos))
        {
            rgv = GetNearRgv(sourceLayer, areaPos);
        }
        else
        {
            rgv = dic[areaPos];
        }
        if (rgv == null)
        {
            Debug.LogError("没有找到可执行出库任务的RGV");
            return false;
        }

        SxRGVTask sxRGVTask = new SxRGVTask();
        var gridData = GetGridData(pos.x, pos.y, sourceLayer);
        var goods = GetGoods(sourceLayer, pos);
        if (goods == null)
        {
            Debug.LogError("没有找到出库货物对象");
            return false;
        }
        sxRGVTask.startPos = pos;
        sxRGVTask.goods = goods;
        // Outbound may switch to the opposite side of an embedded lift but never waits: an
        // unreachable transfer cell fails the request.
        if (!TryGetReachableTiShengJiTransferPos(tiShengJi, pos, pos, sourceLayer, rgv, goods, true, false, out var transferPos))
        {
            Debug.LogError("没有找到出库提升机交接点");
            return false;
        }
        sxRGVTask.endPos = transferPos;

        bool isEmbeddedTiShengJi = IsEmbeddedTiShengJi(tiShengJi);
        // True when the shuttle drops the goods right on the exit cell, which allows the direct
        // hand-off on layer 1 without the lift.
        bool transferIsOutboundTarget = IsSameGridPos(sxRGVTask.endPos, targetPos);
        Debug.Log("[SXRGV][TakeGoods] path:" + t_path +
                  " goods:" + goods.name + "#" + goods.GetInstanceID() +
                  " lift:" + tiShengJi + " embedded:" + isEmbeddedTiShengJi +
                  " sourceLayer:" + sourceLayer + " source:" + pos +
                  " transfer:" + sxRGVTask.endPos + " transferIsOutTarget:" + transferIsOutboundTarget +
                  " requestedOutTarget:" + requestedTargetPos + " outTarget:" + targetPos +
                  " sourceData:" + DebugGridData(sourceLayer, pos) +
                  " transferData:" + DebugGridData(sourceLayer, sxRGVTask.endPos) +
                  " outTargetData:" + DebugGridData(1, targetPos));
        long taskId = floorTaskRegistry.CreateTaskId();
        // The source is tracked before it is pre-marked, so a restore brings back its original
        // flags; this reason also assigns sourceLayer to the task in the floor registry.
        TrackTaskGridState(t_path, taskId, sourceLayer, pos, GridTaskStateOutboundSource);
        gridData.isPreGoods = true;
        if (!liftTaskLedger.TryAdd(tiShengJi, TiShengJiTaskDirection.Outbound, TiShengJiTaskExecutor.Rgv,
                LiftTaskStageOutboundRgv, t_path, true))
        {
            RestoreTaskGridStates(t_path, taskId);
            Debug.Log("[SXRGV][TakeGoods] Lift task record add failed lift:" + tiShengJi + " path:" + t_path);
            return false;
        }
        TrackTaskGridState(t_path, taskId, sourceLayer, sxRGVTask.endPos, "OutboundTransfer");
        // Only embedded lifts reserve the layer-1 exit cell up front; if it already holds goods or
        // a pre-mark, everything claimed so far is rolled back and the caller may retry.
        if (isEmbeddedTiShengJi && !TryMarkOutGoodsPos(targetPos, t_path, taskId))
        {
            liftTaskLedger.Complete(tiShengJi, TiShengJiTaskExecutor.Rgv, LiftTaskStageOutboundRgv, t_path);
            RestoreTaskGridStates(t_path, taskId);
            Debug.LogWarning("[SXRGV][TakeGoods] 出库口已有货物或被其他任务占用，等待重试 lift:" + tiShengJi +
                             " target:" + targetPos + " path:" + t_path);
            return false;
        }

        var runtimeTask = runtimeState.RegisterOutbound(goods, t_path, tiShengJi, pos);
        var tiShengJiComponent = GetTiShengJi(tiShengJi.x, tiShengJi.y);
        runtimeState.BindPlan(runtimeTask, taskId, sourceLayer, sxRGVTask.endPos, targetPos, rgv, tiShengJiComponent);
        sxRGVTask.runtimeTaskId = runtimeTask.runtimeTaskId;
        // Goods stay registered in the warehouse after the shuttle puts them down, except for the
        // direct case: layer 1, embedded lift, transfer cell equal to the exit.
        sxRGVTask.keepGoodsInWarehouseAfterPut = !(sourceLayer == 1 && isEmbeddedTiShengJi && transferIsOutboundTarget);
        // Runs when the shuttle picks up: the source cell loses both flags and the goods object is
        // unregistered from it.
        sxRGVTask.startFunction = () =>
        {
            Debug.Log("[SXRGV][TakeGoods][RGVStart] path:" + t_path + " source:" + pos +
                      " before:" + DebugGridData(rgv.Layer, pos));
            var sourceGrid = GetGridData(pos.x, pos.y, rgv.Layer);
            sourceGrid.isGoods = false;
            sourceGrid.isPreGoods = false;
            RemoveGoods(rgv.Layer, pos);
            Debug.Log("[SXRGV][TakeGoods][RGVStart] path:" + t_path + " source:" + pos +
                      " after:" + DebugGridData(rgv.Layer, pos));
        };
        sxRGVTask.t_PathName = t_path;
        sxRGVTask.endFunction = (carriedGoods) =>
        {
            Debug.Log("[SXRGV][TakeGoods][RGVEnd] path:" + t_path + " rgvLayer:" + rgv.Layer +
                      " embedded:" + isEmbeddedTiShengJi + " transfer:" + sxRGVTask.endPos +
                      " transferData:" + DebugGridData(rgv.Layer, sxRGVTask.endPos) +
                      " outTargetData:" + DebugGridData(1, targetPos));
            // Direct case: the goods are handed to the caller from the shuttle, the exit cell is
            // cleared, the shuttle stage and tracking records are closed, and the runtime task
            // completes only if the callback succeeded.
            if (rgv.Layer == 1 && isEmbeddedTiShengJi && transferIsOutboundTarget)
            {
                var sourceGrid = GetGridData(pos.x, pos.y, rgv.Layer);
                sourceGrid.isGoods = false;
                sourceGrid.isPreGoods = false;
                RemoveGoods(rgv.Layer, pos);
                var transferGrid = GetGridData(sxRGVTask.endPos.x, sxRGVTask.endPos.y, rgv.Layer);
                // A transfer cell other than the exit is cleared here; when they are the same
                // cell, ClearOutGoodsPos below clears it.
                if (!IsSameGridPos(targetPos, sxRGVTask.endPos))
                {
                    transferGrid.isGoods = false;
                    transferGrid.isPreGoods = false;
                    RemoveGoods(rgv.Layer, sxRGVTask.endPos);
                }
                bool directHandedOff = TryInvokeOutboundCallback(callback, carriedGoods, t_path, runtimeTask.runtimeTaskId);
                ClearOutGoodsPos(targetPos);
                liftTaskLedger.Complete(tiShengJi, TiShengJiTaskExecutor.Rgv, LiftTaskStageOutboundRgv, t_path);
                ClearTaskGridStates(t_path, taskId);
                if (directHandedOff)
                {
                    runtimeState.Complete(runtimeTask.runtimeTaskId, SxWarehouseTaskPhase.HandedOff,
                        SxWarehouseGoodsOwner.External, "DirectOutboundHandedOff");
                }
                return;
            }

            // Otherwise a lift task carries the goods from the shuttle's layer down to layer 1,
            // taking them at the transfer cell and putting them on the exit cell.
            TiShengJiTask task = new TiShengJiTask();
            task.startFloorHeight = rgv.Layer;
            task.endFloorHeight = 1;
            task.goods = carriedGoods;
            task.takeGoodsPos = sxRGVTask.endPos;
            task.targetPos = targetPos;
            task.t_PathName = t_path;
            task.runtimeTaskId = runtimeTask.runtimeTaskId;
            // Embedded exits were pre-marked by TryMarkOutGoodsPos, so CanPutGoods must ignore
            // isPreGoods for them; the same holds when take and put cells are one cell.
            task.canPutOnGoods = isEmbeddedTiShengJi || IsSameGridPos(task.targetPos, task.takeGoodsPos);
            task.startFunction = () =>
            {
                Debug.Log("[SXRGV][TakeGoods][LiftStartFunction] path:" + t_path +
                          " take:" + task.takeGoodsPos + " target:" + task.targetPos + " outTarget:" + targetPos +
                          " takeData:" + DebugGridData(task.startFloorHeight, task.takeGoodsPos) +
                          " targetData:" + DebugGridData(task.endFloorHeight, task.targetPos) +
                          " outTargetData:" + DebugGridData(1, targetPos));
            };
            // Runs when the lift has put the goods down on layer 1: the callback receives them,
            // the exit cell is cleared, the lift stage and tracking close, and the runtime task
            // completes only if the callback succeeded.
            task.endFunction = () =>
            {
                nodesMap[task.endFloorHeight][task.targetPos.x, task.targetPos.y].isGoods = true;
                bool handedOff = TryInvokeOutboundCallback(callback, carriedGoods, t_path, runtimeTask.runtimeTaskId);
                ClearOutGoodsPos(task.targetPos);
                liftTaskLedger.Complete(tiShengJi, TiShengJiTaskExecutor.TiShengJi, LiftTaskStageOutboundLift, t_path);
                ClearTaskGridStates(t_path, taskId);
                if (handedOff)
                {
                    runtimeState.Complete(runtimeTask.runtimeTaskId, SxWarehouseTaskPhase.HandedOff,
                        SxWarehouseGoodsOwner.External, "OutboundLiftHandedOff");
                }
            };
            runtimeState.Transition(runtimeTask.runtimeTaskId, SxWarehouseTaskPhase.WaitingLift,
                SxWarehouseGoodsOwner.Grid, "RgvDeliveredToLiftTransfer");
            var lift = GetTiShengJi(tiShengJi.x, tiShengJi.y);
            // The lift stage is opened before the shuttle stage is closed, so the lift always has
            // an open stage for this path during the hand-over.
            liftTaskLedger.TryAdd(tiShengJi, TiShengJiTaskDirection.Outbound, TiShengJiTaskExecutor.TiShengJi,
                LiftTaskStageOutboundLift, t_path, false);
            liftTaskLedger.Complete(tiShengJi, TiShengJiTaskExecutor.Rgv, LiftTaskStageOutboundRgv, t_path);
            lift.PushTask(task);
        };
        // A rejected shuttle task undoes the ledger stage and tracked cells and records the
        // runtime task as Cancelled.
        if (!rgv.FilteringSetTask(sxRGVTask))
        {
            liftTaskLedger.Complete(tiShengJi, TiShengJiTaskExecutor.Rgv, LiftTaskStageOutboundRgv, t_path);
            RestoreTaskGridStates(t_path, taskId);
            Debug.Log("[SXRGV][TakeGoods] RGV duplicate task ignored lift:" + tiShengJi + " path:" + t_path);
            runtimeState.Complete(runtimeTask.runtimeTaskId, SxWarehouseTaskPhase.Cancelled,
                SxWarehouseGoodsOwner.Grid, "DuplicateRgvTask");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns true only if the callback exists and runs without throwing; a missing callback or an
    /// exception marks the runtime task as failed and is logged, not rethrown.
    /// </summary>
    private bool TryInvokeOutboundCallback(Action<GameObject, string> callback, GameObject goods, string pathName, long runtimeTaskId)
    {
        if (callback == null)
        {
            runtimeState.Fail(runtimeTaskId, "OutboundCallbackMissing");
            Debug.LogError("[SXRGV][Outbound] Callback is null. path:" + pathName);
            return false;
        }
        try
        {
            callback(goods, pathName);
            return true;
        }
        catch (Exception e)
        {
            runtimeState.Fail(runtimeTaskId, "OutboundCallbackException:" + e.Message);
            Debug.LogError("[SXRGV][Outbound] Callback failed. path:" + pathName);
            Debug.LogException(e);
            return false;
        }
    }

    /// <summary>
    /// The point may be a lift cell or a cell that TryGetTiShengJiByPoint maps to one; the lift
    /// must be idle in the ledger and have at least one pickable source slot.
    /// </summary>
    public bool CanTakeGoods((int x, int y) pos)
    {
        CleanupExpiredInboundReservations();
        if (!IsInMap(pos.x, pos.y))
        {
            return false;
        }
        if (!TryGetTiShengJiByPoint(pos, out (int x, int y) tishengji))
        {
            return false;
        }
        if (!liftTaskLedger.IsIdle(tishengji))
        {
            return false;
        }
        return CanTakeGoodsTask(tishengji);
    }
    
    /// <summary>
    /// Resolves the entry cell and its lift on layer 1, then checks the inbound direction. An
    /// existing matching reservation answers at once (external lifts must also be ready at floor
    /// 1); otherwise a free slot must exist, an external lift must be ready, and a new reservation
    /// is made. False from the readiness check may already have queued the lift's move, so callers
    /// are expected to ask again.
    /// </summary>
    public bool CanGetGoods(int x, int y, string pathName = null)
    {
        if (!IsInMap(x, y))
        {
            return false;
        }

        CleanupExpiredInboundReservations();
        var node = nodesMap[1];
        var requestedPos = (x, y);
        if (!TryGetInboundEntryPos(node, requestedPos, out var tiShengJi, out var inboundTransferPos))
        {
            LogInboundEntryFailureOnce(pathName, requestedPos);
            return false;
        }
        if (!liftTaskLedger.CanUseDirection(tiShengJi, TiShengJiTaskDirection.Inbound))
        {
            return false;
        }
        if (TryGetInboundReservation(tiShengJi, inboundTransferPos, pathName, out _))
        {
            return IsEmbeddedTiShengJi(tiShengJi) || EnsureExternalTiShengJiReadyForInbound(tiShengJi, inboundTransferPos);
        }

        if (!TryGetNextTaskPos(tiShengJi, true, out _, out _, out _))
        {
            return false;
        }
        if (!IsEmbeddedTiShengJi(tiShengJi) && !EnsureExternalTiShengJiReadyForInbound(tiShengJi, inboundTransferPos))
        {
            return false;
        }

        return TryReserveInboundSlot(tiShengJi, inboundTransferPos, pathName, out _);
    }

    /// <summary>
    /// Three cases: a lift cell is resolved to its usable side or transfer cell; an unusable cell
    /// on the outer ring is matched to an adjacent embedded lift; any other usable cell is its own
    /// entry, paired with the nearest lift by straight-line distance.
    /// </summary>
    private bool TryGetInboundEntryPos(GridData[,] node, (int x, int y) requestedPos,
        out (int x, int y) tiShengJi, out (int x, int y) entryPos)
    {
        tiShengJi = (-1, -1);
        entryPos = (-1, -1);
        if (node[requestedPos.x, requestedPos.y].type == GridType.TiShengJi)
        {
            tiShengJi = requestedPos;
            if (IsEmbeddedTiShengJi(tiShengJi))
            {
                return TryGetEmbeddedInboundEntryPos(node, tiShengJi, requestedPos, out entryPos);
            }

            return TryGetTiShengJiTransferPos(tiShengJi, requestedPos, 1, out entryPos) &&
                   CanUseTransferPos(node, entryPos);
        }

        if (!CanUseTransferPos(node, requestedPos))
        {
            return TryGetOuterAdjacentEmbeddedTiShengJi(requestedPos, out tiShengJi) &&
                   TryGetEmbeddedInboundEntryPos(node, tiShengJi, requestedPos, out entryPos);
        }
        entryPos = requestedPos;
        tiShengJi = GetNearTiShengJiPos(requestedPos);
        return tiShengJi.x >= 0 && tiShengJi.y >= 0;
    }

    /// <summary>
    /// Only outer-ring cells qualify. A candidate must be an embedded lift in the row or column
    /// next to that ring side and at most one cell along it; e.g. requested (0,5) matches lift
    /// (1,6) at distance 1. Ties keep the first lift enumerated because the comparison is strict.
    /// </summary>
    private bool TryGetOuterAdjacentEmbeddedTiShengJi((int x, int y) requestedPos, out (int x, int y) tiShengJi)
    {
        tiShengJi = (-1, -1);
        if (!IsOuterRing(requestedPos.x, requestedPos.y))
        {
            return false;
        }
        int bestDistance = int.MaxValue;
        foreach (var candidate in tiShenjiMap.Keys)
        {
            if (!IsEmbeddedTiShengJi(candidate))
            {
                continue;
            }
            int distance = int.MaxValue;
            if (requestedPos.x == 0 && candidate.x == 1)
            {
                distance = Mathf.Abs(candidate.y - requestedPos.y);
            }
            else if (requestedPos.x == Width - 1 && candidate.x == Width - 2)
            {
                distance = Mathf.Abs(candidate.y - requestedPos.y);
            }
            else if (requestedPos.y == 0 && candidate.y == 1)
            {
                distance = Mathf.Abs(candidate.x - requestedPos.x);
            }
            else if (requestedPos.y == Height - 1 && candidate.y == Height - 2)
            {
                distance = Mathf.Abs(candidate.x - requestedPos.x);
            }
            if (distance <= 1 && distance < bestDistance)
            {
                bestDistance = distance;
                tiShengJi = candidate;
            }
        }
        return tiShengJi.x >= 0;
    }

    /// <summary>
    /// Logs each path and cell pair once; the key set is emptied only by ClearTiShengJi and
    /// ResetMotionState, so the same failure is logged again after one of those.
    /// </summary>
    private void LogInboundEntryFailureOnce(string pathName, (int x, int y) requestedPos)
    {
        string key = (pathName ?? "") + ":" + requestedPos.x + "," + requestedPos.y;
        if (!inboundEntryFailureLogKeys.Add(key))
        {
            return;
        }
        var nearLift = GetNearTiShengJiPos(requestedPos);
        string nearText = "none";
        if (nearLift.x >= 0)
        {
            nearText = nearLift +
                       " distance:" + CalculateEuclideanDistance(requestedPos, nearLift).ToString("F2") +
                       " embedded:" + IsEmbeddedTiShengJi(nearLift) +
                       " left:" + DebugGridData(1, (nearLift.x, nearLift.y - 1)) +
                       " right:" + DebugGridData(1, (nearLift.x, nearLift.y + 1));
        }
        Debug.LogWarning("[SXRGV][InboundEntry] 入口解析失败 path:" + pathName +
                         " requested:" + requestedPos + " data:" + DebugGridData(1, requestedPos) +
                         " outer:" + IsOuterRing(requestedPos.x, requestedPos.y) +
                         " map:" + Width + "x" + Height + " nearest:" + nearText +
                         " lifts:" + string.Join(";", tiShenjiMap.Keys));
    }

    /// <summary>
    /// 内嵌提升机从任意侧命令入库时，站位要取命令点背对提升机的一侧。
    /// </summary>
    private bool TryGetEmbeddedInboundEntryPos(
        GridData[,] node,
        (int x, int y) tiShengJi,
        (int x, int y) referencePos,
        out (int x, int y) entryPos)
    {
        entryPos = (-1, -1);
        var leftPos = (tiShengJi.x, tiShengJi.y - 1);
        var rightPos = (tiShengJi.x, tiShengJi.y + 1);
        // The side facing referencePos is tried first, then the other side; e.g. lift (4,7) with
        // reference (0,9) tries (4,8), then (4,6).
        var preferred = referencePos.y > tiShengJi.y ? rightPos : leftPos;
        var alternate = IsSameGridPos(preferred, leftPos) ? rightPos : leftPos;

        if (CanUseTransferPos(node, preferred))
        {
            entryPos = preferred;
            return true;
        }
        if (CanUseTransferPos(node, alternate))
        {
            entryPos = alternate;
            return true;
        }
        return false;
    }
    /// <summary>
    /// True if any layer-1 LianShiJi cell without goods lies within 0.5 world units of pos; each
    /// checked cell is logged.
    /// </summary>
    public bool CanGetGoods(Vector3 pos)
    {
        var grids = nodesMap[1];
        for(var i = 0; i < Width; i++)
        {
            for(var j = 0; j < Height; j++)
            {
                var grid = grids[i, j];
                if (grid.type == GridType.LianShiJi  && !grid.isGoods)
                {
                    var wordingPos = GetWorldPos(i,j,1);
                    Debug.Log(" pos:"+wordingPos + "   gridData："+i + ","+ j+"  targetPos:"+pos);
                    if (Vector3.Distance(wordingPos,pos)<0.5f)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// True only when the cell is flagged as holding goods and pos lies within 0.5 world units of
    /// its world position.
    /// </summary>
    public bool CanTakeGoods(int layer,int x,int y,Vector3 goodsPos)
    {
        var grids = nodesMap[layer];
        if (grids[x,y].isGoods && Vector3.Distance(GetWorldPos(x,y,layer),goodsPos) <0.5f)
        {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// 检测提升机是否有出库任务
    /// </summary>
    /// <param name="tishengji"></param>
    /// <returns></returns>
    public bool CanTakeGoodsTask((int, int) tishengji)
    {
        // Asks the same selection that TakeGoods uses, discarding its results, so it only tells
        // whether some layer has a pickable slot for this lift.
        if (!TryGetNextTaskPos(tishengji, false, out _, out _, out _))
        {
            return false;
        }
        
        return true;
    }

    /// <summary>
    /// 出库和入库分别使用独立巷道，不互相占用。
    /// </summary>
    private bool TryGetNextTaskPos(
        (int x, int y) tiShengJi,
        bool isPutGoods,
        out int targetLayer,
        out (int x, int y) areaPos,
        out (int x, int y) goodsPos)
    {
        targetLayer = -1;
        areaPos = (-1, -1);
        goodsPos = (-1, -1);

        // With no layers there is nothing to search, and every out value stays at -1.
        if (layer <= 0)
        {
            return false;
        }

        return TryGetTaskPosByAvailableLayer(
            tiShengJi,
            isPutGoods,
            out targetLayer,
            out areaPos,
            out goodsPos);
    }

    /// <summary>
    /// 从最高层向下查找，跳过已被任务占用的楼层，返回第一个可用的任务位置。
    /// </summary>
    private bool TryGetTaskPosByAvailableLayer(
        (int x, int y) tiShengJi,
        bool isPutGoods,
        out int targetLayer,
        out (int x, int y) areaPos,
        out (int x, int y) goodsPos)
    {
        targetLayer = -1;
        areaPos = (-1, -1);
        goodsPos = (-1, -1);

        // 先把已被 RGV 持有、接货中、在载重或已分配但尚未释放的层排除掉，
        // 避免多个层反复互相让位导致整机停摆。
        var occupiedLayers = GetAssignedTaskLayers();

        // Searches from the top layer down, skipping layers held by other tasks; e.g. with 5
        // layers and {5, 3} occupied the order is 4, 2, 1, and the first layer with a slot wins.
        for (int checkLayer = layer; checkLayer >= 1; checkLayer--)
        {
            if (occupiedLayers.Contains(checkLayer))
            {
                continue;
            }

            if (TryGetTaskPosAtLayer(tiShengJi, checkLayer, isPutGoods,
                    out var matchedLayer,
                    out var matchedAreaPos,
                    out var matchedGoodsPos))
            {
                targetLayer = matchedLayer;
                areaPos = matchedAreaPos;
                goodsPos = matchedGoodsPos;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 获取当前已被任务占用的楼层。
    /// </summary>
    private HashSet<int> GetAssignedTaskLayers()
    {
        // Cleanup runs first so expired or invalid reservations are released before the occupied
        // layers are read from the registry.
        CleanupExpiredInboundReservations();
        return floorTaskRegistry.GetOccupiedLayers();
    }

    /// <summary>
    /// 在指定单层上寻找任务位置，出库与入库只使用各自的巷道位置查询。
    /// </summary>
    private bool TryGetTaskPosAtLayer(
        (int x, int y) tiShengJi,
        int checkLayer,
        bool isPutGoods,
        out int targetLayer,
        out (int x, int y) areaPos,
        out (int x, int y) goodsPos)
    {
        targetLayer = -1;
        areaPos = (-1, -1);
        goodsPos = (-1, -1);

        if (checkLayer < 1 || checkLayer > layer)
        {
            return false;
        }

        // The lift position is the reference for picking the nearest area and, inside the area,
        // for choosing the entry side and breaking ties between columns.
        var area = GetAreaPos(checkLayer, tiShengJi, isPutGoods);
        if (area.x == -1 || area.y == -1)
        {
            return false;
        }

        var goods = GetAreaGoodsPos(checkLayer, area, isPutGoods, tiShengJi);
        if (goods.x == -1 || goods.y == -1)
        {
            return false;
        }

        targetLayer = checkLayer;
        areaPos = area;
        goodsPos = goods;

        Debug.Log("[SXRGV][TaskSelect] lift:" + tiShengJi +
                  " embedded:" + IsEmbeddedTiShengJi(tiShengJi) +
                  " type:" + (isPutGoods ? "入库" : "出库") +
                  " layer:" + targetLayer +
                  " area:" + areaPos +
                  " pos:" + goodsPos);
        return true;
    }

    public (int x, int y) GetIdleGoodsPos(int layer)
    {
        // Scans the requested layer and marks the first free slot whose next cell is also free as
        // reserved.
        var grids = nodesMap[layer];
        var pos = (-1, -1);
        var isFind = false;
        // Scan order is x first (all y for x = 0, then x = 1, ...); (-1,-1) is returned when no
        // cell qualifies.
        for (int i = 0; i < Width; i++)
        {
            if (isFind)
                break;
            for (int j = 0; j < Height; j++)
            {
                var grid = grids[i, j];
                if (grid.type == GridType.HuoJia && !grid.isGoods && !grid.isPreGoods)
                {
                    if (!grids[i, j + 1].isGoods && !grids[i, j + 1].isPreGoods)
                    {
                        pos = (i, j);
                        isFind = true;
                        grid.isPreGoods = true;
                        break;
                    }
                }
            }
        }

        return pos;
    }

    /// <summary>
    /// 获取一个距离某个点最近的提升机坐标
    /// </summary>
    /// <param name="pos">要比较的坐标</param>
    /// <returns></returns>
    public (int x, int y) GetNearTiShengJiPos((int x, int y) pos)
    {
        // -1 marks "nothing picked yet"; ties keep the first lift enumerated, and an empty lift
        // map returns (-1,-1).
        float far = -1;
        var resPos = (-1, -1);
        foreach (var key in tiShenjiMap.Keys)
        {
            var dis = CalculateEuclideanDistance(key, pos);
            if (far == -1)
            {
                far = dis;
                resPos = key;
            }
            else
            {
                if (dis < far)
                {
                    far = dis;
                    resPos = key;
                }
            }
        }

        return resPos;
    }

    public sxRgv GetNearRgv(int layer, (int x, int y) pos)
    {
        // Distance is measured from each shuttle's AreaPos, not its current cell; ties keep the
        // earlier shuttle, and an empty list returns null.
        float far = -1;
        var rgvs = rgvMap[layer];
        sxRgv resRGV = null;
        foreach (var rgv in rgvs)
        {
            var dis = CalculateEuclideanDistance(rgv.AreaPos,pos);
            if (far == -1)
            {
                far = dis;
                resRGV = rgv;
            }
            else
            {
                if (dis < far)
                {
                    far = dis;
                    resRGV = rgv;
                }
            }
        }

        return resRGV;
    }
    
    public void PutGoods(Transform goods, (int x, int y) tiShengJi, (int x, int y) startPos, string pathName)
    {
        if (goods == null)
        {
            Debug.LogError("[SXRGV][Inbound] Missing goods. lift:" + tiShengJi + " path:" + pathName);
            return;
        }
        // Registration returns the runtime context for these goods; only one in PendingInbound is
        // dispatched, and a failed dispatch leaves it for UpdateRuntimeState to retry.
        var task = runtimeState.RegisterInboundArrival(goods.gameObject, pathName, tiShengJi, startPos);
        if (task.phase != SxWarehouseTaskPhase.PendingInbound)
        {
            return;
        }
        TryDispatchInboundGoods(task);
    }

    private void TrackTaskGridState(string pathName, long taskId, int targetLayer, (int x, int y) pos, string reason,
        bool? originalIsGoods = null, bool? originalIsPreGoods = null)
    {
        // Empty path, non-positive task id, a layer out of range or a cell outside the map make
        // this a no-op.
        if (string.IsNullOrEmpty(pathName) || taskId <= 0 || targetLayer < 1 || targetLayer > layer ||
            !IsInMap(pos.x, pos.y))
        {
            return;
        }
        var grid = GetGridData(pos.x, pos.y, targetLayer);
        if (grid == null)
        {
            return;
        }
        if (!gridTaskStateRecordsMap.ContainsKey(pathName))
        {
            DicExtends.Set(gridTaskStateRecordsMap, pathName, new List<GridTaskStateRecord>(), false);
        }
        var records = gridTaskStateRecordsMap[pathName];
        // Only the first snapshot per task, layer and cell is kept, so tracking the same cell
        // twice cannot overwrite its original flags.
        foreach (var existing in records)
        {
            if (existing.taskId == taskId && existing.layer == targetLayer && IsSameGridPos(existing.pos, pos))
            {
                return;
            }
        }
        // Explicit original values override the cell's current flags, letting callers record a
        // state other than the present one.
        var stateRecord = new GridTaskStateRecord
        {
            taskId = taskId,
            layer = targetLayer,
            pos = pos,
            isGoods = originalIsGoods ?? grid.isGoods,
            isPreGoods = originalIsPreGoods ?? grid.isPreGoods,
            originalOwnerTaskId = grid.stateOwnerTaskId,
            reason = reason
        };
        records.Add(stateRecord);
        // The cell now belongs to this task; RestoreTaskGridStateRecord leaves alone cells that a
        // different task owns later.
        grid.stateOwnerTaskId = taskId;
        if (reason == GridTaskStateInboundTarget || reason == GridTaskStateOutboundSource)
        {
            floorTaskRegistry.AssignTaskLayer(pathName, taskId, targetLayer);
        }
        Debug.Log("[SXRGV][TaskState] Track path:" + pathName + " taskId:" + taskId +
                  " reason:" + reason + " layer:" + targetLayer + " pos:" + pos +
                  " originGoods:" + stateRecord.isGoods + " originPreGoods:" + stateRecord.isPreGoods +
                  " current:" + FormatGridData(grid));
    }

    /// <summary>
    /// Success path: releases the task's layer, clears ownership only on cells this task still
    /// owns, and drops its records without touching isGoods or isPreGoods.
    /// </summary>
    private void ClearTaskGridStates(string pathName, long taskId)
    {
        floorTaskRegistry.ReleaseTaskLayer(pathName, taskId);
        if (string.IsNullOrEmpty(pathName) || taskId <= 0 || !gridTaskStateRecordsMap.ContainsKey(pathName))
        {
            return;
        }
        var records = gridTaskStateRecordsMap[pathName];
        foreach (var record in records)
        {
            if (record.taskId != taskId)
            {
                continue;
            }
            var grid = GetGridData(record.pos.x, record.pos.y, record.layer);
            if (grid != null && grid.stateOwnerTaskId == taskId)
            {
                grid.stateOwnerTaskId = 0L;
            }
        }
        int removedCount = records.RemoveAll(record => record.taskId == taskId);
        if (records.Count == 0)
        {
            gridTaskStateRecordsMap.Remove(pathName);
        }
        Debug.Log("[SXRGV][TaskState] Clear path:" + pathName + " taskId:" + taskId + " count:" + removedCount);
    }

    /// <summary>
    /// Puts one cell back unless another task owns it now. Recorded goods are dropped for an
    /// outbound source whose object is gone and for an inbound start cell with no pending inbound
    /// and no object; the pre-mark survives only together with goods, the earlier owner is
    /// restored, and a cell left without goods loses its registered object.
    /// </summary>
    private void RestoreTaskGridStateRecord(string pathName, GridTaskStateRecord record)
    {
        var grid = GetGridData(record.pos.x, record.pos.y, record.layer);
        if (grid == null)
        {
            return;
        }
        if (grid.stateOwnerTaskId != 0L && grid.stateOwnerTaskId != record.taskId)
        {
            Debug.LogWarning("[SXRGV][TaskState] Restore skipped because cell has a newer owner. path:" + pathName +
                             " taskId:" + record.taskId + " currentOwner:" + grid.stateOwnerTaskId +
                             " layer:" + record.layer + " pos:" + record.pos);
            return;
        }
        bool restoredIsGoods = record.isGoods;
        if (restoredIsGoods && record.reason == GridTaskStateOutboundSource && GetGoods(record.layer, record.pos) == null)
        {
            restoredIsGoods = false;
        }
        if (restoredIsGoods && record.reason == "InboundStartGoods" &&
            !HasPendingInboundAt(record.layer, record.pos) && GetGoods(record.layer, record.pos) == null)
        {
            restoredIsGoods = false;
        }
        grid.isGoods = restoredIsGoods;
        grid.isPreGoods = restoredIsGoods ? record.isPreGoods : false;
        grid.stateOwnerTaskId = record.originalOwnerTaskId;
        // 货位布尔值无法区分“本任务新增”和“上一任务保留”；任务失败时必须同步回收仿真层货物对象。
        if (!restoredIsGoods)
        {
            RemoveGoods(record.layer, record.pos);
        }
        Debug.Log("[SXRGV][TaskState] Restore path:" + pathName + " taskId:" + record.taskId +
                  " reason:" + record.reason + " layer:" + record.layer + " pos:" + record.pos +
                  " data:" + FormatGridData(grid));
    }

    /// <summary>
    /// Rollback for one task: releases its layer, restores each of its records and removes them.
    /// Iterating backwards lets RemoveAt run inside the loop.
    /// </summary>
    private void RestoreTaskGridStates(string pathName, long taskId)
    {
        floorTaskRegistry.ReleaseTaskLayer(pathName, taskId);
        if (string.IsNullOrEmpty(pathName) || taskId <= 0 || !gridTaskStateRecordsMap.ContainsKey(pathName))
        {
            return;
        }
        var records = gridTaskStateRecordsMap[pathName];
        for (int i = records.Count - 1; i >= 0; i--)
        {
            if (records[i].taskId != taskId)
            {
                continue;
            }
            RestoreTaskGridStateRecord(pathName, records[i]);
            records.RemoveAt(i);
        }
        if (records.Count == 0)
        {
            gridTaskStateRecordsMap.Remove(pathName);
        }
    }

    private void RestoreTaskGridStatesByPath(string pathName)
    {
        // Restores every task of the path, newest record first, so owner ids unwind from later
        // tasks back to earlier ones before the path's records are removed.
        floorTaskRegistry.ReleaseTaskLayersByPath(pathName);
        if (string.IsNullOrEmpty(pathName) || !gridTaskStateRecordsMap.ContainsKey(pathName))
        {
            return;
        }
        var records = gridTaskStateRecordsMap[pathName];
        // 执行态会被用户取消，但仿真车辆、提升机和RGV协程可能还在补完物理轨迹。
        // 回滚台账只重建数据真相，不释放车位，避免同一物理车位瞬间被重复分配。
        for (int i = records.Count - 1; i >= 0; i--)
        {
            RestoreTaskGridStateRecord(pathName, records[i]);
        }
        gridTaskStateRecordsMap.Remove(pathName);
    }

    /// <summary>
    /// A lift matches if pos is its own cell, is its transfer cell on layer 1, or, for embedded
    /// lifts, lies in the same x within 2 along y; e.g. lift (4,7) covers (4,5) through (4,9). The
    /// transfer check also flags external transfer cells as a side effect.
    /// </summary>
    private bool TryGetTiShengJiByPoint((int x, int y) pos, out (int x, int y) tiShengJi)
    {
        tiShengJi = (-1, -1);
        if (tiShenjiMap.ContainsKey(pos))
        {
            tiShengJi = pos;
            return true;
        }

        foreach (var key in tiShenjiMap.Keys)
        {
            if (TryGetTiShengJiTransferPos(key, pos, 1, out var transferPos) &&
                IsSameGridPos(transferPos, pos))
            {
                tiShengJi = key;
                return true;
            }
            if (IsEmbeddedTiShengJi(key) && key.x == pos.x && Mathf.Abs(key.y - pos.y) <= 2)
            {
                tiShengJi = key;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the key of the first area whose cell list contains the given cell, or (-1,-1).
    /// </summary>
    public (int x, int y) FindAreaPos((int x, int y) area)
    {
        foreach (var pos in mAreaDataMap.Keys)
        {
            var items = mAreaDataMap[pos];
            if (items.Contains(area))
            {
                return pos;
            }
        }

        return (-1, -1);
    }
    
    /// <summary>
    /// 计算两个网格数据点之间的欧几里得距离（直线距离）
    /// </summary>
    public float CalculateEuclideanDistance((int x, int y) pointA, (int x, int y) pointB)
    {
        // 计算坐标差值（使用 float 避免整数除法丢失精度）
        float deltaX = pointB.x - pointA.x;
        // Example: (1,2) to (4,6) gives sqrt(9 + 16) = 5.
        float deltaY = pointB.y - pointA.y;
    
        // 使用勾股定理计算欧几里得距离：sqrt((x2-x1)² + (y2-y1)²)
        return Mathf.Sqrt(deltaX * deltaX + deltaY * deltaY);
    }

    /// <summary>
    /// Cancels a path everywhere: the lifts and shuttles drop its tasks first, then runtime goods
    /// are recycled or rolled back, reservations and ledger entries under that path are released,
    /// and finally tracked cells are restored.
    /// </summary>
    public void RemoveTask(string t_Path)
    {
        if (string.IsNullOrEmpty(t_Path))
        {
            return;
        }

        foreach (var up in tiShenjiMap.Values)
        {
            up.RemoveTask(t_Path);
        }

        foreach (var rgvs in rgvMap.Values)
        {
            foreach (var rgv in rgvs)
            {
                rgv.RemoveTask(t_Path);
            }
        }

        CancelRuntimeTasksByPath(t_Path);
        ReleaseInboundReservationsByPath(t_Path, "RemoveTask:" + t_Path);
        liftTaskLedger.RemoveByPath(t_Path);
        RestoreTaskGridStatesByPath(t_Path);
        Debug.Log("[SXRGV][RemoveTask] 已取消任务并释放楼层占用 path:" + t_Path);
    }

    private void CancelRuntimeTasksByPath(string pathName)
    {
        // The snapshot is copied into a list so the loop is independent of changes made to the
        // runtime state while goods are handled.
        var contexts = new List<SxWarehouseTaskContext>(runtimeState.GetSnapshot());
        foreach (var context in contexts)
        {
            if (context.pathName != pathName || context.goods == null)
            {
                continue;
            }
            context.goods.transform.DOKill();
            // 若货物已登记到仿真层，先移除引用，避免外部资产残留。
            RemoveGoodsReferences(context.goods);
            // Inbound goods leave the warehouse: the layer-1 source cell is cleared and the object
            // goes back to the pool if it is still active. Outbound goods are put back into their
            // source slot.
            if (context.direction == SxWarehouseTaskDirection.Inbound)
            {
                if (IsInMap(context.sourcePos.x, context.sourcePos.y))
                {
                    var sourceGrid = GetGridData(context.sourcePos.x, context.sourcePos.y, 1);
                    sourceGrid.isGoods = false;
                    sourceGrid.isPreGoods = false;
                    sourceGrid.stateOwnerTaskId = 0L;
                }
                context.goods.transform.SetParent(null);
                if (context.goods.activeSelf)
                {
                    Singleton<PoolsManager>.Instance.PushObj(context.goods.transform);
                }
                Debug.Log("[SXRGV][Cancel][InboundRecycled] path:" + pathName + " goods:" + context.goods.name);
            }
            else
            {
                RollbackOutboundGoods(context);
            }
        }
        runtimeState.CancelPath(pathName, null);
    }

    /// <summary>
    /// The layer comes from context.targetLayer and the cell from context.sourcePos. The goods
    /// return to that slot only if it is inside the map and holds no other object; in either
    /// failure case nothing changes and an error is logged.
    /// </summary>
    private void RollbackOutboundGoods(SxWarehouseTaskContext context)
    {
        if (!nodesMap.TryGetValue(context.targetLayer, out var grids) ||
            context.sourcePos.x < 0 || context.sourcePos.x >= grids.GetLength(0) ||
            context.sourcePos.y < 0 || context.sourcePos.y >= grids.GetLength(1))
        {
            Debug.LogError("[SXRGV][Cancel][OutboundRollbackFailed] invalid source. task:" +
                           context.runtimeTaskId + " layer:" + context.targetLayer +
                           " source:" + context.sourcePos);
            return;
        }
        var existing = GetGoods(context.targetLayer, context.sourcePos);
        if (existing != null && existing != context.goods)
        {
            Debug.LogError("[SXRGV][Cancel][OutboundRollbackFailed] source occupied. task:" +
                           context.runtimeTaskId + " layer:" + context.targetLayer +
                           " source:" + context.sourcePos + " existing:" + existing.name);
            return;
        }
        var sourceGrid = grids[context.sourcePos.x, context.sourcePos.y];
        context.goods.transform.SetParent(parentTransform);
        context.goods.transform.localPosition = sourceGrid.position;
        context.goods.SetActive(true);
        sourceGrid.isGoods = true;
        sourceGrid.isPreGoods = false;
        sourceGrid.stateOwnerTaskId = 0L;
        AddGoods(context.targetLayer, context.sourcePos, context.goods);
        Debug.Log("[SXRGV][Cancel][OutboundRolledBack] path:" + context.pathName +
                  " layer:" + context.targetLayer + " source:" + context.sourcePos +
                  " goods:" + context.goods.name);
    }

    /// <summary>
    /// Keys are collected first and removed afterwards, because a Dictionary cannot be changed
    /// while it is being enumerated.
    /// </summary>
    private void RemoveGoodsReferences(GameObject goods)
    {
        foreach (var layerPair in GoodsObjs.Values)
        {
            var toRemove = new List<(int x, int y)>();
            foreach (var positionPair in layerPair)
            {
                if (positionPair.Value == goods)
                {
                    toRemove.Add(positionPair.Key);
                }
            }

            foreach (var position in toRemove)
            {
                layerPair.Remove(position);
            }
        }
    }

    /// <summary>
    /// Brings the simulation back to an empty warehouse without rebuilding the layout: all
    /// registered and managed goods go back to the pool, lifts and shuttles reset their motion,
    /// every registry and cell flag is cleared, lifts are entered in the ledger again, and hasCar
    /// is set again from the shuttles' current cells.
    /// </summary>
    public void ResetMotionState()
    {
        var deactivatedGoods = new HashSet<GameObject>();
        foreach (var layer in GoodsObjs.Values)
        {
            foreach (var item in layer.Values)
            {
                if (item != null)
                {
                    deactivatedGoods.Add(item);
                }
            }
        }
        GoodsObjs.Clear();
        foreach (var lift in tiShenjiMap.Values)
        {
            lift?.ResetMotionState(deactivatedGoods);
        }
        foreach (var rgvs in rgvMap.Values)
        {
            foreach (var rgv in rgvs)
            {
                rgv?.ResetMotionState(deactivatedGoods);
            }
        }
        runtimeState.Clear(deactivatedGoods);

        // 收集父节点下仍由仓库管理的货物一并回收。
        if (parentTransform != null)
        {
            // Managed goods still under the parent are collected as well, except those flagged
            // external; the HashSet keeps each object once.
            var visibleGoods = parentTransform.GetComponentsInChildren<SxWarehouseManagedGoods>(true);
            foreach (var item in visibleGoods)
            {
                if (item != null && !item.IsExternal)
                {
                    deactivatedGoods.Add(item.gameObject);
                }
            }
        }

        foreach (var item in deactivatedGoods)
        {
            if (item == null)
            {
                continue;
            }
            // 回收前停止货物上的动画，避免旧tween在重置后引用已回收对象。
            item.transform.DOKill();
            item.transform.SetParent(null);
            Singleton<PoolsManager>.Instance.PushObj(item.transform);
        }

        floorTaskRegistry.Clear();
        liftTaskLedger.Clear();
        foreach (var lift in tiShenjiMap.Keys)
        {
            // Clearing the ledger drops lift registrations, so each known lift is registered again
            // to keep ledger checks working without calling SetTiShengJi.
            liftTaskLedger.RegisterLift(lift);
        }
        pendingExternalInboundReadyLiftSet.Clear();
        inboundEntryFailureLogKeys.Clear();
        unreachableInboundTargets.Clear();
        gridTaskStateRecordsMap.Clear();
        foreach (var grids in nodesMap.Values)
        {
            for (int x = 0; x < grids.GetLength(0); x++)
            {
                for (int y = 0; y < grids.GetLength(1); y++)
                {
                    var grid = grids[x, y];
                    grid.isGoods = false;
                    grid.isPreGoods = false;
                    grid.stateOwnerTaskId = 0L;
                    grid.hasCar = false;
                    // Pathfinding fields are reset along with the flags, so the next search starts
                    // from clean values.
                    grid.GCost = int.MaxValue;
                    grid.HCost = 0;
                    grid.Parent = null;
                }
            }
        }
        foreach (var rgvs in rgvMap.Values)
        {
            foreach (var rgv in rgvs)
            {
                if (rgv == null)
                {
                    continue;
                }
                var pos = rgv.GetPos();
                if (nodesMap.TryGetValue(rgv.Layer, out var carLayerGrids) &&
                    pos.x >= 0 && pos.x < carLayerGrids.GetLength(0) &&
                    pos.y >= 0 && pos.y < carLayerGrids.GetLength(1))
                {
                    carLayerGrids[pos.x, pos.y].hasCar = true;
                }
            }
        }
        Debug.Log("[SXRGV][GridMap][ResetMotionState] goodsRecycled:" + deactivatedGoods.Count +
                  " lifts:" + tiShenjiMap.Count + " layers:" + nodesMap.Count);
    }
    
    /// <summary>
    /// Picks the area start cell nearest to the reference point that has work: for inbound, any
    /// HuoJia cell without goods, pre-mark or quarantine; for outbound, a slot that
    /// GetNearestReachableOutboundPos can pick. Returns (-1,-1) if no area qualifies.
    /// </summary>
    public (int x,int y) GetAreaPos(int layer,(int x, int y) area,bool isPutGoods)
    {
        float far = -1;
        (int x, int y) resPos = (-1, -1);
        foreach (var pos in mAreaDataMap.Keys)
        {
            bool hasEmpty = false;
            if (isPutGoods)
            {
                foreach (var item in mAreaDataMap[pos])
                {
                    var grid = GetGridData(item.Item1,item.Item2,layer);
                    if (grid.type == GridType.HuoJia && !grid.isGoods && !grid.isPreGoods &&
                        !IsInboundTargetQuarantined(layer, item))
                    {
                        hasEmpty = true;
                        break;
                    }
                }
            }
            else
            {
                if (mAreaMap.ContainsKey(pos))
                {
                    var node = GetNearestReachableOutboundPos(layer, pos, mAreaMap[pos], area, false);
                    hasEmpty = node.x >= 0 && node.y >= 0;
                }
            }
            if (hasEmpty)
            {
                var dis = CalculateEuclideanDistance(pos, area);
                if (far == -1)
                {
                    far = dis;
                    resPos = pos;
                }
                else
                {
                    if (dis < far)
                    {
                        resPos = pos;
                        far = dis;
                    }
                }
            }
        }

        return resPos;
    }

    /// <summary>
    /// Cell positions are local to parentTransform, so they are transformed into world space here.
    /// </summary>
    public Vector3 GetWorldPos(int x,int y,int layer)
    {
        Vector3 position = nodesMap[layer][x, y].position;
        position = parentTransform.TransformPoint(position);
        return position;
    }

    /// <summary>
    /// 将世界坐标转换为行列索引
    /// </summary>
    /// <param name="position">世界坐标</param>
    /// <param name="row">输出参数：行索引（Y轴方向）</param>
    /// <param name="col">输出参数：列索引（X轴方向）</param>
    /// <param name="tolerance">转换容差，默认0.5单位</param>
    /// <returns>是否成功转换</returns>
    public bool TryPositionToRowCol(Vector3 position, out int row, out int col, float tolerance = 0.5f)
    {
        row = -1;
        col = -1;
        if (!isInit || Width <= 0 || Height <= 0)
        {
            Debug.LogError("Grid map not initialized!");
            return false;
        }
        
        // 1. 转换X坐标为列索引（Z轴方向）
        // 计算Z轴坐标到列索引的映射
        // 注意：Z轴正方向对应列索引正方向
        float zOffset = -(Width - 1) * 1.5f / 2;
        // Example: Width 7 gives zOffset -4.5, so position.z = 0 maps to round(4.5 / 1.5) = 3.
        int colIndex = Mathf.RoundToInt((position.z - zOffset) / 1.5f);
        
        // 2. 转换Y坐标为行索引（X轴方向）
        // 计算X轴坐标到行索引的映射
        float xOffset = -(Height - 1) * 1.3f / 2;
        // Example: Height 5 gives xOffset -2.6, so position.x = 1.3 maps to round(3.9 / 1.3) = 3.
        int rowIndex = Mathf.RoundToInt((position.x - xOffset) / 1.3f);
        
        // 3. 验证索引范围
        if (colIndex < 0 || colIndex >= Width || rowIndex < 0 || rowIndex >= Height)
        {
            Debug.Log($"Position out of grid: X={position.x}, Z={position.z} -> " +
                      $"rowIndex={rowIndex} (0-{Height-1}), colIndex={colIndex} (0-{Width-1})");
            return false;
        }
        
        // 4. 设置输出参数
        row = rowIndex;
        col = colIndex;
        
        return true;
    }

    /// <summary>
    /// 查找满足 RGV 能到达的放货点。
    /// 内嵌提升机出库时，优先靠近提升机；再选靠近一楼出口的槽位，
    /// 避免入库已经远离出口而出库却仍挑出口附近的货。
    /// </summary>
    public (int x,int y) GetAreaGoodsPos(int layer,(int x, int y) area,bool isPutGoods,(int x,int y) accessPos)
    {
        (int x, int y) resPos = (-1, -1);
        // Returns (-1,-1) for an unset area or one that is missing from either area map; otherwise
        // inbound picks the deepest free slot and outbound the shallowest pickable goods.
        if (area.x == -1 || area.y == -1)
        {
            return resPos;
        }
        if (!mAreaDataMap.ContainsKey(area) || !mAreaMap.ContainsKey(area))
        {
            return resPos;
        }
        var areaData = mAreaMap[area];
        if (isPutGoods)
        {
            return GetDeepestReachableInboundPos(layer, area, areaData, accessPos);
        }
        return GetNearestReachableOutboundPos(layer, area, areaData, accessPos, true);
    }

    /// <summary>
    /// Needs a rail on at least one side. With one rail that side is used; with two, the rail
    /// nearer accessPos along y wins, ties going left. Example: start y 3, yValue 4 → rails at 2
    /// and 7; access y 5 gives distances 3 and 2, so the right side.
    /// </summary>
    private bool TryResolveAreaEntrySide(AreaData areaData, (int x, int y) accessPos, out bool enterFromLeft)
    {
        enterFromLeft = false;
        if (!areaData.leftGuiDao && !areaData.rightGuiDao)
        {
            return false;
        }
        if (areaData.leftGuiDao != areaData.rightGuiDao)
        {
            enterFromLeft = areaData.leftGuiDao;
            return true;
        }
        // 两侧都有轨道时，选择离接货站位更近的一侧。
        int startY = areaData.startPoint.y;
        int endY = startY + areaData.yValue - 1;
        int leftRailY = startY - 1;
        int rightRailY = endY + 1;
        enterFromLeft = Mathf.Abs(accessPos.y - leftRailY) <= Mathf.Abs(accessPos.y - rightRailY);
        return true;
    }

    /// <summary>
    /// Scans each column from the entry side and takes the first goods it meets, stopping at a cell
    /// outside the area, a missing cell or a pre-marked cell. The shallowest candidate wins, then
    /// the column nearest accessPos along x. Stale goods flags with no object, car or pending
    /// inbound are cleared on the way.
    /// </summary>
    private (int x, int y) GetNearestReachableOutboundPos(int layer, (int x, int y) area, AreaData areaData,
        (int x, int y) accessPos, bool writeLog)
    {
        (int x, int y) resPos = (-1, -1);
        if (!TryResolveAreaEntrySide(areaData, accessPos, out var enterFromLeft))
        {
            if (writeLog)
            {
                Debug.LogWarning("[SXRGV][OutboundSlot] 区域两侧都没有轨道 layer:" + layer +
                                 " area:" + area + " access:" + accessPos);
            }
            return resPos;
        }
        int startY = areaData.startPoint.y;
        int endY = startY + areaData.yValue - 1;
        int bestDepth = int.MaxValue;
        int bestXDistance = int.MaxValue;
        var availableItems = mAreaDataMap[area];
        for (int x = areaData.startPoint.x; x < areaData.startPoint.x + areaData.xValue; x++)
        {
            (int x, int y) candidate = (-1, -1);
            int candidateDepth = -1;
            // 从出口一侧向里扫描，取第一件可出库的货物。
            for (int depth = 0; depth < areaData.yValue; depth++)
            {
                int y = enterFromLeft ? startY + depth : endY - depth;
                var itemPos = (x, y);
                if (!availableItems.Contains(itemPos))
                {
                    break;
                }
                var itemGrid = GetGridData(x, y, layer);
                if (itemGrid == null)
                {
                    break;
                }
                // 迁移或数据残留可能在真实容器不存在时保留isGoods；真实存在检查优先于旧标记。
                if (itemGrid.isGoods && !itemGrid.isPreGoods && !itemGrid.hasCar &&
                    !HasPendingInboundAt(layer, itemPos) && GetGoods(layer, itemPos) == null)
                {
                    itemGrid.isGoods = false;
                }
                if (itemGrid.isPreGoods)
                {
                    break;
                }
                if (itemGrid.isGoods)
                {
                    candidate = itemPos;
                    candidateDepth = depth;
                    break;
                }
            }
            int xDistance = Mathf.Abs(x - accessPos.x);
            // Example: depths 2 and 1 in columns 5 and 8 with access x 5 pick column 8; equal
            // depths pick column 5.
            if (candidateDepth >= 0 &&
                (candidateDepth < bestDepth ||
                 (candidateDepth == bestDepth && xDistance < bestXDistance)))
            {
                resPos = candidate;
                bestDepth = candidateDepth;
                bestXDistance = xDistance;
            }
        }
        if (writeLog)
        {
            Debug.Log("[SXRGV][OutboundSlot] layer:" + layer + " area:" + area + " access:" + accessPos +
                      " exitTo:" + (enterFromLeft ? "left" : "right") + " selected:" + resPos +
                      " depth:" + (bestDepth == int.MaxValue ? -1 : bestDepth));
        }
        return resPos;
    }

    /// <summary>
    /// Scans each column from the entry side until a cell holds goods or a pre-mark; the last free,
    /// non-quarantined cell before that is the column's candidate, so slots fill from the far end.
    /// The deepest candidate wins, then the column nearest accessPos along x.
    /// </summary>
    private (int x, int y) GetDeepestReachableInboundPos(int layer, (int x, int y) area, AreaData areaData,
        (int x, int y) accessPos)
    {
        int startY = areaData.startPoint.y;
        int endY = startY + areaData.yValue - 1;
        if (!TryResolveAreaEntrySide(areaData, accessPos, out var enterFromLeft))
        {
            Debug.LogWarning("[SXRGV][InboundSlot] 区域两侧都没有轨道 layer:" + layer +
                             " area:" + area + " access:" + accessPos);
            return (-1, -1);
        }
        (int x, int y) resPos = (-1, -1);
        int bestDepth = -1;
        int bestXDistance = int.MaxValue;
        var availableItems = mAreaDataMap[area];

        for (int x = areaData.startPoint.x; x < areaData.startPoint.x + areaData.xValue; x++)
        {
            (int x, int y) candidate = (-1, -1);
            int candidateDepth = -1;
            for (int depth = 0; depth < areaData.yValue; depth++)
            {
                int y = enterFromLeft ? startY + depth : endY - depth;
                var slotPos = (x, y);
                if (!availableItems.Contains(slotPos))
                {
                    break;
                }
                var slotGrid = GetGridData(x, y, layer);
                if (slotGrid.isGoods && !slotGrid.isPreGoods && !slotGrid.hasCar &&
                    !HasPendingInboundAt(layer, slotPos) && GetGoods(layer, slotPos) == null)
                {
                    slotGrid.isGoods = false;
                }
                // 已进入区域的物料不能被新的入库目标覆盖。
                if (slotGrid.isGoods || slotGrid.isPreGoods)
                {
                    break;
                }
                // Quarantined cells are passed over without ending the scan, so a free cell behind
                // one can still be picked; e.g. a column of 4 with goods at depth 3 and depth 2
                // quarantined yields depth 1.
                if (!IsInboundTargetQuarantined(layer, slotPos))
                {
                    candidate = slotPos;
                    candidateDepth = depth;
                }
            }
            int xDistance = Mathf.Abs(x - accessPos.x);
            // A column with no candidate keeps depth -1 and can never beat an existing result.
            if (candidateDepth > bestDepth ||
                (candidateDepth == bestDepth && candidateDepth >= 0 && xDistance < bestXDistance))
            {
                resPos = candidate;
                bestDepth = candidateDepth;
                bestXDistance = xDistance;
            }
        }

        Debug.Log("[SXRGV][InboundSlot] layer:" + layer + " area:" + area +
                  " access:" + accessPos + " enterFrom:" + (enterFromLeft ? "left" : "right") +
                  " selected:" + resPos + " depth:" + bestDepth);
        return resPos;
    }

    private bool IsInboundTargetQuarantined(int targetLayer, (int x, int y) pos)
    {
        return unreachableInboundTargets.TryGetValue(targetLayer, out var positions) && positions.Contains(pos);
    }

    /// <summary>
    /// The per-layer set is created on first use; quarantined cells stay excluded until
    /// ClearTiShengJi or ResetMotionState empties the map.
    /// </summary>
    private void QuarantineInboundTarget(int targetLayer, (int x, int y) pos)
    {
        if (!unreachableInboundTargets.TryGetValue(targetLayer, out var positions))
        {
            positions = new HashSet<(int x, int y)>();
            unreachableInboundTargets.Add(targetLayer, positions);
        }
        positions.Add(pos);
    }

    public bool CanPutGoods(int layer, int x, int y)
    {
        return CanPutGoods(layer, x, y, false);
    }

    /// <summary>
    /// Normal mode needs no goods and no pre-mark. canPutOnGoods mode ignores the pre-mark but
    /// needs no car and no goods.
    /// </summary>
    public bool CanPutGoods(int layer, int x, int y, bool canPutOnGoods)
    {
        var grids = nodesMap[layer];
        if (canPutOnGoods)
        {
            // 允许放到预占位时，只要求该格无车且无货。
            return !grids[x, y].hasCar && !grids[x, y].isGoods;
        }
        if (!grids[x, y].isGoods && !grids[x, y].isPreGoods)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Exit cells are always on layer 1; both flags are cleared and any registered object is
    /// removed from that cell.
    /// </summary>
    private void ClearOutGoodsPos((int x, int y) pos)
    {
        var grid = GetGridData(pos.x, pos.y, 1);
        if (grid == null)
        {
            return;
        }
        grid.isGoods = false;
        grid.isPreGoods = false;
        RemoveGoods(1, pos);
        Debug.Log("[SXRGV][OutPos] Clear pos:" + pos + " data:" + FormatGridData(grid));
    }

    /// <summary>
    /// 必须以返回值判断出库目标是否真正预留；仅检查duplicate不能防止多个载货台争用同一货位。
    /// </summary>
    private bool TryMarkOutGoodsPos((int x, int y) pos, string pathName, long taskId)
    {
        // Fails if the cell is missing or already has goods or a pre-mark, so two outbound tasks
        // cannot share one exit cell. The cell is tracked before it is pre-marked so a rollback
        // brings back its free state.
        var grid = GetGridData(pos.x, pos.y, 1);
        if (grid == null || grid.isGoods || grid.isPreGoods)
        {
            Debug.LogWarning("[SXRGV][OutPos] Reserve rejected path:" + pathName +
                             " pos:" + pos + " data:" + FormatGridData(grid));
            return false;
        }
        TrackTaskGridState(pathName, taskId, 1, pos, "OutboundTargetPreGoods");
        grid.isPreGoods = true;
        Debug.Log("[SXRGV][OutPos] Reserve path:" + pathName + " pos:" + pos + " data:" + FormatGridData(grid));
        return true;
    }

    /// <summary>
    /// The layer-1 start cell is tracked before being flagged, so a rollback can undo the flag with
    /// the InboundStartGoods rules.
    /// </summary>
    private GridData MarkInboundStartGoods((int x, int y) pos, string pathName, long taskId)
    {
        var grid = GetGridData(pos.x, pos.y, 1);
        if (grid == null)
        {
            return null;
        }
        TrackTaskGridState(pathName, taskId, 1, pos, "InboundStartGoods");
        grid.isGoods = true;
        grid.isPreGoods = false;
        Debug.Log("[SXRGV][InboundStart] Mark path:" + pathName + " pos:" + pos + " data:" + FormatGridData(grid));
        return grid;
    }

    /// <summary>
    /// Clears both flags on a layer-1 cell without touching its owner id or tracking records.
    /// </summary>
    private void ClearInboundStartGoods((int x, int y) pos, string pathName, string reason)
    {
        var grid = GetGridData(pos.x, pos.y, 1);
        if (grid == null)
        {
            return;
        }
        grid.isGoods = false;
        grid.isPreGoods = false;
        Debug.Log("[SXRGV][InboundStart] Clear path:" + pathName + " reason:" + reason + " pos:" + pos + " data:" + FormatGridData(grid));
    }

    /// <summary>
    /// Outside the map a tag is returned instead of a lookup, so logging never reaches
    /// GetGridData's error path.
    /// </summary>
    public string DebugGridData(int layer, (int x, int y) pos)
    {
        if (!IsInMap(pos.x, pos.y))
        {
            return "outOfMap:" + pos;
        }
        var grid = GetGridData(pos.x, pos.y, layer);
        return FormatGridData(grid);
    }

    /// <summary>
    /// Builds one diagnostic string: both cells' flags, the direct move check, the move checks with
    /// their four neighbours, and a walk along y from each towards a main-track cell.
    /// </summary>
    public string DebugRgvPathFail(int targetLayer, (int x, int y) startPos, (int x, int y) targetPos, sxRgv rgv)
    {
        List<string> values = new List<string>();
        if (!nodesMap.ContainsKey(targetLayer))
        {
            return "layer:" + targetLayer + " 不存在";
        }
        var startData = GetGridData(startPos.x, startPos.y, targetLayer);
        var targetData = GetGridData(targetPos.x, targetPos.y, targetLayer);
        values.Add("startData:" + FormatGridData(startData));
        values.Add("targetData:" + FormatGridData(targetData));
        if (startData != null && targetData != null)
        {
            values.Add("direct:" + FormatMoveCheck(startData, targetData, rgv));
            values.Add("startNeighbors:" + FormatNeighborMoveChecks(targetLayer, startData, rgv, true));
            values.Add("targetNeighbors:" + FormatNeighborMoveChecks(targetLayer, targetData, rgv, false));
            values.Add("startMainTrackProbe:" + FormatMainTrackProbe(targetLayer, startData, rgv));
            values.Add("targetMainTrackProbe:" + FormatMainTrackProbe(targetLayer, targetData, rgv));
        }
        return string.Join(" | ", values);
    }

    private string FormatNeighborMoveChecks(int targetLayer, GridData center, sxRgv rgv, bool fromCenter)
    {
        var node = nodesMap[targetLayer];
        var values = new List<string>();
        // Neighbours outside the map are skipped by AddNeighborMoveCheck; fromCenter sets whether
        // each move is checked out of center or into it.
        AddNeighborMoveCheck(values, node, center, center.x, center.y - 1, rgv, fromCenter);
        AddNeighborMoveCheck(values, node, center, center.x, center.y + 1, rgv, fromCenter);
        AddNeighborMoveCheck(values, node, center, center.x - 1, center.y, rgv, fromCenter);
        AddNeighborMoveCheck(values, node, center, center.x + 1, center.y, rgv, fromCenter);
        return string.Join(" ; ", values);
    }

    private string FormatMainTrackProbe(int targetLayer, GridData center, sxRgv rgv)
    {
        if (center.isMainTrack)
        {
            return "(" + center.x + "," + center.y + ") 已在主轨道 " + FormatGridData(center);
        }
        var node = nodesMap[targetLayer];
        var values = new List<string>();
        values.Add(FormatMainTrackProbeDirection(node, center, rgv, -1));
        values.Add(FormatMainTrackProbeDirection(node, center, rgv, 1));
        return string.Join(" ; ", values);
    }

    /// <summary>
    /// Walks one way along y from center, checking each step against the previous cell, and stops
    /// at the first blocked step, the first main-track cell or the map edge.
    /// </summary>
    private string FormatMainTrackProbeDirection(GridData[,] node, GridData center, sxRgv rgv, int yStep)
    {
        var values = new List<string>();
        GridData previous = center;
        int y = center.y + yStep;
        string directionName = yStep < 0 ? "left" : "right";
        while (y >= 0 && y < Height)
        {
            var candidate = node[center.x, y];
            string failReason = candidate.GetUnwalkableReason(previous, rgv);
            values.Add("(" + candidate.x + "," + candidate.y + ") " + FormatGridData(candidate) +
                       " move:" + (string.IsNullOrEmpty(failReason) ? "可走" : "不可走:" + failReason));
            if (!string.IsNullOrEmpty(failReason))
            {
                return directionName + "[" + string.Join(" -> ", values) + "] stop:" + failReason;
            }
            if (candidate.isMainTrack)
            {
                return directionName + "[" + string.Join(" -> ", values) + "] foundMainTrack";
            }
            previous = candidate;
            y += yStep;
        }
        return directionName + "[" + string.Join(" -> ", values) + "] stop:到边界仍未找到主轨道";
    }

    private void AddNeighborMoveCheck(List<string> values, GridData[,] node, GridData center, int x, int y, sxRgv rgv, bool fromCenter)
    {
        if (x < 0 || x >= Width || y < 0 || y >= Height)
        {
            return;
        }
        var candidate = node[x, y];
        values.Add(fromCenter ? FormatMoveCheck(center, candidate, rgv) : FormatMoveCheck(candidate, center, rgv));
    }

    /// <summary>
    /// An empty unwalkable reason means the move from `from` into `to` is allowed.
    /// </summary>
    private string FormatMoveCheck(GridData from, GridData to, sxRgv rgv)
    {
        if (from == null || to == null)
        {
            return "null";
        }
        string failReason = to.GetUnwalkableReason(from, rgv);
        return "(" + from.x + "," + from.y + ")->(" + to.x + "," + to.y + ") " +
               (string.IsNullOrEmpty(failReason) ? "可走" : "不可走:" + failReason) +
               " from:" + FormatGridData(from) + " to:" + FormatGridData(to);
    }

    private string FormatGridData(GridData data)
    {
        if (data == null)
        {
            return "null";
        }
        return "type:" + data.type + " isGoods:" + data.isGoods + " isPreGoods:" + data.isPreGoods +
               " hasCar:" + data.hasCar + " transfer:" + data.isTiShengJiTransfer +
               " mainTrack:" + data.isMainTrack;
    }

    /// <summary>
    /// 获取目标位置坐标--参数是网格坐标
    /// </summary>
    /// <param name="layer"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public Vector3 GetTargetPos(int layer,int x, int y)
    {
        return GetWorldPos(x, y, layer);
    }


    public void ClearGoods()
    {
        if (GoodsObjs.Count > 0)
        {
            foreach (var obj in GoodsObjs.Values)
            {
                foreach (var item in obj.Values)
                {
                    Singleton<PoolsManager>.Instance.PushObj(item.transform);
                }
            }
        }

        GoodsObjs.Clear();
        foreach (var layer in nodesMap.Values)
        {
            for(int i = 0; i < Width; i++)
            {
                for(int j = 0; j < Height; j++)
                {
                    var grid = layer[i, j];
                    if (grid.type == GridType.HuoJia)
                    {
                        grid.isGoods = false;
                    }
                }
            }
        }

    }

    /// <summary>
    /// Children are destroyed from the last index down; Unity's Destroy is deferred to the end of
    /// the frame, so childCount does not change during the loop.
    /// </summary>
    public static void ClearChildren(Transform target)
    {
        Debug.Log("[GridMap][ClearChildren] ClearChildren");
        if (target == null)
        {
            return;
        }

        for (int i = target.childCount - 1; i >= 0; i--)
        {
            UnityEngine.Object.Destroy(target.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Clears existing shuttles first, so the rgvMap.Add calls below do not meet existing keys. On
    /// each layer it places up to carCount shuttles, one per area start cell in dictionary order,
    /// initialised with the layer and area and flagged in hasCar; e.g. 4 areas and carCount 1 give
    /// one shuttle per layer.
    /// </summary>
    public void CreateCar(int carCount)
    {
        Debug.Log("[GridMap][CreateCar] Create car:" + carCount);
        ClearCar();
        if (carCount <= 0)
        {
            return;
        }
        for (int i = 1; i <= layer; i++)
        {
            List<sxRgv> rgvs = new List<sxRgv>();
            GridData[,] grids = nodesMap[i];
            //读取巷道数据
            int index = 0;
            foreach (var area in mAreaDataMap.Keys)
            {
                var grid = GetGridData(area.Item1, area.Item2, i);
                var go = Singleton<PoolsManager>.Instance.NewObjFromAssetBundle("四向穿梭车", null);
                sxRgv sxRgv = go.gameObject.GetComponent<sxRgv>();
                go.transform.parent = carTransform;
                go.transform.localPosition = new Vector3(grid.position.x, grid.position.y - 0.128f,
                    grid.position.z);
                go.transform.localRotation = Quaternion.Euler(0, 90, 0);
                sxRgv.OnInit(this, i, (area.Item1, area.Item2));
                if (rgvAreaMap.ContainsKey(i))
                {
                    rgvAreaMap[i].Add(area, sxRgv);
                }
                else
                {
                    var dic = new Dictionary<(int, int), sxRgv>();
                    dic.Add(area, sxRgv);
                    rgvAreaMap.Add(i, dic);
                }

                rgvs.Add(sxRgv);
                grid.hasCar = true;
                index++;
                if (index >= carCount)
                {
                    break;
                }
            }

            rgvMap.Add(i, rgvs);
        }

        int num = 0;
        foreach (var dic in rgvMap.Values)
        {
            num += dic.Count;
        }
        Debug.Log("创建车辆：" + num);
    }

    /// <summary>
    /// Returns every shuttle to the pool and empties both shuttle maps; with no shuttles registered
    /// it does nothing.
    /// </summary>
    public void ClearCar()
    {
        if (rgvMap.Count == 0)
        {
            return;
        }
        int num = 0;
        foreach (var dic in rgvMap.Values)
        {
            num += dic.Count;
        }
        Debug.Log("减少车辆：" + num);
        foreach (var item in rgvMap.Values)
        {
            foreach (var item1 in item)
            {
                Singleton<PoolsManager>.Instance.PushObj(item1.transform);
            }
            item.Clear();
        }

        rgvMap.Clear();
        rgvAreaMap.Clear();
    }

    /// <summary>
    /// 在巷道里创建货物
    /// </summary>
    public void CreateGoods(int rate,string goodsName)
    {
        // Fills each area on every layer to rate percent of its cells, rounded down; e.g. 36 cells
        // at 50 give 18 goods and 35 give 17. Previous goods are cleared first, and rate 0 leaves
        // the warehouse empty.
        ClearGoods();
        if (rate == 0)
            return;
        for(int k = 1; k <= layer; k++ )
        { 
            List<GameObject> goods = new List<GameObject>();
            foreach(var area in mAreaMap.Keys)
            {
                int index = 0;
                var num = (int)(mAreaDataMap[area].Count * (rate / 100f));
                var item = mAreaMap[area];
                //四向车真正放货的地方在左出库口
                if (item.leftGuiDao)
                {
                    // Areas with a left rail fill each column from its last y backwards, leaving
                    // the cells next to the left rail empty last; other areas fill from the first
                    // y.
                    for(int x = 0; x < item.xValue; x++)
                    {
                        for (int y = item.yValue - 1; y >= 0; y--)
                        {
                            if (index >= num)
                                break;
                            var pos = (area.Item1 + x, area.Item2 + y);
                            var gridData = GetGridData(pos.Item1, pos.Item2,k);
                            if (gridData == null)
                            {
                                Debug.Log("坐标超出范围：" + pos);
                                // A missing cell stops the whole method, leaving goods already
                                // created in place.
                                return;
                            }
                            var o = Singleton<PoolsManager>.Instance.NewObjFromAssetBundle(goodsName, null);
                            o.transform.parent = parentTransform;
                            o.transform.localPosition = gridData.position;
                            o.gameObject.SetActive(true);
                            goods.Add(o.gameObject);
                            index++;
                            gridData.isGoods = true;
                            AddGoods(k,pos,o.gameObject);
                            if (index >= num)
                                break;
                        }
                    }
                }
                else
                {
                    for(int x = 0; x < item.xValue; x++)
                    {
                        for(int y = 0; y < item.yValue; y++)
                        {
                            if (index >= num)
                                break;
                            var pos = (area.Item1 + x, area.Item2 + y);
                            var gridData = GetGridData(pos.Item1, pos.Item2, k);
                            var o = Singleton<PoolsManager>.Instance.NewObjFromAssetBundle(goodsName,null);
                            o.transform.parent = parentTransform;
                            o.transform.localPosition = gridData.position;
                            goods.Add(o.gameObject);
                            index++;
                            gridData.isGoods = true;
                            AddGoods(k,pos,o.gameObject);
                            if (index >= num)
                                break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Marks the object as managed, then removes it from any other layer or cell so each object is
    /// registered at one position only, and finally stores it at (layer, pos); a null object is
    /// ignored.
    /// </summary>
    public void AddGoods(int layer, (int x, int y) pos, GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        var managedGoods = obj.GetComponent<SxWarehouseManagedGoods>();
        if (managedGoods == null)
        {
            managedGoods = obj.AddComponent<SxWarehouseManagedGoods>();
        }
        managedGoods.SetManaged();
        foreach (var layerPair in GoodsObjs)
        {
            var remove = new List<(int x, int y)>();
            foreach (var goodsPair in layerPair.Value)
            {
                if (goodsPair.Value == obj && (layerPair.Key != layer || !IsSameGridPos(goodsPair.Key, pos)))
                {
                    remove.Add(goodsPair.Key);
                }
            }
            foreach (var removedPos in remove)
            {
                layerPair.Value.Remove(removedPos);
            }
        }
        if (GoodsObjs.ContainsKey(layer))
        {
            DicExtends.Set(GoodsObjs[layer],pos,obj,false);
        }
        else
        {
            var dic = new Dictionary<(int, int), GameObject>();
            DicExtends.Set(dic,pos,obj,false);
            GoodsObjs.Add(layer,dic);
        }
    }

    /// <summary>
    /// Only unregisters the object; the cell flags and the GameObject itself are not touched.
    /// </summary>
    public void RemoveGoods(int layer, (int x, int y) pos)
    {
        if (GoodsObjs.ContainsKey(layer))
        {
            var dic = GoodsObjs[layer];
            if (dic.ContainsKey(pos))
            {
                dic.Remove(pos);
            }
        }
    }

    public GameObject GetGoods(int layer, (int x, int y) pos)
    {
        if (GoodsObjs.ContainsKey(layer))
        {
            var dic = GoodsObjs[layer];
            if (dic.ContainsKey(pos))
            {
                return dic[pos];
            }
        }

        return null;
    }

    /// <summary>
    /// 根据楼层返回高度
    /// </summary>
    /// <param name="layer"></param>
    /// <returns></returns>
    public float GetFloorHeight(int layer)
    {
        // World height of the parent plus the layer's offset minus a fixed 0.37; layer is 1-based.
        var posy = parentTransform.position.y;//整个仓库的高度
        var height = YArray[layer - 1];//获取到目标层的高度
        return posy + height- 0.37f; //高度格挡距离
    }

    /// <summary>
    /// 开启获取货物任务
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="tiShengJiTask"></param>
    public void StartGetGoods(int x,int y,TiShengJiTask tiShengJiTask)
    {
        if (tiShenjiMap.ContainsKey((x, y)))
        {
            var to = tiShenjiMap[(x, y)];
        }
    }
    
    /// <summary>获取指定节点的 四个方向 邻居节点</summary>
    public List<GridData> GetNeighbors(int layer,GridData node,sxRgv sxRgv)
    {
        // Returns the up to four orthogonal neighbours inside the map that IsWalkable accepts when
        // coming from node for this shuttle.
        var items = nodesMap[layer];
        List<GridData> neighbors = new List<GridData>();
        if (node.y > 0)  // 下方
            neighbors.Add(items[node.x, node.y - 1]);
        if (node.y < Height - 1)  // 上方
            neighbors.Add(items[node.x, node.y + 1]);
        if (node.x > 0)  // 左方
            neighbors.Add(items[node.x - 1, node.y]);
        if (node.x < Width - 1)  // 右方
            neighbors.Add(items[node.x + 1, node.y]);
        return neighbors.Where(n => n.IsWalkable(node, sxRgv)).ToList();
    }

    /// <summary>
    /// False when the layer has no shuttle list or any other shuttle on it is moving; true
    /// otherwise, including for a list that holds only sxRgvc.
    /// </summary>
    public bool RGVCanMove(int layer,sxRgv sxRgvc)
    {
        if (!rgvMap.ContainsKey(layer))
        {
            return false;
        }
        foreach (var item in rgvMap[layer])
        {
            if (item != sxRgvc && item.isMove)
            {
                return false;
            }
        }

        return true;
    }
    /// <summary>
    /// Cell arrays per layer, keyed 1..layer and indexed [x, y] with the border ring included.
    /// </summary>
    public Dictionary<int, GridData[,]> nodesMap = new Dictionary<int, GridData[,]>();
    public int CarSpeed = 150;
    public int liftingSpeed = 150;
    /// <summary>
    /// Area start cell → every HuoJia cell of that area, filled by CreateAreaData from layer 1.
    /// </summary>
    Dictionary<(int, int), List<(int, int)>> mAreaDataMap = new Dictionary<(int, int), List<(int, int)>>();
    /// <summary>
    /// Area start cell → extents and rail sides, with the same keys as mAreaDataMap.
    /// </summary>
    private Dictionary<(int, int), AreaData> mAreaMap = new Dictionary<(int, int), AreaData>();
    private Dictionary<(int x, int y), TiShengjI> tiShenjiMap = new Dictionary<(int x, int y), TiShengjI>();
    /// <summary>
    /// Open stages per lift, direction, executor and path; TryAdd decides whether a lift may take
    /// more work.
    /// </summary>
    private readonly SxLiftTaskLedger liftTaskLedger = new SxLiftTaskLedger();
    /// <summary>
    /// Issues task ids and holds inbound reservations and the layers assigned to running tasks.
    /// </summary>
    private readonly SxFloorTaskRegistry floorTaskRegistry = new SxFloorTaskRegistry();
    private readonly SxWarehouseRuntimeState runtimeState = new SxWarehouseRuntimeState();
    /// <summary>
    /// External lifts that have a queued move to floor 1 for inbound readiness.
    /// </summary>
    private HashSet<(int x, int y)> pendingExternalInboundReadyLiftSet = new HashSet<(int x, int y)>();
    private readonly HashSet<string> inboundEntryFailureLogKeys = new HashSet<string>();
    /// <summary>
    /// Per-layer inbound targets a shuttle could not reach; these are excluded when choosing slots.
    /// </summary>
    private readonly Dictionary<int, HashSet<(int x, int y)>> unreachableInboundTargets =
        new Dictionary<int, HashSet<(int x, int y)>>();
    /// <summary>
    /// Path name → cell snapshots of that path's tasks, used for restore on failure or cancel.
    /// </summary>
    private Dictionary<string, List<GridTaskStateRecord>> gridTaskStateRecordsMap =
        new Dictionary<string, List<GridTaskStateRecord>>();
    /// <summary>
    /// Layer → cell → goods object; AddGoods keeps each object under one position only.
    /// </summary>
    private Dictionary<int,Dictionary<(int, int), GameObject>> GoodsObjs = new Dictionary<int,Dictionary<(int, int), GameObject>>();
    /// <summary>
    /// Shuttles per layer in creation order.
    /// </summary>
    private Dictionary<int,List<sxRgv>> rgvMap = new Dictionary<int, List<sxRgv>>();
    /// <summary>
    /// Layer → area start cell → the shuttle assigned to that area.
    /// </summary>
    private Dictionary<int, Dictionary<(int, int), sxRgv>> rgvAreaMap = new Dictionary<int, Dictionary<(int, int), sxRgv>>();
}
