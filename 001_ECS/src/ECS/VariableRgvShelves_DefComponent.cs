/*
 * Holds the layout of a variable RGV shelf as UniRx reactive values and forwards each change to
 * the owner's VariableRgvShelvesDeformation. The layout covers goods, levels, rows, aisles,
 * per-aisle column counts, leg height and car count. Each subscription marks GlobalData.isChanged
 * and calls a deformation setter, skipping the call when no deformation is registered. Changing
 * the aisle count also resizes colsGridNumber, and changing the goods name looks up a default
 * goods size. isInit gates the first full goods update, and OnResetTheDeformationToDefault
 * restores initial values in a dependent order.
 */
using ECS.DeformationFuncs;
using System.Collections.Generic;
using System.Data;
using UniRx;
using UnityEngine;

namespace ECS
{
    /// <summary>
    /// 可变RGV货架的构形数据
    /// </summary>
    public class VariableRgvShelves_DefComponent : BaseComponent
    {

        #region 基本参数

        public ReactiveProperty<string> goodsName = new ReactiveProperty<string>("塑料托盘-料箱垛");
        public ReactiveProperty<int> goodsRetentionRate = new ReactiveProperty<int>(0);
        public ReactiveProperty<Vector3Int> goodsSize = new ReactiveProperty<Vector3Int>(new Vector3Int(100, 135, 120));

        #endregion
        #region 货架参数
        public ReactiveProperty<int> levelNumber = new ReactiveProperty<int>(1);
        public ReactiveProperty<int> rowsNumber = new ReactiveProperty<int>(3);
        public ReactiveProperty<int> aisleNumber = new ReactiveProperty<int>(1);
        /// <summary>
        /// 该列中塑料托盘垛的数量，与aisleNumber绑定
        /// </summary>
        public ReactiveCollection<int> colsGridNumber = new ReactiveCollection<int>(new List<int>(20) { 1, 7 });

        public ReactiveProperty<int> shelvesLegsHeight = new ReactiveProperty<int>(55);
        /// <summary>
        /// 存储格子信息
        /// </summary>
        public struct VariableRgvShelvesGridInfo
        {
            public int _aisleIndex;
            public int _girdRow;
            public int _girdCol;
            public int _girdLevel;
            /// <summary>
            /// Equal only when aisle, row, column and level all match. GetHashCode combines the
            /// same four fields, so equal values hash alike, as hashed collections require.
            /// </summary>
            public bool Equals(VariableRgvShelvesGridInfo other)
            {
                return _aisleIndex == other._aisleIndex && _girdRow == other._girdRow && _girdCol == other._girdCol && _girdLevel == other._girdLevel;
            }
            public override bool Equals(object obj)
            {
                // Null or any other type compares unequal.
                if (obj is VariableRgvShelvesGridInfo)
                {
                    VariableRgvShelvesGridInfo other = (VariableRgvShelvesGridInfo)obj;
                    return Equals(other);
                }
                return false;
            }
            public override int GetHashCode()
            {
                return System.HashCode.Combine(_aisleIndex, _girdRow, _girdCol, _girdLevel);
            }
        }
        #endregion

        #region 小车参数
        [Range(100, 350)]
        /// <summary>
        /// 母车的最高速度
        /// </summary>
        public IntReactiveProperty ParentCarMaxSpeed = new IntReactiveProperty(150);

        [Range(50, 200)]
        /// <summary>
        /// 子车的最高速度
        /// </summary>
        public IntReactiveProperty ChildCarMaxSpeed = new IntReactiveProperty(100);

        /// <summary>
        /// 小车数量
        /// </summary>
        public IntReactiveProperty carCnt = new IntReactiveProperty(1);
        /// <summary>
        /// 货物分层数
        /// </summary>
        public int levelCnt;
        #endregion

        #region 其他
        /// <summary>
        /// Assigning true triggers the goods update in the subscription below. Assigning false only
        /// stores the value.
        /// </summary>
        public BoolReactiveProperty isInit = new BoolReactiveProperty(false);

        /// <summary>
        /// 判断是从二进制添加还是通过改变UI滑条改变值
        /// </summary>
        public bool isAddFromBinaryFileOrChanged = false;

