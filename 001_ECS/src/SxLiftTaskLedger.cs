/*
 * Records which tasks currently use each lift, with their direction, executor, stage and path. It
 * lets callers check whether a lift is idle or can take a task in a given direction. Only lifts
 * passed to RegisterLift are tracked. For any other position, IsIdle returns false,
 * CanUseDirection and TryAdd return true without recording anything, and Complete does nothing.
 * With direction checks on, every record on a lift shares one direction until they are all
 * completed or removed by path.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class SxLiftTaskLedger
{
    private sealed class TaskRecord
    {
        public string pathName;
        public TiShengJiTaskDirection direction;
        public TiShengJiTaskExecutor executor;
        public string stage;
    }

    private readonly Dictionary<(int, int), List<TaskRecord>> recordsByLift = new Dictionary<(int, int), List<TaskRecord>>();

    /// <summary>
    /// Re-registering a lift replaces its list, which discards any records it held.
    /// </summary>
    public void RegisterLift((int, int) liftPos)
    {
        recordsByLift[liftPos] = new List<TaskRecord>();
    }

    public void Clear()
    {
        recordsByLift.Clear();
    }

    public bool IsIdle((int, int) liftPos)
    {
        if (!recordsByLift.TryGetValue(liftPos, out var records))
        {
            return false;
        }

        if (records.Count == 0)
        {
            return true;
        }

        // Unlike IsIdleQuiet, a busy lift is logged here together with its current records.
        Debug.Log("[SXRGV][LiftTaskRecords] Busy lift:" + liftPos + " records:" + Format(liftPos));
        return false;
    }

    public bool IsIdleQuiet((int, int) liftPos)
    {
        return recordsByLift.TryGetValue(liftPos, out var records) && records.Count == 0;
    }

    public bool CanUseDirection((int, int) liftPos, TiShengJiTaskDirection direction)
    {
        if (!recordsByLift.TryGetValue(liftPos, out var records))
        {
            return true;
        }

        foreach (var record in records)
        {
            // A single record with a different direction is enough to reject the request. An empty
            // list accepts any direction.
            if (record.direction != direction)
            {
                Debug.Log("[SXRGV][LiftTaskRecords] Reject lift:" + liftPos + " request:" + direction + " current:" + GetCurrentDirection(liftPos) + " records:" + Format(liftPos));
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// When checkDirection is false, a record with a conflicting direction can be added. After
    /// that, CanUseDirection rejects every direction on this lift until the conflict is cleared.
    /// </summary>
    public bool TryAdd((int, int) liftPos, TiShengJiTaskDirection direction, TiShengJiTaskExecutor executor, string stage, string pathName, bool checkDirection = true)
    {
        if (!recordsByLift.TryGetValue(liftPos, out var records))
        {
            return true;
        }

        if (checkDirection && !CanUseDirection(liftPos, direction))
        {
            return false;
        }

        records.Add(new TaskRecord { pathName = pathName, direction = direction, executor = executor, stage = stage });
        Debug.Log("[SXRGV][LiftTaskRecords] Add lift:" + liftPos + " path:" + pathName + " direction:" + direction + " executor:" + executor + " stage:" + stage + " count:" + records.Count + " records:" + Format(liftPos));
        return true;
    }

    public void Complete((int, int) liftPos, TiShengJiTaskExecutor executor, string stage, string pathName)
    {
        if (!recordsByLift.TryGetValue(liftPos, out var records))
        {
            return;
        }

        var index = -1;
        for (var i = 0; i < records.Count; i++)
        {
            var record = records[i];
            // The match uses path, executor and stage but not direction, and only the first
            // matching record is removed.
            if (record.pathName == pathName && record.executor == executor && record.stage == stage)
            {
                index = i;
                break;
            }
        }

        if (index >= 0)
        {
            records.RemoveAt(index);
        }
    }

    public void RemoveByPath(string pathName)
    {
        if (string.IsNullOrEmpty(pathName))
        {
            return;
        }

        foreach (var item in recordsByLift)
        {
            var records = item.Value;
            // This removes every record of the path on every lift, for example when that path's
            // task is cancelled.
            var removeCount = records.RemoveAll(record => record.pathName == pathName);
            if (removeCount > 0)
            {
                Debug.Log("[SXRGV][LiftTaskRecords] RemoveByPath lift:" + item.Key + " path:" + pathName + " removeCount:" + removeCount + " count:" + records.Count + " current:" + GetCurrentDirection(item.Key) + " records:" + Format(item.Key));
            }
        }
    }

    private TiShengJiTaskDirection GetCurrentDirection((int, int) liftPos)
    {
        if (!recordsByLift.TryGetValue(liftPos, out var records) || records.Count == 0)
        {
            return TiShengJiTaskDirection.None;
        }

        // The first record stands for the lift's direction, which is exact while direction checks
        // keep all records alike.
        return records[0].direction;
    }

    /// <summary>
    /// Builds a log string such as [path:direction:executor:stage | ...].
    /// </summary>
    private string Format((int, int) liftPos)
    {
        if (!recordsByLift.TryGetValue(liftPos, out var records) || records.Count == 0)
        {
            return "[]";
        }

        var parts = new List<string>();
        foreach (var record in records)
        {
            parts.Add(record.pathName + ":" + record.direction + ":" + record.executor + ":" + record.stage);
        }

        return "[" + string.Join(" | ", parts) + "]";
    }
}
