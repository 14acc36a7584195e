/*
 * Keeps a shelving model's editable layout (counts, sizes, goods and shelf type) as reactive
 * properties and pushes each change into the CommonShelvesDeformation registered for the owning
 * entity. Some properties feed others: a new goods name looks up a default goods size in the CSV
 * tables, and for model IDs 35 and 67 a new grid size rewrites the aisle width. OnEnable reapplies
 * a per-model preset through OnResetTheDeformationToDefault. Call_SetTheUIParameter turns UI
 * strings into offsets or choices.
 */
using System.Linq;
using System.Data;
using UnityEngine;
using UniRx;
using ECS.DeformationFuncs;
namespace ECS
{
    /// <summary>
    /// 通用货架数据组件 
    /// </summary>
    public class CommonShelves_DefComponent : BaseComponent
    {
        public override void OnInitialize(Entity entity)
        {
            base.OnInitialize(entity);
            // Each handler first raises GlobalData.isChanged, then looks up the deformation
            // function for Owner and forwards the value. UniRx emits the current value on
            // Subscribe, so all handlers also run once during initialization with the field
            // defaults.
            shelvesLegsHeight.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                var t_DefFunc = Singleton<Coordinator>.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<CommonShelvesDeformation>(Owner);
                // Length-like integers are multiplied by 0.01, so the default leg height 55 is
                // sent as 0.55. Counts such as levelNumber pass through unscaled.
                t_DefFunc?.Call_SetTheShelvesLegs(0.01f * value);
            });

            levelNumber.Subscribe(value =>
           {
               GlobalData.isChanged = true;
               var t_DefFunc = Singleton<Coordinator>.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<CommonShelvesDeformation>(Owner);
               t_DefFunc?.Call_SetTheLevelNumber(value);
           });

