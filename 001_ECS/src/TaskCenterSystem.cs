/*
 * Queues device tasks in per-device lists and hands them to ZMCar components on a one-second
 * timer. AddZMCTask adds ZMCTaskInfo entries to mDevTaskInfos. Each tick of the timer started by
 * OpenSystem marks an eligible task Doing and passes it to the car. FinishDevTaskInfo marks the
 * task Done and frees the device, and later ticks trim Done entries. RemoveTaskByHoistDevRealCode
 * withdraws a hoist's tasks on a path and puts waiting outbound goods back into storage. Devices
 * are found through WarehouseDevModels; a task whose device is missing is logged and skipped on
 * every tick.
 */
using SyvoZo;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static ECS.AnimatorSystem;
using static ECS.MotionSimulationSystem;
using UniRx;
using UnityEngine;

public class TaskCenterSystem : MonoBehaviour, IController
{
    /// <summary>
    /// key : realcode : devname-row-levelnum
    /// value : task
    /// </summary>
    private readonly Dictionary<string, List<BaseTaskInfo>> mDevTaskInfos = new();

    /// <summary>
    /// Holds the timer subscription. OpenSystem clears it first, so calling OpenSystem again does
    /// not start a second timer.
    /// </summary>
    private CompositeDisposable _disposable = new();
    private Dictionary<string, List<BaseTaskInfo>> mDoneTaskInfos = new();
    public GALDEREXSystem _warehouseSystem;
    public WarehouseDevModels _warehouseDevModels;
    
    public string CarType;

    public Task OpenSystem(object parma = null)
    {
        _disposable.Clear();
        Observable.Interval(System.TimeSpan.FromSeconds(1))
            .Subscribe(x =>
            {
                foreach (var taskInfos in mDevTaskInfos.Values)
                {
                    // Removes at most one Done entry per tick, and only while the list holds more
                    // than 10 entries. For example, 12 entries with 3 Done shrink to 10 over two
                    // ticks.
                    if (taskInfos.Count > 10)
                    {
                        var done = taskInfos.FirstOrDefault(t => t.DevTaskStatus == DevTaskStatus.Done);
                        if (done != null)
                            taskInfos.Remove(done);
                    }

                    var waitTasks = taskInfos.Where(t => t.DevTaskStatus != DevTaskStatus.Done);
                    foreach (var taskInfo in waitTasks)
                    {
                        var dev = _warehouseDevModels.GetDevByRealCode(taskInfo.DevRealCode);
                        if (dev == null)
                        {
                            Debug.Log("未找到该设备:" + taskInfo.DevRealCode);
                            continue;
                        }
                        
                        // A busy device, or a task already Doing, only triggers a status check on
                        // the car. Once one task is dispatched below, the device is marked busy,
                        // so the rest of its list waits for a later tick.
                        if (dev.DynamicModel.IsDoingTask || taskInfo.DevTaskStatus == DevTaskStatus.Doing)
                        {
                            dev.Obj.GetComponent<ZMCar>().CheckDevStatus();

                            continue;
                        }

                        if (dev.Obj.TryGetComponent<ZMCar>(out var carTrack) && carTrack.isWaitHoist)
                            continue;
                        
                        if (taskInfo is ZMCTaskInfo taskInfo1)
                        {
                            // When the lift's isOutWarehouse flag is set, at least one floor must
                            // have a false busy flag; if every floor is busy, the task is skipped
                            // this tick.
                            if (taskInfo1.Lift.isOutWarehouse)
                            {
                                if (taskInfo1.Lift.mFloorBusyList.Count(busy => !busy) == 0)
                                    continue;
                            }

                            // Status and busy flag are set before AddTask so later ticks treat the
                            // task as running. FinishDevTaskInfo reverses both.
                            taskInfo.DevTaskStatus = DevTaskStatus.Doing;
                            dev.DynamicModel.IsDoingTask = true;

                            dev.Obj.GetComponent<ZMCar>().AddTask(taskInfo1);
                        }
                    }
                }
            })
            .AddTo(_disposable);
        
        return Task.CompletedTask;
    }
    
    private void OnDestroy()
    {
        _disposable.Clear();
        mDevTaskInfos?.Clear();
    }

