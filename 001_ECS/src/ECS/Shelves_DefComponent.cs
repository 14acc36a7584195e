/*
 * Holds the editable settings of a shelf model as reactive properties and forwards each change to
 * the owner's ShelvesDeformation. OnInitialize applies the preset for the owner's model table ID
 * before subscribing, and UniRx replays current values on subscription, so every preset reaches
 * the deformation once at setup. Integer settings are scaled by 0.01 on the way to the model. A
 * later change of goods name also replaces goodsSize with the size read from the CSV tables.
 * Call_SetTheUIParameter maps UI edits onto the properties, and TakeFirstFreeSlot hands out grid
 * slots from a caller's set.
 */
using UnityEngine;
using UniRx;
using System;
using System.Data;

namespace ECS
{
    public class Shelves_DefComponent : BaseComponent
    {
        public ReactiveProperty<string> goodsName = new ReactiveProperty<string>("塑料托盘-料箱垛");
        public ReactiveProperty<int> goodsRetentionRate = new ReactiveProperty<int>(0);
        public ReactiveProperty<Vector3Int> gridSize = new ReactiveProperty<Vector3Int>(new Vector3Int(250, 120, 190));
        public ReactiveProperty<Vector3Int> goodsSize = new ReactiveProperty<Vector3Int>(new Vector3Int(100, 135, 120));
        public ReactiveProperty<Vector2Int> gridTable = new ReactiveProperty<Vector2Int>(Vector2Int.one);
        public ReactiveProperty<int> shelvesLegsHeight = new ReactiveProperty<int>(75);
        public ReactiveProperty<int> _shelvesInterval = new ReactiveProperty<int>(170);

        public struct ShelvesGridInfo
        {
            public int _shelvesIndex;
            public int _girdRow;
            public int _girdCol;

            public int _positionIndex;
        }

        /// <summary>
        /// Adds to taken the first slot not in it, in row, column, seat, side order, and returns
        /// it; null when every slot of the grid is taken.
        /// </summary>
        public static Tuple<int, int, int, int> TakeFirstFreeSlot(System.Collections.Generic.HashSet<Tuple<int, int, int, int>> taken, Vector2Int table)
        {
            // table.y is the row count and table.x the column count. Row varies slowest and side
            // fastest, so a 1×1 table yields (0,0,0,0), (0,0,0,1), (0,0,1,0) and (0,0,1,1), then
            // null.
            for (int r = 0; r < table.y; r++)
            for (int c = 0; c < table.x; c++)
            for (int p = 0; p < 2; p++)
            for (int s = 0; s < 2; s++)
            {
                var slot = new Tuple<int, int, int, int>(r, c, p, s);
                // HashSet.Add returns false for a slot already present, so testing and claiming
                // happen in one step.
                if (taken.Add(slot)) return slot;
            }
            return null;
        }

        public override void OnInitialize(Entity entity)
        {
            base.OnInitialize(entity);
            // The presets are written before the handlers below are subscribed, so those handlers
            // do not run yet. Each then runs once with the preset value when subscribed.
            OnResetTheDeformationToDefault();

            gridSize.Subscribe((value) =>
            {
                GlobalData.isChanged = true;
                var _deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<global::ECS.DeformationFuncs.ShelvesDeformation>(Owner);
                // Each axis is scaled by 0.01, so the default (250,120,190) is passed as
                // (2.5,1.2,1.9).
                var gridSizeValue = new Vector3(value.x * 0.01f, value.y * 0.01f, value.z * 0.01f);
                _deformation?.Call_SetGridSizeOfShelves(gridSizeValue);
            });
            gridTable.Subscribe((value) =>
            {
                Debug.Log($"{ Owner.modelName} + {value}");
                GlobalData.isChanged = true;
                var _deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<global::ECS.DeformationFuncs.ShelvesDeformation>(Owner);
                _deformation?.Call_SetGridTableXOfShelves(value.x);
               _deformation?.Call_SetGridTableYOfShelves(value.y);
            });
            shelvesLegsHeight.Subscribe((value) =>
            {
                GlobalData.isChanged = true;
                var _deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<global::ECS.DeformationFuncs.ShelvesDeformation>(Owner);
                _deformation?.Call_SetTheShelvesLegs(value * .01f);
            });
            _shelvesInterval.Subscribe((value) =>
            {
                GlobalData.isChanged = true;
                var _deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<global::ECS.DeformationFuncs.ShelvesDeformation>(Owner);
                // Scaled by 0.01 like the leg height, so 170 is passed as 1.7.
                _deformation?.Call_SetTheShelvesInterval(value * 0.01f);
            });
            goodsName.Subscribe((value) =>
            {
                GlobalData.isChanged = true;
                var _deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<global::ECS.DeformationFuncs.ShelvesDeformation>(Owner);
                _deformation?.Call_SetTheShelvesGoodsName(value);
            });
            // Skip(1) drops the replay on subscription, so the preset goodsSize survives setup.
            // Each later name change overwrites goodsSize with the CSV size, which in turn runs
            // the goodsSize handler.
            goodsName.Skip(1).Subscribe((value) =>
            {
                goodsSize.Value = GetTheGoodsDefaultSize(value);
            });
            goodsSize.Subscribe((value) =>
            {
                GlobalData.isChanged = true;
                var _deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<global::ECS.DeformationFuncs.ShelvesDeformation>(Owner);
                _deformation?.Call_SetGoodsSizeOfShelves(goodsSize.Value);
            });
            goodsRetentionRate.Subscribe((value) =>
            {
                GlobalData.isChanged = true;
                var _deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<global::ECS.DeformationFuncs.ShelvesDeformation>(Owner);             
                // The rate itself is not passed; the deformation is only asked to update its goods
                // count.
                _deformation?.Call_UpdateTheNumOfGoods();
            });
        }

