/*
 * Manages goods models with a reuse pool: _Goods holds active goods parented under this manager,
 * and _uselessGoods holds parked goods parented under the scene object "PoolRoot". Goods are
 * either cloned by prefab name or built from a row of the CSV Models table whose TYPE is 'goods',
 * with the prefab name in the row's third column. Call_GetTheUselessGoods reuses the most recently
 * parked goods, or builds one from the first goods row when the pool is empty. OnInitialized must
 * run first, since it creates both lists, finds PoolRoot and caches the goods rows.
 */
using System.Collections.Generic;
using System.Data;
using UnityEngine;

namespace PreviewMode.Model
{
    public class GoodsManager : BaseModelManager
    {
        public List<BaseGoods> _Goods { get; protected set; }
        /// <summary>
        /// Parked goods; the last one added is the first one reused.
        /// </summary>
        private List<BaseGoods> _uselessGoods;
        private Transform poolRootObj;

        /// <summary>
        /// Goods rows of the Models table in table order; a goods index selects one of them.
        /// </summary>
        protected DataRow[] r_DataRows;
        /// <summary>
        /// One row's cells as strings, sized to the table's column count and overwritten on every
        /// read.
        /// </summary>
        protected string[] _tableData;

        /// <summary>
        /// 初始化配置模型
        /// </summary>
        /// <param name="t_transformGizmos">拖动轴</param>
        public void OnInitialized(TransformGizmos t_transformGizmos)
        {
            modelLayer = LayerMask.NameToLayer("Model");

            _Goods = new List<BaseGoods>(2);
            _uselessGoods = new List<BaseGoods>(2);
            // A scene object named "PoolRoot" must exist when this runs.
            poolRootObj = GameObject.Find("PoolRoot").transform;
            OnInitializedGoodsTableData();
        }

        public override BaseModel Call_CreateTheModel(string t_modelName)
        {
            return Call_CloneTheEquipment(t_modelName);
        }

        public override BaseModel Call_CloneTheModel(ModelData t_modelData)
        {
            return Call_CloneTheEquipment(t_modelData._Name);
        }

        /// <summary>
        /// 动态创建配置模型
        /// </summary>
        /// <param name="t_goodsIndex">商品序号</param>
        public BaseGoods Call_CreateEquipment(int t_goodsIndex)
        {
            ReadTheGoodsTable(t_goodsIndex);
            // Index 0, for example, fills the buffer from the first goods row, and its third cell
            // is cloned as the prefab name.
            BaseGoods _equipment = Call_CloneTheEquipment(_tableData[2]);

            return _equipment;
        }

        public BaseGoods Call_CloneTheEquipment(string t_goodsName)
        {
            GameObject _goodsObj = Singleton<AssetLoader>.Instance.Clone("Scence1", t_goodsName);
            SetModelObjLayerMask(_goodsObj, modelLayer);
            _goodsObj.transform.SetParent(transform);
            ModelData _goodsData = _goodsObj.GetComponent<ModelData>();
            // The wrapper class is created by the name stored in the clone's ModelData.
            BaseGoods _equipment = (BaseGoods)GameEntry.Instance._Assembly.CreateInstance(_goodsData._ClassName);
            _equipment.Initialized(this, _goodsObj, _goodsData);
            _Goods.Add(_equipment);

            return _equipment;
        }

        public BaseGoods Call_GetTheUselessGoods()
        {
            if (_uselessGoods.Count == 0)
            {
                // With an empty pool, fresh goods are built from the first goods row.
                return Call_CreateEquipment(0);
            }
            // The goods is taken from the end, moved back under this manager and listed as active
            // again.
            BaseGoods _goods = _uselessGoods[_uselessGoods.Count - 1];
            _goods.selfObj.transform.SetParent(transform);
            _uselessGoods.RemoveAt(_uselessGoods.Count - 1);
            _Goods.Add(_goods);

            return _goods;
        }

        public void Call_SetTheGoodsToUselessGoods(BaseGoods t_goods)
        {
            // Only the first match from the end is removed, and the goods is parked even if no
            // entry matched.
            for (int i = _Goods.Count - 1; i > -1; i--)
            {
                if (IsTheSameModel(t_goods, _Goods[i]))
                {
                    _Goods.RemoveAt(i);
                    break;
                }
            }
            t_goods.selfObj.transform.SetParent(poolRootObj.transform);
            _uselessGoods.Add(t_goods);
        }

        public void Call_SetTheAllGoodsToUselessGoods()
        {
            // Walking backwards keeps the indices valid while removing, so the last active goods
            // enters the pool first.
            for (int i = _Goods.Count - 1; i > -1; i--)
            {
                _Goods[i].selfObj.transform.SetParent(poolRootObj.transform);
                _uselessGoods.Add(_Goods[i]);
                _Goods.RemoveAt(i);
            }
        }

        /// <summary>
        /// 在场景中移除配置模型
        /// </summary>
        public void Call_RemoveModel(BaseGoods t_goods)
        {
            for (int i = _Goods.Count - 1; i > -1; i--)
            {
                BaseGoods _tempModel = _Goods[i];
                if (IsTheSameModel(t_goods, _tempModel))
                {
                    t_goods._IsSelected = false;
                    _Goods.RemoveAt(i);
                    break;
                }
            }
            // Unlike parking, this destroys the object outright.
            Object.DestroyImmediate(t_goods.selfObj);
            t_goods = null;
        }

        public override void Call_ClearAllModels()
        {
            base.Call_ClearAllModels();

            foreach (var VARIABLE in _Goods)
            {
                VARIABLE.Call_ClearTheModelsInfo();
            }
            // Pooled goods in _uselessGoods are left as they are.
            _Goods.Clear();
        }

        private void OnInitializedGoodsTableData()
        {
            // The Models table is read twice: once for its column count and once for its goods
            // rows.
            _tableData = new string[Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.Models).Columns.Count];
            r_DataRows = Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.Models).Select("TYPE = 'goods'");
        }

        private void ReadTheGoodsTable(int t_goodsIndex)
        {
            for (int i_data = 0; i_data < _tableData.Length; i_data++)
            {
                // t_goodsIndex must be within r_DataRows; each cell is converted to its string
                // form.
                _tableData[i_data] = r_DataRows[t_goodsIndex][i_data].ToString();
            }
        }
    }
}
