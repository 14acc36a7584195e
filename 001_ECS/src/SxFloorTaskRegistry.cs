/*
 * Keeps three pieces of floor state. The first is at most one inbound reservation per lift
 * position. The second is a per-path map of task id to layer. The third is a counter that hands
 * out task ids. GetOccupiedLayers merges the target layers of the reservations with all assigned
 * task layers, so callers can see which layers are already in use. Clear empties both maps and
 * resets the counter, so the next id issued is 1 again.
 */
using System.Collections.Generic;

public sealed class SxFloorTaskRegistry
{
    /// <summary>
    /// Keyed by lift position. TryAddInboundReservation refuses a second reservation for the same
    /// lift.
    /// </summary>
    private readonly Dictionary<(int, int), SxInboundReservation> inboundReservations
        = new Dictionary<(int, int), SxInboundReservation>();
    /// <summary>
    /// Path name maps to task id, which maps to layer. An inner map is removed once its last task
    /// is released.
    /// </summary>
    private readonly Dictionary<string, Dictionary<long, int>> taskLayers
        = new Dictionary<string, Dictionary<long, int>>();
    private long nextTaskId;

    public int InboundReservationCount => inboundReservations.Count;

    public long CreateTaskId()
    {
        nextTaskId += 1L;
        return nextTaskId;
    }

    public bool HasInboundReservation((int, int) liftPos)
    {
        return inboundReservations.ContainsKey(liftPos);
    }

    public bool TryGetInboundReservation((int, int) liftPos, out SxInboundReservation reservation)
    {
        return inboundReservations.TryGetValue(liftPos, out reservation);
    }

    /// <summary>
    /// An exact entryPos match wins. Otherwise the lookup succeeds only if the path has exactly one
    /// reservation. For example, path "A" with lifts whose entries are (2,3) and (5,5), queried
    /// with (9,9), gives a count of 2 and returns false. An empty pathName, or a path with no
    /// reservations, leaves liftPos at (-1,-1).
    /// </summary>
    public bool TryGetInboundReservationByPath(
        string pathName,
        (int, int) entryPos,
        out (int, int) liftPos,
        out SxInboundReservation reservation)
    {
        liftPos = (-1, -1);
        reservation = null;
        if (string.IsNullOrEmpty(pathName))
        {
            return false;
        }

        var fallbackLiftPos = (-1, -1);
        SxInboundReservation fallbackReservation = null;
        var pathReservationCount = 0;
        foreach (var item in inboundReservations)
        {
            if (item.Value.pathName != pathName)
            {
                continue;
            }

            if (item.Value.entryPos.Item1 == entryPos.Item1 && item.Value.entryPos.Item2 == entryPos.Item2)
            {
                liftPos = item.Key;
                reservation = item.Value;
                return true;
            }

            fallbackLiftPos = item.Key;
            fallbackReservation = item.Value;
            pathReservationCount++;
        }

        // Counted reservations never matched entryPos, because a match returns early. Zero or
        // several of them is ambiguous, so the lookup fails.
        if (pathReservationCount != 1)
        {
            return false;
        }

        liftPos = fallbackLiftPos;
        reservation = fallbackReservation;
        return true;
    }

    public bool TryAddInboundReservation((int, int) liftPos, SxInboundReservation reservation)
    {
        if (reservation == null || inboundReservations.ContainsKey(liftPos))
        {
            return false;
        }

        inboundReservations.Add(liftPos, reservation);
        return true;
    }

    public bool TryRemoveInboundReservation((int, int) liftPos, out SxInboundReservation reservation)
    {
        if (!inboundReservations.TryGetValue(liftPos, out reservation))
        {
            return false;
        }

        inboundReservations.Remove(liftPos);
        return true;
    }

    public List<(int, int)> GetInboundLiftPositions()
    {
        return new List<(int, int)>(inboundReservations.Keys);
    }

    public List<(int, int)> GetInboundLiftPositionsByPath(string pathName)
    {
        var result = new List<(int, int)>();
        if (string.IsNullOrEmpty(pathName))
        {
            return result;
        }

        foreach (var item in inboundReservations)
        {
            if (item.Value.pathName == pathName)
            {
                result.Add(item.Key);
            }
        }

        return result;
    }

    public void AssignTaskLayer(string pathName, long taskId, int layer)
    {
        // Empty paths, non-positive ids and non-positive layers are ignored silently. A task id
        // that is already assigned has its layer overwritten.
        if (string.IsNullOrEmpty(pathName) || taskId <= 0L || layer <= 0)
        {
            return;
        }

        if (!taskLayers.TryGetValue(pathName, out var pathTaskLayers))
        {
            pathTaskLayers = new Dictionary<long, int>();
            taskLayers.Add(pathName, pathTaskLayers);
        }

        pathTaskLayers[taskId] = layer;
    }

    public void ReleaseTaskLayer(string pathName, long taskId)
    {
        if (string.IsNullOrEmpty(pathName) || taskId <= 0L || !taskLayers.TryGetValue(pathName, out var pathTaskLayers))
        {
            return;
        }

        pathTaskLayers.Remove(taskId);
        // Dropping the empty inner map keeps the path out of taskLayers once it has no tasks.
        if (pathTaskLayers.Count == 0)
        {
            taskLayers.Remove(pathName);
        }
    }

    public void ReleaseTaskLayersByPath(string pathName)
    {
        if (string.IsNullOrEmpty(pathName))
        {
            return;
        }

        taskLayers.Remove(pathName);
    }

    /// <summary>
    /// The set removes duplicates, so a layer used by several reservations or tasks appears once.
    /// </summary>
    public HashSet<int> GetOccupiedLayers()
    {
        var result = new HashSet<int>();
        foreach (var reservation in inboundReservations.Values)
        {
            result.Add(reservation.targetLayer);
        }

        foreach (var pathTaskLayers in taskLayers.Values)
        {
            foreach (var layer in pathTaskLayers.Values)
            {
                result.Add(layer);
            }
        }

        return result;
    }

    public void Clear()
    {
        inboundReservations.Clear();
        taskLayers.Clear();
        nextTaskId = 0L;
    }
}