        /// <summary>
        /// 重置变形配置参数
        /// </summary>
        public void OnResetTheDeformationToDefault()
        {
            // The retention rate and table are reset for every model ID. Once the subscriptions
            // exist, each value that changes reruns its handler.
            goodsRetentionRate.Value = 0;
            gridTable.Value = Vector2Int.one;
            // Only table IDs 35 and 67 have presets. For any other ID, leg height, goods, grid
            // size and interval keep their current values.
            switch (Owner.ModelTableID)
            {
                //料箱垛
                case "35":
                    shelvesLegsHeight.Value = 75;
                    goodsName.Value = "塑料托盘-料箱垛";
                    goodsSize.Value = new Vector3Int(100, 135, 120);
                    gridSize.Value = new Vector3Int(250, 120, 190);
                    _shelvesInterval.Value = 170;
                    break;
                //料箱
                case "67":
                    shelvesLegsHeight.Value = 80;
                    goodsName.Value = "料箱";
                    goodsSize.Value = new Vector3Int(40, 30, 60);
                    gridSize.Value = new Vector3Int(100, 60, 100);
                    _shelvesInterval.Value = 120;
                    break;
            }
        }

        public void Call_SetTheUIParameter(string t_ParameterName, string t_value, bool t_OffsetDir)
        {
            // t_OffsetDir true adds the parsed delta and false subtracts it. Unknown names are
            // ignored, and a failed int parse leaves 0, which changes nothing.
            switch (t_ParameterName)
            {
                case "gridSize":
                    {
                        var _value = GlobalMath.TransformStringToVec3Int(t_value);
                        this.gridSize.Value = t_OffsetDir ? this.gridSize.Value + _value : this.gridSize.Value - _value;
                        break;
                    }
                case "gridTable":
                    {
                        // gridTable is two-dimensional here, so the delta is parsed as a
                        // Vector2Int.
                        var _value = GlobalMath.TransformStringToVec2Int(t_value);
                        this.gridTable.Value = t_OffsetDir ? this.gridTable.Value + _value : this.gridTable.Value - _value;
                        break;
                    }
                case "shelvesLegsHeight":
                    {
                        int.TryParse(t_value, out var _value);
                        this.shelvesLegsHeight.Value = t_OffsetDir ? this.shelvesLegsHeight.Value + _value : this.shelvesLegsHeight.Value - _value;
                        break;
                    }
                case "_shelvesInterval":
                    {
                        int.TryParse(t_value, out var _value);
                        _shelvesInterval.Value = t_OffsetDir ? this._shelvesInterval.Value + _value : this._shelvesInterval.Value - _value;
                        break;
                    }
                case "goodsRetentionRate":
                    {
                        int.TryParse(t_value, out var _value);
                        this.goodsRetentionRate.Value = t_OffsetDir ? this.goodsRetentionRate.Value + _value : this.goodsRetentionRate.Value - _value;
                        break;
                    }
                case "goodsName":
                    {
                        // Picks the second comma-separated name when t_OffsetDir is true, else the
                        // first. The change then replaces goodsSize through the Skip(1) handler.
                        var _value = t_value.Split(",");

                        this.goodsName.Value = t_OffsetDir ? _value[1] : _value[0];
                        break;
                    }
                case "goodsSize":
                    {
                        var _value = GlobalMath.TransformStringToVec3Int(t_value);
                        this.goodsSize.Value = t_OffsetDir ? this.goodsSize.Value + _value : this.goodsSize.Value - _value;
                        break;
                    }
            }
        }

        public Vector3Int GetTheGoodsDefaultSize(string t_goodsName)
        {
            // Returns (1,1,1) with an error log when the name has no row in Models or its ID has
            // no row in TransformComponent. A size field that fails to parse becomes 0.
            var suSheDatas = Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.Models);
            // Single quotes are doubled to keep the DataTable filter valid for names that contain
            // them.
            var cnRows = suSheDatas.Select($"NAME = '{t_goodsName?.Replace("'", "''")}'");
            if (cnRows == null || cnRows.Length == 0)
            {
                SepLog.Log(LogCategory.Error, "未找到货物尺寸数据！");
                return Vector3Int.one;
            }
            var curID = cnRows[0]["ID"].ToString();
            var squareRow = Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.TransformComponent).Rows.Find(curID);
            if (squareRow == null)
            {
                SepLog.Log(LogCategory.Error, "未找到货物尺寸数据！");
                return Vector3Int.one;
            }
            Vector3Int goodsSize = Vector3Int.one;
            int.TryParse(squareRow["SizeX"].ToString(), out var t_sizeX);
            goodsSize.x = t_sizeX;
            int.TryParse(squareRow["SizeY"].ToString(), out var t_sizeY);
            goodsSize.y = t_sizeY;
            int.TryParse(squareRow["SizeZ"].ToString(), out var t_sizeZ);
            goodsSize.z = t_sizeZ;
            return goodsSize;
        }
    }
}
