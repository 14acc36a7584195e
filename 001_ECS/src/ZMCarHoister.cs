/*
 * Moves a lift's cargo unit between floors and carries ZMCar cars on and off it. Cars are queued
 * as CarLiftTask entries by AddData, and a one-second timer starts a pending task while the device
 * is not busy. AddTask turns each task into four Instruct steps: reach the start floor empty,
 * load, reach the end floor loaded, unload. Update takes the queued steps one at a time and sets
 * MoveStatus, and its subscriber prepares fields for the new state. LateUpdate then runs that
 * state's per-frame motion until it forces State.静止, which frees curInstruct for the next step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using SyvoZo;
using Random = UnityEngine.Random;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class ZMCarHoister : MonoBehaviour, IController 
{
    public DevModel CurModel;
    [SerializeField] private ZMCar curStacker;
    [SerializeField] private int curTunnel;
    /// <summary>
    /// Floor index the cargo unit is heading to. It is set from curInstruct when State.移动 begins,
    /// and it is also the floor given to a car when it is unloaded.
    /// </summary>
    [SerializeField] private int targetTunnel;
    [SerializeField] private bool needMoveCar;
    [SerializeField] private Transform StackerParent;
    private Instruct curInstruct;
    [SerializeField] private Transform cargoUnit;

    [NoModifyAttribute] [SerializeField]
    private State mState;

    public bool isInit;
    /// <summary>
    /// Task whose steps AddTask last queued; LateUpdate checks it every frame and ClearTasks resets
    /// it.
    /// </summary>
    [SerializeField] private CarLiftTask curLiftTask;
    /// <summary>
    /// Motion speed in units per second. GetSpeed ramps it up, and it is zeroed whenever a motion
    /// ends or a load or unload state begins.
    /// </summary>
    private float mSpeed;

    /// <summary>
    /// One local cargo-unit position per floor, indexed by floor number and built by SetFloorPos.
    /// </summary>
    [SerializeField] private WayPoint[] mFloorPosArray;
    [SerializeField] private StackerBridgeStatusReactiveProperty MoveStatus = new StackerBridgeStatusReactiveProperty(State.静止);
    /// <summary>
    /// Pending steps in FIFO order; Update removes the head only while curInstruct is null.
    /// </summary>
    [SerializeField] private List<Instruct> instructs = new List<Instruct>(100);
    [SerializeField] private List<CarLiftTask> liftTaskList = new List<CarLiftTask>(100);

    public GALDEREXSystem _galderexSystem;
    public TaskCenterSystem _taskCenterSystem;
    public WarehouseDevModels _warehouseDevModels;
    public string CarType;

    /// <summary>
    /// Recomputed on every access: devices of CarType whose RealCode, split on '-', has this lift's
    /// RealCode as its second field, so each such code must contain a dash.
    /// </summary>
    private List<DevModel> stackerModels => _warehouseDevModels.GetDevsByName(CarType)
        .Where(model => model.RealCode.Split('-')[1] == CurModel.RealCode).ToList();
    
    private List<ZMCar> stackers => stackerModels.Select(s => s.Obj.GetComponent<ZMCar>()).ToList();
    
    public Vector3 mResetPos;

    public void OnInit(DevModel devModel, List<float> goodsLevelPosList,Transform parentTrans, GALDEREXSystem galderexSystem,
        TaskCenterSystem taskCenterSystem, WarehouseDevModels warehouseDevModels,string carType)
    {
        _galderexSystem = galderexSystem;
        _taskCenterSystem = taskCenterSystem;
        _warehouseDevModels = warehouseDevModels;
        CurModel = devModel;
        StackerParent = parentTrans;
        CarType = carType;
        
        SetFloorPos(goodsLevelPosList.ToArray());
        isInit = true;
    }

    /// <summary>
    /// Converts each floor's world height into the lift's local space, lowers it by 0.07 and keeps
    /// the cargo unit's own x and z, then parks the unit at floor 0. posArray must be non-empty,
    /// and cargoUnit must already have been found in Awake.
    /// </summary>
    public void SetFloorPos(float[] posArray)
    {
        mFloorPosArray = new WayPoint[posArray.Length];
        int index = 0;
        foreach (float floorPos in posArray)
        {
            WayPoint posData = new WayPoint()
            {
                x = cargoUnit.localPosition.x,
                y = transform.InverseTransformPoint(new Vector3(0, floorPos, 0)).y - 0.07f,
                z = cargoUnit.localPosition.z,
            };
            mFloorPosArray[index] = posData;
            index++;
        }

        cargoUnit.localPosition = mFloorPosArray.First().GetPosition();
    }

    public void SetMove(Instruct instruct)
    {
        // Out-of-range floors are clamped to the table, so GetTargetPos stays inside it: with 5
        // floors, 7 becomes 4 and -1 becomes 0.
        instruct.curTunnel = Mathf.Clamp(instruct.curTunnel, 0, mFloorPosArray.Length - 1);
        if (isInit)
        {
            if (instructs.Count > 0)
            {
                var lastInstruct = instructs.Last();
                // Only the last queued step is compared, on floor and hasCar alone, so a repeat of
                // it is dropped.
                if (Instruct.isSame(lastInstruct, instruct))
                {
                    return;
                }

                // A change of hasCar marks a load or unload step: of AddTask's four steps, the
                // second and fourth get allowCanMoveCar and the third does not.
                if (lastInstruct.hasCar != instruct.hasCar)
                {
                    instruct.allowCanMoveCar = true;
                }
            }

            instructs.Add(instruct);
        }
        else
        {
            // Before OnInit the lift only snaps to the floor without queueing; OnInit sets isInit,
            // so this branch is not taken after it.
            Init(instruct);
        }
    }

    private void Init(Instruct instruct)
    {
        cargoUnit.localPosition = GetTargetPos(instruct.curTunnel);
        curTunnel = instruct.curTunnel;
        isInit = true;
    }

    protected void Awake()
    {
        LoadConfig();
        // UniRx replays the current value on Subscribe, so this handler also runs once with
        // State.静止 at startup.
        MoveStatus.Subscribe(status =>
        {
            mState = status;
            switch (status)
            {
                case State.静止:
                    // Releasing curInstruct here is what lets Update dequeue the next step.
                    curInstruct = null;
                    break;
                case State.移动:
                    targetTunnel = curInstruct.curTunnel;
                    break;
                case State.取货中:
                    mSpeed = 0;
                    // The car to load is found among this lift's cars by the GameObject name of
                    // the instruction's car. If a car is already held, the instruction is released
                    // at once instead.
                    if (curStacker is null)
                    {
                        curStacker = stackers.FirstOrDefault(s => s.name == curInstruct.curHzCsc.name);
                        break;
                    }

                    curInstruct = null;
                    break;
                case State.放货中:
                    mSpeed = 0;
                    break;
                default: break;
            }
        });
        
        
        // A task that AddTask sets back to Waiting clears IsDoingTask, so a later task can still
        // start in the same tick.
        Observable.Interval(TimeSpan.FromSeconds(1))
            .Subscribe(_ =>
            {
                // Above 30 entries, at most one Done task is pruned per second.
                if (liftTaskList.Count > 30)
                {
                    CarLiftTask doneTask = liftTaskList.FirstOrDefault(t => t.DevTaskStatus == DevTaskStatus.Done);
                    if (doneTask != null) liftTaskList.Remove(doneTask);
                }

                foreach (var carLiftTask in liftTaskList.Where(t =>
                             t.DevTaskStatus != DevTaskStatus.Done))
                {
                    // Once one task has set IsDoingTask, the rest of this tick's tasks are
                    // skipped, and a task that is already Doing is never restarted.
                    if (CurModel.DynamicModel.IsDoingTask) continue;

                    if (carLiftTask.DevTaskStatus != DevTaskStatus.Doing)
                    {
                        carLiftTask.DevTaskStatus = DevTaskStatus.Doing;
                        CurModel.DynamicModel.IsDoingTask = true;
                        AddTask(carLiftTask);
                    }
                }
            }).AddTo(_disposable);
    }


    private readonly CompositeDisposable _disposable = new CompositeDisposable();

    /// <summary>
    /// Sends the lift to the start floor empty and ends the task when the car's device or its ZMCar
    /// is missing. Otherwise it queues only the legs not yet recorded in isAddStart and isAddEnd,
    /// so a retried task does not queue them twice.
    /// </summary>
    private void AddTask(CarLiftTask task)
    {
        Debug.Log("子母车提升机" + CurModel.RealCode + "运载子母车" + task.carName);
        var currentStacker = _warehouseDevModels.GetDevByRealCode(task.carName);
        if (currentStacker == null)
        {
            SetMove(new Instruct(task.startLevel, 0));
            task.DevTaskStatus = DevTaskStatus.Done;
            CurModel.DynamicModel.IsDoingTask = false;
            return;
        }

        if (!currentStacker.Obj.activeSelf)
            GameObjectExtends.Show(currentStacker.Obj);

        var StackerCsc = currentStacker.Obj.GetComponent<ZMCar>();
        if (!StackerCsc)
        {
            SetMove(new Instruct(task.startLevel, 0));
            task.DevTaskStatus = DevTaskStatus.Done;
            CurModel.DynamicModel.IsDoingTask = false;
            return;
        }

        if (StackerCsc.GetCanOnCar())
        {
            curLiftTask = task;
            if (!task.isAddStart)
            {
                task.isAddStart = true;
                // These two steps make Update reach the start floor and then, on that same floor,
                // switch to State.取货中.
                SetMove(new Instruct(task.startLevel, 0, StackerCsc));
                SetMove(new Instruct(task.startLevel, 1, StackerCsc));
                StackerCsc.isMoveToBridge = true;
            }

            if (task.isAddStart && !task.isAddEnd)
            {
                task.isAddEnd = true;
                // A loaded move to the end floor, followed by an empty step there that Update
                // turns into State.放货中.
                SetMove(new Instruct(task.endLevel, 1, StackerCsc));
                SetMove(new Instruct(task.endLevel, 0, StackerCsc));
            }
        }
        else
        {
            // A car that cannot board leaves the task Waiting and frees the lift. Only Doing and
            // Done tasks are skipped, so the timer retries this one the next second.
            task.DevTaskStatus = DevTaskStatus.Waiting;
            CurModel.DynamicModel.IsDoingTask = false;
        }
    }
    public void AddData(ZMCar car, int startLevel, int endLevel)
    {
        // Allows at most one unfinished task per car; a call for a car that already has a task not
        // marked Done is ignored.
        var exitTask  = liftTaskList.Find(task =>
            task.carName == car.CurModel.RealCode && task.DevTaskStatus != DevTaskStatus.Done);
        if (exitTask == null)
        {
            CarLiftTask task = new CarLiftTask()
            {
                carName = car.CurModel.RealCode,
                startLevel = startLevel,
                endLevel = endLevel
            };
            liftTaskList.Add(task);
        }
    }
    private void LoadConfig()
    {
        cargoUnit = transform.FindComponent_BFS<Transform>("载货台");
    }

    private void Update()
    {
        if (curInstruct == null && instructs.Count > 0)
        {
            curInstruct = instructs.First();
            instructs.Remove(curInstruct);
            // A different floor always means a move first, whatever the flags say; load and unload
            // are chosen only for a step on the current floor.
            if (curTunnel != curInstruct.curTunnel)
            {
                MoveStatus.SetValueAndForceNotify(State.移动);
            }
            else
            {
                if (!curInstruct.hasCar && curInstruct.allowCanMoveCar)
                {
                    MoveStatus.SetValueAndForceNotify(State.放货中);
                }
                else if (curInstruct.hasCar && curInstruct.allowCanMoveCar)
                {
                    MoveStatus.SetValueAndForceNotify(State.取货中);
                }
                else
                {
                    // SetValueAndForceNotify fires the subscriber even when the value is already
                    // State.静止, so curInstruct is cleared and the next step is taken on the next
                    // frame.
                    MoveStatus.SetValueAndForceNotify(State.静止);
                }
            }
        }


        //用于自测
        if (Input.GetKeyDown(KeyCode.G))
        {
            // Key G queues a task that moves a random car of this lift to a random floor that no
            // car's GetFloor currently reports.
            var car = stackers[Random.Range(0, stackers.Count)];
            var floorList = stackers.Select(s => s.GetFloor()).ToList();
            var end = Random.Range(0, mFloorPosArray.Length);
            while (floorList.Contains(end))
            {
                end = Random.Range(0, mFloorPosArray.Length);
            }

            var exitTask = liftTaskList.Find(task =>
                task.carName == car.CurModel.RealCode && task.DevTaskStatus != DevTaskStatus.Done);
            if (exitTask == null)
            {
                CarLiftTask task = new CarLiftTask()
                {
                    carName = car.CurModel.RealCode,
                    startLevel = car.GetFloor(),
                    endLevel = end
                };
                liftTaskList.Add(task);
            }
        }
    }

    protected void LateUpdate()
    {
        StatusDoing(MoveStatus.Value);

        // If the current task's car device or its ZMCar is gone, the task is marked Done and the
        // rest of this method is skipped.
        if (curLiftTask != null && !string.IsNullOrEmpty(curLiftTask.carName) &&
            curLiftTask.DevTaskStatus != DevTaskStatus.Done)
        {
            var currentStacker = _warehouseDevModels.GetDevByRealCode(curLiftTask.carName);
            if (currentStacker == null)
            {
                curLiftTask.DevTaskStatus = DevTaskStatus.Done;
                return;
            }

            var StackerCsc = currentStacker.Obj.GetComponent<ZMCar>();
            if (!StackerCsc)
            {
                curLiftTask.DevTaskStatus = DevTaskStatus.Done;
                return;
            }

            // A task flagged isWaitForAddEnd gets its end leg queued here instead of in AddTask;
            // an endLevel of 0 keeps it waiting.
            if (curLiftTask.DevTaskStatus == DevTaskStatus.Doing && curLiftTask.isWaitForAddEnd &&
                curLiftTask.endLevel != 0)
            {
                curLiftTask.isAddEnd = true;
                curLiftTask.isWaitForAddEnd = false;
                SetMove(new Instruct(curLiftTask.endLevel, 1, StackerCsc));
                SetMove(new Instruct(curLiftTask.endLevel, 0, StackerCsc));
            }

            // Every task queued before the current one, except one still waiting for its car, is
            // marked Done each frame, so older started tasks are never run after a later one starts.
            for (int i = 0; i < liftTaskList.IndexOf(curLiftTask); i++)
            {
                if (liftTaskList[i].DevTaskStatus != DevTaskStatus.Waiting)
                    liftTaskList[i].DevTaskStatus = DevTaskStatus.Done;
            }
        }
    }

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
    /// Speed grows by 0.02 per frame up to 2.5, so from rest it takes 125 frames to reach full
    /// speed. Within 0.01 of the target the floor is recorded, and the lift goes idle on the next
    /// frame.
    /// </summary>
    private void MoveBridge()
    {
        if (curTunnel != targetTunnel)
        {
            Vector3 point = GetTargetPos(targetTunnel);
            mSpeed = GetSpeed(mSpeed, 0.02f);
            if (Vector3.Distance(cargoUnit.localPosition, point) > 0.01f)
            {
                cargoUnit.localPosition =
                    Vector3.MoveTowards(cargoUnit.localPosition, point, mSpeed * Time.deltaTime);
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
    /// Parents the car to the cargo unit once and saves its world position in mResetPos for
    /// ClearTasks. It then slides the car to local (0, 0, 0.1), and reaching that point finishes
    /// the load step.
    /// </summary>
    private void MoveStacker()
    {
        if (curStacker != null)
        {
            if (curStacker.GetCanOnCar())
            {
                if (curStacker.transform.parent != cargoUnit)
                {
                    curStacker.transform.SetParent(cargoUnit);
                    mResetPos = curStacker.transform.position;
                }

                var point = new Vector3(0, 0, 0.1f);
                mSpeed = GetSpeed(mSpeed, 0.02f);
                if (Vector3.Distance(curStacker.transform.localPosition, point) > 0.01f)
                {
                    curStacker.transform.localPosition = Vector3.MoveTowards(curStacker.transform.localPosition,
                        point, mSpeed * Time.deltaTime);
                }
                else
                {
                    MoveStatus.SetValueAndForceNotify(State.静止);
                    mSpeed = 0;
                }
            }
            else
            {
                // A car that can no longer board (its task was stopped while the lift came for
                // it) is let go, and the lift task ends below.
                curStacker.isMoveToBridge = false;
                curStacker = null;
            }
        }

        // With no car to load (none found by name, or one let go above), the lift task ends as
        // RemoveStacker ends one: its queued instructions are dropped and the lift idles.
        if (curStacker == null)
        {
            instructs.Clear();
            if (curLiftTask != null)
            {
                curLiftTask.DevTaskStatus = DevTaskStatus.Done;
            }

            CurModel.DynamicModel.IsDoingTask = false;
            MoveStatus.SetValueAndForceNotify(State.静止);
        }
    }

    /// <summary>
    /// Slides the car out to local z 2.5, returns it to StackerParent, sets its floor to
    /// targetTunnel and ends the task. It acts only while the car is still parented to the cargo
    /// unit.
    /// </summary>
    private void RemoveStacker()
    {
        if (curStacker != null)
        {
            var curStackerTf = curStacker.transform;
            if (curStackerTf.parent == cargoUnit)
            {
                var point = new Vector3(0, 0, 2.5f);
                mSpeed = GetSpeed(mSpeed, 0.02f);
                if (Vector3.Distance(curStackerTf.localPosition, point) > 0.01f)
                {
                    curStackerTf.localPosition =
                        Vector3.MoveTowards(curStackerTf.localPosition, point, mSpeed * Time.deltaTime);
                }
                else
                {
                    MoveStatus.SetValueAndForceNotify(State.静止);
                    curStacker.isMoveToBridge = false;
                    curStackerTf.parent = StackerParent;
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
    /// Only the height comes from the floor table; x and z stay where the cargo unit already is.
    /// </summary>
    private Vector3 GetTargetPos(int tunnelNum)
    {
        Vector3 currentPos = cargoUnit.localPosition;
        return new Vector3(currentPos.x, mFloorPosArray[tunnelNum].y, currentPos.z);
    }

    /// <summary>
    /// Adds t to v0 and caps the result at 2.5; for example, 2.49 plus 0.02 gives 2.5.
    /// </summary>
    private float GetSpeed(float v0, float t)
    {
        float v = v0 + t;
        v = v > 2.5f ? 2.5f : v;
        return v;
    }

    /// <summary>
    /// Acts only when the given car is the one on the lift. All tasks and steps are dropped, and
    /// the car goes back under _carsRoot at the world position saved when it boarded; Vector3.zero
    /// counts as no saved position.
    /// </summary>
    public void ClearTasks(ZMCar car)
    {
        if (curStacker == car)
        {
            liftTaskList.Clear();
            curLiftTask = null;
            instructs.Clear();
            MoveStatus.SetValueAndForceNotify(State.静止);
            curStacker.isMoveToBridge = false;
            curStacker.transform.SetParent(_galderexSystem._carsRoot);
            if (mResetPos != Vector3.zero)
            {
                curStacker.transform.position = mResetPos;
            }

            mResetPos = Vector3.zero;
            CurModel.DynamicModel.IsDoingTask = false;
            curStacker = null;
        }
    }

    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }

    [Serializable]
    private class StackerBridgeStatusReactiveProperty : ReactiveProperty<State>
    {
        public StackerBridgeStatusReactiveProperty()
        {
        }

        public StackerBridgeStatusReactiveProperty(State initialValue) : base(initialValue)
        {
        }
    }

    enum State
    {
        静止,
        移动,
        取货中,
        放货中
    }
}

[Serializable]
public class CarLiftTask
{
    public string carName;
    public int startLevel;
    public int endLevel;

    /// <summary>
    /// Set once AddTask has queued the start leg and the end leg respectively; isWaitForAddEnd lets
    /// LateUpdate queue the end leg later.
    /// </summary>
    public bool isAddStart;
    public bool isWaitForAddEnd;
    public bool isAddEnd;

    public DevTaskStatus DevTaskStatus;
}

[Serializable]
public class Instruct//每个指令存储层数和是否持有车
{
    public int curTunnel;
    public ZMCar curHzCsc;
    public bool allowCanMoveCar;
    public bool hasCar;
    /// <summary>
    /// Only exist == 1 sets hasCar; any other value gives an empty step.
    /// </summary>
    public Instruct(int tunnel, int exist, ZMCar csc = null)
    {
        curHzCsc = csc;
        curTunnel = tunnel;
        hasCar = exist == 1;
    }

    /// <summary>
    /// Compares floor and hasCar only; the car and allowCanMoveCar are ignored.
    /// </summary>
    public static bool isSame(Instruct o, Instruct other)
    {
        return other != null && o.curTunnel == other.curTunnel && o.hasCar == other.hasCar;
    }
}
