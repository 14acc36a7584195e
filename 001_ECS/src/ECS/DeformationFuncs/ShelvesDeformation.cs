/*
 * Builds and updates a shelf entity: it reads grid, leg, interval and goods settings from the
 * entity's Shelves_DefComponent and places pooled goods objects under a goods node at slots picked
 * by a seeded random generator. Each slot holds a row, a column, a seat (0 or 1) and a shelf side
 * (0 or 1). Slots are kept in _goodsGridIndex in the same order as the goods node's children, and
 * GetThePosByGrid turns a slot into a local position. OnEnterTheFuncs loads the settings and
 * builds the slot list, and initialization then finds the shelf, goods and direction-plane
 * children by their place in the model hierarchy. Count and table changes add goods from
 * PoolsManager or return them to it while keeping the slot list aligned, and helpers resize the
 * collider, poles and direction plane from the grid.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using ECS;
using UnityEngine;

namespace ECS.DeformationFuncs
{
    /// <summary>
    /// 货架形变
    /// </summary>
    public class ShelvesDeformation : BaseDeformation
    {
        /// <summary>
        /// Fetched once in OnInitialized; ResetTheAdsorption uses it to start a drag move and
        /// auto-bind again.
        /// </summary>
        protected AdsorptionSystem _adsorptionSystem;
        protected AdsorptionSystem.AdsorptionInfo _adsorptionInfo;
        /// <summary>
        /// Looked up from the owning entity on each OnEnterTheFuncs; every setting read below comes
        /// from it.
        /// </summary>
        protected Shelves_DefComponent _shelvesComponent;

        #region 货架

        /// <summary>
        /// The entity's model transform. Child 0 holds the poles, children 1 to _shelvesNum are the
        /// shelves with box colliders, and the goods node and the optional direction plane come
        /// last.
        /// </summary>
        protected Transform shelvesRoot;

        /// <summary>
        /// 一个格子的大小
        /// </summary>
        protected Vector3 gridSize;

        /// <summary>
        /// 货架的格子表格 (x代表横向/y代表纵向)
        /// </summary>
        protected Vector2Int gridTable;

        /// <summary>
        /// 商品默认的尺寸 (x代表横向/y代表纵向/z代表端向)
        /// </summary>
        protected Vector3Int goodsDefaultSize;

        /// <summary>
        /// 货架腿的高度
        /// </summary>
        protected float shelvesLegsHeight;

        /// <summary>
        /// 货架间隔
        /// </summary>
        protected float _shelvesInterval;

        /// <summary>
        /// 针对货架期间进行调整与X轴移动的偏移量
        /// </summary>
        protected float _interfaceOffset;

        /// <summary>
        /// 所有竖直方向上面杆的向量
        /// </summary>
        protected List<Transform> verticalPoleRoots;

        /// <summary>
        /// 当前货架的数量
        /// </summary>
        protected int _shelvesNum;

        /// <summary>
        /// 商品的根节点
        /// </summary>
        protected Transform _goodsRoot;

        /// <summary>
        /// 每个商品的网格信息
        /// </summary>
        protected List<Shelves_DefComponent.ShelvesGridInfo> _goodsGridIndex;

        #endregion

        /// <summary>
        /// Runs once per instance and creates the lists reused across entities; OnEnterTheFuncs
        /// fills them later.
        /// </summary>
        public override void OnInitialized()
        {
            base.OnInitialized();

            _adsorptionSystem = Coordinator.Instance.GetSystem<AdsorptionSystem>();

            // Filled with one pole anchor per shelf by subclasses; UpdateTheModelInterfaces reads
            // index 0 to _shelvesNum - 1.
            verticalPoleRoots = new List<Transform>(2);
            // Entry i describes the slot of goods child i, so every add or remove of a child must
            // be matched here at the same index.
            _goodsGridIndex = new List<Shelves_DefComponent.ShelvesGridInfo>(1000);

            // Extra distance added beyond half the shelf length when UpdateTheModelInterfaces
            // places the end poles.
            _interfaceOffset = 0.1f;
        }

        /// <summary>
        /// Loads the scaled settings and rebuilds the slot list for the current table, so
        /// _goodsGridIndex matches the layout the seed gives.
        /// </summary>
        public override bool OnEnterTheFuncs(TransformComponent t_transC)
        {
            base.OnEnterTheFuncs(t_transC);
            _shelvesComponent = Coordinator.Instance.GetComponent<Shelves_DefComponent>(_selfTransC.Owner);

            // Component lengths are multiplied by 0.01 before use, for example an interval of 50
            // becomes 0.5; GetThePosByGrid applies the same factor itself.
            _shelvesInterval = _shelvesComponent._shelvesInterval.Value * 0.01f;
            shelvesLegsHeight = _shelvesComponent.shelvesLegsHeight.Value * 0.01f;
            gridTable = _shelvesComponent.gridTable.Value;
            gridSize.x = _shelvesComponent.gridSize.Value.x * 0.01f;
            gridSize.y = _shelvesComponent.gridSize.Value.y * 0.01f;
            gridSize.z = _shelvesComponent.gridSize.Value.z * 0.01f;

            // Count = columns × rows × retention rate × 0.04. A table of (5,4) at rate 50 gives
            // 40. At rate 100 it gives 80, which is every slot, since each cell has 2 seats × 2
            // sides = 4.
            int goodsNum = Mathf.RoundToInt(_shelvesComponent.gridTable.Value.x *
                                            _shelvesComponent.gridTable.Value.y *
                                            _shelvesComponent.goodsRetentionRate.Value * 0.04f);
            // Replaces the whole slot list; any goods children already present keep their
            // transforms until a repositioning call runs.
            GenerateShelvesGridInfos(_shelvesComponent, goodsNum);
            return true;
        }

        protected override void InitThisFuncs()
        {
            // The shelf root, goods node, shelf count and goods default size are resolved before
            // the base initialization runs.
            OnInitlaziedShelves();
            base.InitThisFuncs();
        }

        #region - 重写自身方法

        public override bool Call_SetTheSizeOfEntity(Vector3 t_newsize)
        {
            // Direct resizing is refused; the size follows from the grid and is set in
            // UpdateTheShelvsCollider.
            return false;
        }

        public override void OnResetTheDeformationToDefault()
        {
            // Reset is handed to the component, which holds the default values.
            _shelvesComponent.OnResetTheDeformationToDefault();
        }

        #endregion

        #region - 货架初始化(初始化时调用)

        protected virtual void OnInitlaziedShelves()
        {
            // The child indices below depend on whether a direction plane is attached as the last
            // child.
            shelvesRoot = _selfTransC.Owner.ModelTrans;
            if (_selfTransC.IsHadTheMoveDir == 1)
            {
                // With a direction plane the goods node is second to last, and the shelf count is
                // the child count minus the poles, goods and plane nodes.
                _goodsRoot = shelvesRoot.GetChild(shelvesRoot.childCount - 2);
                _shelvesNum = shelvesRoot.childCount - 3;
            }
            else
            {
                // Without a direction plane the goods node is last, so only the poles and goods
                // nodes are subtracted.
                _goodsRoot = shelvesRoot.GetChild(shelvesRoot.childCount - 1);
                _shelvesNum = shelvesRoot.childCount - 2;
            }

            // Used as the divisor for goods scale: a default of 10 and a wanted size of 20 give a
            // scale of 2.
            goodsDefaultSize =
                _shelvesComponent.GetTheGoodsDefaultSize(_shelvesComponent.goodsName.Value);
            // The pole anchor list is emptied on each initialization so it does not carry anchors
            // over from earlier runs.
            verticalPoleRoots.Clear();
        }

        #endregion

        #region - 货架参数调整方法

        /// <summary>
        /// 设置货架网格大小
        /// </summary>
        /// <param name="size"></param>
        public virtual void Call_SetGridSizeOfShelves(Vector3 size)
        {
            CheckAndInitThisFuncs();
        }

        /// <summary>
        /// 设置货架腿的高度
        /// </summary>
        /// <param name="t_newLegsHeight"></param>
        public virtual void Call_SetTheShelvesLegs(float t_newLegsHeight)
        {
            CheckAndInitThisFuncs();
        }

        /// <summary>
        /// 设置货架网格表格X
        /// </summary>
        public virtual void Call_SetGridTableXOfShelves(int t_col)
        {
            CheckAndInitThisFuncs();
        }

        /// <summary>
        /// 设置货架网格表格Y
        /// </summary>
        public virtual void Call_SetGridTableYOfShelves(int t_row)
        {
            CheckAndInitThisFuncs();
        }

        /// <summary>
        /// 设置货架间隔
        /// </summary>
        /// <param name="t_newInterval"></param>
        public virtual void Call_SetTheShelvesInterval(float t_newInterval)
        {
            CheckAndInitThisFuncs();
        }

        #endregion

        #region - 商品调整

        /// <summary>
        /// 更改货架中商品名
        /// </summary>
        /// <param name="t_goodsName"></param>
        public void Call_SetTheShelvesGoodsName(string t_goodsName)
        {
            // The default size is read from the component's stored goods name, not from the
            // argument, so the component must already hold the new name.
            if (_isInited)
            {
                goodsDefaultSize =
                    _shelvesComponent.GetTheGoodsDefaultSize(_shelvesComponent
                        .goodsName
                        .Value);
            }
            else
            {
                CheckAndInitThisFuncs();
            }

            //修改商品预设体
            for (int i = 0; i < _goodsRoot.childCount; i++)
            {
                Transform t = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_goodsName, _goodsRoot);
                Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(false, t);
                Transform trans = _goodsRoot.GetChild(0);
                t.transform.position = trans.transform.position;
                t.transform.rotation = trans.transform.rotation;
                // Scale is reset to one on both objects, so after a rename the goods have unit
                // scale until Call_SetGoodsSizeOfShelves runs again.
                trans.transform.localScale = Vector3.one;
                t.transform.localScale = Vector3.one;
                Singleton<PoolsManager>.Instance.PushObj(trans);
            }
        }

        /// <summary>
        /// 修改商品尺寸
        /// </summary>
        /// <param name="t_newSize"></param>
        public void Call_SetGoodsSizeOfShelves(Vector3Int t_newSize)
        {
            CheckAndInitThisFuncs();
            int childNum = _goodsRoot.childCount;
            // Scale is worked out per axis as new size over default size. A default of (10,20,10)
            // and a new size of (20,20,5) give (2,1,0.5); a zero default axis gives an infinite
            // scale.
            Vector3 goodsScale = new Vector3(t_newSize.x * 1f / goodsDefaultSize.x,
                t_newSize.y * 1f / goodsDefaultSize.y, t_newSize.z * 1f / goodsDefaultSize.z);

            for (int i = 0; i < childNum; i++)
            {
                _goodsRoot.GetChild(i).localScale = goodsScale;
            }
        }

        /// <summary>
        /// 调整商品位置
        /// </summary>
        public void Call_UpdateThePosOfGoods(float t_offset)
        {
            int childNum = _goodsRoot.childCount;
            Vector3 goodsPos = Vector3.zero;
            Transform goodsTrans = null;
            Shelves_DefComponent.ShelvesGridInfo indexInfo;
            for (int i = 0; i < childNum; i++)
            {
                indexInfo = _goodsGridIndex[i];
                goodsTrans = _goodsRoot.GetChild(i);
                goodsPos = goodsTrans.localPosition;
                // Maps shelf side 0 to -1 and side 1 to +1, so the two sides move the same
                // distance in opposite directions along local x.
                goodsPos.x += (indexInfo._shelvesIndex * 2 - 1) * t_offset;
                goodsTrans.localPosition = goodsPos;
            }
        }

        /// <summary>
        /// Puts every goods child back at the exact position its slot gives, undoing any offset
        /// shifts.
        /// </summary>
        public void Call_UpdateThePosOfGoods()
        {
            int childNum = _goodsRoot.childCount;
            Transform goodsTrans = null;
            Shelves_DefComponent.ShelvesGridInfo indexInfo;
            for (int i = 0; i < childNum; i++)
            {
                indexInfo = _goodsGridIndex[i];
                goodsTrans = _goodsRoot.GetChild(i);
                // Child i is paired with entry i, so the list must hold at least as many entries
                // as the goods node has children.
                goodsTrans.localPosition = GetThePosByGrid(indexInfo._girdRow, indexInfo._girdCol, indexInfo._positionIndex,
                    indexInfo._shelvesIndex);
            }
        }

        /// <summary>
        /// 修改商品数量(货物需要按照格子数*保有率生成,暂时值生成在货架上,货架多层，不考虑叠加)
        /// </summary>
        public void Call_UpdateTheNumOfGoods()
        {
            CheckAndInitThisFuncs();

            Vector3 goodsScale;
            if (_goodsRoot.childCount != 0)
            {
                // New goods copy the first existing item's scale; only when there are none is the
                // scale worked out from the component's goods size.
                goodsScale = _goodsRoot.GetChild(0).localScale;
            }
            else
            {
                goodsScale = new Vector3(_shelvesComponent.goodsSize.Value.x * 1f / goodsDefaultSize.x,
                    _shelvesComponent.goodsSize.Value.y * 1f / goodsDefaultSize.y,
                    _shelvesComponent.goodsSize.Value.z * 1f / goodsDefaultSize.z);
            }

            string goodsName = _shelvesComponent.goodsName.Value;
            //需要的商品数量
            int needNum = Mathf.RoundToInt(_shelvesComponent.gridTable.Value.x *
                                           _shelvesComponent.gridTable.Value.y *
                                           _shelvesComponent.goodsRetentionRate.Value * 0.04f);
            if (needNum > _goodsRoot.childCount)
            {
                // 使用固定种子生成一个随机数生成器，以确保每次生成的结果都是相同的
                int newSeed = _shelvesComponent.gridTable.Value.x + _shelvesComponent.gridTable.Value.y * 1000 +
                              (int)_shelvesComponent.Owner.ID * 100000;
                System.Random random = new System.Random(newSeed);
                //进行海量补充
                int i = 0;
                if (_goodsRoot.childCount > 0)
                {
                    // Skips four draws (row, column, seat, side) for every existing item except
                    // the last, to move the generator past the slots already used.
                    for (; i < _goodsRoot.childCount - 1; i++)
                    {
                        random.Next(0, _shelvesComponent.gridTable.Value.y);
                        random.Next(0, _shelvesComponent.gridTable.Value.x);
                        random.Next(0, 2);
                        random.Next(0, 2);
                    }
                    Shelves_DefComponent.ShelvesGridInfo newIndex;
                    // Draws until the draw equals the last stored slot, which leaves the generator
                    // positioned just after it before new slots are drawn.
                    do
                    {
                        newIndex._girdRow = random.Next(0, _shelvesComponent.gridTable.Value.y);
                        newIndex._girdCol = random.Next(0, _shelvesComponent.gridTable.Value.x);
                        newIndex._positionIndex = random.Next(0, 2);
                        newIndex._shelvesIndex = random.Next(0, 2);
                    } while (!newIndex.Equals(_goodsGridIndex[i]));
                    i++;
                }

                // Adds goods until the count is reached; each new slot is drawn again while it
                // matches any stored slot, using the struct's equality.
                while (i < needNum)
                {
                    Shelves_DefComponent.ShelvesGridInfo newIndex;
                    newIndex._girdRow = random.Next(0, _shelvesComponent.gridTable.Value.y);
                    newIndex._girdCol = random.Next(0, _shelvesComponent.gridTable.Value.x);
                    newIndex._positionIndex = random.Next(0, 2);
                    newIndex._shelvesIndex = random.Next(0, 2);
                    while (_goodsGridIndex.Contains(newIndex))
                    {
                        newIndex._girdRow = random.Next(0, _shelvesComponent.gridTable.Value.y);
                        newIndex._girdCol = random.Next(0, _shelvesComponent.gridTable.Value.x);
                        newIndex._positionIndex = random.Next(0, 2);
                        newIndex._shelvesIndex = random.Next(0, 2);
                    }

                    Transform newObj =
                        Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(goodsName, _goodsRoot);
                    Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(false, newObj);
                    newObj.localPosition =
                        GetThePosByGrid(newIndex._girdRow, newIndex._girdCol, newIndex._positionIndex,
                            newIndex._shelvesIndex);

                    // New goods are turned 90 degrees about local y and given the shared scale.
                    newObj.localEulerAngles = new Vector3(0, 90, 0);
                    newObj.localScale = goodsScale;
                    // Appended after the child is created, so entry i keeps matching child i.
                    _goodsGridIndex.Add(newIndex);

                    i++;
                }
            }
            else
            {
                //数量减少的情况
                for (int i = _goodsRoot.childCount - 1; i >= needNum; i--)
                {
                    _goodsRoot.GetChild(i).localScale = Vector3.one;
                    Singleton<PoolsManager>.Instance.PushObj(_goodsRoot.GetChild(i));
                    _goodsGridIndex.RemoveAt(i);
                }
            }
        }
        
        /// <summary>
        /// 在需要的节点中生成商品(优化版本)
        /// </summary>
        public void Call_UpdateTheNumOfGoods_ChangeTable()
        {
            //暂时先不保证原始位置，其他各项都不变
            //获取模型
            string goodsName = _shelvesComponent.goodsName.Value;
            //需要的商品数量
            int needNum = Mathf.RoundToInt(_shelvesComponent.gridTable.Value.x *
                                           _shelvesComponent.gridTable.Value.y *
                                           _shelvesComponent.goodsRetentionRate.Value * 0.04f);
            // Unlike Call_UpdateTheNumOfGoods it does not call CheckAndInitThisFuncs, so the goods
            // node and default size must already be set up.
            Vector3 goodsScale;
            
            //检查商品缩放
            if (_goodsRoot.childCount != 0)
            {
                // An existing item's scale is kept for new goods; the component's goods size is
                // used only when the goods node is empty.
                goodsScale = _goodsRoot.GetChild(0).localScale;
            }
            else
            {
                goodsScale = new Vector3(_shelvesComponent.goodsSize.Value.x * 1f / goodsDefaultSize.x,
                    _shelvesComponent.goodsSize.Value.y * 1f / goodsDefaultSize.y,
                    _shelvesComponent.goodsSize.Value.z * 1f / goodsDefaultSize.z);
            }
            
            //因为是更改格子模型，我们需要重新生成给商品信息
            GenerateShelvesGridInfos(_shelvesComponent, needNum);
            
            //更改位置与表格
            if (needNum > _goodsRoot.childCount)
            {
                int i = 0;
                Shelves_DefComponent.ShelvesGridInfo goodsIndexInfo;
                Transform newObj;
                for (; i < _goodsRoot.childCount; i++)
                {
                    goodsIndexInfo = _goodsGridIndex[i];
                    _goodsRoot.GetChild(i).localPosition = GetThePosByGrid(goodsIndexInfo._girdRow, goodsIndexInfo._girdCol,
                        goodsIndexInfo._positionIndex,
                        goodsIndexInfo._shelvesIndex);
                }
                
                // The slot list already holds needNum entries, so new objects only read from it
                // and nothing is appended.
                for (; i < needNum; i++)
                {
                    goodsIndexInfo = _goodsGridIndex[i];
                    newObj =
                        Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(goodsName, _goodsRoot);
                    Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(false, newObj);
                    newObj.localPosition = GetThePosByGrid(goodsIndexInfo._girdRow, goodsIndexInfo._girdCol,
                        goodsIndexInfo._positionIndex,
                        goodsIndexInfo._shelvesIndex);
                    newObj.localEulerAngles = new Vector3(0, 90, 0);
                    newObj.localScale = goodsScale;
                }
            }
            else
            {
                // Goods from the last index down to needNum are reset to unit scale and pooled;
                // then the remaining goods are moved to their new slots in order.
                int i = _goodsRoot.childCount - 1;
                for (; i > needNum - 1; i--)
                {
                    _goodsRoot.GetChild(i).localScale = Vector3.one;
                    Singleton<PoolsManager>.Instance.PushObj(_goodsRoot.GetChild(i));
                }

                i = 0;
                for (; i < needNum; i++)
                {
                    var goodTrans = _goodsRoot.GetChild(i);
                    var gridInfo = _goodsGridIndex[i];

                    goodTrans.localPosition = GetThePosByGrid(gridInfo._girdRow, gridInfo._girdCol,
                        gridInfo._positionIndex,
                        gridInfo._shelvesIndex);
                }
            }
        }

        /// <summary>
        /// 把实例元素填充到指定的节点下, 当needNum大时, 创建或克隆出额外的元素, 当needNum小时 中删除多余的子元素.
        /// </summary>
        /// <param name="objRoot">由哪个节点填充</param>
        /// <param name="needNum"></param>
        /// <param name="instanceObj"></param>
        protected virtual void MakeObjToNeedNum(Transform objRoot, int needNum, GameObject instanceObj)
        {
            // A negative difference means goods must be removed; zero takes the add branch and
            // creates nothing.
            int disNum = needNum - objRoot.childCount;
            if (disNum < 0)
            {
                //数量减少的情况
                for (int i = objRoot.childCount - 1; i > needNum; i--)
                {
                    objRoot.GetChild(i).localScale = Vector3.one;
                    Singleton<PoolsManager>.Instance.PushObj(objRoot.GetChild(i));
                }

                objRoot.GetChild(needNum).localScale = Vector3.one;
                Singleton<PoolsManager>.Instance.PushObj(objRoot.GetChild(needNum));
            }
            else
            {
                //数量增加的情况.
                int i = 0;
                // The template's renderer supplies the shared material given to each clone whose
                // renderer shows a different material.
                MeshRenderer mainRender = instanceObj.GetComponent<MeshRenderer>();
                while (i < disNum)
                {
                    Transform newObj =
                        Singleton<PoolsManager>.Instance.GetObjByInstantiate(instanceObj.name, instanceObj.transform,
                            objRoot);
                    // Clones take the template's local scale, not the scale of existing siblings.
                    newObj.localScale = instanceObj.transform.localScale;

                    if (mainRender != null)
                    {
                        var render = newObj.GetComponent<MeshRenderer>();
                        if (render != null)
                        {
                            if (render.material != mainRender.sharedMaterial)
                            {
                                render.sharedMaterial = mainRender.sharedMaterial;
                            }
                        }
                    }

                    i++;
                }
            }
        }

        #endregion

        #region - 商品间隔方案

        /// <summary>
        /// 更新最外层界面
        /// </summary>
        protected void UpdateTheModelInterfaces()
        {
            // Half the shelf length plus _interfaceOffset along the root's forward axis. For a
            // column width of 0.4 and 5 columns: 0.4 × 5 × 0.5 + 0.1 = 1.1.
            Vector3 shelvesInterval = shelvesRoot.forward * (gridSize.x * gridTable.x * 0.5f + _interfaceOffset);
            // Half the total height (rows × row height + legs) minus 0.8, along the root's up
            // axis; the poles are shifted down by this amount.
            Vector3 shelvesHigh = shelvesRoot.up * ((gridTable.y * gridSize.z + shelvesLegsHeight) * 0.5f - 0.8f);
            Transform rootPoles = shelvesRoot.GetChild(0);
            var num = _shelvesNum;
            // Shelf i owns end poles 2i and 2i+1 under child 0, placed on either side of its
            // anchor in verticalPoleRoots.
            for (int i = 0; i < num; i++)
            {
                rootPoles.GetChild(i * 2).position = verticalPoleRoots[i].position - shelvesInterval - shelvesHigh;
                rootPoles.GetChild(i * 2 + 1).position = verticalPoleRoots[i].position + shelvesInterval - shelvesHigh;
            }
        }

        /// <summary>
        /// 如果存在吸附移动的话, 需要重新更新吸附信息, 从新绑定
        /// </summary>
        protected void ResetTheAdsorption()
        {
            // Starting a drag move before auto-binding makes the adsorption system re-evaluate
            // this entity's bindings with its new shape.
            _adsorptionSystem.Call_StartDragMove(_selfTransC.Owner);
            _adsorptionSystem.Call_OnAutoBind();
        }

        /// <summary>
        /// 如果该实体在点位队列中的话, 需要提交改变
        /// </summary>
        protected void ResetTheMotionPath()
        {
            var motionPath = Coordinator.Instance.GetSystem<MotionSimulationSystem>();
            // A change is reported only when the entity is part of a motion path; otherwise
            // nothing is sent.
            if (motionPath.Call_WhetherTheEntityIsInTheMotionPath(_selfTransC.Owner.ID))
            {
                motionPath.Call_TheEntityIsChange(_selfTransC.Owner.ID);
            }
        }

        /// <summary>
        /// 更新方向平面的高度
        /// </summary>
        protected void UpdateTheDirPlanePos(float t_halfHigh)
        {
            // Only an entity with a direction plane has one; then it is the model's last child.
            if (_selfTransC.IsHadTheMoveDir == 1)
            {
                Transform dir = shelvesRoot.GetChild(shelvesRoot.childCount - 1);
                Vector3 pos = dir.localPosition;
                pos.x = dir.localPosition.x;
                // The value is added to the current height rather than set, so t_halfHigh acts as
                // a change and calling twice moves the plane twice.
                pos.y = t_halfHigh + dir.localPosition.y;
                pos.z = dir.localPosition.z;
                dir.localPosition = pos;
            }
        }

        #endregion

        #region - 商品坐标调整方法

        /// <summary>
        /// 获取网格索引(使用该方法按照索引的方式生成否则默认从按照原有数据进行生成)
        /// </summary>
        public void GenerateShelvesGridInfos(Shelves_DefComponent t_shelvesC, int goodsNum)
        {
            // The list is rebuilt from scratch, so the same table and entity ID always give the
            // same slots in the same order.
            if (_goodsGridIndex.Count > 0) _goodsGridIndex.Clear();

            // 使用固定种子生成一个随机数生成器，以确保每次生成的结果都是相同的
            int seed = t_shelvesC.gridTable.Value.x + t_shelvesC.gridTable.Value.y * 1000 +
                       (int)t_shelvesC.Owner.ID * 100000;
            // Tracks slots taken in this call only, so uniqueness holds within one generated list.
            HashSet<Tuple<int, int, int, int>> generatedIndexes = new HashSet<Tuple<int, int, int, int>>();
            System.Random random = new System.Random(seed);
            for (int i = 0; i < goodsNum; i++)
            {
                Tuple<int, int, int, int> newIndex;
                bool added;
                // The retry cap is four draws per cell. If no unique slot is found within it, the
                // free slots are scanned in order, and an exception is thrown only if none is left.
                int maxIterations = t_shelvesC.gridTable.Value.y * t_shelvesC.gridTable.Value.x * 4;
                int iterationCount = 0;
                // 检查并添加新的索引组合到 HashSet 中
                do
                {
                    // Item1 is the row in [0, rows), Item2 the column in [0, columns), Item3 the
                    // seat and Item4 the shelf side, each 0 or 1, in the order ShelvesGridInfo is
                    // filled below.
                    newIndex = new Tuple<int, int, int, int>(
                        random.Next(0, t_shelvesC.gridTable.Value.y),
                        random.Next(0, t_shelvesC.gridTable.Value.x),
                        random.Next(0, 2),
                        random.Next(0, 2)
                    );
                    added = generatedIndexes.Add(newIndex);
                    iterationCount++;
                } while (!added && iterationCount < maxIterations);

                if (!added)
                {
                    // Used only after the retry cap runs out without a new slot; a null result
                    // means every slot is taken.
                    newIndex = Shelves_DefComponent.TakeFirstFreeSlot(generatedIndexes, t_shelvesC.gridTable.Value);
                    added = newIndex != null;
                }

                if (!added)
                {
                    // Reached when more goods are asked for than the 4 × columns × rows slots
                    // available, such as a retention rate above 100.
                    throw new InvalidOperationException("无法为所有商品找到唯一的货架位置索引。");
                }
                
                _goodsGridIndex.Add(new Shelves_DefComponent.ShelvesGridInfo()
                {
                    _girdRow = newIndex.Item1,
                    _girdCol = newIndex.Item2,
                    _positionIndex = newIndex.Item3,
                    _shelvesIndex = newIndex.Item4
                });
            }
        }

        /// <summary>
        /// 通过表格坐标获取商品本地坐标
        /// </summary>
        /// <param name="t_row"></param>
        /// <param name="t_col"></param>
        /// <param name="t_seatOffset"></param>
        /// <param name="t_shelvesIndex"></param>
        /// <returns></returns>
        protected Vector3 GetThePosByGrid(int t_row, int t_col, int t_seatOffset, int t_shelvesIndex)
        {
            // Side 0 sits at negative local x and side 1 at positive, each half of (interval +
            // shelf depth) × 0.01 from the centre. An interval of 50 and a depth of 30 give ±0.4.
            Vector3 goodsPos = new Vector3();
            if (t_shelvesIndex == 0)
            {
                goodsPos.x = -(_shelvesComponent._shelvesInterval.Value + _shelvesComponent.gridSize.Value.y) * 0.005f;
            }
            else
            {
                goodsPos.x = +(_shelvesComponent._shelvesInterval.Value + _shelvesComponent.gridSize.Value.y) * 0.005f;
            }
                

            // Centres the columns on z. With 5 columns of width 40, column 0 is at -0.4 × (2 - 0)
            // = -0.8, and column 4 is at +0.8.
            goodsPos.z = -_shelvesComponent.gridSize.Value.x * 0.01f *
                         ((_shelvesComponent.gridTable.Value.x - 1) * 0.5f - t_col);
            // Seat 0 moves a quarter column width back and seat 1 a quarter forward, so for width
            // 40 column 0 gives -0.9 and -0.7.
            goodsPos.z += (t_seatOffset * 2 - 1) * _shelvesComponent.gridSize.Value.x * 0.0025f;
            // Height is measured up from the model's bottom, taken as minus half its height. With
            // legs of 20, a row height of 30, row 2 and a model height of 2: -(1 - 0.8) = -0.2.
            goodsPos.y = -(_selfTransC.GetTheModelsSize().y * 0.5f -
                           (_shelvesComponent.shelvesLegsHeight.Value + t_row * _shelvesComponent.gridSize.Value.z) *
                           0.01f);
            return goodsPos;
        }

        #endregion

        /// <summary>
        /// 更新货架碰撞器信息
        /// </summary>
        protected void UpdateTheShelvsCollider()
        {
            //调整货架的碰撞器尺寸
            Vector3 shelvesSize = new Vector3(gridSize.y, gridSize.z, gridSize.x);
            // One shelf's box: depth on x, rows × row height plus legs on y, columns × column
            // width on z. Grid size (0.4,0.5,0.3), table (5,4) and legs 0.2 give (0.5,1.4,2.0).
            shelvesSize.z *= gridTable.x;
            shelvesSize.y *= gridTable.y;
            shelvesSize.y += shelvesLegsHeight;
            Vector3 shelvesPos = Vector3.zero;
            shelvesPos.y = shelvesSize.y * 0.5f;
            for (int i = 0; i < _shelvesNum; i++)
            {
                // Shelves are children 1 to _shelvesNum, after the pole node at child 0.
                shelvesRoot.GetChild(i + 1).GetComponent<BoxCollider>().size = shelvesSize;
            }

            // The model spans both sides and the gap between them, so with depth 0.5 and interval
            // 0.3 its width is 1.3.
            shelvesSize.x *= 2;
            shelvesSize.x += _shelvesInterval;
            _selfTransC.SetTheModelSize(shelvesSize);

            // 更新靠近X轴的两边的界面
            UpdateTheModelInterfaces();
        }
    }
}
