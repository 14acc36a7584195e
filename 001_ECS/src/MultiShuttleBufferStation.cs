/*
 * Queues pallet moves for a buffer station on one level of a goods lift, and each LateUpdate
 * slides one pallet at a time to an inbound or outbound point. OnInit reads the level and the lift
 * from the device's real code, then registers the station with that lift. The direction comes from
 * the lift's isOutWarehouse flag, which AddMoveData copies. When an outbound pallet arrives it is
 * handed to a lift task, and when an inbound pallet arrives a shuttle task is queued. The lift's
 * per-level mBufferStationBusyList and mFloorBusyList flags gate each direction and are flipped on
 * arrival, so the station and the lift take turns. ClearTask and ClearTasksTotally return
 * unfinished pallets to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using ECS;
using System.Linq;
using static UIArch;
using System.IO.Ports;
using System;
using SyvoZo;

public class MultiShuttleBufferStation : MonoBehaviour, IController
{
    /// <summary>
    /// Local target of an inbound pallet, 0.6 units along Z from mGoodPosOut, so the pallet crosses
    /// that gap in about 0.75 seconds at the speed used in LateUpdate.
    /// </summary>
    [SerializeField] private Vector3 mGoodPosIn = new Vector3(0, 0.03f, 0.3f);
    [SerializeField] private Vector3 mGoodPosOut = new Vector3(0, 0.03f, -0.3f);
    public DevModel CurModel;

    public Pallet CurPallet;
    [SerializeField] PosType curPalletPos;

    public List<PalletsPosModel> mPalletsPosList = new List<PalletsPosModel>();
    [SerializeField] PalletsPosModel mCurPalletsPosModel;

    public int mLevel;

    [SerializeField] DevModel mGoodsLiftModel;
    [SerializeField] MultiShuttleGoodsLift mLift;

    public bool isOutWarehouse;
    public MultiShuttleWarehouseSystem _warehouseSystem;
    public MultiShuttleTaskCenterSystem _taskCenterSystem;
    public WarehouseDevModels _warehouseDevModels;
    public string CarType;
    public void OnInit(DevModel devModel, MultiShuttleWarehouseSystem multiShuttleWarehouseSystem, MultiShuttleTaskCenterSystem taskCenterSystem, WarehouseDevModels warehouseDevModels, string carType)
    {
        CurModel = devModel;
        _warehouseSystem = multiShuttleWarehouseSystem;
        _taskCenterSystem = taskCenterSystem;
        _warehouseDevModels = warehouseDevModels;
        CarType = carType;
        // The real code needs at least three dash-separated parts, with the third an integer, or
        // int.Parse and the indexing throw; for example "3-1-2" gives level 2 and lift code "3-1".
        var real = CurModel.RealCode.Split('-');
        mLevel = int.Parse(real[2]);
        var goodsLiftCode = real[0] + "-" + real[1];
        mGoodsLiftModel = _warehouseDevModels.GetDevByRealCode(goodsLiftCode);
        mLift = mGoodsLiftModel.Obj.GetComponent<MultiShuttleGoodsLift>();
        // The Contains check keeps a repeated OnInit from registering this station twice in the
        // lift's list.
        if (!mLift.mBufferStationList.Contains(this))
        {
            mLift.mBufferStationList.Add(this);
        }
    }

    public void AddMoveData(Pallet pallet, string pathName, TakeOrPutModel takeOrPutModel, MultiShuttleTaskInfo taskInfo)
    {
        // The direction is taken again on every call, so it applies to all queued entries,
        // including older ones.
        isOutWarehouse = mLift.isOutWarehouse;
        mPalletsPosList.Add(new PalletsPosModel()
        {
            pallet = pallet,
            pathName = pathName,
            takeOrPutModel = takeOrPutModel,
            taskInfo = taskInfo,
        });
        // The list is capped at 30 entries by dropping the oldest entry, whatever its status.
        if (mPalletsPosList.Count > 30)
        {
            mPalletsPosList.RemoveAt(0);
        }
    }

    private void LateUpdate()
    {
        if (mPalletsPosList.Count > 0)
        {
            // A new Waiting entry is taken when there is none, the current one is Done, or the
            // current entry holds no pallet.
            if (mCurPalletsPosModel == null || mCurPalletsPosModel.status == StatusType.Done || mCurPalletsPosModel.pallet == null)
            {
                var nextTask = mPalletsPosList.FirstOrDefault(x => x.status == StatusType.Waiting);
                if (nextTask != null)
                {
                    nextTask.status = StatusType.Doing;
                    mCurPalletsPosModel = nextTask;
                    CurPallet = mCurPalletsPosModel.pallet;
                }
            }
            // The method stops here while no entry has yet been moved from Waiting to Doing.
            if (mCurPalletsPosModel == null) { return; }
            if (isOutWarehouse)
            {
                // An outbound pallet waits while the lift's floor flag for this level is set.
                if (mLift.mFloorBusyList[mLevel])
                {
                    return;
                }
                if (CurPallet is null)
                {
                    return;
                }
                // The pallet is reparented to the station so that localPosition below is measured
                // in the station's space.
                if (CurPallet.transform.parent != transform)
                {
                    CurPallet.transform.SetParent(transform);
                }
                // MoveTowards advances at most 0.8 units per second of frame time, so the pallet
                // never overshoots the target.
                CurPallet.transform.localPosition = Vector3.MoveTowards(CurPallet.transform.localPosition, mGoodPosOut, 0.8f * Time.deltaTime);
                // A pallet more than 5 units away is snapped straight to the target instead of
                // being animated.
                if (Vector3.Distance(CurPallet.transform.localPosition, mGoodPosOut) > 5f)
                {
                    CurPallet.transform.localPosition = mGoodPosOut;
                }
                // Arrival within 0.0001 hands the pallet on, frees this level's buffer flag and
                // sets the floor flag, which blocks the next outbound pallet here until that flag
                // is cleared again.
                if (Vector3.Distance(CurPallet.transform.localPosition, mGoodPosOut) <= 0.0001f)
                {
                    _warehouseSystem.AddLiftOutWarehouseTask(CurPallet, CurModel, mCurPalletsPosModel.taskInfo);
                    mLift.mBufferStationBusyList[mLevel] = false;
                    mLift.mFloorBusyList[mLevel] = true;
                    mCurPalletsPosModel.status = StatusType.Done;
                    // With CurPallet cleared and the entry Done, the next frame picks the next
                    // Waiting entry.
                    CurPallet = null;
                }
            }
            else
            {
                // An inbound pallet waits while the lift's buffer flag for this level is set.
                if (mLift.mBufferStationBusyList[mLevel])
                {
                    return;
                }
                if (CurPallet is null)
                {
                    return;
                }
                if (CurPallet.transform.parent != transform)
                {
                    CurPallet.transform.SetParent(transform);
                }
                CurPallet.transform.localPosition = Vector3.MoveTowards(CurPallet.transform.localPosition, mGoodPosIn, 0.8f * Time.deltaTime);
                if (Vector3.Distance(CurPallet.transform.localPosition, mGoodPosIn) > 5f)
                {
                    CurPallet.transform.localPosition = mGoodPosIn;
                }
                if (Vector3.Distance(CurPallet.transform.localPosition, mGoodPosIn) <= 0.0001f)
                {
                    // The first segment of the station's real code is parsed as hang.
                    var hang = int.Parse(CurModel.RealCode.Split('-')[0]);
                    // The car code is built as CarType-hang-level, for example "C-3-2" for CarType
                    // "C", hang 3 and level 2; if no such device exists, the task center's
                    // GetMinTaskNumCarByTrack result is used instead.
                    var target = _warehouseDevModels.GetDevByRealCode(CarType + "-" + hang.ToString() + "-" + mLevel.ToString());
                    if (target == null)
                        target = _taskCenterSystem.GetMinTaskNumCarByTrack(hang, mLift.CurModel.RealCode);
                    // If no car is found, the entry stays Doing and the pallet stays at the point,
                    // so the lookup is retried every frame.
                    if (target == null)
                    {
                        Debug.Log("未找到该设备:ZMC" + hang.ToString() + "-" + mLevel.ToString());
                        return;
                    }
                    // The shuttle receives the goods info of this move before its task is queued.
                    target.Obj.GetComponent<MultiShuttle>().mGoodsInfo = mCurPalletsPosModel.takeOrPutModel.goodsInfo;

                    int targetColumn = 0;//目标
                    int targetFloor = 0;
                    Vector3 curColumnAndFloor = Vector3.zero;//物料移动点坐标
                    Vector3 forkPos = new Vector3(1.5f, 0.5f, 0);

                    int currentColumn = 0;//当前
                    int currentFloor = 0;

                    Vector3 curPos = Vector3.zero;//物料移动点坐标
                    Vector3 curPosForkPos = new Vector3(1.5f, 0.5f, 0);
                    //移动的位置
                    var stationPosValue = _warehouseSystem._stationPosDict[CurModel.RealCode];
                    Debug.Log("入库任务：" + CurModel.RealCode);
                    curColumnAndFloor = stationPosValue;
                    var operation = mCurPalletsPosModel.takeOrPutModel.inOrOut == TaskTypeEnum.入库 ? StackerOperation.PutIn : StackerOperation.Outbound;
                    // A column of -1 together with this station's level makes up the put target
                    // for the car.
                    targetColumn = -1;
                    targetFloor = mLevel;
                    forkPos.x = 0;
                    // The station point is converted from goods-root local space to world space
                    // and then to the car's local space; the absolute X of that point becomes the
                    // fork's Z reach.
                    forkPos.z = Mathf.Abs(target.Obj.transform.InverseTransformPoint(_warehouseSystem._goodsRoot.transform.TransformPoint(stationPosValue)).x);
                    var animatorCom = Singleton<ECS.Coordinator>.Instance.GetComponent<AnimatorComponent>(_warehouseSystem._shelvesDefComponent.Owner);

                    // The put node moves to the station's Z plus 0.3 and its Y. XY speeds are
                    // carMaxSpeed divided by 100, and the fork speed is the animator's Speeds[1]
                    // divided by 100, so a carMaxSpeed of 150 gives 1.5.
                    var poseCarTaskNode = new StackerTaskNode()
                    {
                        CurColunm = targetColumn,
                        CurLayer = targetFloor,
                        CurColunmAndFloor = new StackerColumnAndFloorMoveConfig()
                        {
                            CurColunmAndFloor = new Vector2(curColumnAndFloor.z + 0.3f, curColumnAndFloor.y),
                        },
                        ForkWorkType = mLift.GetStationForkWorkTypeEnum(mCurPalletsPosModel.takeOrPutModel.inOrOut),
                        ForkPos = forkPos,
                        StationPos = stationPosValue,
                        SpeedVec = new Vector3(_warehouseSystem._shelvesDefComponent.carMaxSpeed.Value * 1f / 100f, _warehouseSystem._shelvesDefComponent.carMaxSpeed.Value * 1f / 100f, (float)animatorCom.Speeds[1] * 1f / 100f)
                    };
                    // The fetch node keeps column 0, layer 0 and a zero move point, and only
                    // shares the station position and speeds.
                    var fetchCarTaskNode = new StackerTaskNode()
                    {
                        CurColunm = currentColumn,
                        CurLayer = currentFloor,
                        CurColunmAndFloor = new StackerColumnAndFloorMoveConfig()
                        {
                            CurColunmAndFloor = new Vector2(curPos.z, curPos.y),
                        },
                        ForkPos = curPosForkPos,
                        StationPos = stationPosValue,
                        SpeedVec = new Vector3(_warehouseSystem._shelvesDefComponent.carMaxSpeed.Value * 1f / 100f, _warehouseSystem._shelvesDefComponent.carMaxSpeed.Value * 1f / 100f, (float)animatorCom.Speeds[1] * 1f / 100f)
                    };
                    // The task name joins the station code, the move's floor and the pallet name,
                    // as code-floor_name.
                    _taskCenterSystem.AddMultiShuttleTask(poseCarTaskNode, fetchCarTaskNode, target.RealCode, mLift, CurPallet,
                            null, null, CurModel.RealCode + "-" + mCurPalletsPosModel.takeOrPutModel.floor.ToString() + "_" + CurPallet.name, TaskTypeEnum.入库,
                            mCurPalletsPosModel.takeOrPutModel.pathName, hang, operation, targetFloor, mCurPalletsPosModel.takeOrPutModel.goodsInfo);
                    // These flags mirror the outbound ones: the buffer flag blocks further inbound
                    // pallets, and the floor flag is cleared.
                    mLift.mBufferStationBusyList[mLevel] = true;
                    mLift.mFloorBusyList[mLevel] = false;
                    mCurPalletsPosModel.status = StatusType.Done;
                    CurPallet = null;
                }
            }
        }
    }


    /// <summary>
    /// Walks backwards so that RemoveAt does not skip entries; every unfinished pallet on the path
    /// goes back to the pool and frees this level's buffer flag.
    /// </summary>
    public void ClearTask(string pathName)
    {
        for (int i = mPalletsPosList.Count - 1; i >= 0; i--)
        {
            if (mPalletsPosList[i].pathName == pathName)
            {
                if (mPalletsPosList[i].status != StatusType.Done && mPalletsPosList[i].pallet != null)
                {
                    Singleton<PoolsManager>.Instance.PushObj(mPalletsPosList[i].pallet.transform);
                    mLift.mBufferStationBusyList[mLevel] = false;
                }
                if (mPalletsPosList[i] == mCurPalletsPosModel)
                {
                    mCurPalletsPosModel = null;
                }
                mPalletsPosList.RemoveAt(i);
            }
        }
        // This covers a current entry that is no longer in the list, for example one dropped by
        // the cap of 30.
        if (mCurPalletsPosModel != null && mCurPalletsPosModel.pathName == pathName)
        {
            if (mCurPalletsPosModel.status != StatusType.Done)
            {
                Singleton<PoolsManager>.Instance.PushObj(mCurPalletsPosModel.pallet.transform);
            }
            mCurPalletsPosModel = null;
        }
        // CurPallet is cleared even when its entry belongs to another path.
        CurPallet = null;
    }

    /// <summary>
    /// Ignores pathName and clears every entry, pooling each unfinished pallet that has one.
    /// </summary>
    public void ClearTasksTotally(string pathName)
    {
        foreach (var item in mPalletsPosList)
        {
            if (item.status != StatusType.Done && item.pallet != null)
            {
                Singleton<PoolsManager>.Instance.PushObj(item.pallet.transform);
                if (item.pallet == CurPallet)
                {
                    CurPallet = null;
                }
            }
        }
        mPalletsPosList.Clear();
        mCurPalletsPosModel = null;
        // CurPallet is pooled here only when its entry was not pooled from the list above.
        if (CurPallet != null)
        {
            Singleton<PoolsManager>.Instance.PushObj(CurPallet.transform);
        }
        CurPallet = null;
    }

    public IArchitecture GetArchitecture()
    {
        return Architecture<UIArch>.Interface;
    }
}

/// <summary>
/// One queued move; LateUpdate takes it from Waiting to Doing to Done.
/// </summary>
[Serializable]
public class PalletsPosModel
{
    public Pallet pallet;
    public StatusType status;
    public string pathName;
    public TakeOrPutModel takeOrPutModel;
    public MultiShuttleTaskInfo taskInfo;
}
