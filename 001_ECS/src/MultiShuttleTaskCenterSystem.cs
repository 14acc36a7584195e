/*
 * Keeps per-car lists of shuttle tasks and dispatches them once a second after OpenSystem.
 * AddMultiShuttleTask records a task both here and in the car's own mTaskList. The timer hands a
 * waiting task to its car through MultiShuttle.AddTask when the car is free, is not waiting for a
 * hoist, and the warehouse reports an empty storage slot for the task's track, direction and
 * layer. Dispatch sets Doing and the device's IsDoingTask lock, and FinishDevTaskInfo clears them.
 * RemoveTaskByHoistDevRealCode cancels a hoist path's tasks, rolling back storage for unstarted
 * outbound ones.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ECS;
using SyvoZo;
using UniRx;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class MultiShuttleTaskCenterSystem : MonoBehaviour, IController
{
    /// <summary>
    /// 设备号（类型-层数） 任务集合
    /// </summary>
    private readonly Dictionary<string, List<BaseTaskInfo>> mDevTaskInfos = new Dictionary<string, List<BaseTaskInfo>>();


    public MultiShuttleWarehouseSystem _warehouseSystem;

    public WarehouseDevModels _warehouseDevModels;

    /// <summary>
    /// Holds the dispatch timer; cleared when the system is reopened or destroyed.
    /// </summary>
    private CompositeDisposable _disposable = new CompositeDisposable();

    private Dictionary<string, List<BaseTaskInfo>> mDoneTaskInfos = new Dictionary<string, List<BaseTaskInfo>>();

    /// <summary>
    /// Car device type, used to find cars by track and to build keys when removing a hoist's tasks.
    /// </summary>
    public string CarType;

    /// <summary>
    /// Clearing first means a repeated call replaces the timer instead of adding a second one. The
    /// returned task is already complete.
    /// </summary>
    public Task OpenSystem(object parma = null)
    {
        _disposable.Clear();
        Observable.Interval(System.TimeSpan.FromSeconds(1))
            .Subscribe(x =>
            {
                // Within one list, the first task handed to a car sets its IsDoingTask, so later
                // tasks in that list are skipped until the lock is released.
                foreach (var taskInfos in mDevTaskInfos.Values)
                {
                    if (taskInfos.Count > 10)
                    {
                        var endTask = taskInfos.FirstOrDefault(t => t.DevTaskStatus == DevTaskStatus.Done);
                        if (endTask != null)
                        {
                            taskInfos.Remove(endTask);
                        }
                    }

                   
                    foreach (BaseTaskInfo taskInfo in taskInfos.Where(t => t.DevTaskStatus != DevTaskStatus.Done))
                    {
                        var devModel = _warehouseDevModels.GetDevByRealCode(taskInfo.DevRealCode);

                        if (devModel == null)
                        {
                            Debug.Log("未找到该设备:" + taskInfo.DevRealCode);
                            continue;
                        }

                        // A busy car or a Doing task is not started again; the car is asked to run
                        // CheckDevStatus instead.
                        if (devModel.DynamicModel.IsDoingTask ||
                            taskInfo.DevTaskStatus == DevTaskStatus.Doing)
                        {
                            //------------------------------------------避免死任务--------------------------------------------
                            devModel.Obj.GetComponent<MultiShuttle>().CheckDevStatus();
                            continue;
                        }

                        // A car waiting for a hoist receives no new task.
                        if (devModel.Obj.TryGetComponent<MultiShuttle>(out var multiShuttle) && multiShuttle.isWaitHoist)
                            continue;
                        // Only MultiShuttleTaskInfo tasks are dispatched; any others stay in the
                        // list without being started.
                        var StackerTaskInfo = taskInfo as MultiShuttleTaskInfo;
                        if (StackerTaskInfo == null)
                            continue;

                        //----------------------------------------------------前面有货不执行--------------------------------------------
                        var emptyStorageModelByLayer = _warehouseSystem.GetEmptyStorageModelByLayer(StackerTaskInfo.track, -1, StackerTaskInfo.dir,
                            StackerTaskInfo.layer);

                        if (emptyStorageModelByLayer != null)
                        {
                            // For an outbound lift the task also needs at least one false entry in
                            // mFloorBusyList.
                            if (StackerTaskInfo.Lift.isOutWarehouse)
                            {
                                if (StackerTaskInfo.Lift.mFloorBusyList.Count(busy => !busy) == 0)
                                {
                                    //提升机被占用不下任务
                                    continue;
                                }

                                if (StackerTaskInfo.Lift.mFloorBusyList.Count(busy => !busy) == 0)
                                {
                                    continue;
                                }
                            }

                            // Doing and the lock are set before the handoff, so the next tick
                            // skips this task.
                            taskInfo.DevTaskStatus = DevTaskStatus.Doing;
                            devModel.DynamicModel.IsDoingTask = true;
                            var multiShuttleComponent = devModel.Obj.GetComponent<MultiShuttle>();
                            multiShuttleComponent.AddTask(StackerTaskInfo);
                        }
                    }
                }
            })
            .AddTo(_disposable);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Stops dispatching and drops all queued tasks.
    /// </summary>
    private void OnDestroy()
    {
        _disposable.Clear();
        mDevTaskInfos?.Clear();
    }

    /// <summary>
    /// 是否可以添加出库任务（无等待中的出库任务）
    /// </summary>
    public bool CanAddOutTask(string carCode)
    {
        if (!mDevTaskInfos.TryGetValue(carCode, out var taskInfos))
        {
            return true;
        }

        return taskInfos.Count(t => t.taskType == TaskTypeEnum.出库 && t.DevTaskStatus == DevTaskStatus.Waiting) == 0;
    }

    /// <summary>
    /// 添加子母车任务
    /// </summary>
    public void AddMultiShuttleTask(StackerTaskNode getNode, StackerTaskNode putNode, string devRealCode, MultiShuttleGoodsLift lift, Pallet pallet, StorageModel hasStorageModel, StorageModel emptyStorageModel, string taskNo, TaskTypeEnum taskTypeEnum, string pathName, int track, int dir, int layer, AnimatorSystem.GoodsInfo goodsInfo = null)
    {
        var taskInfo = new MultiShuttleTaskInfo
        {
            GetGoodNode = getNode,
            PutGoodNode = putNode,
            DevRealCode = devRealCode,
            Lift = lift,
            TaskNo = taskNo,
            PalletNo = pallet.name,
            pallet = pallet,
            taskType = taskTypeEnum,
            hasStorageModel = hasStorageModel,
            emptyStorageModel = emptyStorageModel,
            LiftCode = lift?.CurModel.RealCode,
            pathName = pathName,
            track = track,
            layer = layer,
            dir = dir
        };

        taskInfo.GoodsInfo = goodsInfo;

        if (!mDevTaskInfos.ContainsKey(devRealCode))
            mDevTaskInfos.Add(devRealCode, new List<BaseTaskInfo>());
        var info = mDevTaskInfos[devRealCode].FirstOrDefault(tInfo => tInfo.TaskNo.Equals(taskInfo.TaskNo)) as MultiShuttleTaskInfo;

        if (info != null)
        {
            Debug.Log("子母车" + info.DevRealCode + "存在该任务:" + info.TaskNo);
            return;
        }

        var devModel = _warehouseDevModels.GetDevByRealCode(devRealCode);
        mDevTaskInfos[devRealCode].Add(taskInfo);
        devModel.Obj.GetComponent<MultiShuttle>().mTaskList.Add(taskInfo);
        if (taskTypeEnum == TaskTypeEnum.入库)
        {
            Debug.Log("子母车" + devRealCode + "增加入库任务:" + taskNo);
        }
        else if (taskTypeEnum == TaskTypeEnum.出库)
        {
            Debug.Log("子母车" + devRealCode + "增加出库任务:" + taskNo);
        }
    }

    /// <summary>
    /// 查询等待任务最少的子母车
    /// </summary>
    public DevModel GetMinTaskNumCarByTrack(int track, string liftCode)
    {
        var cars = _warehouseDevModels.GetCarDevsByTrack(track.ToString(), CarType).ToList();
        if (!cars.Any(car => mDevTaskInfos.ContainsKey(car.RealCode)))
        {
            //若无任务，返回第一辆车
            return cars.First();
        }

        var carTaskCounDic = new Dictionary<string, int>();
        foreach (var car in cars)
        {
            // Counts are read from each car's own key. A car with no list counts as zero.
            carTaskCounDic.Add(car.RealCode, mDevTaskInfos.TryGetValue(car.RealCode, out var carTasks) ? carTasks.Count(t => t.DevRealCode == car.RealCode && t.DevTaskStatus == DevTaskStatus.Waiting) : 0);
        }

        var leastTaskCar = carTaskCounDic.OrderBy(a => a.Value).FirstOrDefault();
        return _warehouseDevModels.GetDevByRealCode(leastTaskCar.Key);
    }

    /// <summary>
    /// 完成某个任务
    /// </summary>
    public void FinishDevTaskInfo(BaseTaskInfo taskNo)
    {
        var taskInfo = mDevTaskInfos[taskNo.DevRealCode].FirstOrDefault(info => info.TaskNo.Equals(taskNo.TaskNo));
        if (taskInfo == null)
        {
            return;
        }

        var devModel = _warehouseDevModels.GetDevByRealCode(taskInfo.DevRealCode);
        if (devModel != null)
        {
            devModel.DynamicModel.IsDoingTask = false;
        }

        taskInfo.DevTaskStatus = DevTaskStatus.Done;
    }

    /// <summary>
    /// 查询是否存在
    /// </summary>
    public bool ExistTask(string liftCode, string taskNo)
    {
        return mDevTaskInfos.TryGetValue(liftCode, out var taskInfos) && taskInfos.FirstOrDefault(tInfo => tInfo.TaskNo.Equals(taskNo)) is StackerTaskInfo;
    }


    /// <summary>
    /// 删除此提升机的任务
    /// </summary>
    /// <param name="hoistDevRealCode"></param>
    public void RemoveTaskByHoistDevRealCode(string hoistDevRealCode, MotionSimulationSystem.MotionPathInfo motionPathInfo)
    {
        //需要遍历所有设备号
        for (int i = 0; i < _warehouseSystem._shelvesDefComponent.levelNumber.Value; i++)
        {
            var code = string.Format("{0}-{1}-{2}", CarType, hoistDevRealCode.Split('-')[0], i);
            if (mDevTaskInfos.ContainsKey(code))
            {
                var stackerTypeTasks = mDevTaskInfos[code];
                // Walks backwards so RemoveAt does not shift entries not yet visited.
                for (int i1 = stackerTypeTasks.Count - 1; i1 >= 0; i1--)
                {
                    var taskInfo = stackerTypeTasks[i1];
                    if (taskInfo.LiftCode == hoistDevRealCode && taskInfo.pathName == motionPathInfo._PathName.Value)
                    {
                        var devModel = _warehouseDevModels.GetDevByRealCode(taskInfo.DevRealCode);

                        var multiShuttleTaskInfo = taskInfo as MultiShuttleTaskInfo;

                        if (multiShuttleTaskInfo != null)
                        {
                            if (multiShuttleTaskInfo.DevTaskStatus == DevTaskStatus.Waiting)
                            {
                                if (multiShuttleTaskInfo.taskType == TaskTypeEnum.出库 && !motionPathInfo._IsExitTotally.Value)
                                {
                                    //若是未执行的出库任务 恢复库位和空托盘位置
                                    _warehouseSystem.mStorageDic[multiShuttleTaskInfo.hasStorageModel.stackAddress][1].Push(multiShuttleTaskInfo.hasStorageModel);
                                    multiShuttleTaskInfo.hasStorageModel.isEmpty = false;
                                    multiShuttleTaskInfo.hasStorageModel.goods = multiShuttleTaskInfo.pallet.transform;
                                    multiShuttleTaskInfo.pallet.transform.SetParent(_warehouseSystem._goodsRoot);
                                    multiShuttleTaskInfo.pallet.transform.localPosition = multiShuttleTaskInfo.hasStorageModel.pos;
                                }

                                if (multiShuttleTaskInfo.taskType==TaskTypeEnum.入库)
                                {
                                    //清理缓存站台任务配合提升机，解决提升机一直等货的bug
                                    multiShuttleTaskInfo.Lift.mBufferStationBusyList[multiShuttleTaskInfo.GetGoodNode.CurLayer] = false;
                                }
                            }
                            else if (multiShuttleTaskInfo.DevTaskStatus == DevTaskStatus.Doing)
                            {
                                // StopTask also receives whether the path has fully exited.
                                devModel.Obj.GetComponent<MultiShuttle>().StopTask(hoistDevRealCode, motionPathInfo._IsExitTotally.Value);
                                if (multiShuttleTaskInfo.taskType==TaskTypeEnum.入库)
                                {
                                    //清理缓存站台任务配合提升机，解决提升机一直等货的bug
                                    multiShuttleTaskInfo.Lift.mBufferStationBusyList[multiShuttleTaskInfo.GetGoodNode.CurLayer] = false;
                                }
                            }
                            else
                            {
                                //取消堆垛机对hoist的等待锁
                                devModel.Obj.GetComponent<MultiShuttle>().isWaitHoist = false;
                            }
                        }

                        // Every matching task is removed, including ones that are not
                        // MultiShuttleTaskInfo.
                        stackerTypeTasks.RemoveAt(i1);
                    }
                }
            }
        }
    }

    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }
}
