/*
 * Conveyor unit whose paths may join neighbours through interfaces or directly, where a null
 * _PathModelInterfaces entry means a direct join; for each case it derives the straight move
 * direction and the end point goods travel to.
 */
using UnityEngine;

/// <summary>
/// 输送线式的设备动画(接驳方式是可以调节的)
/// </summary>
public class LineInterfaceMatchEquipmentMotion : LineInterfaceEquipmentMotion
{
    protected override void SetTheMotionDir(ref Stru_MotionInfo t_motion)
    {
        if (t_motion._motionPath._PathModelInterfaces[t_motion._indexInMotionPath] == null)
        {
            //添加路径的下一个设备直接连接在自己身上
            if (t_motion._indexInMotionPath == 0)
            {
                // Direct join, first in the path: the goods head from this unit's centre toward
                // the next unit's centre.
                t_motion._moveDirOfMotionPath = (t_motion._motionPath._PathModels[t_motion._indexInMotionPath + 1].selfObj.transform.position
                    - _bindEquipment.selfObj.transform.position).normalized;
            }
            else
            {
                // Joined directly on both sides: the direction runs from the previous unit's
                // centre through this one.
                if (t_motion._motionPath._PathModelInterfaces[t_motion._indexInMotionPath - 1] == null)
                {
                    t_motion._moveDirOfMotionPath = (_bindEquipment.selfObj.transform.position
                        - t_motion._motionPath._PathModels[t_motion._indexInMotionPath - 1].selfObj.transform.position).normalized;
                }
                else
                {
                    t_motion._moveDirOfMotionPath = t_motion._motionPath._PathModelInterfaces[t_motion._indexInMotionPath - 1].forward;
                }
            }
        }
        else
        {
            t_motion._moveDirOfMotionPath = t_motion._motionPath._PathModelInterfaces[t_motion._indexInMotionPath].forward;
        }
    }

    protected override Vector3 GetEquipmentEndPos(Vector3 t_goodsSize, Stru_MotionInfo t_motion)
    {
        if (IsTheLastEquipmentInPath(t_motion))
        {
            return _bindEquipment.selfObj.transform.position + _equipmentHighOffset;
        }

        if (t_motion._motionPath._PathModelInterfaces[t_motion._indexInMotionPath] == null)
        {
            return t_motion._motionPath._PathModels[t_motion._indexInMotionPath + 1].selfObj.transform.position
                    + _equipmentHighOffset;
        }

        Transform t_interface = t_motion._motionPath._PathModelInterfaces[t_motion._indexInMotionPath];

        // Interface join: the end point sits one goods depth behind the interface along its
        // forward; for example, an interface at z 5 facing +z with goods 0.8 deep gives z 4.2,
        // before the height offset.
        return t_interface.position - t_interface.forward * t_goodsSize.z + _equipmentHighOffset;
    }
}
