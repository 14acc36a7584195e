/*
 * Moves a hoist's carriage between floor heights and carries pallets onto and off it, one step per
 * frame from LateUpdate. Jobs come in through AddTakeOrPutModel into a list capped at 30 entries.
 * ProductionModeMoving picks the oldest Waiting job and SetTakeOrPutModel makes it current.
 * Branches for inbound and outbound take or put jobs then drive the carriage to the job's floor,
 * slide the pallet on, or call PutPallet to tween it off. An inbound put ends by queuing a stacker
 * task on a floor device through TaskCenterSystem. An outbound put hands its goods to a
 * once-a-second loop, started in OnInit, that retries linear motion until it succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using ECS;
using ECS.MotionSimulationFuncs;
using Newtonsoft.Json;
using SyvoZo;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;

public class GALDEREXGoodsHoist : MonoBehaviour, IController
{
    
    /// <summary>
    /// Pallet the current job is moving. While it is non-null and the job is Doing,
    /// ProductionModeMoving runs the pallet branches instead of Move.
    /// </summary>
    public Pallet CurPallet; // 当前运动提升机上的托盘

    public DevModel CurModel; //设备数据

    /// <summary>
    /// Read again on every access from the AnimatorComponent of the shelves owner, so a speed
    /// change applies on the next frame. For example, Speeds[1] = 150 gives 1.5 units per second.
    /// </summary>
    private float mSpeed
    {
        get
        {
            //单位 cm/s
            var animatorComp = Singleton<Coordinator>.Instance.GetComponent<AnimatorComponent>(_warehouseSystem._shelvesDefComponent.Owner);
            return animatorComp.Speeds[1] * 1f / 100;
        }
    }

    //运动结构信息依据补间动画的名称
    public Dictionary<string, MotionSimulationSystem.MotionPathInfo> mGoodsMotionPathInfo = new Dictionary<string, MotionSimulationSystem.MotionPathInfo>();
    //是否提升机在存取货碰撞点之间移动
    public MultiDirGALDEREXShelvesMotion mMultiDirGalderexShelvesMotion = new MultiDirGALDEREXShelvesMotion();

    //出库逻辑特殊性
    public Dictionary<string, bool> isWithOutFirstLevel = new Dictionary<string, bool>();


    /// <summary>
    /// Keyed by path name, and a duplicate name keeps the first entry. Any path a job or goods item
    /// uses must be registered here, because later lookups use the indexer and throw on a missing
    /// key.
    /// </summary>
    public void AddMotionInfo(MotionSimulationSystem.MotionPathInfo motionPathInfo)
    {
        if (mGoodsMotionPathInfo.TryAdd(motionPathInfo._PathName.Value, motionPathInfo))
        {
            Debug.Log("添加路径成功:" + motionPathInfo._PathName.Value);
        }
    }
    
    /// <summary>
    /// Every job's pathName must be added here before the job runs, because isWithOutFirstLevel is
    /// read with the indexer in Move, ProductionModeMoving and PutPallet.
    /// </summary>
    public void AddIsWithOutFirstLevelInfo(string pathName,bool ignoreFirstLevLevering)
    {
        if (isWithOutFirstLevel.TryAdd(pathName, ignoreFirstLevLevering))
        {
            Debug.Log("添加状态成功:" + pathName);
        }
    }


    /// <summary>
    /// Local position on the carriage that an outbound pallet moves to after reaching the carriage
    /// centre.
    /// </summary>
    [SerializeField]
    private Vector3 mGoodPosOut = new Vector3(0, 0, 0);

    /// <summary>
    /// Rebuilt every frame in the outbound take branch from the pallet's current y and z with x set
    /// to 0, so only the pallet's x is driven toward the carriage centre line.
    /// </summary>
    [SerializeField]
    private Vector3 mGoodPosTarget = new Vector3(0, 0, 0);

    /// <summary>
    /// Local position on the carriage where an inbound pallet ends its take.
    /// </summary>
    [SerializeField]
    private Vector3 mGoodPosIn = new Vector3(0, 0, 0);

    public Transform mAnimTrans; //载货台

    /// <summary>
    /// Floor positions queued by SetFloor and consumed one per arrival by Move. Cleared whenever a
    /// pallet job starts or a take finishes, so a pending carriage-only move is dropped.
    /// </summary>
    [SerializeField]
    protected List<WayPoint> mWayPoints = new List<WayPoint>();

    /// <summary>
    /// Indexed by floor number and built by SetFloorPos. Job floors must lie in 0..Length-1, since
    /// the take and put branches index it without a range check.
    /// </summary>
    [SerializeField]
    private WayPoint[] mFloorPosArray; // 楼层

    [SerializeField]
    protected int mCurFloor = 0; //当前提升机所在楼层

    public int TargetFloor = 0; //目标楼层

    [SerializeField]
    protected Vector3 mCurPos = new Vector3(0, 0, 0);

    [SerializeField]
    public bool mGoodOnDeviceIn = false; //入库货物是否运动到提升机上

    [SerializeField]
    public bool mGoodOnDeviceOut = false; //出库货物是否运动到提升机上

    /// <summary>
    /// Starts true, so SetFloor queues a waypoint to travel to. Only when it is false does SetFloor
    /// jump the carriage straight to the floor.
    /// </summary>
    public bool isInit = true;
    public bool isOnTakePosition = false; //是否在取货位置上
    public bool isOnPutPosition = false; //是否在送货位置上

    /// <summary>
    /// Capped at 30 entries: adding the 31st drops the oldest whatever its status.
    /// </summary>
    [SerializeField]
    private List<TakeOrPutModel> mTakeOrPutList = new List<TakeOrPutModel>();

    [SerializeField]
    private TakeOrPutModel mCurTakeOrPutModel = null;

    /// <summary>
    /// Two slots that hold the last accepted pallet code per direction: [0] for In and [1] for Out.
    /// They are created by SetFloorPos, so AddTakeOrPutModel needs OnInit to have run.
    /// </summary>
    [SerializeField]
    private string[] CurTakePalletCodes = null;

    [SerializeField]
    private string[] CurPutPalletCodes = null;
    [SerializeField]
    private string mLastTakePalletCode = null;

    [SerializeField]
    private string mLastPutPalletCode = null;

    /// <summary>
    /// Station positions keyed "RealCode-floor", relative to the goods root, and read by the
    /// inbound put callback.
    /// </summary>
    private Dictionary<string, Vector3> _stationPosDict = new Dictionary<string, Vector3>();
    public AnimatorSystem.GoodsInfo mInWarehouseGoodsInfo = null;//每次路径创建一个，

    /// <summary>
    /// One busy flag per floor, appended by SetFloorPos. Outbound completions reset a floor to
    /// free, and the outbound fallback branch waits on these flags.
    /// </summary>
    public List<bool> mFloorBusyList = new List<bool>();
    /// <summary>
    /// When true, finishing an outbound take also frees that job's floor in mFloorBusyList.
    /// </summary>
    public bool isOutWarehouse = false;

    public Transform mInterfaceTrans;
    public Transform mGALDEREXTrans;
    /// <summary>
    /// Goods whose outbound hand-off still needs linear motion. The polling loop in OnInit handles
    /// them oldest first.
    /// </summary>
    private List<AnimatorSystem.GoodsInfo> mWaitingGoodsInfoList = new List<AnimatorSystem.GoodsInfo>();

    public GALDEREXSystem _warehouseSystem;
    public TaskCenterSystem _taskCenterSystem;
    public WarehouseDevModels _warehouseDevModels;
    public string CarType;
    public int goodsCount;

    /// <summary>
    /// Must run before frames drive the hoist: it stores the systems, builds floor positions and
    /// code slots, and starts the polling loop. Calling it again appends another set of busy flags
    /// and starts a second loop.
    /// </summary>
    public void OnInit(DevModel devModel, List<float> goodsLevelPosList, Dictionary<string, Vector3> stationPosDict,GALDEREXSystem galderexSystem,
        TaskCenterSystem taskCenterSystem,WarehouseDevModels warehouseDevModels,string carType)
    {
        _warehouseSystem = galderexSystem;
        _taskCenterSystem = taskCenterSystem;
        _warehouseDevModels = warehouseDevModels;
        CurModel = devModel;
        CarType = carType;
        SetFloorPos(goodsLevelPosList.ToArray());

        _stationPosDict = stationPosDict;
        // AddTo(this) ends the subscription when this component's GameObject is destroyed. Each
        // tick tries only the first waiting goods and removes it only when Call_LinerMotion
        // returns true, so later goods wait behind it.
        Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(_ =>
        {
            if(mWaitingGoodsInfoList?.Count>0)
            {
                var firstGoodsInfo = mWaitingGoodsInfoList.FirstOrDefault();
                if (firstGoodsInfo != null)
                {
                    //检测如果是从边到中间的实时刷新
                    if (mMultiDirGalderexShelvesMotion.Call_LinerMotion(mGoodsMotionPathInfo[firstGoodsInfo._PathName], firstGoodsInfo))
                    {
                        mWaitingGoodsInfoList.Remove(firstGoodsInfo);
                    }
                }
            }
            
        }).AddTo(this);
            
    }
    
    /// <summary>
    /// Nothing runs until a carriage transform exists. SetFloorPos may find one during OnInit.
    /// </summary>
    void LateUpdate()
    {
        if (!mAnimTrans)
        {
            return;
        }

        ProductionModeMoving();
    }


    /// <summary>
    /// Picks a job if needed, then makes at most one MoveTowards step per frame for the carriage or
    /// pallet. Without a current pallet, or with a job that is not Doing, it falls through to Move.
    /// </summary>
    private void ProductionModeMoving()
    {
        if (mTakeOrPutList.Count > 0)
        {
            // The current job is replaced when it is finished or has no pallet code.
            // FirstOrDefault takes the oldest Waiting job in list order.
            if (mCurTakeOrPutModel == null || mCurTakeOrPutModel.status == StatusType.Done ||
                string.IsNullOrEmpty(mCurTakeOrPutModel.palletCode))
            {
                var firstModel = mTakeOrPutList.FirstOrDefault(x => x.status == StatusType.Waiting);
                if (firstModel != null)
                {
                    SetTakeOrPutModel(firstModel);
                }
            }
        }
        
        if (mCurTakeOrPutModel == null) return;

        //入库
        if (CurPallet != null && mCurTakeOrPutModel != null && mCurTakeOrPutModel.posType == PosType.In &&
            mCurTakeOrPutModel.status == StatusType.Doing)
        {
            // Inbound take runs in two phases over many frames: the carriage travels to the job
            // floor, then the pallet slides to mGoodPosIn.
            if (mGoodOnDeviceIn == false && mCurTakeOrPutModel.type == TakeOrPutType.Take)
            {
                if (isOnTakePosition == false)
                {
                    TargetFloor = mCurTakeOrPutModel.floor;
                    mCurPos = mFloorPosArray[TargetFloor].GetPosition();
                    mAnimTrans.localPosition =
                        Vector3.MoveTowards(mAnimTrans.localPosition, mCurPos, mSpeed * Time.deltaTime);
                    // MoveTowards lands exactly on the target once the remaining distance is
                    // within one step, so this threshold fires on the arrival frame.
                    if (Vector3.Distance(mAnimTrans.localPosition, mCurPos) <= 0.0001f)
                    {
                        isOnTakePosition = true;
                    }
                }
                else
                {
                    // Assigning parent keeps the pallet's world position, so its local position is
                    // now relative to the carriage and the slide starts from where it stood.
                    if (CurPallet.transform.parent != mAnimTrans)
                    {
                        CurPallet.transform.parent = mAnimTrans;
                        
                    }

                    // A pallet seen for the first time is placed at mGoodPosIn directly. The
                    // following MoveTowards then leaves it there at distance 0, so the take
                    // completes in the same frame.
                    if (!CurPallet.IsInit)
                    {
                        CurPallet.transform.localPosition = mGoodPosIn;
                        CurPallet.IsInit = true;
                    }
                    // 0.8 units per second; at 60 frames per second that is about 0.013 per frame.
                    CurPallet.transform.localPosition
                         = Vector3.MoveTowards(CurPallet.transform.localPosition, mGoodPosIn, 0.8f * Time.deltaTime);
                    //偶尔跳回原位置
                    if (Vector3.Distance(CurPallet.transform.localPosition, mGoodPosIn) > 5f)
                    {
                        CurPallet.transform.localPosition=mGoodPosIn;
                    }
                    // On arrival the pallet counts as on the carriage, the job is Done, and queued
                    // waypoints are dropped.
                    if (Vector3.Distance(CurPallet.transform.localPosition , mGoodPosIn) <= 0.0001f)
                    {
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
                    
                    mCurPos = mFloorPosArray[TargetFloor].GetPosition();
                    mAnimTrans.localPosition =
                        Vector3.MoveTowards(mAnimTrans.localPosition, mCurPos, mSpeed * Time.deltaTime);
                    if (Vector3.Distance(mAnimTrans.localPosition, mCurPos) <= 0.0001f)
                    {
                        isOnPutPosition = true;
                    }
                }
                else
                {
                    // Clearing mGoodOnDeviceIn sends the next frame to the fallback branch below.
                    // That branch clears CurPallet and marks the job Done while the tween started
                    // by PutPallet is still running.
                    PutPallet(mCurTakeOrPutModel.floor);
                    mGoodOnDeviceIn = false;
                    isOnTakePosition = false;
                    isOnPutPosition = false;
                    
                }
            }
            else
            {
                //设备因为排程频繁切换，托盘没送到提升机就被切换跳过逻辑的处理
                //属性设置一样
                CurPallet = null;
                // Emptying the code slots lets AddTakeOrPutModel accept the same pallet code
                // again.
                ClearPalletCodes(mCurTakeOrPutModel.palletCode);
                mCurTakeOrPutModel.status = StatusType.Done;
            }
        }
        else if (CurPallet != null && mCurTakeOrPutModel != null && mCurTakeOrPutModel.posType == PosType.Out &&
                 mCurTakeOrPutModel.status == StatusType.Doing)
        {
            // Outbound take runs in three phases: the carriage travels to the floor, the pallet
            // moves to the carriage centre line, then it moves on to mGoodPosOut. On paths without
            // a first level whose target floor equals the job floor, it stops at the centre.
            if (mGoodOnDeviceOut == false && mCurTakeOrPutModel.type == TakeOrPutType.Take)
            {
                if (isOnTakePosition == false)
                {
                    TargetFloor = mCurTakeOrPutModel.floor;
                    
                    mCurPos = mFloorPosArray[TargetFloor].GetPosition();
                    mAnimTrans.localPosition =
                        Vector3.MoveTowards(mAnimTrans.localPosition, mCurPos, mSpeed * Time.deltaTime);
                    if (Vector3.Distance(mAnimTrans.localPosition, mCurPos) <= 0.0001f)
                    {
                        isOnTakePosition = true;
                    }
                }
                else
                {
                    if (CurPallet.transform.parent != mAnimTrans)
                    {
                        CurPallet.transform.parent = mAnimTrans;
                       
                    }
                    // For example, a pallet at local (0.9, 0.2, 0.1) gets the target (0, 0.2,
                    // 0.1).
                    mGoodPosTarget = new Vector3(0, CurPallet.transform.localPosition.y,
                        CurPallet.transform.localPosition.z);
                    CurPallet.transform.localPosition
                        = Vector3.MoveTowards(CurPallet.transform.localPosition, mGoodPosTarget, 0.8f * Time.deltaTime);
                    //偶尔跳回原位置
                    if (Vector3.Distance(CurPallet.transform.localPosition,  mGoodPosTarget) > 5f)
                    {
                        CurPallet.transform.localPosition=mGoodPosTarget;
                    }
                    //直接将托盘传给设备
                    if (Vector3.Distance(CurPallet.transform.localPosition , mGoodPosTarget) <
                        0.0001f)
                    {
                        // Early return leaves the pallet at the carriage centre and ends the job
                        // there, so it never moves toward mGoodPosOut.
                        if (isWithOutFirstLevel[mCurTakeOrPutModel.pathName] && (mCurTakeOrPutModel.targetFloor == mCurTakeOrPutModel.floor))
                        {
                            mGoodOnDeviceOut = true;
                            mLastTakePalletCode = CurPallet.name;
                            mCurTakeOrPutModel.status = StatusType.Done;
                            mWayPoints.Clear();
                            return;
                        }
                        // Moves toward mGoodPosOut only on frames when the pallet is within 0.0001
                        // of the centre line.
                        CurPallet.transform.localPosition
                            = Vector3.MoveTowards(CurPallet.transform.localPosition, mGoodPosOut, 0.8f * Time.deltaTime);
                        //偶尔跳回原位置
                        if (Vector3.Distance(CurPallet.transform.localPosition, mGoodPosOut) > 5f)
                        {
                            CurPallet.transform.localPosition=mGoodPosOut;
                        }
                        // Clearing the floor flag here lets the fallback branch and later outbound
                        // jobs see that floor as free again.
                        if (Vector3.Distance(CurPallet.transform.localPosition, mGoodPosOut) <= 0.0001f)
                        {
                            //提升机送完货物的时候，因为连续上架到提升机上面的情况，在送完货物出后将提升机空闲标志设置为true
                            if(isOutWarehouse)
                                mFloorBusyList[mCurTakeOrPutModel.floor] = false;
                            mGoodOnDeviceOut = true;
                            mLastTakePalletCode = CurPallet.name;
                            mCurTakeOrPutModel.status = StatusType.Done;
                            mWayPoints.Clear();
                        }
                    }
                }
            }
            else if (mGoodOnDeviceOut == true && mCurTakeOrPutModel.type == TakeOrPutType.Put)
            {
                if (isOnPutPosition == false)
                {
                    TargetFloor = mCurTakeOrPutModel.floor;
                    
                    mCurPos = mFloorPosArray[TargetFloor].GetPosition();
                    mAnimTrans.localPosition =
                        Vector3.MoveTowards(mAnimTrans.localPosition, mCurPos, mSpeed * Time.deltaTime);
                    if (Vector3.Distance(mAnimTrans.localPosition, mCurPos) <= 0.0001f)
                    {
                        isOnPutPosition = true;
                    }
                }
                else
                {
                    //判断是否是地面层的任务，而且下一个送货位是否为入库任务的入库对应的位置，有就不送货
                    var mWhether = 
                        (mCurTakeOrPutModel.inOrOut == TaskTypeEnum.出库 && !mMultiDirGalderexShelvesMotion.Call_NextIsCanIntoGoods(mGoodsMotionPathInfo[mCurTakeOrPutModel.pathName], mCurTakeOrPutModel.goodsInfo));
                    if (mWhether)
                    {
                        return;
                    }
                    // PutPallet sets isPutting, so each job starts its off-load tween only once.
                    if (mCurTakeOrPutModel.isPutting)
                    {
                        return;
                    }
                    PutPallet(mCurTakeOrPutModel.floor);
                }
            }
            else
            {
                // The job is dropped only when at least one floor is free; otherwise it stays
                // Doing and is re-checked next frame. An empty busy list never satisfies this.
                if(mFloorBusyList.Count(busy=>!busy) > 0)
                {
                    //如果是出库任务，而且该路径中没有底层，
                    if (mCurTakeOrPutModel.inOrOut == TaskTypeEnum.出库 && isWithOutFirstLevel[mCurTakeOrPutModel.pathName])
                    {
                        // Outbound jobs on paths without a first level also wait while floor 0 is
                        // busy.
                        if (mFloorBusyList[0])
                        {
                            return;
                        }
                    }
                    
                    CurPallet = null;
                    ClearPalletCodes(mCurTakeOrPutModel.palletCode);
                    mCurTakeOrPutModel.status = StatusType.Done;
                }
            }
        }
        else
        {
            // Jobs without a pallet, created by SetTakeOrPutModel through SetFloor, are driven by
            // waypoints here.
            Move(mSpeed);
        }
    }

    /// <summary>
    /// Travels toward the first queued waypoint only. On arrival it records the floor, pops the
    /// waypoint and marks the current job Done. It relies on the caller having checked that
    /// mCurTakeOrPutModel is non-null.
    /// </summary>
    private void Move(float speed)
    {
        if (mWayPoints.Count > 0)
        {
            //等待提升机运动到位第一时间进入拿取
            if(isWithOutFirstLevel[mCurTakeOrPutModel.pathName] && mCurTakeOrPutModel.status == StatusType.ReadyToTake)
                mCurTakeOrPutModel.status = StatusType.ResetPos;
            mCurPos = mWayPoints.First().GetPosition();
            mAnimTrans.localPosition = Vector3.MoveTowards(mAnimTrans.localPosition, mCurPos, speed * Time.deltaTime);
            if (Vector3.Distance(mAnimTrans.localPosition, mCurPos) <= 0.001f)
            {
                mCurFloor = TargetFloor;
                mWayPoints.RemoveAt(0);
                mCurTakeOrPutModel.status = StatusType.Done;
            }
        }
    }

    #region 参数设置

    /// <summary>
    /// Each height is a world y at x = 0, z = 0, turned into the hoist's local frame and raised by
    /// 0.025. For example, height 3.0 with the hoist at world y 1.0, unrotated and unscaled, gives
    /// local y 2.025. x and z copy the carriage's current local position.
    /// </summary>
    private void SetFloorPos(float[] posArray)
    {
        if (!mAnimTrans)
        {
            // When no carriage was assigned, one is looked up under this transform.
            mAnimTrans = this.transform.FindComponent_BFS<Transform>("载货台");
        }

        mFloorPosArray = new WayPoint[posArray.Length];
        int index = 0;
        foreach (var pos in posArray)
        {
            WayPoint pd = new WayPoint()
            {
                x = mAnimTrans.localPosition.x,
                //从设备本身算
                y = transform.InverseTransformPoint(new Vector3(0 , pos , 0)).y + 0.025f,
                z = mAnimTrans.localPosition.z
            };
            mFloorPosArray[index] = pd;
            mFloorBusyList.Add(false);
            index++;
        }

        // The carriage starts at the first height. An empty height list makes First() throw here.
        mAnimTrans.localPosition = mFloorPosArray.First().GetPosition();
        mCurFloor = 0;

        CurTakePalletCodes = new string[2];
        CurPutPalletCodes = new string[2];
    }

    /// <summary>
    /// Newest job in the list, or null when there is none.
    /// </summary>
    public TakeOrPutModel GetLastTakeOrPutModel()
    {
        if (mTakeOrPutList == null || mTakeOrPutList.Count == 0)
            return null;
        else
            return mTakeOrPutList.Last();
    }

    /// <summary>
    /// 通过条码获取造作信息
    /// </summary>
    /// <param name="code"></param>
    /// <returns></returns>
    public TakeOrPutModel GetTakeOrPutModel(string code)
    {
        if (mTakeOrPutList == null || mTakeOrPutList.Count == 0)
            return null;
        else
        {
            return mTakeOrPutList.Find(model => model.palletCode == code);
        }
    }

    /// <summary>
    /// Floors at or beyond the array length are logged and ignored; negative floors are not
    /// checked.
    /// </summary>
    private void SetFloor(int floor)
    {
        Debug.Log($"设置的楼层{floor}");
        if (floor >= mFloorPosArray.Length) return;
        
        if (!isInit)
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

    /// <summary>
    /// Drops a job whose pallet code equals the last accepted code for the same type and direction.
    /// For example, Take/In "P1" is accepted, a second Take/In "P1" is ignored, and Take/Out "P1"
    /// is accepted because it uses another slot. ClearPalletCodes re-opens a slot.
    /// </summary>
    public void AddTakeOrPutModel(TakeOrPutModel model)
    {
        if (model.type == TakeOrPutType.Take)
        {
            if (model.posType == PosType.In)
            {
                if (CurTakePalletCodes[0] == model.palletCode)
                {
                    return;
                }
                else
                {
                    CurTakePalletCodes[0] = model.palletCode;
                }
            }
            else
            {
                if (CurTakePalletCodes[1] == model.palletCode)
                {
                    return;
                }
                else
                {
                    CurTakePalletCodes[1] = model.palletCode;
                }
            }
        }
        else
        {
            if (model.posType == PosType.In)
            {
                if (CurPutPalletCodes[0] == model.palletCode)
                {
                    return;
                }
                else
                {
                    CurPutPalletCodes[0] = model.palletCode;
                }
            }
            else
            {
                if (CurPutPalletCodes[1] == model.palletCode)
                {
                    return;
                }
                else
                {
                    CurPutPalletCodes[1] = model.palletCode;
                }
            }
        }
        
        if (mTakeOrPutList == null)
            mTakeOrPutList = new List<TakeOrPutModel>();
        
        mTakeOrPutList.Add(model);
        if (mTakeOrPutList.Count > 30)
        {
            mTakeOrPutList.RemoveAt(0);
        }
    }

    /// <summary>
    /// Three cases. A job without a pallet becomes a carriage move and is marked ReadyToTake; Move
    /// marks it Done later. A take job with a pallet becomes Doing and arms the device flags. A put
    /// job proceeds only if a take has left its pallet waiting for the hoist; otherwise it is Done
    /// at once.
    /// </summary>
    private void SetTakeOrPutModel(TakeOrPutModel model)
    {
        mCurTakeOrPutModel = model;
        var pallet = model.pallet;
        if (pallet == null)
        {
            SetFloor(model.floor);
            mCurTakeOrPutModel.status = StatusType.ReadyToTake;
        }
        else
        {
            if (mCurTakeOrPutModel.type == TakeOrPutType.Take)
            {
                CurPallet = pallet;
                model.status = StatusType.Doing;
                mWayPoints.Clear();
                SetPalletNew(model.posType);
            }
            else
            {
                if (!pallet.isWaitingHoistTask)
                {
                    CurPallet = null;
                    model.status = StatusType.Done;
                }
                else
                {
                    CurPallet = pallet;
                    model.status = StatusType.Doing;
                    isOnPutPosition = false;
                    mWayPoints.Clear();
                }
            }
        }
    }

    /// <summary>
    /// Arms the flags that the matching take branch checks. In clears mGoodOnDeviceIn and sets
    /// mGoodOnDeviceOut; Out does the reverse. isWaitingHoistTask lets a later put job for this
    /// pallet run, and isOnTakePosition = false makes the carriage travel first.
    /// </summary>
    private void SetPalletNew(PosType posType)
    {
        
        //从RGV取货或者送货
        if (posType == PosType.In)
        {
            if (!mGoodOnDeviceOut)
            {
                mGoodOnDeviceOut = true;
            }

            if (mGoodOnDeviceIn)
            {
                mGoodOnDeviceIn = false;
            }
        }
        //从堆垛机取货或者送货
        else
        {
            if (mGoodOnDeviceIn)
            {
                
            }
            else
            {
                mGoodOnDeviceIn = true;
            }

            if (mGoodOnDeviceOut)
            {
                mGoodOnDeviceOut = false;
            }
        }

        CurPallet.isWaitingHoistTask = true;
        isOnTakePosition = false;
    }
    #endregion

    #region 放货逻辑

    /// <summary>
    /// Detaches the pallet to the goods root, keeping its world position, and tweens it sideways
    /// along the hoist's x axis. The offset is 1.4 × devColumnSign × inOrOutSign. For example,
    /// RealCode "3-0" on an inbound job moves it +1.4 over 1 second.
    /// </summary>
    private async void PutPallet(int floor)
    {
        
        // Set before the null check, so the outbound put branch stops calling this even when there
        // is no pallet.
        mCurTakeOrPutModel.isPutting = true;
        if (CurPallet == null) return;
        var pallet = CurPallet;
        // The job is kept with the pallet: before the push ends, the next frame may mark this put
        // done and the hoist take up its next job, or a stopped path clear it.
        var model = mCurTakeOrPutModel;
        
        if (CurPallet != null)
        {
            CurPallet.transform.SetParent(_warehouseSystem._goodsRoot);
        }
        CurPallet.isWaitingHoistTask = false;
        float xOffset = 1.4f;
        float time = 1f;
        //控制偏移方向
        int devColumnSign = CurModel.RealCode.Split('-')[1] == "0" ? 1 : -1;
        int inOrOutSign = mCurTakeOrPutModel.inOrOut == TaskTypeEnum.入库 ? 1: -1 ;
        if (mCurTakeOrPutModel.inOrOut == TaskTypeEnum.入库)
        {
            //堆垛机去取货的标志
            if (isWithOutFirstLevel[mCurTakeOrPutModel.pathName] && (mCurTakeOrPutModel.floor == mCurTakeOrPutModel.fromFloor))
            {
                xOffset = 0f;
                time = 0.2f;
            }
            else
            {
                mMultiDirGalderexShelvesMotion.Call_SetCanInto(mInWarehouseGoodsInfo);
            }
            var palletTargetPos = CurPallet.transform.position + mGALDEREXTrans.localRotation * new Vector3(xOffset * devColumnSign * inOrOutSign , 0 , 0);
            // This runs after the tween, when ProductionModeMoving may already have moved on, so
            // the task below reads the captured model and pallet rather than the current fields.
            CurPallet.transform.DOMove(palletTargetPos, time).OnComplete(() =>
            {
                mGoodOnDeviceOut = false;
                isOnTakePosition = mGoodOnDeviceIn;
                isOnPutPosition = false;
                //找到最近层级的设备进行放货，如果没有当前层级设备就去空闲层级，其次去工作少的，最后如果都没有则任务进队列阻塞；
                if (mCurTakeOrPutModel == null) return;
                // The track number is the first RealCode field. The device key is
                // CarType-track-floor; for example, CarType "C", RealCode "3-0" and floor 2 give
                // "C-3-2".
                var trackNum = Int32.Parse(CurModel.RealCode.Split('-')[0]);
                var devModel = _warehouseDevModels.GetDevByRealCode(CarType + "-" + trackNum + "-" + model.floor);
                if(devModel==null)
                {
                    // Falls back to the device with the fewest tasks on this track. If none is
                    // found, the pallet is left at the station with no task.
                    devModel = _taskCenterSystem.GetMinTaskNumCarByTrack(trackNum, CurModel.RealCode);
                }
                if (devModel == null)
                {
                    Debug.Log("未找到该设备:" + "ZMC" + trackNum + "-" + model.floor);
                    return;
                }
                var fromFork = 0;
                var fromFloor = 0;
                Vector3 fromPos = Vector3.zero;
                Vector3 fromForkPos = new Vector3(1.5f, 0.5f, 0f);

                var toFork = 0;
                var toFloor = 0;
                var toCol = 0;
                Vector3 toPos = Vector3.zero;
                Vector3 toForkPos = new Vector3(1.5f, 0.5f, 0f);
                int forkWorkType = 0;
                // Key is RealCode-floor, for example "3-0-2". A missing station throws inside the
                // callback.
                Vector3 stationPos = _stationPosDict[CurModel.RealCode + "-" + model.floor.ToString()];
                Debug.Log("入库任务：" + CurModel.RealCode + "-" + model.floor.ToString());
                fromPos = stationPos;
                toFork = model.inOrOut == TaskTypeEnum.入库 ?  0 : 1;
                fromFork = -1;
                fromFloor = model.floor;
                fromForkPos.x = 0f;
                // Fork reach is the absolute x distance from the device to the station in the
                // device's local frame. The station position is converted from goods-root space to
                // world space first.
                fromForkPos.z = Mathf.Abs(devModel.Obj.transform.InverseTransformPoint(_warehouseSystem._goodsRoot.transform.TransformPoint(stationPos)).x);
                AnimatorComponent animatorComp = Singleton<Coordinator>.Instance.GetComponent<AnimatorComponent>(_warehouseSystem._shelvesDefComponent.Owner);
                // Pick-up node: column −1, layer set to the job floor, and the station's z and y
                // packed as column and floor. SpeedVec holds parent car, child car and animator
                // speeds, each divided by 100.
                StackerTaskNode fromNode = new StackerTaskNode()
                {
                    CurColunm = fromFork,
                    CurLayer = fromFloor,
                    CurColunmAndFloor = new StackerColumnAndFloorMoveConfig()
                    {
                        CurColunmAndFloor = new Vector2(fromPos.z, fromPos.y)
                    },
                    ForkWorkType = GetForkType(model.inOrOut),
                    ForkPos = fromForkPos,
                    StationPos = stationPos,
                    SpeedVec = new Vector3(_warehouseSystem._shelvesDefComponent.ParentCarMaxSpeed.Value * 1f / 100,_warehouseSystem._shelvesDefComponent.ChildCarMaxSpeed.Value * 1f / 100, animatorComp.Speeds[1]*1f/100 ),
                };
                // The drop-off node stays at zero column, floor and position. With forkWorkType 0
                // it always uses 右上.
                StackerTaskNode toNode = new StackerTaskNode()
                {
                    CurColunm = toCol,
                    CurLayer = toFloor,
                    CurColunmAndFloor = new StackerColumnAndFloorMoveConfig()
                    {
                        CurColunmAndFloor = new Vector2(toPos.z, toPos.y)
                    },
                    ForkWorkType = forkWorkType == 1 ? ForkWorkTypeEnum.左上 : ForkWorkTypeEnum.右上,
                    ForkPos = toForkPos,
                    StationPos = stationPos,
                    SpeedVec = new Vector3(_warehouseSystem._shelvesDefComponent.ParentCarMaxSpeed.Value * 1f / 100,_warehouseSystem._shelvesDefComponent.ChildCarMaxSpeed.Value * 1f / 100, animatorComp.Speeds[1]*1f/100 ),
                };
                 // The task is named RealCode-floor_palletName and carries the job's path, goods
                 // info and pick-up floor.
                 _taskCenterSystem.AddZMCTask(fromNode, toNode, devModel.RealCode,this, pallet, null,null,
                     CurModel.RealCode + "-" + model.floor.ToString() + "_" + pallet.name, TaskTypeEnum.入库,
                     model.pathName, trackNum, toFork, fromFloor,model.goodsInfo);
            });
        }
        else
        {
            // Outbound direction multiplies in forwardSign. For RealCode "3-0", a normal path
            // gives 1.4×1×(−1)×1 = −1.4. A path without a first level gives +1.4, or −1.4 when the
            // job floor equals fromFloor.
            if (isWithOutFirstLevel[mCurTakeOrPutModel.pathName] && (mCurTakeOrPutModel.floor == mCurTakeOrPutModel.fromFloor))
            {
                xOffset = -1.4f;
            }
            var forwardSign = isWithOutFirstLevel[mCurTakeOrPutModel.pathName] ? -1 : 1;
            //比入库多移动反方向的量，直接出货架
            var toPos = CurPallet.transform.position + mGALDEREXTrans.localRotation * new Vector3(xOffset * devColumnSign * inOrOutSign * forwardSign, 0 , 0);
            // The outbound push starts after a 1.5 s delay and lasts 1 s.
            var delayTime = 1.5f;
            //出库只存在设备里面层
            CurPallet.transform.DOMove(toPos, time).SetDelay(delayTime).OnComplete(() =>
            {
                
                // Frees the job's floor and releases the job's car. Such paths need carModel set
                // on the job.
                if (isWithOutFirstLevel[model.pathName])
                {
                    mFloorBusyList[model.floor] = false;
                    model.carModel.Obj.GetComponent<ZMCar>().isWaitHoist = false;
                }
               
                mGoodOnDeviceOut = false;
                isOnTakePosition = mGoodOnDeviceIn;
                isOnPutPosition = false;
                if (mCurTakeOrPutModel == null) return;
                // The polling loop in OnInit picks these goods up within a second.
                mWaitingGoodsInfoList.Add(model.goodsInfo);
            });
        }
    }
    #endregion
    /// <summary>
    /// A RealCode column field of "1" gives 右 for inbound and 左 for outbound; any other value gives
    /// the reverse.
    /// </summary>
    private ForkWorkTypeEnum GetForkType(TaskTypeEnum inOrOut)
    {
        if (CurModel.RealCode.Split('-')[1] == "1")
        {
            return inOrOut == TaskTypeEnum.入库 ? ForkWorkTypeEnum.右: ForkWorkTypeEnum.左;
        }
        else
        {
            return inOrOut == TaskTypeEnum.入库 ? ForkWorkTypeEnum.左: ForkWorkTypeEnum.右;
        }
    }
    /// <summary>
    /// Returns the pallets of unfinished jobs, the waiting goods and the current pallet to the
    /// pool, then resets jobs, flags, counters and the carriage to floor 0.
    /// </summary>
    public void ClearTasks()
    {
        foreach (TakeOrPutModel take in mTakeOrPutList)
        {
            if (take.status != StatusType.Done)
            {
                if (take.pallet != null)
                    Singleton<PoolsManager>.Instance.PushObj(take.pallet.transform);
            }
        }

        foreach (var goodsInfo in mWaitingGoodsInfoList)
        {
            Singleton<PoolsManager>.Instance.PushObj(goodsInfo._GoodsObj.transform);
        }
        
        mWaitingGoodsInfoList.Clear();
        mInWarehouseGoodsInfo = null;

        mTakeOrPutList.Clear();
        mWayPoints.Clear();
        mCurTakeOrPutModel = null;
        isOutWarehouse = false;
        if (CurPallet != null)
            Singleton<PoolsManager>.Instance.PushObj(CurPallet.transform);
        CurPallet = null;
        for (int i = 0; i < mFloorBusyList.Count; i ++)
            mFloorBusyList[i] = false;
        
        mAnimTrans.localPosition = mFloorPosArray.First().GetPosition();
        mCurFloor = 0;
        goodsCount = 0;
        
    }

    /// <summary>
    /// Empties every slot holding this code, in both directions, so AddTakeOrPutModel accepts the
    /// code again.
    /// </summary>
    private void ClearPalletCodes(string code)
    {
        if (CurTakePalletCodes[0] == code)
            CurTakePalletCodes[0] = string.Empty;
        if (CurTakePalletCodes[1] == code)
            CurTakePalletCodes[1] = string.Empty;
        if (CurPutPalletCodes[0] == code)
            CurPutPalletCodes[0] = string.Empty;
        if (CurPutPalletCodes[1] == code)
            CurPutPalletCodes[1] = string.Empty;
    }

    public IArchitecture GetArchitecture()
    {
        return Architecture<UIArch>.Interface;
    }
}

/// <summary>
/// One hoist job. SetTakeOrPutModel, the ProductionModeMoving branches and PutPallet read it, and
/// its status moves through ReadyToTake, ResetPos, Doing and Done.
/// </summary>
[Serializable]
public class TakeOrPutModel
{
    public Pallet pallet;
    public TakeOrPutType type; //存取类型
    public string palletCode;
    public int floor;
    public PosType posType;
    public TaskTypeEnum inOrOut;
    /// <summary>
    /// The default −1 never equals a floor index, so the floor == fromFloor special cases in
    /// PutPallet apply only when it is set.
    /// </summary>
    public int fromFloor = -1;//堆垛机取货的位置
    public int targetFloor = -1;//堆垛机送货的位置，防止多任务时货物碰撞
    /// <summary>
    /// Set by PutPallet so that the outbound put branch starts only one off-load tween per job.
    /// </summary>
    public bool isPutting;
    public StatusType status;
    public string pathName;
    public DevModel carModel;
    public uint stationID;
    public AnimatorSystem.GoodsInfo goodsInfo;
}


/// <summary>
/// Plain data holder with no behaviour; trackDic starts empty so callers can add entries without a
/// null check.
/// </summary>
public class GALDEREXRuleModel
{
    public int rank;//对应设备位置的数组Vector2Int,代表设备的长的排，编号从1开始、
    public int layer;//设备的第几层，编号从1开始
    public Dictionary<int, Vector2Int> trackDic = new Dictionary<int, Vector2Int>();//int:对应设备位置的数组下标 Vector2Int:y:代表设备上的ID   X

   
}
