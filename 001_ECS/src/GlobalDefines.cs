/// <summary>
/// Holds shared enums for grids, input, language, resolution, logging, models, positions and
/// status, plus two one-bool event structs. GridTipsType is serializable and puts CanSelect at 1,
/// ahead of the cell kinds that GridType also names.
/// </summary>
[System.Serializable]
public enum GridTipsType
{
    Normal = 0,
    CanSelect = 1,
    GuiDao = 2,
    TiShengJi = 3,
    LianShiJi = 4,
    HuoJia = 5,
}

/// <summary>
/// Shared names hold different numbers: GuiDao is 1 here but 2 in GridTipsType, so casting the
/// integer from one enum to the other picks the wrong member.
/// </summary>
public enum GridType
{
    Kong = 0,
    GuiDao = 1,
    TiShengJi = 2,
    LianShiJi = 3,
    HuoJia = 4,
}

public enum InputWay
{
    One = 0,
    Double = 1,
    Hold = 2,
    Drag = 3,
}

public enum MouseFlag
{
    Left = 0,
    Right = 1,
    Middle = 2,
}

public enum JungeCondition
{
    None = 0,
    DogCode = 1,
}

public enum Language
{
    Language_CN = 0,
    Language_EN = 1,
}

public enum Resolution
{
    _480P = 0,
    _720P = 1,
    _1080P = 2,
    _2K = 3,
}

public enum LogCategory
{
    Resource = 0,
    Normal = 1,
    Warning = 2,
    Error = 3,
}

public enum ModelType
{
    model = 0,
    equipment = 1,
    goods = 2,
    ModelType_InterfaceModule = 3,
    Ceiling = 4,
}

/// <summary>
/// LeftPos and 左 equal Out (0), and RightPos and 右 equal In (1). ToString on such a value may
/// return any of the names that share it.
/// </summary>
public enum PosType
{
    Out = 0,
    In = 1,
    LeftPos = Out,
    RightPos = In,
    左 = LeftPos,
    右 = RightPos,
}

public enum StatusType
{
    Waiting = 0,
    Doing = 1,
    Done = 2,
    ReadyToTake = 3,
    ResetPos = 4,
}

public struct LoginRequestCallbackEvent
{
    public bool IsSuccess;
}

public struct LongTimeNoInputChange
{
    public bool IsOn;
}
