/*
 * Holds the editable settings of an Rgv shelf block as reactive properties and keeps its grid map
 * and 3D deformation in step with them. OnInitialize subscribes to every property. A UniRx
 * ReactiveProperty replays its current value on subscription, so each handler runs once at setup
 * and again on each later change. Handlers set GlobalData.isChanged, then either forward the value
 * to the owner's RgvShelvesDeformation when one is registered, or rebuild gridMap from two named
 * child transforms of the owner's model. Call_SetTheUIParameter turns UI edits into property
 * writes, and the static track rules decide which grid cells are track.
 */
using UnityEngine;
using UniRx;
using System.Collections.Generic;
using ECS.DeformationFuncs;
using System;

namespace ECS
{
    public class RgvShelves_DefComponent : BaseComponent
    {
        public ReactiveProperty<string> goodsName = new ReactiveProperty<string>("塑料托盘-料箱垛");
        public ReactiveProperty<int> goodsRetentionRate = new ReactiveProperty<int>(0);
        public ReactiveProperty<Vector3Int> goodsSize = new ReactiveProperty<Vector3Int>(new Vector3Int(100, 135, 120));
        public ReactiveProperty<Vector3Int> gridTable = new ReactiveProperty<Vector3Int>(new Vector3Int(9, 1, 10));
        public ReactiveProperty<int> shelvesLegsHeight = new ReactiveProperty<int>(55);
        public IntReactiveProperty carMaxSpeed = new IntReactiveProperty(150);
        public IntReactiveProperty liftingSpeed = new IntReactiveProperty(150);
        public IntReactiveProperty carCnt = new IntReactiveProperty(1);
        /// <summary>
        /// OnResetTheDeformationToDefault replaces this instance, and every handler reads the field
        /// at call time, so writes made after a reset go to the new map.
        /// </summary>
        public GridMap gridMap = new GridMap();


        /// <summary>
        /// 存储可起降的坐标
        /// </summary>
        public List<Vector3Int> liftingPoses;
        /// <summary>
        /// 货架数据
        /// [1Block:2goods:3liftable]
        /// </summary>
        public int[,] shelvesData;


