/*
 * Drives a lift-and-transfer conveyor unit as a small state machine: _animFunc holds the current
 * per-step action, which levels the lift (a grandchild object), slides the front goods to
 * _goodsMoveTargetPos, or does nothing. Intake goes through Call_IsCanIntoGoods, which refuses
 * while _isPlayingAnim is set and may start levelling the lift to the sender's height before
 * accepting. After intake the goods slide onto the unit, the lift goes to the next unit's height,
 * and the goods are pushed out through this unit's interface and handed over. The lift then
 * returns to its rest height, and finishing that clears _isPlayingAnim.
 */
using UnityEngine;

/// <summary>
/// 带接驳口的输送线的动作媒体
/// </summary>
public class LiftTransferEquipmentMotion : LineInterfaceEquipmentMotion
{
    /// <summary>
    /// 举升体的位置 (一级子对象)
    /// </summary>
    protected UnityEngine.Transform _liftObj;
    /// <summary>
    /// 正在播放动画
    /// </summary>
    protected bool _isPlayingAnim;
    /// <summary>
    /// 每帧调用的方法体
    /// </summary>
    protected System.Action _animFunc;
    /// <summary>
    /// 当前设备的所在目标高度
    /// </summary>
    protected float _currLevelTargetHigh;
    /// <summary>
    /// 速度矢量参数
    /// </summary>
    protected UnityEngine.Vector3 _liftDelta;
    /// <summary>
    /// 提升体移动方向
    /// </summary>
    protected int _liftObjMoveDir;
    /// <summary>
    /// 物品移动的位置
    /// </summary>
    protected UnityEngine.Vector3 _goodsMoveTargetPos;
    /// <summary>
    /// 默认自己的高度
    /// </summary>
    protected float _equipmentDefaultHigh;

    public override void OnInitializedMotion(BaseEquipment t_equipment)
    {
        base.OnInitializedMotion(t_equipment);

        _liftObj = _bindEquipment.selfObj.transform.GetChild(0).GetChild(0);

        // The lift moves a fixed 0.01 world units per fixed step regardless of running speed; for
        // example, 0.5 to 1.0 takes about 50 steps.
        _liftDelta = new UnityEngine.Vector3(0, 0.01f, 0);

        // World y of the lift at initialization; the lift returns here after each goods leaves.
        _equipmentDefaultHigh = _liftObj.transform.position.y;
    }

    public override void OnFixedUpdateTheMotionAnim()
    {
        if (!_IsRunning)
        {
            return;
        }

        // No null guard on _animFunc, so PlayMotion_Enter or an intake must have set it before the
        // unit runs.
        _animFunc();
    }

    #region 动画函数

    /// <summary>
    /// 当物品进入到这个设备的时候
    /// </summary>
    /// <param name="t_equipment"></param>
    /// <param name="t_goods"></param>
    public override void Call_IntoGoodsToTheEquipment(BaseEquipment t_equipment, BaseGoods t_goods)
    {
        base.Call_IntoGoodsToTheEquipment(t_equipment, t_goods);

        // _isPlayingAnim stays set through the whole transfer, so Call_IsCanIntoGoods refuses
        // further goods until a levelling back to rest finishes.
        _isPlayingAnim = true;

        // The path is taken from the front goods (index 0), which need not be the goods just
        // added.
        Stru_MotionInfo t_motion = _motionPaths[_indexOfgoodsInPathList[0]];

        // First unit in its path: there is no slide-in, so the lift goes straight to the next
        // unit's Size.y.
        if (t_motion._indexInMotionPath == 0)
        {
            _currLevelTargetHigh = t_motion._motionPath._PathModels[t_motion._indexInMotionPath + 1].Size.y;
            _liftObjMoveDir = _currLevelTargetHigh > _liftObj.position.y ? 1 : -1;

            _animFunc = MotionAnim_LiftToLastEquipment;
        }
        else
        {
            // Otherwise the goods slide in along the previous unit's interface forward toward the
            // _goodsMoveTargetPos that Call_IsCanIntoGoods recorded.
            t_motion._moveDirOfMotionPath = t_motion._motionPath._PathModelInterfaces[t_motion._indexInMotionPath - 1].forward;
            _motionPaths[_indexOfgoodsInPathList[0]] = t_motion;

            _animFunc = MotionAnim_MoveToSelfModel;
        }
    }

