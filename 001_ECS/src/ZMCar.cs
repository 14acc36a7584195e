/*
 * Simulates a warehouse shuttle carrier that moves its body along a column axis and its cargo unit
 * along a floor axis, in either a point mode that follows externally supplied positions or a task
 * mode driven by the MoveStatus state machine. Every LateUpdate steps the active mode toward the
 * targets. In task mode, arriving on both axes calls GoNextStep, which prepares the next stage at
 * once and sets the new state half a second later. Each state change reaches the subscription made
 * in Awake, which resets, requests a layer change from the hoister, or starts the fork. Fork tween
 * callbacks land in OutOfForkEvent, which moves pallets and advances again. PointModeMoving uses
 * mStackerFork on every frame, and task mode uses CargoUnit and LiftUnit, so SetFork, SetCargoUnit
 * and SetPalletDefaultParent need to run before either mode does any work.
 */
using System;
using System.Threading.Tasks;
using DG.Tweening;
using SyvoZo;
 
using UniRx;
using UnityEngine;


public class ZMCar : MonoBehaviour, IController
{
    /// <summary>
    /// 车上托盘
    /// </summary>
    public Pallet CurPallet;

    /// <summary>
    /// 车本体速度
    /// </summary>
    [Header("车本体速度")] [SerializeField] private float mSpeed;

    /// <summary>
    /// 车本体加速度
    /// </summary>
    [Header("车本体加速度")] [SerializeField] private float mAcceleration = .1f;

    /// <summary>
    /// 当前车的模型
    /// </summary>
    public DevModel CurModel;


    /// <summary>
    /// 运行状态
    /// </summary>
    [SerializeField]
    public bool IsInit=true;
    /// <summary>
    /// Column index of the body. Movement on this axis runs while it differs from mTargetColumn,
    /// and arriving copies the target into it. Both fields start at -2, which is the value the
    /// reset paths also assign.
    /// </summary>
    [SerializeField] private int mColumn = -2;
    [SerializeField] private int mTargetColumn = -2;
    /// <summary>
    /// Floor index of the cargo unit. GetFloor exposes it for layer changes, and SetFloor
    /// overwrites it and advances the task.
    /// </summary>
    [SerializeField] private int mFloor = -2;
    [SerializeField] private int mTargetFloor = -2;
    /// <summary>
    /// UniRx ReactiveProperty notifies only when the value actually changes, so assigning the
    /// current state again does not rerun the Awake handler.
    /// </summary>
    public StackerStatusReactiveProperty MoveStatus = new StackerStatusReactiveProperty(StackerStatus.空闲);
    /// <summary>
    /// Chooses which mover LateUpdate runs. AddTask, UpdateTask and the second branch of
    /// OutOfForkEvent depend on Task mode. SetMovePoint, DoResetStackerStatus and Reset set
    /// PointMove.
    /// </summary>
    [SerializeField] private StackerWorkMode stackerWorkType = StackerWorkMode.PointMove;
    /// <summary>
    /// Target local positions of the body and the cargo unit. In point mode a Vector3.zero in
    /// either one means no target yet, and PointModeMoving does nothing.
    /// </summary>
    [SerializeField] private Vector3 mStackerCurPos;
    [SerializeField] private Vector3 mCargoUnitCurPos;
    [Header("载货台")] [SerializeField] public Transform CargoUnit;
    [Header("提升机构")] [SerializeField] public Transform LiftUnit;
    /// <summary>
    /// Captured in SetCargoUnit. The lift returns to this height after the fork retracts and after
    /// a pallet is set into a storage slot.
    /// </summary>
    private Vector3 mLiftOriginalPos;
    /// <summary>
    /// Set to the lift unit, so a pallet that has been picked up rides along with the lift.
    /// mPalletDefaultParent receives pallets that are put down, and it is the frame for the station
    /// position in PutPallet.
    /// </summary>
    private Transform mPalletParent;
    private Transform mPalletDefaultParent;

    /// <summary>
    /// OutOfForkEvent flips this on every fork callback. StopTask forces it back to 收叉.
    /// </summary>
    [SerializeField] private StackerForkStatus stackerForkStatus = StackerForkStatus.收叉;

    [SerializeField] private ZMCTaskInfo mTaskInfo;
    [SerializeField] public bool isMoveToBridge = false;
    /// <summary>
    /// Counts CheckDevStatus calls made while waiting in 检测是否能取货. Once it passes 90, the task
    /// advances even without a pallet.
    /// </summary>
    private int mCheckCnt = 0;
    private bool mIsStepPending = false;

    public ZMCTaskInfo GetTaskInfo() => mTaskInfo;

    
    /// <summary>
    /// Dispatches on state changes. States without a case here, such as the move states, are
    /// handled each frame by TaskModeMoving or by external CheckDevStatus polling.
    /// </summary>
    protected void Awake()
    {
        MoveStatus.Subscribe(status =>
        {
            switch (status)
            {
                case StackerStatus.空闲:
                    DoResetStackerStatus();
                    break;
                case StackerStatus.换层:
                    ChangeLayer();
                    break;
              
                case StackerStatus.正在取货:
                case StackerStatus.正在放货:
                    DoTakeOrPutGoods();
                    break;
            }
        }).AddTo(this);
    }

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

