/*
 * Runs a queue of TiShengJiTask jobs on one TiShengjI. Each job moves the zaiHuoTai child
 * vertically to a start floor, runs the start callback and waits until the grid allows taking the
 * goods. It then pulls the goods onto zaiHuoTai, carries them to the end floor, waits until the
 * target cell accepts them, slides them there and fires the end callback before starting the next
 * job. Motion uses DOTween tweens tagged with the job's t_PathName, and waits are coroutines
 * polling once a second. A taskVersion counter checked by IsTaskCurrent lets RemoveTask and
 * ResetMotionState cancel work so late callbacks do nothing.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// One queued job. startFloorHeight and endFloorHeight are floor numbers passed to gridMap, and
/// takeGoodsPos and targetPos are grid cells on those floors.
/// </summary>
[System.Serializable]
public class TiShengJiTask
{
    /// <summary>
    /// When true, the job only moves zaiHuoTai to startFloorHeight and completes, skipping the
    /// start callback and any goods handling.
    /// </summary>
    public bool isOnlyMoveStart;
    public int startFloorHeight;
    public int endFloorHeight;
    public GameObject goods;
    public (int x, int y) targetPos;
    public (int, int) takeGoodsPos;
    public System.Action endFunction;
    public System.Action startFunction;
    /// <summary>
    /// Polled before the goods are put down. Null counts as ready, while false or an exception
    /// keeps the put waiting.
    /// </summary>
    public System.Func<bool> preparePutGoodsFunction;
    /// <summary>
    /// Serves as the DOTween id of every tween for this job and as the key RemoveTask matches on.
    /// </summary>
    public string t_PathName;
    public long runtimeTaskId;
    public GridData startData;
    /// <summary>
    /// Passed to gridMap.CanPutGoods when checking the target cell.
    /// </summary>
    public bool canPutOnGoods;
}

public class TiShengjI : MonoBehaviour
{
    public TiShengJiType tiShengJiType;
    private Transform zaiHuoTai;
    private GridMap gridMap;
    public List<TiShengJiTask> tiShengJiTasks = new List<TiShengJiTask>();
    /// <summary>
    /// True from StartTask until the queue runs dry or the job is cancelled; PushTask starts work
    /// only when it is false.
    /// </summary>
    private bool isStart = false;
    /// <summary>
    /// Floor that zaiHuoTai last arrived at; 0 after Start and after ResetMotionState.
    /// </summary>
    private int zaihuoLayer;
    private bool hasGoods;
    private TiShengJiTask currentTask;
    /// <summary>
    /// Bumped when a job starts or is cancelled. Each callback compares its captured value with
    /// this one to detect that its job was superseded.
    /// </summary>
    private int taskVersion;
    private Coroutine currentCoroutine;

    public bool HasGoods => hasGoods;
    public bool IsEmbedded => tiShengJiType == TiShengJiType.Embedded;
    /// <summary>
    /// True only when no job is running, nothing is queued, no goods are held and zaiHuoTai was
    /// last recorded at the given floor.
    /// </summary>
    public bool IsIdleAtFloor(int floor) => !isStart && !hasGoods && currentTask == null
                                           && tiShengJiTasks.Count == 0 && zaihuoLayer == floor;

    public void SetTiShengJiType(TiShengJiType type)
    {
        tiShengJiType = type;
    }

    void Start()
    {
        // Finds zaiHuoTai by child name; it stays null if no child has that name.
        zaiHuoTai = transform.Find("载货台");
        zaihuoLayer = 0;
    }

    /// <summary>
    /// Appends the job; if one is already running, this job starts when the earlier ones complete.
    /// </summary>
    public void PushTask(TiShengJiTask task)
    {
        tiShengJiTasks.Add(task);
        if (!isStart)
        {
            StartTask();
        }
    }

    /// <summary>
    /// Hard stop for the whole queue. It kills tweens on the current and queued paths and on
    /// zaiHuoTai itself, stops the wait coroutine, and hands all carried or queued goods to
    /// goodsToRecycle. It then clears the queue and bumps taskVersion so pending callbacks return.
    /// zaiHuoTai stays where it stopped, while zaihuoLayer is reset to 0.
    /// </summary>
    public void ResetMotionState(HashSet<GameObject> goodsToRecycle)
    {
        var activePaths = new HashSet<string>();
        if (currentTask != null && !string.IsNullOrEmpty(currentTask.t_PathName))
            activePaths.Add(currentTask.t_PathName);
        foreach (var task in tiShengJiTasks)
            if (!string.IsNullOrEmpty(task.t_PathName)) activePaths.Add(task.t_PathName);
        foreach (var path in activePaths) DOTween.Kill(path);
        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
            currentCoroutine = null;
        }
        // Covers a call that comes before Start has looked up the child.
        if (zaiHuoTai == null) zaiHuoTai = transform.Find("载货台");
        zaiHuoTai?.DOKill();
        if (currentTask != null && currentTask.goods != null) goodsToRecycle?.Add(currentTask.goods);
        foreach (var task in tiShengJiTasks) if (task.goods != null) goodsToRecycle?.Add(task.goods);
        tiShengJiTasks.Clear();
        taskVersion++;
        currentTask = null;
        isStart = false;
        hasGoods = false;
        zaihuoLayer = 0;
        Debug.Log($"[SXRGV][TiShengJi][ResetMotionState] type:{tiShengJiType} platformY:{(zaiHuoTai != null ? zaiHuoTai.position.y.ToString("F3") : "null")}");
    }

    /// <summary>
    /// Cancels all jobs on a path, killing tweens with that id first. If the running job matches,
    /// the version bump and coroutine stop silence its callbacks, and the next queued job starts
    /// once the matches are removed.
    /// </summary>
    public void RemoveTask(string t_Path)
    {
        if (string.IsNullOrEmpty(t_Path))
        {
            return;
        }

        DOTween.Kill(t_Path);

        bool removingCurrent = currentTask != null && currentTask.t_PathName == t_Path;
        if (removingCurrent)
        {
            taskVersion++;
            if (currentCoroutine != null)
            {
                StopCoroutine(currentCoroutine);
                currentCoroutine = null;
            }
            hasGoods = false;
            currentTask = null;
            isStart = false;
        }

        if (tiShengJiTasks.Count > 0)
        {
            tiShengJiTasks.RemoveAll(t => t.t_PathName == t_Path);
        }

        // A removal that touches only queued jobs leaves the running one alone; an empty queue
        // forces the idle state.
        if (removingCurrent && tiShengJiTasks.Count > 0)
        {
            StartTask();
        }
        else if (tiShengJiTasks.Count == 0)
        {
            isStart = false;
            hasGoods = false;
            currentTask = null;
        }
    }

    /// <summary>
    /// Takes the head of the queue without removing it. The job stays in tiShengJiTasks until
    /// CompleteTask, so IsTaskCurrent, which needs it in the list, holds while it runs.
    /// </summary>
    void StartTask()
    {
        if (tiShengJiTasks.Count == 0)
        {
            isStart = false;
            currentTask = null;
            currentCoroutine = null;
            return;
        }

        currentTask = tiShengJiTasks[0];
        var task = currentTask;
        // Each start gets a new version: for example taskVersion 4 becomes 5, and every callback
        // below captures 5.
        int version = ++taskVersion;
        isStart = true;
        LogTask("StartTask");
        // A job whose floors and cells match completes at once with no motion; for example, floors
        // 2 and 2 with take and target both at (3, 4).
        if (!task.isOnlyMoveStart
            && task.startFloorHeight == task.endFloorHeight
            && task.targetPos.Item1 == task.takeGoodsPos.Item1
            && task.targetPos.Item2 == task.takeGoodsPos.Item2)
        {
            LogTask("SamePosComplete");
            CompleteTask(task, version, "SamePosComplete");
            return;
        }
        MoveZaiHuoTaiToFloor(task.startFloorHeight, task)
            .OnComplete(() =>
            {
                // If RemoveTask has bumped taskVersion from 5 to 6, this callback still holds 5
                // and stops here.
                if (!IsTaskCurrent(task, version)) return;
                zaihuoLayer = task.startFloorHeight;
                LogTask("ArriveStartFloor");
                if (task.isOnlyMoveStart)
                {
                    CompleteTask(task, version, "OnlyMoveStartComplete");
                    return;
                }

                // The start callback may remove or replace this job, so currency is checked again
                // before the goods are touched.
                InvokeTaskStartSafely(task);
                if (!IsTaskCurrent(task, version) || task.goods == null) return;
                // Checks the goods' current world position against the take cell; on a pass the
                // goods are taken now, otherwise polling starts.
                if (gridMap.CanTakeGoods(task.startFloorHeight, task.takeGoodsPos.Item1, task.takeGoodsPos.Item2,
                        task.goods.transform.position))
                {
                    LogTask("CanTakeGoods");
                    TakeGoods(task, version);
                }
                else
                {
                    LogTask("WaitTakeGoods");
                    currentCoroutine = StartCoroutine(CheckTakeGoods(task, version));
                    return;
                }
            })
            .SetId(task.t_PathName);
    }

    public int GetZaiHuoTaiLayer()
    {
        return zaihuoLayer;
    }

    /// <summary>
    /// Polls each second until the cell allows taking, the job stops being current or the goods
    /// become null; only a current job with goods goes on.
    /// </summary>
    System.Collections.IEnumerator CheckTakeGoods(TiShengJiTask task, int version)
    {
        while (IsTaskCurrent(task, version) && task.goods != null && !gridMap.CanTakeGoods(task.startFloorHeight, task.takeGoodsPos.Item1, task.takeGoodsPos.Item2, task.goods.transform.position))
        {
            LogTask("CheckingTakeGoods");
            yield return new WaitForSeconds(1f);
        }
        if (!IsTaskCurrent(task, version) || task.goods == null) yield break;
        LogTask("CheckTakeGoodsPass");
        currentCoroutine = null;
        TakeGoods(task, version);
    }


    /// <summary>
    /// Moves the goods onto zaiHuoTai over 1 s, then clears the cell's goods flags and parents the
    /// goods to zaiHuoTai so they ride the vertical move. It then calls
    /// gridMap.NotifyWarehouseTaskOnLift and sends zaiHuoTai to the end floor before PutGoods.
    /// </summary>
    void TakeGoods(TiShengJiTask task, int version)
    {
        if (!IsTaskCurrent(task, version) || task.goods == null) return;
        LogTask("TakeGoodsBegin");
        // Fetched before the tween, so the completion callback clears the source cell even though
        // the goods have left it.
        GridData data = gridMap.GetGridData(task.takeGoodsPos.Item1, task.takeGoodsPos.Item2, task.startFloorHeight);
        task.goods.transform.DOMove(zaiHuoTai.position, 1f).OnComplete(() =>
        {
            if (!IsTaskCurrent(task, version) || task.goods == null) return;
            data.isGoods = false;
            data.isPreGoods = false;
            task.goods.transform.parent = zaiHuoTai;
            hasGoods = true;
            gridMap.NotifyWarehouseTaskOnLift(task.runtimeTaskId);
            LogTask("TakeGoodsComplete");
            MoveZaiHuoTaiToFloor(task.endFloorHeight, task).OnComplete(() =>
            {
                if (!IsTaskCurrent(task, version)) return;
                zaihuoLayer = task.endFloorHeight;
                LogTask("ArriveEndFloor");
                PutGoods(task, version);
            })
                .SetId(task.t_PathName);
        }).SetId(task.t_PathName);
    }

    /// <summary>
    /// The duration comes from gridMap using the current and target heights. The tween carries the
    /// job's id, so killing a path reaches it.
    /// </summary>
    Tweener MoveZaiHuoTaiToFloor(int floorHeight, TiShengJiTask task)
    {
        float targetY = gridMap.GetFloorHeight(floorHeight);
        float duration = gridMap.GetLiftingMoveDuration(zaiHuoTai.position.y, targetY);
        return zaiHuoTai.DOMoveY(targetY, duration)
            .SetId(task.t_PathName);
    }


    /// <summary>
    /// Puts the goods down at once only when preparePutGoodsFunction allows it and the target cell
    /// accepts goods; otherwise polling starts.
    /// </summary>
    void PutGoods(TiShengJiTask task, int version)
    {
        if (!IsTaskCurrent(task, version) || task.goods == null) return;
        if (PreparePutGoods(task, version) && gridMap.CanPutGoods(task.endFloorHeight, task.targetPos.Item1, task.targetPos.Item2, task.canPutOnGoods))
        {
            LogTask("CanPutGoods");
            MoveGoodsToTarget(task, version, "PutGoodsComplete");
        }
        else
        {
            LogTask("WaitPutGoods");
            currentCoroutine = StartCoroutine(CheckPutGoods(task, version));
        }
    }

    System.Collections.IEnumerator CheckPutGoods(TiShengJiTask task, int version)
    {
        // Keeps waiting while the job is current and either check fails; the loop ends on a pass
        // or when the job is superseded.
        while (IsTaskCurrent(task, version) && (!PreparePutGoods(task, version)
                                                || !gridMap.CanPutGoods(task.endFloorHeight,
            task.targetPos.Item1, task.targetPos.Item2, task.canPutOnGoods)))
        {
            LogTask("CheckingPutGoods");
            yield return new WaitForSeconds(1f);
        }
        if (!IsTaskCurrent(task, version) || task.goods == null) yield break;
        LogTask("CheckPutGoodsPass");
        currentCoroutine = null;
        MoveGoodsToTarget(task, version, "PutGoodsCompleteAfterWait");
    }

    /// <summary>
    /// Slides the goods over 2 s in x and z only, keeping their current y. It then detaches them
    /// from zaiHuoTai and completes with the given stage name.
    /// </summary>
    void MoveGoodsToTarget(TiShengJiTask task, int version, string stage)
    {
        Vector3 targetPos = gridMap.GetTargetPos(task.endFloorHeight, task.targetPos.Item1, task.targetPos.Item2);
        Vector3 moveTargetPos = new Vector3(targetPos.x, task.goods.transform.position.y, targetPos.z);
        task.goods.transform.DOMove(moveTargetPos, 2f).OnComplete(() =>
        {
            if (!IsTaskCurrent(task, version) || task.goods == null) return;
            task.goods.transform.parent = null;
            CompleteTask(task, version, stage);
        }).SetId(task.t_PathName);
    }

    /// <summary>
    /// An exception is reported to gridMap as a task failure and counts as not ready.
    /// </summary>
    bool PreparePutGoods(TiShengJiTask task, int version)
    {
        if (!IsTaskCurrent(task, version)) return false;
        try
        {
            return task.preparePutGoodsFunction == null || task.preparePutGoodsFunction();
        }
        catch (System.Exception ex)
        {
            gridMap.NotifyWarehouseTaskFailure(task.runtimeTaskId, $"PrepareLiftPut:{ex.Message}");
            Debug.LogException(ex);
            return false;
        }
    }

    /// <summary>
    /// A callback is live only if its version is the latest, its job is the running one and that
    /// job is still queued; any failure means the job was cancelled or replaced.
    /// </summary>
    bool IsTaskCurrent(TiShengJiTask task, int version)
    {
        return version == taskVersion && currentTask == task && tiShengJiTasks.Contains(task);
    }

    /// <summary>
    /// The end callback can push, remove or reset jobs, so currency is checked again before the job
    /// is dequeued and the next one starts.
    /// </summary>
    void CompleteTask(TiShengJiTask task, int version, string stage)
    {
        if (!IsTaskCurrent(task, version)) return;
        hasGoods = false;
        LogTask(stage);
        InvokeTaskEndSafely(task, stage);
        if (!IsTaskCurrent(task, version)) return;
        tiShengJiTasks.Remove(task);
        currentTask = null;
        StartTask();
    }

    /// <summary>
    /// Exceptions are reported to gridMap with a LiftStartCallback prefix and logged, and the job
    /// carries on.
    /// </summary>
    void InvokeTaskStartSafely(TiShengJiTask task)
    {
        if (task == null) return;
        try
        {
            task.startFunction?.Invoke();
        }
        catch (System.Exception ex)
        {
            gridMap.NotifyWarehouseTaskFailure(task.runtimeTaskId, $"LiftStartCallback:{ex.Message}");
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// End-callback exceptions are reported under the stage name, and completion still proceeds.
    /// </summary>
    void InvokeTaskEndSafely(TiShengJiTask task, string stage)
    {
        if (task == null) return;
        try
        {
            task.endFunction?.Invoke();
        }
        catch (System.Exception ex)
        {
            gridMap.NotifyWarehouseTaskFailure(task.runtimeTaskId, $"{stage}:{ex.Message}");
            Debug.LogException(ex);
        }
    }

    public void SetGridMap(GridMap gridMap)
    {
        this.gridMap = gridMap;
    }

    /// <summary>
    /// Logs the job state, the goods, the zaiHuoTai position, and the world and grid data for both
    /// cells. It writes only a short line when there is no job or no gridMap.
    /// </summary>
    void LogTask(string step)
    {
        if (currentTask == null || gridMap == null)
        {
            Debug.Log($"[SXRGV][TiShengJi][{step}] task/gridMap null");
            return;
        }

        string goodsName = currentTask.goods != null ? currentTask.goods.name : "null";
        string goodsInstanceId = currentTask.goods != null ? currentTask.goods.GetInstanceID().ToString() : "null";
        string goodsPos = currentTask.goods != null ? currentTask.goods.transform.position.ToString("F3") : "null";
        string goodsParent = currentTask.goods != null && currentTask.goods.transform.parent != null ? currentTask.goods.transform.parent.name : "null";
        string platformPos = zaiHuoTai != null ? zaiHuoTai.position.ToString("F3") : "null";
        string takeWorld = gridMap.GetTargetPos(currentTask.startFloorHeight, currentTask.takeGoodsPos.Item1, currentTask.takeGoodsPos.Item2).ToString("F3");
        string targetWorld = gridMap.GetTargetPos(currentTask.endFloorHeight, currentTask.targetPos.Item1, currentTask.targetPos.Item2).ToString("F3");

        Debug.Log($"[SXRGV][TiShengJi][{step}] path:{currentTask.t_PathName} type:{tiShengJiType}" +
                  $" startLayer:{currentTask.startFloorHeight} endLayer:{currentTask.endFloorHeight}" +
                  $" take:{currentTask.takeGoodsPos} target:{currentTask.targetPos} canPutOnGoods:{currentTask.canPutOnGoods}" +
                  $" hasGoods:{hasGoods} goods:{goodsName}#{goodsInstanceId} goodsPos:{goodsPos} goodsParent:{goodsParent}" +
                  $" platformPos:{platformPos} takeWorld:{takeWorld} targetWorld:{targetWorld}" +
                  $" takeData:{gridMap.DebugGridData(currentTask.startFloorHeight, currentTask.takeGoodsPos)}" +
                  $" targetData:{gridMap.DebugGridData(currentTask.endFloorHeight, currentTask.targetPos)}");
    }
}
