/*
 * Drives one vehicle across the cells of one GridMap layer through a queue of pickup-and-deliver
 * tasks, animating it with DOTween and coroutines. SetTask queues work and WaitMove polls until
 * the map lets the vehicle move. StartTask pathfinds to the head task's pickup cell, OnMove and
 * MoveCurrentAxisSegment walk the path, and WaitGoods and GetGoods load the goods. A second path
 * then leads to the task's end cell, where PutGoods unloads and starts the next task or a return
 * home. The grid nodes' hasCar and isGoods flags are shared with the map and change as the vehicle
 * moves, while version counters and one tracked coroutine handle let cancellations (RemoveTask,
 * ResetMotionState, path recovery, return-home interruption) turn late tween callbacks into
 * no-ops.
 */
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class sxRgv : MonoBehaviour
{
    public GameObject x;
    /// <summary>
    /// Axis pose the vehicle is set for. OnXMove and OnZove set it at the start of a switch, so
    /// CancelActiveMovement snaps x and z to the pose being switched to, not the one being left.
    /// </summary>
    AxisMoveType axisMoveType = AxisMoveType.X;
    public GameObject z;
    /// <summary>
    /// Raised to local Y 0.074 to load and lowered to 0.044 to unload; loaded goods are parented to
    /// it.
    /// </summary>
    public GameObject ding;
    /// <summary>
    /// GameObject currently carried, or null. While it is set, the vehicle steps one cell per tween
    /// and marks the cells it passes isGoods.
    /// </summary>
    public GameObject goods = null;
    GridMap gridMap;
    int layer;
    (int, int) pos;
    (int, int) startPos;
    /// <summary>
    /// Inspector-only mirrors of startPos and pos, written by OnInit and SetCurrentPos; the code
    /// never reads them back.
    /// </summary>
    [Header("RGV格子位置（运行时观察）")]
    [SerializeField, InspectorName("起始点位置")]
    Vector2Int editorStartPos;
    [SerializeField, InspectorName("当前位置")]
    Vector2Int editorCurrentPos;
    /// <summary>
    /// Captured in OnInit. Its y replaces each node's y whenever the vehicle is placed or tweened,
    /// and ResetMotionState and RemoveTask move the vehicle back here.
    /// </summary>
    Vector3 initialLocalPosition;
    /// <summary>
    /// isStart is set when WaitMove hands off to StartTask and stays set until a stop path clears
    /// it; while it is set, SetTask only queues later tasks. isMove is cleared whenever the vehicle
    /// stops to wait or retry.
    /// </summary>
    public bool isStart = false;
    public bool isMove = false;
    bool isReturningHome = false;
    /// <summary>
    /// Marks a return home that a new task must cut short at the next cell boundary, because a
    /// tween was running when the task arrived.
    /// </summary>
    bool returnInterruptPending = false;
    /// <summary>
    /// Index into path of the cell the vehicle stands on.
    /// </summary>
    int currentIndex = 0;
    /// <summary>
    /// Pause between failed pathfinding attempts in CheckFindPath.
    /// </summary>
    const float PathRetryIntervalSeconds = 5f;
    /// <summary>
    /// Pause after the last delivery before heading home; WaitMove also reuses it as its one-second
    /// poll interval.
    /// </summary>
    const float ReturnHomeDelaySeconds = 1f;
    /// <summary>
    /// These three flags let only one wait, load or unload run at a time; GetGoods and PutGoods
    /// ignore duplicate requests while they are set.
    /// </summary>
    bool isWaitingForGoods;
    bool isTakingGoods;
    bool isPuttingGoods;
    /// <summary>
    /// Bumped by each load, unload, reset and task removal. A ding tween callback that captured an
    /// older value does nothing.
    /// </summary>
    int goodsOperationVersion;
    /// <summary>
    /// Handles of the running position tween and axis-switch sequence. They are compared by
    /// identity in the callbacks, so a newer handle is never cleared by an older tween.
    /// </summary>
    Tween currentMoveTween;
    Sequence currentAxisTween;
    /// <summary>
    /// Bumped by CancelActiveMovement. Tween callbacks capture it and skip their continuation when
    /// it has changed.
    /// </summary>
    int movementVersion;
    public int Layer => layer;
    /// <summary>
    /// Handle of the tracked coroutine, stopped by SetTask, RemoveTask, ResetMotionState and
    /// return-home interruption. Coroutines set it to null before starting their successor, so the
    /// new handle is not overwritten.
    /// </summary>
    Coroutine currentCoroutine;
    /// <summary>
    /// Path name of the active task, used as the DOTween id of the axis and move tweens.
    /// DOTween.Kill(pathName) in RemoveTask and ResetMotionState therefore stops them.
    /// </summary>
    string currentPathName;

    public int GetTaskCount()
    {
        return tasks.Count;
    }

    /// <summary>
    /// Chosen by GetAxisMoveType: X when consecutive cells differ in position.x, otherwise Z.
    /// </summary>
    public enum AxisMoveType
    {
        X,
        Z
    }
    /// <summary>
    /// Home cell passed to OnInit.
    /// </summary>
    public (int, int) AreaPos => startPos;
    /// <summary>
    /// Must run before any member that reads gridMap. The vehicle must already stand at its home
    /// cell, because its current local position becomes initialLocalPosition. Tasks and path are
    /// left as they are.
    /// </summary>
    public void OnInit(GridMap grid, int layer, (int, int) pos)
    {
        goods = null;
        isWaitingForGoods = false;
        isTakingGoods = false;
        isPuttingGoods = false;
        goodsOperationVersion = 0;
        gridMap = grid;
        this.layer = layer;
        startPos = pos;
        editorStartPos = new Vector2Int(pos.Item1, pos.Item2);
        SetCurrentPos(pos);
        initialLocalPosition = transform.localPosition;
        isReturningHome = false;
        returnInterruptPending = false;
        axisMoveType = AxisMoveType.X;
        DebugHomePosition("Init");
    }

    public (int x, int y) GetPos()
    {
        return pos;
    }

    /// <summary>
    /// Switches to the X pose in two 2-second steps (x to -0.04, then z to -0.015), so the callback
    /// runs 4 seconds later. The captured movementVersion drops the callback if movement was
    /// cancelled in between.
    /// </summary>
    public void OnXMove(System.Action callback)
    {
        axisMoveType = AxisMoveType.X;
        int version = movementVersion;
        currentAxisTween?.Kill();
        Sequence sequence = DOTween.Sequence();
        currentAxisTween = sequence;
        sequence.Append(x.transform.DOLocalMoveY(-0.04f, 2))
            .Append(z.transform.DOLocalMoveY(-0.015f, 2))
            .OnComplete(() =>
            {
                if (currentAxisTween == sequence) currentAxisTween = null;
                if (version == movementVersion) callback();
            }).SetId(currentPathName);
    }

    /// <summary>
    /// Mirror of OnXMove for the Z pose: z goes to -0.04 first, then x to -0.015.
    /// </summary>
    public void OnZove(System.Action callback)
    {
        axisMoveType = AxisMoveType.Z;
        int version = movementVersion;
        currentAxisTween?.Kill();
        Sequence sequence = DOTween.Sequence();
        currentAxisTween = sequence;
        sequence.Append(z.transform.DOLocalMoveY(-0.04f, 2))
            .Append(x.transform.DOLocalMoveY(-0.015f, 2))
            .OnComplete(() =>
            {
                if (currentAxisTween == sequence) currentAxisTween = null;
                if (version == movementVersion) callback();
            }).SetId(currentPathName);
    }

    /// <summary>
    /// Bumping movementVersion before the kills means callbacks of killed or already-queued tweens
    /// see a new version and return. Killing all tweens on transform, x and z also catches tweens
    /// not held in the two fields. ding is not touched, so a load or unload in progress continues
    /// under its own version guard.
    /// </summary>
    void CancelActiveMovement(string reason)
    {
        bool hadMoveTween = currentMoveTween != null && currentMoveTween.IsActive();
        bool hadAxisTween = currentAxisTween != null && currentAxisTween.IsActive();

        movementVersion++;

        currentMoveTween?.Kill();
        currentMoveTween = null;

        currentAxisTween?.Kill();
        currentAxisTween = null;

        transform.DOKill();
        x?.transform.DOKill();
        z?.transform.DOKill();

        // Snap x and z to the finished pose of axisMoveType, so a half-done switch does not leave
        // them between poses.
        if (axisMoveType == AxisMoveType.X)
        {
            SetLocalY(x.transform, -0.04f);
            SetLocalY(z.transform, -0.015f);
        }
        else
        {
            SetLocalY(x.transform, -0.015f);
            SetLocalY(z.transform, -0.04f);
        }

        // Warns only when something was actually interrupted.
        if (hadMoveTween || hadAxisTween)
        {
            Debug.LogWarning("[SXRGV][Move][PreviousTweenKilled] layer:" + layer + " path:" + currentPathName + " pos:" + pos + " reason:" + reason + " moveTween:" + hadMoveTween + " axisTween:" + hadAxisTween);
        }
    }

    void StartPath(List<GridData> gridDatas, (int, int) targetPos, string stage)
    {
        // Cancel first so that a late callback from the previous path cannot advance this one.
        CancelActiveMovement("start-" + stage);
        var nodes = gridMap.nodesMap[layer];
        var startNodePosition = nodes[pos.Item1, pos.Item2].position;
        // Keep the vehicle's own height; only the node's horizontal position is used.
        startNodePosition.y = initialLocalPosition.y;
        transform.localPosition = startNodePosition;
        // Prepend the current cell so that path[0] is where the vehicle stands and currentIndex 0
        // means nothing has been travelled. The caller's list is modified in place.
        gridDatas.Insert(0, nodes[pos.Item1, pos.Item2]);
        path = gridDatas;
        DebugPath(stage, targetPos, gridDatas);
        currentIndex = 0;
        isMove = true;
        OnMove();
    }

    /// <summary>
    /// Queues a task and decides how to start it. Only the first task of an empty queue can
    /// interrupt a return home or force a grid reconcile. While isStart is set, later tasks just
    /// wait until PutGoods reaches them. In every other case any pending coroutine is replaced by a
    /// fresh WaitMove.
    /// </summary>
    public void SetTask(SxRGVTask sxRGVTask)
    {
        tasks.Add(sxRGVTask);
        Debug.Log(DebugLog());
        if (tasks.Count == 1)
        {
            if (isReturningHome)
            {
                InterruptReturnHome(sxRGVTask);
                return;
            }

            // The queue was empty but the vehicle is still flagged as moving or started. Settle it
            // on its current cell and clear its path before waiting to start.
            if (isMove || isStart)
            {
                ReconcileGridStateForPathRecovery(sxRGVTask.startPos);
                currentCoroutine = StartCoroutine(WaitMove());
                return;
            }
        }

        if (isStart)
        {
            return;
        }
        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
        }
        currentCoroutine = StartCoroutine(WaitMove());
    }

    /// <summary>
    /// A running tween leaves the vehicle between cells, so the interruption is deferred to the
    /// next cell boundary. With no tween running, it can stop where it is.
    /// </summary>
    void InterruptReturnHome(SxRGVTask nextTask)
    {
        bool hasActiveTween = (currentMoveTween != null && currentMoveTween.IsActive()) ||
            (currentAxisTween != null && currentAxisTween.IsActive());
        if (hasActiveTween)
        {
            returnInterruptPending = true;
            Debug.Log("[SXRGV][RGV][ReturnInterruptQueued] layer:" + layer +
                " current:" + pos +
                " local:" + transform.localPosition.ToString("F3") +
                " nextStart:" + nextTask.startPos +
                " nextTarget:" + nextTask.endPos +
                " path:" + nextTask.t_PathName);
            return;
        }

        CompleteReturnHomeInterruption(nextTask, "immediate");
    }

    /// <summary>
    /// Called at each cell boundary by OnMove and MoveCurrentAxisSegment. A true result means it
    /// took over control and the caller must return.
    /// </summary>
    bool TryCompletePendingReturnHomeInterruption()
    {
        if (!isReturningHome || !returnInterruptPending || tasks.Count == 0)
        {
            return false;
        }

        CompleteReturnHomeInterruption(tasks[0], "grid-boundary");
        return true;
    }

    /// <summary>
    /// Stops the return trip on the current cell: the coroutine and tweens are stopped, the cell is
    /// marked occupied and the vehicle is snapped onto it. WaitMove then starts tasks[0] from
    /// there.
    /// </summary>
    void CompleteReturnHomeInterruption(SxRGVTask nextTask, string mode)
    {
        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
            currentCoroutine = null;
        }

        CancelActiveMovement("interrupt-return-home");

        var nodes = gridMap.nodesMap[layer];
        var currentNode = nodes[pos.Item1, pos.Item2];
        currentNode.hasCar = true;
        var localPos = currentNode.position;
        localPos.y = initialLocalPosition.y;
        transform.localPosition = localPos;

        if (axisMoveType == AxisMoveType.X)
        {
            SetLocalY(x.transform, -0.04f);
            SetLocalY(z.transform, -0.015f);
        }
        else
        {
            SetLocalY(x.transform, -0.015f);
            SetLocalY(z.transform, -0.04f);
        }

        // Clearing the path and flags leaves the idle state WaitMove expects; WaitMove sets
        // isStart and isMove again.
        path.Clear();
        currentIndex = 0;
        isReturningHome = false;
        returnInterruptPending = false;
        isStart = false;
        isMove = false;

        Debug.Log("[SXRGV][RGV][ReturnInterrupted] layer:" + layer +
            " current:" + pos +
            " nextStart:" + nextTask.startPos +
            " nextTarget:" + nextTask.endPos +
            " path:" + nextTask.t_PathName +
            " mode:" + mode);
        currentCoroutine = StartCoroutine(WaitMove());
    }

    /// <summary>
    /// Changes only the y component of a local position.
    /// </summary>
    static void SetLocalY(Transform target, float y)
    {
        var localPos = target.localPosition;
        localPos.y = y;
        target.localPosition = localPos;
    }

    /// <summary>
    /// Returns false without queuing when the same task is already in the list (List.Contains uses
    /// the task's equality). Otherwise it calls SetTask and returns true.
    /// </summary>
    public bool FilteringSetTask(SxRGVTask sxRGVTask)
    {
        if (tasks.Count > 0 && tasks.Contains(sxRGVTask))
        {
            return false;
        }
        SetTask(sxRGVTask);
        return true;
    }

    /// <summary>
    /// Puts the vehicle back at home with no tasks, path or goods. Tweens are killed by each task
    /// path name and by target. The carried goods and each queued task's goods go into
    /// goodsToRecycle; if that set is null they are simply dropped. Grid node flags are not touched
    /// here.
    /// </summary>
    public void ResetMotionState(HashSet<GameObject> goodsToRecycle)
    {
        HashSet<string> pathNames = new HashSet<string>();
        if (!string.IsNullOrEmpty(currentPathName))
        {
            pathNames.Add(currentPathName);
        }
        foreach (var task in tasks)
        {
            if (!string.IsNullOrEmpty(task.t_PathName))
            {
                pathNames.Add(task.t_PathName);
            }
        }
        foreach (var pathName in pathNames)
        {
            DOTween.Kill(pathName);
        }
        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
            currentCoroutine = null;
        }
        CancelActiveMovement("reset-motion-state");
        ding?.transform.DOKill();
        if (goods != null)
        {
            goodsToRecycle?.Add(goods);
        }
        foreach (var task in tasks)
        {
            if (task.goods != null)
            {
                goodsToRecycle?.Add(task.goods);
            }
        }
        tasks.Clear();
        path.Clear();
        goods = null;
        // Bump so that a load or unload callback surviving the kills still ignores itself.
        goodsOperationVersion++;
        isWaitingForGoods = false;
        isTakingGoods = false;
        isPuttingGoods = false;
        currentIndex = 0;
        currentPathName = null;
        isStart = false;
        isMove = false;
        isReturningHome = false;
        returnInterruptPending = false;
        axisMoveType = AxisMoveType.X;
        SetCurrentPos(startPos);
        transform.localPosition = initialLocalPosition;
        // Rest pose: X axis pose with ding lowered.
        if (x != null)
        {
            SetLocalY(x.transform, -0.04f);
        }
        if (z != null)
        {
            SetLocalY(z.transform, -0.015f);
        }
        if (ding != null)
        {
            SetLocalY(ding.transform, 0.044f);
        }
        Debug.Log("[SXRGV][RGV][ResetMotionState] layer:" + layer + " home:" + startPos);
    }

    /// <summary>
    /// Removes every queued task with this path name. Only a task that drives the current runtime
    /// resets the vehicle home and restarts WaitMove for the remaining tasks; a task still waiting
    /// in the queue is just dropped.
    /// </summary>
    public void RemoveTask(string pathName)
    {
        if (string.IsNullOrEmpty(pathName))
        {
            return;
        }

        DOTween.Kill(pathName);
        bool currentTaskMatches = tasks.Count > 0 && tasks[0].t_PathName == pathName;
        var home = startPos;
        // The vehicle counts as away when its cell differs or its local position is more than
        // 0.001 from initialLocalPosition. For example, an offset of 0.002 on one axis gives
        // 0.000004, above the 0.000001 threshold.
        bool awayFromHome = pos.Item1 != home.Item1 ||
            pos.Item2 != home.Item2 ||
            (transform.localPosition - initialLocalPosition).sqrMagnitude > 0.000001f;
        // The path name stays active after its task has left the queue, for example during the
        // return home that follows its delivery.
        bool activeMotionMatches = currentPathName == pathName &&
            (isStart || isMove || isReturningHome || awayFromHome);
        bool affectsActiveRuntime = currentTaskMatches || activeMotionMatches;

        Debug.Log("[SXRGV][RGV][RemoveTask] request:" + pathName +
            " activePath:" + currentPathName +
            " currentTaskMatches:" + currentTaskMatches +
            " activeMotionMatches:" + activeMotionMatches +
            " awayFromHome:" + awayFromHome +
            " returningHome:" + isReturningHome +
            " isStart:" + isStart +
            " isMove:" + isMove +
            " taskCount:" + tasks.Count);

        if (affectsActiveRuntime)
        {
            if (currentCoroutine != null)
            {
                StopCoroutine(currentCoroutine);
                currentCoroutine = null;
            }

            CancelActiveMovement("remove-task");
            ResetStateAfterRemoveTask();
        }

        // Removal happens after the reset, so the restart check below sees only the remaining
        // tasks.
        tasks.RemoveAll(t => t.t_PathName == pathName);

        if (affectsActiveRuntime && tasks.Count > 0)
        {
            currentCoroutine = StartCoroutine(WaitMove());
        }
    }

    /// <summary>
    /// Clears the grid marks this vehicle left along its path and teleports it home. Cells marked
    /// isGoods while carrying are cleared only where the map has no goods registered, so stored
    /// goods keep their mark. The carried GameObject is only dropped from goods, not moved or
    /// recycled.
    /// </summary>
    void ResetStateAfterRemoveTask()
    {
        var nodes = gridMap.nodesMap[layer];
        var cancelledGoods = goods;
        int clearedTransientGoodsCount = 0;

        foreach (var node in path)
        {
            node.hasCar = false;
            if (cancelledGoods != null && node.isGoods)
            {
                var goodsNode = gridMap.GetGoods(layer, (node.x, node.y));
                if (goodsNode == null)
                {
                    node.isGoods = false;
                    clearedTransientGoodsCount++;
                }
            }
        }

        // Bounds check before clearing the current cell's hasCar.
        if (pos.Item1 >= 0 && pos.Item1 < nodes.GetLength(0) &&
            pos.Item2 >= 0 && pos.Item2 < nodes.GetLength(1))
        {
            nodes[pos.Item1, pos.Item2].hasCar = false;
        }

        SetCurrentPos(startPos);
        currentIndex = 0;
        path.Clear();

        goods = null;
        goodsOperationVersion++;
        isWaitingForGoods = false;
        isTakingGoods = false;
        isPuttingGoods = false;
        currentCoroutine = null;
        isStart = false;
        isMove = false;
        isReturningHome = false;
        returnInterruptPending = false;
        currentPathName = null;
        axisMoveType = AxisMoveType.X;

        transform.localPosition = initialLocalPosition;
        if (x != null)
        {
            SetLocalY(x.transform, -0.04f);
        }
        if (z != null)
        {
            SetLocalY(z.transform, -0.015f);
        }
        if (ding != null)
        {
            ding.transform.DOKill();
            SetLocalY(ding.transform, 0.044f);
        }

        // Re-mark home as occupied, then let the map recompute occupancy for the layer.
        nodes[startPos.Item1, startPos.Item2].hasCar = true;
        gridMap.ReconcileRgvOccupancy(layer);

        Debug.Log("[SXRGV][RGV][RemoveTaskReset] layer:" + layer +
            " pos:" + pos +
            " clearedTransientGoods:" + clearedTransientGoodsCount);
    }

    /// <summary>
    /// Begins tasks[0] by pathfinding from the current cell to its startPos. If no path exists yet,
    /// FindPath keeps retrying every 5 seconds.
    /// </summary>
    void StartTask()
    {
        isReturningHome = false;
        returnInterruptPending = false;
        if (tasks.Count == 0)
        {
            isMove = false;
            isStart = false;
            Debug.LogError("任务为空1");
            return;
        }
        var task = tasks[0];
        currentPathName = tasks[0].t_PathName;
        DebugHomePosition("TaskStart");
        var nodes = gridMap.nodesMap[layer];

        // The row and col resolved from the local position are only logged here.
        gridMap.TryPositionToRowCol(transform.localPosition, out int row, out int col);
        Debug.Log( "Rgv:"+pos.Item1 + "," + pos.Item2 +" layer:"+layer+" row"+row+" col"+col);
        var gridDatas = AStarPathfinding.FindPath(gridMap, nodes[pos.Item1, pos.Item2], nodes[task.startPos.Item1, task.startPos.Item2], this, layer);
        if (gridDatas == null)
        {
            currentCoroutine = StartCoroutine(FindPath(task.startPos, true));
            return;
        }
        StartPath(gridDatas, task.startPos, "ToGoods");
    }


    /// <summary>
    /// The one-argument form retries until a path is found.
    /// </summary>
    IEnumerator FindPath((int, int) targetPos)
    {
        yield return CheckFindPath(targetPos, true);
    }

    IEnumerator FindPath((int, int) targetPos, bool waitUntilPathFound)
    {
        yield return CheckFindPath(targetPos, waitUntilPathFound);
    }


    /// <summary>
    /// Loops until a path to targetPos starts, or, when waitUntilPathFound is false, until the
    /// first attempt fails. Recovery runs once per distinct target. For example, if (3,4) fails and
    /// recovery reassigns it to (5,4), the loop retries at once. If (5,4) then fails, recovery runs
    /// once for it, and later failures only log and wait PathRetryIntervalSeconds.
    /// </summary>
    IEnumerator CheckFindPath((int, int) targetPos, bool waitUntilPathFound)
    {
        var lastRecoveryTarget = (-1, -1);
        while (true)
        {
            var nodes = gridMap.nodesMap[layer];
            var foundGridDatas = AStarPathfinding.FindPath(gridMap, nodes[pos.Item1, pos.Item2], nodes[targetPos.Item1, targetPos.Item2], this, layer);
            if (foundGridDatas != null)
            {
                // The stage is only a log label taken from the current state.
                string stage = isReturningHome ? "ReturnHome" :
                    goods != null ? "CarryToTarget" : "ToGoodsRetry";
                // Clear the handle before StartPath, because OnMove may start and store a new
                // coroutine.
                currentCoroutine = null;
                StartPath(foundGridDatas, targetPos, stage);
                yield break;
            }

            if (targetPos != lastRecoveryTarget)
            {
                lastRecoveryTarget = targetPos;
                if (TryRecoverFailedPath(ref targetPos, out bool pathStarted))
                {
                    if (pathStarted)
                    {
                        yield break;
                    }

                    continue;
                }
            }
            Debug.LogError("RGV寻路失败，等待重试。layer:" + layer +
                " path:" + currentPathName +
                " start:" + pos +
                " target:" + targetPos +
                " hasGoods:" + (goods != null) +
                " taskGoods:" + (tasks.Count > 0 ? FormatGoods(tasks[0].goods) : "none") +
                " currentGoods:" + FormatGoods(goods) +
                " detail:" + gridMap.DebugRgvPathFail(layer, pos, targetPos, this));
            // Without waiting (the trip home) the vehicle stays where it is and goes idle.
            if (!waitUntilPathFound)
            {
                isReturningHome = false;
                isStart = false;
                isMove = false;
                yield break;
            }
            isMove = false;
            yield return new WaitForSeconds(PathRetryIntervalSeconds);
        }
    }

    /// <summary>
    /// Returns true with pathStarted when the same target became reachable after reconciling the
    /// grid. It returns true without pathStarted when pathRecoveryFunction moved the head task's
    /// endPos, which is written back through targetPos, and false otherwise. Reassignment is tried
    /// only while carrying goods toward tasks[0].endPos with a recovery function set.
    /// </summary>
    bool TryRecoverFailedPath(ref (int, int) targetPos, out bool pathStarted)
    {
        pathStarted = false;
        var failedTarget = targetPos;
        ReconcileGridStateForPathRecovery(failedTarget);

        var nodes = gridMap.nodesMap[layer];
        var sameTargetPath = AStarPathfinding.FindPath(gridMap,
            nodes[pos.Item1, pos.Item2],
            nodes[failedTarget.Item1, failedTarget.Item2],
            this, layer);
        if (sameTargetPath != null)
        {
            currentCoroutine = null;
            StartPath(sameTargetPath, failedTarget, "RecoveredSameTarget");
            pathStarted = true;
            Debug.Log("[SXRGV][PathRecovery][OriginalTargetRetry] result:success layer:" + layer +
                " path:" + currentPathName +
                " current:" + pos +
                " target:" + failedTarget);
            return true;
        }

        if (isReturningHome ||
            goods == null ||
            tasks.Count == 0 ||
            tasks[0].endPos != failedTarget ||
            tasks[0].pathRecoveryFunction == null)
        {
            Debug.LogWarning("[SXRGV][PathRecovery][OriginalTargetRetry] result:failed layer:" + layer +
                " path:" + currentPathName +
                " current:" + pos +
                " target:" + failedTarget +
                " canReassign:false");
            return false;
        }

        var task = tasks[0];
        // The function must report success and actually change endPos; returning true with the
        // same endPos still counts as failure.
        if (!task.pathRecoveryFunction(this) ||
            task.endPos == failedTarget)
        {
            Debug.LogWarning("[SXRGV][PathRecovery][Failed] layer:" + layer +
                " path:" + currentPathName +
                " current:" + pos +
                " target:" + failedTarget);
            return false;
        }

        targetPos = task.endPos;
        Debug.Log("[SXRGV][PathRecovery][TargetReassigned] layer:" + layer +
            " path:" + currentPathName +
            " current:" + pos +
            " previous:" + failedTarget +
            " selected:" + targetPos);
        return true;
    }

    /// <summary>
    /// Re-derives pos from the vehicle's actual local position and clears hasCar and transient
    /// isGoods marks along the old path. It then marks the resolved cell, snaps the vehicle to it
    /// and recomputes layer occupancy. A carried load marks its cell isGoods.
    /// </summary>
    void ReconcileGridStateForPathRecovery((int, int) failedTarget)
    {
        var previousPos = pos;
        CancelActiveMovement("path-recovery");

        var nodes = gridMap.nodesMap[layer];
        int clearedTransientGoodsCount = 0;
        // pos stores (col, row): Item1 indexes the first dimension of nodes, so col is checked
        // against GetLength(0). If the position does not resolve, the previous pos is kept.
        if (gridMap.TryPositionToRowCol(transform.localPosition,
                out int row,
                out int col) &&
            col >= 0 && col < nodes.GetLength(0) &&
            row >= 0 && row < nodes.GetLength(1))
        {
            SetCurrentPos((col, row));
        }

        foreach (var node in path)
        {
            node.hasCar = false;
            if (goods != null && node.isGoods &&
                gridMap.GetGoods(layer, (node.x, node.y)) == null)
            {
                node.isGoods = false;
                clearedTransientGoodsCount++;
            }
        }

        var currentNode = nodes[pos.Item1, pos.Item2];
        currentNode.hasCar = true;
        if (goods != null)
        {
            currentNode.isGoods = true;
        }
        var localPos = currentNode.position;
        localPos.y = initialLocalPosition.y;
        transform.localPosition = localPos;

        path.Clear();
        currentIndex = 0;
        isMove = false;
        gridMap.ReconcileRgvOccupancy(layer);

        Debug.Log("[SXRGV][PathRecovery][GridReconciled] layer:" + layer +
            " path:" + currentPathName +
            " previous:" + previousPos +
            " resolved:" + pos +
            " target:" + failedTarget +
            " hasGoods:" + (goods != null) +
            " clearedTransientGoods:" + clearedTransientGoodsCount);
    }

    /// <summary>
    /// Polls the map once per second until RGVCanMove allows this vehicle, then starts the head
    /// task.
    /// </summary>
    IEnumerator WaitMove()
    {
        while (!gridMap.RGVCanMove(layer, this))
        {
            yield return new WaitForSeconds(ReturnHomeDelaySeconds);
        }
        currentCoroutine = null;
        isStart = true;
        isMove = true;
        StartTask();
    }

    /// <summary>
    /// Runs at each cell boundary and updates pos. At the last cell it decides what arrival means:
    /// home reached, wait to load, replan to the pickup cell, or unload. Before that it switches
    /// axis pose if the next step changes axis, then moves.
    /// </summary>
    public void OnMove()
    {
        if (path.Count == 0)
        {
            isStart = false;
            isMove = false;
            Debug.LogError("路径为空");
            return;
        }

        isMove = true;
        var currentGrid = path[currentIndex];
        SetCurrentPos((currentGrid.x, currentGrid.y));

        if (TryCompletePendingReturnHomeInterruption())
        {
            return;
        }

        if (currentIndex == path.Count - 1)
        {
            if (isReturningHome)
            {
                DebugHomePosition("ReturnComplete");
                isReturningHome = false;
                if (tasks.Count > 0)
                {
                    StartTask();
                    return;
                }
                isMove = false;
                isStart = false;
                return;
            }

            if (tasks.Count == 0)
            {
                isMove = false;
                isStart = false;
                return;
            }

            var nodes = gridMap.nodesMap[layer];
            if (goods == null)
            {
                // The path ended on a cell other than the head task's pickup cell, so pathfind
                // there again.
                if (currentGrid.x != tasks[0].startPos.Item1 ||
                    currentGrid.y != tasks[0].startPos.Item2)
                {
                    isWaitingForGoods = false;
                    currentCoroutine = StartCoroutine(FindPath(tasks[0].startPos, true));
                    return;
                }

                // These flags keep repeated arrivals from starting a second WaitGoods.
                if (!isWaitingForGoods && !isTakingGoods)
                {
                    isWaitingForGoods = true;
                    currentCoroutine = StartCoroutine(WaitGoods((currentGrid.x, currentGrid.y)));
                }
                return;
            }

            if (goods != null)
            {
                PutGoods();
                return;
            }
        }

        if (currentIndex < 0)
        {
            Debug.LogError("路径错误");
            return;
        }

        var nextGrid = path[currentIndex + 1];
        // An axis change costs the 4-second pose switch before moving; on the same axis the
        // vehicle moves at once.
        var nextMoveType = GetAxisMoveType(currentGrid, nextGrid);
        if (nextMoveType != axisMoveType)
        {
            if (nextMoveType == AxisMoveType.X)
            {
                OnXMove(MoveCurrentAxisSegment);
            }
            else if (nextMoveType == AxisMoveType.Z)
            {
                OnZove(MoveCurrentAxisSegment);
            }
        }
        else
        {
            MoveCurrentAxisSegment();
        }
    }

    /// <summary>
    /// Tweens from currentIndex to the farthest cell reachable without an axis change. Only an
    /// empty vehicle that is not returning home merges cells; loaded or returning, it advances one
    /// cell per tween. Example: cells 0→1→2 on one axis and a turn at 2→3, starting at index 0,
    /// give endIndex 2 when empty and 1 when loaded.
    /// </summary>
    void MoveCurrentAxisSegment()
    {
        if (TryCompletePendingReturnHomeInterruption())
        {
            return;
        }

        if (currentIndex >= path.Count - 1)
        {
            OnMove();
            return;
        }

        int startIndex = currentIndex;
        var segmentMoveType = GetAxisMoveType(path[currentIndex], path[currentIndex + 1]);
        int endIndex = currentIndex + 1;
        while (goods == null &&
            !isReturningHome &&
            endIndex < path.Count - 1 &&
            GetAxisMoveType(path[endIndex], path[endIndex + 1]) == segmentMoveType)
        {
            endIndex++;
        }

        var targetPos = path[endIndex];
        // A loaded vehicle must not enter a cell holding goods. If the next cell holds goods, it
        // stops and replans to the delivery cell.
        if (goods != null && targetPos.isGoods)
        {
            Debug.LogWarning("[SXRGV][Path][ReplanBlocked] layer:" + layer +
                " path:" + currentPathName +
                " current:" + pos +
                " blocked:" + (targetPos.x, targetPos.y) +
                " target:" + tasks[0].endPos);
            isMove = false;
            currentCoroutine = StartCoroutine(FindPath(tasks[0].endPos));
            return;
        }

        var targetLocalPos = targetPos.position;
        targetLocalPos.y = initialLocalPosition.y;
        // The map computes the duration from the two positions; the ease is linear.
        float moveDuration = gridMap.GetCarMoveDuration(transform.localPosition, targetLocalPos);
        int version = movementVersion;
        currentMoveTween?.Kill();
        var moveTween = transform.DOLocalMove(targetLocalPos, moveDuration).SetEase(Ease.Linear);
        currentMoveTween = moveTween;
        moveTween.OnComplete(() =>
        {
            if (currentMoveTween == moveTween)
            {
                currentMoveTween = null;
            }

            // Movement was cancelled or restarted after this tween began, so grid marks and index
            // are left alone.
            if (version != movementVersion)
            {
                Debug.LogWarning("[SXRGV][Move][StaleCallbackIgnored] layer:" + layer +
                    " path:" + currentPathName + " pos:" + pos + " target:" + (targetPos.x, targetPos.y));
                return;
            }

            // Release each cell passed in this segment; while carrying, also clear the goods mark
            // the load left on it.
            for (int i = startIndex; i < endIndex; i++)
            {
                path[i].hasCar = false;
                if (goods != null)
                {
                    path[i].isGoods = false;
                }
            }

            targetPos.hasCar = true;
            SetCurrentPos((targetPos.x, targetPos.y));

            if (goods != null)
            {
                // On a loaded trip, startIndex 0 is the first leg after loading.
                if (startIndex == 0)
                {
                    Debug.Log("取货成功");
                }
                targetPos.isGoods = true;
            }

            currentIndex = endIndex;
            if (currentIndex < path.Count)
            {
                OnMove();
            }
        }).SetId(currentPathName);
    }

    /// <summary>
    /// Waits on the pickup cell, polling every second, until the map says the goods can be taken
    /// here and carried to endPos, then calls GetGoods. It leaves early if the head task changes or
    /// has no goods, and if the task's startPos moves it pathfinds there. The waitingGoods null
    /// check also fails once the goods object is destroyed, since Unity compares destroyed objects
    /// as null.
    /// </summary>
    IEnumerator WaitGoods((int, int) pos)
    {
        if (tasks.Count == 0 || tasks[0].goods == null)
        {
            isWaitingForGoods = false;
            currentCoroutine = null;
            isMove = false;
            isStart = false;
            yield break;
        }

        var waitingTask = tasks[0];
        var waitingGoods = waitingTask.goods;
        float nextBlockedLogTime = 0f;
        while (tasks.Count > 0 && tasks[0] == waitingTask && waitingGoods != null)
        {
            if (waitingTask.startPos != pos)
            {
                isWaitingForGoods = false;
                currentCoroutine = null;
                currentCoroutine = StartCoroutine(FindPath(waitingTask.startPos, true));
                yield break;
            }

            bool station = gridMap.CanTakeGoods(layer, pos.Item1, pos.Item2, waitingGoods.transform.position);
            bool route = station && gridMap.CanRgvCarryGoods(layer, pos, waitingTask.endPos, this, waitingGoods);
            if (station && route)
            {
                break;
            }

            // Blocked-route warnings are limited to one per 5 seconds.
            if (station && Time.time >= nextBlockedLogTime)
            {
                nextBlockedLogTime = Time.time + 5f;
                Debug.LogWarning("[SXRGV][Pickup][RouteBlockedBeforePickup] layer:" + layer +
                    " path:" + waitingTask.t_PathName +
                    " transfer:" + pos +
                    " target:" + waitingTask.endPos +
                    " goods:" + FormatGoods(waitingGoods));
            }
            yield return new WaitForSeconds(1f);
        }

        if (tasks.Count == 0 || tasks[0] != waitingTask || waitingGoods == null)
        {
            isWaitingForGoods = false;
            currentCoroutine = null;
            yield break;
        }

        isWaitingForGoods = false;
        currentCoroutine = null;
        GetGoods(waitingGoods.transform);
    }

    /// <summary>
    /// Returns X when the two cells' position.x values differ exactly; anything else, including
    /// identical positions, counts as Z.
    /// </summary>
    AxisMoveType GetAxisMoveType(GridData pos, GridData tar)
    {
        if (pos.position.x != tar.position.x)
        {
            return AxisMoveType.X;
        }
        else
        {
            return AxisMoveType.Z;
        }

    }
    /// <summary>
    /// Loads the head task's goods. Mismatched and duplicate requests are rejected. Otherwise ding
    /// rises to 0.074 over 2 seconds, and the callback re-checks version, task and route before
    /// taking the goods and pathfinding to endPos. A route that closed during the lift sends the
    /// vehicle back to WaitGoods.
    /// </summary>
    public void GetGoods(Transform trans)
    {
        if (trans == null || tasks.Count == 0)
        {
            return;
        }
        SxRGVTask task = tasks[0];
        var expectedGoods = trans.gameObject;
        if (task.goods != expectedGoods)
        {
            Debug.LogError("[SXRGV][Pickup][OwnerMismatch] layer:" + layer +
                " path:" + task.t_PathName +
                " taskGoods:" + FormatGoods(task.goods) +
                " requestedGoods:" + FormatGoods(expectedGoods));
            return;
        }

        if (isTakingGoods || isPuttingGoods || goods != null)
        {
            Debug.LogWarning("[SXRGV][Pickup][DuplicateIgnored] layer:" + layer +
                " path:" + task.t_PathName +
                " requestedGoods:" + FormatGoods(expectedGoods) +
                " currentGoods:" + FormatGoods(goods) +
                " taking:" + isTakingGoods + " putting:" + isPuttingGoods);
            return;
        }

        isWaitingForGoods = false;
        isTakingGoods = true;
        // Capture the bumped version so that a reset or removal during the lift turns the callback
        // into a no-op.
        int operationVersion = ++goodsOperationVersion;
        var taskPathName = task.t_PathName;
        ding.transform.DOLocalMoveY(0.074f, 2).OnComplete(() =>
        {
            if (operationVersion != goodsOperationVersion)
            {
                Debug.LogWarning("[SXRGV][Pickup][StaleCallbackIgnored] layer:" + layer +
                    " path:" + taskPathName +
                    " goods:" + FormatGoods(expectedGoods) +
                    " reason:operation-invalidated");
                return;
            }

            if (tasks.Count == 0 || tasks[0] != task || task.goods != expectedGoods)
            {
                isTakingGoods = false;
                Debug.LogWarning("[SXRGV][Pickup][StaleCallbackIgnored] layer:" + layer +
                    " path:" + taskPathName +
                    " goods:" + FormatGoods(expectedGoods) +
                    " reason:task-changed");
                return;
            }

            if (!gridMap.CanRgvCarryGoods(layer, pos, task.endPos, this, expectedGoods))
            {
                isTakingGoods = false;
                Debug.LogWarning("[SXRGV][Pickup][RouteChangedDuringPickup] layer:" + layer +
                    " path:" + taskPathName +
                    " transfer:" + pos +
                    " target:" + task.endPos +
                    " goods:" + FormatGoods(expectedGoods));
                isWaitingForGoods = true;
                currentCoroutine = StartCoroutine(WaitGoods(pos));
                return;
            }

            isTakingGoods = false;
            // SetParent keeps the goods' world position and makes them follow ding.
            expectedGoods.transform.SetParent(ding.transform);
            goods = expectedGoods;
            gridMap.NotifyWarehouseTaskOnRgv(task.runtimeTaskId);
            var nodes = gridMap.nodesMap[layer];
            // The pickup cell no longer holds goods; the carrying path marks cells itself.
            nodes[pos.Item1, pos.Item2].isGoods = false;
            nodes[pos.Item1, pos.Item2].isPreGoods = false;
            // The start callback runs after the goods are attached and before the path to endPos
            // is searched.
            InvokeTaskStartSafely(task);
            currentCoroutine = StartCoroutine(FindPath(task.endPos));

        }).SetId(taskPathName);
    }

    /// <summary>
    /// Logs only: it compares the home cell, pos, the cell resolved from the local position, and
    /// the offsets to the home node and to initialLocalPosition.
    /// </summary>
    void DebugHomePosition(string stage)
    {
        var nodes = gridMap.nodesMap[layer];
        var home = nodes[startPos.Item1, startPos.Item2];
        bool resolved = gridMap.TryPositionToRowCol(transform.localPosition, out int row, out int col);
        Debug.Log("[SXRGV][Home][" + stage + "] layer:" + layer +
            " path:" + currentPathName +
            " logicalHome:" + startPos +
            " currentGrid:" + pos +
            " resolvedGrid:" + (resolved ? "(" + col + "," + row + ")" : "failed") +
            " local:" + transform.localPosition.ToString("F3") +
            " nodeLocal:" + home.position.ToString("F3") +
            " initialLocal:" + initialLocalPosition.ToString("F3") +
            " deltaToNode:" + (transform.localPosition - home.position).ToString("F3") +
            " deltaToInitial:" + (transform.localPosition - initialLocalPosition).ToString("F3"));
    }

    /// <summary>
    /// Logs the route with each cell's flags.
    /// </summary>
    void DebugPath(string stage, (int, int) targetPos, List<GridData> gridPath)
    {
        string route = string.Join(" -> ", gridPath.Select(node =>
            "(" + node.x + "," + node.y + "){type:" + node.type +
            " main:" + node.isMainTrack +
            " transfer:" + node.isTiShengJiTransfer +
            " goods:" + node.isGoods +
            " pre:" + node.isPreGoods +
            " car:" + node.hasCar + "}"));
        Debug.Log("[SXRGV][Path][" + stage + "] layer:" + layer +
            " path:" + currentPathName +
            " start:" + pos +
            " target:" + targetPos +
            " hasGoods:" + (goods != null) +
            " route:" + route);
    }

    /// <summary>
    /// Sets pos and keeps the Inspector mirror in sync.
    /// </summary>
    void SetCurrentPos((int, int) value)
    {
        pos = value;
        editorCurrentPos = new Vector2Int(value.Item1, value.Item2);
    }

    public string DebugLog()
    {
        return "Rgv:" + pos.Item1 + "," + pos.Item2 + " layer:" + layer + " tasks:" + tasks.Count;
    }
    /// <summary>
    /// Unloads at the current cell. After ownership and duplicate checks, ding lowers to 0.044 over
    /// 2 seconds. The callback then marks the cell isGoods, reparents the goods keeping world
    /// position, runs the end callback, removes the task, and starts the next task or a return
    /// home.
    /// </summary>
    public void PutGoods()
    {
        if (goods == null || tasks.Count == 0)
        {
            return;
        }

        var task = tasks[0];
        var deliveredGoods = goods;
        if (task.goods != deliveredGoods)
        {
            Debug.LogError("[SXRGV][PutGoods][OwnerMismatch] layer:" + layer +
                " path:" + task.t_PathName +
                " taskGoods:" + FormatGoods(task.goods) +
                " currentGoods:" + FormatGoods(deliveredGoods) +
                " pos:" + pos);
            // An ownership mismatch stops here with isMove cleared and no further step scheduled.
            isMove = false;
            return;
        }

        if (isPuttingGoods)
        {
            Debug.LogWarning("[SXRGV][PutGoods][DuplicateIgnored] layer:" + layer +
                " path:" + task.t_PathName +
                " goods:" + FormatGoods(deliveredGoods) +
                " pos:" + pos);
            return;
        }

        isPuttingGoods = true;
        int operationVersion = ++goodsOperationVersion;
        var taskPathName = task.t_PathName;
        ding.transform.DOLocalMoveY(0.044f, 2).OnComplete(() =>
        {
            if (operationVersion != goodsOperationVersion)
            {
                Debug.LogWarning("[SXRGV][PutGoods][StaleCallbackIgnored] layer:" + layer +
                    " path:" + taskPathName +
                    " goods:" + FormatGoods(deliveredGoods) +
                    " reason:operation-invalidated");
                return;
            }

            if (tasks.Count == 0 || tasks[0] != task ||
                goods != deliveredGoods || task.goods != deliveredGoods)
            {
                isPuttingGoods = false;
                Debug.LogWarning("[SXRGV][PutGoods][StaleCallbackIgnored] layer:" + layer +
                    " path:" + taskPathName +
                    " goods:" + FormatGoods(deliveredGoods) +
                    " reason:task-changed");
                return;
            }

            isPuttingGoods = false;
            gridMap.nodesMap[layer][pos.Item1, pos.Item2].isGoods = true;
            // keepGoodsInWarehouseAfterPut decides whether the goods go under the map's goods
            // transform or to the scene root.
            if (task.keepGoodsInWarehouseAfterPut)
            {
                deliveredGoods.transform.SetParent(gridMap.GetGoodsTransform(), true);
            }
            else
            {
                deliveredGoods.transform.SetParent(null, true);
            }
            goods = null;
            // The task is removed after the end callback, whose exceptions are caught, so a
            // throwing callback does not stop the queue.
            InvokeTaskEndSafely(task, deliveredGoods);
            tasks.Remove(task);
            if (tasks.Count > 0)
            {
                StartTask();
            }
            else
            {
                // 放货延迟
                isReturningHome = true;
                // With isReturningHome already set, a task arriving through SetTask during the
                // delay interrupts the return.
                returnInterruptPending = false;
                currentCoroutine = StartCoroutine(WaitBeforeReturnHome());
            }

        }).SetId(taskPathName);
    }

    /// <summary>
    /// Runs startFunction. An exception is reported to the map as a failure of this task's
    /// runtimeTaskId and logged, and loading carries on.
    /// </summary>
    void InvokeTaskStartSafely(SxRGVTask task)
    {
        if (task == null)
        {
            return;
        }

        try
        {
            task.startFunction?.Invoke();
        }
        catch (System.Exception ex)
        {
            gridMap.NotifyWarehouseTaskFailure(task.runtimeTaskId,
                "RgvStartCallback:" + ex.Message);
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// Same as InvokeTaskStartSafely, for endFunction with the delivered goods.
    /// </summary>
    void InvokeTaskEndSafely(SxRGVTask task, GameObject deliveredGoods)
    {
        if (task == null)
        {
            return;
        }

        try
        {
            task.endFunction?.Invoke(deliveredGoods);
        }
        catch (System.Exception ex)
        {
            gridMap.NotifyWarehouseTaskFailure(task.runtimeTaskId,
                "RgvEndCallback:" + ex.Message);
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// After a 1-second pause, starts any task queued in the meantime. Otherwise it pathfinds home
    /// once without waiting; if home is unreachable, the vehicle stays idle where it is.
    /// </summary>
    IEnumerator WaitBeforeReturnHome()
    {
        yield return new WaitForSeconds(ReturnHomeDelaySeconds);
        currentCoroutine = null;
        if (tasks.Count > 0)
        {
            isReturningHome = false;
            returnInterruptPending = false;
            StartTask();
            yield break;
        }

        DebugHomePosition("ReturnStart");
        currentCoroutine = StartCoroutine(FindPath(startPos, false));
    }


    /// <summary>
    /// Name plus instance id, so that goods with the same name can be told apart in logs.
    /// </summary>
    static string FormatGoods(GameObject goodsObject)
    {
        if (goodsObject == null)
        {
            return "null";
        }
        return goodsObject.name + "#" + goodsObject.GetInstanceID();
    }
    /// <summary>
    /// Task queue: tasks[0] is the active task and the others wait their turn.
    /// </summary>
    public List<SxRGVTask> tasks = new List<SxRGVTask>();
    /// <summary>
    /// Cells of the current route; path[0] is the cell the route started from.
    /// </summary>
    private List<GridData> path = new List<GridData>();
}
