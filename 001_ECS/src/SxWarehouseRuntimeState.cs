/*
 * Tracks each warehouse goods task as a SxWarehouseTaskContext keyed by a runtime task id, with a
 * second index from the goods' Unity instance id to that task id. The register methods create or
 * update a context, and BindPlan attaches the planned grid task, sxRgv and TiShengjI. Transition,
 * Fail, MarkDispatchFailed and Complete then move the context's phase and owner, logging each
 * step. Complete and CancelPath drop contexts from both indexes, and Clear empties everything and
 * hands the goods back for recycling. Contexts are added only through AddContext and removed
 * through RemoveContext or Clear, so the two dictionaries stay in step.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marker component kept on tracked goods. AddContext adds it if it is missing and resets
/// IsExternal, and Complete sets IsExternal when the final owner is External.
/// </summary>
public sealed class SxWarehouseManagedGoods : MonoBehaviour
{
    public bool IsExternal { get; private set; }

    public void SetManaged() { IsExternal = false; }
    public void MarkExternal() { IsExternal = true; }
}

/// <summary>
/// Mutable record of one goods task, shared by reference: callers of TryGet and the snapshot lists
/// hold the same instance this class updates.
/// </summary>
public sealed class SxWarehouseTaskContext
{
    /// <summary>
    /// Assigned from a counter that starts at 1, so 0 never names a live task; TryGet rejects ids
    /// of 0 or below.
    /// </summary>
    public long runtimeTaskId;
    /// <summary>
    /// Set by BindPlan and reset to 0 by MarkDispatchFailed when the plan is dropped.
    /// </summary>
    public long gridTaskId;
    public string pathName;
    public GameObject goods;
    public SxWarehouseTaskDirection direction;
    public SxWarehouseTaskPhase phase;
    public SxWarehouseGoodsOwner owner;
    public (int x, int y) liftPos;
    public (int x, int y) sourcePos;
    /// <summary>
    /// Both transferPos and targetPos start at (-1, -1) from AddContext until BindPlan supplies the
    /// plan.
    /// </summary>
    public (int x, int y) transferPos;
    public (int x, int y) targetPos;
    public int targetLayer;
    public sxRgv rgv;
    public TiShengjI lift;
    /// <summary>
    /// Counts MarkDispatchFailed calls since the last BindPlan, which resets it to 0.
    /// </summary>
    public int dispatchFailureCount;
    public string lastFailure;
    /// <summary>
    /// Time.realtimeSinceStartup at creation and at each Transition, so it is unaffected by
    /// Time.timeScale.
    /// </summary>
    public float lastChangedAt;
}

public sealed class SxWarehouseRuntimeState
{
    private readonly Dictionary<long, SxWarehouseTaskContext> tasks = new Dictionary<long, SxWarehouseTaskContext>();
    /// <summary>
    /// Maps a goods instance id to its runtime task id, so a GameObject finds its task without
    /// scanning every context.
    /// </summary>
    private readonly Dictionary<int, long> taskIdByGoods = new Dictionary<int, long>();
    /// <summary>
    /// Last id handed out. It is pre-incremented, so the first task gets 1, and Clear sets it back
    /// to 0 so numbering restarts.
    /// </summary>
    private long nextRuntimeTaskId;

    public int Count => tasks.Count;

    /// <summary>
    /// Creates an Inbound context in PendingInbound for new goods. A repeat arrival for goods still
    /// in PendingInbound only refreshes the path and positions. Goods already past that phase keep
    /// their context untouched, and a warning is logged.
    /// </summary>
    public SxWarehouseTaskContext RegisterInboundArrival(GameObject goods, string pathName, (int x, int y) liftPos, (int x, int y) sourcePos)
    {
        if (TryGetByGoods(goods, out var existing))
        {
            if (existing.phase != SxWarehouseTaskPhase.PendingInbound)
            {
                Debug.LogWarning($"[SXRGV][RuntimeState] Duplicate inbound arrival ignored. task:{existing.runtimeTaskId} phase:{existing.phase}");
                return existing;
            }

            existing.pathName = pathName;
            existing.liftPos = liftPos;
            existing.sourcePos = sourcePos;
            // Phase and owner stay the same, so this call only stamps lastChangedAt and logs the
            // refresh.
            Transition(existing, existing.phase, existing.owner, "InboundArrivalUpdated");
            return existing;
        }

        return AddContext(goods, pathName, SxWarehouseTaskDirection.Inbound, SxWarehouseTaskPhase.PendingInbound,
            SxWarehouseGoodsOwner.PendingInbound, liftPos, sourcePos);
    }

    /// <summary>
    /// Unlike the inbound case, an existing context in any phase is reused and forced to Outbound,
    /// WaitingRgv and Grid ownership. Otherwise a new context starts in that state directly.
    /// </summary>
    public SxWarehouseTaskContext RegisterOutbound(GameObject goods, string pathName, (int x, int y) liftPos, (int x, int y) sourcePos)
    {
        if (TryGetByGoods(goods, out var existing))
        {
            existing.pathName = pathName;
            existing.liftPos = liftPos;
            existing.sourcePos = sourcePos;
            existing.direction = SxWarehouseTaskDirection.Outbound;
            Transition(existing, SxWarehouseTaskPhase.WaitingRgv, SxWarehouseGoodsOwner.Grid, "OutboundRegistered");
            return existing;
        }

        return AddContext(goods, pathName, SxWarehouseTaskDirection.Outbound, SxWarehouseTaskPhase.WaitingRgv,
            SxWarehouseGoodsOwner.Grid, liftPos, sourcePos);
    }

    public bool TryGet(long runtimeTaskId, out SxWarehouseTaskContext context)
    {
        context = null;
        // The short-circuit keeps ids of 0 or below away from the dictionary; context stays null
        // on a false result.
        return runtimeTaskId > 0 && tasks.TryGetValue(runtimeTaskId, out context);
    }

    public bool TryGetByGoods(GameObject goods, out SxWarehouseTaskContext context)
    {
        context = null;
        if (goods == null || !taskIdByGoods.TryGetValue(goods.GetInstanceID(), out var runtimeTaskId)) return false;
        if (tasks.TryGetValue(runtimeTaskId, out context)) return true;
        // A goods mapping whose task is gone is stale; dropping it here keeps the index in step
        // with tasks.
        taskIdByGoods.Remove(goods.GetInstanceID());
        return false;
    }

    /// <summary>
    /// Stores the planned grid task, layer, positions and machines, and clears earlier failure
    /// data. It then advances by direction: Inbound goes to WaitingRgv owned by Grid, Outbound to
    /// WaitingLift owned by TiShengJi.
    /// </summary>
    public void BindPlan(SxWarehouseTaskContext context, long gridTaskId, int targetLayer,
        (int x, int y) transferPos, (int x, int y) targetPos, sxRgv rgv, TiShengjI lift)
    {
        if (context == null) return;
        context.gridTaskId = gridTaskId;
        context.targetLayer = targetLayer;
        context.transferPos = transferPos;
        context.targetPos = targetPos;
        context.rgv = rgv;
        context.lift = lift;
        context.dispatchFailureCount = 0;
        context.lastFailure = null;
        Transition(context,
            context.direction == SxWarehouseTaskDirection.Inbound
                ? SxWarehouseTaskPhase.WaitingRgv
                : SxWarehouseTaskPhase.WaitingLift,
            context.direction == SxWarehouseTaskDirection.Inbound
                ? SxWarehouseGoodsOwner.Grid
                : SxWarehouseGoodsOwner.TiShengJi,
            "PlanBound");
    }

    public void MarkDispatching(SxWarehouseTaskContext context)
    {
        Transition(context, SxWarehouseTaskPhase.Dispatching, SxWarehouseGoodsOwner.PendingInbound, "Dispatching");
    }

    /// <summary>
    /// Undoes BindPlan's plan fields and returns the task to PendingInbound. An Inbound task with
    /// goods therefore shows up again in GetPendingInboundSnapshot for another dispatch attempt.
    /// The reason becomes both lastFailure and the log reason.
    /// </summary>
    public void MarkDispatchFailed(SxWarehouseTaskContext context, string reason)
    {
        if (context == null) return;
        context.dispatchFailureCount++;
        context.lastFailure = reason;
        context.gridTaskId = 0;
        context.rgv = null;
        context.lift = null;
        Transition(context, SxWarehouseTaskPhase.PendingInbound, SxWarehouseGoodsOwner.PendingInbound, reason);
    }

    public void Transition(long runtimeTaskId, SxWarehouseTaskPhase phase, SxWarehouseGoodsOwner owner, string reason)
    {
        if (TryGet(runtimeTaskId, out var context)) Transition(context, phase, owner, reason);
    }

    /// <summary>
    /// Keeps the current owner and ignores unknown ids. Unlike Complete, it leaves the context
    /// registered.
    /// </summary>
    public void Fail(long runtimeTaskId, string reason)
    {
        if (!TryGet(runtimeTaskId, out var context)) return;
        context.lastFailure = reason;
        Transition(context, SxWarehouseTaskPhase.Failed, context.owner, reason);
    }

    /// <summary>
    /// Applies the final phase and owner so the log shows them, and tags goods that leave as
    /// External. It then removes the context, so later lookups by id or goods miss. Goods without a
    /// SxWarehouseManagedGoods component are skipped through ?.
    /// </summary>
    public void Complete(long runtimeTaskId, SxWarehouseTaskPhase phase, SxWarehouseGoodsOwner owner, string reason)
    {
        if (!TryGet(runtimeTaskId, out var context)) return;
        Transition(context, phase, owner, reason);
        if (owner == SxWarehouseGoodsOwner.External && context.goods != null)
            context.goods.GetComponent<SxWarehouseManagedGoods>()?.MarkExternal();
        RemoveContext(context);
    }

    /// <summary>
    /// Returns a fresh list, so callers may register or remove tasks while iterating it; the
    /// contexts inside are the live objects.
    /// </summary>
    public List<SxWarehouseTaskContext> GetPendingInboundSnapshot()
    {
        var result = new List<SxWarehouseTaskContext>();
        foreach (var context in tasks.Values)
        {
            if (context.direction == SxWarehouseTaskDirection.Inbound
                && context.phase == SxWarehouseTaskPhase.PendingInbound
                && context.goods != null)
                result.Add(context);
        }
        return result;
    }

    public List<SxWarehouseTaskContext> GetSnapshot()
    {
        // Copies the current contexts into a new list, so iteration survives later changes to
        // tasks.
        return new List<SxWarehouseTaskContext>(tasks.Values);
    }

    /// <summary>
    /// Removes every task on the named path; a null or empty name does nothing. Goods in
    /// PendingInbound, Dispatching or Failed go into unassignedGoods, while goods in other phases
    /// are dropped from tracking without being handed back. Phase and owner are set to Cancelled
    /// and None directly, with no log line.
    /// </summary>
    public void CancelPath(string pathName, HashSet<GameObject> unassignedGoods)
    {
        if (string.IsNullOrEmpty(pathName)) return;
        var cancelled = new List<SxWarehouseTaskContext>();
        foreach (var context in tasks.Values)
        {
            if (context.pathName != pathName) continue;
            if (context.phase == SxWarehouseTaskPhase.PendingInbound
                || context.phase == SxWarehouseTaskPhase.Dispatching
                || context.phase == SxWarehouseTaskPhase.Failed)
            {
                if (context.goods != null) unassignedGoods?.Add(context.goods);
            }
            context.phase = SxWarehouseTaskPhase.Cancelled;
            context.owner = SxWarehouseGoodsOwner.None;
            cancelled.Add(context);
        }
        // Removal waits until after the loop because changing tasks while enumerating its Values
        // would throw.
        foreach (var context in cancelled) RemoveContext(context);
    }

    /// <summary>
    /// Collects every tracked goods into goodsToRecycle (a null set is allowed), then empties both
    /// indexes and restarts id numbering at 1.
    /// </summary>
    public void Clear(HashSet<GameObject> goodsToRecycle)
    {
        foreach (var context in tasks.Values)
        {
            if (context.goods != null) goodsToRecycle?.Add(context.goods);
        }
        tasks.Clear();
        taskIdByGoods.Clear();
        nextRuntimeTaskId = 0;
    }

    /// <summary>
    /// Sole creator of contexts. It assigns the next id and leaves the transfer and target
    /// positions at (-1, -1). When goods exist, it indexes them by instance id and makes sure they
    /// carry a SxWarehouseManagedGoods set back to managed.
    /// </summary>
    private SxWarehouseTaskContext AddContext(GameObject goods, string pathName, SxWarehouseTaskDirection direction,
        SxWarehouseTaskPhase phase, SxWarehouseGoodsOwner owner, (int x, int y) liftPos, (int x, int y) sourcePos)
    {
        var context = new SxWarehouseTaskContext
        {
            runtimeTaskId = ++nextRuntimeTaskId,
            pathName = pathName,
            goods = goods,
            direction = direction,
            phase = phase,
            owner = owner,
            liftPos = liftPos,
            sourcePos = sourcePos,
            transferPos = (-1, -1),
            targetPos = (-1, -1),
            lastChangedAt = Time.realtimeSinceStartup
        };
        tasks.Add(context.runtimeTaskId, context);
        if (goods != null)
        {
            taskIdByGoods[goods.GetInstanceID()] = context.runtimeTaskId;
            var managed = goods.GetComponent<SxWarehouseManagedGoods>();
            if (managed == null) managed = goods.AddComponent<SxWarehouseManagedGoods>();
            managed.SetManaged();
        }
        Log(context, "Registered");
        return context;
    }

    /// <summary>
    /// Null-tolerant core of every state change. Callers pass the same phase and owner when they
    /// only want to refresh the timestamp and log.
    /// </summary>
    private void Transition(SxWarehouseTaskContext context, SxWarehouseTaskPhase phase, SxWarehouseGoodsOwner owner, string reason)
    {
        if (context == null) return;
        context.phase = phase;
        context.owner = owner;
        context.lastChangedAt = Time.realtimeSinceStartup;
        Log(context, reason);
    }

    /// <summary>
    /// The goods entry is removed only while it still points at this task, so a mapping that names
    /// another task id stays.
    /// </summary>
    private void RemoveContext(SxWarehouseTaskContext context)
    {
        tasks.Remove(context.runtimeTaskId);
        if (context.goods != null
            && taskIdByGoods.TryGetValue(context.goods.GetInstanceID(), out var mappedId)
            && mappedId == context.runtimeTaskId)
            taskIdByGoods.Remove(context.goods.GetInstanceID());
    }

    /// <summary>
    /// Writes one line per change with the id, path, direction, phase, owner, and the goods name
    /// plus instance id.
    /// </summary>
    private static void Log(SxWarehouseTaskContext context, string reason)
    {
        Debug.Log($"[SXRGV][RuntimeState] task:{context.runtimeTaskId} path:{context.pathName} direction:{context.direction} " +
                  $"phase:{context.phase} owner:{context.owner} goods:{(context.goods != null ? context.goods.name + "#" + context.goods.GetInstanceID() : "null")} reason:{reason}");
    }
}
