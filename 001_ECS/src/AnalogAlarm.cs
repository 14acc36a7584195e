/*
 * Marks a random run of devices in GameMode's device map as DevStatus.报警 each time Analog runs;
 * RemoveEvent detaches Analog from GameMode's TenSecond tick.
 */
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class AnalogAlarm
{
    public void BindEvent()
    {
    }

    public void RemoveEvent()
    {
        GameMode.Instance.TenSecond -= Analog;
    }

    public void Analog()
    {
        var keys = GameMode.Instance.mDeviceMap.Keys.ToList();
        System.Random rand =new System.Random();
        // With 10 keys the count is 0–8; with a count of 5 and a start of 2, keys 2–4 are set to
        // alarm.
        int warningCount = rand.Next(keys.Count-1);
        if (warningCount>0)
        {
            int startIndex=rand.Next(0,warningCount);
            for (int i = startIndex; i < warningCount; ++i)
            {
                GameMode.Instance.GetDevice(keys[i]).state.Value = DevStatus.报警;
            }
        }
    }

}
