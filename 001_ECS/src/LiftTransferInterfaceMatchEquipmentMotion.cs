/*
 * Lift transfer for paths whose neighbours may be joined through interfaces or directly, where a
 * null _PathModelInterfaces entry marks a direct join. Across a direct join the horizontal slide
 * is skipped: goods are lifted to the next unit's height and handed over in place.
 */
using UnityEngine;

/// <summary>
/// 可调试接驳口的升降带移动
/// </summary>
public class LiftTransferInterfaceMatchEquipmentMotion : LiftTransferEquipmentMotion
{
    public override void Call_IntoGoodsToTheEquipment(BaseEquipment t_equipment, BaseGoods t_goods)
    {
        //do the start work
        t_goods._speed = _bindEquipment._runningSpeed;

        _goodsList.Add(t_goods);
        _indexOfgoodsInPathList.Add(_pathIndex);

        _pathIndex++;
        if (_pathIndex == _motionPaths.Count)
        {
            _pathIndex = 0;
        }

        _isPlayingAnim = true;

        Stru_MotionInfo t_motion = _motionPaths[_indexOfgoodsInPathList[0]];

        // A unit first in its path, or joined directly to the previous unit, has no slide-in step
        // and starts levelling at once.
        if (t_motion._indexInMotionPath == 0
            || t_motion._motionPath._PathModelInterfaces[t_motion._indexInMotionPath - 1] == null
            )
        {
            //设备是直接连接的，没有通过接驳口连接
            _currLevelTargetHigh = t_motion._motionPath._PathModels[t_motion._indexInMotionPath + 1].Size.y;
            _liftObjMoveDir = _currLevelTargetHigh > _liftObj.position.y ? 1 : -1;

            _animFunc = MotionAnim_LiftToLastEquipment;
        }
        else
        {
            t_motion._moveDirOfMotionPath = t_motion._motionPath._PathModelInterfaces[t_motion._indexInMotionPath - 1].forward;
            _motionPaths[_indexOfgoodsInPathList[0]] = t_motion;

            _animFunc = MotionAnim_MoveToSelfModel;
        }
    }

    protected override void MotionAnim_LiftToLastEquipment()
    {
        if (MotionAnim_LiftAnim())
        {
            int t_index = _indexOfgoodsInPathList[0];
            Stru_MotionInfo t_motion = _motionPaths[t_index];

            // Direct join to the next unit: the goods are handed over at the levelled height and
            // the unit goes idle with the lift left there, not returned to its rest height.
            if (t_motion._motionPath._PathModelInterfaces[t_motion._indexInMotionPath] == null)
            {
                //设备之间是直接连接的，没有通过接驳口连接
                _isPlayingAnim = false;

                t_motion._motionPath._PathModels[t_motion._indexInMotionPath + 1]
                ._EquipmentMotion.Call_IntoGoodsToTheEquipment(_bindEquipment, _goodsList[0]);

                _animFunc = MotionAnim_Null;

                CompleteTheHandoverOfGoods(0);
            }
            else
            {
                t_motion._moveDirOfMotionPath = t_motion._motionPath._PathModelInterfaces[t_motion._indexInMotionPath].forward;

                _motionPaths[t_index] = t_motion;
                _goodsMoveTargetPos = t_motion._motionPath._PathModelInterfaces[t_motion._indexInMotionPath].position
                    + UnityEngine.Vector3.up * _currLevelTargetHigh;

                _animFunc = MotionAnim_MoveToLastEquipment;
            }
        }
    }
}
