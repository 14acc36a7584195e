/*
 * Creates goods objects from asset clones and keeps two lists: _Goods for goods in use, and
 * _uselessGoods as a pool of spare ones parked under the scene object named "PoolRoot". Goods are
 * built like equipment: the GameObject is cloned, put on modelLayer under this manager, and its
 * behaviour class is created by the name on its ModelData component. Creation by index reads a row
 * of the goods table, which is the Models CSV rows with TYPE = 'goods', and uses column 2 of that
 * row as the model name. Taking from an empty pool falls back to row 0.
 */
using System.Data;
using System.Collections.Generic;
using UnityEngine;


namespace EditorMode.Model
{
    public class GoodsManager : BaseModelManager
    {
        public List<BaseGoods> _Goods { get; protected set; }

        private List<BaseGoods> _uselessGoods;

        private Transform poolRootObj;

        protected DataRow[] r_DataRows;

        protected string[] _tableData;


        public override void OnInitialized( TransformGizmos t_transformGizmos )
        {
            base.OnInitialized(t_transformGizmos);
            _Goods = new List<BaseGoods>(2);

            _uselessGoods = new List<BaseGoods>(2);

            // GameObject.Find returns null when no active object named "PoolRoot" exists, and
            // reading .transform then throws, so that object must be in the scene.
            poolRootObj = GameObject.Find("PoolRoot").transform;

            OnInitializedGoodsTableData();
        }

        public override BaseModel Call_CreateTheModel( string t_modelName )
        {
            return Call_CreateTheGoods(t_modelName);
        }

        public override BaseModel Call_CloneTheModel( ModelData t_modelData )
        {
            return Call_CloneTheGoods(t_modelData._Name);
        }

        /// <summary>
        /// 创建物品
        /// </summary>
        public BaseGoods Call_CreateTheGoods( string t_modelName )
        {
            return Call_CloneTheGoods(t_modelName);
        }

        /// <summary>
        /// 创建物品
        /// </summary>
        public BaseGoods Call_CreateTheGoods( int t_goodsIndex )
        {
            // ReadTheGoodsTable fills the shared _tableData buffer, so column 2 is read right
            // after, before any other lookup overwrites it.
            ReadTheGoodsTable(t_goodsIndex);

            return Call_CloneTheGoods(_tableData[2]);
        }

        /// <summary>
        /// 克隆物品
        /// </summary>
        public BaseGoods Call_CloneTheGoods( string t_goodsName )
        {
            GameObject _goodsObj = Singleton<AssetLoader>.Instance.Clone("Scence1", t_goodsName);
            SetModelObjLayerMask(_goodsObj, modelLayer);

            _goodsObj.transform.SetParent(transform);

            ModelData _goodsData = _goodsObj.GetComponent<ModelData>();

            BaseGoods _goods = (BaseGoods)GameEntry.Instance._Assembly.CreateInstance(_goodsData._ClassName);
            _goods.Initialized(this, _goodsObj, _goodsData);
            _goods._ID = _allCreateNum;
            ++_allCreateNum;
            _Goods.Add(_goods);

            return _goods;
        }

        /// <summary>
        /// 获取可用的物资
        /// </summary>
        public BaseGoods Call_GetTheUselessGoods( )
        {
            // An empty pool creates a new goods from table row 0. Otherwise the last pooled item
            // is reused: it moves back under this manager and is listed in _Goods again, with its
            // other transform values left as they were.
            if( _uselessGoods.Count == 0 )
            {
                return Call_CreateTheGoods(0);
            }

            BaseGoods _goods = _uselessGoods[_uselessGoods.Count - 1];
            _goods.selfObj.transform.SetParent(transform);

            _uselessGoods.RemoveAt(_uselessGoods.Count - 1);

            _Goods.Add(_goods);

            return _goods;
        }

        /// <summary>
        /// 设置物品为不可用物品池中
        /// </summary>
        public void Call_SetTheGoodsToUselessGoods( BaseGoods t_goods )
        {
            // 去除 老物品 _Goods 注册信息
            for( int _i = _Goods.Count - 1; _i > -1; _i-- )
            {
                if( IsTheSameModel(t_goods, _Goods[_i]) )
                {
                    _Goods.RemoveAt(_i);
                    break;
                }
            }

            // 添加 物品到池对象 下
            t_goods.selfObj.transform.SetParent(poolRootObj.transform);
            // 添加 新物品 _UselessGoods 注册信息
            _uselessGoods.Add(t_goods);
        }

        public void Call_SetTheAllGoodsToUselessGoods( )
        {
            // Walks backwards so RemoveAt does not shift unvisited items. The pool receives them
            // in reverse, so _Goods [A, B, C] makes the pool [C, B, A], and the next reuse returns
            // A.
            for( int _i = _Goods.Count - 1; _i > -1; _i-- )
            {
                // 添加 物品到池对象 下
                _Goods[_i].selfObj.transform.SetParent(poolRootObj.transform);
                // 添加 新物品 _UselessGoods 注册信息
                _uselessGoods.Add(_Goods[_i]);
                // 去除 老物品 _Goods 注册信息
                _Goods.RemoveAt(_i);
            }
        }


        /// <summary>
        /// 删除物品
        /// </summary>
        public void Call_RemoveModel( BaseGoods t_goods )
        {
            for( int _i = _Goods.Count - 1; _i > -1; _i-- )
            {
                BaseGoods _goods = _Goods[_i];
                if( IsTheSameModel(t_goods, _goods) )
                {
                    t_goods._IsSelected = false;
                    _Goods.RemoveAt(_i);
                    break;
                }
            }

            // Destroys the GameObject whether or not a matching entry was found in _Goods.
            GameObject.DestroyImmediate(t_goods.selfObj);
            t_goods = null;
        }

        /// <summary>
        /// 删除所有物品
        /// </summary>
        public override void Call_ClearAllModels( )
        {
            base.Call_ClearAllModels();

            foreach( BaseGoods _tempGoods in _Goods )
            {
                _tempGoods.Call_ClearTheModelsInfo();
            }

            _Goods.Clear();
        }

        private void OnInitializedGoodsTableData( )
        {
            // _tableData is sized to the Models table's column count, so one row's cells fit
            // exactly. r_DataRows keeps only rows whose TYPE column equals 'goods', and goods
            // indexes count within that filtered set.
            _tableData = new string[Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.Models).Columns.Count];
            r_DataRows = Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.Models).Select("TYPE = 'goods'");
        }

        private void ReadTheGoodsTable( int t_goodsIndex )
        {
            // Copies every cell of row t_goodsIndex as text; an index past r_DataRows.Length
            // throws IndexOutOfRangeException.
            for( int _i = 0; _i < _tableData.Length; _i++ )
            {
                _tableData[_i] = r_DataRows[t_goodsIndex][_i].ToString();
            }
        }
    }
}
