/*
 * Moves goods across a curved transfer unit in two phases: a straight lead-in along the entry
 * direction up to the curve start, then an arc of _curveAngleRange degrees stepped once per fixed
 * update. Each bound path gets a matching stru_PathInfo in _pathInfos, and each goods gets a frame
 * counter in _goodsMoveFrameNums that stays -1 during the lead-in. OnFixedUpdateTheMotionAnim
 * drives UpdateTheGoodsPos, which hands the front goods to the next unit when its arc ends, or
 * parks the unit until that unit accepts. PlayMotion_Enter must run before goods move, since it
 * derives the per-step angle and frame count from the running speed.
 */
using UnityEngine;

/// <summary>
/// 弯道式接驳的设备移动
/// </summary>
public class CurveInterfaceEquipmentMotion : BaseEquipmentMotion
{
    /// <summary>
    /// Per-path curve geometry built in AddThePathInfo; _rotateDir is 1 when the exit direction
    /// lies clockwise of the entry direction seen from above, otherwise -1.
    /// </summary>
    private struct stru_PathInfo
    {
        public Vector3 _goodsStartDir;
        public Vector3 _curveStartPos;
        public Vector3 _goodsEndDir;
        public int _rotateDir;
    }

    /// <summary>
    /// 路径相关的信息
    /// </summary>
    private System.Collections.Generic.List<stru_PathInfo> _pathInfos;
    /// <summary>
    /// 弯曲角度 delta
    /// </summary>
    protected float _curveAngleDelta;
    /// <summary>
    /// 弯曲弧度 delta
    /// </summary>
    protected float _curveRadiansDelta;
    /// <summary>
    /// 弯曲角度的范围
    /// </summary>
    protected float _curveAngleRange;
    /// <summary>
    /// 弯曲的半径
    /// </summary>
    protected float _curveRadius;
    /// <summary>
    /// 物品移动的最大帧数
    /// </summary>
    protected int _goodsMoveMaxFrame;
    /// <summary>
    /// 物品的移动帧数
    /// </summary>
    private System.Collections.Generic.List<int> _goodsMoveFrameNums;

    /// <summary>
    /// OnInitializedCurveParm creates _pathInfos and _goodsMoveFrameNums here, so initialization
    /// must come before any path is bound or goods enter; otherwise the Add calls in
    /// BindTheMotionPath and Call_IntoGoodsToTheEquipment would run on null lists.
    /// </summary>
    public override void OnInitializedMotion(BaseEquipment t_equipment)
    {
        base.OnInitializedMotion(t_equipment);

        OnInitializedCurveParm();
    }

