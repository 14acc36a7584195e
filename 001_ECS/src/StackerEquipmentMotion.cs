/*
 * Animates a stacker that fetches a good and carries it to the next equipment on one of its motion
 * paths. The motion is a chain of per-update steps held in _animFunc. Call_IsCanIntoGoods chooses
 * a path and starts driving and lifting toward the offered good, then the forks extend and the
 * stacker waits. When Call_IntoGoodsToTheEquipment delivers the good, the lift rises, the forks
 * retract, and the stacker drives and lifts to the chosen path end. The forks then extend, the
 * lift lowers, and the forks retract as the good is handed on. _isPlayingAnim blocks new requests
 * during the chain, and _indexOfgoodsInPathList[0] names the path in use.
 */
using System;
using UnityEngine;

/// <summary>
/// 机械智能堆垛机
/// </summary>
public class StackerEquipmentMotion : LineInterfaceEquipmentMotion
{
    /// <summary>
    /// Child 1 of the model is the lift, and children 0 and 1 of the lift are the medial and
    /// outside forks. _defaultPosOfForkObj is the medial fork's starting local position, used to
    /// reset both forks.
    /// </summary>
    protected Transform _liftObj;
    protected Transform _medialForkObj;
    protected Transform _outsideForkObj;
    protected Vector3 _defaultPosOfForkObj;

    #region 存取货物

    /// <summary>
    /// Set while a step chain runs and cleared while waiting for the handover or when idle;
    /// Call_IsCanIntoGoods refuses while it is set.
    /// </summary>
    protected bool _isPlayingAnim;
    /// <summary>
    /// Current step, called once per fixed update while running; each step replaces it with the
    /// next when its goal is reached.
    /// </summary>
    protected Action _animFunc;

    /// <summary>
    /// Lift direction of +1 or -1 and the target height that IsCompleteLiftHeight compares with the
    /// outside fork's height.
    /// </summary>
    protected int _liftObjMoveDir;
    protected float _currLevelTargetHigh;

    /// <summary>
    /// Target of the current drive or fork step. _currTelesDelta is one fork step along the model's
    /// right axis, and _telesDir sets its sign.
    /// </summary>
    protected Vector3 _currTargetPos;
    protected Vector3 _currTelesDelta;
    protected int _telesDir;

    #endregion

    /// <summary>
    /// The fork step length equals one fixed delta time. _moveSpeed holds the drive and lift steps
    /// per update. _moveVec3 and _move2Vec3 are reused with a different meaning in each step.
    /// </summary>
    private float _telesDelta;
    private Vector2 _moveSpeed;
    private float _stackerObjMoveDir;
    private Vector3 _moveVec3;
    private Vector3 _move2Vec3;
    /// <summary>
    /// The good reached for in the last accepted request; while waiting, only a good of the same
    /// model is accepted.
    /// </summary>
    private BaseGoods _WaittingGoods;


    public override void OnInitializedMotion(BaseEquipment t_equipment)
    {
        base.OnInitializedMotion(t_equipment);

        _liftObj = _bindEquipment.selfObj.transform.GetChild(1);

        // Per-update distances: running speed 1 with a 0.02 s step gives a 0.02 drive step and a
        // 0.01 lift step.
        _moveSpeed = new Vector2(_bindEquipment._runningSpeed, 0.5f) * Time.fixedDeltaTime;
        _telesDelta = Time.fixedDeltaTime;

        _medialForkObj = _liftObj.GetChild(0);
        _outsideForkObj = _liftObj.GetChild(1);
        _defaultPosOfForkObj = _medialForkObj.transform.localPosition;

        // Single entry holding the index of the motion path the current good is bound for; it
        // starts at path 0.
        _indexOfgoodsInPathList.Add(0);
    }

    /// <summary>
    /// 每一帧的动效执行
    /// </summary>
    public override void OnFixedUpdateTheMotionAnim()
    {
        if (!_IsRunning)
        {
            if (_isWaitting)
            {
                // While stopped, a waiting stacker resumes once the next equipment accepts its
                // first good.
                if (_nextEquipmentMotion.Call_IsCanIntoGoods(_bindEquipment, _goodsList[0]))
                {
                    _isWaitting = false;
                    _IsRunning = true;
                }
            }

            return;
        }

        // While running, the current step runs once per fixed update.
        _animFunc();
    }

