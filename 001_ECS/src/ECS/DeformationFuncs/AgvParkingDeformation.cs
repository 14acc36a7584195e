/*
 * Keeps a parking spot's goods, the parked AGVs, in step with its settings. It reuses the
 * inherited layout but treats the retention value as a plain count of goods, not a percentage of
 * the grid cells. Both setters grow the children of _goodsRoot from a template, either the first
 * child or a fresh pool object when there is none, and shrink them by handing the last children
 * back to the pool. They then lay the children out with UpdateTheGoodsPos, raised by half a layer.
 * After growing, the goods root is registered with the owner's ModelEvent.
 */
using UnityEngine;
using UniRx;

namespace ECS.DeformationFuncs
{
    /// <summary>
    /// Agv车架的Def类脚本
    /// </summary>
    public class AgvParkingDeformation : SimpleGroundStackingDeformation
    {
        //货物格子变更
        public override void Call_SetTheGridTable(Vector3Int t_table)
        {
            if (t_table.x == _gridTable.x && t_table.y == _gridTable.y && t_table.z == _gridTable.z)
                return;

            // The retention value itself is the target count. With 5 and a 3×2×1 grid, five goods
            // are kept and the sixth cell stays empty, because the layout loop stops at the last
            // child.
            int tempMaxCount = _goodsRetentionRate;
            if (tempMaxCount != _goodsRoot.childCount)
            {
                if (tempMaxCount > _goodsRoot.childCount)
                {
                    Transform temp_t;
                    // With no child to copy, a pool object is fetched and scaled, per axis, to
                    // goods size over default size (150 over 100 gives 1.5). Otherwise the first
                    // child serves as the source.
                    if (_goodsRoot.childCount == 0)
                    {
                        temp_t = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(_goodsName, _goodsRoot);
                        Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(true, temp_t);
                        temp_t.localRotation = Quaternion.identity;
                        temp_t.localScale = new Vector3(_goodsSize.x * 1.0f / goodsDefaultSize.x,
                            _goodsSize.y * 1.0f / goodsDefaultSize.y, _goodsSize.z * 1.0f / goodsDefaultSize.z);
                    }
                    else
                    {
                        temp_t = _goodsRoot.GetChild(0);
                    }

                    // This is read after the template is fetched with _goodsRoot as its parent, so
                    // the template counts toward the target.
                    int tempAddCount = tempMaxCount - _goodsRoot.childCount;
                    for (int i = 0; i < tempAddCount; i++)
                    {
                        Transform n_t = Singleton<PoolsManager>.Instance.GetObjByInstantiate(_goodsName, temp_t, _goodsRoot);
                        Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(true, n_t);
                    }
                    // a click on a parked AGV (its collider on for the AGVs' avoidance) is one on the parking
                    _selfTransC.Owner.ModelTrans.GetComponent<ModelEvent>().Call_AddTheNewChildObj(_goodsRoot.gameObject);
                }
                else
                {
                    // Walks from the last child down, so each lower index is still valid while
                    // children are returned. Scale goes back to one before the object returns to
                    // the pool.
                    for (int i = _goodsRoot.childCount - 1; i >= tempMaxCount; i--)
                    {
                        Transform tempChild = _goodsRoot.GetChild(i);
                        tempChild.localScale = Vector3.one;
                        Singleton<PoolsManager>.Instance.PushObj(_goodsName, tempChild);
                    }
                }
            }

            //计算货物的位置
            _gridTable = t_table;
            // The third argument is half a layer. Layers step by size.y × 0.01, so a height of 200
            // gives steps of 2 and a start height of 1.
            _selfTransC.Size.Value = UpdateTheGoodsPos(t_table, _goodsSize, _goodsSize.y * 0.005f);
        }

        //货物数量变更
        public override void Call_SetTheGoodsRetentionRate(int t_goodsRetentionRate)
        {
            if (_goodsRetentionRate == t_goodsRetentionRate)
                return;

            _goodsRetentionRate = t_goodsRetentionRate;
            int tempMaxCount = _goodsRetentionRate;
            if (tempMaxCount != _goodsRoot.childCount)
            {
                if (tempMaxCount < _goodsRoot.childCount)
                {
                    for (int i = _goodsRoot.childCount - 1; i >= tempMaxCount; i--)
                    {
                        Transform tempChild = _goodsRoot.GetChild(i);
                        tempChild.localScale = Vector3.one;
                        Singleton<PoolsManager>.Instance.PushObj(_goodsName, tempChild);
                    }
                }
                else
                {
                    Transform temp_t;
                    if (_goodsRoot.childCount == 0)
                    {
                        Vector3 temp_Star = new Vector3(_goodsSize.x * 1.0f / goodsDefaultSize.x,
                            _goodsSize.y * 1.0f / goodsDefaultSize.y, _goodsSize.z * 1.0f / goodsDefaultSize.z);
                        temp_t = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(_goodsName, _goodsRoot);
                        Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(true, temp_t);
                        temp_t.localRotation = Quaternion.identity;
                        temp_t.localScale = temp_Star;
                    }
                    else
                    {
                        temp_t = _goodsRoot.GetChild(0);
                    }

                    int tempAddCount = tempMaxCount - _goodsRoot.childCount;
                    for (int i = 0; i < tempAddCount; i++)
                    {
                        Transform n_t = Singleton<PoolsManager>.Instance.GetObjByInstantiate(_goodsName, temp_t, _goodsRoot);
                        Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(true, n_t);
                    }
                    // a click on a parked AGV (its collider on for the AGVs' avoidance) is one on the parking
                    _selfTransC.Owner.ModelTrans.GetComponent<ModelEvent>().Call_AddTheNewChildObj(_goodsRoot.gameObject);
                }
            }
            // Only positions change here. The footprint UpdateTheGoodsPos returns depends only on
            // the grid and the goods size, neither of which changed, so Size is not rewritten.
            UpdateTheGoodsPos(_gridTable, _goodsSize, _goodsSize.y * 0.005f);
        }
    }
}