        #endregion
        public override void OnInitialize(Entity entity)
        {
            // Every subscription below emits its current value immediately, so each handler runs
            // once during this call with the initial values.
            base.OnInitialize(entity);
            //基本参数订阅
            levelNumber.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<VariableRgvShelvesDeformation>(Owner)?.
                    Call_SetTheLevelNumber(value);
            });
            rowsNumber.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<VariableRgvShelvesDeformation>(Owner)?.
                    Call_SetTheRowsNumber(value);
            });
            aisleNumber.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                //巷道数量增加
                if (colsGridNumber.Count < aisleNumber.Value + 1)
                {
                    // When the list grows, new aisles copy the last column count. For example, {1,
                    // 7} with aisleNumber 3 gets 3 + 1 - 2 = 2 additions and becomes {1, 7, 7, 7}.
                    int t_addCnt = aisleNumber.Value + 1 - colsGridNumber.Count;
                    int t_girdCol = colsGridNumber[colsGridNumber.Count - 1];
                    for (int i = 0; i < t_addCnt; i++)
                    {
                        colsGridNumber.Add(t_girdCol);
                    }
                }
                else//巷道数量减少
                {
                    // When the list shrinks, entries are removed from the end down to aisleNumber
                    // + 1. The Min caps removals at Count - 1, so at least one entry always
                    // remains. Going from {1, 7, 7, 7} to aisleNumber 1 removes min(3, 2) = 2,
                    // while aisleNumber 0 or below leaves {1}.
                    var t_removeNum = Mathf.Min(colsGridNumber.Count - 1, colsGridNumber.Count - 1 - aisleNumber.Value);
                    for (int i = 0; i < t_removeNum; i++)
                    {
                        colsGridNumber.RemoveAt(colsGridNumber.Count - 1);
                    }
                }
                // The list is resized before the deformation receives the new aisle count. Add and
                // RemoveAt raise no replace event, so the colsGridNumber handler below does not
                // run for them.
                Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<VariableRgvShelvesDeformation>(Owner)?.
                    Call_SetTheAisleNumber(value);
            });
            // Only in-place element assignments reach this handler. The flag is set on every
            // replace, but the deformation is called only when the number actually changed.
            colsGridNumber.ObserveReplace().Subscribe(replaceEvent =>
            {
                GlobalData.isChanged = true;
                // 当替换操作发生 判断数值是否有不同
                if (replaceEvent.OldValue != replaceEvent.NewValue)
                {
                    Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<VariableRgvShelvesDeformation>(Owner)?.
                        Call_SetTheColsGridNumber();
                }
            });
            shelvesLegsHeight.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                // Leg height is stored in hundredths, so the default 55 arrives as 0.55f.
                Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<VariableRgvShelvesDeformation>(Owner)?.
                    Call_SetTheShelvesLegs(((float)value) * 0.01f);
            });
            goodsName.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<VariableRgvShelvesDeformation>(Owner)?.
                    Call_SetTheShelvesGoodsName(value);
                // A name change also replaces goodsSize with the size looked up for that name,
                // which fires the goodsSize subscription. A failed lookup yields (1,1,1).
                goodsSize.Value = GetTheGoodsDefaultSize(value);
            });
            goodsSize.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<VariableRgvShelvesDeformation>(Owner)?.
                    Call_SetGoodsSizeOfShelves(goodsSize.Value);
            });
            goodsRetentionRate.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                // The new rate itself is not passed; the deformation is only asked to update the
                // goods. Likewise, the car count handler below only requests an update.
                Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<VariableRgvShelvesDeformation>(Owner)?.
                    Call_UpdateTheNumOfGoods(false, false);
            });

            //小车数量
            carCnt.Subscribe(value =>
            {
                GlobalData.isChanged = true;
                UnityEngine.Debug.Log("小车数量：" + value.ToString());
                Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<VariableRgvShelvesDeformation>(Owner)?.
                    Call_UpdateTheNumOfCars();
            });
            //接口
            isInit.Subscribe(value =>
            {
                if (value)//构建缩放层数文本等，以及使用default参构形数更新货物摆放
                {
                    Coordinator.Instance.GetSystem<DeformationSystem>().GetDeformationFunction<VariableRgvShelvesDeformation>(Owner)?.
                        Call_UpdateTheNumOfGoods(true,false);
                }
            });
        }

        /// <summary>
        /// 将变形参数尽可能 归到模型初始状态
        /// </summary>
        public void OnResetTheDeformationToDefault()
        {
            // isInit is cleared first, so a later assignment of true fires its subscription again.
            isInit.Value = false;
            goodsRetentionRate.Value = 0;
            levelNumber.Value = 1;
            rowsNumber.Value = 3;
            // aisleNumber must be set before indexes 0 and 1 are written. Its handler resizes
            // colsGridNumber to two entries, so both indexes exist even if the list had shrunk to
            // one.
            aisleNumber.Value = 1;
            colsGridNumber[0] = 1;
            colsGridNumber[1] = 7;
            shelvesLegsHeight.Value = 55;
            goodsName.Value = "塑料托盘-料箱垛";
            // Assigned after goodsName, so the default size replaces whatever the name handler
            // looked up. It also covers the case where the name was unchanged and no lookup ran.
            goodsSize.Value = new Vector3Int(100, 135, 120);
            isAddFromBinaryFileOrChanged = false;
        }



        /// <summary>
        /// Each case parses t_value as an offset that t_OffsetDir adds (true) or subtracts (false),
        /// and unparsable text steps by 0. goodsName takes a comma-separated pair and picks the
        /// second name for true, the first for false. For example, aisleNumber 1 with "1" and true
        /// becomes 2, which grows colsGridNumber to three entries.
        /// </summary>
        public void Call_SetTheUIParameter(string t_ParameterName, string t_value, bool t_OffsetDir)
        {
            switch (t_ParameterName)
            {
                case "levelNumber":
                    int lNOffset = 0;
                    int.TryParse(t_value, out lNOffset);
                    levelNumber.Value = t_OffsetDir ? levelNumber.Value + lNOffset : levelNumber.Value - lNOffset;
                    break;

                case "rowsNumber":
                    int rNOffset = 0;
                    int.TryParse(t_value, out rNOffset);
                    rowsNumber.Value = t_OffsetDir ? rowsNumber.Value + rNOffset : rowsNumber.Value - rNOffset;
                    break;

                case "aisleNumber":
                    int gridNum = 0;
                    int.TryParse(t_value, out gridNum);
                    aisleNumber.Value = t_OffsetDir ? aisleNumber.Value + gridNum : aisleNumber.Value - gridNum;
                    break;

                // colsGridNumber 这个集合不处理，但是可以根据 aisleNumber 的赋值进行赋值

                case "shelvesLegsHeight":
                    int heightOffset = 0;
                    int.TryParse(t_value, out heightOffset);
                    shelvesLegsHeight.Value = t_OffsetDir
                        ? shelvesLegsHeight.Value + heightOffset
                        : shelvesLegsHeight.Value - heightOffset;
                    break;

                case "goodsRetentionRate":
                    int goodsOffset = 0;
                    int.TryParse(t_value, out goodsOffset);
                    goodsRetentionRate.Value = t_OffsetDir
                        ? goodsRetentionRate.Value + goodsOffset
                        : goodsRetentionRate.Value - goodsOffset;
                    break;

                case "goodsName":
                    string[] goodsInfo = t_value.Split(",");
                    goodsName.Value = t_OffsetDir ? goodsInfo[1] : goodsInfo[0];
                    break;

                case "goodsSize":
                    Vector3Int offsetSize = GlobalMath.TransformStringToVec3Int(t_value);
                    goodsSize.Value = t_OffsetDir
                        ? goodsSize.Value + offsetSize
                        : goodsSize.Value - offsetSize; 
                    break;

                case "carCnt":
                    int carCntOffset = 0;
                    int.TryParse(t_value, out carCntOffset);
                    carCnt.Value = t_OffsetDir
                        ? carCnt.Value + carCntOffset
                        : carCnt.Value - carCntOffset;
                    break;
            }
        }


        /// <summary>
        /// 获取货物的默认尺寸
        /// </summary>
        public Vector3Int GetTheGoodsDefaultSize(string t_goodsName)
        {
            // Doubles quotes for the DataTable filter and looks up the first match's ID by primary
            // key in the TransformComponent table. A miss in either table returns (1,1,1), and an
            // unparsable size cell gives 0 on that axis.
            DataRow[] goodsRows = CsvReader.Instance.ReadCsvFile(CsvReader.TableType.Models).Select("NAME = '" + t_goodsName?.Replace("'", "''") + "'");

            if (goodsRows == null || goodsRows.Length == 0)
            {
                SepLog.Log(LogCategory.Error, "未找到货物尺寸数据！");
                return Vector3Int.one;
            }

            string goodsID = goodsRows[0]["ID"].ToString();
            DataRow goodsSizeRow = CsvReader.Instance.ReadCsvFile(CsvReader.TableType.TransformComponent).Rows.Find(goodsID);

            if (goodsSizeRow == null)
            {
                SepLog.Log(LogCategory.Error, "未找到货物尺寸数据！");
                return Vector3Int.one;
            }

            Vector3Int newGoodsSize = Vector3Int.one;
            int size = 0;
            int.TryParse(goodsSizeRow["SizeX"].ToString(), out size);
            newGoodsSize.x = size;
            int.TryParse(goodsSizeRow["SizeY"].ToString(), out size);
            newGoodsSize.y = size;
            int.TryParse(goodsSizeRow["SizeZ"].ToString(), out size);
            newGoodsSize.z = size;
            return newGoodsSize;
        }
    }
}
