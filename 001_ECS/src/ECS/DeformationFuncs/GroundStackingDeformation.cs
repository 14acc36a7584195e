/*
 * Builds and updates a stacked block of goods objects for a ground stacking machine, from the
 * settings held in its GroundStacking_DefComponent. OnEnterTheFuncs copies those settings and
 * looks up the goods' default size in the Models and TransformComponent CSV tables. Each Call_Set
 * method then changes one setting, adds or returns pooled goods under the GoodsRoot child, and
 * calls UpdateTheGoodsPos. That method places the children in an x-by-y grid stacked z layers high
 * and returns the footprint that is written to the transform's Size. Goods turned by an odd
 * quarter turn swap their x and z sizes in that layout.
 */
using UnityEngine;
using System;
using System.Data;

namespace ECS.DeformationFuncs
{
    /// <summary>
    /// 地面堆叠机器的类脚本
    /// </summary>
    public class GroundStackingDeformation : AreaBoxDeformation
    {
        /// <summary>
        /// This is the source of the initial settings, and of the spacing read on each layout.
        /// </summary>
        private GroundStacking_DefComponent _groundStackingC;
        //货物的父级对象
        private Transform _goodsRoot;
        //货物名称
        private string _goodsName;
        //货物尺寸
        private Vector3Int _goodsSize;
        /// <summary>
        /// Size from the CSV tables for the current goods name. Goods are scaled by _goodsSize
        /// divided by this, per axis.
        /// </summary>
        private Vector3Int goodsDefaultSize;
        //货物格子数量
        private Vector3Int _gridTable;
        //物体角度
        private int _goodsDir;
        //货物占比
        private int _goodsRetentionRate;
        /// <summary>
        /// Both tables are loaded on entry and used only by GetTheGoodsDefaultSize. Models maps a
        /// name to an ID, and TransformComponent maps that ID to sizes.
        /// </summary>
        private DataTable _transDatas;
        private DataTable _modelData;

        /// <summary>
        /// Holds the size row of the last lookup, or null when that lookup failed.
        /// </summary>
        protected DataRow row;

        public override bool OnEnterTheFuncs(TransformComponent t_transC)
        {
            base.OnEnterTheFuncs(t_transC);
            _modelData = Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.Models);
            _transDatas = Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.TransformComponent);

            _groundStackingC = Singleton<Coordinator>.Instance
                .GetComponent<GroundStacking_DefComponent>(_selfTransC.Owner);
            // Returns false before any settings are read when the owner has no
            // GroundStacking_DefComponent. By then the base setup and table loading have already
            // run.
            if (_groundStackingC == null)
                return false;

            _goodsSize = _groundStackingC.goodsSize.Value;
            _gridTable = _groundStackingC.gridTable.Value;
            _goodsDir = _groundStackingC.goodsDir.Value;
            _goodsRetentionRate = _groundStackingC.goodsRetentionRate.Value;
            _goodsName = _groundStackingC.goodsName.Value;
            goodsDefaultSize = GetTheGoodsDefaultSize(_goodsName);