    /// <summary>
    /// 有物体进入当前设置
    /// </summary>
    /// <param name="t_equipment"></param>
    /// <param name="t_goods"></param>
    public override void Call_IntoGoodsToTheEquipment(BaseEquipment t_equipment, BaseGoods t_goods)
    {
        // The good takes the stacker's speed. The outside fork jumps onto the good and the medial
        // fork moves half as far, so the forks stay telescoped between the lift and the good. The
        // lift then rises to 0.1 above the good, carrying it.
        t_goods._speed = _bindEquipment._runningSpeed;
        _goodsList.Add(t_goods);
        _currTargetPos = t_goods.selfObj.transform.position;
        _isPlayingAnim = true;

        //新货架位置设置到outside对象
        _moveVec3 = _currTargetPos - _outsideForkObj.position;
        _outsideForkObj.position = _currTargetPos;
        _medialForkObj.position += _moveVec3 * 0.5f;

        _currLevelTargetHigh = _currTargetPos.y + 0.1f;
        _liftObjMoveDir = 1;

        //提升高度
        _moveVec3 = _liftObjMoveDir * _moveSpeed.y * Vector3.up;

        _animFunc = MotionAnim_ReceiveGoods_Lift_Rise;
    }

    public override void RemoveTheMotionPath(ConveyingMotionPath t_path)
    {
        // Searches from the end for a path with this name and removes only the first match.
        for (var i = _motionPaths.Count - 1; i > -1; i--)
        {
            if (_motionPaths[i]._motionPath._PathName == t_path._PathName)
            {
                if (_goodsList.Count > 0)
                {
                    // If the held good is bound for the removed path, the good is marked useless
                    // and dropped, the forks return to rest and the chain stops.
                    if (_indexOfgoodsInPathList[0] == i)
                    {
                        _motionControl.Call_SetTheGoodsIsUseless(_goodsList[0]);
                        CompleteTheHandoverOfGoods(0);
                        if (_isPlayingAnim)
                        {
                            _isPlayingAnim = false;
                        }

                        _medialForkObj.transform.localPosition = _outsideForkObj.transform.localPosition =
                            _defaultPosOfForkObj;
                        _animFunc = MotionAnim_Null;
                    }
                }
                else if (_isPlayingAnim)
                {
                    // With no good held but a fetch under way, the fetch stops and the forks
                    // reset, whichever path is removed.
                    _isPlayingAnim = false;
                    _medialForkObj.transform.localPosition = _outsideForkObj.transform.localPosition =
                        _defaultPosOfForkObj;
                    _animFunc = MotionAnim_Null;
                }

                _motionPaths.RemoveAt(i);
                // Keeps the stored index on the same path after the list shifts, so index 3
                // becomes 2 when path 1 is removed.
                if (_indexOfgoodsInPathList[0] > i)
                    _indexOfgoodsInPathList[0]--;
                break;
            }
        }

        if (_motionPaths.Count == 0)
            PlayMotion_Exit();
    }

    /// <summary>
    /// 进入启动动画
    /// </summary>
    protected override void PlayMotion_Enter()
    {
        // Each run starts idle, with the fork step taken along the model's right axis at its
        // current rotation and the extend direction set to +1.
        base.PlayMotion_Enter();
        _animFunc = MotionAnim_Null;
        _isPlayingAnim = false;

        _currTelesDelta = _bindEquipment.selfObj.transform.right * _telesDelta;
        _telesDir = 1;
    }

    /// <summary>
    /// 进入结束动画
    /// </summary>
    protected override void PlayMotion_Exit()
    {
        base.PlayMotion_Exit();

        if (_isPlayingAnim)
        {
            _isPlayingAnim = false;
        }
    }

    protected override void SetTheMotionDir(ref Stru_MotionInfo t_motion)
    {
    }