    public override void OnFixedUpdateTheMotionAnim()
    {
        if (!_IsRunning)
        {
            // While parked, the unit offers the front goods to the saved _nextEquipmentMotion once
            // per fixed step; on acceptance it hands the goods over, drops them from this unit and
            // resumes, otherwise nothing on this unit moves.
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

    #region 移动语物品的动画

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

        // Only the front goods (index 0) is tested for finishing; MotionAnim_CurveMovePos advances
        // it one step and returns true on the step its counter equals _goodsMoveMaxFrame.
        if (MotionAnim_CurveMovePos(t_goodsIndex))
        {
            Stru_MotionInfo t_motion = _motionPaths[t_pathIndex];

            // When the path ends on this unit, the goods leave the system here: they are snapped
            // to the path end, marked useless through the motion manager and removed. The
            // remaining goods are then nudged one _moveDelta along _moveDirOfMotionPath, and the
            // method returns before the arc loop below.
            if (IsTheLastEquipmentInPath(_motionPaths[t_pathIndex]))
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

            // The next unit is read from the path's model list at the following index; if it
            // refuses, it is saved in _nextEquipmentMotion and this unit stops running, so
            // OnFixedUpdateTheMotionAnim polls it on later steps.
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

        //其余的物品，往前面走
        t_goodsIndex = _goodsList.Count - 1;
        // Trailing goods are stepped from the back; the loop stops above index 0, so after a
        // handover the goods that shifted into index 0 wait until the next step.
        for (; t_goodsIndex > 0; t_goodsIndex--)
        {
            MotionAnim_CurveMovePos(t_goodsIndex);
        }
    }

    #endregion

    #region 移除输送路径之类的操作

    public override void BindTheMotionPath(ConveyingMotionPath t_path, int t_index, MotionManagerInterface t_motionControl)
    {
        base.BindTheMotionPath(t_path, t_index, t_motionControl);

        // Reads the newest _motionPaths entry after the base call and appends its stru_PathInfo,
        // so _pathInfos keeps the same index as its path.
        AddThePathInfo(_motionPaths[_motionPaths.Count - 1]);
    }

    public override void Call_IntoGoodsToTheEquipment(BaseEquipment t_equipment, BaseGoods t_goods)
    {
        base.Call_IntoGoodsToTheEquipment(t_equipment, t_goods);

        // Each incoming goods starts at -1, meaning it is still on the straight lead-in; this
        // append pairs with the RemoveAt in CompleteTheHandoverOfGoods to keep the counters
        // aligned with _goodsList.
        _goodsMoveFrameNums.Add(-1);
    }

    public override Vector3 Call_GetTheCanIntoGoodsPos(ConveyingMotionPath t_path)
    {
        //查找设备上的未连接的接驳口
        for (int i = 0; i < _bindEquipment.interfaces.Length; i++)
        {
            // Picks the first interface that is unlinked, or whose linked unit reports the path as
            // not added, and raises it by _equipmentHighOffset; if every interface links to a unit
            // holding the path, the base position is used.
            if (_bindEquipment.interfaces[i].linkInterface == null ||
                !_bindEquipment.interfaces[i].linkInterface.selfModel._EquipmentMotion.Call_IsAddTheMotionPath(t_path)
                )
            {
                return _bindEquipment.interfaces[i].interfaceTrans.position + _equipmentHighOffset;
            }
        }

        return base.Call_GetTheCanIntoGoodsPos(t_path);
    }

    /// <summary>
    /// 添加路径的相关的信息
    /// </summary>
    /// <param name="t_motion"></param>
    private void AddThePathInfo(Stru_MotionInfo t_motion)
    {
        // Fields left unset stay zero vectors; a unit first in its path with no unlinked interface
        // keeps a zero curve start and entry direction.
        stru_PathInfo t_p = new stru_PathInfo();

        //计算曲线的起点方向
        if (t_motion._indexInMotionPath > 0)
        {
            // Not first in the path: goods arrive through the previous unit's interface, so its
            // forward is the entry direction and its position, lifted by this unit's Size.y, is
            // where the arc begins.
            t_p._goodsStartDir = t_motion._motionPath._PathModelInterfaces[t_motion._indexInMotionPath - 1].forward;

            t_p._curveStartPos = t_motion._motionPath._PathModelInterfaces[t_motion._indexInMotionPath - 1].position
                + _bindEquipment.Size.y * Vector3.up;
        }
        else
        {
            //通过查找未连接的接驳点来计算
            for (int i = 0; i < _bindEquipment.interfaces.Length; i++)
            {
                if (_bindEquipment.interfaces[i].linkInterface == null)
                {
                    t_p._curveStartPos = _bindEquipment.interfaces[i].interfaceTrans.position
                        + _equipmentHighOffset;

                    // The unlinked interface is where goods are fed in, so the entry direction is
                    // its forward negated, pointing into the unit.
                    t_p._goodsStartDir = -_bindEquipment.interfaces[i].interfaceTrans.forward;
                    break;
                }
            }
        }

        //计算终点的方向
        t_p._goodsEndDir = t_motion._motionPath._PathModelInterfaces[t_motion._indexInMotionPath].forward;

        //计算弯曲的方向(以起始点为基准坐标系，结束点在顺时针还是逆时针方向)
        t_p._rotateDir = Vector3.SignedAngle(t_p._goodsStartDir, t_p._goodsEndDir, Vector3.up) > 0
            ? 1 : -1;

        // Example: entry (0,0,1) and exit (1,0,0) give SignedAngle +90 about up, so _rotateDir is
        // 1; exit (-1,0,0) gives -90 and -1. An angle of exactly 0 also yields -1.
        _pathInfos.Add(t_p);
    }

    public override void RemoveTheMotionPath(ConveyingMotionPath t_path)
    {
        // Paths are matched by _PathName; because of the break, only the first match found from
        // the end is removed.
        for (int i = _motionPaths.Count - 1; i > -1; i--)
        {
            if (_motionPaths[i]._motionPath._PathName == t_path._PathName)
            {
                //移除该路径上面的物品
                for (int j = _goodsList.Count - 1; j > -1; j--)
                {
                    //说明是绑定的被移除的那个路径上的物品
                    if (_indexOfgoodsInPathList[j] == i)
                    {
                        //将物品添加到GC列表由GC回收
                        _motionControl.Call_SetTheGoodsIsUseless(_goodsList[j]);

                        CompleteTheHandoverOfGoods(j);

                        // If the removed goods were the front goods the unit was parked on, the
                        // wait is cancelled and running resumes, because the goods being offered
                        // are gone.
                        if (j == 0 && _isWaitting && !_IsRunning)
                        {
                            //如果被清除的物品是第1个物品，并且物体淡人正在等待收获验证
                            _IsRunning = true;
                            _isWaitting = false;
                        }
                    }
                }

                //设备绑定的路径发生移取，所以要调整物品的索引移动位置
                if (_pathIndex >= i)
                {
                    // _pathIndex restarts at 0 whenever it pointed at or past the removed slot;
                    // for example, with three paths, _pathIndex 2 and slot 1 removed, it becomes 0
                    // rather than 1.
                    _pathIndex = 0;
                }

                for (int j = 0; j < _indexOfgoodsInPathList.Count; j++)
                {
                    // Goods on later paths shift down one slot so their indices still match
                    // _motionPaths and _pathInfos after the RemoveAt below; for example, indices
                    // [0,2,3] with slot 1 removed become [0,1,2].
                    if (_indexOfgoodsInPathList[j] > i)
                    {
                        _indexOfgoodsInPathList[j]--;
                    }
                }

                //移除指定的绑定信息
                _motionPaths.RemoveAt(i);
                // Removing from both lists at the same index keeps path geometry paired with its
                // path.
                _pathInfos.RemoveAt(i);

                break;
            }
        }

        //如果没有相关的路径了，就调用退出动画的方法
        if (_motionPaths.Count == 0)
        {
            PlayMotion_Exit();
        }
    }

    #endregion

    /// <summary>
    /// 完成物品的交接工作
    /// </summary>
    /// <param name="t_goodsIndex"></param>
    protected override void CompleteTheHandoverOfGoods(int t_goodsIndex)
    {
        base.CompleteTheHandoverOfGoods(t_goodsIndex);

        // The counter goes at the same index as the goods, keeping both lists aligned; later goods
        // indices shift down by one.
        _goodsMoveFrameNums.RemoveAt(t_goodsIndex);
    }

    # region 进入退出设备的一些方法

    protected override void SetTheMotionDir(ref Stru_MotionInfo t_motion)
    {
        // Only _pathEndPos is set here, not a move direction. A path ending on this unit ends at
        // the first unlinked interface raised by Size.y; if every interface is linked, _pathEndPos
        // is left unchanged.
        if (IsTheLastEquipmentInPath(t_motion))
        {
            //查找设备上未连接的接驳口
            for (int i = 0; i < _bindEquipment.interfaces.Length; i++)
            {
                if (_bindEquipment.interfaces[i].linkInterface == null)
                {
                    t_motion._pathEndPos = _bindEquipment.interfaces[i].interfaceTrans.position
                        + _bindEquipment.Size.y * Vector3.up;

                    return;
                }
            }

            return;
        }

        // Otherwise the end is this unit's own interface on the path, raised by this unit's
        // Size.y.
        t_motion._pathEndPos = t_motion._motionPath._PathModelInterfaces[t_motion._indexInMotionPath].position
                    + _bindEquipment.Size.y * Vector3.up;
    }

    #endregion

    #region 弯道设备的按进入的相关函数

    /// <summary>
    /// 播放进入动画的函数
    /// </summary>
    protected override void PlayMotion_Enter()
    {
        // _curveAngleDelta first holds a duration in seconds, then becomes degrees per fixed step.
        // With the defaults (radius 2, range 90), _runningSpeed 1 and fixedDeltaTime 0.02, the
        // duration is 15.700001*2*90/360 ≈ 7.85 s and _goodsMoveMaxFrame is (int)(7.85/0.02)+1 =
        // 393. The rate is then 90/7.85 ≈ 11.46°/s, or ≈ 0.229° per step and _curveRadiansDelta ≈
        // 0.0040. Frames 0 to 392 cover about 0° to 89.9°, and step 393 snaps to the path end.
        base.PlayMotion_Enter();
        //完成速度的计算，计算下每秒需要走动的帧数
        _curveAngleDelta = 15.700001f * _curveRadius * _curveAngleRange / 360f / _bindEquipment._runningSpeed;
        _goodsMoveMaxFrame = (int)(_curveAngleDelta / Time.fixedDeltaTime) + 1;

        //计算角度的变化值
        _curveAngleDelta = _curveAngleRange / _curveAngleDelta;
        _curveAngleDelta *= Time.fixedDeltaTime;

        _curveRadiansDelta = Mathf.Deg2Rad * _curveAngleDelta;
    }

    #endregion

    #region 弯道设备的运动的函数

    /// <summary>
    /// 设备的参数的初始化
    /// </summary>
    protected virtual void OnInitializedCurveParm()
    {
        // Being virtual, this can be overridden to replace the default arc range and radius that
        // PlayMotion_Enter reads.
        _curveAngleRange = 90;
        _curveRadius = 2;

        //这两个和物品的移动相关
        _goodsMoveFrameNums = new(2);
        _pathInfos = new(2);
    }

    # region 物品移动的动画

    /// <summary>
    /// 移动之直线段的方法
    /// </summary>
    /// <param name="t_goodsIndex"></param>
    private void MotionAnim_MovePos(int t_goodsIndex)
    {
        //获取 t_goodsIndex对应的物品属于哪个路径
        stru_PathInfo pathInfo = _pathInfos[_indexOfgoodsInPathList[t_goodsIndex]];

        // Lead-in: the goods step along the entry direction until IsTheGoodsGoToTargetPos reports
        // the curve start. They are then snapped onto it and their counter is set to 0, which
        // switches MotionAnim_CurveMovePos to the arc on the next call.
        if (IsTheGoodsGoToTargetPos(_goodsList[t_goodsIndex].selfObj.transform.position, pathInfo._curveStartPos))
        {
            _goodsList[t_goodsIndex].selfObj.transform.position = pathInfo._curveStartPos;
            _goodsMoveFrameNums[t_goodsIndex] = 0;
        }
        else
        {
            _goodsList[t_goodsIndex].selfObj.transform.position += _moveDelta * pathInfo._goodsStartDir;
        }
    }

    /// <summary>
    /// 移动之圆弧的方法
    ///     如果函数返回True说明,物品已经到达了对应路径的最后一个设备的接驳口(也就是圆弧的终点)
    ///     如果函数返回False说明，物品还在移动过程中
    /// </summary>
    /// <param name="t_goodsIndex"></param>
    /// <returns></returns>
    private bool MotionAnim_CurveMovePos(int t_goodsIndex)
    {
        // The counter is read before the increment below, so the position uses frame n and the end
        // test compares that same n with _goodsMoveMaxFrame.
        int t_goodsMoveFrameNum = _goodsMoveFrameNums[t_goodsIndex];

        //0.说明物体还处于移动段，移动点了就移动

        if (t_goodsMoveFrameNum == -1)
        {
            // During the lead-in the result is false even on the step the curve start is reached;
            // the arc begins on the following step.
            MotionAnim_MovePos(t_goodsIndex);
            return false;
        }

        //1.获取 t_goodsIndex对应的物品属于哪个路径
        stru_PathInfo pathInfo = _pathInfos[_indexOfgoodsInPathList[t_goodsIndex]];

        //2.计算物体移动的弧度
        float t_moveRadians = t_goodsMoveFrameNum * _curveRadiansDelta;

        //3.计算新的位置
        Vector3 t_targetPos = pathInfo._curveStartPos
           + pathInfo._goodsStartDir * _curveRadius * Mathf.Sin(t_moveRadians)
           + pathInfo._goodsEndDir * _curveRadius * (1 - Mathf.Cos(t_moveRadians));

        // The arc point is start + entry*R*sin θ + exit*R*(1−cos θ). At θ=0 it is the curve start;
        // at θ=90° with R=2 it lies 2 along the entry direction and 2 along the exit direction.
        _goodsMoveFrameNums[t_goodsIndex]++;

        // On the end frame the goods are placed on the path's _pathEndPos instead of the computed
        // arc point, and are not rotated that step.
        if (t_goodsMoveFrameNum == _goodsMoveMaxFrame)
        {
            _goodsList[t_goodsIndex].selfObj.transform.position = _motionPaths[_indexOfgoodsInPathList[t_goodsIndex]]._pathEndPos;

            return true;
        }

        // RotateAround below pivots on the goods' own new position, so it only turns them by
        // _curveAngleDelta degrees about the vertical, signed by _rotateDir, and leaves this
        // position intact.
        _goodsList[t_goodsIndex].selfObj.transform.position = t_targetPos;

        //旋转方向。从起始字运动点开始
        _goodsList[t_goodsIndex].selfObj.transform.RotateAround(t_targetPos, Vector3.up, _curveAngleDelta * pathInfo._rotateDir);

        return false;
    }

    #endregion

    #endregion
}
