/*
 * Keeps the editable parameters of a ground-stacked shelf unit as reactive properties and pushes
 * each change straight into the scene. Each subscriber sets GlobalData.isChanged and forwards its
 * value, scaled where needed, to the GroundShelvesDeformation that the DeformationSystem holds for
 * Owner. Call_SetTheUIParameter turns ruler-step text into increments or decrements of those
 * properties. Choosing a goods name loads that goods' default size from the Models and
 * TransformComponent CSV tables, and that size then flows on to the goods size subscriber.
 */
using System;
using System.Data;
using DG.Tweening;
using ECS.DeformationFuncs;
using Unity.Mathematics;
using UniRx;
using UnityEngine;

namespace ECS
{
    public class GroundShelves_DefComponent : BaseComponent
    {
        #region ReactiveProperty

        //不需要通过SetValue，直接修改场景呈现
        //地堆货架货物种类
        public ReactiveProperty<string> goodsName = new("塑料托盘-料箱垛");

        //货位存货数量
        public ReactiveProperty<int> goodsRetentionRate = new(0);

        //地堆货架空间
        public ReactiveProperty<Vector3Int> gridSize = new(new Vector3Int(250, 120, 190));

        //货物size
        public ReactiveProperty<Vector3Int> goodsSize = new(new Vector3Int(100, 135, 120));

        //地堆货架货架数目
        public ReactiveProperty<Vector3Int> gridTable = new(Vector3Int.one);

        //货架层间距
        public ReactiveProperty<int> _shelvesInterval = new(510);

        #endregion

        /// <summary>
        /// Subscribing to a ReactiveProperty delivers its current value at once, so every handler
        /// below runs during initialization. The defaults reach the deformation if one is already
        /// registered for Owner, and the flag is set either way; when none is found, only the ?.
        /// calls are skipped.
        /// </summary>
        public override void OnInitialize(Entity t_entity)
        {
            base.OnInitialize(t_entity);

            gridSize.Subscribe(value => 
            {
                //更新标志位
                GlobalData.isChanged = true;

                var t_deformation =
                    Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<GroundShelvesDeformation>(Owner);
                // Integer sizes are scaled by 0.01 before they reach the deformation, so the
                // default (250, 120, 190) arrives as (2.5, 1.2, 1.9).
                var t_size = new Vector3(value.x * 0.01f, value.y * 0.01f, value.z * 0.01f);
                t_deformation?.Call_SetGridSizeOfShelves(t_size);
            });
            
            gridTable.Subscribe(value => 
            {
                //更新标志位
                GlobalData.isChanged = true;

                var t_deformation =
                    Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<GroundShelvesDeformation>(Owner);
                // The table count goes over as three separate calls, x then y then z.
                t_deformation?.Call_SetGridTableXOfShelves(value.x);
                t_deformation?.Call_SetGridTableYOfShelves(value.y);
                t_deformation?.Call_SetGridTableZOfShelves(value.z);
            });

            _shelvesInterval.Subscribe(value=> 
            { 
                //更新标志位
                GlobalData.isChanged = true;

                var t_deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<GroundShelvesDeformation>(Owner);
                //减少地堆货架货架间距
                t_deformation?.Call_SetTheShelvesInterval(value * 0.01f);
            }) ;

            // goodsName is subscribed before goodsSize, so at initialization the looked-up size is
            // stored before goodsSize's subscriber exists, and that subscriber sends it when it
            // attaches. Later, assigning goodsSize here fires its subscriber only if the size
            // differs.
            goodsName.Subscribe(value=> 
            {
                //更新标志位
                GlobalData.isChanged = true; 

                var t_deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<GroundShelvesDeformation>(Owner);
                t_deformation?.Call_SetTheShelvesGoodsName(value);
                //更新默认的货物尺寸
                goodsSize.Value = GetTheGoodsDefaultSize(value);
            }); 

            goodsSize.Subscribe(value=> 
            { 
                //更新标志位
                GlobalData.isChanged = true; 
                
                var t_deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<GroundShelvesDeformation>(Owner);
                t_deformation?.Call_SetGoodsSizeOfShelves(goodsSize.Value);
            }) ;

            goodsRetentionRate.Subscribe(value=> 
            { 
                //更新标志位
                GlobalData.isChanged = true;

                var t_deformation = Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<GroundShelvesDeformation>(Owner);
                // No count is passed; the deformation is only told to update its goods.
                t_deformation?.Call_UpdateTheNumOfGoods();
            });
        }

