/*
 * Describes one lift step: the level to reach, whether the platform then carries a car, and which
 * car. isSame compares only the level and the load.
 */
using System;

[Serializable]
public class MultiShuttleInstruct
{
    public int curTunnel;
    public MultiShuttle curHzCsc;
    public bool allowCanMoveCar;

    public bool hasCar;

    public MultiShuttleInstruct(int tunnel, int exist, MultiShuttle csc = null)
    {
        curHzCsc = csc;
        curTunnel = tunnel;
        hasCar = exist == 1; //载物台有无货物
    }

    public static bool isSame(MultiShuttleInstruct o, MultiShuttleInstruct other)
    {
        return other != null && o.curTunnel == other.curTunnel && o.hasCar == other.hasCar;
    }
}