    /// <summary>
    /// Returns true when the car has no list, or when none of its tasks is a Waiting 出库 task.
    /// </summary>
    public bool CanAddOutTask(string carCode)
    {
        if (!mDevTaskInfos.TryGetValue(carCode, out var taskInfos))
            return true;
        return taskInfos.Count(t=>t.taskType == TaskTypeEnum.出库 && t.DevTaskStatus == DevTaskStatus.Waiting) == 0;
    }

    /// <summary>
    /// The hoist RealCode needs at least two '-' separated parts, and the pallet must be non-null
    /// because its name becomes the pallet number.
    /// </summary>
    public void AddZMCTask(StackerTaskNode getNode, StackerTaskNode putNode, string devRealCode, GALDEREXGoodsHoist hoist,
        Pallet pallet, StorageModel hasStorageModel,
        StorageModel emptyStorageModel, string taskNo, TaskTypeEnum taskTypeEnum, string pathName, int track, int dir, int layer, GoodsInfo goodsInfo)
    {
        var split = hoist.CurModel.RealCode.Split('-');
        // Flips the second part of the code: "H-0" gives "H-1", while "H-1" or any other value
        // gives "H-0".
        var otherCode = split[1] == "0" ? $"{split[0]}-1" : $"{split[0]}-0";
        var taskInfo = new ZMCTaskInfo()
        {
            GetGoodNode = getNode,
            PutGoodNode = putNode,
            DevRealCode = devRealCode,
            Lift = hoist,
            TaskNo = taskNo,
            PalletNo = pallet.name,
            pallet = pallet,
            taskType = taskTypeEnum,
            hasStorageModel = hasStorageModel,
            emptyStorageModel = emptyStorageModel,
            LiftCode = hoist.CurModel.RealCode,
            OtherLiftCode = otherCode,
            pathName = pathName,
            track = track,
            layer = layer,
            dir = dir,
            GoodsInfo = goodsInfo,
        };

        if (!mDevTaskInfos.ContainsKey(devRealCode))
            mDevTaskInfos.Add(devRealCode, new List<BaseTaskInfo>());

        // A repeated task number for the same device is logged and dropped. The match is cast to
        // ZMCTaskInfo, so an entry of another task type with the same number does not block the
        // add.
        var tInfo = mDevTaskInfos[devRealCode].FirstOrDefault(tInfo => tInfo.TaskNo.Equals(taskInfo.TaskNo)) as ZMCTaskInfo;
        if (tInfo != null)
        {
            Debug.Log("子母车"+tInfo.DevRealCode+"存在该任务:" + tInfo.TaskNo);
            return;
        }

        var dev = _warehouseDevModels.GetDevByRealCode(devRealCode);

        mDevTaskInfos[devRealCode].Add(taskInfo);

        if (taskTypeEnum == TaskTypeEnum.入库)
        {
            Debug.Log("子母车" + devRealCode + "增加入库任务:" + taskNo);
            return;
        }
        else if (taskTypeEnum == TaskTypeEnum.出库)
        {
            Debug.Log("子母车" + devRealCode + "增加出库任务:" + taskNo);
        }
    }

    /// <summary>
    /// Picks the car on this track with the fewest Waiting tasks in the list stored under liftCode.
    /// Because OrderBy is stable, ties go to the earlier car: counts A=2, B=0, C=0 pick B. If
    /// liftCode has no list, the first car is returned, and First throws when the track has no
    /// cars.
    /// </summary>
    public DevModel GetMinTaskNumCarByTrack(int track, string liftCode)
    {
        var carDevs = _warehouseDevModels.GetCarDevsByTrack(track.ToString(), CarType).ToList();
        if (!mDevTaskInfos.ContainsKey(liftCode))
            return carDevs.First();

        var dic = new Dictionary<string, int>();
        foreach (var car in carDevs)
            dic.Add(car.RealCode, mDevTaskInfos[liftCode].Count(t =>t.DevRealCode == car.RealCode && t.DevTaskStatus == DevTaskStatus.Waiting));

        var info = dic.OrderBy(a => a.Value).FirstOrDefault();

        return _warehouseDevModels.GetDevByRealCode(info.Key);
    }