        public override void OnInitialize(Entity entity)
        {
            // Allocated before base.OnInitialize with room for 20 entries, so the list starts
            // empty on every initialisation.
            liftingPoses = new List<Vector3Int>(20);
            base.OnInitialize(entity);

            //新建货架数据
            gridTable.Subscribe((value) =>
            {
                GlobalData.isChanged = true;
    
                // Runs at subscription with the default table (9,1,10) and again on each table
                // change. With a registered deformation, the model is resized first and the map is
                // then built from the deformation's goods and vehicle roots. Without one, both
                // roots are looked up by name under the owner's model.
                var _deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<global::ECS.DeformationFuncs.RgvShelvesDeformation>(Owner);
                if (_deformation != null)
                {
                    _deformation.Call_SetTheGridTable(value);
                    // NewGridMap receives z, x and y in that order. shelvesData is passed by ref
                    // so the map can assign the array this component holds.
                    gridMap.NewGridMap(value.z, value.x, value.y, _deformation._goodsRoot, _deformation._rgvRoot, this,ref shelvesData);
                }
                else
                {
                    var ownerModelTrans = Owner.ModelTrans.gameObject;
                    var _goodsRoot = ownerModelTrans.transform.Find("存货点");
                    var _rgvRoot = ownerModelTrans.transform.Find("小车根节点");
                    gridMap.NewGridMap(gridTable.Value.z, gridTable.Value.x, gridTable.Value.y, _goodsRoot, _rgvRoot, this, ref shelvesData);
                }

                // Forced notifications rerun the car and goods handlers even when the values are
                // already 1 and 0, so a rebuilt map starts with one car and no goods. During
                // OnInitialize those handlers are not yet subscribed, so here the values are only
                // set and the handlers run later on their own subscription.
                carCnt.SetValueAndForceNotify(1);
                goodsRetentionRate.SetValueAndForceNotify(0);
            });

            //提升叉、小车升降速度
            liftingSpeed.Subscribe((value) =>
            {
                GlobalData.isChanged = true;
                // Only the current gridMap receives the value. After a reset, the new map gets the
                // speed only because OnResetTheDeformationToDefault force-notifies this property.
                gridMap.liftingSpeed = value;
            });

            //小车速度
            carMaxSpeed.Subscribe((value) =>
            {
                GlobalData.isChanged = true;
                gridMap.CarSpeed = value;
            });

            //货架腿高
            shelvesLegsHeight.Subscribe((value) =>
            {
                GlobalData.isChanged = true;
                var _deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<global::ECS.DeformationFuncs.RgvShelvesDeformation>(Owner);
                // The integer setting is scaled by 0.01 on its way to the model, so the default 55
                // is passed as 0.55. With no deformation, the property keeps the value but nothing
                // else changes.
                _deformation?.Call_SetTheShelvesLegs(value * 0.01f);
            });

            //单层货架摆放的货物
            goodsName.Subscribe((value) =>
            {
                GlobalData.isChanged = true;
                var _deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<global::ECS.DeformationFuncs.RgvShelvesDeformation>(Owner);   
                if (_deformation != null)
                {
                    _deformation.Call_SetTheShelvesGoodsName(value);
                    // The map is built here only if no earlier handler has built it, so a name
                    // change on an existing map keeps its layout.
                    if (!gridMap.isInit)
                    {
                        gridMap.NewGridMap(gridTable.Value.z, gridTable.Value.x, gridTable.Value.y, _deformation._goodsRoot, _deformation._rgvRoot, this, ref shelvesData);
                    }
                }
                else
                {
                    // Without a deformation, the map is rebuilt on every name change, not only
                    // when it is uninitialised.
                    var ownerModelTrans = Owner.ModelTrans.gameObject;
                    var _goodsRoot = ownerModelTrans.transform.Find("存货点");
                    var _rgvRoot = ownerModelTrans.transform.Find("小车根节点");
                    gridMap.NewGridMap(gridTable.Value.z, gridTable.Value.x, gridTable.Value.y, _goodsRoot, _rgvRoot, this, ref shelvesData);
                }
                // Goods are regenerated with the current retention rate so the placed goods take
                // the new name.
                gridMap.CreateGoods(goodsRetentionRate.Value, value);
            });

            //单层货架（货物的尺寸）
            goodsSize.Subscribe((value) =>
            {
                GlobalData.isChanged = true;
                var _deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<global::ECS.DeformationFuncs.RgvShelvesDeformation>(Owner);
                _deformation?.Call_SetGoodsSizeOfShelves(goodsSize.Value);
            });

            //单层货架的货物摆放率
            goodsRetentionRate.Subscribe((value) =>
            {
                GlobalData.isChanged = true;
                var _deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<global::ECS.DeformationFuncs.RgvShelvesDeformation>(Owner);   
                // Ensures a map exists before goods are placed. The deformation's parts are reset
                // before the map is built from its roots.
                if (!gridMap.isInit)
                {
                    if (_deformation != null)
                    {
                        _deformation.Call_ResetThePartsOfShelves();
                        gridMap.NewGridMap(gridTable.Value.z, gridTable.Value.x, gridTable.Value.y, _deformation._goodsRoot, _deformation._rgvRoot, this, ref shelvesData);
                    }
                    else
                    {
                        var ownerModelTrans = Owner.ModelTrans.gameObject;
                        var _goodsRoot = ownerModelTrans.transform.Find("存货点");
                        var _rgvRoot = ownerModelTrans.transform.Find("小车根节点");
                        gridMap.NewGridMap(gridTable.Value.z, gridTable.Value.x, gridTable.Value.y, _goodsRoot, _rgvRoot, this, ref shelvesData);
                    }
                }
                // Also runs for the forced rate 0 sent by the gridTable handler after each
                // rebuild.
                gridMap.CreateGoods(value, goodsName.Value);
            });

            //小车数量
            carCnt.Subscribe((value) =>
            {
                GlobalData.isChanged = true;
                Debug.Log("小车数量：" + value.ToString());
                if (!gridMap.isInit)
                {
                    var _deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<global::ECS.DeformationFuncs.RgvShelvesDeformation>(Owner);   
                    if (_deformation != null)
                    {
                        _deformation.Call_ResetThePartsOfShelves();
                        gridMap.NewGridMap(gridTable.Value.z, gridTable.Value.x, gridTable.Value.y, _deformation._goodsRoot, _deformation._rgvRoot, this, ref shelvesData);
                    }
                    else
                    {
                        var ownerModelTrans = Owner.ModelTrans.gameObject;
                        var _goodsRoot = ownerModelTrans.transform.Find("存货点");
                        var _rgvRoot = ownerModelTrans.transform.Find("小车根节点");
                        gridMap.NewGridMap(gridTable.Value.z, gridTable.Value.x, gridTable.Value.y, _goodsRoot, _rgvRoot, this, ref shelvesData);
                    }
                }
                // CreateCar gets the requested count. The forced 1 from the gridTable handler
                // makes every table rebuild start with one car.
                gridMap.CreateCar(value);
            });
        }

