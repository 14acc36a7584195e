/*
 * Accepts goods whenever the unit runs and no animation plays, without levelling the lift or
 * asking the next unit; the goods' target is the unit's position raised by the lift's current
 * world height.
 */
using UnityEngine;

/// <summary>
/// 输送线的升降动画(纯输送线通过接驳方式连接起来的才会使用此动画逻辑)
/// </summary>
public class LiftTransferInterfaceEquipmentMotion : LiftTransferEquipmentMotion
{
    public override bool Call_IsCanIntoGoods(BaseEquipment t_equipment, BaseGoods t_goods)
    {
        if (!_IsRunning)
        {
            return false;
        }

        if (_isPlayingAnim)
        {
            return false;
        }

        Stru_MotionInfo t_motion = _motionPaths[0];

        //记录物品移动的目标位置(举升体不调整高度，即其当前的高度)
        _goodsMoveTargetPos = _bindEquipment.selfObj.transform.position + UnityEngine.Vector3.up * _liftObj.position.y;

        return true;
    }
}
