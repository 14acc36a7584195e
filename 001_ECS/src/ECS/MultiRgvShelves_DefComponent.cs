/*
 * Holds the editable parameters of a multi-RGV shelf block as reactive properties: goods, grid
 * size, level, row, aisle and per-grid counts, leg height and RGV count. Each change is pushed to
 * the MultiRgvShelvesDeformation that the DeformationSystem keeps for Owner, and parameter
 * subscribers set GlobalData.isChanged before forwarding. Call_SetTheUIParameter steps the
 * properties from ruler text, and a new goods name loads that goods' default size from the CSV
 * tables. isInit triggers a goods refresh when it turns true, and OnResetTheDeformationToDefault
 * puts everything back to its defaults.
 */
using System;
using System.Data;
using ECS.DeformationFuncs;
using UniRx;
using UnityEngine;

namespace ECS
{
    public class MultiRgvShelves_DefComponent : BaseComponent
    {
        #region ReactiveProperty
        //货物种类
        public ReactiveProperty<string> goodsName = new("料箱");
        //货位存货数量
        public ReactiveProperty<int> goodsRetentionRate = new(0);
        //货架每层三维个数
        public ReactiveProperty<Vector3Int> gridSize = new(new(140, 50, 160));

        //货物size
        public ReactiveProperty<Vector3Int> goodsSize = new(new Vector3Int(40, 30, 60));

        //货架层数
        public ReactiveProperty<int> levelNumber = new(3);
        //货架单排格子数量
        public ReactiveProperty<int> rowsNumber = new(3);
        //货架总排数
        public ReactiveProperty<int> aisleNumber = new(1);
        //单个格子上的货物数目
        public ReactiveProperty<int> posNumberOfGrid = new(3);
        //货架腿高度
        public ReactiveProperty<int> shelvesLegsHeight = new(55);
        //RGV运行最大速度
        public IntReactiveProperty carMaxSpeed = new(150);
        //RGV数量
        public IntReactiveProperty carCnt = new(1);
        #endregion

        //是否从二进制文件读取了该环节数据
        public BoolReactiveProperty isInit = new(false);

        public int levelCnt = 0;

        /// <summary>
        /// Cleared to false as the last step of a reset.
        /// </summary>
        public bool isAddFromBinaryFileOrChanged = false;
        
