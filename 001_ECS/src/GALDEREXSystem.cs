using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ECS;
using ECS.DeformationFuncs;
using ECS.MotionSimulationFuncs;
using SyvoZo;
using UniRx;
using UnityEngine;
using static ECS.AnimatorSystem;
using static ECS.MotionSimulationSystem;
using static ECS.VariableRgvShelves_DefComponent;
using Random = UnityEngine.Random;

/// <summary>
/// Warehouse controller of the parent-child car shelves (VariableRgvShelves): the slot positions,
/// the stacks of empty and full slots of every lane side, the goods hoists, car hoisters and cars,
/// and the in and out tasks handed to the task centre. MultiShuttleWarehouseSystem plays the same
/// part for the multi-shuttle shelves.
/// </summary>
public class GALDEREXSystem : MonoBehaviour
{
    const string CAR_TYPE = "子母车";
    const string GOODS_LIFT_TYPE = "货物提升机";
    const string CAR_LIFT_TYPE = "换层提升机";

    public VariableRgvShelves_DefComponent _shelvesDefComponent;
    private VariableRgvShelvesDeformation _shelvesDeformation;
    public Transform _goodsRoot;
    public Transform _carsRoot;
    private Transform _verticalBeamRoot;
    private Transform _goodsLiftingRoot;
    private Transform _switchLevelLiftingRoot;
    public TaskCenterSystem _taskCenterSystem;
    public WarehouseDevModels _warehouseDevModels;

    /// <summary>
    /// Height of the main track above a level's beams; the cars run at that height.
    /// </summary>
    public float _mainTrackHeightOffset;
    public List<float> _goodsLevelPosList = new List<float>();
    private readonly List<float> _hoistLevelWorldPosList = new List<float>();
    public List<Vector3> _stationRowPosList = new List<Vector3>();
    /// <summary>
    /// Slot centres of one level, keyed "column-row"; the aisle columns are in it too.
    /// </summary>
    public readonly Dictionary<string, Vector3> _goodsSingLevelPosDict = new Dictionary<string, Vector3>();
    private readonly Dictionary<string, Vector3> _goodsPosDict = new Dictionary<string, Vector3>();
    private readonly Dictionary<string, Vector3> _trackPosDict = new Dictionary<string, Vector3>();
    public readonly Dictionary<string, Vector3> _stationPosDict = new Dictionary<string, Vector3>();
    /// <summary>
    /// Slot positions keyed "aisle-row-rank-layer"; rows below trackDic[aisle].x lie left of the
    /// aisle (dir 0), the others right of it (dir 1).
    /// </summary>
    public readonly Dictionary<string, Vector3> _goodsPosDictRule = new Dictionary<string, Vector3>();
    /// <summary>
    /// Per lane side ("aisle-dir-rank-layer"): [0] the empty slots a car can fill, deepest on top;
    /// [1] the full slots a car can empty, nearest the aisle on top.
    /// </summary>
    public readonly Dictionary<string, List<Stack<StorageModel>>> mStorageDic = new Dictionary<string, List<Stack<StorageModel>>>();
    private readonly Dictionary<string, StorageModel> _allStorageModels = new Dictionary<string, StorageModel>();
    private readonly GALDEREXRuleModel _galderexRuleModel = new GALDEREXRuleModel();
    private readonly List<VariableRgvShelvesGridInfo> _goodsGridIndex = new List<VariableRgvShelvesGridInfo>();

    public MotionPathInfo _curMotionPathInfo;
    public int callNum;
    private MultiDirGALDEREXShelvesMotion _curMotion;
    private bool isInitGridInfo;
    private Coroutine _updateNumOfGoodsCoroutine;
    private Coroutine _updateNumOfCarsCoroutine;