        /// <summary>
        /// 计算出可升降的位置数量
        /// </summary>
        protected void UpdateThePosNumOfShelves()
        {
            //货架上存在轨道的货位
            int colCnt = 0;
            // Counts columns whose cell in row 1 is not track. With the default 9 columns, only
            // column 3 is a main track, giving colCnt 8.
            for (int i = 0; i < gridTable.Value.x; i++)
            {
                var values = Call_IsTrackOnTheShelves(i, 1);

                if (!values)
                {
                    colCnt++;
                }
            }
            int rowCnt = 0;
            // Walks rows z-1 down to 1, so row 0 is never checked, and counts those whose cell in
            // column 1 is not track. With 10 rows, rows 9 and 7 are track, giving rowCnt 7.
            for (int i = gridTable.Value.z - 1; i > 0; i--)
            {
                var values = Call_IsTrackOnTheShelves(1, i);

                if (!values)
                {
                    rowCnt++;
                }
            }



        }

        public override void OnEnable(Entity t_entity)
        {
            // CreateNewMap skips the rebuild only when a deformation exists and the map is already
            // initialised.
            base.OnEnable(t_entity);
            //创建新的地图数据，同步到3D
            CreateNewMap();
        }

        /// <summary>
        /// 重置变形配置参数
        /// </summary>
        public void OnResetTheDeformationToDefault()
        {
            Debug.Log("重置货架参数");
            // Cars and goods are cleared from the old map before it is replaced, so the setters
            // below act on the fresh map.
            gridMap.ClearCar();
            if (gridMap.isInit) gridMap.CreateGoods(0, goodsName.Value);
            // The speeds below are force-notified because the new GridMap starts without them, and
            // a plain assignment of an unchanged 150 would not rerun their handlers.
            gridMap = new GridMap();
            carMaxSpeed.SetValueAndForceNotify(150);
            liftingSpeed.SetValueAndForceNotify(150);
            // Plain assignments notify only when the value differs. The forced gridTable
            // notification below resends car count 1 and rate 0 anyway, after building the new
            // map.
            carCnt.Value = 1;
            goodsRetentionRate.Value = 0;
            shelvesLegsHeight.Value = 55;
            // Forced so the new map is always built, even when the table already equals the
            // default.
            gridTable.SetValueAndForceNotify(new Vector3Int(9, 1, 10));
            // Reruns the goods handler only if the name actually changes; that handler then
            // recreates goods on the rebuilt map.
            goodsName.Value = "塑料托盘-料箱垛";
            goodsSize.Value = new Vector3Int(100, 135, 120);
        }

        /// <summary>
        /// 重置可起降位置
        /// </summary>
        public void Call_ResetTheLiftingPoses()
        {
            var _deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<global::ECS.DeformationFuncs.RgvShelvesDeformation>(Owner);
            // Does nothing when the owner has no RgvShelvesDeformation.
            _deformation?.Call_ResetTheLiftingPoses();
        }

