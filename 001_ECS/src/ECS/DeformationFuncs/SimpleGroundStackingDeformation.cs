/*
 * Lays out a block of goods objects for a ground stacking setup that has no goods direction,
 * driven by the SimpleGroundStacking_DefComponent on the owner. Settings are copied on entry, and
 * the default goods size comes from the Models and TransformComponent CSV tables. Each Call_Set
 * method changes one setting, adds or returns pooled goods under GoodsRoot, and then places them
 * with UpdateTheGoodsPos, which also gives the footprint stored in the transform's Size. Spacing
 * is fixed at 20 during initialisation. The grid and retention setters are virtual, so a subclass
 * can change how many goods a grid holds.
 */
using UnityEngine;
using System;
using System.Data;
using UniRx;

namespace ECS.DeformationFuncs
{
    public class SimpleGroundStackingDeformation : AreaBoxDeformation
    {
        /// <summary>
        /// Read for the starting settings; the spacing does not come from it.
        /// </summary>
        protected SimpleGroundStacking_DefComponent _groundStackingC;
        //货物的父级对象
        protected Transform _goodsRoot;
        //货物名称
        protected string _goodsName;
        //货物尺寸
        protected Vector3Int _goodsSize;
        /// <summary>
        /// Default size of the current goods, from the CSV tables. Scales are size over this, per
        /// axis.
        /// </summary>
        protected Vector3Int goodsDefaultSize;
        //货物格子数量
        protected Vector3Int _gridTable;
        //货物占比
        protected int _goodsRetentionRate;
        /// <summary>
        /// Gap between neighbouring cells in size units, added to each cell's x and z extent.
        /// </summary>
        protected int _goodsInterval;
        private DataTable _transDatas;
        private DataTable _modelData;

        /// <summary>
        /// Size row of the last lookup, or null after a failed one.
        /// </summary>
        protected DataRow row;

        public override void OnInitialized()
        {
            base.OnInitialized();
            // The spacing is fixed here rather than read from the component.
            _goodsInterval = 20;
        }

        public override bool OnEnterTheFuncs(TransformComponent t_transC)
        {
            base.OnEnterTheFuncs(t_transC);
            _modelData = Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.Models);
            _transDatas = Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.TransformComponent);

            _groundStackingC = Singleton<Coordinator>.Instance
                .GetComponent<SimpleGroundStacking_DefComponent>(_selfTransC.Owner);
            // Without the component, the method returns false before any settings are copied.
            if (_groundStackingC == null)
                return false;

            _gridTable = _groundStackingC.gridTable.Value;
            _goodsRetentionRate = _groundStackingC.goodsRetentionRate.Value;
            _goodsName = _groundStackingC.goodsName.Value;
            // Goods size starts at the default, so the initial scale ratios are one.
            _goodsSize = goodsDefaultSize = GetTheGoodsDefaultSize(_goodsName);