    protected override void PlayMotion_Enter()
    {
        base.PlayMotion_Enter();

        _animFunc = MotionAnim_Null;
        _isPlayingAnim = false;
    }

    # endregion

    /// <summary>
    /// Move directions are set during each transfer by the animation steps rather than when a path
    /// is bound.
    /// </summary>
    protected override void SetTheMotionDir(ref Stru_MotionInfo t_motion)
    {
        //do nothing;
    }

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

        // Only the first bound path is consulted, whichever path the offered goods belong to.
        Stru_MotionInfo t_motion = _motionPaths[0];

        // A unit first in its path accepts at once, without asking the next unit or levelling the
        // lift.
        if (t_motion._indexInMotionPath == 0)
        {
            return true;
        }

        // Refuses while the next unit on the path would refuse the same goods, so goods are only
        // taken in when they can move on.
        if (!IsTheLastEquipmentInPath(t_motion)
            && !t_motion._motionPath._PathModels[t_motion._indexInMotionPath + 1]._EquipmentMotion.Call_IsCanIntoGoods(_bindEquipment, t_goods)
            )
        {
            return false;
        }

        //查询调整自己的位置
        _currLevelTargetHigh = t_equipment.Size.y;
        //记录物品移动的目标位置
        _goodsMoveTargetPos = _bindEquipment.selfObj.transform.position + UnityEngine.Vector3.up * _currLevelTargetHigh;

        // The lift must match the sender's Size.y. Within one 0.01 step it is snapped and the
        // goods are accepted. Otherwise levelling starts and false is returned; a sender parked
        // with _isWaitting asks again each fixed step and is accepted once the lift has arrived
        // and gone idle.
        if (IsCompletePrepareReceiveGoods())
        {
            //已经完全调整完了
            UnityEngine.Vector3 t_pos = _liftObj.position;
            t_pos.y = _currLevelTargetHigh;
            _liftObj.position = t_pos;

            _isPlayingAnim = false;

            _animFunc = MotionAnim_Null;

            return true;
        }

        _liftObjMoveDir = _currLevelTargetHigh > _liftObj.position.y ? 1 : -1;

        //调整自己的位置以匹配 U3D空间 一级子对象 - 对接的送货方的高度
        _animFunc = MotionAnim_PrepareReceiveGoods;
        _isPlayingAnim = true;