        public void CreateNewMap()
        {
            var _deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<global::ECS.DeformationFuncs.RgvShelvesDeformation>(Owner);
            // With a deformation, an already initialised map is kept. Without one, the map is
            // always rebuilt from the named child transforms.
            if (_deformation != null)
            {
                if (!gridMap.isInit)
                    gridMap.NewGridMap(gridTable.Value.z, gridTable.Value.x, gridTable.Value.y, _deformation._goodsRoot, _deformation._rgvRoot, this, ref shelvesData);
            }
            else
            {
                var ownerModelTrans = Owner.ModelTrans.gameObject;
                var _goodsRoot = ownerModelTrans.transform.Find("存货点");
                var _rgvRoot = ownerModelTrans.transform.Find("小车根节点");
                gridMap.NewGridMap(gridTable.Value.z, gridTable.Value.x, gridTable.Value.y, _goodsRoot, _rgvRoot, this, ref shelvesData);
            }
        }

        public void UpdateTheDataToTheShelves()
        {
            var _deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<global::ECS.DeformationFuncs.RgvShelvesDeformation>(Owner);
            // Like Call_ResetTheLiftingPoses, this is a no-op when no deformation is registered
            // for the owner.
            _deformation?.Call_UpdateTheDataToTheShelves();
        }

