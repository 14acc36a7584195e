/// <summary>
/// Enumerates who holds a warehouse goods item, with None last at 5, so a zeroed value reads as
/// PendingInbound.
/// </summary>
public enum SxWarehouseGoodsOwner
{
    PendingInbound = 0,
    TiShengJi = 1,
    Rgv = 2,
    Grid = 3,
    External = 4,
    None = 5,
}

/// <summary>
/// There is no None member, so the default value is Inbound, while TiShengJiTaskDirection keeps 0
/// for None.
/// </summary>
public enum SxWarehouseTaskDirection
{
    Inbound = 0,
    Outbound = 1,
}

public enum SxWarehouseTaskPhase
{
    PendingInbound = 0,
    Dispatching = 1,
    WaitingLift = 2,
    OnLift = 3,
    WaitingRgv = 4,
    OnRgv = 5,
    Stored = 6,
    HandedOff = 7,
    Cancelled = 8,
    Failed = 9,
}

public enum TiShengJiTaskDirection
{
    None = 0,
    Inbound = 1,
    Outbound = 2,
}

public enum TiShengJiTaskExecutor
{
    TiShengJi = 0,
    Rgv = 1,
}

[System.Serializable]
public enum TiShengJiType
{
    Embedded = 0,
    External = 1,
}
