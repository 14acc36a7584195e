/*
 * Keeps a shuttle warehouse simulation in step with its shelf settings: it lays out slot, track
 * and station positions, places pooled pallets and cars, registers lifts and buffer stations as
 * devices, and turns stock requests into shuttle tasks. Slot layout comes from GetTheGoodsPos and
 * GetStationPos, which must run before the coroutines that use their dictionaries.
 * UpdateTheNumOfGoodsCoroutine picks occupied slots with GenerateShelvesGridInfos and places
 * pallets. It also uses two thread-pool calculations, CalcGridsForRandomPos and CalcGrids, which
 * report back through the shared isCalced flag and stop on the token set up by StopMyTask.
 * CalcGrids leaves mStorageDic holding, per aisle side, rank and layer, a stack of free slots and
 * a stack of occupied slots. The inbound, outbound and relocation methods pick slots from the tops
 * of those stacks and move the slot models between them before handing each task to
 * MultiShuttleTaskCenterSystem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using ECS;
using static ECS.AnimatorSystem;
using static ECS.MotionSimulationSystem;
using static ECS.VariableRgvShelves_DefComponent;
using SyvoZo;
using UniRx;
using Unity.VisualScripting;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

/// <summary>
/// Scene-wide singleton; other components reach it through MonoSingleton, and the cars, lifts and
/// buffer stations it creates get a reference to it during setup.
/// </summary>
public class MultiShuttleWarehouseSystem : MonoSingleton<MultiShuttleWarehouseSystem>
{
    public MultiRgvShelves_DefComponent _shelvesDefComponent;
    public ECS.DeformationFuncs.MultiRgvShelvesDeformation _shelvesDeformation;
    public Transform _goodsRoot;
    public Transform _carsRoot;
    public Transform _verticalBeamRoot;
    public Transform _goodsLiftingRoot;
    public Transform _switchLevelLiftingRoot;
    public Transform _bufferStationRoot;
    /// <summary>
    /// Largest column reach drawn so far by GenerateShelvesGridInfos. It only grows, and when the
    /// stock shrinks, pallets whose column is beyond it are returned to the pool.
    /// </summary>
    private int mShowRankNum;
    /// <summary>
    /// Set false when a background calculation starts and true only when it finishes without
    /// exception; the coroutine polls it because the task itself is not awaited by Unity.
    /// </summary>
    private bool isCalced;
    /// <summary>
    /// True once a full stock rebuild has finished; InitGridInfo skips rebuilding while it is set
    /// and the stock is not empty.
    /// </summary>
    private bool isInitGridInfo;
    private Coroutine _updateNumOfGoodsCoroutine;
    private Coroutine _updateNumOfCarsCoroutine;
    /// <summary>
    /// Source of the token in ct; StopMyTask replaces both, and the background calculations check
    /// ct between steps.
    /// </summary>
    private CancellationTokenSource cts;
    private CancellationToken ct;
    public MultiShuttleTaskCenterSystem _taskCenterSystem;
    public WarehouseDevModels _warehouseDevModels;

    /// <summary>
    /// Keyed by "aisle-side-rank-layer", where side 0 is the two rows left of the track and side 1
    /// the two on the right. Index 0 of each list is the stack of free slots, index 1 the stack of
    /// occupied slots, and each top is the next slot a shuttle can reach.
    /// </summary>
    public readonly Dictionary<string, List<Stack<StorageModel>>> mStorageDic =
        new Dictionary<string, List<Stack<StorageModel>>>();

    /// <summary>
    /// Occupied slots chosen by the latest GenerateShelvesGridInfos run; _oldGoodsGridIndex keeps
    /// the previous run so only the difference gets new or released pallets.
    /// </summary>
    private readonly List<VariableRgvShelvesGridInfo> _goodsGridIndex = new List<VariableRgvShelvesGridInfo>();
    private List<VariableRgvShelvesGridInfo> _oldGoodsGridIndex = new List<VariableRgvShelvesGridInfo>();

    /// <summary>
    /// Occupied slots keyed "aisle-row-rank-layer". During a rebuild it is made to point at the
    /// same dictionary as t_oldStorageModels, so adds and removes go to both.
    /// </summary>
    private Dictionary<string, StorageModel> t_storageModels =
        new Dictionary<string, StorageModel>();

    private Dictionary<string, StorageModel> t_oldStorageModels =
        new Dictionary<string, StorageModel>();

    /// <summary>
    /// One model for every slot in _goodsPosDictRule, occupied or not, under the same
    /// "aisle-row-rank-layer" key; CalcGrids builds the stacks from these objects.
    /// </summary>
    private Dictionary<string, StorageModel> t_allStorageModels =
        new Dictionary<string, StorageModel>();

    /// <summary>
    /// One entry per "aisle-side-rank-layer" stack holding how many rows have been filled from the
    /// left side (Item1) and from the right side (Item2) while generating stock.
    /// </summary>
    private Dictionary<string, Tuple<int, int>> t_trackLeftAndRightNumDic =
        new Dictionary<string, Tuple<int, int>>();

    #region 电气识别区分标志

    public float _mainTrackHeightOffset;

    #endregion

    private readonly CompositeDisposable _disposable = new CompositeDisposable();

    public List<float> _goodsLevelPosList = new List<float>();
    public List<float> _hoistLevelWorldPosList = new List<float>();
    public List<float> _goodsLevelWorldPosList = new List<float>();
    public List<Vector3> _stationRowPosList = new List<Vector3>();
    public List<Vector3> _trackPosList = new List<Vector3>();
    /// <summary>
    /// Local slot positions for one level, keyed "row-rank" with the row counted across all aisles;
    /// GetTheGoodsPos adds each level height to them.
    /// </summary>
    public readonly Dictionary<string, Vector3> _goodsSingLevelPosDict = new Dictionary<string, Vector3>();
    /// <summary>
    /// Shuttle positions keyed "track-level", built from _trackPosList and _goodsLevelPosList.
    /// </summary>
    private readonly Dictionary<string, Vector3> _trackPosDict = new Dictionary<string, Vector3>();
    /// <summary>
    /// Slot positions for every level, keyed "globalRow-rank-level".
    /// </summary>
    private readonly Dictionary<string, Vector3> _goodsPosDict = new Dictionary<string, Vector3>();
    /// <summary>
    /// Buffer station positions keyed "aisle-side-level", filled by GetStationPos.
    /// </summary>
    public readonly Dictionary<string, Vector3> _stationPosDict = new Dictionary<string, Vector3>();
    /// <summary>
    /// Slot positions keyed "aisle-row-rank-layer", where row counts 0 to 3 inside one aisle; this
    /// is the address format used by pallets and by the storage models.
    /// </summary>
    public readonly Dictionary<string, Vector3> _goodsPosDictRule = new Dictionary<string, Vector3>();

    private readonly GALDEREXRuleModel _galderexRuleModel = new GALDEREXRuleModel();
    /// <summary>
    /// Pallets collected per lift code by AddLiftOutWarehouseTask until a single or double load is
    /// complete.
    /// </summary>
    public readonly Dictionary<string, GoodsModel> _goodsModelDic = new Dictionary<string, GoodsModel>();
    private ECS.MotionSimulationFuncs.MultiShuttleShelvesMotion _curMotion;
    public MotionPathInfo _curMotionPathInfo;
    /// <summary>
    /// Counts calls made with isClear set; only the first such call does any work.
    /// </summary>
    public int callNum;
    const string CAR_TYPE = "库内穿梭车";
    const string GOODS_LIFT_TYPE = "货物提升机";
    const string CAR_LIFT_TYPE = "换层提升机";
    const string BUFFER_STATION_TYPE = "暂存台";

    /// <summary>
    /// 初始化数据
    /// </summary>
    /// <param name="shelvesComponent"></param>
    public void OnInit(MultiRgvShelves_DefComponent shelvesComponent,
        ECS.DeformationFuncs.MultiRgvShelvesDeformation shelvesDeformation, Transform goodsRoot, Transform carsRoot,
        Transform verticalBeamRoot, Transform goodsLiftingRoot, Transform switchLevelLiftingRoot,
        Transform bufferStationRoot)
    {
        // Keep the roots and the shelf definition so the later layout and device methods can reach
        // them.
        _shelvesDefComponent = shelvesComponent;
        _shelvesDeformation = shelvesDeformation;
        _goodsRoot = goodsRoot;
        _carsRoot = carsRoot;
        _verticalBeamRoot = verticalBeamRoot;
        _goodsLiftingRoot = goodsLiftingRoot;
        _switchLevelLiftingRoot = switchLevelLiftingRoot;
        _bufferStationRoot = bufferStationRoot;
        // TryGetComponent writes the found component into the field; if none is found, a new one
        // is added, so the field is never left empty.
        _warehouseDevModels = transform.TryGetComponent(out _warehouseDevModels)
            ? _warehouseDevModels
            : transform.AddComponent<WarehouseDevModels>();
        _taskCenterSystem = transform.TryGetComponent(out _taskCenterSystem)
            ? _taskCenterSystem
            : transform.AddComponent<MultiShuttleTaskCenterSystem>();
        // The task center gets its links and car type before OpenSystem is called, so it starts
        // with them already set.
        _taskCenterSystem._warehouseSystem = this;
        _taskCenterSystem._warehouseDevModels = _warehouseDevModels;
        _taskCenterSystem.CarType = CAR_TYPE;
        _taskCenterSystem.OpenSystem();
    }

    public void InitGridInfo(bool isShelveChange, ECS.MotionSimulationFuncs.MultiShuttleShelvesMotion curMotion)
    {
        _curMotion = curMotion;
        // With a positive retention rate and no occupied stack left (this includes an empty
        // mStorageDic), stock is rebuilt and the coroutine is told to start the motion once it is
        // done.
        if (_shelvesDefComponent.goodsRetentionRate.Value > 0)
        {
            // x[1] is the occupied stack of each side; the check asks whether every one of them is
            // empty.
            if (mStorageDic.Values.Select(x => x[1]).Where(x => x.Count > 0).ToList().Count == 0)
            {
                if (_updateNumOfGoodsCoroutine != null) StopCoroutine(_updateNumOfGoodsCoroutine);
                StopMyTask();
                ClearStorageDic();
                _updateNumOfGoodsCoroutine = StartCoroutine(UpdateTheNumOfGoodsCoroutine(isShelveChange, true));
                return;
            }
        }

        // Otherwise a rebuild happens only when no earlier rebuild has completed; an initialised
        // warehouse that still holds stock is left as it is.
        if (!isInitGridInfo)
        {
            // Any running rebuild is stopped and pending background work is cancelled before the
            // stacks are cleared, so two rebuilds never share mStorageDic.
            if (_updateNumOfGoodsCoroutine != null) StopCoroutine(_updateNumOfGoodsCoroutine);
            StopMyTask();
            ClearStorageDic();
            _updateNumOfGoodsCoroutine = StartCoroutine(UpdateTheNumOfGoodsCoroutine(isShelveChange));
            return;
        }
    }

    private void ClearStorageDic()
    {
        mStorageDic.Clear();
    }

    /// <summary>
    /// Returns every pallet under _goodsRoot to the pool.
    /// </summary>
    public void ClearGoods()
    {
        // The outer loop runs again until the root has no children, so it ends only once PushObj
        // takes each pushed child out from under _goodsRoot.
        while (_goodsRoot.transform.childCount > 0)
            for (int i = 0; i < _goodsRoot.childCount; i++)
            {
                Singleton<PoolsManager>.Instance.PushObj(_goodsRoot.GetChild(i));
            }
    }

    /// <summary>
    /// 获取货物所有位置添加到字典中
    /// </summary>
    public void GetTheGoodsPos()
    {
        _trackPosDict.Clear();
        _goodsPosDict.Clear();
        ClearGoods();
        // For each level i, every single-level slot is copied at that level's height, and each
        // track point is copied at the same height shifted 0.02 in x.
        for (int i = 0; i < _goodsLevelPosList.Count; i++)
        {
            foreach (var t in _goodsSingLevelPosDict)
            {
                // Adding to a freshly cleared dictionary throws if _goodsSingLevelPosDict repeats
                // a key, so its keys must be unique.
                _goodsPosDict.Add($"{t.Key}-{i}",
                    new Vector3(t.Value.x, _goodsLevelPosList[i], t.Value.z));
            }

            for (int j = 0; j < _trackPosList.Count; j++)
            {
                _trackPosDict.Add($"{j}-{i}",
                    new Vector3(_trackPosList[j].x + 0.02f, _goodsLevelPosList[i], _trackPosList[j].z));
            }
        }

        // Rank is the number of columns along an aisle, for example 5 rows times 2 positions per
        // grid gives 10.
        _galderexRuleModel.rank = _shelvesDefComponent.rowsNumber.Value * _shelvesDefComponent.posNumberOfGrid.Value;
        _galderexRuleModel.layer = _shelvesDefComponent.levelNumber.Value;
        _galderexRuleModel.trackDic = new Dictionary<int, Vector2Int>();
        var trackRulesList = new List<int>();
        // Each aisle gets the fixed layout (2, 2): two storage rows on the left of its track and
        // two on the right.
        for (int i = 0; i < _shelvesDefComponent.aisleNumber.Value; i++)
        {
            trackRulesList.Add(2);
            trackRulesList.Add(2);
        }

        for (int i = 0; i < trackRulesList.Count; i += 2)
        {
            _galderexRuleModel.trackDic.Add(i / 2, new Vector2Int(trackRulesList[i], trackRulesList[i + 1]));
        }

        // Maps each in-aisle address to a global slot: with two aisles of four rows, aisle 1 row 2
        // reads global row 4 + 2 = 6. The key "6-k-t" must exist in _goodsPosDict, or the indexer
        // throws.
        _goodsPosDictRule.Clear();
        var t_sumRow = 0;
        for (int i = 0; i < _galderexRuleModel.trackDic.Count; i++)
        {
            var trackNum = _galderexRuleModel.trackDic[i].x + _galderexRuleModel.trackDic[i].y;
            for (int j = 0; j < trackNum; j++)
            {
                for (int k = 0; k < _galderexRuleModel.rank; k++)
                {
                    for (int t = 0; t < _galderexRuleModel.layer; t++)
                    {
                        _goodsPosDictRule.Add($"{i}-{j}-{k}-{t}", _goodsPosDict[$"{t_sumRow + j}-{k}-{t}"]);
                        // Raises each slot 0.03 so pallets sit slightly above the slot height.
                        _goodsPosDictRule[$"{i}-{j}-{k}-{t}"] += new Vector3(0, 0.03f, 0);
                    }
                }
            }

            t_sumRow += trackNum;
        }
    }

    ///<summary>
    ///获取暂存台的位置
    ///</summary>
    public void GetStationPos()
    {
        _stationPosDict.Clear();
        // Station rows come in pairs per aisle: row index 3 becomes aisle 1, side 1, giving keys
        // "1-1-level".
        for (int i = 0; i < _stationRowPosList.Count; i++)
        {
            for (int j = 0; j < _goodsLevelPosList.Count; j++)
            {
                _stationPosDict.Add($"{i / 2}-{i % 2}-{j}",
                    new Vector3(_stationRowPosList[i].x, _goodsLevelPosList[j], _stationRowPosList[i].z));
            }
        }

        _hoistLevelWorldPosList.Clear();
        _goodsLevelWorldPosList.Clear();
        // Level heights are changed to world space through the vertical beam, so lifts can move to
        // them directly; goods and hoist lists get the same values.
        for (int i = 0; i < _goodsLevelPosList.Count; i++)
        {
            var t_vertivalBeamPos =
                _verticalBeamRoot.TransformPoint(new Vector3(0, _goodsLevelPosList[i], 0));
            _goodsLevelWorldPosList.Add(t_vertivalBeamPos.y);
            _hoistLevelWorldPosList.Add(t_vertivalBeamPos.y);
        }

        // The lift and station devices are rebuilt last because they receive the lists and station
        // dictionary just filled.
        UpdateHoistDevModel();
    }

    public void StartUpdateNumOfGoodsCoroutine(bool isShelveChange)
    {
        if (_updateNumOfGoodsCoroutine != null) StopCoroutine(_updateNumOfGoodsCoroutine);
        StopMyTask();
        ClearStorageDic();
        _updateNumOfGoodsCoroutine = StartCoroutine(UpdateTheNumOfGoodsCoroutine(isShelveChange));
    }

    /// <summary>
    /// Restarting the car coroutine stops a running one first, so two coroutines never fill
    /// _carsRoot at the same time.
    /// </summary>
    public void StartUpdateNumOfCarsCoroutine()
    {
        if (_updateNumOfCarsCoroutine != null) StopCoroutine(_updateNumOfCarsCoroutine);
        _updateNumOfCarsCoroutine = StartCoroutine(UpdateZMCDevModel());
    }

    public void Call_UpdateTheNumOfGoods(bool isShelveChange, bool isClear = false)
    {
        if (isClear)
        {
            callNum++;
        }

        // Calls with isClear after the first one return here, because callNum is not reset in this
        // class.
        if (isClear && callNum > 1)
        {
            return;
        }

        if (isClear) ClearGoods();
        // When the flag is already set, stock is rebuilt only after the shelf has been
        // initialised; otherwise the flag is set and the shelf is rebuilt first.
        if (_shelvesDefComponent.isAddFromBinaryFileOrChanged)
        {
            if (_shelvesDefComponent.isInit.Value)
            {
                StartUpdateNumOfGoodsCoroutine(isShelveChange);
            }
        }
        else
        {
            _shelvesDefComponent.isAddFromBinaryFileOrChanged = true;
            // Writing ReactiveProperty's private field, and not Value, changes the stored flag
            // without going through the property setter, so isInit subscribers are not notified.
            // If the field is not found, the null-conditional skips the write.
            FieldInfo field = typeof(ReactiveProperty<bool>).GetField("value",
                BindingFlags.NonPublic | BindingFlags.Instance);
            field?.SetValue(_shelvesDefComponent.isInit, true);
            _shelvesDeformation.Call_UpdateTheShelves(_shelvesDefComponent.levelNumber.Value,
                _shelvesDefComponent.rowsNumber.Value,
                _shelvesDefComponent.aisleNumber.Value, _shelvesDefComponent.gridSize.Value);
        }
    }

    /// <summary>
    /// Moves the slot address from a replaced pallet object to its new object, and points the old
    /// stock record at the new transform.
    /// </summary>
    public void RefreshPalletInfo(Transform oldPallet, Transform newPallet)
    {
        if (oldPallet.TryGetComponent(out Pallet t_oldPallet))
        {
            var t_newPallet = newPallet.AddComponent<Pallet>();
            t_newPallet.address = t_oldPallet.address;
            if (t_oldStorageModels.TryGetValue(t_oldPallet.address, out var t_storageModel))
            {
                t_oldStorageModels[t_oldPallet.address].goods = newPallet;
            }
        }
    }

    /// <summary>
    /// Rebuilds the stock in frames: slot models, random occupancy, pooled pallets, and then the
    /// stacks. Every 1000 pallet operations it yields a frame so large shelves do not stall the
    /// main thread.
    /// </summary>
    private IEnumerator UpdateTheNumOfGoodsCoroutine(bool isShelveChange, bool isStartMove = false)
    {
        // Clearing the disposable ends any relocation timer, because its slot picks would be wrong
        // while the stacks are rebuilt.
        _disposable.Clear();
        isInitGridInfo = false;
        if (isShelveChange)
        {
            _oldGoodsGridIndex.Clear();
            t_oldStorageModels.Clear();
        }

        // New pallets copy the scale of an existing one. Otherwise each size component is divided
        // by itself, which gives (1, 1, 1) for nonzero sizes.
        var t_newScale = _goodsRoot.childCount != 0
            ? _goodsRoot.GetChild(0).localScale
            : new Vector3(
                _shelvesDefComponent.goodsSize.Value.x * 1.0f /
                _shelvesDefComponent.goodsSize.Value.x,
                _shelvesDefComponent.goodsSize.Value.y * 1.0f / _shelvesDefComponent.goodsSize.Value.y,
                _shelvesDefComponent.goodsSize.Value.z * 1.0f / _shelvesDefComponent.goodsSize.Value.z);
        var t_goodsName = _shelvesDefComponent.goodsName.Value;
        // Expected number of side stacks: aisles × 2 sides × columns × levels, for example 2 × 2 ×
        // 10 × 3 = 120.
        int trackLeftAndRightNum = _shelvesDefComponent.aisleNumber.Value * 2 *
                                   _shelvesDefComponent.rowsNumber.Value *
                                   _shelvesDefComponent.posNumberOfGrid.Value *
                                   _shelvesDefComponent.levelNumber.Value;
        // Slot models are rebuilt when the shelf changed or the side-stack count no longer matches
        // the layout. Unity only waits one frame on a Task, so the loop below does the real
        // waiting.
        yield return CalcGridsForRandomPos(isShelveChange ||
                                           (!isShelveChange && t_trackLeftAndRightNumDic.Count !=
                                               trackLeftAndRightNum));
        // If the calculation is cancelled or throws, isCalced stays false and the coroutine waits
        // here until it is stopped.
        while (!isCalced)
        {
            yield return null;
        }

        if (cts != null)
        {
            cts.Dispose();
            cts = null;
        }

        // A count that still differs means the layout dictionaries do not match the shelf
        // settings, so the rebuild stops before any pallets are touched.
        if (t_trackLeftAndRightNumDic.Count != trackLeftAndRightNum)
        {
            yield break;
        }

        // 计算需要生成的货物数量
        int goodsNum = Mathf.RoundToInt(_shelvesDefComponent.rowsNumber.Value *
                                        _shelvesDefComponent.posNumberOfGrid.Value *
                                        _shelvesDefComponent.levelNumber.Value *
                                        _shelvesDefComponent.aisleNumber.Value * 4 *
                                        _shelvesDefComponent.goodsRetentionRate.Value * 0.01f);
        // Example: 10 columns, 3 levels, 2 aisles, 4 rows each and 50% retention gives 10 × 3 × 2
        // × 4 × 0.5 = 120 pallets.
        GenerateShelvesGridInfos(_shelvesDefComponent, goodsNum);
        int count = 0;
        t_storageModels = new Dictionary<string, StorageModel>();
        #region 赋值

        // When the stock grows, pallets are taken only for slots that were not occupied before.
        // When it shrinks or stays the same size, existing pallets are reused and only vacated
        // slots give theirs back.
        if (_goodsGridIndex.Count > _oldGoodsGridIndex.Count)
        {
            var addDifGoodsIndices = _goodsGridIndex.Except(_oldGoodsGridIndex).ToList();
            foreach (var goodsInfo in addDifGoodsIndices)
            {
                var goodsObj = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_goodsName, _goodsRoot);
                Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(false, goodsObj);
                if (goodsObj.GetComponent<Pallet>() == null) goodsObj.AddComponent<Pallet>();
                // Parked far outside the scene until the placement loop below moves it to its
                // slot.
                goodsObj.position = new Vector3(10000, 10000, 10000);
                goodsObj.name =
                    $"{t_goodsName}，巷道{goodsInfo._aisleIndex}，排{goodsInfo._girdRow}，列：{goodsInfo._girdCol}，层：{goodsInfo._girdLevel}";
                var t_address =
                    $"{goodsInfo._aisleIndex}-{goodsInfo._girdRow}-{goodsInfo._girdCol}-{goodsInfo._girdLevel}";
                // From here t_storageModels is the same dictionary as t_oldStorageModels, so the
                // new entries also go into the old record.
                t_storageModels = t_oldStorageModels;

                if (!t_storageModels.ContainsKey(t_address))
                {
                    t_storageModels.Add(t_address,
                        new StorageModel() { goods = goodsObj });
                }

                if (++count >= 1000)
                {
                    count = 0;
                    yield return null;
                }
            }

            //移除不需要的
            var removeData =
                _oldGoodsGridIndex.Except(_goodsGridIndex).ToList();
            foreach (var remove in removeData)
            {
                var t_address =
                    $"{remove._aisleIndex}-{remove._girdRow}-{remove._girdCol}-{remove._girdLevel}";
                t_storageModels = t_oldStorageModels;
                if (t_storageModels.ContainsKey(t_address))
                {
                    Singleton<PoolsManager>.Instance.PushObj(t_storageModels[t_address].goods);
                    t_storageModels.Remove(t_address);
                    if (++count >= 1000)
                    {
                        count = 0;
                        yield return null;
                    }
                }
            }
        }
        else if (_goodsGridIndex.Count < _oldGoodsGridIndex.Count)
        {
            //移除不需要的
            var removeData =
                _oldGoodsGridIndex.Except(_goodsGridIndex).ToList();
            foreach (var remove in removeData)
            {
                var t_address =
                    $"{remove._aisleIndex}-{remove._girdRow}-{remove._girdCol}-{remove._girdLevel}";
                t_storageModels = t_oldStorageModels;
                if (t_storageModels.ContainsKey(t_address))
                {
                    Singleton<PoolsManager>.Instance.PushObj(t_storageModels[t_address].goods);
                    t_storageModels.Remove(t_address);
                    if (++count >= 1000)
                    {
                        count = 0;
                        yield return null;
                    }
                }
            }

            // Pallets in columns beyond the widest reach drawn so far are also released.
            foreach (var goodsInfo in _oldGoodsGridIndex)
            {
                if (goodsInfo._girdCol > mShowRankNum)
                {
                    var t_address =
                        $"{goodsInfo._aisleIndex}-{goodsInfo._girdRow}-{goodsInfo._girdCol}-{goodsInfo._girdLevel}";
                    if (t_storageModels.ContainsKey(t_address))
                    {
                        Singleton<PoolsManager>.Instance.PushObj(t_storageModels[t_address].goods);
                        t_storageModels.Remove(t_address);
                        if (++count >= 1000)
                        {
                            count = 0;
                            yield return null;
                        }
                    }
                }
            }
        }
        else
        {
            t_storageModels = t_oldStorageModels;
        }

        // Every occupied address that has both a pallet and a known position is placed under
        // _goodsRoot, turned 90° and scaled. It is then marked occupied in t_allStorageModels,
        // which CalcGridsForRandomPos had left all empty.
        foreach (var goodsInfo in _goodsGridIndex)
        {
            var t_address =
                $"{goodsInfo._aisleIndex}-{goodsInfo._girdRow}-{goodsInfo._girdCol}-{goodsInfo._girdLevel}";
            if (t_storageModels.TryGetValue(t_address, out var storageModel) &&
                _goodsPosDictRule.TryGetValue(t_address, out var pos))
            {
                if (storageModel.goods.parent != _goodsRoot)
                    storageModel.goods.SetParent(_goodsRoot);
                storageModel.goods.transform.localPosition = pos;
                storageModel.goods.localEulerAngles = new Vector3(0, 90, 0);
                storageModel.goods.localScale = t_newScale;
                storageModel.goods.GetComponent<Pallet>().address = t_address;
                if (t_allStorageModels.TryGetValue(t_address, out var t_allStorageModel))
                {
                    t_allStorageModel.goods = storageModel.goods;
                    t_allStorageModel.isEmpty = false;
                }

                if (++count >= 1000)
                {
                    count = 0;
                    yield return null;
                }
            }
        }

        // Copies are kept, not references, so the next rebuild can diff against this result even
        // after the working collections change.
        _oldGoodsGridIndex = new List<VariableRgvShelvesGridInfo>(_goodsGridIndex);
        t_oldStorageModels = new Dictionary<string, StorageModel>(t_storageModels);
        Debug.Log($"<color=cyan>_____有货货位数：{t_storageModels.Count}</color>");
        // Stacks are built only while the car root is active. Otherwise isCalced keeps its last
        // value and the wait below passes at once.
        if (_carsRoot.gameObject.activeInHierarchy)
        {
            StopMyTask();
            yield return CalcGrids(_galderexRuleModel);
        }

        while (!isCalced)
        {
            yield return null;
        }

        isInitGridInfo = true;
        if (cts != null)
        {
            cts.Dispose();
            cts = null;
        }

        #endregion

        Debug.Log($"<color=cyan>_____总货位数：{t_allStorageModels.Count}</color>");
        // Only the rebuild started from InitGridInfo on empty stock restarts pallet generation in
        // the motion system.
        if (isStartMove)
        {
            _curMotion.Call_BirthGoodsToAnimatorSystem(_curMotionPathInfo);
        }
    }

    /// <summary>
    /// Returns old cars and the pallets they carry to the pool, then spawns one car per track and
    /// level, up to carCnt levels. Each car gets a fresh MultiShuttle set up with fork distances
    /// measured from the layout.
    /// </summary>
    private IEnumerator UpdateZMCDevModel()
    {
        // Car device records are dropped before spawning, so each car is registered again against
        // its new object below.
        _warehouseDevModels.RemoveDevsByName(CAR_TYPE);

        while (_carsRoot.childCount > 0)
            for (int i = 0; i < _carsRoot.childCount; i++)
            {
                if (_carsRoot.GetChild(i).TryGetComponent(out ZMCar zmc))
                {
                    zmc.Reset();
                    if (zmc.CurPallet)
                    {
                        Singleton<PoolsManager>.Instance.PushObj(zmc.CurPallet.transform);
                        // A frame passes after each carried pallet is returned; the enclosing
                        // while loop then scans _carsRoot again.
                        yield return null;
                    }

                    Singleton<PoolsManager>.Instance.PushObj(_carsRoot.GetChild(i));
                }
                else
                {
                    Singleton<PoolsManager>.Instance.PushObj(_carsRoot.GetChild(i));
                }
            }

        for (int i = 0; i < _trackPosList.Count; i++)
        {
            // With carCnt 2 and 5 levels, cars are spawned on levels 0 and 1 of every track.
            for (int f = 0, floorNum = Mathf.Min(_shelvesDefComponent.carCnt.Value, _shelvesDefComponent.levelNumber.Value);
                 f < floorNum;
                 f++)
            {
                var carObj = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(CAR_TYPE, _carsRoot);
                Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(false, carObj);
                // Needs GetTheGoodsPos to have filled _trackPosDict for this track and level; the
                // car sits 0.08 above the track point.
                carObj.localPosition = _trackPosDict[$"{i}-{f}"] + new Vector3(0, 0.08f, 0);
                carObj.localRotation = Quaternion.Euler(0, 90, 0);
                // The name "type-track-level" is the device code used by the task methods to find
                // the car serving a slot.
                var t_name = CAR_TYPE + "-" + i + "-" + f;
                carObj.gameObject.name = t_name;

                var t_devModel = _warehouseDevModels.GetDevByRealCode(t_name);
                if (t_devModel == null)
                {
                    t_devModel = new DevModel()
                        { RealCode = t_name, PlcCode = t_name, DeviceName = CAR_TYPE, Obj = carObj.gameObject };
                    _warehouseDevModels.AddNewDev(t_devModel);
                }
                else
                {
                    t_devModel.DynamicModel.IsDoingTask = false;
                    t_devModel.Obj = carObj.gameObject;
                }

                // Any MultiShuttle left on the object is removed at once, so the AddComponent
                // below starts from a fresh instance.
                var ms = t_devModel.Obj.GetComponent<MultiShuttle>();
                if (ms != null)
                {
                    DestroyImmediate(ms);
                }

                ms = carObj.gameObject.AddComponent<MultiShuttle>();
                ms._warehouseSystem = this;
                ms._taskCenterSystem = _taskCenterSystem;
                ms._warehouseDevModels = _warehouseDevModels;
                ms.OnInit(t_devModel);
                ms.SetFloor(f);

                var t_outFork = carObj.FindComponent_BFS<Transform>("外叉");
                var t_inFork = carObj.FindComponent_BFS<Transform>("内叉");
                ms.SetCargoUnit(t_inFork, t_outFork);
                var t_sca = new MultiShuttleFork();
                t_sca.InitFork(t_inFork, t_outFork);
                // Fork distances are measured in _goodsRoot space along x from the inner fork to
                // rows 0–3 of column 0, level 0 in this aisle, and to both stations of the aisle.
                // The track index is used as the aisle index here.
                var t_disGoodsLeft =
                    Mathf.Abs(_goodsRoot.transform.InverseTransformPoint(t_inFork.position).x -
                              _goodsPosDictRule[$"{i}-0-0-0"].x);
                var t_disGoodsRight =
                    Mathf.Abs(_goodsRoot.transform.InverseTransformPoint(t_inFork.position).x -
                              _goodsPosDictRule[$"{i}-1-0-0"].x);
                var t_disGoodsLeft2 =
                    Mathf.Abs(_goodsRoot.transform.InverseTransformPoint(t_inFork.position).x -
                              _goodsPosDictRule[$"{i}-2-0-0"].x);
                var t_disGoodsRight2 =
                    Mathf.Abs(_goodsRoot.transform.InverseTransformPoint(t_inFork.position).x -
                              _goodsPosDictRule[$"{i}-3-0-0"].x);
                var t_disTakeLeft =
                    Mathf.Abs(_goodsRoot.transform.InverseTransformPoint(t_inFork.position).x -
                              _stationPosDict[$"{i}-0-0"].x);
                var t_disTakeRight =
                    Mathf.Abs(_goodsRoot.transform.InverseTransformPoint(t_inFork.position).x -
                              _stationPosDict[$"{i}-1-0"].x);
                // Deep-to-shallow distance ratios on each side; for example, a shallow row 1.2
                // away and a deep row 2.4 away give 2.
                var t_deepTimeLeft = t_disGoodsLeft / t_disGoodsRight;
                var t_deepTimeRight2 = t_disGoodsRight2 / t_disGoodsLeft2;
                ms.SetFork(t_sca,
                    t_disGoodsRight,
                    t_disGoodsLeft2,
                    t_deepTimeLeft,
                    t_deepTimeRight2,
                    t_disTakeLeft,
                    t_disTakeRight,
                    1f);
                ms.SetPalletDefaultParent(_goodsRoot);
                ms.Reset();
            }
        }
    }

    /// <summary>
    /// 更新提升机设备模型
    /// </summary>
    public void UpdateHoistDevModel()
    {
        // Lifts and stations are set up with the world level heights and station positions, so
        // GetStationPos must fill those first.
        UpdateGoodsLiftDevModel(_goodsLiftingRoot);
        UpdateLayerChangeLiftDevModel(_switchLevelLiftingRoot);
        UpdateBufferStationDevModel(_bufferStationRoot);
    }

    private void UpdateGoodsLiftDevModel(Transform hoistRoot)
    {
        _warehouseDevModels.RemoveDevsByName(GOODS_LIFT_TYPE);
        for (int i = 0; i < hoistRoot.childCount; i++)
        {
            // Child order gives the code "aisle-side": child 5 becomes "2-1". Other methods read
            // the first part as the track and the second as the side.
            var t_name = $"{i / 2}" + $"-{i % 2}";
            hoistRoot.GetChild(i).gameObject.name = t_name;
            var t_devModel = new DevModel()
            {
                RealCode = t_name,
                PlcCode = t_name,
                DeviceName = GOODS_LIFT_TYPE,
                Obj = hoistRoot.GetChild(i).gameObject
            };
            _warehouseDevModels.AddNewDev(t_devModel);
            #region 添加脚本初始化

            // The component is destroyed right away and added again, so every call starts the lift
            // from a fresh OnInit.
            var t_lift = t_devModel.Obj.GetComponent<MultiShuttleGoodsLift>();
            if (t_lift != null)
            {
                DestroyImmediate(t_lift);
            }

            t_lift = t_devModel.Obj.AddComponent<MultiShuttleGoodsLift>();
            t_lift.OnInit(t_devModel, _hoistLevelWorldPosList, _stationPosDict, this,
                _taskCenterSystem, _warehouseDevModels, CAR_TYPE);

            #endregion
        }
    }

    /// <summary>
    /// 更新设备模型
    /// </summary>
    private void UpdateLayerChangeLiftDevModel(Transform hoistRoot)
    {
        _warehouseDevModels.RemoveDevsByName(CAR_LIFT_TYPE);
        for (int i = 0; i < hoistRoot.childCount; i++)
        {
            // Layer-change lifts are named by their child index alone.
            var t_name = $"{i}";
            hoistRoot.GetChild(i).gameObject.name = t_name;
            var t_devModel = new DevModel()
            {
                RealCode = t_name,
                PlcCode = t_name,
                DeviceName = CAR_LIFT_TYPE,
                Obj = hoistRoot.GetChild(i).gameObject
            };
            _warehouseDevModels.AddNewDev(t_devModel);
            #region 添加脚本初始化

            var t_lift = t_devModel.Obj.GetComponent<MultiShuttleLift>();
            if (t_lift != null)
            {
                DestroyImmediate(t_lift);
            }

            t_lift = t_devModel.Obj.AddComponent<MultiShuttleLift>();
            t_lift.OnInit(t_devModel, _goodsLevelWorldPosList, _carsRoot, this, _taskCenterSystem, _warehouseDevModels,
                CAR_TYPE);

            #endregion
        }
    }

    private void UpdateBufferStationDevModel(Transform bufferStationRoot)
    {
        _warehouseDevModels.RemoveDevsByName(BUFFER_STATION_TYPE);
        for (int i = 0; i < bufferStationRoot.childCount; i++)
        {
            // Children cycle through every aisle side, then move up a level. With 2 aisles (period
            // 4), child 6 gives 6 % 4 = 2, so aisle 1, side 0, level 6 / 4 = 1, which is "1-0-1".
            var t_name = $"{i % (_shelvesDefComponent.aisleNumber.Value * 2) / 2}" +
                         $"-{i % (_shelvesDefComponent.aisleNumber.Value * 2) % 2}" +
                         $"-{i / (_shelvesDefComponent.aisleNumber.Value * 2)}";
            bufferStationRoot.GetChild(i).gameObject.name = t_name;
            var t_devModel = new DevModel()
            {
                RealCode = t_name,
                PlcCode = t_name,
                DeviceName = BUFFER_STATION_TYPE,
                Obj = bufferStationRoot.GetChild(i).gameObject
            };
            _warehouseDevModels.AddNewDev(t_devModel);
            #region 添加脚本初始化

            var t_lift = t_devModel.Obj.GetComponent<MultiShuttleBufferStation>();
            if (t_lift != null)
            {
                DestroyImmediate(t_lift);
            }

            t_lift = t_devModel.Obj.AddComponent<MultiShuttleBufferStation>();
            t_lift.OnInit(t_devModel, this, _taskCenterSystem, _warehouseDevModels, CAR_TYPE);

            #endregion
        }
    }

    /// <summary>
    /// Cancels the background work tied to the current token and sets up a new token. Call it
    /// before starting a calculation so the task gets a live, uncancelled token.
    /// </summary>
    public void StopMyTask()
    {
        if (cts != null)
        {
            if (!cts.IsCancellationRequested) cts.Cancel();
            cts.Dispose();
            cts = null;
            Debug.Log("已发送任务取消指令");
        }

        cts = new CancellationTokenSource();
        ct = cts.Token;
    }

    /// <summary>
    /// Background calculations are cancelled when the singleton is destroyed, so they stop checking
    /// a token that belongs to a dead object.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (cts != null)
        {
            cts.Cancel();
            cts.Dispose();
            cts = null;
        }
    }

    /// <summary>
    /// Runs on the thread pool. On a shelf change it builds one slot model per entry in
    /// _goodsPosDictRule. It then marks every slot empty and records one zero count for each side
    /// stack, which the generator and the count check use.
    /// </summary>
    private async Task CalcGridsForRandomPos(bool isShelveChange)
    {
        isCalced = false;
        await Task.Run(() =>
        {
            try
            {
                Debug.Log("StartCalcGrids");
                if (isShelveChange)
                {
                    t_allStorageModels.Clear();
                    for (int i = 0; i < _goodsPosDictRule.Count; i++)
                    {
                        ct.ThrowIfCancellationRequested();
                        var isEmpty = true;
                        // The key "aisle-row-rank-layer" is split to fill the model fields.
                        var t_sp = _goodsPosDictRule.Keys.ElementAt(i);
                        var t_n = t_sp.Split('-');
                        var t_track = int.Parse(t_n[0]);
                        var t_row = int.Parse(t_n[1]);
                        var t_rank = int.Parse(t_n[2]);
                        var t_layer = int.Parse(t_n[3]);
                        // With (2, 2), rows 0 and 1 fall on side 0 and rows 2 and 3 on side 1; the
                        // stack address swaps the row for this side.
                        var t_dir = t_row < _galderexRuleModel.trackDic[t_track].x ? 0 : 1;
                        var t_stackAddress = $"{t_track}-{t_dir}-{t_rank}-{t_layer}";
                        if (t_storageModels.ContainsKey(t_sp))
                        {
                            isEmpty = false;
                        }

                        t_allStorageModels.Add(t_sp, new StorageModel()
                        {
                            track = t_track,
                            row = t_row,
                            rank = t_rank,
                            layer = t_layer,
                            dir = t_dir,
                            isEmpty = isEmpty,
                            address = t_sp,
                            stackAddress = t_stackAddress
                        });
                    }

                    Debug.Log("EndCalcGrids");
                }

                // Every slot is reset to empty with no pallet. The coroutine marks the occupied
                // ones again after placing their pallets.
                foreach (var key in t_allStorageModels)
                {
                    ct.ThrowIfCancellationRequested();
                    key.Value.isEmpty = true;
                    key.Value.goods = null;
                }

                t_trackLeftAndRightNumDic.Clear();
                foreach (var key in t_allStorageModels)
                {
                    ct.ThrowIfCancellationRequested();
                    var t_k = $"{key.Value.track}-{key.Value.dir}-{key.Value.rank}-{key.Value.layer}";
                    if (!t_trackLeftAndRightNumDic.ContainsKey(t_k))
                    {
                        t_trackLeftAndRightNumDic.Add(t_k, new Tuple<int, int>(0, 0));
                    }
                }

                isCalced = true;
            }
            catch (OperationCanceledException)
            {
                Debug.Log("计算被取消");
            }
            catch (Exception ex)
            {
                Debug.Log("计算栈信息时出错: " + ex.Message);
            }
        }, ct);
    }

    /// <summary>
    /// Runs on the thread pool and rebuilds mStorageDic from t_allStorageModels. For each side of
    /// each column and level it pushes a free stack and an occupied stack, so each top is the slot
    /// a shuttle can reach next from the track.
    /// </summary>
    private async Task CalcGrids(GALDEREXRuleModel ruleModel)
    {
        isCalced = false;
        await Task.Run(() =>
        {
            try
            {
                Debug.Log("StartCalcStack");
                mStorageDic.Clear();
                foreach (var key in t_allStorageModels)
                {
                    var t_stackKey =
                        $"{key.Value.track}-{key.Value.dir}-{key.Value.rank}-{key.Value.layer}";
                    if (!mStorageDic.ContainsKey(t_stackKey))
                    {
                        ct.ThrowIfCancellationRequested();
                        mStorageDic.Add(t_stackKey, new List<Stack<StorageModel>>()
                            { new Stack<StorageModel>(), new Stack<StorageModel>() });
                    }
                }

                Debug.Log("<color=cyan>_____总栈数：" + mStorageDic.Count + "</color>");
                Debug.Log("<color=cyan>_____开始分析栈信息</color>");
                // A missing slot key throws inside the loops and is caught below, which leaves
                // isCalced false.
                for (int t_track = 0; t_track < ruleModel.trackDic.Count; t_track++)
                {
                    ct.ThrowIfCancellationRequested();
                    for (int t_layer = ruleModel.layer - 1; t_layer >= 0; t_layer--)
                    {
                        ct.ThrowIfCancellationRequested();
                        for (int t_rank = 0; t_rank < ruleModel.rank; t_rank++)
                        {
                            ct.ThrowIfCancellationRequested();
                            //计算排的起始和结束的行数
                            //1排
                            for (int t_row = ruleModel.trackDic[t_track].x - 1; t_row >= 0; t_row--)
                            {
                                ct.ThrowIfCancellationRequested();
                                var t_sa =
                                    $"{t_track}-{t_row}-{t_rank}-{t_layer}";
                                if (!t_allStorageModels[t_sa].isEmpty) break;
                                var t_sa2 = $"{t_track}-{0}-{t_rank}-{t_layer}";
                                if (mStorageDic.Count > 0)
                                {
                                    var t_aStack =
                                        mStorageDic[t_sa2][0];
                                    t_aStack.Push(t_allStorageModels[t_sa]);
                                }
                            }

                            //2排
                            for (int t_row = 0; t_row < ruleModel.trackDic[t_track].x; t_row++)
                            {
                                ct.ThrowIfCancellationRequested();
                                var t_sa =
                                    $"{t_track}-{t_row}-{t_rank}-{t_layer}";
                                if (t_allStorageModels[t_sa].isEmpty)
                                    break;

                                var t_sa2 = $"{t_track}-{0}-{t_rank}-{t_layer}";
                                if (mStorageDic.Count > 0)
                                {
                                    var t_aStack =
                                        mStorageDic[t_sa2][1];
                                    t_aStack.Push(t_allStorageModels[t_sa]);
                                }
                            }

                            //计算排的起始和结束的行数
                            //3排
                            for (int t_row = ruleModel.trackDic[t_track].x;
                                 t_row < ruleModel.trackDic[t_track].x + ruleModel.trackDic[t_track].y;
                                 t_row++)
                            {
                                ct.ThrowIfCancellationRequested();
                                var t_sa =
                                    $"{t_track}-{t_row}-{t_rank}-{t_layer}";
                                if (!t_allStorageModels[t_sa].isEmpty)
                                    break;
                                var t_sa2 = $"{t_track}-{1}-{t_rank}-{t_layer}";
                                if (mStorageDic.Count > 0)
                                {
                                    var t_aStack =
                                        mStorageDic[t_sa2][0];
                                    t_aStack.Push(t_allStorageModels[t_sa]);
                                }
                            }

                            //4排
                            for (int t_row = ruleModel.trackDic[t_track].x +
                                             ruleModel.trackDic[t_track].y -
                                             1;
                                 t_row >= ruleModel.trackDic[t_track].x;
                                 t_row--)
                            {
                                ct.ThrowIfCancellationRequested();
                                var t_sa =
                                    $"{t_track}-{t_row}-{t_rank}-{t_layer}";
                                if (t_allStorageModels[t_sa].isEmpty) break;
                                var t_sa2 = $"{t_track}-{1}-{t_rank}-{t_layer}";
                                if (mStorageDic.Count > 0)
                                {
                                    var t_aStack =
                                        mStorageDic[t_sa2][1];
                                    t_aStack.Push(t_allStorageModels[t_sa]);
                                }
                            }
                        }
                    }
                }

                isCalced = true;
                Debug.Log("<color=cyan>_____分析栈信息完成</color>");
                Debug.Log("EndCalcStack");
            }
            catch (OperationCanceledException)
            {
                Debug.Log("计算被取消");
            }
            catch (Exception ex)
            {
                Debug.Log("计算栈信息时出错: " + ex.Message);
            }
        }, ct);
    }

    /// <summary>
    /// Every 3 seconds moves a random reachable pallet to a free slot on the same track and level
    /// but on the other side and another column. The slot models and stacks are updated before the
    /// task is queued, so the next tick already sees the move.
    /// </summary>
    private void StartRelocationTasks()
    {
        Observable.Interval(TimeSpan.FromSeconds(3))
            .Subscribe(_ => { /*若还有货*/
                #region 获取一个随机有货的货位点与一个随机无货的货位点

                var t_storageModel1Row = 0;
                var t_storageModel1Layer = 0;
                var t_storageModel1Pos = Vector3.zero;
                var t_emptyStorageModel2Row = 0;
                var t_emptyStorageModel2Layer = 0;
                var t_emptyStorageModel2Pos = Vector3.zero;
                
                var t_hasModel = GetHasStorageModel();
                DevModel devModel1;
                if (t_hasModel != null)
                {
                    // The car named for this track and level is tried first; otherwise the task
                    // center picks the car on the track with the fewest tasks.
                    devModel1 = _warehouseDevModels.GetDevByRealCode($"{CAR_TYPE}-{t_hasModel.track}-{t_hasModel.layer}");
                    if (devModel1 == null)
                    {
                        devModel1 = _taskCenterSystem.GetMinTaskNumCarByTrack(t_hasModel.track,"倒库");
                    }
                    if (devModel1 == null)
                    {
                        Debug.Log("未找到该设备:" + $"ZMC{t_hasModel.track}-{t_hasModel.layer}");
                        return;
                    }
                    Debug.Log($"随机有货货位任务：{t_hasModel.address}");
                    // Slot positions are turned from goods-root space into car-root space, because
                    // the task nodes are given in the car's frame.
                    t_hasModel.pos = _goodsPosDictRule[t_hasModel.address];
                    t_storageModel1Pos =
                        _carsRoot.transform.InverseTransformPoint(_goodsRoot.TransformPoint(t_hasModel.pos));
                    var t_dir = t_hasModel.dir;
                    t_storageModel1Row = t_hasModel.rank;
                    t_storageModel1Layer = t_hasModel.layer;
                }
                else
                {
                    Debug.Log("随机有货货位任务：无有货货位");
                    return;
                }

                // Because the target must be on the other side, its stack is never the source
                // stack, so the pushes and pops below act on separate stacks.
                var t_emptyModel = GetEmptyStorageModelByLayer(t_hasModel.track,t_hasModel.rank,t_hasModel.dir,t_storageModel1Layer);

                if (t_emptyModel != null)
                {
                    //相同
                    if (t_emptyModel == t_hasModel)
                    {
                        return;
                    }
                    else
                    {
                        Debug.Log($"随机空货位任务：{t_emptyModel.address}");
                        t_emptyModel.pos = _goodsPosDictRule[t_emptyModel.address];
                        t_emptyStorageModel2Pos =
                            _carsRoot.transform.InverseTransformPoint(_goodsRoot.TransformPoint(t_emptyModel.pos));
                        var t_dir1 = t_emptyModel.dir;
                        t_emptyStorageModel2Row = t_emptyModel.rank;
                        t_emptyStorageModel2Layer = t_emptyModel.layer;
                    }
                }
                else
                {
                    Debug.Log("随机空货位任务：无空货位");
                    // The source pallet was only peeked, so it is pushed back onto its occupied
                    // stack only when it is no longer on top.
                    if (mStorageDic[t_hasModel.stackAddress][1].Count == 0 ||
                        mStorageDic[t_hasModel.stackAddress][1].Peek() != t_hasModel)
                        mStorageDic[t_hasModel.stackAddress][1].Push(t_hasModel);
                    return;
                }
                #endregion
                
                var t_animationComponent =
                    Coordinator.Instance.GetComponent<AnimatorComponent>(
                        _shelvesDefComponent.Owner);
                // The node position is (z, y) in car-root space. Travel speeds are carMaxSpeed /
                // 100 on both axes, so 150 gives 1.5; the fork speed comes from the animator's
                // second speed value.
                var t_takeNode = new StackerTaskNode()
                {
                    CurColunm = t_storageModel1Row,
                    CurLayer = t_storageModel1Layer,
                    CurColunmAndFloor = new StackerColumnAndFloorMoveConfig()
                    {
                        CurColunmAndFloor = new Vector2(t_storageModel1Pos.z, t_storageModel1Pos.y)
                    },
                    ForkWorkType = GetForkWorkTypeEnum(t_hasModel.row),
                    SpeedVec = new Vector3(_shelvesDefComponent.carMaxSpeed.Value * 1f / 100,
                        _shelvesDefComponent.carMaxSpeed.Value * 1f / 100, t_animationComponent.Speeds[1] * 1f / 100)
                };
                var t_putNode = new StackerTaskNode()
                {
                    CurColunm = t_emptyStorageModel2Row,
                    CurLayer = t_emptyStorageModel2Layer,
                    CurColunmAndFloor = new StackerColumnAndFloorMoveConfig()
                    {
                        CurColunmAndFloor = new Vector2(t_emptyStorageModel2Pos.z, t_emptyStorageModel2Pos.y)
                    },
                    ForkWorkType = GetForkWorkTypeEnum(t_emptyModel.row),
                    SpeedVec = new Vector3(_shelvesDefComponent.carMaxSpeed.Value * 1f / 100,
                        _shelvesDefComponent.carMaxSpeed.Value * 1f / 100, t_animationComponent.Speeds[1] * 1f / 100)
                };
                // The pallet moves to the target model before the task runs. The source top goes
                // from its occupied stack to its free stack, and the target goes from its free
                // stack to its occupied stack.
                t_emptyModel.isEmpty = false;
                t_emptyModel.goods = t_hasModel.goods;
                var t_goodsController = t_emptyModel.goods.GetComponent<Pallet>();
                t_hasModel.isEmpty = true;
                t_hasModel.goods = null;
                mStorageDic[t_hasModel.stackAddress][0].Push(t_hasModel);
                mStorageDic[t_hasModel.stackAddress][1].Pop();
                mStorageDic[t_emptyModel.stackAddress][1].Push(t_emptyModel);
                mStorageDic[t_emptyModel.stackAddress][0].Pop();
                // The task name joins the source address, target address and pallet name with
                // underscores.
                _taskCenterSystem.AddMultiShuttleTask(t_takeNode, t_putNode, devModel1.RealCode,null,
                    t_goodsController, t_hasModel,t_emptyModel,
                    t_hasModel.address + "_" + t_emptyModel.address + "_" + t_goodsController.name,
                    TaskTypeEnum.倒库, null,t_emptyModel.track,t_emptyModel.dir,t_emptyModel.layer);
            })
            .AddTo(_disposable);
    }

    /// <summary>
    /// Callers pass the row inside an aisle: 0 and 3 are the deep rows, 1 and 2 the shallow ones.
    /// Any other value keeps the plain left setting.
    /// </summary>
    private ForkWorkTypeEnum GetForkWorkTypeEnum(int rank)
    {
        var t_forkWorkTypeEnum = ForkWorkTypeEnum.左;
        switch (rank)
        {
            case 0:
                t_forkWorkTypeEnum = ForkWorkTypeEnum.左深;
                break;
            case 1:
                t_forkWorkTypeEnum = ForkWorkTypeEnum.左浅;
                break;
            case 2:
                t_forkWorkTypeEnum = ForkWorkTypeEnum.右浅;
                break;
            case 3:
                t_forkWorkTypeEnum = ForkWorkTypeEnum.右深;
                break;
        }

        return t_forkWorkTypeEnum;
    }

    /// <summary>
    /// 添加一个入库任务
    /// </summary>
    /// <param name="lift"></param>
    /// <param name="goodsInfo"></param>
    /// <param name="layer"></param>
    /// <param name="pathName"></param>
    /// <param name="inOrOut"></param>
    /// <param name="posType"></param>
    public bool AddInWarehouseTask(MultiShuttleGoodsLift lift,GoodsInfo goodsInfo,int layer, string pathName, TaskTypeEnum inOrOut,PosType posType)
    {
        // Queues a put on the lift for an incoming pallet and marks the chosen level busy. It
        // returns false when every lift level is busy or no free level has room on this track.
        var t_goods = goodsInfo._GoodsObj.GetComponent<Pallet>();
        var fromFloor = layer;
        //检查是否有空栈位
        int count = lift.mFloorBusyList.Count(busy => busy == false);
        if (count == 0) return false;
        List<int> floors =
            GetLevelRandom(lift);
        if (floors.Count == 0)
            return false;
        var t_floor = floors[0];
        lift.mFloorBusyList[t_floor] = true;
        lift.AddTakeOrPutModel(new TakeOrPutModel()
        {
            type = TakeOrPutType.Put,
            pallet = t_goods,
            palletCode = t_goods.name,
            posType = posType,
            fromFloor = fromFloor,
            floor = t_floor,
            inOrOut = inOrOut,
            pathName = goodsInfo._PathName,
            carModel = lift.CurModel,
            stationID = goodsInfo._stationID,
            goodsInfo = goodsInfo,
        });
        return true;
    }

    /// <summary>
    /// 获取一个随机没存货的暂存模型
    /// </summary>
    /// <returns></returns>
    public List<int> GetLevelRandom(MultiShuttleGoodsLift lift)
    {
        List<int> list = new List<int>();

        // The lift code "track-side" gives the track, for example 1 from "1-0". mFloorBusyList
        // must have at least one entry per level.
        var t_track = int.Parse(lift.CurModel.RealCode.Split('-')[0]);
        for (int i = 0; i < _shelvesDefComponent.levelNumber.Value; i++)
        {
            if (!lift.mFloorBusyList[i]) //检查是否有空栈位
            {
                // A level counts when any free stack on this track has its top slot on that level.
                int c = mStorageDic.Values.Select(x => x[0]).Count(x => x.Count > 0 && x.Peek().layer == i &&
                                                                        x.Peek().track == t_track);
                if (c > 0)
                    list.Add(i);
            }
        }

        ShuffleList(list);
        return list;
    }
    
    /// <summary>
    /// 获取一个随机没存货的暂存模型
    /// </summary>
    /// <returns></returns>
    public List<int> GetNoEmptyLevelFloors(int track)
    {
        // Returns the levels of a track where no free stack top lies, which are the levels with no
        // reachable free slot.
        List<int> list = new List<int>();
        for (int i = 0; i < _shelvesDefComponent.levelNumber.Value; i++)
        {
            int c = mStorageDic.Values.Select(x => x[0]).Count(x => x.Count > 0 && x.Peek().layer == i &&
                                                                    x.Peek().track == track);
            if (c == 0)
                list.Add(i);
        }

        return list;
    }
    
    /// <summary>
    /// Fisher–Yates shuffle. From the last index down, each element swaps with a random index at or
    /// below it, so for three items i = 2 picks from 0..2 and i = 1 from 0..1.
    /// </summary>
    private static void ShuffleList<T>(List<T> list)
    {
        if (list == null || list.Count <= 1)
            return;

        // A new System.Random per call is seeded from the clock, so calls made very close together
        // can give the same order.
        var rng = new System.Random();
        int n = list.Count;

        for (int i = n - 1; i > 0; i--)
        {
            // 生成一个随机索引 j，并且确保 j 小于当前的 i
            int j = rng.Next(i + 1);

            // 交换元素
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }

    /// <summary>
    /// 添加一个出库任务
    /// </summary>
    /// <param name="hoist"></param>
    /// <param name="layer"></param>
    /// <param name="inOrOut"></param>
    /// <param name="goodsInfo"></param>
    /// <param name="motionPathInfo"></param>
    public bool AddOutWarehouseTask(MultiShuttleGoodsLift hoist,int layer, TaskTypeEnum inOrOut,GoodsInfo goodsInfo, MotionPathInfo motionPathInfo)
    {
        // When the path keeps pallets at its end, the lift takes no more once its count reaches
        // the path entity count minus one. For example, 5 entities allow 4 pallets.
        if (!motionPathInfo._IsHideInEnd &&
            hoist.goodsCount >= motionPathInfo._PathEntityIDs.Count - 1)
        {
            return false;
        }

        var t_animationComponent =
            Coordinator.Instance.GetComponent<AnimatorComponent>(
                _shelvesDefComponent.Owner);
        var t_takeRow = 0;
        var t_takeLayer = 0;
        var t_takeVec3 = Vector3.zero;
        var t_takeForkPos = new Vector3(1.5f, 0.5f, 0);
        var t_putRow = 0;
        var t_putLayer = 0;
        var t_putVec3 = Vector3.zero;
        var t_putForkPos = new Vector3(1.5f, 0.5f, 0);
        DevModel t_devModel;
        // The source is a random reachable pallet on the track given by the first part of the lift
        // code.
        var t_storageModel = GetHasStorageModelByTrack(int.Parse(hoist.CurModel.RealCode.Split('-')[0]));
        if (t_storageModel != null)
        {
            t_devModel = _warehouseDevModels.GetDevByRealCode($"{CAR_TYPE}-{t_storageModel.track}-{t_storageModel.layer}");
            if (t_devModel == null)
            {
                t_devModel = _taskCenterSystem.GetMinTaskNumCarByTrack(t_storageModel.track,hoist.CurModel.RealCode);
            }
            if (t_devModel == null)
            {
                Debug.Log("未找到该设备:" + $"ZMC{t_storageModel.track}-{t_storageModel.layer}");
                return false;
            }
            Debug.Log($"随机有货货位任务：{t_storageModel.address}");
            t_storageModel.pos = _goodsPosDictRule[t_storageModel.address];
            t_takeVec3 =
                _carsRoot.transform.InverseTransformPoint(_goodsRoot.TransformPoint(t_storageModel.pos));

            var t_dir = t_storageModel.dir;
            t_takeRow = t_storageModel.rank;
            t_takeLayer = t_storageModel.layer;
            // The take fork reach is the absolute x offset of the slot as seen from the car.
            t_takeForkPos.x = Mathf.Abs(t_devModel.Obj.transform
                .InverseTransformPoint(_goodsRoot.transform.TransformPoint(t_storageModel.pos)).x);
        }
        else
        {
            Debug.Log("随机有货货位任务：无有货货位");
            return false;
        }


        // The station matching the slot's aisle, side and level is the drop point; the put column
        // is set to -1.
        var station = _stationPosDict[t_storageModel.track + "-" + t_storageModel.dir + "-" + t_storageModel.layer];
        t_putVec3 = station;
        t_putRow = -1;
        t_putLayer = t_storageModel.layer;
        //出库需判断是否暂存台有空间
        if (inOrOut == TaskTypeEnum.出库)
        {
            // Only outbound tasks check the lift level and its buffer station; if either is busy,
            // the method returns before any slot or stack is changed.
            if (hoist.mFloorBusyList[t_storageModel.layer] || hoist.mBufferStationBusyList[t_storageModel.layer])
            {
                return false;
            }
        }

        // At the station the fork reach moves to z, set from the station's x offset as seen from
        // the car.
        t_putForkPos.x = 0;
        t_putForkPos.z =
            Mathf.Abs(t_devModel.Obj.transform
                .InverseTransformPoint(_goodsRoot.transform.TransformPoint(station)).x);

        var t_takeNode = new StackerTaskNode()
        {
            CurColunm = t_takeRow,
            CurLayer = t_takeLayer,
            CurColunmAndFloor = new StackerColumnAndFloorMoveConfig()
            {
                CurColunmAndFloor = new Vector2(t_takeVec3.z, t_takeVec3.y)
            },
            ForkWorkType = GetForkWorkTypeEnum(t_storageModel.row),
            ForkPos = t_takeForkPos,
            StationPos = station,
            StationID = goodsInfo._stationID,
            SpeedVec = new Vector3(_shelvesDefComponent.carMaxSpeed.Value * 1f / 100,
                _shelvesDefComponent.carMaxSpeed.Value * 1f / 100, t_animationComponent.Speeds[1] * 1f / 100)
        };
        var t_putNode = new StackerTaskNode()
        {
            CurColunm = t_putRow,
            CurLayer = t_putLayer,
            CurColunmAndFloor = new StackerColumnAndFloorMoveConfig()
            {
                CurColunmAndFloor = new Vector2(t_putVec3.z +
                                                0.3f, t_putVec3.y)
            },
            ForkWorkType = GetStationForkWorkTypeEnum(hoist.CurModel,inOrOut),
            ForkPos = t_putForkPos,
            StationPos = t_putVec3,
            StationID = goodsInfo._stationID,
            SpeedVec = new Vector3(_shelvesDefComponent.carMaxSpeed.Value * 1f / 100,
                _shelvesDefComponent.carMaxSpeed.Value * 1f / 100, t_animationComponent.Speeds[1] * 1f / 100)
        };
        // The pallet leaves the slot before the task runs: the slot is marked empty and moved from
        // its occupied stack top to its free stack. The lift's goodsCount goes up by one.
        var t_goodsController = t_storageModel.goods.GetComponent<Pallet>();
        goodsInfo._GoodsObj = t_storageModel.goods;
        t_storageModel.isEmpty = true;
        t_storageModel.goods = null;
        mStorageDic[t_storageModel.stackAddress][0].Push(t_storageModel);
        mStorageDic[t_storageModel.stackAddress][1].Pop();
        // The task is registered as outbound whatever inOrOut says. inOrOut only controls the busy
        // check and the station fork side.
        _taskCenterSystem.AddMultiShuttleTask(t_takeNode, t_putNode, t_devModel.RealCode, hoist,
            t_goodsController, t_storageModel,null,
            t_storageModel.address + "_" + t_storageModel.track + "-" + t_storageModel.dir + "-" +
            t_storageModel.layer + "_" + t_goodsController.name, TaskTypeEnum.出库,motionPathInfo._PathName.Value,t_storageModel.track,t_storageModel.dir,t_storageModel.layer,goodsInfo);
        hoist.goodsCount++;
        return true;
    }

    /// <summary>
    /// Collects pallets handed to a lift and, once a load is complete, queues their puts after
    /// their takes. Each first pallet decides by a coin flip whether the load is one pallet or two.
    /// </summary>
    public void AddLiftOutWarehouseTask(Pallet pallet, DevModel carModel, MultiShuttleTaskInfo taskInfo)
    {
        if (!_goodsModelDic.TryGetValue(taskInfo.LiftCode, out var t_goodsModel))
        {
            _goodsModelDic.Add(taskInfo.LiftCode, new GoodsModel());
            t_goodsModel = _goodsModelDic[taskInfo.LiftCode];
        }

        // The first pallet goes on the lift's own side; a second pallet, on a double load, goes on
        // the opposite side.
        if (t_goodsModel.GoodsInfoA == null)
        {
            t_goodsModel.GoodsInfoA = taskInfo.GoodsInfo;
            t_goodsModel.GoodsInfoA._PathName = taskInfo.pathName;
            t_goodsModel.GoodsInfoA._stationID = taskInfo.PutGoodNode.StationID;
            t_goodsModel.IsDoubleStation = Random.Range(0, 2) == 0;
            t_goodsModel.TakeOrPutModelA = new TakeOrPutModel()
            {
                type = TakeOrPutType.Put,
                pallet = pallet,
                palletCode = pallet.name,
                posType = taskInfo.Lift.mIsLeftLift ? PosType.左 : PosType.右,
                floor = -10,
                inOrOut = TaskTypeEnum.出库,
                pathName = taskInfo.pathName,
                carModel = carModel,
                stationID = taskInfo.PutGoodNode.StationID,
                goodsInfo = taskInfo.GoodsInfo,
            };
        }
        else if (t_goodsModel.IsDoubleStation)
        {
            t_goodsModel.GoodsInfoB = taskInfo.GoodsInfo;
            t_goodsModel.GoodsInfoB._PathName = taskInfo.pathName;
            t_goodsModel.GoodsInfoB._stationID = taskInfo.PutGoodNode.StationID;
            t_goodsModel.TakeOrPutModelB = new TakeOrPutModel()
            {
                type = TakeOrPutType.Put,
                pallet = pallet,
                palletCode = pallet.name,
                posType = taskInfo.Lift.mIsLeftLift ? PosType.右 : PosType.左,
                floor = -10,
                inOrOut = TaskTypeEnum.出库,
                pathName = taskInfo.pathName,
                carModel = carModel,
                stationID = taskInfo.PutGoodNode.StationID,
                goodsInfo = taskInfo.GoodsInfo,
            };
        }

        // A take is queued for every pallet. For a left lift the first pallet is taken on the left
        // and the second on the right; a right lift does the reverse.
        taskInfo.Lift.AddTakeOrPutModel(new TakeOrPutModel()
        {
            type = TakeOrPutType.Take,
            pallet = pallet,
            palletCode = pallet.name,
            posType = !taskInfo.Lift.mIsLeftLift
                ? (t_goodsModel.GoodsInfoB == null ? PosType.右 : PosType.左)
                : (t_goodsModel.GoodsInfoB == null ? PosType.左 : PosType.右),
            floor = taskInfo.GetGoodNode.CurLayer,
            targetFloor = -10,
            inOrOut = TaskTypeEnum.出库,
            pathName = taskInfo.pathName,
            carModel = carModel,
            stationID = taskInfo.PutGoodNode.StationID,
            goodsInfo = taskInfo.GoodsInfo,
        });
        // A single load is ready at once. A double load is ready only after the second pallet, so
        // puts follow takes in the order take A, take B, put A, put B.
        var t_isReady = t_goodsModel.IsDoubleStation
            ? t_goodsModel.GoodsInfoB != null
            : !t_goodsModel.IsDoubleStation;
        t_goodsModel.IsReady = t_isReady;
        if (t_isReady)
        {
            if (t_goodsModel.GoodsInfoA != null)
            {
                taskInfo.Lift.AddTakeOrPutModel(t_goodsModel.TakeOrPutModelA);
            }

            if (t_goodsModel.GoodsInfoB != null)
            {
                taskInfo.Lift.AddTakeOrPutModel(t_goodsModel.TakeOrPutModelB);
            }

            t_goodsModel = null;
            // A fresh record replaces the finished one, so the next pallet starts a new load.
            _goodsModelDic[taskInfo.LiftCode] = new GoodsModel();
        }
    }

    /// <summary>
    /// Reads the side from the second part of the lift code ("track-side"). On side 1, outbound
    /// puts use the right shallow fork and other tasks the left shallow fork; side 0 is the mirror.
    /// </summary>
    private ForkWorkTypeEnum GetStationForkWorkTypeEnum(DevModel devModel, TaskTypeEnum inOrOut)
    {
        var t_forkWorkTypeEnum = ForkWorkTypeEnum.左;
        if (devModel.RealCode.Split('-')[1] == "1")
        {
            switch (inOrOut)
            {
                case TaskTypeEnum.出库:
                    t_forkWorkTypeEnum = ForkWorkTypeEnum.右浅;
                    break;
                default:
                    t_forkWorkTypeEnum = ForkWorkTypeEnum.左浅;
                    break;
            }
        }
        else
        {
            switch (inOrOut)
            {
                case TaskTypeEnum.出库:
                    t_forkWorkTypeEnum = ForkWorkTypeEnum.左浅;
                    break;
                default:
                    t_forkWorkTypeEnum = ForkWorkTypeEnum.右浅;
                    break;
            }
        }

        return t_forkWorkTypeEnum;
    }

    /// <summary>
    /// 获得一个随机有货的货位点
    /// </summary>
    /// <returns></returns>
    private StorageModel GetHasStorageModel()
    {
        // Picks the top of a random non-empty occupied stack, which is the shallowest pallet on
        // that side. Unity's integer Random.Range excludes its upper bound, so every stack can be
        // chosen.
        var fullStacks = mStorageDic.Values.Select(x => x[1])
            .Where(x => x.Count > 0)
            .ToList();
        if (fullStacks.Count == 0)
        {
            return null;
        }

        var t_randomNum = Random.Range(0, fullStacks.Count);
        return fullStacks[t_randomNum].Peek();
    }
    
    /// <summary>
    /// 获得一个随机有货的货位点
    /// </summary>
    /// <returns></returns>
    private StorageModel GetHasStorageModelByTrack(int track)
    {
        // Same pick limited to one track, and the top must also still be marked occupied.
        var fullStacks = mStorageDic.Values.Select(x => x[1])
            .Where(x => x.Count > 0 && x.Peek().track == track && !x.Peek().isEmpty)
            .ToList();
        if (fullStacks.Count == 0)
        {
            return null;
        }

        var t_randomNum = Random.Range(0, fullStacks.Count);
        return fullStacks[t_randomNum].Peek();
    }
    
    /// <summary>
    /// 获得一个随机有货的货位点
    /// </summary>
    /// <returns></returns>
    private StorageModel GetHasStorageModelByLayer(int track,int layer)
    {
        var fullStacks = mStorageDic.Values.Select(x => x[1])
            .Where(x => x.Count > 0 && x.Peek().track == track && x.Peek().layer == layer)
            .ToList();
        if (fullStacks.Count == 0)
        {
            return null;
        }

        var t_randomNum = Random.Range(0, fullStacks.Count);
        return fullStacks[t_randomNum].Peek();
    }
    
    /// <summary>
    /// 获得一个随机空的货位点
    /// </summary>
    /// <returns></returns>
    private StorageModel GetEmptyStorageModel()
    {
        // Picks the top of a random non-empty free stack, which is the deepest reachable free slot
        // on that side.
        var emptyStacks = mStorageDic.Values.Select(x => x[0])
            .Where(x => x.Count > 0)
            .ToList();
        if (emptyStacks.Count == 0)
        {
            return null;
        }

        var t_randomNum = Random.Range(0, emptyStacks.Count);
        
        return emptyStacks[t_randomNum].Peek();
    }
    
    /// <summary>
    /// 获得一个随机空的货位点
    /// </summary>
    /// <returns></returns>
    public StorageModel GetEmptyStorageModelByLayer(int track,int rank,int dir,int layer)
    {
        List<Stack<StorageModel>> emptyStacks = new List<Stack<StorageModel>>();
        // A rank of -1 allows any free stack on the track and level. Otherwise both the column and
        // the side must differ from the given ones.
        if (rank == -1)
        {
            emptyStacks = mStorageDic.Values.Select(x => x[0])
                .Where(x => x.Count > 0 && x.Peek().track == track && x.Peek().layer == layer)
                .ToList();
        }
        else
        {
            emptyStacks = mStorageDic.Values.Select(x => x[0])
                .Where(x => x.Count > 0 && x.Peek().track == track && x.Peek().rank != rank && x.Peek().dir != dir && x.Peek().layer == layer)
                .ToList();
        }

        if (emptyStacks.Count == 0)
        {
            return null;
        }

        var t_randomNum = Random.Range(0, emptyStacks.Count);

        return emptyStacks[t_randomNum].Peek();
    }

    /// <summary>
    /// 生成货架网格信息
    /// </summary>
    private void GenerateShelvesGridInfos(MultiRgvShelves_DefComponent t_shelvesC, int goodsNum)
    {
        // Draws a seeded set of occupied slots, at most one per address. Each side fills from its
        // deep row towards the track, and how far along the aisle a level may fill grows with the
        // level.
        if (_goodsGridIndex.Count > 0) _goodsGridIndex.Clear();
        // The seed depends only on the layout and the owner ID, so the same layout gives the same
        // draw sequence. For example, 10 columns, 2 aisles and ID 3 give 10 + 8000 + 300000.
        var seed = t_shelvesC.rowsNumber.Value * t_shelvesC.posNumberOfGrid.Value +
                   t_shelvesC.aisleNumber.Value * 4 * 1000 + (int)t_shelvesC.Owner.ID * 100000;
        HashSet<Tuple<int, int, int, int>> uniqueIndices = new HashSet<Tuple<int, int, int, int>>();
        System.Random random = new System.Random(seed);
        // With more than two levels, the bottom level reaches only 2 columns; with one or two
        // levels it reaches every column.
        int seedRowNum = t_shelvesC.levelNumber.Value <= 2 ? t_shelvesC.rowsNumber.Value * t_shelvesC.posNumberOfGrid.Value :
            2;
        // Upper levels reach (level + 1) / levels of this value, clamped to the column count. With
        // 10 columns and 50% it is ceil(10 × 0.5 × 3) = 15, so across 3 levels the reach is 2, 10
        // and 10 columns, 22 in all.
        int seedAwesNum = Mathf.CeilToInt(t_shelvesC.rowsNumber.Value * t_shelvesC.posNumberOfGrid.Value * t_shelvesC.goodsRetentionRate.Value *0.01f * 3f);
        // The requested count is limited to the slots the per-level column reach can hold.
        int t_reachableNum = 0;
        for (int f = 0; f < t_shelvesC.levelNumber.Value; f++)
            t_reachableNum += Mathf.Clamp(Mathf.CeilToInt(f == 0
                    ? seedRowNum
                    : (f + 1) * 1f / t_shelvesC.levelNumber.Value * seedAwesNum), 0,
                t_shelvesC.rowsNumber.Value * t_shelvesC.posNumberOfGrid.Value);
        // The request is capped at reach × aisles × 4 rows; in the example that is 22 × 2 × 4 =
        // 176, so a request of 120 stays as it is.
        goodsNum = Mathf.Min(goodsNum, t_reachableNum * t_shelvesC.aisleNumber.Value * 4);
        for (int i = 0; i < goodsNum; i++)
        {
            Tuple<int, int, int, int> index;
            bool isUnique;

            // 生成唯一的货架位置索引
            int t_cnt = t_shelvesC.rowsNumber.Value * t_shelvesC.posNumberOfGrid.Value *
                        t_shelvesC.aisleNumber.Value * 4 * 4;
            int t_ct = 0;
            
            do
            {
                int t_trackIndex = random.Next(0, t_shelvesC.aisleNumber.Value);
                int t_easeRowIndex = 0;

                int t_floorIndex = random.Next(0, t_shelvesC.levelNumber.Value);
                int t_trackRow = Mathf.CeilToInt(t_floorIndex == 0
                    ? seedRowNum
                    : (t_floorIndex + 1) * 1f / t_shelvesC.levelNumber.Value *
                    seedAwesNum);
                if (t_trackRow > mShowRankNum)
                {
                    mShowRankNum = t_trackRow;
                }
                int t_columnIndex = random.Next(0, Mathf.Clamp(t_trackRow, 0,
                    t_shelvesC.rowsNumber.Value * t_shelvesC.posNumberOfGrid.Value));
                int t_randomDirectionalNum = random.Next(0, 2);
                var t_key =
                    $"{t_trackIndex}-{t_randomDirectionalNum}-{t_columnIndex}-{t_floorIndex}";
                // A left draw takes the next row from row 0 up; a right draw takes rows from x + y
                // - 1 down, so 3, then 2. The side counter goes up on every such draw.
                if (t_trackLeftAndRightNumDic.ContainsKey(t_key))
                {
                    if (t_randomDirectionalNum == 0)
                    {
                        t_easeRowIndex = t_trackLeftAndRightNumDic[t_key].Item1;
                        t_trackLeftAndRightNumDic[t_key] =
                            new Tuple<int, int>(t_trackLeftAndRightNumDic[t_key].Item1 + 1,
                                t_trackLeftAndRightNumDic[t_key].Item2);
                    }
                    else
                    {
                        t_easeRowIndex = _galderexRuleModel.trackDic[t_trackIndex].x +
                                         _galderexRuleModel.trackDic[t_trackIndex].y - 1 -
                                         t_trackLeftAndRightNumDic[t_key].Item2;
                        t_trackLeftAndRightNumDic[t_key] =
                            new Tuple<int, int>(t_trackLeftAndRightNumDic[t_key].Item1,
                                t_trackLeftAndRightNumDic[t_key].Item2 + 1);
                    }
                }

                index = new Tuple<int, int, int, int>(t_trackIndex, t_easeRowIndex, t_columnIndex,
                    t_floorIndex);
                // A draw is kept only if the address is new and neither side counter has gone past
                // its row count. With (2, 2), a third left draw on the same stack makes the count
                // 3, which is more than 2, so the draw is rejected.
                isUnique = uniqueIndices.Add(index) &&
                           t_trackLeftAndRightNumDic.ContainsKey(t_key) &&
                           t_trackLeftAndRightNumDic[t_key].Item1 <= _galderexRuleModel.trackDic[t_trackIndex].x
                           && t_trackLeftAndRightNumDic[t_key].Item2 <= _galderexRuleModel.trackDic[t_trackIndex].y;
                t_ct++;
            } while (!isUnique && t_ct < t_cnt);

            if (!isUnique)
            {
                throw new InvalidOperationException("无法为所有商品找到唯一的货架位置索引。");
            }

            _goodsGridIndex.Add(new VariableRgvShelvesGridInfo()
            {
                _aisleIndex = index.Item1,
                _girdRow = index.Item2,
                _girdCol = index.Item3,
                _girdLevel = index.Item4
            });
        }
    }

    #region 点击测试

    /// <summary>
    /// ContextMenu puts these methods in the component's Inspector menu. The in and out entries
    /// only log a message, and the relocation entry starts the 3-second relocation timer.
    /// </summary>
    [ContextMenu("Test/TestInWarehouseTask")]
    void TestInWarehouseTask()
    {
        Debug.Log("Test InWarehouse Task");
    }

    [ContextMenu("Test/TestOutWarehouseTask")]
    void TestOutWarehouseTask()
    {
        Debug.Log("Test OutWarehouse Task");
    }
    
    [ContextMenu("Test/TestRelocationTask")]
    void TestRelocationTask()
    {
        Debug.Log("Test Relocation Task");
        StartRelocationTasks();
    }

    #endregion
}