        public void Call_SetTheUIParameter(string t_ParameterName, string t_value, bool t_OffsetDir)
        {
            // Each case parses t_value as a delta, which is added to the current value when
            // t_OffsetDir is true and subtracted when false. Names not listed are ignored, and
            // results are assigned without clamping. Example: gridTable (9,1,10) with "1,0,0" and
            // true becomes (10,1,10), which rebuilds the map.
            switch (t_ParameterName)
            {
                case "gridTable":
                    {
                        var _value = GlobalMath.TransformStringToVec3Int(t_value);
                        this.gridTable.Value = t_OffsetDir ? this.gridTable.Value + _value : this.gridTable.Value - _value;
                        break;
                    }
                case "shelvesLegsHeight":
                    {
                        // A failed parse leaves 0, so the value is unchanged and, being equal,
                        // fires no handler.
                        int.TryParse(t_value, out var _value);
                        this.shelvesLegsHeight.Value = t_OffsetDir ? this.shelvesLegsHeight.Value + _value : this.shelvesLegsHeight.Value - _value;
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
                        // The second comma-separated name is chosen when t_OffsetDir is true and
                        // the first otherwise. A value without a comma has only index 0.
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
                case "carCnt":
                    {
                        int.TryParse(t_value, out var _value);
                        this.carCnt.Value = t_OffsetDir ? this.carCnt.Value + _value : this.carCnt.Value - _value;
                        break;
                    }
                case "carMaxSpeed":
                    {
                        int.TryParse(t_value, out var _value);
                        this.carMaxSpeed.Value = t_OffsetDir ? this.carMaxSpeed.Value + _value : this.carMaxSpeed.Value - _value;
                        break;
                    }
                case "liftingSpeed":
                    {
                        int.TryParse(t_value, out var _value);
                        this.liftingSpeed.Value = t_OffsetDir ? this.liftingSpeed.Value + _value : this.liftingSpeed.Value - _value;
                        break;
                    }
            }
        }

        public Vector3Int GetTheGoodsDefaultSize(string t_goodsName)
        {
            // Finds the goods by NAME in the Models table and takes the first match's ID. It then
            // finds the TransformComponent row with that key and reads SizeX, SizeY and SizeZ.
            var suSheDatas = Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.Models);
            // Single quotes are doubled so a name containing one stays a valid DataTable filter
            // expression.
            var cnRows = suSheDatas.Select($"NAME = '{t_goodsName?.Replace("'", "''")}'");
            if (cnRows == null || cnRows.Length == 0)
            {
                SepLog.Log(LogCategory.Error, "未找到货物尺寸数据！");
                // A missing row in either table logs an error and returns (1,1,1) instead of
                // throwing.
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
            // int.TryParse sets its out value to 0 on failure, so an unparseable size field yields
            // 0 on that axis.
            int.TryParse(squareRow["SizeX"].ToString(), out var t_sizeX);
            goodsSize.x = t_sizeX;
            int.TryParse(squareRow["SizeY"].ToString(), out var t_sizeY);
            goodsSize.y = t_sizeY;
            int.TryParse(squareRow["SizeZ"].ToString(), out var t_sizeZ);
            goodsSize.z = t_sizeZ;
            return goodsSize;
        }

        /// <summary>
        /// 返回该位置是否位于轨道上
        /// </summary>
        /// <param name="t_col"></param>
        /// <param name="t_row"></param>
        /// <returns></returns>
        public bool Call_IsTrackOnTheShelves(int t_col, int t_row)
        {
            // Columns come from gridTable.x and rows from gridTable.z. The y component plays no
            // part.
            return IsTrackOnTheShelves(t_col, t_row, gridTable.Value.x, gridTable.Value.z);
        }

        /// <summary>
        /// 返回该位置是否位于轨道上
        /// </summary>
        /// <param name="t_col"></param>
        /// <param name="t_row"></param>
        /// <returns></returns>
        public static bool IsTrackOnTheShelves(int t_col, int t_row, int t_totalCol, int t_totalRow)
        {
            // A cell is track if its row is a horizontal track row or its column is a vertical
            // main track column.
            if (IsHorizontalTrackOnTheShelves(t_row, t_totalRow) || IsVerticalMainTrackOnTheShelves(t_col, t_totalCol))
                return true;
            return false;
        }

        //3.40增加最后一排轨道
        private static bool IsHorizontalTrackOnTheShelves(int t_row, int t_totalRow)
        {
            // The last row is always track. Other rows are track when divisible by 7, except row
            // totalRow-2. With 10 rows, rows 0, 7 and 9 are track. With 9 rows, row 7 is excluded,
            // giving 0 and 8.
            if (t_row == t_totalRow - 1)
            {
                return true;
            }

            if (((t_row % 7) == 0) && (t_row != t_totalRow - 2))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 返回该位置是否为纵向主轨道
        /// </summary>
        /// <param name="t_col"></param>
        /// <param name="t_totalCol"></param>
        /// <returns></returns>
        public static bool IsVerticalMainTrackOnTheShelves(int t_col, int t_totalCol)
        {
            // With a single column, every cell is on the main track.
            if (t_totalCol == 1) return true;
            // Fewer than seven columns: for 2 or 3 columns the track is column record/2, which is
            // 1. For 4 to 6 columns it is column 3.
            if (t_totalCol / 7 == 0)
            {
                int _record = t_totalCol % 7;
                if (_record < 4)
                {
                    if (t_col == (_record / 2))
                        return true;
                }
                else
                {
                    if (t_col == 3)
                        return true;
                }
            }
            else
            {
                // Seven or more columns: every column whose index is 3 modulo 7, such as 3, 10 and
                // 17. With 9 columns, only column 3 qualifies.
                int _record = t_col % 7;
                if (_record == 3)
                {
                    return true;
                }
            }
            return false;
        }

        public Vector3 GetThePosOfTheShelvesGrid(int t_col, int t_row)
        {
            // The grid is centred on ((x+1)/2, (z+1)/2), the middle for indices 1..x and 1..z.
            // With 9 columns, column 5 maps to 0 and column 1 to -4 × 1.3 = -5.2. Rows are spaced
            // 1.5 apart, and the height is always 0.
            Vector2 center = new Vector2((gridTable.Value.x + 1) * 0.5f, (gridTable.Value.z + 1) * 0.5f);
            float _z = t_row - center.y;
            float _x = t_col - center.x;

            float cellSpacingX = 1.3f;
            float cellSpacingZ = 1.5f;
            return new Vector3(_x * cellSpacingX, 0, _z * cellSpacingZ);
        }
    }
}
