/*
 * Keeps a simple ground stack's grid table, goods name and goods retention rate as UniRx reactive
 * properties, and forwards each change to the owner's SimpleGroundStackingDeformation.
 * OnInitialize wires one subscription per property. Each subscription sets GlobalData.isChanged,
 * then calls the matching setter if a deformation is registered for the owner. OnEnable restores
 * the defaults, Call_SetTheUIParameter applies UI offsets, and GetTheGoodsDefaultSize reads a
 * goods size from the Models and TransformComponent CSV tables.
 */
using ECS.DeformationFuncs;
using System;
using System.Data;
using UniRx;
using UnityEngine;

namespace ECS
{
    /// <summary>
    /// 简易地堆的变形数据
    /// </summary>
    public class SimpleGroundStacking_DefComponent : BaseComponent
    {
        public override void OnInitialize(Entity t_entity)
        {
            base.OnInitialize(t_entity);
            // ReactiveProperty emits its current value on subscribe, so each handler also runs
            // once here with the initial value. The null-conditional call skips the push when no
            // deformation function is registered, but the change flag is still set.
            gridTable.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<SimpleGroundStackingDeformation>(Owner)?.
                    Call_SetTheGridTable(value);
            });

            goodsName.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<SimpleGroundStackingDeformation>(Owner)?.
                    Call_SetTheGoodsName(value);
            });

            goodsRetentionRate.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<SimpleGroundStackingDeformation>(Owner)?.
                    Call_SetTheGoodsRetentionRate(value);
            });
        }

        public override void OnEnable(Entity t_entity)
        {
            base.OnEnable(t_entity);
            OnResetTheDeformationToDefault();
        }

        /// <summary>
        /// 将变形参数尽可能 归到模型初始状态
        /// </summary>
        public void OnResetTheDeformationToDefault()
        {
            // Every model returns to a 1×1×1 grid. Only model table ID "83" gets retention rate 1
            // and its own goods name; all others get rate 0 and the field's initial name.
            // Assigning a value equal to the current one raises no notification.
            gridTable.Value = Vector3Int.one;
            //非货物传输物体的截取率归0
            if (Owner.ModelTableID == "83")//叉车式货物传输
            {
                goodsRetentionRate.Value = 1;
                goodsName.Value = "叉式agv";
            }
            else
            {
                goodsRetentionRate.Value = 0;
                goodsName.Value = "塑料托盘-料箱垛";
            }
        }

        /// <summary>
        /// t_value is an offset: t_OffsetDir true adds it and false subtracts it. For goodsName,
        /// t_value instead holds two names separated by a comma, and the flag picks the second name
        /// (true) or the first (false). Unknown parameter names are ignored.
        /// </summary>
        public void Call_SetTheUIParameter(string t_ParameterName, string t_value, bool t_OffsetDir)
        {
            switch (t_ParameterName)
            {
                case "gridTable":
                    Vector3Int offsetGrid = GlobalMath.TransformStringToVec3Int(t_value);
                    gridTable.Value = t_OffsetDir
                        ? gridTable.Value + offsetGrid
                        : gridTable.Value - offsetGrid;
                    break;

                case "goodsName":
                    string[] goodsInfo = t_value.Split(",");
                    goodsName.Value = t_OffsetDir ? goodsInfo[1] : goodsInfo[0];
                    break;

                case "goodsRetentionRate":
                    int goodsOffset = 0;
                    // A failed parse leaves the offset at 0, so the rate stays as it is.
                    int.TryParse(t_value, out goodsOffset);
                    goodsRetentionRate.Value = t_OffsetDir
                        ? goodsRetentionRate.Value + goodsOffset
                        : goodsRetentionRate.Value - goodsOffset;
                    break;
            }
        }

        #region 数据

        /// <summary>
        /// 货物名称
        /// </summary>
        public ReactiveProperty<string> goodsName = new ReactiveProperty<string>("塑料托盘-料箱垛");
        /// <summary>
        /// 货物保留率
        /// </summary>
        public ReactiveProperty<int> goodsRetentionRate = new ReactiveProperty<int>(0);
        /// <summary>
        /// 网格表
        /// </summary>
        public ReactiveProperty<Vector3Int> gridTable = new ReactiveProperty<Vector3Int>(Vector3Int.one);

        #endregion

        #region 接口

        /// <summary>
        /// 获取货物的默认尺寸
        /// </summary>
        public Vector3Int GetTheGoodsDefaultSize(string t_goodsName)
        {
            // Single quotes are doubled so the name stays a valid string literal in the DataTable
            // filter expression. Only the first matching row is used.
            DataRow[] goodsRows = CsvReader.Instance.ReadCsvFile(CsvReader.TableType.Models).Select("NAME = '" + t_goodsName?.Replace("'", "''") + "'");

            if (goodsRows == null || goodsRows.Length == 0)
            {
                SepLog.Log(LogCategory.Error, "未找到货物尺寸数据！");
                return Vector3Int.one;
            }

            string goodsID = goodsRows[0]["ID"].ToString();
            // Rows.Find searches by primary key, so the TransformComponent table needs a primary
            // key holding the model IDs.
            DataRow goodsSizeRow = CsvReader.Instance.ReadCsvFile(CsvReader.TableType.TransformComponent).Rows.Find(goodsID);

            if (goodsSizeRow == null)
            {
                SepLog.Log(LogCategory.Error, "未找到货物尺寸数据！");
                return Vector3Int.one;
            }

            Vector3Int newGoodsSize = Vector3Int.one;
            int size = 0;
            // int.TryParse writes 0 on failure, so an empty or non-numeric cell gives 0 on that
            // axis. A missing row above gives (1,1,1) instead.
            int.TryParse(goodsSizeRow["SizeX"].ToString(), out size);
            newGoodsSize.x = size;
            int.TryParse(goodsSizeRow["SizeY"].ToString(), out size);
            newGoodsSize.y = size;
            int.TryParse(goodsSizeRow["SizeZ"].ToString(), out size);
            newGoodsSize.z = size;
            return newGoodsSize;
        }
        #endregion
    }
}
