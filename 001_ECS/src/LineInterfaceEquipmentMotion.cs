/*
 * Moves goods in a straight line across a conveyor unit and hands them to the next unit on their
 * path. Each fixed step the front goods either advance or, at the unit end, leave the system (path
 * ends here) or pass to the next unit. If that unit refuses, this one parks with _isWaitting set
 * and polls it on later steps. CheckTheEquipmentOfCanIntoGoods gives a variant of the end decision
 * that can switch goods onto another bound path whose next unit is free.
 */
using UnityEngine;

/// <summary>
/// 输送线式的动画
/// </summary>
public class LineInterfaceEquipmentMotion : BaseEquipmentMotion
{
    public override void OnFixedUpdateTheMotionAnim()
    {
        if (!_IsRunning)
        {
            // While parked, the front goods are offered once per step, and nothing on this unit
            // moves until the saved unit accepts.
            if (_isWaitting && _nextEquipmentMotion.Call_IsCanIntoGoods(_bindEquipment, _goodsList[0]))
            {
                _isWaitting = false;
                _IsRunning = true;

                _nextEquipmentMotion.Call_IntoGoodsToTheEquipment(_bindEquipment, _goodsList[0]);
                CompleteTheHandoverOfGoods(0);
            }

            return;
        }

        UpdateTheGoodsPos();
    }

    #region 移动物品的动画

    /// <summary>
    /// 更新当前设备上面物品的位置
    /// </summary>
    protected void UpdateTheGoodsPos()
    {
        if (_goodsList.Count == 0)
        {
            return;
        }

        //计算最前面那个物品的位置
        int t_goodsIndex = 0;
        int t_pathIndex = _indexOfgoodsInPathList[t_goodsIndex];

        // IsGoodsToEquipmentEnd decides arrival for the front goods, which are snapped to the path
        // end before any handover.
        if (IsGoodsToEquipmentEnd(_goodsList[t_goodsIndex], t_goodsIndex))
        {
            Stru_MotionInfo t_motion = _motionPaths[t_pathIndex];

            _goodsList[t_goodsIndex].selfObj.transform.position = t_motion._pathEndPos;

            if (IsTheLastEquipmentInPath(t_motion))
            {
                //已经走到了路径的结束点,调用收货方法的时候，会移除掉这个路径
                _goodsList[t_goodsIndex].selfObj.transform.position = _motionPaths[t_pathIndex]._pathEndPos;
                _IsRunning = true;

                _motionControl.Call_SetTheGoodsIsUseless(_goodsList[t_goodsIndex]);

                CompleteTheHandoverOfGoods(t_goodsIndex);

                //物品开始往前面走
                t_goodsIndex = _goodsList.Count - 1;
                for (; t_goodsIndex > 0; t_goodsIndex--)
                {
                    _goodsList[t_goodsIndex].selfObj.transform.position
                        += _moveDelta * _motionPaths[t_pathIndex]._moveDirOfMotionPath;
                }
                return;
            }

            //判断路径上下一个设备是否可以收货
            BaseEquipmentMotion t_nextEM
                = t_motion._motionPath._PathModels[t_motion._indexInMotionPath + 1]._EquipmentMotion;

            if (t_nextEM.Call_IsCanIntoGoods(_bindEquipment, _goodsList[t_goodsIndex]))
            {
                t_nextEM.Call_IntoGoodsToTheEquipment(_bindEquipment, _goodsList[t_goodsIndex]);
                CompleteTheHandoverOfGoods(t_goodsIndex);
            }
            else
            {
                _isWaitting = true;
                _nextEquipmentMotion = t_nextEM;
                _IsRunning = false;
            }
        }
        else
        {
            _goodsList[t_goodsIndex].selfObj.transform.position += _moveDelta * _motionPaths[t_pathIndex]._moveDirOfMotionPath;
        }

        //其余的物品，往前面走
        t_goodsIndex = _goodsList.Count - 1;
        // Trailing goods all move along the front goods' path direction, even when their own path
        // index differs; index 0 is skipped, so goods that became front after a handover pause one
        // step.
        for (; t_goodsIndex > 0; t_goodsIndex--)
        {
            _goodsList[t_goodsIndex].selfObj.transform.position
                        += _moveDelta * _motionPaths[t_pathIndex]._moveDirOfMotionPath;
        }
    }

    /// <summary>
    /// 当物品如果到达了路径的最后一个设备的时候，判断自己是否满足收货条件
    /// </summary>
    /// <param name="t_goodsIndex"></param>
    /// <returns></returns>
    protected virtual bool CheckTheEquipmentOfCanIntoGoods(int t_goodsIndex)
    {
        int t_pathIndex = _indexOfgoodsInPathList[t_goodsIndex];
        Stru_MotionInfo t_motion = _motionPaths[t_pathIndex];

        BaseEquipmentMotion t_nextEM = null;
        int t_nextPathIndex = t_pathIndex;

        // Scans each path with a following unit and switches the goods to the first other path
        // whose next unit accepts, stepping them once along that path.
        for (int i = 0; i < _motionPaths.Count; i++)
        {
            //重新遍历是否与其它路径的下一个设备可以交接
            if (!IsTheLastEquipmentInPath(_motionPaths[i]))
            {
                t_nextEM = _motionPaths[i]._motionPath._PathModels[_motionPaths[i]._indexInMotionPath + 1]._EquipmentMotion;
                t_nextPathIndex = i;

                if (t_pathIndex != i && t_nextEM.Call_IsCanIntoGoods(_bindEquipment, _goodsList[t_goodsIndex]))
                {
                    _indexOfgoodsInPathList[t_goodsIndex] = i;
                    t_pathIndex = i;

                    _goodsList[t_goodsIndex].selfObj.transform.position += _moveDelta * _motionPaths[t_pathIndex]._moveDirOfMotionPath;
                    return true;
                }
            }
        }

        // t_nextEM stays null only when every bound path ends at this unit; the unit then stops
        // without waiting, so no later poll happens.
        if (t_nextEM == null)
        {
            _IsRunning = false;
            _isWaitting = false;

            return false;
        }

        // Otherwise the method waits on the goods' own path's next unit, or, if their own path ends
        // here, on the last other path's next unit seen in the loop, moving the goods to that path.
        if (!IsTheLastEquipmentInPath(t_motion))
        {
            t_nextEM = t_motion._motionPath._PathModels[t_motion._indexInMotionPath + 1]._EquipmentMotion;
        }
        else
        {
            _indexOfgoodsInPathList[t_goodsIndex] = t_nextPathIndex;
        }
        _isWaitting = true;
        _nextEquipmentMotion = t_nextEM;
        _IsRunning = false;

        return true;
    }

    #endregion
}
