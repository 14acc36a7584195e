/*
 * Animates a lift carriage (`mAnimTrans`) that moves between floor heights and buffer-station
 * heights and takes or puts pallets from a queue of `TakeOrPutModel` tasks. `OnInit` wires in the
 * warehouse systems, builds one waypoint per floor and starts a one-second timer that hands queued
 * goods to the shelves motion simulator. Each `LateUpdate` picks the next Waiting task when the
 * current one is absent or finished, then steps a state machine: drive the carriage to the floor,
 * slide the pallet onto the In or Out side, then later drive to the put position and call
 * `PutPallet`. The side flags `mGoodOnDeviceIn`/`mGoodOnDeviceOut` and the position flags
 * `isOnTakePosition`/`isOnPutPosition` carry progress across frames and the async put.
 * `ClearTasks` and `ClearTasksTotally` return pallets to the pool and reset that shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using DG.Tweening;
using ECS;
using SyvoZo;
using UniRx;
using UnityEngine;
using AnimatorSystem = ECS.AnimatorSystem;
using Random = System.Random;

/// <summary>
/// A scene component that `IController` ties to the UI architecture through `GetArchitecture`; all
/// motion runs from `LateUpdate` plus the timer started in `OnInit`.
/// </summary>
public class MultiShuttleGoodsLift : MonoBehaviour, IController
{
    /// <summary>
    /// Read fresh every frame from the `AnimatorComponent` of the shelves definition entity, so a
    /// runtime speed change applies at once; e.g. `Speeds[1]` = 50 gives 0.5 local units per second
    /// as the `MoveTowards` step rate.
    /// </summary>
    private float mSpeed
    {
        get
        {
            return Singleton<Coordinator>.Instance
                .GetComponent<AnimatorComponent>(_warehouseSystem._shelvesDefComponent.Owner).Speeds[1] * 1f / 100f;
        }
    }

    public Pallet CurPallet;

    public DevModel CurModel;

    public Transform mAnimTrans;

    /// <summary>
    /// Local resting offset on the carriage for a pallet taken onto the Out side; the In side
    /// mirrors it at positive z.
    /// </summary>
    [SerializeField] private Vector3 mGoodPosOut = new Vector3(0, 0f, -0.4f);

    /// <summary>
    /// Overwritten on every take frame with the pallet's own position, x-centred, so it serves only
    /// as the first slide target.
    /// </summary>
    [SerializeField] private Vector3 mGoodPosTarget = new Vector3(0, 0f, 0f);

    [SerializeField] private Vector3 mGoodPosIn = new Vector3(0f, 0f, .4f);

    /// <summary>
    /// Indexed by floor number and filled by `SetFloorPos`; a task floor of -10 selects a station
    /// waypoint instead of this array.
    /// </summary>
    [SerializeField] private WayPoint[] mFloorPosArray;
    /// <summary>
    /// Set to `TargetFloor` only when `Move` reaches a waypoint, and set to 0 by init and both
    /// clear methods.
    /// </summary>
    [SerializeField] protected int mCurFloor;
    public int TargetFloor;
    /// <summary>
    /// The target the carriage is currently moving to, recomputed each frame from the task.
    /// </summary>
    [SerializeField] protected Vector3 mCurPos;

    /// <summary>
    /// Targets for pallet-less moves; `Move` always heads for the first entry and removes it on
    /// arrival.
    /// </summary>
    [SerializeField] protected List<WayPoint> mWayPoints = new List<WayPoint>();
    /// <summary>
    /// True while the In side of the carriage holds a pallet; the take branch needs it false and
    /// the put branch needs it true.
    /// </summary>
    [SerializeField] public bool mGoodOnDeviceIn = false;
    /// <summary>
    /// The Out-side counterpart of `mGoodOnDeviceIn`.
    /// </summary>
    [SerializeField] public bool mGoodOnDeviceOut = false;

    /// <summary>
    /// When false, the next `SetFloor` call teleports the carriage and sets this back to true; it
    /// starts true, so moves are queued as waypoints unless something else clears it.
    /// </summary>
    public bool isInit = true;

    public bool isOnTakePosition = false; //载货台是否到达取货位置

    public bool isOnPutPosition = false; //载货台是否到达放货位置

    /// <summary>
    /// Cleared when a pallet-less station task is queued, and set again when `Move` reaches its
    /// waypoint.
    /// </summary>
    public bool isLiftOnStationPos; // 堆垛机是否到达缓存站位置

    [SerializeField] private TakeOrPutModel mCurTakeOrPutModel;
    /// <summary>
    /// The task queue; `AddTakeOrPutModel` caps it at 30 entries by dropping the oldest, whatever
    /// its status.
    /// </summary>
    public List<TakeOrPutModel> mTakeOrPutList = new List<TakeOrPutModel>();

    /// <summary>
    /// Two slots holding the last queued code per side: index 0 for In and index 1 for Out; a
    /// repeat of the same code is dropped in `AddTakeOrPutModel`.
    /// </summary>
    [SerializeField] private string[] CurTakePalletCodes;
    [SerializeField] private string[] CurPutPalletCodes;

    [SerializeField] private string mLastTakePalletCode = string.Empty;
    [SerializeField] private string mLastPutPalletCode = string.Empty;

    /// <summary>
    /// When true, every arrival waits until the motion simulator says the next segment can accept
    /// the goods, and a finished take frees that floor in `mFloorBusyList`.
    /// </summary>
    public bool isOutWarehouse = false;

    /// <summary>
    /// 接口层transform
    /// </summary>
    public Transform mInterfaceTrans;
    public Transform mGALDEREXTrans;
   
    public MultiShuttleWarehouseSystem _warehouseSystem;
    public MultiShuttleTaskCenterSystem _taskCenterSystem;
    public WarehouseDevModels _warehouseDevModels;
   
    public string CarType;

    private Dictionary<string, Vector3> _stationPosDict = new Dictionary<string, Vector3>();


    /// <summary>
    /// Must run before any task is added: it allocates the pallet-code slots through `SetFloorPos`,
    /// which also finds the carriage transform if it is unset. `mIsLeftLift` is true when the last
    /// dash segment of `RealCode` is "0", e.g. a code ending in "-0".
    /// </summary>
    public void OnInit(DevModel devModel, List<float> goodsLevelPosList,
        Dictionary<string,Vector3> stationPosDict,MultiShuttleWarehouseSystem multiShuttleWarehouseSystem,
        MultiShuttleTaskCenterSystem taskCenterSystem,WarehouseDevModels warehouseDevModels,string carType)
    {
        _warehouseSystem = multiShuttleWarehouseSystem;
        _taskCenterSystem = taskCenterSystem;
        _warehouseDevModels = warehouseDevModels;

        CurModel = devModel;
        CarType = carType;
        SetFloorPos(goodsLevelPosList.ToArray());
        _stationPosDict = stationPosDict;
        mIsLeftLift = devModel.RealCode.Split('-').Last() == "0";

        // Emptied so a repeated init starts with no registered buffer stations.
        mBufferStationList.Clear();
        // Ticks once per second and is disposed with this GameObject through `AddTo`; at most one
        // waiting goods item is dispatched per tick.
        Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(_ =>
        {
            
            if (mWaitingGoodsInfoList?.Count>0)
            {
                var goodsInfo = mWaitingGoodsInfoList.FirstOrDefault();
                if (goodsInfo != null)
                {
                    // Removed only when the motion simulator accepts it; a refused item stays at
                    // the head of the list and is retried on the next tick, so items behind it
                    // wait too.
                    if (mMultiDirGalderexShelvesMotion
                        .Call_LinerMotion(mGoodsMotionPathInfo[goodsInfo._PathName], goodsInfo))
                    {
                        mWaitingGoodsInfoList.Remove(goodsInfo);
                    }
                }
            }

            return;
        }).AddTo(this);
    }


    /// <summary>
    /// Paths are keyed by name, and a duplicate name is ignored without a log. Every task and goods
    /// path name must be registered here first, because later lookups index the dictionary
    /// directly.
    /// </summary>
    public void AddMotionInfo(MotionSimulationSystem.MotionPathInfo motionPathInfo)
    {
        if (mGoodsMotionPathInfo.TryAdd(motionPathInfo._PathName.Value, motionPathInfo))
        {
            Debug.Log("添加路径成功:" + motionPathInfo._PathName.Value);
        }
    }

    private void LateUpdate()
    {
        // Nothing moves until the carriage transform exists, whether assigned or found by
        // `SetFloorPos`.
        if (mAnimTrans == null)
        {
            return;
        }



        ProductionModeMoving();
    }

    /// <summary>
    /// Runs one frame of the task state machine. The In and Out branches differ only in which side
    /// flag they test and which rest offset they slide to. Anything that is not a Doing task with a
    /// pallet falls through to `Move`.
    /// </summary>
    private void ProductionModeMoving()
    {
        if (mTakeOrPutList.Count > 0)
        {
            //判断一条任务是否完成，是否取消设上
            if (mCurTakeOrPutModel == null ||
                mCurTakeOrPutModel.status == StatusType.Done ||
                string.IsNullOrEmpty(mCurTakeOrPutModel.palletCode))
            {
                //判断获取最新的任务
                var mCurTakeOrPutModelTmp = mTakeOrPutList.FirstOrDefault(x => x.status == StatusType.Waiting);
                // A task whose `palletCode` is empty counts as finished above, so a pallet-less
                // move can be superseded by the next Waiting task on the next frame; its waypoint
                // stays in `mWayPoints`.
                if (mCurTakeOrPutModelTmp != null)
                {
                    SetTakeOrPutModel(mCurTakeOrPutModelTmp);
                }
            }
        }

        if (mCurTakeOrPutModel == null)
        {
            return;
        }

        // The In-side pallet branch; it needs a pallet and a task already switched to Doing by
        // `SetTakeOrPutModel`.
        if (CurPallet != null && mCurTakeOrPutModel != null &&
            mCurTakeOrPutModel.posType == PosType.In && mCurTakeOrPutModel.status == StatusType.Doing)
        {
            // Take applies only while the In side is empty; `SetPalletNew` forces that state when
            // the task starts.
            if (mGoodOnDeviceIn == false && mCurTakeOrPutModel.type == TakeOrPutType.Take)
            {
                if (isOnTakePosition == false)
                {
                    TargetFloor = mCurTakeOrPutModel.floor;
                    // Floor -10 means a buffer station; its height comes from the waypoint
                    // registered for `stationID` in `AddStationPos`.
                    if (TargetFloor == -10)
                    {
                        mCurPos = mStationWayPointDict[mCurTakeOrPutModel.stationID].GetPosition();
                    }
                    else
                    {
                        mCurPos = mFloorPosArray[TargetFloor].GetPosition();
                    }

                    // The carriage advances at most `mSpeed` × `deltaTime` per frame, e.g. 0.5 ×
                    // 0.02 = 0.01 units, so reaching a floor takes many frames.
                    mAnimTrans.localPosition = Vector3.MoveTowards(mAnimTrans.localPosition, mCurPos, mSpeed * Time.deltaTime);
                    if (Vector3.Distance(mAnimTrans.localPosition, mCurPos) <= 0.0001f)
                    {
                        if (isOutWarehouse)
                        {
                            // Returning here leaves `isOnTakePosition` false, so the arrival and
                            // the permission check repeat every frame until the simulator allows
                            // it.
                            if (!mMultiDirGalderexShelvesMotion.Call_NextIsCanIntoGoods(
                                    mGoodsMotionPathInfo[mCurTakeOrPutModel.pathName],
                                    mCurTakeOrPutModel.goodsInfo))
                            {
                                return;
                            }
                        }

                        isOnTakePosition = true;
                    }
                }
                else
                {
                    //载货台到达取货位置

                    if (CurPallet.transform.parent != mAnimTrans)
                    {
                        // The pallet is parented to the carriage so it moves with it from now on;
                        // assigning `parent` keeps its world position.
                        CurPallet.transform.parent = mAnimTrans;
                    }

                    // Only x is corrected in this first slide: an offset beyond 0.1 is pulled to
                    // 0, and a smaller one is left as is. E.g. x = 0.3 gives a target of 0, while
                    // x = 0.05 stays 0.05 and this phase ends at once.
                    float targetX = Mathf.Abs(CurPallet.transform.localPosition.x) > 0.1f
                        ? 0f
                        : CurPallet.transform.localPosition.x;
                    mGoodPosTarget = new Vector3(targetX, CurPallet.transform.localPosition.y,
                        CurPallet.transform.localPosition.z);

                    CurPallet.transform.localPosition = Vector3.MoveTowards(CurPallet.transform.localPosition,
                        mGoodPosTarget, 0.8f * Time.deltaTime);
                    // A pallet more than 5 units off the target is snapped instead of slid.
                    if (Vector3.Distance(CurPallet.transform.localPosition, mGoodPosTarget) > 5f)
                    {
                        CurPallet.transform.localPosition = mGoodPosTarget;
                    }

                    // The move to the In offset starts on the same frame the centring finishes.
                    if (Vector3.Distance(CurPallet.transform.localPosition, mGoodPosTarget) >= 0.0001f)
                    {
                        return;
                    }


                    // Slides at 0.8 units per second towards `mGoodPosIn`, which also sets y to
                    // the rest offset.
                    CurPallet.transform.localPosition = Vector3.MoveTowards(CurPallet.transform.localPosition,
                        mGoodPosIn, 0.8f * Time.deltaTime);
                    if (Vector3.Distance(CurPallet.transform.localPosition, mGoodPosIn) > 5f)
                    {
                        CurPallet.transform.localPosition = mGoodPosIn;
                    }

                    if (Vector3.Distance(CurPallet.transform.localPosition, mGoodPosIn) <= 0.0001f)
                    {
                        //如果是出库任务，不仅检测是否有位置放下，同时释放货位
                        if (isOutWarehouse)
                        {
                            // Outbound takes also free the source floor slot, but only once the
                            // simulator accepts the goods.
                            if (!mMultiDirGalderexShelvesMotion.Call_NextIsCanIntoGoods(
                                    mGoodsMotionPathInfo[mCurTakeOrPutModel.pathName],
                                    mCurTakeOrPutModel.goodsInfo))
                            {
                                return;
                            }

                            mFloorBusyList[mCurTakeOrPutModel.floor] = false;
                        }

                        // The task becomes Done here, so the next frame picks the following
                        // Waiting task, normally the matching put.
                        mGoodOnDeviceIn = true;
                        mLastTakePalletCode = CurPallet.name;
                        mCurTakeOrPutModel.status = StatusType.Done;
                        mWayPoints.Clear();
                    }
                }
            }
            else if (mGoodOnDeviceIn == true && mCurTakeOrPutModel.type == TakeOrPutType.Put)
            {
                if (isOnPutPosition == false)
                {
                    TargetFloor = mCurTakeOrPutModel.floor;
                    if (TargetFloor == -10)
                    {
                        mCurPos = mStationWayPointDict[mCurTakeOrPutModel.stationID].GetPosition();
                    }
                    else
                    {
                        mCurPos = mFloorPosArray[TargetFloor].GetPosition();
                    }

                    mAnimTrans.localPosition = Vector3.MoveTowards(mAnimTrans.localPosition, mCurPos, mSpeed * Time.deltaTime);
                    if (Vector3.Distance(mAnimTrans.localPosition, mCurPos) <= 0.0001f)
                    {
                        if (isOutWarehouse)
                        {
                            if (!mMultiDirGalderexShelvesMotion.Call_NextIsCanIntoGoods(
                                    mGoodsMotionPathInfo[mCurTakeOrPutModel.pathName],
                                    mCurTakeOrPutModel.goodsInfo))
                            {
                                return;
                            }
                        }

                        isOnPutPosition = true;
                    }
                }
                else
                {
                    //载货台到达放货位置
                    if (mCurTakeOrPutModel.isPutting)
                    {
                        return;
                    }

                    PutPallet(mCurTakeOrPutModel.floor);
                }
            }
            else
            {
                CurPallet = null;

                ClearPalletCodes(mCurTakeOrPutModel.palletCode);

                mCurTakeOrPutModel.status = StatusType.Done;
                

                return;
            }
        }
        else if (CurPallet != null && mCurTakeOrPutModel != null &&
                 mCurTakeOrPutModel.posType == PosType.Out && mCurTakeOrPutModel.status == StatusType.Doing)
        {
            if (mGoodOnDeviceOut == false && mCurTakeOrPutModel.type == TakeOrPutType.Take)
            {
                if (isOnTakePosition == false)
                {
                    TargetFloor = mCurTakeOrPutModel.floor;
                    if (TargetFloor == -10)
                    {
                        mCurPos = mStationWayPointDict[mCurTakeOrPutModel.stationID].GetPosition();
                    }
                    else
                    {
                        mCurPos = mFloorPosArray[TargetFloor].GetPosition();
                    }

                    mAnimTrans.localPosition = Vector3.MoveTowards(mAnimTrans.localPosition, mCurPos, mSpeed * Time.deltaTime);
                    if (Vector3.Distance(mAnimTrans.localPosition, mCurPos) <= 0.0001f)
                    {
                        if (isOutWarehouse)
                        {
                            if (!mMultiDirGalderexShelvesMotion.Call_NextIsCanIntoGoods(
                                    mGoodsMotionPathInfo[mCurTakeOrPutModel.pathName],
                                    mCurTakeOrPutModel.goodsInfo))
                            {
                                return;
                            }
                        }

                        isOnTakePosition = true;
                    }
                }
                else
                {
                    //载货台到达取货位置

                    if (CurPallet.transform.parent != mAnimTrans)
                    {
                        CurPallet.transform.parent = mAnimTrans;
                    }

                    float targetX = Mathf.Abs(CurPallet.transform.localPosition.x) > 0.1f
                        ? 0f
                        : CurPallet.transform.localPosition.x;
                    mGoodPosTarget = new Vector3(targetX, CurPallet.transform.localPosition.y,
                        CurPallet.transform.localPosition.z);

                    CurPallet.transform.localPosition = Vector3.MoveTowards(CurPallet.transform.localPosition,
                        mGoodPosTarget, 0.8f * Time.deltaTime);
                    if (Vector3.Distance(CurPallet.transform.localPosition, mGoodPosTarget) > 5f)
                    {
                        CurPallet.transform.localPosition = mGoodPosTarget;
                    }

                    if (Vector3.Distance(CurPallet.transform.localPosition, mGoodPosTarget) >= 0.0001f)
                    {
                        return;
                    }


                    CurPallet.transform.localPosition = Vector3.MoveTowards(CurPallet.transform.localPosition,
                        mGoodPosOut, 0.8f * Time.deltaTime);
                    if (Vector3.Distance(CurPallet.transform.localPosition, mGoodPosOut) > 5f)
                    {
                        CurPallet.transform.localPosition = mGoodPosOut;
                    }

                    if (Vector3.Distance(CurPallet.transform.localPosition, mGoodPosOut) <= 0.0001f)
                    {
                        if (isOutWarehouse)
                        {
                            if (!mMultiDirGalderexShelvesMotion.Call_NextIsCanIntoGoods(
                                    mGoodsMotionPathInfo[mCurTakeOrPutModel.pathName],
                                    mCurTakeOrPutModel.goodsInfo))
                            {
                                return;
                            }

                            mFloorBusyList[mCurTakeOrPutModel.floor] = false;
                        }

                        mGoodOnDeviceOut = true;
                        mLastTakePalletCode = CurPallet.name;
                        mCurTakeOrPutModel.status = StatusType.Done;
                        mWayPoints.Clear();
                    }
                }
            }
            else if (mGoodOnDeviceOut == true && mCurTakeOrPutModel.type == TakeOrPutType.Put)
            {
                if (isOnPutPosition == false)
                {
                    TargetFloor = mCurTakeOrPutModel.floor;
                    if (TargetFloor == -10)
                    {
                        mCurPos = mStationWayPointDict[mCurTakeOrPutModel.stationID].GetPosition();
                    }
                    else
                    {
                        mCurPos = mFloorPosArray[TargetFloor].GetPosition();
                    }

                    mAnimTrans.localPosition = Vector3.MoveTowards(mAnimTrans.localPosition, mCurPos, mSpeed * Time.deltaTime);
                    if (Vector3.Distance(mAnimTrans.localPosition, mCurPos) <= 0.0001f)
                    {
                        if (isOutWarehouse)
                        {
                            if (!mMultiDirGalderexShelvesMotion.Call_NextIsCanIntoGoods(
                                    mGoodsMotionPathInfo[mCurTakeOrPutModel.pathName],
                                    mCurTakeOrPutModel.goodsInfo))
                            {
                                return;
                            }
                        }

                        isOnPutPosition = true;
                    }
                }
                else
                {
                    //载货台到达放货位置
                    if (mCurTakeOrPutModel.isPutting)
                    {
                        return;
                    }

                    PutPallet(mCurTakeOrPutModel.floor);
                }
            }
            else
            {
                CurPallet = null;

                ClearPalletCodes(mCurTakeOrPutModel.palletCode);

                mCurTakeOrPutModel.status = StatusType.Done;
                

                return;
            }
        }
        else
        {
            // Reached for pallet-less tasks, which `SetTakeOrPutModel` sets to ReadyToTake rather
            // than Doing, and for any task that is not Doing.
            Move(mSpeed);
        }
    }

    /// <summary>
    /// Drives the carriage to the first queued waypoint. On arrival it records the floor, removes
    /// the waypoint and marks the current task Done. It uses a looser 0.001 threshold than the
    /// pallet branches.
    /// </summary>
    private void Move(float speed)
    {
        if (mWayPoints.Count > 0)
        {
            mCurPos = mWayPoints.First().GetPosition();
            mAnimTrans.localPosition = Vector3.MoveTowards(mAnimTrans.localPosition, mCurPos, speed * Time.deltaTime);
            if (Vector3.Distance(mAnimTrans.localPosition, mCurPos) <= 0.001f)
            {
                mCurFloor = TargetFloor;

                mWayPoints.RemoveAt(0);
                mCurTakeOrPutModel.status = StatusType.Done;


                isLiftOnStationPos = true;

            }
        }
    }

    /// <summary>
    /// Converts each world-space floor height into the lift's local y with `InverseTransformPoint`
    /// and adds 0.064, keeping the carriage's current local x and z. E.g. with an unrotated,
    /// unscaled lift at world y = 1, a height of 3 gives local y 2.064.
    /// </summary>
    private void SetFloorPos(float[] posArray)
    {
        
        if (mAnimTrans == null)
        {
            mAnimTrans = transform.FindComponent_BFS<Transform>("载货台");
        }
        
        mFloorPosArray = new WayPoint[posArray.Length];

        int i = 0;
        foreach (var posValue in posArray)
        {
            var pos = mAnimTrans.localPosition;
            

            WayPoint wayPoint = new WayPoint
            {
                x = pos.x,
                y = this.transform.InverseTransformPoint(new Vector3(0, posValue, 0)).y + 0.064f,
                z = pos.z,
            };
            mFloorPosArray[i] = wayPoint;
            // Appends one not-busy entry per floor to both busy lists, so their indexes line up
            // with floor numbers.
            mFloorBusyList.Add(false);
            mBufferStationBusyList.Add(false);
            i++;
        }

        mCurFloor = 0;

        // Allocated here, so `AddTakeOrPutModel` depends on `OnInit` having run.
        CurTakePalletCodes = new string[2];
        CurPutPalletCodes = new string[2];
    }

    /// <summary>
    /// Uses the same height conversion as the floors but without the 0.064 offset. `TryAdd` keeps
    /// the first waypoint registered for a station id, and `mAnimTrans` must already be set.
    /// </summary>
    public void AddStationPos(uint stationID, float posY)
    {
        var pos = mAnimTrans.localPosition;
        WayPoint wayPoint = new WayPoint
        {
            x = pos.x,
            y = this.transform.InverseTransformPoint(new Vector3(0, posY, 0)).y,
            z = pos.z,
        };

        mStationWayPointDict.TryAdd(stationID, wayPoint);
    }

    /// <summary>
    /// Returns null for an empty queue, otherwise the newest queued task, whatever its status.
    /// </summary>
    public TakeOrPutModel GetLastTakeOrPutModel()
    {
        if (mTakeOrPutList == null || mTakeOrPutList.Count == 0)
        {
            return null;
        }

        return mTakeOrPutList.Last();
    }

    /// <summary>
    /// Returns the first task whose pallet code matches, or null if none matches or the queue is
    /// empty.
    /// </summary>
    public TakeOrPutModel GetTakeOrPutModel(string code)
    {
        if (mTakeOrPutList == null || mTakeOrPutList.Count == 0)
        {
            return null;
        }

        return mTakeOrPutList.Find(model => model.palletCode == code);
    }

    /// <summary>
    /// Chooses a station waypoint for floor -10 and otherwise a floor waypoint. It teleports the
    /// carriage when `isInit` is false and otherwise queues the waypoint for `Move`.
    /// </summary>
    private void SetFloor(int floor)
    {
        Debug.Log($"设置的楼层{floor}");

        if (mCurTakeOrPutModel.floor == -10)
        {
            //缓存站
            if (isInit == false)
            {
                isInit = true;

                TargetFloor = floor;
                mAnimTrans.localPosition = mStationWayPointDict[mCurTakeOrPutModel.stationID].GetPosition();
            }
            else
            {
                TargetFloor = floor;

                mWayPoints.Add(mStationWayPointDict[mCurTakeOrPutModel.stationID]);
            }
        }
        else
        {
            // A floor at or past the array length is ignored, so no waypoint is queued and `Move`
            // has nothing to reach.
            if (floor >= mFloorPosArray.Length)
            {
                return;
            }

            if (isInit == false)
            {
                isInit = true;

                TargetFloor = floor;

                mAnimTrans.localPosition = mFloorPosArray[TargetFloor].GetPosition();
            }
            else
            {
                TargetFloor = floor;

                mWayPoints.Add(mFloorPosArray[TargetFloor]);
            }
        }
    }

    /// <summary>
    /// 统计小车任务总数
    /// </summary>
    public int goodsCount = 0;

    /// <summary>
    /// Queues a task after filtering repeats. A pallet-less station move is dropped when the newest
    /// queued task is also one, and a take or put with a pallet is dropped when its code equals the
    /// last one queued for that side.
    /// </summary>
    public void AddTakeOrPutModel(TakeOrPutModel model)
    {
        if (mTakeOrPutList.Count > 0)
        {
            if (model.pallet == null && model.floor == -10)
            {
                //载货台移动到站点位待命时，如果已经有移动任务了，不再添加到队列里，所以如果重复就直接返回
                if (mTakeOrPutList.Last().pallet == null && mTakeOrPutList.Last().floor == -10)
                {
                    return;
                }
            }
        }

        if (model.pallet == null && model.floor == -10)
        {
            // Cleared so callers see the lift as away from the station until `Move` reaches it
            // again.
            isLiftOnStationPos = false;
        }

        if (model.type == TakeOrPutType.Take && model.pallet != null)
        {
            //取货

            if (model.posType == PosType.In)
            {
                if (CurTakePalletCodes[0] == model.palletCode)
                {
                    return;
                }

                CurTakePalletCodes[0] = model.palletCode;
            }
            else
            {
                if (CurTakePalletCodes[1] == model.palletCode)
                {
                    return;
                }

                CurTakePalletCodes[1] = model.palletCode;
            }
        }
        else if (model.type == TakeOrPutType.Put && model.pallet != null)
        {
            //放货

            if (model.posType == PosType.In)
            {
                if (CurPutPalletCodes[0] == model.palletCode)
                {
                    return;
                }

                CurPutPalletCodes[0] = model.palletCode;
            }
            else
            {
                if (CurPutPalletCodes[1] == model.palletCode)
                {
                    return;
                }

                CurPutPalletCodes[1] = model.palletCode;
            }
        }

        //添加数据到数组里
        if (mTakeOrPutList == null)
        {
            mTakeOrPutList = new List<TakeOrPutModel>();
        }

        mTakeOrPutList.Add(model);
        // The 31st add drops the oldest entry, even one not yet done.
        if (mTakeOrPutList.Count > 30)
        {
            mTakeOrPutList.RemoveAt(0);
        }
    }

    /// <summary>
    /// Has three outcomes: a pallet-less task queues a waypoint and becomes ReadyToTake for `Move`,
    /// a take becomes Doing and primes the side flags, and a put becomes Doing only if the pallet
    /// still waits for the hoist.
    /// </summary>
    private void SetTakeOrPutModel(TakeOrPutModel model)
    {
        // 设置当前任务，但是可能货台的货物落下之后不需要放货，所以当前任务读为空

        mCurTakeOrPutModel = model;
        var pallet = model.pallet;
        if (pallet == null)
        {
            // 没有任务直接去缓存站
            SetFloor(model.floor);

            mCurTakeOrPutModel.status = StatusType.ReadyToTake;
            return;
        }

        if (mCurTakeOrPutModel.type == TakeOrPutType.Take)
        {
            // 取货模式，需要取板
            CurPallet = pallet;
            model.status = StatusType.Doing;

            mWayPoints.Clear();

            SetPalletNew(model.posType);

            return;
        }

        //放货模式，需要将板放下
        if (pallet.isWaitingHoistTask == false)
        {
            // A put whose pallet is no longer waiting for the hoist is finished at once without
            // moving.
            CurPallet = null;
            model.status = StatusType.Done;
            return;
        }

        CurPallet = pallet;
        model.status = StatusType.Doing;
        // Only the position flag is reset; the side flags set by the take are kept, since the put
        // branch needs the loaded side to be true.
        isOnPutPosition = false;
        mWayPoints.Clear();
    }


    /// <summary>
    /// Marks the receiving side empty and the other side loaded so the take branch's empty-side
    /// check passes, e.g. an In take ends with In false and Out true. The pallet is flagged as
    /// waiting for the hoist, which a later put requires.
    /// </summary>
    private void SetPalletNew(PosType posType)
    {
        if (posType == PosType.In)
        {
            mGoodOnDeviceOut = true; //出口一定有货
            if (mGoodOnDeviceIn)
            {
                mGoodOnDeviceIn = false;
            }
        }
        else
        {
            mGoodOnDeviceIn = true; //入口一定有货
            if (mGoodOnDeviceOut)
            {
                mGoodOnDeviceOut = false;
            }
        }

        CurPallet.isWaitingHoistTask = true;
        isOnTakePosition = false;
    }


    /// <summary>
    /// Async so the carriage keeps updating while the pallet leaves. It sets no task status itself;
    /// clearing the side flag lets the fallback branch in `ProductionModeMoving` finish the task on
    /// a later frame.
    /// </summary>
    private async void PutPallet(int floor)
    {
        //放货流程
        mCurTakeOrPutModel.isPutting = true;
        if ((object)CurPallet == null)
        {
            return;
        }

        if (CurPallet != null)
        {
            // Moved under the shared goods root before tweening; `SetParent` keeps its world
            // position.
            CurPallet.transform.SetParent(_warehouseSystem._goodsRoot);
        }

        CurPallet.isWaitingHoistTask = false;
        float speed = 0.8f;
        var row = CurModel.RealCode.Split('-')[1] == "0";

        if (mCurTakeOrPutModel.inOrOut == TaskTypeEnum.入库)
        {
            #region 入站

            mMultiDirGalderexShelvesMotion.Call_SetCanInto(mCurTakeOrPutModel.goodsInfo);
            // Looks up the station entry keyed by lift code and task floor, e.g. code "X-1" and
            // floor 3 give "X-1-3"; the buffer station in the completion callback is found with
            // the same key.
            var pos = _warehouseSystem._stationPosDict[$"{CurModel.RealCode}-{mCurTakeOrPutModel.floor}"];
          
            // The target is nudged up 0.03 and back 0.3 in goods-root space before being turned
            // into a world point.
            pos.y += 0.03f;
            pos.z -=  0.3f;
            var p = _warehouseSystem._goodsRoot.TransformPoint(pos);

            // A speed-based tween at 0.8 units per second, so its duration grows with distance;
            // the callback reads `mCurTakeOrPutModel` and `CurPallet` when it completes, not when
            // it starts.
            CurPallet.transform.DOMove(p, speed).SetSpeedBased().OnComplete(() =>
            {
                if (mCurTakeOrPutModel.posType == PosType.In)
                {
                    mGoodOnDeviceIn = false;
                }

                if (mCurTakeOrPutModel.posType == PosType.Out)
                {
                    mGoodOnDeviceOut = false;
                }
                
                //重新初始化载货台
                isOnTakePosition = false;
                isOnPutPosition = false;

                // Hands the pallet and its task to that buffer station's own move queue.
                _warehouseDevModels.GetDevByRealCode(CurModel.RealCode + "-" + mCurTakeOrPutModel.floor)
                    .Obj.GetComponent<MultiShuttleBufferStation>().AddMoveData(CurPallet, mCurTakeOrPutModel.pathName,mCurTakeOrPutModel,null);
                

            });

            #endregion
        }
        else
        {
            #region 出库

            // Queued for the once-per-second dispatcher started in `OnInit`.
            mWaitingGoodsInfoList.Add(mCurTakeOrPutModel.goodsInfo);

            if (mCurTakeOrPutModel.posType == PosType.In)
            {
                // 入口，来回的时间+取放合成的时间
                await Task.Delay(1500);
            }
            else
            {
                await Task.Delay(2000);
            }

            // A clear during the delay sets the current task to null; then all side and position
            // flags are reset instead of one side.
            if (mCurTakeOrPutModel == null)
            {
                mGoodOnDeviceIn = false;
                mGoodOnDeviceOut = false;

                //重新初始化载货台
                isOnTakePosition = false;
                isOnPutPosition = false;
                return;
            }


            if (mCurTakeOrPutModel.posType == PosType.In)
            {
                mGoodOnDeviceIn = false;
            }

            if (mCurTakeOrPutModel.posType == PosType.Out)
            {
                mGoodOnDeviceOut = false;
            }


            //重新初始化载货台
            isOnTakePosition = false;
            isOnPutPosition = false;

            #endregion
        }
    }


    /// <summary>
    /// Depends on the second dash segment of `RealCode`: "1" gives 右浅 for 入库 and 左浅 otherwise, and
    /// any other value swaps the two.
    /// </summary>
    public ForkWorkTypeEnum GetStationForkWorkTypeEnum(TaskTypeEnum inOrOut)
    {
        if (CurModel.RealCode.Split('-')[1] == "1")
        {
            if (inOrOut == TaskTypeEnum.入库)
            {
                return ForkWorkTypeEnum.右浅;
            }
            else
            {
                return ForkWorkTypeEnum.左浅;
            }
        }
        else
        {
            if (inOrOut == TaskTypeEnum.入库)
            {
                return ForkWorkTypeEnum.左浅;
            }
            else
            {
                return ForkWorkTypeEnum.右浅;
            }
        }
    }


    /// <summary>
    /// Maps ranks 0 to 3 to 左深, 左浅, 右浅 and 右深; any other rank falls back to 左浅.
    /// </summary>
    public ForkWorkTypeEnum GetForkWorkTypeEnum(int rank)
    {
        ForkWorkTypeEnum forkWorkTypeEnum = ForkWorkTypeEnum.左浅;
        switch (rank)
        {
            case 0:
                forkWorkTypeEnum = ForkWorkTypeEnum.左深;
                break;
            case 1:
                forkWorkTypeEnum = ForkWorkTypeEnum.左浅;
                break;
            case 2:
                forkWorkTypeEnum = ForkWorkTypeEnum.右浅;
                break;
            case 3:
                forkWorkTypeEnum = ForkWorkTypeEnum.右深;
                break;
        }

        return forkWorkTypeEnum;
    }


    /// <summary>
    /// Removes only work tied to one path. It pools pallets that have not been delivered yet, frees
    /// their floors, resets the carriage to floor 0 when the current task belongs to the path, and
    /// forwards the clear to every buffer station.
    /// </summary>
    public void ClearTasks(string pathName)
    {
        //清除进出口的任务
        
        //载货台任务中对应这个模拟库的在传送带上的托盘销毁
        for (int i = mWaitingGoodsInfoList.Count - 1; i >= 0; i--)
        {
            if (mWaitingGoodsInfoList[i]._PathName == pathName)
            {
                //清除模拟库
                PoolsManager.Instance.PushObj(mWaitingGoodsInfoList[i]._GoodsObj.transform);
                mWaitingGoodsInfoList.RemoveAt(i);
            }
        }
        
        //载货台任务中对应这个模拟库的在载货台上的托盘销毁
        
        // 将载货台上对应这个模拟库的最后一个托盘也销毁
        for (int i = mTakeOrPutList.Count - 1; i >= 0; i--)
        {
            if (mTakeOrPutList[i].pathName == pathName)
            {
                if (mTakeOrPutList[i].status != StatusType.Done && mTakeOrPutList[i].pallet != null)
                {
                    PoolsManager.Instance.PushObj(mTakeOrPutList[i].pallet.transform);
                    // Station tasks use floor -10, which has no slot in the busy list.
                    if (mTakeOrPutList[i].floor != -10)
                    {
                        mFloorBusyList[mTakeOrPutList[i].floor] = false;
                    }
                }
                mTakeOrPutList.RemoveAt(i);
            }
        }

        if (mCurTakeOrPutModel?.pathName == pathName)
        {
            // An unfinished current task's own pallet was already pooled in the loop above, so
            // `CurPallet` is pushed here only when the task is done or holds a different pallet,
            // avoiding a double push.
            if (CurPallet != null &&
                (mCurTakeOrPutModel.status == StatusType.Done || mCurTakeOrPutModel.pallet != CurPallet))
            {
                PoolsManager.Instance.PushObj(CurPallet.transform);
            }
            mCurTakeOrPutModel = null;
            CurPallet = null;
            mAnimTrans.localPosition = mFloorPosArray.First().GetPosition();
            mCurFloor = 0;
        }

        mBufferStationList.ForEach(bufferStation =>
        {
            bufferStation.ClearTask(pathName);
            return;
        });
        //清除缓存站的任务
        goodsCount = 0;
    }

    /// <summary>
    /// Resets this lift completely regardless of path; `pathName` is only passed on to the buffer
    /// stations.
    /// </summary>
    public void ClearTasksTotally(string pathName)
    {
        //清除进出口的任务
        
        //载货台任务中对应这个模拟库的在传送带上的托盘销毁
        foreach (var mTakeOrPutLift in mTakeOrPutList)
        {
            // `CurPallet` is skipped here because it is pooled once further down.
            if (mTakeOrPutLift.status != StatusType.Done && mTakeOrPutLift.pallet != null &&
                mTakeOrPutLift.pallet != CurPallet)
            {
                PoolsManager.Instance.PushObj(mTakeOrPutLift.pallet.transform);
            }
        }

        mWaitingGoodsInfoList.Clear();
        
        //WCS任务列表清除
        mTakeOrPutList.Clear();
        //载货台航迹点清除
        mWayPoints.Clear();
        //载货台当前操作记录初始化
        mCurTakeOrPutModel = null;
        //非出库中
        isOutWarehouse = false;
        //载货台托盘销毁
        if (CurPallet != null)
        {
            PoolsManager.Instance.PushObj(CurPallet.transform);
        }

        CurPallet = null;
        //货位与货台重置
        for (int i = 0; i < mFloorBusyList.Count; i++)
        {
            mFloorBusyList[i] = false;
        }
        
        for (int i = 0; i < mBufferStationBusyList.Count; i++)
        {
            mBufferStationBusyList[i] = false;
        }
        
        //载货台初始化
        mAnimTrans.localPosition = mFloorPosArray.First().GetPosition();
        mCurFloor = 0;
        

        //清除缓存站的任务
        mBufferStationList.ForEach(bufferStation =>
        {
            bufferStation.ClearTasksTotally(pathName);
            return;
        });
        

        goodsCount = 0;
    }

    /// <summary>
    /// Empties every slot holding the code, so the same pallet can be queued again on either side.
    /// </summary>
    private void ClearPalletCodes(string code)
    {
        if (CurTakePalletCodes[0] == code)
        {
            CurTakePalletCodes[0] = string.Empty;
        }

        if (CurTakePalletCodes[1] == code)
        {
            CurTakePalletCodes[1] = string.Empty;
        }

        if (CurPutPalletCodes[0] == code)
        {
            CurPutPalletCodes[0] = string.Empty;
        }

        if (CurPutPalletCodes[1] == code)
        {
            CurPutPalletCodes[1] = string.Empty;
        }
    }

    public bool mIsLeftLift;


    /// <summary>
    /// One entry per floor from `SetFloorPos`; it is indexed by floor number, and this class only
    /// ever sets entries to false.
    /// </summary>
    public List<bool> mFloorBusyList = new List<bool>();

    public List<bool> mBufferStationBusyList = new List<bool>();

    /// <summary>
    /// Filled by outbound puts and drained one item per second, in order, by the `OnInit` timer.
    /// </summary>
    List<AnimatorSystem.GoodsInfo> mWaitingGoodsInfoList = new List<AnimatorSystem.GoodsInfo>();

    //新的运动
    public Dictionary<string, MotionSimulationSystem.MotionPathInfo> mGoodsMotionPathInfo =
        new Dictionary<string, MotionSimulationSystem.MotionPathInfo>();

    /// <summary>
    /// Each lift owns its own motion helper; the timer and the arrival checks query it with the
    /// path registered in `mGoodsMotionPathInfo`.
    /// </summary>
    public ECS.MotionSimulationFuncs.MultiShuttleShelvesMotion
        mMultiDirGalderexShelvesMotion =
            new ECS.MotionSimulationFuncs.MultiShuttleShelvesMotion();

    public List<MultiShuttleBufferStation> mBufferStationList = new List<MultiShuttleBufferStation>();

    /// <summary>
    /// Keyed by station id and filled by `AddStationPos`; read whenever a task floor is -10.
    /// </summary>
    public Dictionary<uint, WayPoint> mStationWayPointDict = new Dictionary<uint, WayPoint>();

    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }
}