    /// <summary>
    /// 判断当前设备是否可以承载物体
    /// </summary>
    /// <param name="t_equipment"></param>
    /// <param name="t_goods"></param>
    /// <returns></returns>
    public override bool Call_IsCanIntoGoods(BaseEquipment t_equipment, BaseGoods t_goods)
    {
        // A stopped or busy stacker refuses. A waiting stacker accepts only a good of the same
        // model as the one it reached for, so the upstream retry succeeds once the forks are in
        // place.
        if (!_IsRunning)
            return false;

        if (_isPlayingAnim)
            return false;

        if (_isWaitting)
        {
            if (t_goods._modelManager.IsTheSameModel(t_goods, _WaittingGoods))
            {
                return true;
            }

            return false;
        }

        //更新当前承载对象
        if (!UpdateTheEquipmentEndPos(t_equipment, t_goods))
            return false;

        //获取当前待接收货物位置
        _isPlayingAnim = true;

        // A path was chosen, so the good is remembered and the approach toward it begins; if no
        // path could take it, nothing changed.
        _WaittingGoods = t_goods;
        _currTargetPos = t_goods.selfObj.transform.position;

        // tRePos is the fork-to-good offset along right. Adding it keeps the target on the
        // stacker's own track, so if the fork is at right 0 and the good at right 2, the target's
        // right becomes 0 and only driving and lifting remain.
        var tRePos = Vector3.Dot((_outsideForkObj.position - _currTargetPos),
            _bindEquipment.selfObj.transform.right) * _bindEquipment.selfObj.transform.right;

        // Drives +1 when the good lies ahead along forward and -1 otherwise; the lift direction
        // compares the target height with the outside fork.
        _stackerObjMoveDir =
            Vector3.Dot((_currTargetPos - _outsideForkObj.position),
                _bindEquipment.selfObj.transform.forward) > 0
                ? 1
                : -1;

        _currTargetPos += tRePos;
        _currLevelTargetHigh = _currTargetPos.y;
        _liftObjMoveDir = _currLevelTargetHigh > _outsideForkObj.position.y ? 1 : -1;

        //升降高度
        _moveVec3 = _liftObjMoveDir * _moveSpeed.y * _bindEquipment.selfObj.transform.up;
        //车行驶位移
        _move2Vec3 = _stackerObjMoveDir * _moveSpeed.x * _bindEquipment.selfObj.transform.forward;

        _animFunc = MotionAnim_ReceiveGoods;

        // Returns false even after starting the approach; the good is accepted on a later call,
        // once the forks have reached it and _isWaitting is set.
        return false;
    }

    protected override Vector3 GetEquipmentEndPos(Vector3 t_goodsSize, Stru_MotionInfo t_motion)
    {
        // If the next equipment's data name is "货架", zero is returned.
        BaseEquipment tNextMotion = t_motion._motionPath._PathModels[t_motion._indexInMotionPath + 1];
        if (tNextMotion._EquipmentData._Name == "货架")
            return Vector3.zero;

        //下个单元的动效对象
        Transform tNextEquipmentModelInterface = t_motion._motionPath._PathModelInterfaces[t_motion._indexInMotionPath - 1];


        // Otherwise the end is the path interface one index before this stacker, moved forward by
        // the good's depth and raised by the next equipment's height.
        return tNextEquipmentModelInterface.position + tNextEquipmentModelInterface.forward * t_goodsSize.z
               + Vector3.up * tNextMotion.Size.y;
    }

    /// <summary>
    /// 更新当前执行对象和执行坐标
    /// </summary>
    private bool UpdateTheEquipmentEndPos(BaseEquipment t_equipment, BaseGoods t_goods)
    {
        //处理货架 对象属于是 output Interface 的索引 [1]。 output Interface的下一跳对象就是货架
        if (t_equipment._EquipmentData._Name == "货架")
        {

            // For a good coming from "货架" equipment, only paths where this stacker sits at index 1
            // are tried. The first whose next equipment accepts the good is chosen, and its end
            // position is left unchanged.
            for (var i = 0; i < _motionPaths.Count; i++)
            {
                if (_motionPaths[i]._indexInMotionPath == 1)
                {
                    if (_motionPaths[i]._motionPath
                        ._PathModels[_motionPaths[i]._indexInMotionPath + 1]
                        ._EquipmentMotion.Call_IsCanIntoGoods(_bindEquipment, t_goods))
                    {
                        _indexOfgoodsInPathList[0] = i;
                        return true;
                    }
                }
            }
        }
        else
        {
            for (var i = 0; i < _motionPaths.Count; i++)
            {
                // Other goods use paths where the stacker is not at index 1.
                if (_motionPaths[i]._indexInMotionPath != 1)
                {
                    var tNextMotion = _motionPaths[i]._motionPath
                        ._PathModels[_motionPaths[i]._indexInMotionPath + 1]
                        ._EquipmentMotion;

                    if (tNextMotion.Call_IsCanIntoGoods(_bindEquipment, t_goods))
                    {
                        var tMotion = _motionPaths[i];
                        // The chosen path's end is refreshed from the next equipment's free slot
                        // and written back, since the change is made on a local copy.
                        tMotion._pathEndPos = tNextMotion.Call_GetTheCanIntoGoodsPos(_motionPaths[i]._motionPath);
                        _motionPaths[i] = tMotion;

                        _indexOfgoodsInPathList[0] = i;

                        return true;
                    }
                }
            }
        }

        // No path can take the good.
        return false;
    }

