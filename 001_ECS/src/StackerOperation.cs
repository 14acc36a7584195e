/// <summary>
/// What a shuttle task does at a buffer station, passed on as the task's side value.
/// </summary>
public static class StackerOperation
{
    public const int PutIn = 0;
    public const int Outbound = 1;
}