    private IStackerFork mStackerFork;

    /// <summary>
    /// Stores the fork. When asked, it also registers OutOfForkEvent as the fork's tween callback,
    /// passing the deep and shallow positions twice along with the child car speed.
    /// </summary>
    public void SetFork(IStackerFork fork, float deepForkTweenPos, float shallowForkTweenPos,
        float childCarMaxSpeed, bool needAddForkTweenCallback = false)
    {
        mStackerFork = fork;
        if (needAddForkTweenCallback)
        {
            fork.AddTweenCallback(deepForkTweenPos , shallowForkTweenPos , deepForkTweenPos, shallowForkTweenPos,
                childCarMaxSpeed , 1 , 1,  OutOfForkEvent);
        }
    }
    /// <summary>
    /// Registers the callback again on the stored fork with the positions of the current task node.
    /// It is called before every take and put, so SetFork must already have assigned mStackerFork.
    /// </summary>
    private void UpdateFork(float deepForkTweenPos, float shallowForkTweenPos,
        float childCarMaxSpeed, bool needAddForkTweenCallback = false)
    {
        if (needAddForkTweenCallback)
        {
            mStackerFork.AddTweenCallback(deepForkTweenPos, shallowForkTweenPos , deepForkTweenPos, shallowForkTweenPos,
                childCarMaxSpeed , 1 , 1,  OutOfForkEvent);
        }
    }

    /// <summary>
    /// Holds a single handler. AddPutPalletAction replaces any earlier one instead of adding to it.
    /// PutPallet invokes it with the placed pallet after its 1.5 s delay.
    /// </summary>
    private Action<Pallet> mPutPalletAction;

    public void AddPutPalletAction(Action<Pallet> callback)
    {
        mPutPalletAction = callback;
    }

    /// <summary>
    /// 初始化设备
    /// </summary>
    /// <param name="devModel"></param>
    public void OnInit(DevModel devModel)
    {
        CurModel = devModel;
    }
    public void SetCargoUnit(Transform cargoUnit, Transform liftUnit)
    {
        CargoUnit = cargoUnit;
        LiftUnit = liftUnit;
        mPalletParent = liftUnit;
        mLiftOriginalPos = liftUnit.localPosition;
    }

    public void SetPalletDefaultParent(Transform parent)
    {
        mPalletDefaultParent = parent;
    }

    /// <summary>
    /// Ignored while a task is running unless needInit is true. A column of 100 is a sentinel
    /// meaning advance one from the current indices. For example, with mColumn 3 and mFloor 1 and
    /// the default arguments, the targets become 4 and 2, and both differ from the current values,
    /// so PointModeMoving moves both axes.
    /// </summary>
    public void SetMovePoint(Vector3 stackerPos, Vector3 CargoUnitPos, bool needInit, int column = 100,
        int floor = 100)
    {
        if (!needInit)
        {
            if (CurModel.DynamicModel.IsDoingTask || mTaskInfo?.DevTaskStatus == DevTaskStatus.Doing)
            {
                return;
            }
        }

        // Switching to PointMove also makes any GoNextStep timer still pending discard its state
        // change.
        if (stackerWorkType != StackerWorkMode.PointMove)
            stackerWorkType = StackerWorkMode.PointMove;

        mCargoUnitCurPos = CargoUnitPos;
        mStackerCurPos = stackerPos;

        if (column == 100)
        {
            mTargetColumn = (mColumn + 1);
            mTargetFloor = (mFloor + 1);
        }
        else
        {
            mTargetColumn = (column);
            mTargetFloor = (floor);
        }
    }


    /// <summary>
    /// The body and the cargo unit can both move within the same frame. Arriving within 0.001 on an
    /// axis ends that axis by copying its target index.
    /// </summary>
    private void PointModeMoving()
    {
        // When moving to a bridge, the column counts as reached and nothing moves here.
        if (isMoveToBridge)
        {
            mColumn = mTargetColumn;
            return;
        }

        // Movement pauses while the fork is animating.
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
            // While IsInit is false, the body jumps straight to its target. IsInit becomes true
            // only in the floor step below, and only when the floor still differs from its target.
            if (!IsInit)
            {
                transform.localPosition = mStackerCurPos;
            }

            if (Vector3.Distance(transform.localPosition, mStackerCurPos) > 0.001f)
                transform.localPosition =
                    Vector3.MoveTowards(transform.localPosition, mStackerCurPos, mSpeed * Time.deltaTime);
            else
                mColumn = mTargetColumn;

            // Speed grows by mAcceleration after each frame's move, capped by GetSpeed. It returns
            // to 0 only in DoResetStackerStatus (when a task exists) and in Reset.
            mSpeed = GetSpeed(mSpeed);
        }


        if (mFloor == mTargetFloor)
        {
            return;
        }

        if (!IsInit)
        {
            CargoUnit.localPosition = mCargoUnitCurPos;
            IsInit = true;
        }