    protected override void CompleteTheHandoverOfGoods(int t_goodsIndex)
    {
        // Handing over only drops the good from the list by index.
        _goodsList.RemoveAt(t_goodsIndex);
    }

    #region 数学运算

    private bool IsCompleteLiftHeight()
    {
        // Counts as reached within one lift step, so a 0.01 step with a 0.008 gap is reached and
        // the step then snaps the remainder.
        return Mathf.Abs(_currLevelTargetHigh - _outsideForkObj.position.y) < _moveSpeed.y;
    }

    private bool IsCompleteTelescopic()
    {
        // Compares squared XZ distances. The forks count as extended within two fork steps,
        // because the outside fork moves twice the step per update.
        return GlobalMath.CalculateDistanceSquareXZ(_currTargetPos, _outsideForkObj.position)
               < 4 * _telesDelta * _telesDelta;
    }

    private bool IsComleteStackerMove()
    {
        // Driving counts as arrived within one drive step, measured in the horizontal plane only.
        return GlobalMath.CalculateDistanceSquareXZ(_currTargetPos, _outsideForkObj.position)
               < _moveSpeed.x * _moveSpeed.x;
    }

    #endregion

    #region 接受

    /// <summary>
    /// 接受货物
    /// </summary>
    private void MotionAnim_ReceiveGoods()
    {
        // Lifting and driving run together, and the step finishes only when both are in range.
        var tComplete = true;
        if (!IsCompleteLiftHeight())
        {
            _liftObj.position += _moveVec3;
            tComplete = false;
        }

        if (!IsComleteStackerMove())
        {
            _bindEquipment.selfObj.transform.position += _move2Vec3;
            tComplete = false;
        }

        if (tComplete)
        {
            // Snaps the forks to the target height and shifts the stacker so the outside fork sits
            // exactly over the target, removing any remainder of under one step.
            _moveVec3 = _outsideForkObj.position;
            _moveVec3.y = _currTargetPos.y;
            _medialForkObj.position = _outsideForkObj.position = _moveVec3;

            _moveVec3 = _bindEquipment.selfObj.transform.position - _outsideForkObj.position;
            _bindEquipment.selfObj.transform.position = _currTargetPos + _moveVec3;

            // The fork target is the waiting good, with the extend side taken from where the good
            // lies along right. The target is shifted outward by half the width difference, so
            // widths of 1.2 and 1.0 move it 0.1 further out.
            _currTargetPos = _WaittingGoods.selfObj.transform.position;
            _telesDir = Vector3.Dot((_currTargetPos - _outsideForkObj.position),
                _bindEquipment.selfObj.transform.right) > 0
                ? 1
                : -1;
            _currTargetPos +=
                (_WaittingGoods.Size.x - _bindEquipment.Size.x) * 0.5f * _telesDir *
                _bindEquipment.selfObj.transform.right;
            // Records the lift-to-fork offset at rest, so the later retraction can return to this
            // spot.
            _move2Vec3 =
                _liftObj.position - _outsideForkObj.position;
            _moveVec3 = _currTelesDelta * _telesDir;
            _animFunc = MotionAnim_ReceiveGoods_Telescopic_Out;
        }
    }

    /// <summary>
    /// 伸长接收位置
    /// </summary>
    private void MotionAnim_ReceiveGoods_Telescopic_Out()
    {
        // Once extended, the stacker waits for the handover. Until then the medial fork moves one
        // step and the outside fork two per update.
        if (IsCompleteTelescopic())
        {
            _isPlayingAnim = false;
            _isWaitting = true;
            _animFunc = MotionAnim_Null;
            return;
        }

        _medialForkObj.position += _moveVec3;
        _outsideForkObj.position += _moveVec3 * 2;
    }