        return false;
    }

    protected override Vector3 GetEquipmentEndPos(Vector3 t_goodsSize, Stru_MotionInfo t_motion)
    {
        return _bindEquipment.selfObj.transform.position + _equipmentHighOffset;
    }

    #region 私有的方法

    /// <summary>
    /// 是否已经完成准备接受原料的时间
    /// </summary>
    /// <returns></returns>
    protected bool IsCompletePrepareReceiveGoods()
    {
        // Levelling is done when the lift is within one _liftDelta.y (0.01) of
        // _currLevelTargetHigh.
        bool t_result = Mathf.Abs(_currLevelTargetHigh - _liftObj.position.y) < _liftDelta.y;

        return t_result;
    }

    #endregion

    #region 动画专用函数

    /// <summary>
    /// 准备接受原材料的动画
    /// </summary>
    protected void MotionAnim_PrepareReceiveGoods()
    {
        // Finishing a levelling makes the unit idle and clears _isPlayingAnim, which reopens
        // intake.
        if (MotionAnim_LiftAnim())
        {
            _isPlayingAnim = false;

            _animFunc = MotionAnim_Null;
        }
    }

    /// <summary>
    /// 调整高度的动画
    /// </summary>
    /// <returns></returns>
    protected bool MotionAnim_LiftAnim()
    {
        // On arrival the lift is snapped to the exact target height. Every goods on the unit is
        // set to the lift's position both while moving and on arrival, so goods ride with the
        // lift.
        if (IsCompletePrepareReceiveGoods())
        {
            //已经完全调整完了
            UnityEngine.Vector3 t_pos = _liftObj.position;
            t_pos.y = _currLevelTargetHigh;
            _liftObj.position = t_pos;

            //将下面的物品的位置调整到对应的高度
            for (int i = 0; i < _goodsList.Count; i++)
            {
                _goodsList[i].selfObj.transform.position = _liftObj.position;
            }

            return true;
        }

        //控制设备没有达到提升目标值-向高度为： liftObjMoveDir 的方向继续调整
        _liftObj.position += _liftDelta * _liftObjMoveDir;

        for (int i = 0; i < _goodsList.Count; i++)
        {
            _goodsList[i].selfObj.transform.position = _liftObj.position;
        }

        return false;
    }

    /// <summary>
    /// 物品移动到自身对应的设备上
    /// </summary>
    protected void MotionAnim_MoveToSelfModel()
    {
        if (MotionAnim_MovePos())
        {
            // Goods at their path's final unit are discarded, and the lift goes back to its
            // rest height.
            if (IsTheLastEquipmentInPath(_motionPaths[0]))
            {
                _motionControl.Call_SetTheGoodsIsUseless(_goodsList[0]);

                CompleteTheHandoverOfGoods(0);

                //接下来的动画是：等物品走完之后，将举升体在回到自身位置

                _currLevelTargetHigh = _equipmentDefaultHigh;
                _liftObjMoveDir = _currLevelTargetHigh > _liftObj.position.y ? 1 : -1;

                _animFunc = MotionAnim_PrepareReceiveGoods;
                _isPlayingAnim = true;
            }
            else
            {
                // Path continues: the lift heads to the next unit's Size.y before the goods are
                // pushed out.
                int t_index = _indexOfgoodsInPathList[0];

                Stru_MotionInfo t_motion = _motionPaths[t_index];

                _currLevelTargetHigh = t_motion._motionPath._PathModels[t_motion._indexInMotionPath + 1].Size.y;
                _liftObjMoveDir = _currLevelTargetHigh > _liftObj.position.y ? 1 : -1;

                _animFunc = MotionAnim_LiftToLastEquipment;
            }
        }
    }

    /// <summary>
    /// 更换高度并且计算物品移动的终点-（移动体上升并且记录物品移动的终点）
    /// </summary>
    protected virtual void MotionAnim_LiftToLastEquipment()
    {
        if (MotionAnim_LiftAnim())
        {
            // After levelling, the goods leave through this unit's own interface on the path: the
            // direction is its forward and the target is its position at the new lift height.
            int t_index = _indexOfgoodsInPathList[0];

            Stru_MotionInfo t_motion = _motionPaths[t_index];

            t_motion._moveDirOfMotionPath
                = t_motion._motionPath._PathModelInterfaces[t_motion._indexInMotionPath].forward;

            _motionPaths[t_index] = t_motion;
            _goodsMoveTargetPos = t_motion._motionPath._PathModelInterfaces[t_motion._indexInMotionPath].position
                + UnityEngine.Vector3.up * _currLevelTargetHigh;

            _animFunc = MotionAnim_MoveToLastEquipment;
        }
    }

    /// <summary>
    /// 推送物品到设备上的动作
    /// </summary>
    protected void MotionAnim_MoveToLastEquipment()
    {
        if (MotionAnim_MovePos())
        {
            int t_index = _indexOfgoodsInPathList[0];

            Stru_MotionInfo t_motion = _motionPaths[t_index];

            // Once at the interface, the goods are pushed into the next unit directly, without a
            // Call_IsCanIntoGoods check here, then removed from this unit, and the lift starts
            // back to rest.
            t_motion._motionPath._PathModels[t_motion._indexInMotionPath + 1]
                ._EquipmentMotion.Call_IntoGoodsToTheEquipment(_bindEquipment, _goodsList[0]);

            CompleteTheHandoverOfGoods(0);

            _currLevelTargetHigh = _equipmentDefaultHigh;
            _liftObjMoveDir = _currLevelTargetHigh > _liftObj.position.y ? 1 : -1;

            _animFunc = MotionAnim_PrepareReceiveGoods;
            _isPlayingAnim = true;
        }
    }

    /// <summary>
    /// 移动物品到指定位置的动画
    /// </summary>
    /// <returns></returns>
    protected bool MotionAnim_MovePos()
    {
        // Front goods only: snapped onto the target once IsTheGoodsGoToTargetPos reports it
        // reached, otherwise stepped _moveDelta along its path's _moveDirOfMotionPath.
        if (IsTheGoodsGoToTargetPos(_goodsList[0].selfObj.transform.position, _goodsMoveTargetPos))
        {
            _goodsList[0].selfObj.transform.position = _goodsMoveTargetPos;
            return true;
        }

        int t_index = _indexOfgoodsInPathList[0];

        _goodsList[0].selfObj.transform.position += _moveDelta * _motionPaths[t_index]._moveDirOfMotionPath;
        return false;
    }

    protected void MotionAnim_Null()
    {
        //do noting
    }

    #endregion
}
