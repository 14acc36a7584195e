/*
 * Runs the lift of a transfer vehicle unit. When goods come in, the lift (the unit's first child)
 * moves up or down to the goods' height, carrying the goods with it, then switches to a delivery
 * step. Per-step behaviour lives in the _animFunc delegate, which OnFixedUpdateTheMotionAnim calls
 * each fixed step while the unit runs; PlayMotion_Enter sets it to a no-op so the call has a
 * target once the unit has entered.
 */
using UnityEngine;

/// <summary>
/// 输送线的升降的动画
/// </summary>
public class LiftTransferAgvEquipmentMotion : LineInterfaceEquipmentMotion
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
    /// 提升对象移动的方向
    /// </summary>
    protected int _liftObjMoveDir;
    /// <summary>
    /// 当前的目标点
    /// </summary>
    protected UnityEngine.Vector3 _currTargetPos;
    /// <summary>
    /// 移动的值
    /// </summary>
    private Vector3 _moveVec3;
    /// <summary>
    /// Per-step distances: x is _runningSpeed times fixedDeltaTime (horizontal), y is 1 times
    /// fixedDeltaTime (vertical); for example, speed 2 and step 0.02 give (0.04, 0.02).
    /// </summary>
    private Vector2 _moveSpeed;

    public override void OnInitializedMotion(BaseEquipment t_equipment)
    {
        base.OnInitializedMotion(t_equipment);

        _liftObj = _bindEquipment.selfObj.transform.GetChild(0);

        _moveSpeed = new Vector2(_bindEquipment._runningSpeed, 1)
            * Time.fixedDeltaTime;
    }

    public override void OnFixedUpdateTheMotionAnim()
    {
        if (!_IsRunning)
        {
            return;
        }

        // _animFunc is called without a null check, so it must be set before the unit runs.
        _animFunc();
    }

    #region 动画函数

    /// <summary>
    /// 当物品进入到AGV系统的时候
    /// </summary>
    /// <param name="t_equipment"></param>
    /// <param name="t_goods"></param>
    public override void Call_IntoGoodsToTheEquipment(BaseEquipment t_equipment, BaseGoods t_goods)
    {
        base.Call_IntoGoodsToTheEquipment(t_equipment, t_goods);

        _isPlayingAnim = true;

        Stru_MotionInfo t_motion = _motionPaths[_indexOfgoodsInPathList[0]];

        // The target height is the incoming goods' own world y; the direction is +1 when that is
        // above the lift, otherwise -1 (including when equal).
        _currLevelTargetHigh = t_goods.selfObj.transform.position.y;
        _liftObjMoveDir = _currLevelTargetHigh > _liftObj.position.y ? 1 : -1;

        //收货上升动画
        _animFunc = MotionAnim_ReceiveGoods_Lift_Rise;
    }

    protected override void PlayMotion_Enter()
    {
        base.PlayMotion_Enter();

        // Entering drops any animation in progress and clears _isPlayingAnim.
        _animFunc = MotionAnim_Null;
        _isPlayingAnim = false;
    }

    # endregion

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

        return false;
    }

    protected override Vector3 GetEquipmentEndPos(Vector3 t_goodsSize, Stru_MotionInfo t_motion)
    {
        // The end point is the unit's own position raised by _equipmentHighOffset, whatever the
        // goods size or path.
        return _bindEquipment.selfObj.transform.position + _equipmentHighOffset;
    }


    #region 私有的方法

    /// <summary>
    /// 是否已经完成当前的高度调整
    /// </summary>
    /// <returns></returns>
    private bool IsCompleteLiftHeight()
    {
        // Done when the lift is within one vertical step of the target; for example, with step
        // 0.02, a lift at 0.985 and a target of 1.0 counts as done.
        return Mathf.Abs(_currLevelTargetHigh - _liftObj.position.y) < _moveSpeed.y;
    }

    /// <summary>
    /// 是否已经完成堆垛机的移动
    /// </summary>
    /// <returns></returns>
    private bool IsComleteStackerMove()
    {
        // Compares squared XZ distance with the squared horizontal step, which avoids a square
        // root.
        return GlobalMath.CalculateDistanceSquareXZ(_currTargetPos,
            _bindEquipment.selfObj.transform.position) < _moveSpeed.x * _moveSpeed.x;
    }

    #endregion

    #region 动画专用函数

    /// <summary>
    /// 接受时的动画-举升动画 - AGV上升
    /// </summary>
    private void MotionAnim_ReceiveGoods_Lift_Rise()
    {
        // On completion only the goods' y is snapped to the target, while the lift keeps its last
        // stepped height within one step of it; until then lift and goods rise or fall together by
        // one vertical step per call.
        if (IsCompleteLiftHeight())
        {
            //物品的高度与上升体是同一高度
            _moveVec3 = _goodsList[0].selfObj.transform.position;
            _moveVec3.y = _currLevelTargetHigh;
            _goodsList[0].selfObj.transform.position = _moveVec3;

            //接下来要执行的动画函数 推送物品到下一个设备
            _animFunc = MotionAnim_DeliverGoods;
        }
        else
        {
            //上升体上升
            _moveVec3 = new Vector3(0, _liftObjMoveDir * _moveSpeed.y, 0);
            _liftObj.position += _moveVec3;

            _goodsList[0].selfObj.transform.position += _moveVec3;
        }
    }

    private void MotionAnim_DeliverGoods()
    {

    }

    protected void MotionAnim_Null()
    {
        //do noting
    }

    #endregion
}
