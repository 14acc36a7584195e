/*
 * Runs the storage motion of a shelf: incoming goods fill a grid on two sides of the model, and
 * the newest good is passed on to the next equipment of a motion path. Grid sizes are read lazily
 * from the model config, either on entry or when a slot position is first asked for. They are
 * marked stale on exit so the config is read again next time. The slot for the next good comes
 * from the current goods count. Call_IsCanIntoGoods switches running on or off by capacity, and
 * the fixed update either hands a good onward while running or retries a handover that was
 * blocked.
 */
using Unity.Mathematics;
using UnityEngine;

/// <summary>
/// 机械智能货架运动。
/// </summary>
public class ShelvesEquipmentMotion : BaseEquipmentMotion
{
    /// <summary>
    /// 宽X长网格大小
    /// </summary>
    private Vector2Int _gridTable;

    /// <summary>
    /// Spacing, cell size and leg height come from config entries scaled by 0.001 and are valid
    /// only while _isInitializedData is true.
    /// </summary>
    private float _shelvesInterval;
    private Vector3 _gridSize;
    private float _legsHeight;

    private bool _isInitializedData;

    public override void OnInitializedMotion(BaseEquipment t_equipment)
    {
        base.OnInitializedMotion(t_equipment);

        _equipmentHighOffset = Vector3.zero;
    }

