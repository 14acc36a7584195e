/// <summary>
/// State of a device task in a task centre's queue.
/// </summary>
public enum DevTaskStatus
{
    Waiting = 0,
    Doing = 1,
    Done = 2,
}