            rowsNumber.Subscribe(value =>
           {
               GlobalData.isChanged = true;
               var t_DefFunc = Singleton<Coordinator>.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<CommonShelvesDeformation>(Owner);
               t_DefFunc?.Call_SetTheRowsNumber(value);
           });
            aisleNumber.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                var t_DefFunc = Singleton<Coordinator>.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<CommonShelvesDeformation>(Owner);
                t_DefFunc?.Call_SetTheAisleNumber(value);
            });

            aisleWidth.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                var t_DefFunc = Singleton<Coordinator>.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<CommonShelvesDeformation>(Owner);
                t_DefFunc?.Call_SetTheAisleWidth(value * 0.01f);
            });
            posNumberOfGrid.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                var t_DefFunc = Singleton<Coordinator>.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<CommonShelvesDeformation>(Owner);
                t_DefFunc?.Call_SetThePosNumberOfGrid(value);
            });

            gridSize.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                var t_DefFunc = Singleton<Coordinator>.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<CommonShelvesDeformation>(Owner);
                if(t_DefFunc!=null)
                {
                    // Vector3Int converts implicitly to Vector3 so the components can hold
                    // fractions; (60, 60, 100) becomes (0.6, 0.6, 1.0).
                    var t_size = (Vector3)value;
                    t_size.x *=0.01f;
                    t_size.y *=0.01f;
                    t_size.z *=0.01f;
                    t_DefFunc.Call_SetTheGridSize(t_size);
                    // For model IDs 35 and 67 the aisle width follows the grid width plus 20: grid
                    // (120, 190, 260) gives 140 and grid (70, 60, 60) gives 90. The aisleWidth
                    // handler is already registered above, so this write also sends the new width
                    // to the deformation.
                    if(Owner.ModelTableID =="35"||Owner.ModelTableID =="67")
                    {
                        aisleWidth.Value = (value.x+20);
                    }

                }


            });

            shelvesType.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                var t_DefFunc = Singleton<Coordinator>.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<CommonShelvesDeformation>(Owner);
                t_DefFunc?.Call_SetTheShelvesType(value);
            });

            goodsName.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                var t_DefFunc = Singleton<Coordinator>.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<CommonShelvesDeformation>(Owner);
                t_DefFunc?.Call_SetTheShelvesGoodsName(value);
                // The goods size is replaced by the size found in the CSV tables for the new name,
                // or by Vector3Int.one if none is found. goodsName is subscribed before goodsSize,
                // so at initialization the looked-up size is written first, and goodsSize's own
                // first emission then carries it instead of the (40, 30, 60) initializer.
                goodsSize.Value = GetTheGoodsDefaultSize(value);
            });

            goodsSize.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                var t_DefFunc = Singleton<Coordinator>.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<CommonShelvesDeformation>(Owner);
                t_DefFunc?.Call_SetGoodsSizeOfShelves(goodsSize.Value);
            });

            goodsRetentionRate.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                var t_DefFunc = Singleton<Coordinator>.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<CommonShelvesDeformation>(Owner);
                // The rate is scaled by 0.01, so 50 is sent as 0.5.
                t_DefFunc?.Call_UpdateTheNumOfGoods(0.01f * value);
            });

            
            _isLeftEdgeDouble.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                var t_DefFunc = Singleton<Coordinator>.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<CommonShelvesDeformation>(Owner);
            });
            _isRightEdgeDouble.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                var t_DefFunc = Singleton<Coordinator>.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<CommonShelvesDeformation>(Owner);

            });

        }

        public override void OnEnable(Entity t_entity)
        {
            base.OnEnable(t_entity);
            // Every enable reapplies the per-model preset, replacing earlier edits to the fields
            // it covers.
            OnResetTheDeformationToDefault();
        }

        public ReactiveProperty<string> shelvesType = new ReactiveProperty<string>("单伸");
        public ReactiveProperty<string> goodsName = new ReactiveProperty<string>("料箱");
        public ReactiveProperty<int> goodsRetentionRate = new ReactiveProperty<int>(0);
        public ReactiveProperty<Vector3Int> goodsSize = new ReactiveProperty<Vector3Int>(new Vector3Int(40, 30, 60));

        public ReactiveProperty<int> levelNumber = new ReactiveProperty<int>(1);
        public ReactiveProperty<int> rowsNumber = new ReactiveProperty<int>(3);
        public ReactiveProperty<int> aisleNumber = new ReactiveProperty<int>(1);
        public ReactiveProperty<int> posNumberOfGrid = new ReactiveProperty<int>(3);
        public ReactiveProperty<int> aisleWidth = new ReactiveProperty<int>(120);
        public ReactiveProperty<int> shelvesLegsHeight = new ReactiveProperty<int>(55);
        public ReactiveProperty<Vector3Int> gridSize = new ReactiveProperty<Vector3Int>(new Vector3Int(60, 60, 100));

        public ReactiveProperty<bool> _isLeftEdgeDouble = new ReactiveProperty<bool>(false);
        public ReactiveProperty<bool> _isRightEdgeDouble = new ReactiveProperty<bool>(false);
        /// <summary>
        /// Resets the common fields first, then applies a preset chosen by Owner.ModelTableID. For
        /// IDs other than 35, 63, 67 and 69 the remaining properties keep their current values.
        /// Each assignment fires its subscription only if the value differs.
        /// </summary>
        public void OnResetTheDeformationToDefault()
        {
            goodsRetentionRate.Value = 0;
            aisleNumber.Value = 1;
            shelvesType.Value = "单伸";
            _isLeftEdgeDouble.Value = false;
            _isRightEdgeDouble.Value = false;
            switch (Owner.ModelTableID)
            {
                case "35":

                    levelNumber.Value = 3;
                    rowsNumber.Value = 1;
                    posNumberOfGrid.Value = 2;
                    shelvesLegsHeight.Value = 75;
                    goodsName.Value = "塑料托盘-料箱垛";
                     // goodsSize is set after goodsName so that the explicit size here replaces
                     // the CSV size written by the goodsName handler.
                     goodsSize.Value = new Vector3Int(100, 135, 120);
                     // This gridSize write already sets aisleWidth to 120 + 20 = 140 through its
                     // handler, so the next line repeats the same value and raises no
                     // notification.
                     gridSize.Value = new Vector3Int(120, 190, 260);
                    aisleWidth.Value = 140;

                    break;
                case "63":

                    levelNumber.Value = 2;
                    rowsNumber.Value = 1;
                    // ID 63 is not covered by the grid-width rule, so the width of 500 set here
                    // stays after gridSize changes.
                    aisleWidth.Value = 500;
                    posNumberOfGrid.Value = 2;
                    shelvesLegsHeight.Value = 0;
                    goodsName.Value = "塑料托盘-料箱垛";
                     goodsSize.Value = new Vector3Int(100, 135, 120);
                     gridSize.Value = new Vector3Int(120, 190, 260);


                    break;
                case "67":

                    levelNumber.Value = 5;
                    rowsNumber.Value = 1;

                    posNumberOfGrid.Value = 1;
                    shelvesLegsHeight.Value = 80;
                    goodsName.Value = "料箱";
                     goodsSize.Value = new Vector3Int(40, 30, 60);
                     // A grid width of 70 makes the handler set aisleWidth to 90, which matches
                     // the value assigned next.
                     gridSize.Value = new Vector3Int(70, 60, 60);
                    aisleWidth.Value = 90;


                    break;
                case "69":

                    levelNumber.Value = 1;
                    rowsNumber.Value = 1;
                    aisleWidth.Value = 150;

                    posNumberOfGrid.Value = 3;
                    shelvesLegsHeight.Value = 55;
                     gridSize.Value = new Vector3Int(70, 60, 160);
                     goodsName.Value = "料箱";
                     goodsSize.Value = new Vector3Int(40, 30, 60);
                    break;

            }

        }
        /// <summary>
        /// 更新UI参数 
        /// </summary>
        public void Call_SetTheUIParameter(string t_ParameterName, string t_value, bool t_OffsetDir)
        {
            // Each case parses t_value and adds the result when t_OffsetDir is true or subtracts
            // it otherwise. The two text cases instead pick one of two options, and unknown names
            // are ignored. A failed int.TryParse leaves an offset of 0, so the property keeps its
            // value and raises no notification. Subtractions are not clamped, so levelNumber 1
            // minus 2 becomes -1.
            switch (t_ParameterName)
            {
                case "levelNumber":
                    int t_valOffset_0 = 0;
                    int.TryParse(t_value, out t_valOffset_0);
                    if (t_OffsetDir)
                    {
                        levelNumber.Value += t_valOffset_0;
                    }
                    else
                    {
                        levelNumber.Value -= t_valOffset_0;
                    }
                    break;

                case "rowsNumber":
                    int t_valOffset_1 = 0;
                    int.TryParse(t_value, out t_valOffset_1);
                    if (t_OffsetDir)
                    {

                        rowsNumber.Value += t_valOffset_1;
                    }
                    else
                    {
                        rowsNumber.Value -= t_valOffset_1;
                    }
                    break;
                case "aisleNumber":

                    int t_valOffset_2 = 0;
                    int.TryParse(t_value, out t_valOffset_2);
                    if (t_OffsetDir)
                    {

                        aisleNumber.Value += t_valOffset_2;
                    }
                    else
                    {

                        aisleNumber.Value -= t_valOffset_2;
                    }
                    break;
                case "aisleWidth":

                    int t_valOffset_3 = 0;
                    int.TryParse(t_value, out t_valOffset_3);
                    if (t_OffsetDir)
                    {
                        aisleWidth.Value += t_valOffset_3;
                    }
                    else
                    {
                        aisleWidth.Value -= t_valOffset_3;
                    }
                    break;
                case "posNumberOfGrid":
                    int t_valOffset_4 = 0;
                    int.TryParse(t_value, out t_valOffset_4);
                    if (t_OffsetDir)
                    {

                        posNumberOfGrid.Value += t_valOffset_4;
                    }
                    else
                    {

                        posNumberOfGrid.Value -= t_valOffset_4;
                    }
                    break;
                case "shelvesLegsHeight":

                    int t_valOffset_5 = 0;
                    int.TryParse(t_value, out t_valOffset_5);
                    if (t_OffsetDir)
                    {

                        shelvesLegsHeight.Value += t_valOffset_5;
                    }
                    else
                    {

                        shelvesLegsHeight.Value -= t_valOffset_5;
                    }
                    break;
                case "goodsRetentionRate":
                    int t_valOffset_6 = 0;
                    int.TryParse(t_value, out t_valOffset_6);
                    if (t_OffsetDir)
                    {

                        goodsRetentionRate.Value += t_valOffset_6;
                    }
                    else
                    {
                        goodsRetentionRate.Value -= t_valOffset_6;
                    }
                    break;

                case "goodsName":
                    // t_value must hold at least two comma-separated entries: entry 0 is chosen
                    // when t_OffsetDir is false and entry 1 when true, so "A,B" with true selects
                    // B.
                    var t_values2 = t_value.Split(",");
                    if (t_OffsetDir)
                    {
                        goodsName.Value = t_values2[1];

                    }
                    else
                    {
                        goodsName.Value = t_values2[0];
                    }
                    break;
                case "goodsSize":

                    // The size string is parsed by GlobalMath.TransformStringToVec3Int and applied
                    // componentwise.
                    var t_valueOffset3 = GlobalMath.TransformStringToVec3Int(t_value);
                    if (t_OffsetDir)
                    {
                        goodsSize.Value += t_valueOffset3;
                    }
                    else
                    {
                        goodsSize.Value -= t_valueOffset3;
                    }
                    break;
                case "shelvesType":
                    var t_values3 = t_value.Split(",");
                    if (t_OffsetDir)
                    {
                        shelvesType.Value = t_values3[1];

                    }
                    else
                    {
                        shelvesType.Value = t_values3[0];
                    }

                    break;
                case "gridSize":
                    // A grid change made here also recomputes aisleWidth for model IDs 35 and 67
                    // through the gridSize handler.
                    var t_valueOffset4 = GlobalMath.TransformStringToVec3Int(t_value);
                    if (t_OffsetDir)
                    {
                        gridSize.Value += t_valueOffset4;
                    }
                    else
                    {
                        gridSize.Value -= t_valueOffset4;
                    }
                    break;
            }


        }



        /// <summary>
        /// 获取货物默认数据
        /// </summary>
        public Vector3Int GetTheGoodsDefaultSize(string t_goodsName)
        {
            // The name is matched through a DataTable filter expression. Single quotes are
            // doubled, so a'b becomes NAME = 'a''b', and null is treated as an empty string.
            var t_Rows = Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.Models).Select("NAME = '" + (t_goodsName ?? string.Empty).Replace("'", "''") + "'");
            if (t_Rows == null || t_Rows.Length == 0)
            {
                SepLog.Log(LogCategory.Error, "未找到货物尺寸数据！");
                return Vector3Int.one;
            }
            // Only the first matching row is used. Its ID is the key for Rows.Find in the
            // TransformComponent table, which relies on that table having a primary key.
            var t_goodsId = t_Rows[0]["ID"].ToString();
            var t_row = Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.TransformComponent).Rows.Find(t_goodsId);
            if (t_row == null)
            {
                SepLog.Log(LogCategory.Error, "未找到货物尺寸数据！");
                return Vector3Int.one;
            }
            // Both lookup failures above log an error and return Vector3Int.one. A size cell that
            // does not parse as int becomes 0, because TryParse writes 0 on failure.
            var t_Size = Vector3Int.one;
            int t_Val_V = 0;
            int.TryParse(t_row["SizeX"].ToString(), out t_Val_V);
            t_Size.x = t_Val_V;
            int.TryParse(t_row["SizeY"].ToString(), out t_Val_V);
            t_Size.y = t_Val_V;
            int.TryParse(t_row["SizeZ"].ToString(), out t_Val_V);
            t_Size.z = t_Val_V;
            return t_Size;
        }
    }

}