        /// <summary>
        /// Subscribing emits each current value at once, so initialization forwards every default
        /// and sets the flag. When no deformation is registered for Owner, the ?. calls are
        /// skipped, but the flag and the size update driven by goodsName still happen.
        /// </summary>
        public override void OnInitialize(Entity entity)
        {
            base.OnInitialize(entity);

            #region MultiRgvShelves，ShelvesType: reactiveParameter 可响应参数监听Setting

            shelvesLegsHeight.Subscribe(value =>
            {
                //更新标志位
                GlobalData.isChanged = true;

                var t_deformation =
                    Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<MultiRgvShelvesDeformation>(Owner);
                // Leg height is scaled by 0.01, so the default 55 is sent as 0.55.
                t_deformation?.Call_SetTheShelvesLegs(value * 0.01f);
            });

            //轨道堆垛机床货架level number
            levelNumber.Subscribe(value =>
            {
                GlobalData.isChanged = true;

                var t_deformation =
                    Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<MultiRgvShelvesDeformation>(Owner);
                t_deformation?.Call_SetTheLevelNumber(value);
            });

            //货架每层可放格子数
            rowsNumber.Subscribe(value =>
            {
                //更新标志位
                GlobalData.isChanged = true;

                var t_deformation =
                    Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<MultiRgvShelvesDeformation>(Owner);
                t_deformation?.Call_SetTheRowsNumber(value);
            });

            //货架排数
            aisleNumber.Subscribe(value =>
            {
                //更新标志位
                GlobalData.isChanged = true;

                var t_deformation =
                    Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<MultiRgvShelvesDeformation>(Owner);
                t_deformation?.Call_SetTheAisleNumber(value);
            });
            //改变每个格子上可放的货物数目
            posNumberOfGrid.Subscribe(value =>
            {
                //更新标志位
                GlobalData.isChanged = true;

                var t_deformation =
                    Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<MultiRgvShelvesDeformation>(Owner);
                t_deformation?.Call_SetThePosNumberOfGrid(value);
            });

            //改变货架货物层级的长宽深度
            gridSize.Subscribe(value =>
            {
                //更新标志位
                GlobalData.isChanged = true;

                var t_deformation =
                    Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<MultiRgvShelvesDeformation>(Owner);
                // Unlike the leg height, the grid size goes over unscaled, so (140, 50, 160)
                // arrives as those integers.
                t_deformation?.Call_SetTheGridSize(gridSize.Value);
            });


            //货物种类
            goodsName.Subscribe(value =>
            {
                //更新标志位
                GlobalData.isChanged = true;

                // goodsName is subscribed before goodsSize, so at initialization the looked-up
                // size is already in place when goodsSize's subscriber attaches and sends it.
                // Later, setting goodsSize here notifies only if the size differs.
                var t_deformation =
                    Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<MultiRgvShelvesDeformation>(Owner);
                t_deformation?.Call_SetTheShelvesGoodsName(value);
                //更新默认的货物尺寸
                goodsSize.Value = GetTheGoodsDefaultSize(value);
            });

            //货物尺寸改变
            goodsSize.Subscribe(value =>
            {
                //更新标志位
                GlobalData.isChanged = true;

                var t_deformation =
                    Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<MultiRgvShelvesDeformation>(Owner);
                t_deformation?.Call_SetGoodsSizeOfShelves(goodsSize.Value);
            });

            //货位存货数量
            goodsRetentionRate.Subscribe(value =>
            {
                //更新标志位
                GlobalData.isChanged = true;

                var t_deformation =
                    Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<MultiRgvShelvesDeformation>(Owner);
               
                // No count is passed; the deformation is only told to update its goods.
                t_deformation?.Call_UpdateTheNumOfGoods();
            });

            //改变堆垛机数量
            carCnt.Subscribe(value =>
            {
                //更新标志位
                GlobalData.isChanged = true;

                var t_deformation =
                    Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<MultiRgvShelvesDeformation>(Owner);
                // The car count itself is not passed either; only the update is triggered.
                t_deformation?.Call_UpdateTheNumOfCars();
            });

            // The initial false emitted on subscribing does nothing; only a change to true calls
            // Call_UpdateTheNumOfGoods(true). Unlike the other handlers, this one leaves
            // GlobalData.isChanged untouched.
            isInit.Subscribe(value=>
            {
                if (value)
                {
                    var t_deformation =
                           Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<MultiRgvShelvesDeformation>(Owner);
                    t_deformation?.Call_UpdateTheNumOfGoods(true);
                }
            });
            #endregion
        }

        public void OnResetTheDeformationToDefault()
        {
            // isInit is cleared first so that a later assignment of true counts as a change and
            // fires its subscriber again, since a ReactiveProperty does not notify when set to its
            // current value.
            isInit.Value = false;

            levelNumber.Value = 3;
            rowsNumber.Value = 3;
            aisleNumber.Value = 1;
            posNumberOfGrid.Value = 3;
            goodsRetentionRate.Value = 0;
            shelvesLegsHeight.Value = 55;
            carCnt.Value = 1;
            // goodsName comes before goodsSize: its subscriber writes the CSV default size, and
            // the next line then overrides it with (40, 30, 60). Properties already at their
            // defaults do not notify.
            goodsName.Value = "料箱";
            goodsSize.Value = new Vector3Int(40, 30, 60);
            gridSize.Value = new Vector3Int(140, 50, 160);

            isAddFromBinaryFileOrChanged = false;
        }