    /// <summary>
    /// 伸长位置后 升高位置
    /// </summary>
    private void MotionAnim_ReceiveGoods_Lift_Rise()
    {
        // At height, the good's y is snapped to the target. The retract target is the rest offset
        // taken from the lift, and the extend direction is flipped.
        if (IsCompleteLiftHeight())
        {
            //调整位置
            _moveVec3 = _goodsList[0].selfObj.transform.position;
            _moveVec3.y = _currLevelTargetHigh;
            _goodsList[0].selfObj.transform.position = _moveVec3;

            //收缩
            _currTargetPos = _liftObj.position - _move2Vec3;
            _telesDir = -_telesDir;
            _moveVec3 = _currTelesDelta * _telesDir;

            _animFunc = MotionAnim_ReceiveGoods_Telescopic_In;
            return;
        }

        // Lift and good rise together by one step.
        _liftObj.position += _moveVec3;
        _goodsList[0].selfObj.transform.position += _moveVec3;
    }

    /// <summary>
    /// 将物品收入
    /// </summary>
    private void MotionAnim_ReceiveGoods_Telescopic_In()
    {
        if (IsCompleteTelescopic())
        {
            // The forks snap to rest and the good keeps its offset from the outside fork.
            _moveVec3 = _goodsList[0].selfObj.transform.position - _outsideForkObj.position;

            _medialForkObj.position = _liftObj.position - _move2Vec3;
            _outsideForkObj.position = _medialForkObj.position;
            _goodsList[0].selfObj.transform.position = _outsideForkObj.position + _moveVec3;

            //获取当前执行的任务坐标
            var tMotion = _motionPaths[_indexOfgoodsInPathList[0]];

            // As in Call_IsCanIntoGoods, driving and lifting are aimed at the chosen path end, 0.1
            // up and projected onto the stacker's track.
            _currTargetPos = tMotion._pathEndPos + Vector3.up * 0.1f;

            var tRePos = Vector3.Dot((_outsideForkObj.position - _currTargetPos),
                _bindEquipment.selfObj.transform.right) * _bindEquipment.selfObj.transform.right;

            _stackerObjMoveDir =
                Vector3.Dot((_currTargetPos - _outsideForkObj.position),
                    _bindEquipment.selfObj.transform.forward) > 0
                    ? 1
                    : -1;

            _currTargetPos += tRePos;
            _currLevelTargetHigh = _currTargetPos.y;
            _liftObjMoveDir = _currLevelTargetHigh > _outsideForkObj.position.y ? 1 : -1;

            //升降高度
            _moveVec3 = _liftObjMoveDir * _moveSpeed.y * _bindEquipment.selfObj.transform.up;
            //车行驶位移
            _move2Vec3 = _stackerObjMoveDir * _moveSpeed.x * _bindEquipment.selfObj.transform.forward;

            _animFunc = MotionAnim_DeliverGoods;

            return;
        }

        _medialForkObj.position += _moveVec3;
        _outsideForkObj.position += _moveVec3 * 2;
        // The good rides with the outside fork at twice the medial step.
        _goodsList[0].selfObj.transform.position += _moveVec3 * 2;
    }

    #endregion

    #region 释放

    /// <summary>
    /// 用于执行货物运动
    /// </summary>
    private void MotionAnim_DeliverGoods()
    {
        // Drives and lifts as in the fetch, now carrying the good along.
        var tComplete = true;
        if (!IsCompleteLiftHeight())
        {
            _liftObj.position += _moveVec3;
            _goodsList[0].selfObj.transform.position += _moveVec3;
            tComplete = false;
        }

        if (!IsComleteStackerMove())
        {
            _bindEquipment.selfObj.transform.position += _move2Vec3;
            _goodsList[0].selfObj.transform.position += _move2Vec3;
            tComplete = false;
        }

        if (tComplete)
        {
            // Keeps the good's offset from the outside fork while the forks and stacker snap onto
            // the target.
            _move2Vec3 = _outsideForkObj.position - _goodsList[0].selfObj.transform.position;
            _moveVec3 = _outsideForkObj.position;
            _moveVec3.y = _currLevelTargetHigh;

            _medialForkObj.position = _outsideForkObj.position = _moveVec3;

            _moveVec3 = _bindEquipment.selfObj.transform.position - _outsideForkObj.position;
            _bindEquipment.selfObj.transform.position = _currTargetPos + _moveVec3;
            _goodsList[0].selfObj.transform.position = _outsideForkObj.position - _move2Vec3;

            //获取当前执行的任务坐标
            var tMotion = _motionPaths[_indexOfgoodsInPathList[0]];

            // Extends toward the side of the path end relative to the lift. The fork target is the
            // path end 0.1 up, shifted by the fork-to-good offset so that the good, not the fork,
            // arrives over it.
            _telesDir = Vector3.Dot((tMotion._pathEndPos - _liftObj.position),
                _bindEquipment.selfObj.transform.right) > 0
                ? 1
                : -1;
            _currTargetPos = tMotion._pathEndPos + Vector3.up * 0.1f;
            _currTargetPos += _move2Vec3;
            _moveVec3 = _currTelesDelta * _telesDir;
            _animFunc = MotionAnim_DeliverGoods_Telescopic_Out;
        }
    }

