/*
 * Common fields for a device task: status, task and pallet numbers, target device code, the acting
 * and other lift codes, path name and goods. Per-device task types extend it.
 */
using System;
using static ECS.AnimatorSystem;

[Serializable]
public class BaseTaskInfo
{
    public DevTaskStatus DevTaskStatus;
    public string TaskNo;
    /// <summary>
    /// 设备编号
    /// </summary>
    public string DevRealCode;
    /// <summary>
    /// 托盘no
    /// </summary>
    public string PalletNo;
    public Pallet pallet;
    public DateTime CreateTime;
    public bool IsCanStart;
    public TaskTypeEnum taskType;
    public string LiftCode;       //作用提升机编号
    public string OtherLiftCode;  //另一个提升机编号

    public string pathName;

    public GoodsInfo GoodsInfo;
}