            CheckAndInitThisFuncs();
            return true;
        }

        protected override void InitThisFuncs()
        {
            base.InitThisFuncs();
            // Every setter works on this child's children, in order.
            _goodsRoot = _selfTransC.Owner.ModelTrans.Find("GoodsRoot");
        }

        //重置为默认设置
        public override void OnResetTheDeformationToDefault()
        {
            _groundStackingC.OnResetTheDeformationToDefault();
        }

        //物品名称变更
        public void Call_SetTheGoodsName(string t_goodsName)
        {
            if (t_goodsName == _goodsName)
                return;

            for (int i = 0; i < _goodsRoot.childCount; i++)
            {
                // Each pass creates one object of the new name under the root and returns child 0,
                // after copying its world position and rotation. The old goods are swapped for new
                // ones in order.
                Transform temp_goods = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_goodsName, _goodsRoot);
                Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(false, temp_goods);
                Transform temp_Parent = _goodsRoot.GetChild(0);
                temp_goods.position = temp_Parent.position;
                temp_goods.rotation = temp_Parent.rotation;
                temp_Parent.localScale = Vector3.one;
                // Both scales reset to one, matching the new default size taken below.
                temp_goods.localScale = Vector3.one;
                Singleton<PoolsManager>.Instance.PushObj(temp_Parent);
            }

            _goodsName = t_goodsName;
            goodsDefaultSize = GetTheGoodsDefaultSize(t_goodsName);
            _goodsSize = goodsDefaultSize;
            // A start height of 0 puts the first layer at the root's own height.
            _selfTransC.Size.Value = UpdateTheGoodsPos(_gridTable, goodsDefaultSize, 0f);
        }

        public virtual void Call_SetTheGridTable(Vector3Int t_table)
        {
            if (t_table.x == _gridTable.x && t_table.y == _gridTable.y && t_table.z == _gridTable.z)
                return;

            // Retention is a percentage of cells, rounded down: a 5×2×1 grid at 75 gives 7.5, so 7
            // goods.
            int tempMaxCount = Mathf.FloorToInt(t_table.x * t_table.y * t_table.z * _goodsRetentionRate * 0.01f);
            if (tempMaxCount != _goodsRoot.childCount)
            {
                if (tempMaxCount > _goodsRoot.childCount)
                {
                    Transform temp_t;
                    if (_goodsRoot.childCount == 0)
                    {
                        // With no child to copy, a pool object is fetched with its collider on and
                        // scaled to goods size over default size.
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

                    // This is read after the template joined the root, so the template counts
                    // toward the target.
                    int tempAddCount = tempMaxCount - _goodsRoot.childCount;
                    for (int i = 0; i < tempAddCount; i++)
                    {
                        Transform n_t = Singleton<PoolsManager>.Instance.GetObjByInstantiate(_goodsName, temp_t, _goodsRoot);
                        Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(true, n_t);
                    }
                }
                else
                {
                    // Removing from the end keeps earlier indices valid, and scale returns to one
                    // before pooling.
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
            _selfTransC.Size.Value = UpdateTheGoodsPos(t_table, _goodsSize, 0f);
        }

        //货物尺寸变更
        //货物堆叠物体的缩放量
        //重新计算货物的位置
        public void Call_SetTheGoodsSize(Vector3Int t_goodsSize)
        {
            if (t_goodsSize.x == _goodsSize.x && t_goodsSize.y == _goodsSize.y && t_goodsSize.z == _goodsSize.z)
                return;

            // A default of 100 and a new size of 50 on an axis give a scale of 0.5 on that axis.
            Vector3 temp_Star = new Vector3(t_goodsSize.x * 1.0f / goodsDefaultSize.x, t_goodsSize.y * 1.0f / goodsDefaultSize.y,
                t_goodsSize.z * 1.0f / goodsDefaultSize.z);

            int tempMaxCount = _goodsRoot.childCount;
            for (int i = 0; i < tempMaxCount; i++)
            {
                _goodsRoot.GetChild(i).localScale = temp_Star;
            }

            _goodsSize = t_goodsSize;
            // Positions follow the new size, since the cell steps are size plus spacing.
            _selfTransC.Size.Value = UpdateTheGoodsPos(_gridTable, t_goodsSize, 0f);
        }

        //货物占比变更
        //新的数量<现在的数量 ，则对物体进行回收
        //物体会继承上一个物体的旋转角度
        //重新计算尺寸更新货物的位置
        public virtual void Call_SetTheGoodsRetentionRate(int t_goodsRetentionRate)
        {
            if (_goodsRetentionRate == t_goodsRetentionRate)
                return;

            _goodsRetentionRate = t_goodsRetentionRate;
            // Same count rule as the grid setter, taken over the stored grid.
            int tempMaxCount = Mathf.FloorToInt(_gridTable.x * _gridTable.y * _gridTable.z * _goodsRetentionRate * 0.01f);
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
                }
            }
            //计算货物的位置
            UpdateTheGoodsPos(_gridTable, _goodsSize, 0f);
        }

        //物体表格参数 x 横向 ,y 排 ,z 最多堆叠
        //物体在X、Y、Z轴方向总共会占用多少距离
        //一开始的偏移量   其他的可以根据尺寸慢慢增加    Y偏移量就是物体下方的固定偏移量
        //换行了，参考位置刷新
        //添加了 对应游戏物体的高度
        protected Vector3Int UpdateTheGoodsPos
            (Vector3Int t_gridTabal, Vector3Int t_goodsSize, float t_startOffsetY)
        {
            // x and z are never swapped here, and t_startOffsetY lifts the bottom layer.
            int tempChildCount = 0;
            Vector3Int tempGoodsCount = Vector3Int.zero;

            // For the footprint, x and z per cell are size plus spacing, and y is layers times
            // height. Two rows of depth 80 with spacing 20 take 200 in z.
            tempGoodsCount.x = (t_goodsSize.x + _goodsInterval) * t_gridTabal.x;
            tempGoodsCount.y = t_goodsSize.y * t_gridTabal.z;
            tempGoodsCount.z = (t_goodsSize.z + _goodsInterval) * t_gridTabal.y;

            // Centres the grid on the root: the first centre sits back by half of the span minus
            // one cell, in 0.01 units. With a z span of 200 and a cell of 100 that is -0.5, so the
            // two rows sit at -0.5 and 0.5.
            Vector3 tempStarPos = new Vector3(
                -(tempGoodsCount.x - t_goodsSize.x - _goodsInterval) * 0.005f,
                t_startOffsetY,
                -(tempGoodsCount.z - t_goodsSize.z - _goodsInterval) * 0.005f
                );

            float tempOffset_y = (t_goodsSize.z + _goodsInterval) * 0.01f;
            float tempOffset_x = (t_goodsSize.x + _goodsInterval) * 0.01f;
            Vector3 tempStarRefernPos = tempStarPos;
            Vector3 tempStarRefernPos_One = tempStarPos;
            for (int h = 0; h < t_gridTabal.z; h++)
            {
                tempStarRefernPos = tempStarRefernPos_One;
                for (int i = 0; i < t_gridTabal.y; i++)
                {
                    for (int j = 0; j < t_gridTabal.x; j++)
                    {
                        // Index order is x within a row, then rows within a layer, then layers.
                        // Stopping at the child count leaves the remaining cells empty.
                        tempChildCount = j + i * t_gridTabal.x + h * t_gridTabal.x * t_gridTabal.y;
                        if (tempChildCount == _goodsRoot.childCount)
                            return tempGoodsCount;

                        _goodsRoot.GetChild(tempChildCount).localPosition = tempStarRefernPos;
                        tempStarRefernPos.x += tempOffset_x;
                    }
                    tempStarRefernPos.z += tempOffset_y;
                    tempStarRefernPos.x = tempStarRefernPos_One.x;
                }
                // The next layer returns to the first row and column and rises by one goods
                // height.
                tempStarRefernPos_One.y += t_goodsSize.y * 0.01f;
            }
            return tempGoodsCount;
        }

        //根据物品名获取物品的默认尺寸
        protected Vector3Int GetTheGoodsDefaultSize(string t_goodsName)
        {
            // Apostrophes are doubled for the filter expression, and null becomes an empty name.
            DataRow[] tempRots = _modelData.Select("NAME = '" + (t_goodsName ?? string.Empty).Replace("'", "''") + "'");
            if (tempRots == null || tempRots.Length == 0)
            {
                SepLog.Log(LogCategory.Error, "未找到货物数据！");
                // With no matching name, an error is logged and one is returned on each axis,
                // which keeps the scale divisions away from zero.
                return Vector3Int.one;
            }

            var tempID = tempRots[0]["ID"].ToString();

            // Primary-key lookup using the ID of the first matching model row.
            row = _transDatas.Rows.Find(tempID);
            if (row == null)
            {
                SepLog.Log(LogCategory.Error, "未找到货物尺寸数据！");
                return Vector3Int.one;
            }

            Vector3Int tempSize = Vector3Int.one;
            int tempV3Int = 0;
            // Cells that do not parse leave 0 on that axis.
            int.TryParse(row["SizeX"].ToString(), out tempV3Int);
            tempSize.x = tempV3Int;

            int.TryParse(row["SizeY"].ToString(), out tempV3Int);
            tempSize.y = tempV3Int;

            int.TryParse(row["SizeZ"].ToString(), out tempV3Int);
            tempSize.z = tempV3Int;

            return tempSize;
        }
    }
}
