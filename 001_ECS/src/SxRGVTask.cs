/*
 * Describes one transport job for the vehicle. It holds the start and end cells, the goods object,
 * the path name, the runtime id, flags, and callbacks run at start, at end and for path recovery.
 * Equality covers only startPos, endPos, t_PathName and goods. The id, flags and callbacks are
 * ignored, so two jobs for the same goods and route count as duplicates.
 */
using System;
using UnityEngine;

[System.Serializable]
public class SxRGVTask : IEquatable<SxRGVTask>
{
    public (int,int) startPos;
    public (int x, int y) endPos;
    public GameObject goods;
    public System.Action startFunction;
    public string t_PathName;
    public long runtimeTaskId;
    public bool recycleGoodsOnCancel;
    public bool keepGoodsInWarehouseAfterPut = true;
    public Func<sxRgv, bool> pathRecoveryFunction;
    public System.Action<GameObject> endFunction;

    // 重写 Equals 方法
    public bool Equals(SxRGVTask other)
    {
        if (other == null)
            return false;
        return this.startPos.Equals(other.startPos) &&
               this.endPos.Equals(other.endPos) &&
               this.t_PathName == other.t_PathName&& this.goods==other.goods;
    }

    // 覆盖 object 类的 Equals 方法
    public override bool Equals(object obj)
    {
        return Equals(obj as SxRGVTask);
    }

    // 由于我们重写了 Equals，也需要重写 GetHashCode
    public override int GetHashCode()
    {
        // Goods contribute their instance id, or 0 when null, so equal tasks hash alike.
        return HashCode.Combine(startPos, endPos, t_PathName, goods != null ? goods.GetInstanceID() : 0);
    }
}
