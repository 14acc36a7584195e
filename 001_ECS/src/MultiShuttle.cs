/*
 * Simulates a multi-directional shuttle car that moves along its track, raises its cargo unit and
 * runs a fork to carry pallets between shelf slots, lift buffer stations and itself. It has two
 * modes. Point mode follows targets set by SetMovePoint. Task mode walks the StackerStatus state
 * machine held in MoveStatus. GoNextStep prepares each step at once and commits the new state
 * after a half-second timer. The subscription in Awake then starts the work tied to that state:
 * resetting, running the fork or changing layer. OutOfForkEvent is the callback registered with
 * the fork. It toggles stackerForkStatus, moves the pallet, updates the lift's buffer-station busy
 * flags and advances the state once the fork has retracted.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DG.Tweening;
using ECS;
using static ECS.AnimatorSystem;
using SyvoZo;
using UnityEngine;
using UniRx;
using UnityEngine.Serialization;
/// <summary>
/// 多向穿梭车
/// </summary>

[System.Serializable]
public class MultiShuttle : MonoBehaviour, IController
{
    /// <summary>
    /// When false, the first movement frame snaps the car and cargo unit straight onto their
    /// targets instead of moving them. Only the floor branch of the movers sets it back to true.
    /// </summary>
    [SerializeField]
    public bool IsInit = true;
    /// <summary>
    /// The pallet the car is carrying or about to take. DoResetStackerStatus and Reset return it to
    /// the pool, and an outbound put hands it to the buffer station and then clears it.
    /// </summary>
    public Pallet CurPallet ;   //货物
    public DevModel CurModel;

    [Header("车本体速度")]
    [SerializeField]
    private float mSpeed = 0f;
    [Header("车本体加速度")]
    [SerializeField]
    private float mAcceleration = 0.1f;
    
    /// <summary>
    /// 货叉(载货台)初始列
    /// </summary>
    [SerializeField]
    private int mColumn = -2;
    /// <summary>
    /// 目标列
    /// </summary>
    [SerializeField]
    private int mTargetColumn = -2;
    /// <summary>
    /// 载物台初始高度
    /// </summary>
    [SerializeField]
    private int mFloor = -2;
    /// <summary>
    /// 载物台目标高度
    /// </summary>
    [SerializeField]
    private int mTargetFloor = -2;
    /// <summary>
    /// 状态机当前状态
    /// </summary>
    public StackerStatusReactiveProperty MoveStatus = new StackerStatusReactiveProperty(StackerStatus.空闲);
    /// <summary>
    /// Chosen each frame by LateUpdate. AddTask and UpdateTask set it to Task. SetMovePoint and
    /// both resets set it to PointMove, and PointMove also stops a pending GoNextStep timer from
    /// committing its state.
    /// </summary>
    [SerializeField]
    private StackerWorkMode stackerWorkType = StackerWorkMode.PointMove;

    /// <summary>
    /// Target local position of the car body. Vector3.zero doubles as "no point set", and
    /// PointModeMoving will not move while this or the cargo target is zero.
    /// </summary>
    [SerializeField]
    private Vector3 mStackerCurPos = Vector3.zero;
    /// <summary>
    /// Target local position of the cargo unit, kept in its parent's local space.
    /// </summary>
    [SerializeField]
    private Vector3 mCargoUnitCurPos = Vector3.zero;
    //工作流程
    //取货流程 1:小车移动到取货列  2:载货台移动到取货层  3:夹爪开始取货  4:货物放入小车载物台  5:回到初始位置 
    //放货流程 1:小车移动到放货列  2:载货台移动到放货层  3:夹爪开始放货  4:货物放入货架     5:回到初始位置
    [Header("载货台")]
    [SerializeField]
    public Transform CargoUnit;          //上下运输物料的平台  
    [Header("提升机构")]
    [SerializeField]
    public Transform LiftUnit;          //上下运输物料的平台  
    [Header("夹抱机构")]
    [SerializeField]
    public Transform LeftLoadUnit;          //载物台
    [Header("夹抱机构")]
    [SerializeField]
    public Transform RightLoadUnit;          //载物台
    /// <summary>
    /// Parent used while the car holds a pallet. SetFork takes it from the fork's DeepFork, and it
    /// is null when the fork is not an AbsZMCStackerFork.
    /// </summary>
    private Transform mPalletParent;
    private Transform mPalletDefaultParent;

    /// <summary>
    /// Toggled by every OutOfForkEvent call. DoTakeOrPutGoods plays the fork forward when this is
    /// 收叉 and backwards otherwise, so the value decides the direction of the next stroke.
    /// </summary>
    [SerializeField]
    private StackerForkStatus stackerForkStatus;

    [SerializeField]
    private MultiShuttleTaskInfo mTaskInfo = null;
    public MultiShuttleTaskInfo GetTaskInfo()
    {
        return mTaskInfo;
    }

    /// <summary>
    /// DoResetStackerStatus trims this list by dropping its oldest entry whenever it holds more
    /// than ten. Reset empties it.
    /// </summary>
    public List<MultiShuttleTaskInfo> mTaskList = new List<MultiShuttleTaskInfo>();

    /// <summary>
    /// Counts CheckDevStatus calls made while waiting for a pallet number. After the 91st call the
    /// car moves on without one.
    /// </summary>
    private int mCheckCnt = 0;  //检测次数
    /// <summary>
    /// Number of GoNextStep timers still running. TaskModeMoving only advances while this is zero,
    /// so one arrival cannot queue two transitions.
    /// </summary>
    private int mPendingStepCount = 0;
    /// <summary>
    /// Called by PutPallet with the pallet it has just put down, provided the pallet was not
    /// swapped or cleared during the put animation.
    /// </summary>
    private Action<Pallet> mPutPalletAction;

    private IStackerFork mStackerFork;
    protected void Awake()
    {
        // ReactiveProperty raises this only when the value actually changes. Setting 空闲 while
        // already 空闲 therefore does not reset the car, which is why StopTask calls
        // DoResetStackerStatus directly in that case.
        MoveStatus.Subscribe(status =>
        {
            switch (status)
            {
                case StackerStatus.空闲:
                    DoResetStackerStatus();
                    break;
                case StackerStatus.检测是否能取货:
                    break;
                case StackerStatus.移动到取货点:
                    break;
                case StackerStatus.正在取货:
                    DoTakeOrPutGoods();
                    break;
                case StackerStatus.移动到放货点:
                    break;
                case StackerStatus.正在放货:
                    DoTakeOrPutGoods();
                    break;
                    case StackerStatus.换层:
                        ChangeLayer();
                        break;
                    
            }
        }).AddTo(this);
    }


    /// <summary>
    /// When true, both movement modes copy the target column into mColumn and skip all motion and
    /// step logic for that frame.
    /// </summary>
    [SerializeField]
    public bool isMoveToBridge = false;

    /// <summary>
    /// Each frame advances the mode the car is in: a task, or the point move set by SetMovePoint.
    /// </summary>
    protected void LateUpdate()
    {
        if (stackerWorkType == StackerWorkMode.Task)
        {
            TaskModeMoving();
        }
        else
        {
            PointModeMoving();
        }

    }

    /// <summary>
    /// 设置货叉动画
    /// </summary>
    /// <param name="fork">货叉</param>
    /// <param name="leftShallowDis">左侧浅叉出叉长度</param>
    /// <param name="rightShallowDis">右侧浅叉出叉长度</param>
    /// <param name="leftScaleRadius">左侧变轨半径</param>
    /// <param name="rightScaleRadius">右侧变轨半径</param>
    /// <param name="leftStationDis">左侧工位出叉长度</param>
    /// <param name="rightStationDis">右侧工位出叉长度</param>
    /// <param name="childCarMaxSpeed">子车最大速度</param>
    /// <param name="needAddForkTweenCallback">是否需要添加出叉回调</param>
    public void SetFork(IStackerFork fork,
        float leftShallowDis,
        float rightShallowDis,
        float leftScaleRadius,
        float rightScaleRadius,
        float leftStationDis,
        float rightStationDis,
        float childCarMaxSpeed,
        bool needAddForkTweenCallback = false)
    {
        // The six distances are stored so UpdateFork can register fresh tween callbacks later.
        // UpdateFork takes only the shallow or station lengths and reuses the radii stored here.
        mStackerFork = fork;
        //初始化距离
        mLeftShallowDis = leftShallowDis;
        mRightShallowDis = rightShallowDis;
        mLeftScaleRadius = leftScaleRadius;
        mRightScaleRadius = rightScaleRadius;
        mLeftStationDis = leftStationDis;
        mRightStationDis = rightStationDis;

        //解析深叉节点
        mPalletParent = (mStackerFork as AbsZMCStackerFork)?.DeepFork;
        if (needAddForkTweenCallback)
        {
            // Registers OutOfForkEvent with the fork, so each fork tween notifies this car. Each
            // shallow distance is passed together with its half.
            fork.AddTweenCallback(leftShallowDis, leftShallowDis / 2, rightShallowDis, rightShallowDis / 2, childCarMaxSpeed, leftScaleRadius, rightScaleRadius, OutOfForkEvent);
        }
    }

    /// <summary>
    /// Re-registers the fork tween callback with new reach lengths for the next stroke. It does
    /// nothing unless the flag is true, and it requires SetFork to have run first so that
    /// mStackerFork is set.
    /// </summary>
    private void UpdateFork(float leftShallowDis, float rightShallowDis, float childCarMaxSpeed, bool needAddForkTweenCallback = false)
    {
        if (needAddForkTweenCallback)
        {
            mStackerFork.AddTweenCallback(leftShallowDis, leftShallowDis / 2, rightShallowDis, rightShallowDis / 2, childCarMaxSpeed, mLeftScaleRadius, mRightScaleRadius, OutOfForkEvent);
        }
    }
    /// <summary>
    /// 添加放货动作(入库时系统中有物料，执行放货动作时)
    /// </summary>
    /// <param name="callback"></param>
    public void AddPutPalletAction(Action<Pallet> callback)
    {
        mPutPalletAction = callback;
    }

    public void OnInit(DevModel devModel)
    {
        CurModel = devModel;
    }

    //遍历获取穿梭车组件
    public void SetCargoUnit(Transform deepForkItem,Transform shallowForkItem)
    {
        //上下运动的手臂是载物台
        CargoUnit = deepForkItem;
        // The same transform serves as both the cargo unit and the lift unit. The two clamping
        // load units must be its first two children, in left-then-right order.
        LiftUnit = deepForkItem;
        LeftLoadUnit = deepForkItem.GetChild(0);
        RightLoadUnit = deepForkItem.GetChild(1);
    }



    public void SetPalletDefaultParent(Transform parent)
    {
        mPalletDefaultParent = parent;
    }
    /// <summary>
    /// 设置小车移动和搬运点
    /// </summary>
    /// <param name="stackerPos">穿梭车列数</param>
    /// <param name="CargoUnitPos">载货台列数</param>
    /// <param name="needInit">是否需要初始化</param>
    public void SetMovePoint(Vector3 stackerPos, Vector3 CargoUnitPos,bool needInit, int column = 100, int floor = 100)
    {
        if (needInit == false)
        {
            // Unless needInit is set, a point move is ignored while the device model or the
            // current task reports work in progress, so a manual move cannot interrupt a task.
            if (CurModel.DynamicModel.IsDoingTask || mTaskInfo?.DevTaskStatus == DevTaskStatus.Doing) return;
        }
        if (stackerWorkType != StackerWorkMode.PointMove)
        {
            stackerWorkType = StackerWorkMode.PointMove;
        }
        mCargoUnitCurPos = CargoUnitPos;
        mStackerCurPos = stackerPos;
        // A column of 100 is a sentinel meaning "no explicit column". Each target is then set one
        // past its current value so the movers see a mismatch and run. For example, mColumn -2 and
        // mFloor -2 give targets -1 and -1.
        if (column == 100)
        {
            mTargetColumn = mColumn + 1;
            mTargetFloor = mFloor + 1;
            
        }
        else
        {
            mTargetColumn = column;
            mTargetFloor = floor;
        }

    }
    /// <summary>
    /// 手动模式下的移动
    /// </summary>
    private void PointModeMoving()
    {
        // Works on the column and floor counters rather than positions: a counter is set to its
        // target once the transform comes within 0.001 of the target point.
        if (isMoveToBridge)
        {
            mColumn = mTargetColumn;
            return;
        }
        // Movement waits while the fork is extended or retracting, so the car never drives with
        // the fork out.
        if (mStackerFork.IsWork())
        {
            return;
        }

        if (mCargoUnitCurPos == Vector3.zero || mStackerCurPos == Vector3.zero)
        {
            return;
        }

        if (mColumn != mTargetColumn)
        {
            // With IsInit false the car is teleported to its target. The distance check below then
            // sees zero and marks the column reached in the same frame.
            if (!IsInit)
            {
                transform.localPosition = mStackerCurPos; 
            }
            if (Vector3.Distance(transform.localPosition, mStackerCurPos) > 0.001f)
            {
                transform.localPosition =
                    Vector3.MoveTowards(transform.localPosition, mStackerCurPos, mSpeed * Time.deltaTime);
            }
            else
            {
                mColumn = mTargetColumn;
            }

            // Speed builds by mAcceleration each frame. Without a task it is capped at 10, for
            // example 0 then 0.1 then 0.2 and so on with the default acceleration.
            mSpeed = GetSpeed(mSpeed);
        }

        // The cargo unit moves at a fixed 0.7 units per second and does not use the car's
        // accelerating speed.
        if (mFloor != mTargetFloor)
        {
            if (!IsInit)
            {
                CargoUnit.localPosition = mCargoUnitCurPos;
                IsInit = true;
            }
            if (Vector3.Distance(CargoUnit.localPosition, mCargoUnitCurPos) > 0.001f)
            {
                CargoUnit.localPosition = Vector3.MoveTowards(CargoUnit.localPosition, mCargoUnitCurPos, 0.7f * Time.deltaTime);
            }
            else
            {
                mFloor = mTargetFloor;
            }
        }
    }

    /// <summary>
    /// 穿梭车添加一个任务
    /// </summary>
    public void AddTask(MultiShuttleTaskInfo info)
    {
        UnityEngine.Debug.Log("穿梭车" + info.DevRealCode + "开始一个任务:" + info.TaskNo);
        // Setting 空闲 here triggers DoResetStackerStatus through the Awake subscription. That
        // finishes the previous task before mTaskInfo is replaced below, so the order of these
        // steps matters.
        if (MoveStatus.Value != StackerStatus.空闲)
        {
            MoveStatus.Value = StackerStatus.空闲;
        }

        // Mode switches to Task only after the reset, because the reset itself would put the car
        // back into PointMove.
        mTaskInfo = info;
        stackerWorkType = StackerWorkMode.Task;

        CurPallet = mTaskInfo.pallet;
        
        //入库 2:随机找一个空位
        if (mTaskInfo.taskType == TaskTypeEnum.入库)
        {
            //任务开始时先从小车app库列表移除
            mTaskInfo.Lift.mMultiDirGalderexShelvesMotion.Call_RemoveGoodsInfo(
                mTaskInfo.Lift.mGoodsMotionPathInfo[mTaskInfo.pathName], mTaskInfo.GoodsInfo);
            
            // An inbound task has no predefined drop point, so the put node is built here from a
            // free slot on the task's layer.
            int rank = 0;
            int floor = 0;
            Vector3 pos = Vector3.zero;
            // Default fork offset. Its x is replaced by the slot's lateral distance when a free
            // slot is found.
            Vector3 forkPos = new Vector3(1.5f,0.5f,0f);
            var emptyStorageModel = _warehouseSystem.GetEmptyStorageModelByLayer(info.track, -1, info.dir,info.layer);
            if (emptyStorageModel != null)
            {
                UnityEngine.Debug.Log("随机空货位任务：" + emptyStorageModel.address );
                emptyStorageModel.pos = _warehouseSystem._goodsPosDictRule[emptyStorageModel.address];
                // The slot position is stored in the goods root's space. It is converted to world
                // space and then into the cars root, which is the space the car's targets use.
                pos = _warehouseSystem._carsRoot.InverseTransformPoint(_warehouseSystem._goodsRoot.TransformPoint(emptyStorageModel.pos));
                var dir = emptyStorageModel.dir;
                rank=emptyStorageModel.rank;
                floor=emptyStorageModel.layer;
               // The fork reach is the absolute sideways distance from the car to the slot,
               // measured in the car's own local space, so slots on either side give a positive
               // length.
               forkPos.x = Mathf.Abs(transform.InverseTransformPoint(_warehouseSystem._goodsRoot.gameObject.transform.TransformPoint(
                    emptyStorageModel.pos)).x);
                
            }
            else
            {
                // With no free slot the method returns before the load units rotate and before
                // GoNextStep, so no task step begins.
                UnityEngine.Debug.Log("随机空货位任务：" + "无空货位" );
                return;
            }

            var  mDevAnimator = Singleton<Coordinator>.Instance.GetComponent<AnimatorComponent>(_warehouseSystem._shelvesDefComponent.Owner);
            ;
            // The put node's column/floor vector is stored as (z, y) of the slot position, and
            // GetStackerAndCargoUnitTargetPos reads its x along ColumnDir. The SpeedVec entries
            // are configured speeds divided by 100, so a carMaxSpeed of 150 gives 1.5.
            StackerTaskNode putNode = new StackerTaskNode
            {
                CurColunm = rank,
                CurLayer = floor,
                CurColunmAndFloor =
                    new StackerColumnAndFloorMoveConfig()
                    {
                        CurColunmAndFloor = new Vector2(pos.z, pos.y),
                    },
                ForkWorkType = info.Lift.GetForkWorkTypeEnum(emptyStorageModel.row),
                ForkPos =  forkPos,
                StationPos = info.GetGoodNode.StationPos,
                //取消点配置速度
                SpeedVec = new Vector3(_warehouseSystem._shelvesDefComponent.carMaxSpeed.Value * 1f/100f, 
                    _warehouseSystem._shelvesDefComponent.carMaxSpeed.Value * 1f/100f, 
                    mDevAnimator.Speeds[1]*1f/100f )// 子车y轴为传送带段速度
            };
            mTaskInfo.emptyStorageModel = emptyStorageModel;
            mTaskInfo.PutGoodNode = putNode;
            
        }
        // These rotations put the load units back in their open pose before the task starts.
        // TakePalletToStacker turns them 90 degrees about z to clamp the pallet.
        LeftLoadUnit.DOLocalRotateQuaternion(Quaternion.Euler(-180, 0, 0), 0.2f);  //运货托盘抬起左侧
        RightLoadUnit.DOLocalRotateQuaternion(Quaternion.Euler( 0, 0, 0), 0.2f);    //运货托盘降下右侧

        // Starts the task at the state after 空闲.
        GoNextStep();
    }

    //此处没有真正更新任务信息，只在穿梭车接收到升降机通知信息进行修改，真正执行任务时会调用addtask初始化任务
    public void UpdateTask(MultiShuttleTaskInfo info)
    {
        // Only an update for the running task number counts. It is applied only when the put
        // node's fork work type differs, and the fork is then reconfigured for taking.
        if (mTaskInfo != null && mTaskInfo.TaskNo == info.TaskNo)
        {
            if (mTaskInfo.PutGoodNode.ForkWorkType == info.PutGoodNode.ForkWorkType)
            {
                return;
            }
            mTaskInfo = info;
            stackerWorkType = StackerWorkMode.Task;
            ReadyToTakeGoods();
        }
    }

    /// <summary>
    /// 检测小车取货时状态
    /// </summary>
    public void CheckDevStatus()
    {
        // Only acts while waiting for a pallet. It advances as soon as the task carries a pallet
        // number, or anyway after more than 90 calls.
        if (MoveStatus.Value != StackerStatus.检测是否能取货) return;
        mCheckCnt++;
        if (mCheckCnt > 90) 
        { 
            mCheckCnt = 0;
            GoNextStep(); 
        }
        if (string.IsNullOrEmpty(mTaskInfo.PalletNo)) return;
        CurPallet = mTaskInfo.pallet;
        mCheckCnt = 0;
        GoNextStep();
    }

 
    private void TaskModeMoving()
    {
        // Unlike point mode, this only moves the car while it is heading to a take or put point.
        // All other states are driven by timers and fork callbacks.
        if (isMoveToBridge)
        {
            mColumn = mTargetColumn;
            return;
        }
        if (MoveStatus.Value == StackerStatus.移动到取货点 || MoveStatus.Value == StackerStatus.移动到放货点)
        {
            if (mColumn != mTargetColumn)
            {
                 if (mTaskInfo != null)
                 {
                     // Before each column move frame, the car's position on the axes other than
                     // its travel axis must still match the target. On a mismatch the task is
                     // reset and this frame's movement stops.
                     if (CheckColumnAndFloorPos() == false) return;
                 }

                 
                // Car and cargo unit move in the same frames. Once the column check passes, the
                // cargo unit code below runs whether or not the car has arrived.
                if (!IsInit)
                {
                    transform.localPosition = mStackerCurPos;
                }
                
                if (Vector3.Distance(transform.localPosition, mStackerCurPos) > 0.001f)
                {
                    transform.localPosition =
                        Vector3.MoveTowards(transform.localPosition, mStackerCurPos, mSpeed * Time.deltaTime);
                    
                }
                else
                {
                    mColumn = mTargetColumn;
                }

                mSpeed = GetSpeed(mSpeed);
            }

            if (mTaskInfo != null)
            {
                if (string.IsNullOrEmpty(mTaskInfo.TaskNo) == false)
                {
                    // The cargo unit is checked against the node's FloorDir in the same way. A
                    // deviation resets the task.
                    if (CheckColumnAndFloorPos(false) == false) return;
                }
            }

            
            if (!IsInit)
            {
                CargoUnit.localPosition = mCargoUnitCurPos;
                IsInit = true;
            }
            

            if (Vector3.Distance(CargoUnit.localPosition, mCargoUnitCurPos) > 0.001f)
            {
                CargoUnit.localPosition = Vector3.MoveTowards(CargoUnit.localPosition, mCargoUnitCurPos, 0.7f * Time.deltaTime);
            }
            else
            {
                mFloor = mTargetFloor;
            }

            // The next step is taken only when both counters match their targets and no earlier
            // GoNextStep timer is still pending.
            if (mFloor == mTargetFloor && mColumn == mTargetColumn && mPendingStepCount == 0)
            {
                if (mTaskInfo != null)
                {
                    if (string.IsNullOrEmpty(mTaskInfo.TaskNo) == false)
                    {
                        if (mTaskInfo.DevTaskStatus != DevTaskStatus.Done)
                        {
                            if (mTaskInfo.taskType == TaskTypeEnum.出库)
                            {
                                //出库任务执行时检测该层缓存站是否有货,如果有则执行动作等待到下一层缓存站
                                if (MoveStatus.Value == StackerStatus.移动到放货点)
                                {
                                    // An outbound car heading to its put point waits in place
                                    // while the lift's buffer station flag is busy. The flag is
                                    // indexed by the get node's layer.
                                    if (mTaskInfo.Lift.mBufferStationBusyList[mTaskInfo.GetGoodNode.CurLayer]) return;
                                    GoNextStep();  
                                }
                                else
                                {
                                    GoNextStep();   
                                }

                            }
                            else
                            {
                                GoNextStep();   
                            }
                        }
                        else
                        {
                            GoNextStep();
                        }
                    }
                    else
                    {
                        GoNextStep();
                    }
                }
                else
                {
                    GoNextStep();
                }
            }
        }
    }

    /// <summary>
    /// 进行下一步骤
    /// </summary>
    private void GoNextStep(int addStep = 1)
    {
        // The next state is the current enum value plus addStep. Any value past 正在放货 wraps to 空闲,
        // so finishing a put ends the task through DoResetStackerStatus.
        var nextStep = MoveStatus.Value + addStep;
        if (nextStep > StackerStatus.正在放货) nextStep = StackerStatus.空闲;
        var waitTime = 0.5f;
        switch (nextStep)
        {
            case StackerStatus.移动到取货点:
                // Targets and fork settings for the next state are prepared immediately. The state
                // itself changes only when the timer below fires.
                ReadyToGoTakeOrPutGoodsPos(true);
                break;
            case StackerStatus.正在取货:
               ReadyToTakeGoods();
                break;
            case StackerStatus.移动到放货点:
                ReadyToGoTakeOrPutGoodsPos(false);
                break;
            case StackerStatus.正在放货:
                ReadyToPutGoods();
                break;
        }
        // The pending count is raised before the timer starts and lowered when it fires, which
        // blocks TaskModeMoving from calling GoNextStep again during the half-second wait.
        mPendingStepCount++;
        Observable.Timer(TimeSpan.FromSeconds(waitTime)).Subscribe(_ =>
        {
            mPendingStepCount--;
            // If the car was put into point mode during the wait, for example by a reset, the
            // stale transition is dropped.
            if (stackerWorkType == StackerWorkMode.PointMove) return;
            MoveStatus.Value = nextStep;
        });
    }

    /// <summary>
    /// 准备去取放货点
    /// </summary>
    /// <param name="isTake">true:去取货 false:去放货</param>
    private void ReadyToGoTakeOrPutGoodsPos(bool isTake)
    {
        // A take uses the task's get node and a put uses its put node. Both set the car target and
        // the target column and floor.
        GetStackerAndCargoUnitTargetPos(isTake ? mTaskInfo.GetGoodNode : mTaskInfo.PutGoodNode);
    }

    /// <summary>
    /// 准备去取货
    /// </summary>
    private void ReadyToTakeGoods()
    {
        if (mTaskInfo == null) return;
        // An inbound take picks up from a station, so it uses the station reach lengths. Any other
        // take reaches into a shelf with the shallow lengths. The fork speed argument is fixed at
        // 1.
        if (mTaskInfo.taskType == TaskTypeEnum.入库)
        {
            UpdateFork(mLeftStationDis, mRightStationDis, 1f, true);
        }
        else
        {
            UpdateFork(mLeftShallowDis, mRightShallowDis, 1f, true);
        }
        mStackerFork?.SetWorkMode(mTaskInfo.GetGoodNode.ForkWorkType);
    }
    /// <summary>
    /// 准备去放货
    /// </summary>
    private void ReadyToPutGoods()
    {
        // This mirrors ReadyToTakeGoods: an outbound put drops at a station and uses station
        // lengths, while any other put uses the shallow lengths.
        if (mTaskInfo == null) return;
        if (mTaskInfo.taskType == TaskTypeEnum.出库)
        {
            UpdateFork(mLeftStationDis, mRightStationDis, 1f,
                true);
        }
        else
        {
            UpdateFork(mLeftShallowDis, mRightShallowDis, 1f,
                true);
        }
        mStackerFork?.SetWorkMode(mTaskInfo.PutGoodNode.ForkWorkType);
    }
    /// <summary>
    /// 做动作(叉子取放动作)
    /// </summary>
    private void DoTakeOrPutGoods()
    {
        
        // Without a fork the step is skipped and the state machine still advances, so the task
        // keeps going without any fork motion.
        if (mStackerFork == null)
        {
            UnityEngine.Debug.LogError("叉子为空：" + mStackerFork?.ToString()); 
            GoNextStep();
            return;
        }
        if (stackerForkStatus == StackerForkStatus.收叉)
        {
            mStackerFork.PlayForward();
        }
        else
        {
            mStackerFork.PlayBackwards();
        }
    }

    /// <summary>
    /// 获取穿梭车要去的目标点 
    /// </summary>
    /// <param name="node"></param>
    private void GetStackerAndCargoUnitTargetPos(StackerTaskNode node)
    {
        // Both targets start from the current positions, so only the car's axis named by ColumnDir
        // changes. The cargo unit target stays where it is. For example, with ColumnDir Z, a node
        // x of 4.2 and the car at (0,0,1), the target becomes (0,0,4.2).
        var curColAndFloor = node.CurColunmAndFloor;
        mCargoUnitCurPos = CargoUnit.transform.localPosition;
        mStackerCurPos = transform.localPosition;
        switch (curColAndFloor.ColumnDir)
        {
            case StackerColumnAndFloorMoveConfig.MoveDir.X:
                mStackerCurPos.x = curColAndFloor.CurColunmAndFloor.x;
                break;
            case StackerColumnAndFloorMoveConfig.MoveDir.Y:
                mStackerCurPos.y = curColAndFloor.CurColunmAndFloor.x;
                break;
            case StackerColumnAndFloorMoveConfig.MoveDir.Z:
                mStackerCurPos.z = curColAndFloor.CurColunmAndFloor.x;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // Column and floor targets come from the node. TaskModeMoving marks them reached from the
        // position checks, not from these numbers.
        mTargetColumn = node.CurColunm;
        mTargetFloor = node.CurLayer;
    }
    
    
    /// <summary>
    /// 出叉或收叉的动作
    /// </summary>
    async void OutOfForkEvent()
    {
        // In task mode each callback flips the fork state. Reaching 出叉 moves the pallet and then
        // retracts the fork. Reaching 收叉 updates the buffer station and moves to the next step.
        if (stackerWorkType == StackerWorkMode.Task)
        {
            stackerForkStatus = (stackerForkStatus == StackerForkStatus.出叉 ? StackerForkStatus.收叉 : StackerForkStatus.出叉);
            if (stackerForkStatus == StackerForkStatus.出叉)
            {

                switch (MoveStatus.Value)
                {
                    case StackerStatus.正在取货:
                        await TakePalletToStacker();
                        break;
                    case StackerStatus.正在放货:
                        await PutPallet();
                        break;
                }
                // stackerForkStatus is now 出叉, so this call plays the fork backwards and retracts
                // it. That retraction brings the next callback into the 收叉 branch.
                DoTakeOrPutGoods();
            }
            else
            {
                //取货流程
                //小车行驶到缓存站放货   小车行驶到缓存站取货
                if (MoveStatus.Value == StackerStatus.正在取货 && mTaskInfo.taskType == TaskTypeEnum.入库)
                {
                    //小车入库取货结束,改变缓存站缓存变量
                    mTaskInfo.Lift.mBufferStationBusyList[mTaskInfo.GetGoodNode.CurLayer] = false;
                    
                }

                // An outbound put ends at the lift's buffer station. The layer is flagged busy and
                // the pallet is handed to the station device, whose code is the lift's RealCode, a
                // hyphen and the layer number.
                if (MoveStatus.Value == StackerStatus.正在放货 && mTaskInfo.taskType == TaskTypeEnum.出库)
                {
                    //小车出库任务放货结束,通知缓存站添加数据
                    mTaskInfo.Lift.mBufferStationBusyList[mTaskInfo.PutGoodNode.CurLayer] = true;
                    _warehouseDevModels.GetDevByRealCode(mTaskInfo.Lift.CurModel.RealCode + "-" + mTaskInfo.GetGoodNode.CurLayer)
                        .Obj.GetComponent<MultiShuttleBufferStation>().AddMoveData(mTaskInfo.pallet, mTaskInfo.pathName, null, mTaskInfo);
                    CurPallet = null;          //穿梭车手中货物对象清空
                }
                // From 正在取货 this moves on to the put leg. From 正在放货 it wraps to 空闲 and ends the
                // task.
                GoNextStep();
            }
        }
        else
        {
            // In point mode only the extended stroke does work. The pallet is put down without
            // waiting for the animation, and the fork is sent back.
            stackerForkStatus = (stackerForkStatus == StackerForkStatus.出叉 ? StackerForkStatus.收叉 : StackerForkStatus.出叉);
            if (stackerForkStatus!=StackerForkStatus.出叉) return;
            PutPallet();
            mStackerFork.PlayBackwards();
        }
    }
    
    /// <summary>
    /// 取出货物 将料盘放入载物台
    /// </summary>
    async Task TakePalletToStacker()
    {

        // The load units clamp by turning 90 degrees about z over 0.5 seconds. When that turn
        // completes, the pallet is parented to the deep fork at a fixed offset below it.
        if (CurPallet == null)
        {
            return;
        }
        LeftLoadUnit.DOLocalRotateQuaternion(Quaternion.Euler(-180 ,0, 90), 0.5f);  //运货托盘抬起左侧
        RightLoadUnit.DOLocalRotateQuaternion(Quaternion.Euler( 0, 0, 90), 0.5f).OnComplete(() =>    //运货托盘降下右侧
        {
            CurPallet.transform.SetParent(mPalletParent);
            CurPallet.transform.localPosition = new Vector3(0f,-0.076f,0f);
        });  
        
        // The wait outlasts the 0.5 s rotation, and the pallet is reparented again afterwards. The
        // implicit Unity bool check skips a pallet that was destroyed in the meantime.
        await Task.Delay(800);
        if (CurPallet)
        {
            CurPallet.transform.SetParent(mPalletParent);
        }
    }
    /// <summary>
    /// 放置货物---放置在货物最深处
    /// </summary>
    /// <returns></returns>
    public async Task PutPallet()
    {
        if (CurPallet == null)
        {
            return;
        }
        // The pallet and task are captured so that the tween callback and the delayed code act on
        // this put even if CurPallet or mTaskInfo change before they run.
        var removePallet = CurPallet;
        var taskInfo = mTaskInfo;
        LeftLoadUnit.DOLocalRotateQuaternion(Quaternion.Euler(-180, 0, 0), 0.5f);  //运货托盘抬起左侧
        // When the unclamp finishes, the pallet goes to the default parent and, for an inbound
        // task, glides in 0.5 s to its slot's stored position.
        RightLoadUnit.DOLocalRotateQuaternion(Quaternion.Euler(  0, 0, 0), 0.5f).OnComplete(() => //运货托盘降下右侧
        {
            removePallet.transform.SetParent(mPalletDefaultParent);
            // an outbound put leaves the pallet at the buffer station: the task has no slot to move it to
            if (taskInfo.emptyStorageModel == null) return;
            var pos = _warehouseSystem._goodsPosDictRule[taskInfo.emptyStorageModel.address];
            removePallet.transform.DOLocalMove(pos, 0.5f);
        });
        await Task.Delay(1000);
        // If a reset or another task swapped or cleared CurPallet during the one-second wait, the
        // bookkeeping below is skipped.
        if (removePallet != CurPallet) return;
        mPutPalletAction?.Invoke(CurPallet);
        // For inbound puts the chosen slot is marked full with this pallet. The slot is pushed
        // onto collection 1 of its stack address, and one entry is popped from collection 0.
        if (mTaskInfo.taskType == TaskTypeEnum.入库)
        {
            mTaskInfo.emptyStorageModel.isEmpty = false;
            mTaskInfo.emptyStorageModel.goods = CurPallet.transform;
            _warehouseSystem.mStorageDic[mTaskInfo.emptyStorageModel.stackAddress][1].Push(mTaskInfo.emptyStorageModel);
            _warehouseSystem.mStorageDic[mTaskInfo.emptyStorageModel.stackAddress][0].Pop();
            CurPallet = null;
        }
    }

    public void StopTask(string hoistDevRealCode,bool isExitTotally)
    {
        // The call is ignored unless a running, unfinished task belongs to the named hoist.
        if (mTaskInfo == null || string.IsNullOrEmpty(mTaskInfo.TaskNo) || mTaskInfo.DevTaskStatus == DevTaskStatus.Done || mTaskInfo.Lift.CurModel.RealCode != hoistDevRealCode ) return;
        //提升机停止所有任务清空时,停止穿梭车;
        mStackerFork.StopWork();
        
        // Forcing 收叉 means the next DoTakeOrPutGoods plays the fork forward from the start.
        stackerForkStatus = StackerForkStatus.收叉;
        if (MoveStatus.Value == StackerStatus.空闲)
        {
            DoResetStackerStatus();   //走不到空闲，小车空闲进去一次，防止小车空闲能继续执行任务出错
        }
        else
        {
            MoveStatus.Value = StackerStatus.空闲;
        }
        // Column -2 is the same value the fields start with, so the next SetMovePoint without a
        // column targets -1.
        mColumn = -2;

        // The lift's real code is taken as the part after the first hyphen of this car's RealCode.
        // For example, "X-2" gives "2". The lift then drops every task queued for this car.
        var layer = CurModel.RealCode.Split('-')[1];
        var dev = _warehouseDevModels.GetDevByRealCode(layer);
        if (dev != null)
        {
            dev.Obj.GetComponent<MultiShuttleLift>().ClearTasks(this);
        }
        this.isWaitHoist = false;
    }


    
    
    
    /// <summary>
    /// 重置穿梭车状态并结束当前任务
    /// </summary>
    private void DoResetStackerStatus()
    {
        // The car returns to point mode with targets -2, and any held pallet goes back to the
        // pool. The task is reported finished but mTaskInfo is kept, unlike in Reset.
        stackerWorkType = StackerWorkMode.PointMove;
        mTargetColumn = -2;
        mTargetFloor = -2;
        if (CurPallet)
        {
            Singleton<PoolsManager>.Instance.PushObj(CurPallet.transform);
            CurPallet = null;
        }

        // Speed is zeroed only when a task existed. A point-mode reset keeps the current speed.
        if (mTaskInfo == null) return;
        _taskCenterSystem?.FinishDevTaskInfo(mTaskInfo);
        mSpeed = 0;
        
        if (mTaskList.Count>10)
        {
            mTaskList.RemoveAt(0);
        }
    }
    /// <summary>
    /// 重置穿梭车状态并清空任务
    /// </summary>
    public void Reset()
    {
        // Unlike DoResetStackerStatus, this does not report the task to the task center. It drops
        // the task and clears the device's busy flag instead.
        stackerWorkType = StackerWorkMode.PointMove;
        mTargetColumn = -2;
        mTargetFloor = -2;
        if (CurPallet)
        {
            Singleton<PoolsManager>.Instance.PushObj(CurPallet.transform);
            CurPallet = null;
        }
        mTaskInfo = null;
        mTaskList.Clear();
        CurModel.DynamicModel.IsDoingTask = false;
        mSpeed = 0;
    }

    /// <summary>
    /// 判断小车的状态
    /// </summary>
    private bool CheckColumnAndFloorPos(bool isColumn = true)
    {
        // Both the column check and the floor check read their axes from the get node, even while
        // the car is heading to the put point.
        var curTransform = transform;
        var curPos = mStackerCurPos;
        var curDir = mTaskInfo.GetGoodNode.CurColunmAndFloor.ColumnDir;
        if (isColumn == false)
        {
            curTransform = CargoUnit;
            curPos = mCargoUnitCurPos;
            curDir = mTaskInfo.GetGoodNode.CurColunmAndFloor.FloorDir;
        }

        // The move axis itself is free. The other two coordinates must each lie within 0.01 of the
        // target. For example, with axis Z, an x of 0.50 against a target of 0.48 is off by 0.02
        // and counts as an error.
        var isError = false;
        switch (curDir)
        {
            case StackerColumnAndFloorMoveConfig.MoveDir.X:
                if (Math.Abs(curTransform.localPosition.z - curPos.z) > 0.01f || Math.Abs(curTransform.localPosition.y - curPos.y) > 0.01f)
                {
                    isError = true;
                    DoResetStackerStatus();
                }
                break;
            case StackerColumnAndFloorMoveConfig.MoveDir.Y:
                if (Math.Abs(curTransform.localPosition.z - curPos.z) > 0.01f || Math.Abs(curTransform.localPosition.x - curPos.x) > 0.01f)
                {
                    isError = true;
                    DoResetStackerStatus();
                }
                break;
            case StackerColumnAndFloorMoveConfig.MoveDir.Z:
                if (Math.Abs(curTransform.localPosition.x - curPos.x) > 0.01f || Math.Abs(curTransform.localPosition.y - curPos.y) > 0.01f)
                {
                    isError = true;
                    DoResetStackerStatus();
                }
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        if (isError == true)
        {
            Debug.LogError("穿梭车" + gameObject.name + "执行任务失败,任务坐标点偏离");
        }

        return !isError;
    }

    /// <summary>
    /// Adds mAcceleration once per call, that is once per movement frame. With a task the result is
    /// capped at the get node's SpeedVec.x.
    /// </summary>
    private float GetSpeed(float v0)
    {
        var vt = 0f;
        if (mTaskInfo != null)
        {
            vt = v0 + mAcceleration;
            if (vt > mTaskInfo.GetGoodNode.SpeedVec.x)
            {
                vt = mTaskInfo.GetGoodNode.SpeedVec.x;
            }
            return vt;
        }
        //手动默认速度
        vt = v0 + mAcceleration;
        if (vt > 10f) vt = 10f;
        return vt;
    }


    #region 换层

    /// <summary>
    /// Runs on entering 换层. If the car is not on the get node's layer it is handed to its lift with
    /// the current and target floors. If it is already there, the step is skipped.
    /// </summary>
    private void ChangeLayer()
    {
        if (GetFloor() != mTaskInfo.GetGoodNode.CurLayer)
        {
            Debug.Log("换层：" + CurModel.RealCode+",当前层"+GetFloor()+"，目标层："+ mTaskInfo.GetGoodNode.CurLayer);
            // The lift is found with the same RealCode split that StopTask uses.
            var layer = CurModel.RealCode.Split('-')[1];
            var dev = _warehouseDevModels.GetDevByRealCode(layer);
            if (dev != null)
            {
                dev.Obj.GetComponent<MultiShuttleLift>()
                    .AddData(this, GetFloor(), mTaskInfo.GetGoodNode.CurLayer);
            }
        }
        else
        {
            GoNextStep();
        }
    }

    public int GetFloor()
    {
        return mFloor;
    }

    /// <summary>
    /// Sets the floor and advances the state machine, so the car continues its task from the new
    /// layer.
    /// </summary>
    public void SetFloor(int floor)
    {
        mFloor = floor;
        GoNextStep();
    }

    /// <summary>
    /// True only while the car is in layer-change state and initialised.
    /// </summary>
    public bool GetCanOnCar()
    {
        return IsInit && MoveStatus.Value == StackerStatus.换层;
    }
    #endregion
    
     // 该Controller类所属的架构对象
     public IArchitecture GetArchitecture()
     {
         return UIArch.Interface;
     }

     /// <summary>
     /// Fork reach lengths and turn radii recorded by SetFork. UpdateFork later registers callbacks
     /// with either the shallow or the station pair.
     /// </summary>
     public float mLeftShallowDis;
     public float mRightShallowDis;
     public float mLeftScaleRadius;
     public float mRightScaleRadius;
     public float mLeftStationDis;
     public float mRightStationDis;
     public GoodsInfo mGoodsInfo;
     public MultiShuttleWarehouseSystem _warehouseSystem;

     public MultiShuttleTaskCenterSystem _taskCenterSystem;

     public WarehouseDevModels _warehouseDevModels;

     /// <summary>
     /// Cleared by StopTask.
     /// </summary>
     public bool isWaitHoist = false;
}
