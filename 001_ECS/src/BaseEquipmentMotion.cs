/*
 * Moves goods across one piece of equipment along one or more conveyor paths. BindTheMotionPath
 * records each path with its end point and travel direction; the first bind registers this motion
 * as active with the motion manager. RemoveTheMotionPath discards the goods on that path and
 * unregisters once no path is left. Entering goods are assigned to paths in turn. _goodsList and
 * _indexOfgoodsInPathList are parallel lists that are added to and removed from together. Arrival
 * is tested by comparing squared horizontal distance with the squared per-step move.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 设备的运动
/// </summary>
public class BaseEquipmentMotion
{
    /// <summary>
    /// Set by BindTheMotionPath before its first use. Entry, exit and goods removal all call
    /// through it.
    /// </summary>
    protected MotionManagerInterface _motionControl;       //运动管理

    protected bool _isAddToPath = false;                  //运送货物是否已加入流水线
    protected bool _IsRunning = false;                    //设备是否正在运行
    /// <summary>
    /// Cleared on entry and exit. RemoveTheMotionPath switches to running when the waiting first
    /// goods item is discarded.
    /// </summary>
    protected bool _isWaitting = false;                   //是否要等待添加的第一件货物
    protected BaseEquipmentMotion _nextEquipmentMotion;    //下一个装备

    protected List<Stru_MotionInfo> _motionPaths;          //此装备拥有的传送带数据
    public BaseEquipment _bindEquipment;                 //绑定的装备

    protected float _accelerationSpeed;                    //加速速度

    protected List<BaseGoods> _goodsList;                 //货物列表
    /// <summary>
    /// Same index as _goodsList. Each value is a position in _motionPaths and is shifted when a
    /// path is removed.
    /// </summary>
    protected List<int> _indexOfgoodsInPathList;          //指示每个货物正在经过的传送带索引

    /// <summary>
    /// The squared length of one fixed step, so it can be compared with squared distances without a
    /// square root.
    /// </summary>
    protected float _moveDelta;                            //每次移动的位移

    /// <summary>
    /// Assigned only in OnInitializedMotion, so later height changes do not move it.
    /// </summary>
    protected Vector3 _equipmentHighOffset;               //根据装备高度设置偏移值
    /// <summary>
    /// The path the next entering goods item will be assigned to, advanced round robin.
    /// </summary>
    protected int _pathIndex = 0;                          //当前装备正在选择的流水线

    /// <summary>
    /// 初始化传送带
    /// </summary>
    /// <param name="t_equipment"></param>
    public virtual void OnInitializedMotion(BaseEquipment t_equipment)
    {
        _motionPaths = new List<Stru_MotionInfo>(1);
        _indexOfgoodsInPathList = new List<int>(1);
        _bindEquipment = t_equipment;
        _goodsList = new List<BaseGoods>(1);
        _equipmentHighOffset = Vector3.up * _bindEquipment.Size.y;
        _isAddToPath = false;
    }

    public virtual void OnFixedUpdateTheMotionAnim() { }

    /// <summary>
    /// 绑定运动路径
    /// </summary>
    public virtual void BindTheMotionPath(ConveyingMotionPath t_path, int t_index, MotionManagerInterface t_motionControl)
    {
        // Must be stored before PlayMotion_Enter runs, because that method calls into it.
        _motionControl = t_motionControl;
        Stru_MotionInfo l_motionInfo = new Stru_MotionInfo()
        {
            _motionPath = t_path,
            _indexInMotionPath = t_index,
        };

        // Only the first bind starts the motion; later binds add paths to a motion that is already
        // running.
        if (_motionPaths.Count == 0)
        {
            PlayMotion_Enter();
        }

        // Vector3.one is used as the goods size, so the end point sits one unit back from the
        // entrance unless this is the last model on the path.
        l_motionInfo._pathEndPos = GetEquipmentEndPos(Vector3.one, l_motionInfo);
        SetTheMotionDir(ref l_motionInfo);

        _motionPaths.Add(l_motionInfo);
    }
    /// <summary>
    /// 移除运动路径
    /// </summary>
    public virtual void RemoveTheMotionPath(ConveyingMotionPath t_path)
    {
        // Paths are matched by _PathName, and only the first match found from the end is removed.
        for (int i = _motionPaths.Count - 1; i > -1; i--)
        {
            if (_motionPaths[i]._motionPath._PathName == t_path._PathName)
            {
                // Goods are visited backward so that removing index j does not shift goods still
                // to be checked.
                for (int j = _goodsList.Count - 1; j > -1; j--)
                {
                    if (_indexOfgoodsInPathList[j] == i)                                                         //判断是否在当前路径上的货物
                    {
                        _motionControl.Call_SetTheGoodsIsUseless(_goodsList[j]);
                        CompleteTheHandoverOfGoods(j);

                        if (j == 0 && _isWaitting && !_IsRunning)                                                // 正在等待第一件货物直接运行
                        {
                            _IsRunning = true;
                            _isWaitting = false;
                        }
                    }
                }

                // For example, removing path 1 while _pathIndex is 2 resets it to 0; removing the
                // path it pointed at does the same.
                if (_pathIndex >= i)                                           // 如果移除了当前要运输的路径设置为第一个路径     
                {
                    _pathIndex = 0;
                }

                // For example, goods tagged with path 3 become path 2 after RemoveAt(1).
                for (int j = 0; j < _indexOfgoodsInPathList.Count; j++)        //在当前货物路径序列之后的路径下标 --
                {
                    if (_indexOfgoodsInPathList[j] > i)
                    {
                        _indexOfgoodsInPathList[j]--;
                    }
                }

                _motionPaths.RemoveAt(i);
                break;
            }
        }

        if (_motionPaths.Count == 0)
        {
            PlayMotion_Exit();
        }
    }
    /// <summary>
    /// 准备将货物运送到设备上
    /// </summary>
    public virtual void Call_PrepareToReceiveGoods(Stru_MotionInfo t_motionInfo) { }
    /// <summary>
    /// 运送货物到设备上（开启运动）
    /// </summary>
    public virtual void Call_IntoGoodsToTheEquipment(BaseEquipment t_equipment, BaseGoods t_goods)
    {
        // The speed is copied at entry, so later speed edits leave goods in transit unchanged.
        t_goods._speed = _bindEquipment._runningSpeed;

        _goodsList.Add(t_goods);                                             //将该货物添加到该装备的货物需求表中
        _indexOfgoodsInPathList.Add(_pathIndex);                             //添加该货物正在运送的路径

        // Round robin: with 3 paths and _pathIndex 2, this goods item takes path 2 and the next
        // one takes path 0.
        _pathIndex++;
        if (_pathIndex == _motionPaths.Count)
        {
            _pathIndex = 0;
        }
    }
    /// <summary>
    /// 判断是否可运送货物到设备上
    /// </summary>
    /// <returns></returns>
    public virtual bool Call_IsCanIntoGoods(BaseEquipment t_equipment, BaseGoods t_goods) { return _IsRunning; }
    /// <summary>
    /// 获取该装备上的限位放置点
    /// </summary>
    /// <param name="t_path">当前的设备正在经过的传送带</param>
    /// <returns></returns>
    public virtual Vector3 Call_GetTheCanIntoGoodsPos(ConveyingMotionPath t_path)
    {
        return _bindEquipment.selfObj.transform.position + _equipmentHighOffset;
    }

    /// <summary>
    /// 获取运动绑定的装备的GameObject的ID值
    /// </summary>
    /// <returns></returns>
    public int Call_GetTheInstanceIDOfEquipment()
    {
        return _bindEquipment.selfObj.GetInstanceID();
    }

    /// <summary>
    /// 判断传送带是否加入传送带中
    /// </summary>
    public bool Call_IsAddToMotionPath() { return _isAddToPath; }
    /// <summary>
    /// 判断该设备是否已添加到此传送带中
    /// </summary>
    /// <param name="t_motionPath"></param>
    /// <returns></returns>
    public bool Call_IsAddTheMotionPath(ConveyingMotionPath t_motionPath)
    {
        for (int i = 0; i < _motionPaths.Count; i++)
        {
            if (t_motionPath._PathName == _motionPaths[i]._motionPath._PathName)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 播放动画（入场）
    /// </summary>
    protected virtual void PlayMotion_Enter()
    {
        _pathIndex = 0;
        _IsRunning = true;

        // With speed 4 and a fixed step of 0.02 s this gives 0.08, squared to 0.0064. It is
        // recomputed only on entry.
        _moveDelta = _bindEquipment._runningSpeed * Time.fixedDeltaTime;
        _moveDelta *= _moveDelta;

        _motionControl.Call_AddEquipmentToActiveList(this);
        _isWaitting = false;
        _isAddToPath = true;
    }
    /// <summary>
    /// 播放动画（出场）
    /// </summary>
    protected virtual void PlayMotion_Exit()
    {
        _IsRunning = false;
        _isWaitting = false;
        _isAddToPath = false;
        _motionControl.Call_RemoveEquipmentFromActiveList(this);
    }

    /// <summary>
    /// 获取该货物运行到这个装备当中的末端坐标
    /// </summary>
    /// <returns></returns>
    protected virtual Vector3 GetEquipmentEndPos(Vector3 t_goodsSize, Stru_MotionInfo t_motionInfo)
    {
        if (IsTheLastEquipmentInPath(t_motionInfo))                       //货物传达到最后要判断终点是设备中心，因为所有货物都会经过尽头
        {
            return _bindEquipment.selfObj.transform.position + _equipmentHighOffset;
        }
        else
        {
            Transform l_entrance = t_motionInfo._motionPath._PathModelInterfaces[t_motionInfo._indexInMotionPath];
            // The end point is pulled back from this equipment's entrance interface by the goods
            // depth along its forward, then raised by the height offset.
            return l_entrance.position - l_entrance.forward * t_goodsSize.z + _equipmentHighOffset;
        }
    }
    /// <summary>
    /// 设置流在水线结束点的方向
    /// </summary>
    protected virtual void SetTheMotionDir(ref Stru_MotionInfo t_motion)
    {
        if (t_motion._indexInMotionPath == 0)
        {
            // The first model takes its own interface direction; a later one takes the previous
            // interface's forward.
            t_motion._moveDirOfMotionPath = t_motion._motionPath._PathModelInterfaces[t_motion._indexInMotionPath].forward;
        }
        else
        {
            // If the previous piece is a stacker, the direction is taken from two interfaces back
            // when such an interface exists.
            if (t_motion._indexInMotionPath > 1 && t_motion._motionPath._PathModels[t_motion._indexInMotionPath - 1].IsTheModel("堆垛机"))
            {
                // For example, at index 3 with a stacker at model 2, interface 1 is used. The
                // index > 1 check keeps index - 2 valid.
                t_motion._moveDirOfMotionPath = t_motion._motionPath._PathModelInterfaces[t_motion._indexInMotionPath - 2].forward;
            }
            else
            {
                t_motion._moveDirOfMotionPath = t_motion._motionPath._PathModelInterfaces[t_motion._indexInMotionPath - 1].forward;
            }
        }
    }
    /// <summary>
    /// 检测货物是否在装备中已经经过中心点
    /// </summary>
    /// <param name="t_checkGoods">货物</param>
    /// <returns></returns>
    protected virtual bool IsGoodsToEquipmentEnd(BaseGoods t_checkGoods, int t_goodsIndex)
    {
        // With _moveDelta 0.0064, goods within 0.08 m horizontally of their path's end point count
        // as arrived.
        if (_moveDelta > GlobalMath.CalculateDistanceSquareXZ(t_checkGoods.selfObj.transform.position,
            _motionPaths[_indexOfgoodsInPathList[t_goodsIndex]]._pathEndPos))
            return true;
        return false;
    }
    protected bool IsTheGoodsGoToTargetPos(Vector3 t_goodsPos, Vector3 t_targetPos)
    {
        if (_moveDelta > GlobalMath.CalculateDistanceSquareXZ(t_goodsPos, t_targetPos))
            return true;
        return false;
    }

    protected bool IsTheLastEquipmentInPath(Stru_MotionInfo t_motion)
    {
        // For example, with 5 models only index 4 is last.
        return t_motion._motionPath._PathModels.Count - 1 == t_motion._indexInMotionPath;
    }

    /// <summary>
    /// 移除当前货物，并让它运送到设备上
    /// </summary>
    protected virtual void CompleteTheHandoverOfGoods(int t_goodsIndex)
    {
        // Both parallel lists are removed at the same index so they stay aligned.
        _goodsList.RemoveAt(t_goodsIndex);                                       //移除自己
        _indexOfgoodsInPathList.RemoveAt(t_goodsIndex);                          //移除自己货物的路径下标
    }
}