    /// <summary>
    /// 每一帧的动效执行
    /// </summary>
    public override void OnFixedUpdateTheMotionAnim()
    {
        // Nothing to hand over when empty. Goods always leave from the end of the list, so the
        // last one added is the first passed on.
        if (_goodsList.Count == 0)
            return;

        if (!_IsRunning)
        {
            // A handover refused earlier is retried each update while stopped; on success running
            // resumes and the last good leaves the list.
            if (_isWaitting
                && _nextEquipmentMotion.Call_IsCanIntoGoods(_bindEquipment, _goodsList[_goodsList.Count - 1]))
            {
                _isWaitting = false;
                _IsRunning = true;

                //TransformGoods
                _nextEquipmentMotion.Call_IntoGoodsToTheEquipment(_bindEquipment,
                    _goodsList[_goodsList.Count - 1]);

                //承运转移
                CompleteTheHandoverOfGoods(_goodsList.Count - 1);
            }

            return;
        }

        // Only the first path where this shelf is not the last equipment is tried. It either hands
        // the last good to that path's next equipment or switches the shelf to waiting, and both
        // branches return.
        for (var i = 0; i < _motionPaths.Count; i++)
        {
            if (!IsTheLastEquipmentInPath(_motionPaths[i]))
            {
                //获取当前的下个动效对象
                _nextEquipmentMotion =
                    _motionPaths[i]._motionPath._PathModels[_motionPaths[i]._indexInMotionPath + 1]
                        ._EquipmentMotion;

                //判断当前动效对象是否可以承载当前物体
                if (_nextEquipmentMotion.Call_IsCanIntoGoods(_bindEquipment, _goodsList[_goodsList.Count - 1]))
                {
                    _nextEquipmentMotion.Call_IntoGoodsToTheEquipment(_bindEquipment,
                        _goodsList[_goodsList.Count - 1]);

                    //承运转移
                    CompleteTheHandoverOfGoods(_goodsList.Count - 1);

                    return;
                }
                else
                {
                    _isWaitting = true;
                    _IsRunning = false;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// 判断当前设备是否可以承载物体
    /// </summary>
    /// <param name="t_equipment"></param>
    /// <param name="t_goods"></param>
    /// <returns></returns>
    public override bool Call_IsCanIntoGoods(BaseEquipment t_equipment, BaseGoods t_goods)
    {
        // Sets running by remaining capacity, which is two grids of x by y, so a 3 by 4 grid holds
        // 24. When full, the fixed update only retries a waiting handover.
        _IsRunning = _goodsList.Count < 2 * _gridTable.x * _gridTable.y;
        return base.Call_IsCanIntoGoods(t_equipment, t_goods);
    }

    /// <summary>
    /// 进入启动动画
    /// </summary>
    protected override void PlayMotion_Enter()
    {
        _IsRunning = true;
        _motionControl.Call_AddEquipmentToActiveList(this);

        _isWaitting = false;

        if (!_isInitializedData)
        {
            InitializedTheEquipmentData();
        }
    }

    /// <summary>
    /// 获取当前产线的销毁位置
    /// </summary>
    /// <param name="t_goodsSize"></param>
    /// <returns></returns>
    protected override Vector3 GetEquipmentEndPos(Vector3 t_goodsSize, Stru_MotionInfo t_motionInfo)
    {
        // This shelf gives no end position here; goods are placed by Call_GetTheCanIntoGoodsPos.
        return Vector3.zero;
    }

    protected override void SetTheMotionDir(ref Stru_MotionInfo t_motion)
    {
    }

    public override void RemoveTheMotionPath(ConveyingMotionPath t_path)
    {
        // Only the first path found from the end with a matching name is removed. When none
        // remain, the shelf exits and discards its goods.
        for (var i = _motionPaths.Count - 1; i > -1; i--)
        {
            if (_motionPaths[i]._motionPath._PathName == t_path._PathName)
            {
                _motionPaths.RemoveAt(i);
                break;
            }
        }

        if (_motionPaths.Count == 0)
            PlayMotion_Exit();
    }

    /// <summary>
    /// 进入结束动画
    /// </summary>
    protected override void PlayMotion_Exit()
    {
        base.PlayMotion_Exit();

        _isInitializedData = false;

        // Each good still held is marked useless through the motion control before the list is
        // cleared.
        for (var i = _goodsList.Count - 1; i > -1; i--)
        {
            _motionControl.Call_SetTheGoodsIsUseless(_goodsList[i]);
        }

        _goodsList.Clear();
    }

    /// <summary>
    /// 获取当前动效可以放置物品的位置
    /// </summary>
    /// <param name="t_motionPath"></param>
    /// <returns></returns>
    public override Vector3 Call_GetTheCanIntoGoodsPos(ConveyingMotionPath t_motionPath)
    {
        if (!_isInitializedData)
        {
            InitializedTheEquipmentData();
        }

        // The slot index is the current count. With _gridTable (3,4), count 5 gives cell (2,1) on
        // the positive right side. Count 14 gives (2,4), which passes the first grid and becomes
        // row 0 on the opposite side.
        var tIndex = _goodsList.Count;
        var tGridPos = new Vector2Int(tIndex % _gridTable.x, tIndex / _gridTable.x);

        var tDir = -1;
        if (tGridPos.y < _gridTable.y)
        {
            tDir = 1;
        }
        else
        {
            tGridPos.y -= _gridTable.y;
        }

        var tSelfTransform = _bindEquipment.selfObj.transform;
        // Columns are centred along forward around the model position, each side is offset by half
        // of interval plus _gridSize.y, and rows rise from leg height by _gridSize.z each. For
        // example, 3 columns of width 0.5 start 0.5 behind centre.
        return tSelfTransform.position - tSelfTransform.forward * (_gridTable.x - 1) * 0.5f * _gridSize.x
               + tSelfTransform.right * (_shelvesInterval + _gridSize.y) * 0.5f * tDir
               + tSelfTransform.up * (_legsHeight + tGridPos.y * _gridSize.z)
               + tSelfTransform.forward * (tGridPos.x * _gridSize.x);
    }

    /// <summary>
    /// 初始化动效对象的数据
    /// </summary>
    private void InitializedTheEquipmentData()
    {
        // Entries 7 to 13 of the model config; lengths are scaled by 0.001 and the two grid counts
        // are used as they are.
        var tConfigs = _bindEquipment.GetTheConfigDataFromTheModel();
        _gridSize = new Vector3(tConfigs[7] * 0.001f,//宽
            tConfigs[8] * 0.001f,//高
            tConfigs[9] * 0.001f);//长

        _gridTable.x = tConfigs[10];//宽网格数量
        _gridTable.y = tConfigs[11];//长网格数量

        _legsHeight = tConfigs[12] * 0.001f;
        _shelvesInterval = tConfigs[13] * 0.001f;

        _isInitializedData = true;
    }
}