    public void OnInit(VariableRgvShelves_DefComponent shelvesComponent, VariableRgvShelvesDeformation shelvesDeformation,
        Transform goodsRoot, Transform carsRoot, Transform verticalBeamRoot, Transform goodsLiftingRoot, Transform switchLevelLiftingRoot)
    {
        _shelvesDefComponent = shelvesComponent;
        _shelvesDeformation = shelvesDeformation;
        _goodsRoot = goodsRoot;
        _carsRoot = carsRoot;
        _verticalBeamRoot = verticalBeamRoot;
        _goodsLiftingRoot = goodsLiftingRoot;
        _switchLevelLiftingRoot = switchLevelLiftingRoot;
        _warehouseDevModels = TryGetComponent(out _warehouseDevModels) ? _warehouseDevModels : gameObject.AddComponent<WarehouseDevModels>();
        _taskCenterSystem = TryGetComponent(out _taskCenterSystem) ? _taskCenterSystem : gameObject.AddComponent<TaskCenterSystem>();
        _taskCenterSystem._warehouseSystem = this;
        _taskCenterSystem._warehouseDevModels = _warehouseDevModels;
        _taskCenterSystem.CarType = CAR_TYPE;
        _taskCenterSystem.OpenSystem();
    }

    /// <summary>
    /// Called when the shelves start playing: the slots and stacks are built if they are not yet,
    /// and when the shelves should hold goods but none are left, they are filled again and the
    /// motion is asked for its first outbound goods afterwards.
    /// </summary>
    public void InitGridInfo(bool isShelveChange, MultiDirGALDEREXShelvesMotion curMotion)
    {
        _curMotion = curMotion;
        bool isEmptied = _shelvesDefComponent.goodsRetentionRate.Value > 0 && mStorageDic.Values.All(x => x[1].Count == 0);
        if (isEmptied || !isInitGridInfo)
        {
            StartUpdateNumOfGoodsCoroutine(isShelveChange, isEmptied);
        }
    }

    public void ClearGoods()
    {
        while (_goodsRoot.childCount > 0)
        {
            Singleton<PoolsManager>.Instance.PushObj(_goodsRoot.GetChild(0));
        }
    }

