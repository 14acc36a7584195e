/// <summary>
/// Selects the IK solver: CCD, FABRIK, or CCD plus FABRIK.
/// </summary>
public enum IKMode
{
    CCD = 0,
    FABRIK = 1,
    CCD_PLUS_FABRIK = 2
}

public enum InitializePoseFrom
{
    LAST_FRAME = 0,
    INITIAL_POSE = 1,
    SOURCE_ANIMATION = 2
}