        //通过Ruler的刻度创建正值or负值
        public void Call_SetTheUIParameter(string t_ParameterName, string t_value, bool t_OffsetDir)
        {
            // A true t_OffsetDir adds the parsed step and false subtracts it. None of the counts
            // is bounded here, so stepping levelNumber down by 4 from 3 gives -1, which is
            // forwarded as is.
            switch (t_ParameterName)
            {
                //货架level
                case "levelNumber":
                    {
                        var t_offset = 0;
                        // Text that does not parse leaves the step at 0, so the value equals the
                        // current one and nothing is sent.
                        int.TryParse(t_value, out t_offset);
                        //呼应滚轮方向
                        levelNumber.Value = t_OffsetDir ?
                        levelNumber.Value + t_offset : levelNumber.Value - t_offset;
                        break;
                    }
                //货架每一层单行区域上可存放的货物个数
                case "rowsNumber":
                    {
                        int.TryParse(t_value, out var offset);
                        //呼应滚轮方向
                        rowsNumber.Value = t_OffsetDir ?
                         rowsNumber.Value + offset : rowsNumber.Value - offset;
                        break;
                    }
                    
                //货架每一排列数（甬道数）
                case "aisleNumber":
                    {
                        int.TryParse(t_value, out var offset);
                        //呼应滚轮方向
                        aisleNumber.Value = t_OffsetDir ?
                            aisleNumber.Value + offset : aisleNumber.Value - offset;
                        break;
                    }

                //改变每个格子上可放的货物数目
                case "posNumberOfGrid":
                    {
                        int.TryParse(t_value, out var offset);
                        //呼应滚轮方向
                        posNumberOfGrid.Value = t_OffsetDir ?
                            posNumberOfGrid.Value + offset : posNumberOfGrid.Value - offset;
                        break;
                    }

                //货架腿高度
                case "shelvesLegsHeight":
                    {
                        int.TryParse(t_value, out var t_offset);
                        //呼应滚轮方向
                        shelvesLegsHeight.Value = t_OffsetDir ?
                        shelvesLegsHeight.Value + t_offset : shelvesLegsHeight.Value - t_offset;
                        break;
                    }
                    

                //货位存货数量
                case "goodsRetentionRate":
                    {
                        int.TryParse(t_value, out var offset);
                        //呼应滚轮方向
                        goodsRetentionRate.Value = t_OffsetDir ?
                        goodsRetentionRate.Value + offset : goodsRetentionRate.Value - offset;
                        break;
                    }
                //货物种类
                case "goodsName":
                    {
                        // Comma-separated names: true selects the second entry and false the
                        // first. With a single entry, a true direction throws
                        // IndexOutOfRangeException.
                        var _goodsDatas = t_value.Split(",");
                        //呼应滚轮方向
                        goodsName.Value = t_OffsetDir ?
                        _goodsDatas[1] : _goodsDatas[0];
                        break;
                    }
                    
                //货物尺寸
                case "goodsSize":
                    {
                        var offset = GlobalMath.TransformStringToVec3Int(t_value);
                        //呼应滚轮方向
                        goodsSize.Value = t_OffsetDir ? goodsSize.Value + offset : goodsSize.Value - offset;
                        break;
                    }
                //改变堆垛机数量
                case "carCnt":
                    {
                        // carCnt is an IntReactiveProperty but is stepped the same way as the
                        // plain int properties.
                        int.TryParse(t_value, out var offset);
                        //呼应滚轮方向
                        carCnt.Value = t_OffsetDir ?
                        carCnt.Value + offset : carCnt.Value - offset;
                        break;
                    }
                //改变货架货物层级的长宽深度
                case "gridSize":
                    {
                        var t_offset = GlobalMath.TransformStringToVec3Int(t_value);
                        //呼应滚轮方向
                        gridSize.Value = t_OffsetDir ?
                        gridSize.Value + t_offset : gridSize.Value - t_offset;
                        break;
                    }
            }
        }


        //获取货物的默认尺寸数据
        public Vector3Int GetTheGoodsDefaultSize(string t_goodsName)
        {
            // The name's single quotes are doubled so the DataTable.Select filter keeps the name
            // as one quoted literal. Select returns an empty array, not null, when nothing
            // matches, and the length check covers that case.
            var t_rows = CsvReader.Instance
                .ReadCsvFile(CsvReader.TableType.Models).Select( "NAME = '" + t_goodsName?.Replace("'", "''") + "'");

            // No goods row, or no TransformComponent row for its ID, logs an error and returns (1,
            // 1, 1).
            if (t_rows == null || t_rows.Length == 0)
            {
                SepLog.Log(LogCategory.Error,"未找到货物尺寸数据！");
                return Vector3Int.one;
            }

            var t_ID = t_rows[0]["ID"].ToString();
            // Rows.Find searches by the table's primary key, using the ID of the first matching
            // goods row; any other matches are ignored.
            var t_behaviour = CsvReader.Instance.ReadCsvFile(CsvReader.TableType.TransformComponent).Rows.Find(t_ID);

            if (t_behaviour == null)
            {
                SepLog.Log(LogCategory.Error,"未找到货物尺寸数据！");
                return Vector3Int.one;
            }

            var _size = Vector3Int.one;

            // Each axis becomes 0, not 1, when its cell does not parse, because TryParse writes 0
            // on failure. Cells "40", "30" and "60" give (40, 30, 60).
            int.TryParse(t_behaviour["SizeX"].ToString(), out var t_sizeX);
            _size.x = t_sizeX;

            int.TryParse(t_behaviour["SizeY"].ToString(), out var t_sizeY);
            _size.y = t_sizeY;

            int.TryParse(t_behaviour["SizeZ"].ToString(), out var t_sizeZ);
            _size.z = t_sizeZ;

            return _size;
        }
    }
}