    /// <summary>
    /// 货物运动到指定坐标后 伸直右侧机械勾
    /// </summary>
    private void MotionAnim_DeliverGoods_Telescopic_Out()
    {
        if (IsCompleteTelescopic())
        {
            // At full extension the medial fork is set halfway between the lift and the outside
            // fork horizontally. The good is placed 0.1 above the path end, and the lift is
            // lowered to that end's height.
            _move2Vec3 = _liftObj.position - _currTargetPos;
            _move2Vec3.y = 0;
            _move2Vec3 *= 0.5f;

            _medialForkObj.position = _move2Vec3 + _currTargetPos;
            _outsideForkObj.position = _currTargetPos;

            var tMotion = _motionPaths[_indexOfgoodsInPathList[0]];
            _goodsList[0].selfObj.transform.position = tMotion._pathEndPos + Vector3.up * 0.1f;

            _liftObjMoveDir = -1;
            _currLevelTargetHigh = tMotion._pathEndPos.y;
            _moveVec3 = _liftObjMoveDir * _moveSpeed.y * Vector3.up;
            _animFunc = MotionAnim_DeliverGoods_Lift_Decline;
            return;
        }

        _medialForkObj.position += _moveVec3;
        _outsideForkObj.position += _moveVec3 * 2;
        _goodsList[0].selfObj.transform.position += _moveVec3 * 2;
    }

    /// <summary>
    /// 货物到达指定位置后 降低高度准备释放货物
    /// </summary>
    private void MotionAnim_DeliverGoods_Lift_Decline()
    {
        // Once lowered, the good is set exactly on the path end and the lift moves by the
        // remaining gap.
        if (IsCompleteLiftHeight())
        {
            //释放货物
            var tIndex = _indexOfgoodsInPathList[0];
            var tMotion = _motionPaths[tIndex];
            _goodsList[0].selfObj.transform.position = tMotion._pathEndPos;

            //调整货叉
            _move2Vec3 = Vector3.up * (_currLevelTargetHigh - _outsideForkObj.position.y);
            _liftObj.position += _move2Vec3;

            //执行换位 放置到中间
            _telesDir = -_telesDir;
            _moveVec3 = _currTelesDelta * _telesDir;
            
            // The retract target is the lift's horizontal position at the outside fork's current
            // height.
            _currLevelTargetHigh = _outsideForkObj.position.y - _liftObj.position.y;
            _currTargetPos = _liftObj.position;
            _currTargetPos.y += _currLevelTargetHigh;

            _animFunc = MotionAnim_ReceiveGoods_DeliverGoods_In;

            return;
        }

        _liftObj.position += _moveVec3;
        _goodsList[0].selfObj.transform.position += _moveVec3;
    }

    #endregion

    /// <summary>
    /// 存取都有的数据收回时候使用此动画
    /// </summary>
    private void MotionAnim_ReceiveGoods_DeliverGoods_In()
    {
        // When retracted, the forks sit on the lift and the good is passed to the next equipment
        // on the chosen path and dropped from the list. The stacker is then free for a new
        // request.
        if (IsCompleteTelescopic())
        {
            _medialForkObj.position = _currTargetPos;
            _outsideForkObj.position = _currTargetPos;

            var tIndex = _indexOfgoodsInPathList[0];
            var tMotion = _motionPaths[tIndex];

            //交付当前货物
            tMotion._motionPath
                ._PathModels[tMotion._indexInMotionPath + 1]
                ._EquipmentMotion.Call_IntoGoodsToTheEquipment(_bindEquipment, _goodsList[0]);
            CompleteTheHandoverOfGoods(0);

            _isPlayingAnim = false;
            _isWaitting = false;
            _animFunc = MotionAnim_Null;

            return;
        }

        // The forks retract without the good, which stays on the path end.
        _medialForkObj.position += _moveVec3;
        _outsideForkObj.position += _moveVec3 * 2;
    }

    /// <summary>
    /// Empty step set whenever no motion should run, so the fixed update can still call _animFunc.
    /// </summary>
    private void MotionAnim_Null()
    {
    }
}