        // The cargo unit moves at a fixed 0.7 units per second, independent of mSpeed.
        if (Vector3.Distance(CargoUnit.localPosition, mCargoUnitCurPos) > 0.001f)
            CargoUnit.localPosition =
                Vector3.MoveTowards(CargoUnit.localPosition, mCargoUnitCurPos, 0.7f * Time.deltaTime);
        else
            mFloor = mTargetFloor;
    }

    /// <summary>
    /// Assigned from outside. These provide empty-slot lookup and coordinate roots, task completion
    /// reporting, and hoister lookup by device code.
    /// </summary>
    public GALDEREXSystem _galderexSystem;
    public TaskCenterSystem _taskCenterSystem;
    public WarehouseDevModels _warehouseDevModels;
    
    /// <summary>
    /// 添加一个任务
    /// </summary>
    public void AddTask(ZMCTaskInfo info)
    {
        // An outbound task starts only if the lift's shelves motion accepts the next goods on this
        // path. Otherwise the task is marked Waiting and IsDoingTask is cleared so the task can be
        // sent again.
        if (info.Lift.isOutWarehouse)
        {
            if (!info.Lift.mMultiDirGalderexShelvesMotion.Call_NextIsCanIntoGoods(info.Lift.mGoodsMotionPathInfo[info.pathName],info.GoodsInfo))
            {
                info.DevTaskStatus = DevTaskStatus.Waiting;
                CurModel.DynamicModel.IsDoingTask = false;
                return;
            }
        }
        Debug.Log("子母车" + info.DevRealCode +"开始一个任务:"+info.TaskNo);

        // Forcing 空闲 runs DoResetStackerStatus synchronously through the subscription while
        // mTaskInfo still holds the previous task. That task is therefore finished before the new
        // one replaces it.
        if (MoveStatus.Value != StackerStatus.空闲)
        {
            MoveStatus.Value = StackerStatus.空闲;
        }
        
        mTaskInfo = info;
        stackerWorkType = StackerWorkMode.Task;

        CurPallet = mTaskInfo.pallet;

        
        // An inbound task takes its goods off the lift path. It then picks an empty slot on the
        // task's track, direction and layer and builds the put node from that slot.
        if (mTaskInfo.taskType == TaskTypeEnum.入库)
        {
            mTaskInfo.Lift.mMultiDirGalderexShelvesMotion.Call_RemoveGoodsInfo(mTaskInfo.Lift.mGoodsMotionPathInfo[mTaskInfo.pathName],mTaskInfo.GoodsInfo);
            
            int toRank = 0;
            int toLayer = 0;
            Vector3 toRuleColumnAndFloor=Vector3.zero;
            Vector3 forkPos3 = new Vector3(1.5f, 0.5f , 0);
            int forkWorkType =default;
            var emptyStorageModelByLayer = _galderexSystem.GetEmptyStorageModelByLayer(info.track, -1, info.dir, info.layer);
            if (emptyStorageModelByLayer!=null)
            {
                Debug.Log("随机空货位任务："+ emptyStorageModelByLayer.address);
                // The slot's rule position is expressed under the goods root and converted into
                // the cars root frame. Its z becomes the column coordinate and its y the floor
                // coordinate of the node.
                emptyStorageModelByLayer.pos = _galderexSystem._goodsPosDictRule[emptyStorageModelByLayer.address];
                toRuleColumnAndFloor =_galderexSystem._carsRoot.InverseTransformPoint(_galderexSystem._goodsRoot.TransformPoint(emptyStorageModelByLayer.pos));
                // Slot direction 0 maps to -1 and therefore to the left fork side. Any other
                // direction maps to the right side.
                forkWorkType = emptyStorageModelByLayer.dir == 0 ? -1 : 1;
                toRank = emptyStorageModelByLayer.rank;
                toLayer = emptyStorageModelByLayer.layer;
                // Fork reach is the absolute x distance of the slot in the car's own frame.
                // forkPos3 keeps 0.5 for y and 0 for z.
                forkPos3.x = Mathf.Abs(transform.InverseTransformPoint(_galderexSystem._goodsRoot.transform.TransformPoint(emptyStorageModelByLayer.pos)).x);
            }
            else
            {
                Debug.Log("随机空货位任务：无空货位");
                // Returns without calling GoNextStep, so the state stays 空闲 with no put node
                // assigned.
                return;
            }
            
            var animatorComponent = Singleton<ECS.Coordinator>.Instance.GetComponent<ECS.AnimatorComponent>(_galderexSystem._shelvesDefComponent.Owner);
            StackerTaskNode node = new StackerTaskNode
            {
                CurColunm = toRank,
                CurLayer = toLayer,
                CurColunmAndFloor = new StackerColumnAndFloorMoveConfig()
                {CurColunmAndFloor =new Vector2(toRuleColumnAndFloor.z,toRuleColumnAndFloor.y)},
                ForkWorkType = forkWorkType == 1 ? ForkWorkTypeEnum.右 : ForkWorkTypeEnum.左,
                ForkPos = forkPos3,
                StationPos = mTaskInfo.GetGoodNode.StationPos,
                SpeedVec = new Vector3(_galderexSystem._shelvesDefComponent.ParentCarMaxSpeed.Value*1.0f/100,
                    _galderexSystem._shelvesDefComponent.ChildCarMaxSpeed.Value*1.0f/100,
                    animatorComponent.Speeds[1]*1.0f/100)
            };
            mTaskInfo.emptyStorageModel = emptyStorageModelByLayer;
            mTaskInfo.PutGoodNode = node;
        }


        // Moves one step past 空闲 in the enum's declared order.
        GoNextStep(1);
    }

    /// <summary>
    /// 如果重复下发相同的任务，那么就更新挂载动作
    /// </summary>
    /// <param name="info"></param>
    public void UpdateTask(ZMCTaskInfo info)
    {
        // Acts only on a task with the same number. If the put node's fork side is unchanged,
        // nothing happens. Otherwise the task is replaced and the fork is prepared again from the
        // new take node.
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
    /// 如果没有货物，联系设备确认任务是否要继续执行
    /// </summary>
    public void CheckDevStatus()
    {
        // Meant to be polled. It does nothing outside the 检测是否能取货 state.
        if (MoveStatus.Value != StackerStatus.检测是否能取货)
        {
            return;
        }

        mCheckCnt++;
        if (mCheckCnt > 90)
        {
            mCheckCnt = 0;
            GoNextStep(1);
        }

        // Without a pallet number, the task keeps waiting until the counter passes 90.
        if (string.IsNullOrEmpty(mTaskInfo.PalletNo))
        {
            return;
        }


        CurPallet = mTaskInfo.pallet;
        mCheckCnt = 0;
        GoNextStep(1);
    }

    /// <summary>
    /// Moves only during the two move states. The column and floor axes both advance in each frame,
    /// and the task ends early if the perpendicular coordinates drift.
    /// </summary>
    private void TaskModeMoving()
    {
        if (isMoveToBridge)
        {
            mColumn = mTargetColumn;
            return;
        }

        if (MoveStatus.Value != StackerStatus.移动到取货点 && MoveStatus.Value != StackerStatus.移动到放货点)
        {
            return;
        }

        if (mColumn != mTargetColumn)
        {
            //如果任务取消，定时任务被执行的话，不执行移动柱子
            if (mTaskInfo != null)
            {
                // A failed check resets the carrier to point mode, so the next LateUpdate no
                // longer runs this method.
                if (!CheckColumnAndFloorPos(true))
                {
                    //检测字段是否偏移，如果偏移立即取消任务
                    return;
                }
            }

            //如果是第一次则直接前往目标点，而不是执行移动动画
            if (!IsInit)
            {
                transform.localPosition = mStackerCurPos;
            }


            //先移动car
            if (Vector3.Distance(transform.localPosition, mStackerCurPos) > 0.001f)
                transform.localPosition =
                    Vector3.MoveTowards(transform.localPosition, mStackerCurPos, mSpeed * Time.deltaTime);
            else
                mColumn = mTargetColumn;

            mSpeed = GetSpeed(mSpeed);
        }


        // The floor check runs every frame while a task number exists, including frames when the
        // column is still moving.
        if (mTaskInfo != null)
        {
            if (!string.IsNullOrEmpty(mTaskInfo.TaskNo))
            {
                if (!CheckColumnAndFloorPos(false))
                {
                    return;
                }
            }
        }


        //如果是第一次则直接前往目标点，而不是执行移动动画
        if (!IsInit)
        {
            CargoUnit.localPosition = mCargoUnitCurPos;
            IsInit = true;
        }

        if (Vector3.Distance(CargoUnit.localPosition, mCargoUnitCurPos) > 0.001f)
            CargoUnit.localPosition =
                Vector3.MoveTowards(CargoUnit.localPosition, mCargoUnitCurPos, 0.7f * Time.deltaTime);
        else
            mFloor = mTargetFloor;

        // Both axes have arrived, so the next state is set; the pending flag, set by GoNextStep
        // until its 0.5 s timer fires, stops this from being set again every frame.
        if (mFloor == mTargetFloor && mColumn == mTargetColumn)
        {
            // A step is already scheduled, so waiting avoids queuing another one each frame until
            // the timer fires.
            if (mIsStepPending)
            {
                return;
            }
            if (mTaskInfo != null)
            {
                if (!string.IsNullOrEmpty(mTaskInfo.TaskNo))
                {
                    // An outbound task heading to its put point waits here each frame while the
                    // lift floor of its take layer is marked busy. Once that floor is free, it
                    // advances.
                    if (mTaskInfo.DevTaskStatus != DevTaskStatus.Done &&
                        mTaskInfo.taskType == TaskTypeEnum.出库 && MoveStatus.Value == StackerStatus.移动到放货点)
                    {
                        if (mTaskInfo.Lift.mFloorBusyList[mTaskInfo.GetGoodNode.CurLayer])
                        {
                            return;
                        }
                        else
                        {
                            GoNextStep(1);
                            return;
                        }
                    }
                }
            }
            GoNextStep(1);
        }

       
    }



    /// <summary>
    /// The next state is the current value plus addStep in enum order, and anything past 正在放货 wraps
    /// to 空闲. Preparation for the next state runs immediately, but the state itself is set 0.5 s
    /// later. This way the fork callback already has the node positions when 正在取货 or 正在放货 starts
    /// DoTakeOrPutGoods.
    /// </summary>
    private void GoNextStep(int addStep = 1)
    {
        var nextStep = MoveStatus.Value + addStep;
        if (nextStep > StackerStatus.正在放货)
        {
            nextStep = StackerStatus.空闲;
        }

        float delayTime = 0.5f;

        switch (nextStep)
        {
            case StackerStatus.移动到取货点:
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

        // TaskModeMoving checks this flag, so arrival does not schedule the same step again on
        // every frame.
        mIsStepPending = true;
        Observable.Timer(TimeSpan.FromSeconds(delayTime)).Subscribe(_ =>
        {
            mIsStepPending = false;
            // If the carrier has returned to point mode during the delay, for example through a
            // reset, the scheduled state is dropped.
            if (stackerWorkType == StackerWorkMode.PointMove)
            {
                return;
            }

            MoveStatus.Value = nextStep;
        });
    }


    private void ReadyToGoTakeOrPutGoodsPos(bool isTake)
    {
        // Chooses the take node or the put node and turns it into movement targets.
        GetStackerAndCargoUnitTargetPos(isTake ? mTaskInfo.GetGoodNode : mTaskInfo.PutGoodNode);
    }

    private void ReadyToTakeGoods()
    {
        if (mTaskInfo == null)
            return;
        // Fork x and y come from the node's ForkPos, and the child car speed comes from
        // SpeedVec.y.
        UpdateFork(mTaskInfo.GetGoodNode.ForkPos.x, mTaskInfo.GetGoodNode.ForkPos.y,
           mTaskInfo.GetGoodNode.SpeedVec.y, true);
        
        mStackerFork?.SetWorkMode(mTaskInfo.GetGoodNode.ForkWorkType);
    }

    private void ReadyToPutGoods()
    {
        if (mTaskInfo == null)
            return;
        UpdateFork(mTaskInfo.PutGoodNode.ForkPos.x, mTaskInfo.PutGoodNode.ForkPos.y,
            mTaskInfo.PutGoodNode.SpeedVec.y, true);
        
        mStackerFork?.SetWorkMode(mTaskInfo.PutGoodNode.ForkWorkType);
    }

    /// <summary>
    /// Runs when a take or put state begins, and again after each extension. Which fork motion to
    /// play depends on the current fork status, state and task type.
    /// </summary>
    private void DoTakeOrPutGoods()
    {
        if (mStackerFork == null)
        {
            // Without a fork, the state machine still advances so the task does not stall.
            Debug.LogError("叉子为空：" + mStackerFork?.ToString());
            GoNextStep(1);
            return;
        }
        if (stackerForkStatus==StackerForkStatus.收叉)
        {
            // 优化挂载问题，当入库时，已经取到货物状态，能直接发送出叉信号
            if (MoveStatus.Value==StackerStatus.正在取货 &&mTaskInfo.taskType==TaskTypeEnum.入库)
            {
                // Tracing an inbound take: the fork is 收叉, so OutOfForkEvent flips it to 出叉 and
                // carries the pallet. It then calls back here, finds 出叉, and reaches the
                // OutOfForkEvent call below, which flips the fork back to 收叉 and advances. The
                // fork never animates.
                OutOfForkEvent();
                return;
            }
            // 当出库时，已经放货的状态，能直接发送出叉叉信号
            if (MoveStatus.Value==StackerStatus.正在放货&&mTaskInfo.taskType==TaskTypeEnum.出库)
            {
                OutOfForkEvent();
                return;
            }
            if (MoveStatus.Value==StackerStatus.正在放货)
            {
                // For other puts, the lift first rises to 0.08 over 0.5 s, and the fork extends
                // only when that tween completes.
                LiftUnit.DOLocalMoveY(0.08f, .5f).OnComplete(() =>
                {
                    mStackerFork.PlayForward();
                });
                return;
            }
            
            mStackerFork.PlayForward();
            return;
        }

        
        // The fork is extended. The same two shortcut cases call OutOfForkEvent again, which flips
        // the status back to 收叉 without animating. Every other case retracts.
        if (MoveStatus?.Value==StackerStatus.正在取货)
        {
            if (mTaskInfo?.taskType==TaskTypeEnum.入库)
            {
                OutOfForkEvent();
                return;
            }
        }
        
        if (MoveStatus?.Value==StackerStatus.正在放货)
        {
            if (mTaskInfo?.taskType==TaskTypeEnum.出库)
            {
                OutOfForkEvent();
                return;
            }
        }
        
               mStackerFork.PlayBackwards();
    }

    /// <summary>
    /// 获取到目标点后开始赋值过渡到当前的参数
    /// </summary>
    private void GetStackerAndCargoUnitTargetPos(StackerTaskNode node)
    {
        var curPos = node.CurColunmAndFloor;

        mCargoUnitCurPos = CargoUnit.transform.localPosition;
        mStackerCurPos = transform.localPosition;

        switch (curPos.ColumnDir)
        {
            case StackerColumnAndFloorMoveConfig.MoveDir.X:
                mStackerCurPos.x = curPos.CurColunmAndFloor.x;
                break;
            case StackerColumnAndFloorMoveConfig.MoveDir.Y:
                mStackerCurPos.y = curPos.CurColunmAndFloor.x;
                break;
            case StackerColumnAndFloorMoveConfig.MoveDir.Z:
                mStackerCurPos.z = curPos.CurColunmAndFloor.x;
                break;
            default:
                // Any column axis other than X, Y or Z throws.
                throw new ArgumentOutOfRangeException();
        }

        mTargetColumn = node.CurColunm;
        mTargetFloor = node.CurLayer;
    }

    /// <summary>
    /// 发送到位信号
    /// </summary>
    private async void OutOfForkEvent()
    {
        if (stackerWorkType == StackerWorkMode.Task)
        {
            stackerForkStatus = (stackerForkStatus == StackerForkStatus.出叉
                ? StackerForkStatus.收叉
                : StackerForkStatus.出叉);

            if (stackerForkStatus == StackerForkStatus.出叉) //出叉取托盘
            {
                switch (MoveStatus.Value)
                {
                    case StackerStatus.正在取货:
                        await TakePalletToStacker(); //取货搬到输送带
                        break;
                    case StackerStatus.正在放货:
                        await PutPallet(); //放货搬到机器
                        break;
                }
                DoTakeOrPutGoods();
            }
            else //收叉放货或者取货
            {
                if ((MoveStatus.Value==StackerStatus.正在取货)&&mTaskInfo.taskType==TaskTypeEnum.入库)
                {
                    //堆垛机取到货后，释放电梯上下的电梯口状态
                    mTaskInfo.Lift.mFloorBusyList[mTaskInfo.GetGoodNode.CurLayer] = false;

                    // When the pallet was taken at layer 0, the lift is also allowed to accept its
                    // next inbound goods.
                    if (mTaskInfo.GetGoodNode.CurLayer == 0)
                    {
                        mTaskInfo.Lift.mMultiDirGalderexShelvesMotion.Call_SetCanInto(mTaskInfo.Lift.mInWarehouseGoodsInfo);
                    }
                }
                else if ((MoveStatus.Value==StackerStatus.正在放货)&&mTaskInfo.taskType==TaskTypeEnum.出库)
                {
                    //堆垛机放货后，真正占用电梯口状态
                    mTaskInfo.Lift.mFloorBusyList[mTaskInfo.PutGoodNode.CurLayer] = true;
                }

                // The lift returns to the height captured in SetCargoUnit.
                LiftUnit.DOLocalMoveY(mLiftOriginalPos.y, .5f);

                GoNextStep(1);
            }
        }
        else
        {
            stackerForkStatus = (stackerForkStatus == StackerForkStatus.出叉
                ? StackerForkStatus.收叉
                : StackerForkStatus.出叉);
            if (stackerForkStatus != StackerForkStatus.出叉) //收叉放货
            {
                return;
            }
            PutPallet();
            mStackerFork.PlayBackwards();
        }
    }


    /// <summary>
    /// For inbound goods, the pallet is parented to the lift, slides to z 0 over 1 s, then rises to
    /// 0.06. For outbound goods, the lift drops to 0.04, the pallet snaps onto it, and the lift
    /// rises to 0.08.
    /// </summary>
    private async Task TakePalletToStacker()
    {
        if (CurPallet == null)
        {
            return;
        }

        if (mTaskInfo.taskType ==TaskTypeEnum.入库)
        {
            CurPallet.transform.SetParent(mPalletParent);
            CurPallet.transform.DOLocalMoveZ(0, 1).OnComplete(() => { CurPallet.transform.DOLocalMoveY(0.06f, 1); });
        }
        else
        {
            LiftUnit.DOLocalMoveY(0.04f, .5f).OnComplete(() =>
            {
                CurPallet.transform.SetParent(mPalletParent);
                CurPallet.transform.localPosition = new Vector3(0, 0.06f, 0);
                LiftUnit.DOLocalMoveY(0.08f, .5f);
            });
        }
        
        await Task.Delay(1200);
        // After 1.2 s, the pallet is parented to the lift again if it still exists. Unity's
        // implicit bool treats a destroyed object as false.
        if (CurPallet)
        {
            CurPallet.transform.SetParent(mPalletParent);
        }
    }

    /// <summary>
    /// 放置托盘 
    /// </summary>
    public async Task PutPallet()
    {
        if (CurPallet == null)
        {
            return;
        }

        if (mTaskInfo.taskType == TaskTypeEnum.出库) //入到输送带
        {
            // The left fork side moves the pallet along negative z. The station position is
            // converted from the default parent's frame into the lift's frame, and only its y is
            // used as the drop height.
            var xDir = mTaskInfo.PutGoodNode.ForkWorkType == ForkWorkTypeEnum.左 ? -1 : 1;
            float height =LiftUnit.InverseTransformPoint(mPalletDefaultParent.TransformPoint(mTaskInfo.PutGoodNode.StationPos)).y;//自动取放货有问题,需要手动强制对齐
            // isWaitHoist is true when the goods came from layer 0 on a path flagged in
            // isWithOutFirstLevel. In that case the pallet keeps z 0 instead of sliding out by
            // ForkPos.z.
            isWaitHoist = mTaskInfo.GetGoodNode.CurLayer == 0 && mTaskInfo.Lift.isWithOutFirstLevel[mTaskInfo.pathName];
            float forkPos=isWaitHoist?0: mTaskInfo.PutGoodNode.ForkPos.z;
            
            CurPallet.transform.DOLocalMoveZ( forkPos * xDir, 1).OnComplete(() =>
            {
                CurPallet.transform.DOLocalMoveY(height, 0.2f).OnComplete(() =>
                {
                    CurPallet.transform.SetParent(mPalletDefaultParent);
                });
            });
        }
        else
        {
            // Inbound: the lift lowers to 0.04, and the pallet moves into the slot's rule position
            // under the default parent. The slot is then marked occupied and pushed onto element 1
            // of its stack address's entry, and element 0 is popped.
            LiftUnit.DOLocalMoveY(0.04f, .5f).OnComplete(() =>
            {
                CurPallet.transform.SetParent(mPalletDefaultParent);
                //托盘放入货位
                Vector3 moveTarget = _galderexSystem._goodsPosDictRule[mTaskInfo.emptyStorageModel.address];
                CurPallet.transform.DOLocalMove(moveTarget, .5f);
                LiftUnit.DOLocalMoveY(mLiftOriginalPos.y, .5f);
                //放下后修改真实货位状态-入库结束
                mTaskInfo.emptyStorageModel.isEmpty = false;
                mTaskInfo.emptyStorageModel.goods = CurPallet.transform;
                _galderexSystem.mStorageDic[mTaskInfo.emptyStorageModel.stackAddress]![1].Push(mTaskInfo.emptyStorageModel);
                _galderexSystem.mStorageDic[mTaskInfo.emptyStorageModel.stackAddress]![0].Pop();
            });
        }

        var lastPallet = CurPallet;
        await Task.Delay(1500);
        if (lastPallet != CurPallet)
        {
            return;
        }
        
        mPutPalletAction?.Invoke(lastPallet);
        // An outbound pallet is queued on the lift as a take at its source floor followed by a put
        // at floor 0.
        if (mTaskInfo.taskType ==TaskTypeEnum.出库)
        {
            int fromFloor = mTaskInfo.GetGoodNode.CurLayer;
            int toFloor = 0;
            mTaskInfo.Lift.AddTakeOrPutModel(new TakeOrPutModel
            {
                type = TakeOrPutType.Take,
                pallet = lastPallet,
                palletCode = lastPallet.name,
                posType = PosType.Out,
                floor = fromFloor,
                targetFloor = toFloor,
                inOrOut = TaskTypeEnum.出库,
                pathName = mTaskInfo.pathName,
                carModel = CurModel,
                goodsInfo = mTaskInfo.GoodsInfo
            });
            mTaskInfo.Lift.AddTakeOrPutModel(new TakeOrPutModel
            {
                type = TakeOrPutType.Put,
                pallet = lastPallet,
                palletCode = lastPallet.name,
                posType = PosType.Out,
                fromFloor = fromFloor,
                floor = toFloor,
                inOrOut = TaskTypeEnum.出库,
                pathName = mTaskInfo.pathName,
                carModel = CurModel,
                goodsInfo = mTaskInfo.GoodsInfo
            });
        }

        CurPallet = null;

    }
    /// <summary>
    /// 停止任务
    /// </summary>
    /// <param name="hoistDevRealCode">提升机系统在线编码</param>
    /// <param name="isExitTotally">是否清空任务 如果不是的话 等待无任务时再清理任务</param>
    public void StopTask(string hoistDevRealCode, bool isExitTotally )
    {
        if (mTaskInfo!=null && !string.IsNullOrEmpty(mTaskInfo.TaskNo) &&mTaskInfo.DevTaskStatus != DevTaskStatus.Done && mTaskInfo.Lift.CurModel.RealCode == hoistDevRealCode)
        {
            mStackerFork.StopWork();
            stackerForkStatus = StackerForkStatus.收叉;
            // ReactiveProperty does not notify when the state is already 空闲, so the reset is
            // called directly in that case.
            if (MoveStatus.Value == StackerStatus.空闲)
            {
                DoResetStackerStatus();
            }
            else
            {
                MoveStatus.Value = StackerStatus.空闲;
            }

            // With mTargetColumn at -2 after the reset, this makes the column match its target, so
            // point mode does not move the body.
            mColumn = -2;
            
            // The hoister code is the second '-'-separated segment of RealCode, so "X-7" gives
            // "7". That hoister's queued work for this carrier is cleared.
            string realDevCode = CurModel.RealCode.Split('-')[1];
            var devModel = _warehouseDevModels.GetDevByRealCode(realDevCode);
            if (devModel != null)
            {
                devModel.Obj.GetComponent<ZMCarHoister>().ClearTasks(this);
            }

            isWaitHoist = false;
        }
      
    }

    /// <summary>
    /// Returns to point mode, clears the targets, and returns any pallet to the pool. If a task
    /// exists, it reports the task to the task center and zeroes the speed. Unlike Reset, it keeps
    /// mTaskInfo and leaves IsDoingTask untouched.
    /// </summary>
    private void DoResetStackerStatus()
    {
        stackerWorkType = StackerWorkMode.PointMove;

        mTargetColumn = -2;
        mTargetFloor = -2;

        if (CurPallet)
        {
            PoolsManager.Instance.PushObj(CurPallet.transform);
            CurPallet = null;
        }


        if (mTaskInfo == null)
            return;
        _taskCenterSystem?.FinishDevTaskInfo(mTaskInfo);
        mSpeed = 0;
    }


    /// <summary>
    /// 重置状态
    /// </summary>
    public void Reset()
    {
        stackerWorkType = StackerWorkMode.PointMove;

        mTargetColumn = -2;
        mTargetFloor = -2;

        if (CurPallet)
        {
            PoolsManager.Instance.PushObj(CurPallet.transform);
            CurPallet = null;
        }

        mTaskInfo = null;
        CurModel.DynamicModel.IsDoingTask = false;
        mSpeed = 0;
    }



    /// <summary>
    /// Counts as busy when either the model flag is set or the current task is Doing.
    /// </summary>
    public bool IsDoingTask()
    {
        return CurModel.DynamicModel.IsDoingTask || mTaskInfo?.DevTaskStatus == DevTaskStatus.Doing;
    }


    /// <summary>
    /// Verifies that the mover has stayed on its line. For the column check, the body is compared
    /// with mStackerCurPos on the two axes perpendicular to ColumnDir. For the floor check, the
    /// cargo unit is compared with mCargoUnitCurPos against FloorDir. Both directions are read from
    /// GetGoodNode, even during the move to the put point.
    /// </summary>
    private bool CheckColumnAndFloorPos(bool isColumn = true)
    {
        var from = transform;
        var to = mStackerCurPos;
        var dir = mTaskInfo.GetGoodNode.CurColunmAndFloor.ColumnDir;
        if (!isColumn)
        {
            from = CargoUnit;
            to = mCargoUnitCurPos;
            dir = mTaskInfo.GetGoodNode.CurColunmAndFloor.FloorDir;
        }
       
        bool isError = false;
        switch (dir)
        {
            case StackerColumnAndFloorMoveConfig.MoveDir.X:
                // Tolerance is 0.01. For example, if ColumnDir is X and the body's z is 1.00
                // against a target z of 1.02, the 0.02 difference resets the carrier and returns
                // false.
                if (Mathf.Abs(from.localPosition.z - to.z) > 0.01f ||
                    Mathf.Abs(from.localPosition.y - to.y) > 0.01f)
                {
                    isError = true;
                    DoResetStackerStatus();
                }

                break;
            case StackerColumnAndFloorMoveConfig.MoveDir.Y:
                if (Mathf.Abs(from.localPosition.z - to.z) > 0.01f ||
                    Mathf.Abs(from.localPosition.x - to.x) > 0.01f)
                {
                    isError = true;
                    DoResetStackerStatus();
                }

                break;
            case StackerColumnAndFloorMoveConfig.MoveDir.Z:
                if (Mathf.Abs(from.localPosition.x - to.x) > 0.01f ||
                    Mathf.Abs(from.localPosition.y - to.y) > 0.01f)
                {
                    isError = true;
                    DoResetStackerStatus();
                }

                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        if (isError)
        {
            Debug.LogError("子母车" + gameObject.name + "执行任务失败,任务坐标点偏离");
        }


        return !isError;
    }


    /// <summary>
    /// Adds mAcceleration once per call. With a task, the result is capped at
    /// GetGoodNode.SpeedVec.x, otherwise at 10. With the default 0.1 and a cap of 1.5, a body
    /// starting at 0 needs about 15 frames to reach full speed.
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

        vt = v0 + mAcceleration;
        if (vt > 10f)
        {
            vt = 10f;
        }

        return vt;
    }


    /// <summary>
    /// If the current floor differs from the take layer, the hoister is given this carrier with its
    /// source and target floors. Otherwise the task simply advances.
    /// </summary>
    private void ChangeLayer()
    {
        if (GetFloor() != mTaskInfo.GetGoodNode.CurLayer)
        {
            Debug.Log($"换层：{CurModel.RealCode},当前层{GetFloor()}，目标层：{mTaskInfo.GetGoodNode.CurLayer}");
            string realDevCode = CurModel.RealCode.Split('-')[1];
            var devModel = _warehouseDevModels.GetDevByRealCode(realDevCode);
            if (devModel != null)
            {
                devModel.Obj.GetComponent<ZMCarHoister>().AddData(this, GetFloor(),
                    mTaskInfo.GetGoodNode.CurLayer);
            }
        }
        else
        {
            GoNextStep(1);
        }
    }
    
    
    public int GetFloor() => mFloor;

    /// <summary>
    /// Overwrites the floor index and advances the state machine one step.
    /// </summary>
    public void SetFloor(int floor)
    {
        mFloor = floor;
        GoNextStep(1);
    }

    /// <summary>
    /// True only after initialisation and while the state is 换层.
    /// </summary>
    public bool GetCanOnCar() => IsInit && MoveStatus.Value ==  StackerStatus.换层;
    /// <summary>
    /// Supplies UIArch.Interface as this controller's architecture.
    /// </summary>
    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }

    /// <summary>
    /// Set by PutPallet for outbound goods and cleared by StopTask.
    /// </summary>
    public bool isWaitHoist = false;
}
