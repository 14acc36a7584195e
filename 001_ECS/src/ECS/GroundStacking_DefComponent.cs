/*
 * Holds the editable parameters of a ground stacking area as reactive properties and applies each
 * change directly to the scene. Each change goes through the GroundStackingDeformation that the
 * DeformationSystem keeps for Owner, and every subscriber sets GlobalData.isChanged before
 * forwarding its value. Enabling the component restores the defaults, and Call_SetTheUIParameter
 * steps properties up or down from ruler text. Choosing a goods name loads that goods' default
 * size from the CSV tables.
 */
using System;
using System.Data;
using UniRx;
using UnityEngine;

namespace ECS
{
    public class GroundStacking_DefComponent : BaseComponent
    {
        #region ReactiveProperty
        //地堆货架货物种类
        public ReactiveProperty<string> goodsName = new("塑料托盘-料箱垛");

        //货物摆放径向
        public ReactiveProperty<int> goodsDir = new(0);

        //货位存货数量
        public ReactiveProperty<int> goodsRetentionRate = new(0);

        //货物size
        public ReactiveProperty<Vector3Int> goodsSize = new(new Vector3Int(100, 135, 120));

        //地堆货架货架数目
        public ReactiveProperty<Vector3Int> gridTable = new(Vector3Int.one);

        //货物间距（备选）
        public ReactiveProperty<int> _goodsInterval = new(10);
        #endregion

        /// <summary>
        /// Subscribing emits each property's current value at once, so the defaults are forwarded
        /// unscaled here and the flag is set. If no deformation is registered yet for Owner, the ?.
        /// calls are skipped, but the flag is still set.
        /// </summary>
        public override void OnInitialize(Entity t_entity)
        {
            base.OnInitialize(t_entity);
            
            gridTable.Subscribe(value => 
            {
                //更新标志位
                GlobalData.isChanged = true;

                var t_deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<ECS.DeformationFuncs.GroundStackingDeformation>(Owner);
                // The whole table count vector goes over in one call.
                t_deformation?.Call_SetTheGridTable(value);
            }) ;

            // Because goodsName is subscribed before goodsSize, the looked-up size is stored
            // first, and goodsSize's subscriber sends it when it attaches.
            goodsName.Subscribe(value=> 
            {
                //更新标志位
                GlobalData.isChanged = true;

                var t_deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<ECS.DeformationFuncs.GroundStackingDeformation>(Owner);
                t_deformation?.Call_SetTheGoodsName(value);
                //更新默认的货物尺寸
                goodsSize.Value = GetTheGoodsDefaultSize(value);
            }); 

            goodsSize.Subscribe(value=> 
            { 
                //更新标志位
                GlobalData.isChanged = true;

                var t_deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<DeformationFuncs.GroundStackingDeformation>(Owner);
                t_deformation?.Call_SetTheGoodsSize(value);
            });

            goodsDir.Subscribe(value=> 
            { 
                //更新标志位
                GlobalData.isChanged = true;

                var t_deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<ECS.DeformationFuncs.GroundStackingDeformation>(Owner);
                t_deformation?.Call_SetTheGoodsDir(value);
            });

            goodsRetentionRate.Subscribe(value=> 
            {
                //更新标志位
                GlobalData.isChanged = true;

                var t_deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<DeformationFuncs.GroundStackingDeformation>(Owner);
                t_deformation?.Call_SetTheGoodsRetentionRate(value);
            });

        }

        public override void OnEnable(Entity t_entity)
        {
            base.OnEnable(t_entity);

            // Every enable brings the parameters back to their defaults.
            OnResetTheDeformationToDefault();
        }

        /// <summary>
        /// Order matters here. goodsName's subscriber writes the CSV default size into goodsSize,
        /// and the explicit goodsSize after it then replaces that with (100, 135, 120). Values
        /// already equal to their defaults do not notify.
        /// </summary>
        public void OnResetTheDeformationToDefault()
        {
            goodsRetentionRate.Value = 0;
            gridTable.Value = Vector3Int.one;
            goodsName.Value = "塑料托盘-料箱垛";
            goodsSize.Value = new Vector3Int(100, 135, 120);
            goodsDir.Value = 0;
        }


        //通过Ruler的刻度创建正值or负值
        public void Call_SetTheUIParameter(string t_ParameterName, string t_value, bool t_OffsetDir)
        {
            // A true t_OffsetDir adds the step and false subtracts it, with no bound. Unparsed
            // numbers give a step of 0 and leave the value unchanged, and unknown names fall
            // through.
            switch (t_ParameterName)
            {
               
                //货物尺寸
                case "goodsSize":
                    {
                        var _offset = GlobalMath.TransformStringToVec3Int(t_value);
                        //呼应滚轮方向
                        goodsSize.Value = t_OffsetDir ? goodsSize.Value + _offset : goodsSize.Value - _offset;
                        break;
                    }
                //地堆货架货架数目
                case "gridTable":
                    {
                        var _offset = GlobalMath.TransformStringToVec3Int(t_value);
                        //呼应滚轮方向
                        gridTable.Value = t_OffsetDir ?
                        gridTable.Value + _offset : gridTable.Value - _offset;
                        break;
                    }
                //货物种类
                case "goodsName":
                    {
                        // Comma-separated names: true takes the second entry and false the first.
                        // Fewer than two entries with a true direction throws
                        // IndexOutOfRangeException.
                        var _goodsDatas = t_value.Split(",");
                        //呼应滚轮方向
                        goodsName.Value = t_OffsetDir ?
                        _goodsDatas[1] : _goodsDatas[0];
                        break;
                    }
                //货物摆放径向
                case "goodsDir":
                    {
                        // The direction is stepped arithmetically like the counts and is not
                        // wrapped or limited here.
                        int.TryParse(t_value, out var t_offset);
                        //呼应滚轮方向
                        goodsDir.Value = t_OffsetDir ?
                        goodsDir.Value + t_offset : goodsDir.Value - t_offset;
                        break;
                    }

                //货位存货数量
                case "goodsRetentionRate":
                    {
                        int.TryParse(t_value, out var _offset);
                        //呼应滚轮方向
                        goodsRetentionRate.Value = t_OffsetDir ?
                        goodsRetentionRate.Value + _offset : goodsRetentionRate.Value - _offset;
                        break;
                    }
            }
        }

        //获取货物的默认尺寸数据
        public Vector3Int GetTheGoodsDefaultSize(string t_goodsName)
        {
            // Single quotes in the name are doubled for the DataTable.Select filter. The first
            // match's ID is then the primary key looked up in the TransformComponent table.
            var t_rows = CsvReader.Instance
                .ReadCsvFile(CsvReader.TableType.Models).Select("NAME = '" + t_goodsName?.Replace("'", "''") + "'");

            // A missing goods row or size row logs an error and returns (1, 1, 1).
            if (t_rows == null || t_rows.Length == 0)
            {
                SepLog.Log(LogCategory.Error,"未找到货物尺寸数据！");
                return Vector3Int.one;
            }
    
            string t_ID = t_rows[0]["ID"].ToString();
            var t_behaviour = CsvReader.Instance.
                ReadCsvFile(CsvReader.TableType.TransformComponent).Rows.Find(t_ID);
    
            if (t_behaviour == null)
            {
                SepLog.Log(LogCategory.Error,"未找到货物尺寸数据！");
                return Vector3Int.one;
            }

            var _size = Vector3Int.one;

            // An unparsable size cell gives 0 on that axis. For example, SizeY "x" with the others
            // "100" and "120" yields (100, 0, 120).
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