    /// <summary>
    /// The indexer throws if the device has no list, and an unknown task number is ignored. Marking
    /// the task Done clears the device's busy flag, so the next tick can dispatch its next task.
    /// </summary>
    public void FinishDevTaskInfo(BaseTaskInfo taskNo)
    {
        var taskinfo = mDevTaskInfos[taskNo.DevRealCode].FirstOrDefault(info => info.TaskNo.Equals(taskNo.TaskNo));
        if (taskinfo == null) return;
        var dev = _warehouseDevModels.GetDevByRealCode(taskinfo.DevRealCode);
        if (dev!=null)
            dev.DynamicModel.IsDoingTask = false;
        taskinfo.DevTaskStatus = DevTaskStatus.Done;
    }

    /// <summary>
    /// The indexer throws if liftCode has no list. Returns true only when the first entry with that
    /// number is a StackerTaskInfo, so ZMCTaskInfo entries give false.
    /// </summary>
    public bool ExistTask(string liftCode, string taskNo)
    {
        return mDevTaskInfos[liftCode].FirstOrDefault(tInfo => tInfo.TaskNo.Equals(taskNo)) is StackerTaskInfo;
    }

    public void RemoveTaskByHoistDevRealCode(string hoistDevRealCode, MotionPathInfo motionPathInfo)
    {
        // Builds one key per shelf level: CarType "C", hoist "H-0" and 3 levels give "C-H-0",
        // "C-H-1" and "C-H-2".
        for (int i = 0; i < _warehouseSystem._shelvesDefComponent.levelNumber.Value; i++)
        {
            var key = $"{CarType}-{hoistDevRealCode.Split('-')[0]}-{i}";
            if (mDevTaskInfos.TryGetValue(key, out var taskInfos))
            {
                // Walks the list backwards so RemoveAt does not shift entries that are still to be
                // visited.
                for (var j = taskInfos.Count - 1; j >= 0; j--)
                {
                    var taskInfo = taskInfos[j];
                    if (taskInfo.LiftCode != hoistDevRealCode || taskInfo.pathName != motionPathInfo._PathName.Value)
                        continue;

                    var dev = _warehouseDevModels.GetDevByRealCode(taskInfo.DevRealCode);


                    switch (taskInfo)
                    {
                        case ZMCTaskInfo taskInfo1:
                            if (taskInfo.DevTaskStatus == DevTaskStatus.Waiting)
                            {
                                // A Waiting 出库 task on a path that has not fully exited gets its
                                // goods put back. The slot is pushed onto the address's stack at
                                // index 1 and popped from index 0, then marked occupied. The
                                // pallet is reparented under the goods root at the slot position.
                                if (taskInfo1.taskType == TaskTypeEnum.出库 && !motionPathInfo._IsExitTotally.Value)
                                {
                                    _warehouseSystem.mStorageDic[taskInfo1.hasStorageModel.stackAddress][1].Push(taskInfo1.hasStorageModel);
                                    taskInfo1.hasStorageModel.isEmpty = false;
                                    taskInfo1.hasStorageModel.goods = taskInfo1.pallet.transform;
                                    _warehouseSystem.mStorageDic[taskInfo1.hasStorageModel.stackAddress][0].Pop();
                                    taskInfo1.pallet.transform.SetParent(_warehouseSystem._goodsRoot);
                                    taskInfo1.pallet.transform.localPosition = taskInfo1.hasStorageModel.pos;
                                }
                            }
                            else if (taskInfo.DevTaskStatus == DevTaskStatus.Doing)
                            {
                                // A Doing task is stopped on the car. Any other status only clears
                                // the car's hoist-wait flag.
                                dev.Obj.GetComponent<ZMCar>().StopTask(hoistDevRealCode, motionPathInfo._IsExitTotally.Value);
                            }
                            else
                            {
                                dev.Obj.GetComponent<ZMCar>().isWaitHoist = false;
                            }
                            break;
                    }

                    // Every matching entry is removed, whatever its type or status.
                    taskInfos.RemoveAt(j);
                }
            }
        }
    }

    public IArchitecture GetArchitecture()
    {
        return UIArch.Interface;
    }
}
