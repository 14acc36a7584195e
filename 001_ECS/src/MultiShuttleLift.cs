/*
 * Moves a lift platform between levels and carries shuttle cars on and off it. Car transfer
 * requests in liftTaskList are polled once a second, and AddTask turns each one into queued
 * instructions through SetMove. Update takes one instruction at a time into curInstruct and sets
 * MoveStatus, whose subscriber records the target level or the car to load. LateUpdate then steps
 * the platform or the car each frame until the state returns to 静止, which clears curInstruct and
 * lets the next instruction in. OnInit has to run first, because it builds the level heights and
 * supplies the device registry that car lookups use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ECS;
using SyvoZo;
using TMPro;
using UniRx;
using UnityEngine;
using Random = UnityEngine.Random;

public class MultiShuttleLift : MonoBehaviour, IController
{
    /// <summary>
    /// This lift's device record. Its RealCode picks out the lift's cars, and its
    /// DynamicModel.IsDoingTask is the lock that lets only one lift task start at a time.
    /// </summary>
    public DevModel CurModel;

    [Serializable]
    class StackerBridgeStatusReactiveProperty : ReactiveProperty<State>
    {
        public StackerBridgeStatusReactiveProperty()
        {
        }

        public StackerBridgeStatusReactiveProperty(State initialValue) : base(initialValue)
        {
        }
    }

    /// <summary>
    /// Current lift state. Changes go through SetValueAndForceNotify so the subscriber in Awake
    /// runs even when the same state is set again.
    /// </summary>
    [SerializeField] private StackerBridgeStatusReactiveProperty MoveStatus = new StackerBridgeStatusReactiveProperty(State.静止);
    /// <summary>
    /// Rebuilt on every access: the cars of CarType whose RealCode, split on '-', has this lift's
    /// RealCode as its second part, so every car code needs at least one dash. Example: a car coded
    /// "C-L2-0" belongs to the lift coded "L2".
    /// </summary>
    private List<DevModel> stackerModels => _warehouseDevModels.GetDevsByName(CarType).Where(model => model.RealCode.Split('-')[1] == CurModel.RealCode).ToList();

    private List<MultiShuttle> stackers => stackerModels.Select(s => s.Obj.GetComponent<MultiShuttle>()).ToList();

    /// <summary>
    /// The car being loaded or riding the platform. It is set on entering 取货中 and released after
    /// unloading or by ClearTasks.
    /// </summary>
    [SerializeField] private MultiShuttle curStacker;
    /// <summary>
    /// Level index the platform stands at. It changes only when a move arrives or in Init.
    /// </summary>
    [SerializeField] private int curTunnel;
    /// <summary>
    /// Level of the move in progress, and also the floor handed to the car when it is unloaded.
    /// </summary>
    [SerializeField] private int targetTunnel;
    [SerializeField] private bool needMoveCar;
    /// <summary>
    /// Pending instructions in arrival order; Update takes them from the front.
    /// </summary>
    [SerializeField] private List<MultiShuttleInstruct> instructs = new List<MultiShuttleInstruct>();
    /// <summary>
    /// Instruction being carried out; null means Update may start the next one.
    /// </summary>
    private MultiShuttleInstruct curInstruct;
    /// <summary>
    /// Parent the car is returned to after unloading.
    /// </summary>
    [SerializeField] private Transform StackerParent;
    /// <summary>
    /// Stores the systems, the lift record and the car type, builds the level heights, then marks
    /// the lift initialised so later SetMove calls queue instead of jumping. cargoUnit must already
    /// be found, which Awake does through LoadConfig.
    /// </summary>
    public void OnInit(DevModel devModel, List<float> goodsLevelPosList,
        Transform parentTrans,
        MultiShuttleWarehouseSystem multiShuttleWarehouseSystem,
        MultiShuttleTaskCenterSystem taskCenterSystem,
        WarehouseDevModels warehouseDevModels,
        string carType)
    {
        _multiShuttleWarehouseSystem = multiShuttleWarehouseSystem;
        _taskCenterSystem = taskCenterSystem;
        _warehouseDevModels = warehouseDevModels;
        CurModel = devModel;
        StackerParent = parentTrans;
        CarType = carType;
        SetFloorPos(goodsLevelPosList.ToArray());
        isInit = true;
    }

    [SerializeField] private Transform cargoUnit;
    /// <summary>
    /// Car transfer requests. The one-second poll in Awake starts them and trims finished ones once
    /// there are more than 30.
    /// </summary>
    [SerializeField] private List<CarLiftTask> liftTaskList = new List<CarLiftTask>();
    [NoModify]
    [SerializeField] private State mState;

    private enum State
    {
        静止,
        移动,
        取货中,
        放货中
    }

     /// <summary>
     /// While false, SetMove places the platform directly at the requested level instead of
     /// queuing.
     /// </summary>
     public bool isInit;

    /// <summary>
    /// Builds one waypoint per level. x and z come from the platform's current local position, and
    /// y is the world height converted into this lift's local space, so only height differs between
    /// levels. Example: with the lift at world y 1, unrotated and unscaled, a level at world y 4
    /// gets local y 3. posArray needs at least one entry, since the platform is then placed at
    /// level 0.
    /// </summary>
    public void SetFloorPos(float[] posArray)
    {
        mFloorPosArray = new WayPoint[posArray.Length];
        int index = 0;
        foreach (var posY in posArray)
        {
            WayPoint wayPoint = new WayPoint
            {
                x = cargoUnit.localPosition.x,
                y = transform.InverseTransformPoint(new Vector3(0, posY, 0)).y,
                z = cargoUnit.localPosition.z
            };
            mFloorPosArray[index] = wayPoint;
            index++;
        }

        cargoUnit.localPosition = mFloorPosArray.First().GetPosition();
    }

    /// <summary>
    /// Adds one instruction to the queue. An instruction equal in level and load to the last queued
    /// one is dropped. One whose hasCar differs from the last queued one gets allowCanMoveCar,
    /// which Update reads as a load or unload step. Example: AddTask queues (start, empty) then
    /// (start, car); the second differs in load, so it becomes a load at the start level. With an
    /// empty queue the flag is not set, since there is nothing to compare with.
    /// </summary>
    public void SetMove(MultiShuttleInstruct instruct)
    {
        // The tunnel is clamped to a valid level index of mFloorPosArray.
        instruct.curTunnel = Mathf.Clamp(instruct.curTunnel, 0, mFloorPosArray.Length - 1);
        if (isInit)
        {
            if (instructs.Count > 0)
            {
                var lastInstruct = instructs.Last();
                if (MultiShuttleInstruct.isSame(lastInstruct, instruct))
                {
                    //若任务类型一致 相邻去重
                    return;
                }

                if (lastInstruct.hasCar != instruct.hasCar)
                {
                    instruct.allowCanMoveCar = true;
                }
            }

            instructs.Add(instruct);
        }
        else
        {
            // Before initialisation the instruction only positions the platform and is not queued.
            Init(instruct);
        }
    }

    /// <summary>
    /// Jumps the platform to the level with no animation and no state change.
    /// </summary>
    private void Init(MultiShuttleInstruct instruct)
    {
        cargoUnit.localPosition = GetTargetPos(instruct.curTunnel);
        curTunnel = instruct.curTunnel;
        isInit = true;
    }

    /// <summary>
    /// Speed ramp shared by moving, loading and unloading. Each phase starts it from 0 and resets
    /// it when it finishes.
    /// </summary>
    private float mSpeed;

    /// <summary>
    /// Local platform position for each level index used by instructions.
    /// </summary>
    [SerializeField] private WayPoint[] mFloorPosArray;

    /// <summary>
    /// LoadConfig runs first so cargoUnit exists before OnInit calls SetFloorPos. The subscriber
    /// turns each state change into setup: 静止 clears curInstruct so Update can take the next
    /// instruction, and 移动 copies the target level. 取货中 picks the car to load, or drops the
    /// instruction by clearing curInstruct if a car is already held.
    /// </summary>
    protected void Awake()
    {
        LoadConfig();
        MoveStatus.Subscribe(status =>
        {
            mState = status;
            switch (status)
            {
                case State.静止:
                    curInstruct = null;
                    break;
                case State.移动:
                    targetTunnel = curInstruct.curTunnel;
                    break;
                case State.取货中:
                    mSpeed = 0;
                    if (!ReferenceEquals(curStacker, null))
                    {
                        curInstruct = null;
                        break;
                    }
                    // The car is matched by GameObject name among this lift's cars.
                    curStacker = stackers.FirstOrDefault(s => s.name == curInstruct.curHzCsc.name);
                    break;
                case State.放货中:
                    mSpeed = 0;
                    break;
            }
        });
        // Once a second, starts waiting lift tasks one at a time. The first task started sets
        // IsDoingTask, so the rest of the pass is skipped, unless AddTask releases the lock again
        // by failing or by putting the task back to Waiting.
        Observable.Interval(TimeSpan.FromSeconds(1))
            .Subscribe(_ =>
            {
                if (liftTaskList.Count > 30)
                {
                    // Removes at most one finished task per tick.
                    var endTask = liftTaskList.FirstOrDefault(t => t.DevTaskStatus == DevTaskStatus.Done);
                    if (endTask != null)
                        liftTaskList.Remove(endTask);
                }

                foreach (var task in liftTaskList.Where(t => t.DevTaskStatus != DevTaskStatus.Done))
                {
                    if (CurModel.DynamicModel.IsDoingTask)
                    {
                        continue;
                    }

                    if (task.DevTaskStatus == DevTaskStatus.Doing)
                    {
                        continue;
                    }

                    // Marked before AddTask so AddTask can still downgrade the task to Done or
                    // Waiting.
                    task.DevTaskStatus = DevTaskStatus.Doing;
                    CurModel.DynamicModel.IsDoingTask = true;
                    AddTask(task);
                }
            })
            .AddTo(_disposable);
    }

    [SerializeField] private CarLiftTask curLiftTask;

    /// <summary>
    /// Turns a lift task into instructions. If the car's record or its MultiShuttle component is
    /// missing, it sends the empty platform to the start level and closes the task. If the car can
    /// board, it queues four steps: empty then loaded at the start level (a load), and loaded then
    /// empty at the end level (a move, then an unload). The isAddStart and isAddEnd flags keep a
    /// repeated call from queuing them twice.
    /// </summary>
    private void AddTask(CarLiftTask task)
    {
        Debug.Log("多穿车提升机" + CurModel.RealCode + "运载多穿车" + task.carName);
        DevModel multiShuttleModel = _warehouseDevModels.GetDevByRealCode(task.carName);
        if (multiShuttleModel == null)
        {
            SetMove(new MultiShuttleInstruct(task.startLevel, 0));
            task.DevTaskStatus = DevTaskStatus.Done;
            CurModel.DynamicModel.IsDoingTask = false;
            return;
        }

        if (!multiShuttleModel.Obj.activeSelf)
        {
            // A hidden car is shown before it is carried.
            multiShuttleModel.Obj.Show();
        }

        MultiShuttle multiShuttle = multiShuttleModel.Obj.GetComponent<MultiShuttle>();
        if (!multiShuttle)
        {
            SetMove(new MultiShuttleInstruct(task.startLevel, 0));
            task.DevTaskStatus = DevTaskStatus.Done;
            CurModel.DynamicModel.IsDoingTask = false;
            return;
        }

        if (multiShuttle.GetCanOnCar())
        {
            curLiftTask = task;
            if (!task.isAddStart)
            {
                task.isAddStart = true;
                SetMove(new MultiShuttleInstruct(task.startLevel, 0, multiShuttle));
                SetMove(new MultiShuttleInstruct(task.startLevel, 1, multiShuttle));
                // Stays set until RemoveStacker finishes unloading this car.
                multiShuttle.isMoveToBridge = true;
            }

            if (task.isAddStart
                && !task.isAddEnd)
            {
                task.isAddEnd = true;
                SetMove(new MultiShuttleInstruct(task.endLevel, 1, multiShuttle));
                SetMove(new MultiShuttleInstruct(task.endLevel, 0, multiShuttle));
            }
        }
        else
        {
            //机会等待
            task.DevTaskStatus = DevTaskStatus.Waiting;
            CurModel.DynamicModel.IsDoingTask = false;
        }
    }

    /// <summary>
    /// Queues a transfer for a car unless that car already has an unfinished task here; in that
    /// case the request is ignored.
    /// </summary>
    public void AddData(MultiShuttle car, int startLevel, int endLevel)
    {
        if (liftTaskList.Find(task => task.carName == car.CurModel.RealCode && task.DevTaskStatus != DevTaskStatus.Done) == null)
        {
            liftTaskList.Add(new CarLiftTask
            {
                carName = car.CurModel.RealCode,
                startLevel = startLevel,
                endLevel = endLevel
            });
        }
    }

    /// <summary>
    /// Finds the platform transform by its child name 载货台.
    /// </summary>
    private void LoadConfig()
    {
        cargoUnit = transform.FindComponent_BFS<Transform>("载货台");
    }
    
    /// <summary>
    /// When idle, takes the next instruction and picks a state. Moving comes first: an instruction
    /// at another level only moves, so load and unload steps rely on an earlier instruction having
    /// brought the platform to their level, as AddTask's pairs do. At the same level, a flagged
    /// instruction loads (hasCar) or unloads (no car). Anything else goes to 静止, which clears
    /// curInstruct so the next instruction is taken on the following frame. Example: platform at
    /// level 2 and instruction (2, car, flagged) gives 取货中.
    /// </summary>
    private void Update()
    {
        if (curInstruct == null && instructs.Count > 0)
        {
            curInstruct = instructs.First();
            instructs.Remove(curInstruct);
            if (curTunnel != curInstruct.curTunnel)
            {
                //需要移动
                MoveStatus.SetValueAndForceNotify(State.移动);
            }
            else if (!curInstruct.hasCar && curInstruct.allowCanMoveCar)
            {
                MoveStatus.SetValueAndForceNotify(State.放货中);
            }
            else if (curInstruct.hasCar && curInstruct.allowCanMoveCar)
            {
                MoveStatus.SetValueAndForceNotify(State.取货中);
            }
            else
            {
                MoveStatus.SetValueAndForceNotify(State.静止);
            }
        }

        //输登任务
        if (Input.GetKeyDown(KeyCode.G))
        {
            //随机取一层的穿梭车上下料到另一层
            MultiShuttle car = stackers[Random.Range(0, stackers.Count)];
            // Levels that already hold a car are excluded as destinations, so at least one level
            // has to be free for the retry loop below to end.
            var levels = stackers.Select(s => s.GetFloor()).ToList();
            var newLevel = Random.Range(0, mFloorPosArray.Length);
            while (levels.Contains(newLevel))
            {
                newLevel = Random.Range(0, mFloorPosArray.Length);
            }

            // Same one-open-task-per-car rule as AddData.
            if (liftTaskList.Find(task => task.carName == car.CurModel.RealCode && task.DevTaskStatus != DevTaskStatus.Done) == null)
            {
                liftTaskList.Add(new CarLiftTask
                {
                    carName = car.CurModel.RealCode,
                    startLevel = car.GetFloor(),
                    endLevel = newLevel
                });
            }
        }
    }

    /// <summary>
    /// Runs after Update, so a state chosen this frame is acted on in the same frame. It then keeps
    /// the current lift task in step. A task whose car record or component is gone is closed. An
    /// isWaitForAddEnd task with a nonzero end level gets its end pair queued. Every earlier task
    /// in liftTaskList that is not Waiting is marked Done. Example: the list [A Doing, B Waiting, C
    /// current] leaves A Done and B Waiting.
    /// </summary>
    protected void LateUpdate()
    {
        StatusDoing(MoveStatus.Value);
        if (curLiftTask != null
            && !string.IsNullOrEmpty(curLiftTask.carName)
            && curLiftTask.DevTaskStatus != DevTaskStatus.Done)
        {
            var multiShuttleModel = _warehouseDevModels.GetDevByRealCode(curLiftTask.carName);
            if (multiShuttleModel == null)
            {
                curLiftTask.DevTaskStatus = DevTaskStatus.Done;
                return;
            }

            var stacker = multiShuttleModel.Obj.GetComponent<MultiShuttle>();
            if (!stacker)
            {
                curLiftTask.DevTaskStatus = DevTaskStatus.Done;
                return;
            }

            if (curLiftTask.DevTaskStatus == DevTaskStatus.Doing && curLiftTask.isWaitForAddEnd && curLiftTask.endLevel != 0)
            {
                curLiftTask.isAddEnd = true;
                curLiftTask.isWaitForAddEnd = false;
                SetMove(new MultiShuttleInstruct(curLiftTask.endLevel, 1, stacker));
                SetMove(new MultiShuttleInstruct(curLiftTask.endLevel, 0, stacker));
            }

            //清理当前提升机上的该任务
            for (var index = 0; index < liftTaskList.IndexOf(curLiftTask); index++)
            {
                if (liftTaskList[index].DevTaskStatus == DevTaskStatus.Waiting) continue;
                liftTaskList[index].DevTaskStatus = DevTaskStatus.Done;
            }
        }
    }

    /// <summary>
    /// Per-frame work for the current state; 静止 does nothing.
    /// </summary>
    private void StatusDoing(State state)
    {
        switch (state)
        {
            case State.移动:
                MoveBridge();
                break;
            case State.取货中:
                MoveStacker();
                break;
            case State.放货中:
                RemoveStacker();
                break;
            case State.静止:
                break;
        }
    }

    /// <summary>
    /// Raises speed by 0.02 per frame, to at most 2.5 units per second, and moves the platform
    /// toward the target level. Within 0.01 it records arrival without snapping the position. The
    /// next frame sees curTunnel equal to targetTunnel and goes to 静止. Example: from rest the speed
    /// is 0.2 after 10 frames, so acceleration depends on frame rate.
    /// </summary>
    private void MoveBridge()
    {
        if (curTunnel != targetTunnel)
        {
            //未到达目标位置
            Vector3 targetPos = GetTargetPos(targetTunnel);
            mSpeed = GetSpeed(mSpeed, 0.02f);
            if (Vector3.Distance(cargoUnit.localPosition, targetPos) > 0.01f)
            {
                cargoUnit.localPosition = Vector3.MoveTowards(cargoUnit.localPosition, targetPos, mSpeed * Time.deltaTime);
            }
            else
            {
                curTunnel = targetTunnel;
            }
        }
        else
        {
            MoveStatus.SetValueAndForceNotify(State.静止);
            mSpeed = 0;
        }
    }

    /// <summary>
    /// Loads the car. On the first frame it reparents the car to the platform, so the car rides
    /// later moves, and records its world position in mResetPos for ClearTasks. It then slides the
    /// car to local (0, 0.08, 0) and goes to 静止 within 0.01. While GetCanOnCar is false nothing
    /// happens and the state stays.
    /// </summary>
    private void MoveStacker()
    {
        if (curStacker != null && curStacker.GetCanOnCar())
        {
            if (curStacker.transform.parent != cargoUnit)
            {
                curStacker.transform.SetParent(cargoUnit);
                mResetPos = curStacker.transform.position;
            }

            Vector3 targetPos = new Vector3(0, 0.08f, 0);
            mSpeed = GetSpeed(mSpeed, 0.02f);
            if (Vector3.Distance(curStacker.transform.localPosition, targetPos) > 0.01f)
            {
                curStacker.transform.localPosition = Vector3.MoveTowards(curStacker.transform.localPosition, targetPos, (mSpeed) * Time.deltaTime);
            }
            else
            {
                //移动到目标位置，change状态
                MoveStatus.SetValueAndForceNotify(State.静止);
                mSpeed = 0;
            }
        }
    }

    /// <summary>
    /// Unloads the car. It slides the car to local z 2 off the platform, then returns it to
    /// StackerParent, gives it the last target level as its floor, clears curStacker, closes the
    /// lift task and releases IsDoingTask. It acts only while the car is still a child of the
    /// platform.
    /// </summary>
    private void RemoveStacker()
    {
        if (curStacker != null)
        {
            var curStackerTransform = curStacker.transform;
            if (curStackerTransform.parent == cargoUnit)
            {
                Vector3 targetPos = new Vector3(0, 0.08f, 2);
                mSpeed = GetSpeed(mSpeed, 0.02f);
                if (Vector3.Distance(curStackerTransform.localPosition, targetPos) > 0.01f)
                {
                    curStackerTransform.localPosition = Vector3.MoveTowards(curStackerTransform.localPosition, targetPos, mSpeed * Time.deltaTime);
                }
                else
                {
                    MoveStatus.SetValueAndForceNotify(State.静止);
                    curStacker.isMoveToBridge = false;
                    curStackerTransform.parent = StackerParent;
                    curStacker.SetFloor(targetTunnel);
                    curStacker = null;
                    if (curLiftTask != null)
                    {
                        curLiftTask.DevTaskStatus = DevTaskStatus.Done;
                    }

                    CurModel.DynamicModel.IsDoingTask = false;
                    mSpeed = 0;
                }
            }
        }
    }

    /// <summary>
    /// Only the height changes. tunnelNum must index mFloorPosArray, which SetMove's clamp ensures
    /// for queued instructions.
    /// </summary>
    private Vector3 GetTargetPos(int tunnelNum)
    {
        Vector3 cargoPosition = cargoUnit.localPosition;
        return new Vector3(cargoPosition.x, mFloorPosArray[tunnelNum].y, cargoPosition.z);
    }

    /// <summary>
    /// Adds t to the speed and caps it at 2.5. Example: 2.49 + 0.02 gives 2.5.
    /// </summary>
    private float GetSpeed(float v0, float t)
    {
        float newSpeed = v0 + t;
        if (newSpeed > 2.5f)
        {
            newSpeed = 2.5f;
        }

        return newSpeed;
    }

    public MultiShuttleWarehouseSystem _multiShuttleWarehouseSystem;
    public MultiShuttleTaskCenterSystem _taskCenterSystem;

    public WarehouseDevModels _warehouseDevModels;

    /// <summary>
    /// Acts only when the given car is the one held. It then drops every lift task and queued
    /// instruction, not just this car's, and forces 静止, which also clears curInstruct. It moves the
    /// car under the warehouse car root and puts it back where it was before loading, if that
    /// position was recorded.
    /// </summary>
    public void ClearTasks(MultiShuttle car)
    {
        if (curStacker == car)
        {
            liftTaskList.Clear();
            curLiftTask = null;
            instructs.Clear();
            MoveStatus.SetValueAndForceNotify(State.静止);
            curStacker.transform.SetParent(_multiShuttleWarehouseSystem._carsRoot);
            // Vector3.zero marks that no position was recorded.
            if (mResetPos != Vector3.zero)
            {
                curStacker.transform.position = mResetPos;
            }
            mResetPos = Vector3.zero;
            CurModel.DynamicModel.IsDoingTask = false;
            curStacker = null;
            
        }
    }

    /// <summary>
    /// World position of the car just before it was reparented for loading.
    /// </summary>
    public Vector3 mResetPos;

    /// <summary>
    /// Car device type used to find this lift's cars.
    /// </summary>
    public string CarType;
    /// <summary>
    /// Holds the one-second task poll subscription.
    /// </summary>
    private readonly CompositeDisposable _disposable = new CompositeDisposable();

    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }
}