            CheckAndInitThisFuncs();
            return true;
        }

        protected override void InitThisFuncs()
        {
            base.InitThisFuncs();
            // Looked up by name on the owner's model; every setter below works on this transform's
            // children, in child order.
            _goodsRoot = _selfTransC.Owner.ModelTrans.Find("GoodsRoot");
        }
        /// <summary>
        /// 重置为默认
        /// </summary>
        public override void OnResetTheDeformationToDefault()
        {
            _groundStackingC.OnResetTheDeformationToDefault();
        }

        /// <summary>
        /// 设置货架的物品
        /// </summary>
        public void Call_SetTheGoodsName(string t_goodsName)
        {
            if (t_goodsName == _goodsName)
                return;

            // Each pass adds an object of the new name and returns child 0 to the pool, after
            // copying that child's world position and rotation onto the new object.
            for (int i = 0; i < _goodsRoot.childCount; i++)
            {
               Transform temp_goods = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_goodsName, _goodsRoot);
                // The replacements get their colliders switched off, unlike goods added by the
                // count setters.
                Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(false, temp_goods);
                Transform temp_Parent = _goodsRoot.GetChild(0);
                temp_goods.position = temp_Parent.position;
                temp_goods.rotation = temp_Parent.rotation;
                // Both scales go to one, because the new goods are shown at their own default
                // size, which becomes _goodsSize below.
                temp_Parent.localScale = Vector3.one;
                temp_goods.localScale = Vector3.one;
                Singleton<PoolsManager>.Instance.PushObj(temp_Parent);
            }

            _goodsName = t_goodsName;
            goodsDefaultSize = GetTheGoodsDefaultSize(t_goodsName);
            // Any custom size is dropped in favour of the new goods' default size.
            _goodsSize = goodsDefaultSize;
            // An odd quarter turn counts as rotated for the layout, so x and z of the
            // footprint are swapped.
            _selfTransC.Size.Value = UpdateTheGoodsPos(_gridTable, goodsDefaultSize, Mathf.Abs(_goodsDir % 180) == 90);
        }

        /// <summary>
        /// 设置货物的方向
        /// </summary>
        public void Call_SetTheGoodsDir(int t_goodsDir)
        {
            if (t_goodsDir == _goodsDir)
                return;

            // Children are turned by the difference about the root's up axis, so going from 90 to
            // 180 turns each by 90, not 180.
            int tempRot = t_goodsDir - _goodsDir;
            _goodsDir = t_goodsDir;

            for (int i = 0; i < _goodsRoot.childCount; i++)
            {
                _goodsRoot.GetChild(i).Rotate(_goodsRoot.up, tempRot);
            }
            // Mathf.Abs(_goodsDir % 180) == 90 holds for 90, 270 and -90, but not for 0, 180 or
            // 45, so only those angles swap x and z in the layout.
            _selfTransC.Size.Value = UpdateTheGoodsPos(_gridTable, _goodsSize, Mathf.Abs(_goodsDir % 180) == 90);
        }

        public void Call_SetTheGridTable(Vector3Int t_table)
        {
            if (t_table.x == _gridTable.x && t_table.y == _gridTable.y && t_table.z == _gridTable.z)
                return;

            // The target count is the retention percentage of all cells, rounded down: 4×3×2 = 24
            // cells at 30 gives 7.2, so 7 goods.
            int tempMaxCount = Mathf.FloorToInt(t_table.x * t_table.y * t_table.z * _goodsRetentionRate * 0.01f);
            if (tempMaxCount != _goodsRoot.childCount)
            {
                if (tempMaxCount > _goodsRoot.childCount)
                {
                    Transform temp_t;
                    if (_goodsRoot.childCount == 0)
                    {
                        // With nothing to clone, a pool object is fetched, scaled to goods size
                        // over default size, and turned by _goodsDir about its own up axis. Goods
                        // instantiated from it start from that scale and turn.
                        temp_t = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(_goodsName, _goodsRoot);
                        Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(true, temp_t);
                        temp_t.localRotation = Quaternion.identity;
                        temp_t.localScale = new Vector3(_goodsSize.x * 1.0f / goodsDefaultSize.x,
                            _goodsSize.y * 1.0f / goodsDefaultSize.y, _goodsSize.z * 1.0f / goodsDefaultSize.z);
                        temp_t.Rotate(Vector3.up, _goodsDir, Space.Self);
                    }
                    else
                    {
                        temp_t = _goodsRoot.GetChild(0);
                    }

                    // This is counted after the template has been fetched under _goodsRoot, so the
                    // template is one of the target goods.
                    int tempAddCount = tempMaxCount - _goodsRoot.childCount;
                    for (int i = 0; i < tempAddCount; i++)
                    {
                        Transform n_t = Singleton<PoolsManager>.Instance.GetObjByInstantiate(_goodsName, temp_t, _goodsRoot);
                        Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(true, n_t);
                    }
                }
                else
                {
                    // Goes from the last child first, so earlier indices stay valid while children
                    // are returned. Each is reset to scale one for its next use.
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
            _selfTransC.Size.Value = UpdateTheGoodsPos(t_table, _goodsSize, Mathf.Abs(_goodsDir % 180) == 90);
        }

        /// <summary>
        /// 设置货物的尺寸
        /// </summary>
        public void Call_SetTheGoodsSize(Vector3Int t_goodsSize)
        {
            if (t_goodsSize.x == _goodsSize.x && t_goodsSize.y == _goodsSize.y && t_goodsSize.z == _goodsSize.z)
                return;

            // Per-axis ratio to the default size: a new size of 150 × 100 × 50 over a default of
            // 100 gives a scale of 1.5 × 1 × 0.5.
            Vector3 temp_Star = new Vector3(t_goodsSize.x * 1.0f / goodsDefaultSize.x, t_goodsSize.y * 1.0f / goodsDefaultSize.y,
                t_goodsSize.z * 1.0f / goodsDefaultSize.z);

            int tempMaxCount = _goodsRoot.childCount;      
            for ( int i=0; i < tempMaxCount; i++)
            {
                _goodsRoot.GetChild(i).localScale = temp_Star;
            }

            _goodsSize = t_goodsSize;
            _selfTransC.Size.Value = UpdateTheGoodsPos(_gridTable, t_goodsSize, Mathf.Abs(_goodsDir % 180) == 90);
        }

        //新的数量<现在的数量 ，则对物体进行回收
        //物体会继承上一个物体的旋转角度
        //重新计算尺寸更新货物的位置
        /// <summary>
        /// 设置货物占比
        /// </summary>
        public void Call_SetTheGoodsRetentionRate(int t_goodsRetentionRate)
        {
            if (_goodsRetentionRate == t_goodsRetentionRate)
                return;

            _goodsRetentionRate = t_goodsRetentionRate;
            // Same rounded-down count as the grid setter, taken over the stored grid.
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
                        temp_t.Rotate(Vector3.up, _goodsDir, Space.Self);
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
            UpdateTheGoodsPos(_gridTable, _goodsSize, Mathf.Abs(_goodsDir % 180) == 90);
        }

        //物体在X、Y、Z轴方向总共会占用多少距离
        //一开始的偏移量   其他的可以根据尺寸慢慢增加
        //换行了，参考位置刷新
        //添加了 对应游戏物体的高度
        /// <summary>
        /// 物体表格参数 x 横向，y 排，z 堆叠
        /// </summary>
        /// <param name="t_goodsSize">尺寸的原始大小    因为Y  与 Z互换了  为了方便计算</param>
        /// <param name="t_isRotate">是否旋转</param>
        /// <returns>货物占用的总尺寸</returns>
        private Vector3Int UpdateTheGoodsPos(Vector3Int t_gridTabal, Vector3Int t_goodsSize, bool t_isRotate)
        {
            // tempChildCount serves first as the swap temporary and later as the child index.
            // t_goodsSize is a struct copy, so the swap does not reach the caller's value.
            int tempChildCount = 0;
            if (t_isRotate)
            {
                tempChildCount = t_goodsSize.x;
                t_goodsSize.x = t_goodsSize.z;
                t_goodsSize.z = tempChildCount;
            }

            Vector3Int tempGoodsCount = Vector3Int.zero;
            // The footprint is in size units. In x and z each cell takes the goods size plus the
            // spacing, and layers add only height, so 3 across of size 100 with spacing 20 span
            // 360.
            tempGoodsCount.x = (t_goodsSize.x + _groundStackingC._goodsInterval.Value) * t_gridTabal.x;
            tempGoodsCount.y = t_goodsSize.y * t_gridTabal.z;
            tempGoodsCount.z = (t_goodsSize.z + _groundStackingC._goodsInterval.Value) * t_gridTabal.y;

            // Starts half the distance between the first and last centres back from the origin, in
            // units of 0.01. For that row, -(360 - 120) × 0.005 = -1.2, and steps of 1.2 put the
            // centres at -1.2, 0 and 1.2.
            Vector3 tempStarPos = new Vector3(
                -(tempGoodsCount.x - t_goodsSize.x - _groundStackingC._goodsInterval.Value) * 0.005f,
                0,
                -(tempGoodsCount.z - t_goodsSize.z - _groundStackingC._goodsInterval.Value) * 0.005f
                );

            // tempOffset_y steps the rows along z, and tempOffset_x steps the cells along x.
            float tempOffset_y = (t_goodsSize.z + _groundStackingC._goodsInterval.Value) * 0.01f;
            float tempOffset_x = (t_goodsSize.x + _groundStackingC._goodsInterval.Value) * 0.01f;
            Vector3 tempStarRefernPos = tempStarPos;
            Vector3 tempStarRefernPos_One = tempStarPos;
            for (int h = 0; h < t_gridTabal.z; h++)
            {
                tempStarRefernPos = tempStarRefernPos_One;
                for (int i = 0; i < t_gridTabal.y; i++)
                {
                    for (int j = 0; j < t_gridTabal.x; j++)
                    {
                        // Children fill x first, then row by row, then layer by layer. The layout
                        // stops at the first index with no child, so a partly filled grid leaves
                        // its last cells empty.
                        tempChildCount = j + i * t_gridTabal.x + h * t_gridTabal.x * t_gridTabal.y;
                        if (tempChildCount == _goodsRoot.childCount)
                            return tempGoodsCount;

                        _goodsRoot.GetChild(tempChildCount).localPosition = tempStarRefernPos;
                        tempStarRefernPos.x += tempOffset_x;
                    }
                    tempStarRefernPos.z += tempOffset_y;
                    tempStarRefernPos.x = tempStarRefernPos_One.x;
                }
                // Each layer starts again from the same x and z and rises by one goods height ×
                // 0.01.
                tempStarRefernPos_One.y += t_goodsSize.y * 0.01f;
            }
            return tempGoodsCount;
        }

        /// <summary>
        /// 根据物品名获取物品的默认尺寸
        /// </summary>
        /// <param name="t_goodsName">物品名称</param>
        private Vector3Int GetTheGoodsDefaultSize(string t_goodsName)
        {
            // Single quotes in the name are doubled so the DataTable filter stays one string
            // literal. A null name searches for an empty one.
            DataRow[] tempRots = _modelData.Select("NAME = '" + (t_goodsName ?? string.Empty).Replace("'", "''") + "'");
            if (tempRots == null || tempRots.Length == 0)
            {
                SepLog.Log(LogCategory.Error, "未找到货物数据！");
                // A missing name logs an error and gives size one on every axis, so the scale
                // divisions never divide by zero.
                return Vector3Int.one;
            }

            var tempID = tempRots[0]["ID"].ToString();

            // Rows.Find looks up by the table's primary key, using the ID from the first Models
            // match.
            row = _transDatas.Rows.Find(tempID);
            if (row == null)
            {
                SepLog.Log(LogCategory.Error, "未找到货物尺寸数据！");
                return Vector3Int.one;
            }

            Vector3Int tempSize = Vector3Int.one;
            int tempV3Int = 0;
            // A cell that does not parse leaves 0 on that axis, since TryParse sets its out value
            // to 0 on failure.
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