    /// <summary>
    /// 获取货物所有位置添加到字典中
    /// </summary>
    public void GetTheGoodsPos()
    {
        _goodsPosDict.Clear();
        _trackPosDict.Clear();
        _goodsPosDictRule.Clear();
        ClearGoods();
        for (int i = 0; i < _goodsLevelPosList.Count; i++)
        {
            foreach (var t in _goodsSingLevelPosDict)
            {
                _goodsPosDict.Add($"{t.Key}-{i}", new Vector3(t.Value.x, _goodsLevelPosList[i], t.Value.z));
            }
        }

        // Each aisle serves the column group on its right; the first aisle also serves the group on
        // its left, so every group belongs to one aisle.
        var cols = _shelvesDefComponent.colsGridNumber;
        _galderexRuleModel.rank = _shelvesDefComponent.rowsNumber.Value;
        _galderexRuleModel.layer = _goodsLevelPosList.Count;
        _galderexRuleModel.trackDic = new Dictionary<int, Vector2Int>();
        int aisleColumn = -1;
        for (int i = 0; i < cols.Count - 1; i++)
        {
            aisleColumn += cols[i] + 1;
            var rule = new Vector2Int(i == 0 ? cols[0] : 0, cols[i + 1]);
            _galderexRuleModel.trackDic.Add(i, rule);
            for (int t = 0; t < _galderexRuleModel.layer; t++)
            {
                if (_goodsPosDict.TryGetValue($"{aisleColumn}-0-{t}", out var trackPos))
                {
                    _trackPosDict.Add($"{i}-{t}", trackPos + new Vector3(0, _mainTrackHeightOffset, 0));
                }

                for (int j = 0; j < rule.x + rule.y; j++)
                {
                    int column = j < rule.x ? aisleColumn - rule.x + j : aisleColumn + 1 + j - rule.x;
                    for (int k = 0; k < _galderexRuleModel.rank; k++)
                    {
                        if (_goodsPosDict.TryGetValue($"{column}-{k}-{t}", out var pos))
                        {
                            // The pallet sits 0.03 above the beams.
                            _goodsPosDictRule.Add($"{i}-{j}-{k}-{t}", pos + new Vector3(0, 0.03f, 0));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 获取提升机工位的位置
    /// </summary>
    public void GetStationPos()
    {
        _stationPosDict.Clear();
        for (int i = 0; i < _stationRowPosList.Count; i++)
        {
            for (int j = 0; j < _goodsLevelPosList.Count; j++)
            {
                // Stations come in pairs per aisle: station 3 on level 2 is "1-1-2".
                _stationPosDict.Add($"{i / 2}-{i % 2}-{j}", new Vector3(_stationRowPosList[i].x, _goodsLevelPosList[j], _stationRowPosList[i].z));
            }
        }

        _hoistLevelWorldPosList.Clear();
        foreach (var levelPos in _goodsLevelPosList)
        {
            _hoistLevelWorldPosList.Add(_verticalBeamRoot.TransformPoint(new Vector3(0, levelPos, 0)).y);
        }

        UpdateHoistDevModel();
    }

    public void StartUpdateNumOfCarsCoroutine()
    {
        if (_updateNumOfCarsCoroutine != null) StopCoroutine(_updateNumOfCarsCoroutine);
        _updateNumOfCarsCoroutine = StartCoroutine(UpdateZMCDevModel());
    }

    private void StartUpdateNumOfGoodsCoroutine(bool isShelveChange, bool isStartMove)
    {
        if (_updateNumOfGoodsCoroutine != null) StopCoroutine(_updateNumOfGoodsCoroutine);
        _updateNumOfGoodsCoroutine = StartCoroutine(UpdateTheNumOfGoodsCoroutine(isShelveChange, isStartMove));
    }

    public void Call_UpdateTheNumOfGoods(bool isShelveChange, bool isClear = false)
    {
        // Only the first clearing call after the shelves are bound to a path goes on.
        if (isClear && ++callNum > 1)
        {
            return;
        }

        if (isClear) ClearGoods();
        if (_shelvesDefComponent.isAddFromBinaryFileOrChanged)
        {
            if (_shelvesDefComponent.isInit.Value)
            {
                StartUpdateNumOfGoodsCoroutine(isShelveChange, false);
            }
        }
        else
        {
            _shelvesDefComponent.isAddFromBinaryFileOrChanged = true;
            // isInit turns true without telling its subscribers, which would update the goods
            // again.
            FieldInfo field = typeof(ReactiveProperty<bool>).GetField("value", BindingFlags.NonPublic | BindingFlags.Instance);
            field?.SetValue(_shelvesDefComponent.isInit, true);
            _shelvesDeformation.Call_UpdateTheShelves(_shelvesDefComponent.levelNumber.Value,
                _shelvesDefComponent.rowsNumber.Value, _shelvesDefComponent.colsGridNumber);
        }
    }

    public void RefreshPalletInfo(Transform oldPallet, Transform newPallet)
    {
        if (oldPallet.TryGetComponent(out Pallet t_oldPallet))
        {
            var t_newPallet = newPallet.GetComponent<Pallet>() ?? newPallet.gameObject.AddComponent<Pallet>();
            t_newPallet.address = t_oldPallet.address;
            if (t_oldPallet.address != null && _allStorageModels.TryGetValue(t_oldPallet.address, out var t_storageModel))
            {
                t_storageModel.goods = newPallet;
            }
        }
    }

    /// <summary>
    /// Puts pallets on goodsRetentionRate percent of the slots, each lane side filled from its far
    /// end, and builds the slot stacks from them.
    /// </summary>
    private IEnumerator UpdateTheNumOfGoodsCoroutine(bool isShelveChange, bool isStartMove)
    {
        isInitGridInfo = false;
        mStorageDic.Clear();
        _allStorageModels.Clear();
        ClearGoods();
        yield return null;

        foreach (var slot in _goodsPosDictRule)
        {
            var n = slot.Key.Split('-');
            int track = int.Parse(n[0]), row = int.Parse(n[1]), rank = int.Parse(n[2]), layer = int.Parse(n[3]);
            int dir = row < _galderexRuleModel.trackDic[track].x ? 0 : 1;
            var stackAddress = $"{track}-{dir}-{rank}-{layer}";
            _allStorageModels.Add(slot.Key, new StorageModel()
            {
                track = track, row = row, rank = rank, layer = layer, dir = dir, pos = slot.Value,
                isEmpty = true, address = slot.Key, stackAddress = stackAddress
            });
            if (!mStorageDic.ContainsKey(stackAddress))
            {
                mStorageDic.Add(stackAddress, new List<Stack<StorageModel>>() { new Stack<StorageModel>(), new Stack<StorageModel>() });
            }
        }

        GenerateShelvesGridInfos(Mathf.RoundToInt(_allStorageModels.Count * _shelvesDefComponent.goodsRetentionRate.Value * 0.01f));
        var t_goodsName = _shelvesDefComponent.goodsName.Value;
        foreach (var goodsInfo in _goodsGridIndex)
        {
            var t_address = $"{goodsInfo._aisleIndex}-{goodsInfo._girdRow}-{goodsInfo._girdCol}-{goodsInfo._girdLevel}";
            var goodsObj = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_goodsName, _goodsRoot);
            Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(false, goodsObj);
            var pallet = goodsObj.GetComponent<Pallet>() ?? goodsObj.gameObject.AddComponent<Pallet>();
            pallet.address = t_address;
            goodsObj.name = $"{t_goodsName}，巷道{goodsInfo._aisleIndex}，排{goodsInfo._girdRow}，列：{goodsInfo._girdCol}，层：{goodsInfo._girdLevel}";
            goodsObj.localPosition = _goodsPosDictRule[t_address];
            goodsObj.localEulerAngles = new Vector3(0, 90, 0);
            var storageModel = _allStorageModels[t_address];
            storageModel.goods = goodsObj;
            storageModel.isEmpty = false;
        }

        CalcGrids();
        isInitGridInfo = true;
        Debug.Log($"<color=cyan>_____有货货位数：{_goodsGridIndex.Count}，总货位数：{_allStorageModels.Count}</color>");
        if (isStartMove)
        {
            _curMotion.Call_BirthGoodsToAnimatorSystem(_curMotionPathInfo);
        }
    }

    /// <summary>
    /// Chooses the full slots: lane sides at random (seeded by the shelf, so a shelf always gets the
    /// same layout), each filled one more slot from its far end.
    /// </summary>
    private void GenerateShelvesGridInfos(int goodsNum)
    {
        _goodsGridIndex.Clear();
        var random = new System.Random(_shelvesDefComponent.rowsNumber.Value + _goodsLevelPosList.Count * 1000 + (int)_shelvesDefComponent.Owner.ID * 100000);
        var lanes = mStorageDic.Keys.ToList();
        var filled = lanes.ToDictionary(key => key, key => 0);
        while (_goodsGridIndex.Count < goodsNum && lanes.Count > 0)
        {
            var lane = lanes[random.Next(lanes.Count)];
            var n = lane.Split('-');
            int track = int.Parse(n[0]), dir = int.Parse(n[1]);
            var rule = _galderexRuleModel.trackDic[track];
            int depth = dir == 0 ? rule.x : rule.y;
            int row = dir == 0 ? filled[lane] : rule.x + rule.y - 1 - filled[lane];
            _goodsGridIndex.Add(new VariableRgvShelvesGridInfo() { _aisleIndex = track, _girdRow = row, _girdCol = int.Parse(n[2]), _girdLevel = int.Parse(n[3]) });
            if (++filled[lane] >= depth) lanes.Remove(lane);
        }
    }

    /// <summary>
    /// Fills the two stacks of every lane side: walking outward from the aisle, the empty slots up to
    /// the first full one; walking inward from the far end, the full slots up to the first empty one.
    /// </summary>
    private void CalcGrids()
    {
        foreach (var stacks in mStorageDic.Values)
        {
            stacks[0].Clear();
            stacks[1].Clear();
        }

        foreach (var track in _galderexRuleModel.trackDic)
        {
            for (int layer = 0; layer < _galderexRuleModel.layer; layer++)
            {
                for (int rank = 0; rank < _galderexRuleModel.rank; rank++)
                {
                    var left = Enumerable.Range(0, track.Value.x).Reverse().ToList();
                    var right = Enumerable.Range(track.Value.x, track.Value.y).ToList();
                    FillStacks(track.Key, rank, layer, 0, left);
                    FillStacks(track.Key, rank, layer, 1, right);
                }
            }
        }
    }

    private void FillStacks(int track, int rank, int layer, int dir, List<int> rowsFromAisle)
    {
        if (!mStorageDic.TryGetValue($"{track}-{dir}-{rank}-{layer}", out var stacks)) return;
        var slots = rowsFromAisle.Select(row => _allStorageModels[$"{track}-{row}-{rank}-{layer}"]).ToList();
        foreach (var slot in slots.TakeWhile(slot => slot.isEmpty)) stacks[0].Push(slot);
        slots.Reverse();
        foreach (var slot in slots.TakeWhile(slot => !slot.isEmpty)) stacks[1].Push(slot);
    }

    /// <summary>
    /// 更新提升机设备模型
    /// </summary>
    private void UpdateHoistDevModel()
    {
        _warehouseDevModels.RemoveDevsByName(GOODS_LIFT_TYPE);
        for (int i = 0; i < _goodsLiftingRoot.childCount; i++)
        {
            // Goods hoists pair per aisle like the interfaces they serve: child 3 is "1-1".
            var t_devModel = AddDev($"{i / 2}-{i % 2}", GOODS_LIFT_TYPE, _goodsLiftingRoot.GetChild(i));
            var t_hoist = t_devModel.Obj.GetComponent<GALDEREXGoodsHoist>();
            if (t_hoist != null) DestroyImmediate(t_hoist);
            t_hoist = t_devModel.Obj.AddComponent<GALDEREXGoodsHoist>();
            t_hoist.OnInit(t_devModel, _hoistLevelWorldPosList, _stationPosDict, this, _taskCenterSystem, _warehouseDevModels, CAR_TYPE);
        }

        _warehouseDevModels.RemoveDevsByName(CAR_LIFT_TYPE);
        for (int i = 0; i < _switchLevelLiftingRoot.childCount; i++)
        {
            var t_devModel = AddDev($"{i}", CAR_LIFT_TYPE, _switchLevelLiftingRoot.GetChild(i));
            var t_lift = t_devModel.Obj.GetComponent<ZMCarHoister>();
            if (t_lift != null) DestroyImmediate(t_lift);
            t_lift = t_devModel.Obj.AddComponent<ZMCarHoister>();
            t_lift.OnInit(t_devModel, _hoistLevelWorldPosList, _carsRoot, this, _taskCenterSystem, _warehouseDevModels, CAR_TYPE);
        }
    }

    private DevModel AddDev(string t_name, string devName, Transform obj)
    {
        obj.gameObject.name = t_name;
        var t_devModel = new DevModel() { RealCode = t_name, PlcCode = t_name, DeviceName = devName, Obj = obj.gameObject };
        _warehouseDevModels.AddNewDev(t_devModel);
        return t_devModel;
    }

    /// <summary>
    /// One car on the main track of every aisle for each of the lowest carCnt levels, named
    /// "子母车-aisle-level".
    /// </summary>
    private IEnumerator UpdateZMCDevModel()
    {
        _warehouseDevModels.RemoveDevsByName(CAR_TYPE);
        while (_carsRoot.childCount > 0)
        {
            var child = _carsRoot.GetChild(0);
            if (child.TryGetComponent(out ZMCar zmc) && zmc.CurModel != null)
            {
                zmc.Reset();
            }
            Singleton<PoolsManager>.Instance.PushObj(child);
        }
        yield return null;

        int floorNum = Mathf.Min(_shelvesDefComponent.carCnt.Value, _goodsLevelPosList.Count);
        foreach (var track in _galderexRuleModel.trackDic.Keys)
        {
            for (int f = 0; f < floorNum; f++)
            {
                var carObj = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(CAR_TYPE, _carsRoot);
                Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(false, carObj);
                carObj.localPosition = _carsRoot.InverseTransformPoint(_goodsRoot.TransformPoint(_trackPosDict[$"{track}-{f}"]));
                carObj.localRotation = Quaternion.identity;
                var t_devModel = AddDev($"{CAR_TYPE}-{track}-{f}", CAR_TYPE, carObj);

                var car = carObj.GetComponent<ZMCar>();
                if (car != null) DestroyImmediate(car);
                car = carObj.gameObject.AddComponent<ZMCar>();
                car._galderexSystem = this;
                car._taskCenterSystem = _taskCenterSystem;
                car._warehouseDevModels = _warehouseDevModels;
                car.OnInit(t_devModel);
                car.SetFloor(f);
                // The child car runs sideways into the lanes and lifts the pallet with its jack.
                var t_childCar = carObj.FindComponent_BFS<Transform>("子车");
                car.SetCargoUnit(carObj.FindComponent_BFS<Transform>("载货台"), carObj.FindComponent_BFS<Transform>("顶升"));
                var fork = new ZMCFork();
                fork.InitFork(t_childCar, null);
                car.SetFork(fork, 0, 0, _shelvesDefComponent.ChildCarMaxSpeed.Value * 0.01f);
                car.SetPalletDefaultParent(_goodsRoot);
                car.Reset();
            }
        }
    }

    /// <summary>
    /// 添加一个入库任务: the hoist takes the goods at its station on <paramref name="layer"/> and
    /// puts them at a level (chosen at random) that still has an empty slot in its aisle.
    /// </summary>
    public bool AddInWarehouseTask(GALDEREXGoodsHoist lift, GoodsInfo goodsInfo, int layer, string pathName, TaskTypeEnum inOrOut)
    {
        var floors = GetLevelRandom(lift);
        if (floors.Count == 0) return false;
        var t_floor = floors[0];
        lift.mFloorBusyList[t_floor] = true;
        var t_goods = goodsInfo._GoodsObj.GetComponent<Pallet>() ?? goodsInfo._GoodsObj.gameObject.AddComponent<Pallet>();
        lift.AddTakeOrPutModel(new TakeOrPutModel()
        {
            type = TakeOrPutType.Take, pallet = t_goods, palletCode = t_goods.name, posType = PosType.In,
            floor = layer, targetFloor = t_floor, inOrOut = inOrOut, pathName = pathName, carModel = lift.CurModel, goodsInfo = goodsInfo,
        });
        lift.AddTakeOrPutModel(new TakeOrPutModel()
        {
            type = TakeOrPutType.Put, pallet = t_goods, palletCode = t_goods.name, posType = PosType.In,
            fromFloor = layer, floor = t_floor, inOrOut = inOrOut, pathName = pathName, carModel = lift.CurModel, goodsInfo = goodsInfo,
        });
        return true;
    }

    /// <summary>
    /// The free levels of the hoist whose aisle has an empty slot on that level, in random order.
    /// </summary>
    private List<int> GetLevelRandom(GALDEREXGoodsHoist lift)
    {
        var t_track = int.Parse(lift.CurModel.RealCode.Split('-')[0]);
        var list = Enumerable.Range(0, Mathf.Min(_goodsLevelPosList.Count, lift.mFloorBusyList.Count))
            .Where(i => !lift.mFloorBusyList[i] && mStorageDic.Values.Any(x => x[0].Count > 0 && x[0].Peek().layer == i && x[0].Peek().track == t_track))
            .ToList();
        return list.OrderBy(_ => Random.value).ToList();
    }

    /// <summary>
    /// 添加一个出库任务: a car of the hoist's aisle takes the full slot nearest an aisle (chosen at
    /// random) to the hoist's station on that level.
    /// </summary>
    public bool AddOutWarehouseTask(GALDEREXGoodsHoist hoist, int layer, TaskTypeEnum inOrOut, GoodsInfo goodsInfo, MotionPathInfo motionPathInfo)
    {
        // Without hide-at-end, the hoist hands out at most path length minus 1 pallets.
        if (!motionPathInfo._IsHideInEnd && hoist.goodsCount >= motionPathInfo._PathEntityIDs.Count - 1)
        {
            return false;
        }

        var track = int.Parse(hoist.CurModel.RealCode.Split('-')[0]);
        var fullStacks = mStorageDic.Values.Select(x => x[1]).Where(x => x.Count > 0 && x.Peek().track == track).ToList();
        if (fullStacks.Count == 0)
        {
            Debug.Log("随机有货货位任务：无有货货位");
            return false;
        }
        var t_storageModel = fullStacks[Random.Range(0, fullStacks.Count)].Peek();
        if (inOrOut == TaskTypeEnum.出库 && hoist.mFloorBusyList[t_storageModel.layer])
        {
            return false;
        }

        var t_devModel = _warehouseDevModels.GetDevByRealCode($"{CAR_TYPE}-{track}-{t_storageModel.layer}")
                         ?? _taskCenterSystem.GetMinTaskNumCarByTrack(track, hoist.CurModel.RealCode);
        if (t_devModel == null)
        {
            Debug.Log($"未找到该设备:{CAR_TYPE}-{track}-{t_storageModel.layer}");
            return false;
        }

        var t_animatorComponent = Coordinator.Instance.GetComponent<AnimatorComponent>(_shelvesDefComponent.Owner);
        var t_speed = new Vector3(_shelvesDefComponent.ParentCarMaxSpeed.Value * 0.01f, _shelvesDefComponent.ChildCarMaxSpeed.Value * 0.01f, t_animatorComponent.Speeds[1] * 0.01f);
        var t_carTrans = t_devModel.Obj.transform;
        var t_takeVec3 = _carsRoot.InverseTransformPoint(_goodsRoot.TransformPoint(t_storageModel.pos));
        var t_station = _stationPosDict[$"{hoist.CurModel.RealCode}-{t_storageModel.layer}"];
        var t_putVec3 = _carsRoot.InverseTransformPoint(_goodsRoot.TransformPoint(t_station));
        var t_takeNode = new StackerTaskNode()
        {
            CurColunm = t_storageModel.rank,
            CurLayer = t_storageModel.layer,
            CurColunmAndFloor = new StackerColumnAndFloorMoveConfig() { CurColunmAndFloor = new Vector2(t_takeVec3.z, t_takeVec3.y) },
            ForkWorkType = t_storageModel.dir == 0 ? ForkWorkTypeEnum.左 : ForkWorkTypeEnum.右,
            ForkPos = new Vector3(Mathf.Abs(t_carTrans.InverseTransformPoint(_goodsRoot.TransformPoint(t_storageModel.pos)).x), 0.5f, 0),
            StationPos = t_station,
            SpeedVec = t_speed,
        };
        var t_putNode = new StackerTaskNode()
        {
            CurColunm = -1,
            CurLayer = t_storageModel.layer,
            CurColunmAndFloor = new StackerColumnAndFloorMoveConfig() { CurColunmAndFloor = new Vector2(t_putVec3.z, t_putVec3.y) },
            ForkWorkType = hoist.CurModel.RealCode.Split('-')[1] == "0" ? ForkWorkTypeEnum.左 : ForkWorkTypeEnum.右,
            ForkPos = new Vector3(0, 0.5f, Mathf.Abs(t_carTrans.InverseTransformPoint(_goodsRoot.TransformPoint(t_station)).x)),
            StationPos = t_station,
            SpeedVec = t_speed,
        };

        var t_pallet = t_storageModel.goods.GetComponent<Pallet>() ?? t_storageModel.goods.gameObject.AddComponent<Pallet>();
        goodsInfo._GoodsObj = t_storageModel.goods;
        t_storageModel.isEmpty = true;
        t_storageModel.goods = null;
        // The slot counts as empty from now on, before the car has taken the pallet.
        mStorageDic[t_storageModel.stackAddress][0].Push(t_storageModel);
        mStorageDic[t_storageModel.stackAddress][1].Pop();
        _taskCenterSystem.AddZMCTask(t_takeNode, t_putNode, t_devModel.RealCode, hoist, t_pallet, t_storageModel, null,
            $"{t_storageModel.address}_{hoist.CurModel.RealCode}-{t_storageModel.layer}_{t_pallet.name}", TaskTypeEnum.出库,
            motionPathInfo._PathName.Value, track, t_storageModel.dir, t_storageModel.layer, goodsInfo);
        hoist.goodsCount++;
        return true;
    }

    /// <summary>
    /// 获得一个随机空的货位点: with rank -1 any lane side of the aisle on that layer, else one of
    /// another rank and side.
    /// </summary>
    public StorageModel GetEmptyStorageModelByLayer(int track, int rank, int dir, int layer)
    {
        var emptyStacks = mStorageDic.Values.Select(x => x[0])
            .Where(x => x.Count > 0 && x.Peek().track == track && x.Peek().layer == layer &&
                        (rank == -1 || x.Peek().rank != rank && x.Peek().dir != dir))
            .ToList();
        if (emptyStacks.Count == 0)
        {
            return null;
        }
        return emptyStacks[Random.Range(0, emptyStacks.Count)].Peek();
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }
}