        /// <summary>
        /// An assignment notifies only when the value differs from the current one, so only changed
        /// parameters are re-sent. goodsSize is not set here; it changes only through the goodsName
        /// subscriber when the name actually changes.
        /// </summary>
        public void OnResetTheDeformationToDefault()
        {
            goodsRetentionRate.Value = 0;
            gridSize.Value = new Vector3Int( 250, 120, 190);
            gridTable.Value = Vector3Int.one;
            _shelvesInterval.Value = 510;
            goodsName.Value = "塑料托盘-料箱垛";
        }

        //通过Ruler的刻度创建正值or负值
        public void Call_SetTheUIParameter(string t_ParameterName, string t_value, bool t_OffsetDir)
        {
            // A true t_OffsetDir adds the parsed step and false subtracts it, with no bound
            // applied. A parameter name that matches no case changes nothing.
            switch (t_ParameterName)
            {
                //地堆货架空间的尺寸
                case "gridSize":
                    {
                        var _offset = GlobalMath.TransformStringToVec3Int(t_value);
                        //呼应滚轮方向
                        gridSize.Value = t_OffsetDir ?
                        gridSize.Value + _offset : gridSize.Value - _offset;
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

                //地堆货架货架间距（备选）
                case "_shelvesInterval":
                    {
                        // Text that does not parse leaves the step at 0, so the value stays equal
                        // and no subscriber runs.
                        int.TryParse(t_value, out var _offset);
                        //呼应滚轮方向
                        _shelvesInterval.Value = t_OffsetDir ?
                        _shelvesInterval.Value + _offset : _shelvesInterval.Value - _offset;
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
                //货物种类
                case "goodsName":
                    {
                        // The text holds comma-separated names: true picks the second entry and
                        // false the first. With fewer than two entries, a true direction throws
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
                        var _offset = GlobalMath.TransformStringToVec3Int(t_value);
                        //呼应滚轮方向
                        goodsSize.Value = t_OffsetDir ? goodsSize.Value + _offset : goodsSize.Value - _offset;
                        break;
                    }
            }
        }

        //获取货物的默认尺寸数据
        public Vector3Int GetTheGoodsDefaultSize(string t_goodsName)
        {
            // Single quotes in the name are doubled so the name stays one quoted literal in the
            // DataTable.Select filter. The first matching row's ID is then looked up as a primary
            // key with Rows.Find in the TransformComponent table.
            var t_rows = CsvReader.Instance
                .ReadCsvFile(CsvReader.TableType.Models).Select("NAME = '" + t_goodsName?.Replace("'", "''") + "'");

            // Either lookup failing logs an error and yields (1, 1, 1).
            if (t_rows == null || t_rows.Length == 0)
            {
                SepLog.Log(LogCategory.Error, "未找到货物尺寸数据！");
                return Vector3Int.one;
            }

            string t_ID = t_rows[0]["ID"].ToString();
            var t_behaviour = CsvReader.Instance.
                ReadCsvFile(CsvReader.TableType.TransformComponent).Rows.Find(t_ID);

            if (t_behaviour == null)
            {
                SepLog.Log(LogCategory.Error, "未找到货物尺寸数据！");
                return Vector3Int.one;
            }

            var _size = Vector3Int.one;
            
            // A size cell that does not parse leaves that axis at 0, not 1. For example, SizeX
            // "100", SizeY "abc" and SizeZ "120" give (100, 0, 120).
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
