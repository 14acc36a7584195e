/*
 * Simulates a shelf that stores goods in grid slots and trades them with a linked fork stacker
 * along motion paths. When the first path is bound, PlayMotion_Enter builds a seeded random slot
 * layout and caches the goods already under the model's goods root. From then on, two
 * index-aligned lists, _goodsInfos and _goodsGridIndex, track each stored goods and its slot.
 * Incoming goods get a free slot from Call_GetTheHandoverPosOfGoods, which
 * Call_IntoGoodsToTheEquipment then records. Call_BirthGoodsToAnimatorSystem pops the newest goods
 * to the fork stacker. Removing the last path re-lays the model's goods at the initial count.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SyvoZo;
using UnityEngine;
using UnityEngine.Serialization;
using Random = System.Random;

namespace ECS.MotionSimulationFuncs
{
    public class ShelvesMotion : BaseMotion, IController
    {
        private Shelves_DefComponent _shelvesComponent;
        /// <summary>
        /// Slot picked by the latest Call_GetTheHandoverPosOfGoods. Call_IntoGoodsToTheEquipment
        /// stores it for the arriving goods, so the handover position must be requested before the
        /// goods enter.
        /// </summary>
        private Shelves_DefComponent.ShelvesGridInfo _recvGridIndex;
        /// <summary>
        /// Field reused as the loop counter by several methods.
        /// </summary>
        private int _loopIndex = 0;
        private BaseMotion _forkStackerMotion;

        private Transform _goodsRoot;
        /// <summary>
        /// Slot of each stored goods, aligned by index with _goodsInfos: both lists grow at the end
        /// together and shrink from the end together.
        /// </summary>
        private List<Shelves_DefComponent.ShelvesGridInfo> _goodsGridIndex;
        /// <summary>
        /// Seeded in GenerateShelvesGridInfos and kept, so later free-slot draws in
        /// GetTheNullGridIndex continue the same sequence.
        /// </summary>
        private Random _random;

        public override void OnInitializedMotion(uint t_entityID)
        {
            _EntityID = t_entityID;
            _motionPathInfos = new List<MotionSimulationSystem.MotionPathInfo>(4);
            _pathInfos = new List<AnimatorSystem.PathPointInfo>(4);
            _goodsInfos = new List<AnimatorSystem.GoodsInfo>(500);
            _adsorptionSystem = Singleton<Coordinator>.Instance.GetSystem<AdsorptionSystem>();
            _interactionsSystem = Singleton<Coordinator>.Instance.GetSystem<InteractionsSystem>();
            _animatorSystem = Singleton<Coordinator>.Instance.GetSystem<AnimatorSystem>();
            _waitReceiveGoodsQueue = new List<string>(1);

            _goodsGridIndex = new List<Shelves_DefComponent.ShelvesGridInfo>(500);

            _adsorptionInfo = null;
            _adsorptionSystem.entitys.TryGetValue(_EntityID, out _adsorptionInfo);
            _interactionsSystem.Entities.TryGetValue(_EntityID, out _transformC);

            _shelvesComponent = Singleton<Coordinator>.Instance.GetComponent<Shelves_DefComponent>(_transformC.Owner);
            // The goods root is the model's last child, or its second-to-last child when
            // IsHadTheMoveDir is non-zero.
            if (_transformC.IsHadTheMoveDir == 0)
            {
                _goodsRoot = _shelvesComponent.Owner.ModelTrans.GetChild(_shelvesComponent.Owner.ModelTrans.childCount - 1);
            }
            else
            {
                _goodsRoot = _shelvesComponent.Owner.ModelTrans.GetChild(_shelvesComponent.Owner.ModelTrans.childCount - 2);
            }
        }

        /// <summary>
        /// Shelves have no per-frame motion; goods move in and out through the Call_ methods.
        /// </summary>
        public override void PlayMotion_Update()
        {
        }

        #region MotionPath
        
        public override void Call_BindTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            // The first path bound starts the motion, which builds the slot layout and the goods
            // cache.
            if (_pathInfos.Count == 0)
            {
                PlayMotion_Enter();
            }

            AnimatorSystem.PathPointInfo tempPathInfo = null;
            uint myEntityID = _adsorptionInfo._AdsorptionComponent.Owner.ID;
            // When this shelf is the path's first entity it is the source: its point gets index 0
            // and the path name is queued as waiting. Otherwise the shelf is taken to be the
            // path's last entity.
            if (t_motionInfo._PathEntityIDs[0] == myEntityID)
            {
                tempPathInfo = new AnimatorSystem.PathPointInfo
                {
                    _IndexInThePath = 0
                };
                _waitReceiveGoodsQueue.Add(t_motionInfo._PathName.Value);
            }
            else
            {
                tempPathInfo = new AnimatorSystem.PathPointInfo
                {
                    _IndexInThePath = t_motionInfo._PathEntityIDs.Count - 1
                };
            }

            // The same index in _pathInfos and _motionPathInfos describes one path; goods refer to
            // it through _IndexOfPath.
            _pathInfos.Add(tempPathInfo);
            _motionPathInfos.Add(t_motionInfo);
        }

        public override void Call_RemoveTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            int t_removeIndex = 0;
            if (GetTheMotionPathIndex(t_motionInfo._PathName.Value, ref t_removeIndex))
            {
                // Goods on paths after the removed one shift down by one, so their _IndexOfPath
                // stays aligned with the shrinking lists.
                for (_loopIndex = _goodsInfos.Count - 1; _loopIndex >= 0; _loopIndex--)
                {
                    if (_goodsInfos[_loopIndex]._IndexOfPath > t_removeIndex)
                    {
                        _goodsInfos[_loopIndex]._IndexOfPath--;
                    }
                }

                _motionPathInfos.RemoveAt(t_removeIndex);
                _pathInfos.RemoveAt(t_removeIndex);

                // Removing the last path ends the motion and re-lays the goods on the model.
                if (_motionPathInfos.Count == 0)
                {
                    PlayMotion_Exit();
                }
            }

            // Only one queued entry for this path name is removed, found by scanning from the end.
            for (_loopIndex = _waitReceiveGoodsQueue.Count - 1; _loopIndex >= 0; _loopIndex--)
            {
                if (_waitReceiveGoodsQueue[_loopIndex] == t_motionInfo._PathName.Value)
                {
                    _waitReceiveGoodsQueue.RemoveAt(_loopIndex);
                    return;
                }
            }
        }
        #endregion

        #region MotionPlay

        protected override void PlayMotion_Enter()
        {
            base.PlayMotion_Enter();

            // Each grid cell has two seat positions on each of two shelf indices, so capacity is
            // cols × rows × 4; for example, a 3 × 2 grid holds 24.
            _maxNumOfGoods = _shelvesComponent.gridTable.Value.x * _shelvesComponent.gridTable.Value.y * 4;
            // Treats goodsRetentionRate as a percentage of capacity, since x × y × rate × 0.04
            // equals x × y × 4 × rate / 100. For example, a 3 × 2 grid at rate 50 starts with 12
            // goods.
            int t_numOfGoods = Mathf.RoundToInt(_shelvesComponent.gridTable.Value.x * _shelvesComponent.gridTable.Value.y *
                                                _shelvesComponent.goodsRetentionRate.Value * 0.04f);

            // The layout is built first so that _random exists before any free-slot draw; then the
            // goods already under the goods root are cached.
            GenerateShelvesGridInfos(_shelvesComponent, t_numOfGoods);
            GenerateGoodsInfosOfShelves();
            // The fork stacker is the motion linked at position InterfaceNum of
            // _InterfaceLinkedID, one past the interface indices scanned in
            // Call_BirthGoodsToAnimatorSystem.
            _forkStackerMotion = _animatorSystem.Call_GetTheTargetMotion(_adsorptionInfo._InterfaceLinkedID[_adsorptionInfo._AdsorptionComponent.InterfaceNum]);
        }

        protected override void PlayMotion_Exit()
        {
            base.PlayMotion_Exit();
            ResetTheGoodsActionsOfShelves();
        }

        #region Functions
        
        public override void Call_IntoGoodsToTheEquipment(string t_pathName, AnimatorSystem.GoodsInfo t_goods)
        {
            // Goods are reparented under the goods root and take its layer before they are
            // tracked.
            t_goods._GoodsObj.SetParent(_goodsRoot);
            Singleton<PoolsManager>.Instance.SetModelObjLayerMask(t_goods._GoodsObj.gameObject, _goodsRoot.gameObject.layer);

            int tempIndex = 0;
            // Goods arriving on an unbound path stay parented here but are added to neither list.
            if (GetTheMotionPathIndex(t_pathName, ref tempIndex))
            {
                t_goods._IndexOfPath = tempIndex;

                _goodsGridIndex.Add(_recvGridIndex);
                _goodsInfos.Add(t_goods);
            }
        }

        public override bool Call_IsCanIntoGoods(Vector3 t_targetPos, string t_pathName, string t_goodsName)
        {
            // Capacity is the only condition; position, path and goods name are not checked.
            if (_goodsInfos.Count < _maxNumOfGoods)
            {
                return true;
            }

            return false;
        }

        public override Vector3 Call_GetTheHandoverPosOfGoods(AdsorptionSystem.AdsorptionInfo t_lastEntity, MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            // Picks a random free slot, keeps it in _recvGridIndex and returns its world position.
            return GetThePosOfNullGrid();
        }

        public override bool Call_BirthGoodsToAnimatorSystem(MotionSimulationSystem.MotionPathInfo t_MotionPath)
        {
            // An empty shelf reports true and hands nothing over.
            if (_goodsInfos.Count == 0)
            {
                return true;
            }

            // Goods leave in last-in, first-out order. If the fork stacker refuses, the method
            // returns false and nothing changes.
            AnimatorSystem.GoodsInfo t_goodsInfo = _goodsInfos[_goodsInfos.Count - 1];
            if (!_forkStackerMotion.Call_IsCanIntoGoods(t_goodsInfo._GoodsObj.position, t_MotionPath._PathName.Value, t_goodsInfo._GoodsObj.name))
            {
                return false;
            }

            // The path's third entity is taken as the fork stacker, and the interface linked to it
            // supplies the goods' move direction. If no interface matches, _moveDir keeps its
            // previous value.
            uint forkStackerEntityID = t_MotionPath._PathEntityIDs[2];

            for (_loopIndex = 0; _loopIndex < _adsorptionInfo._AdsorptionComponent.InterfaceNum;
                 _loopIndex++)
            {
                if (_adsorptionInfo._InterfaceLinkedID[_loopIndex] == forkStackerEntityID)
                {
                    t_goodsInfo._moveDir = _adsorptionInfo._AdsorptionComponent.InterfaceRoot.GetChild(_loopIndex)
                        .forward;
                    break;
                }
            }

            // Footprint is goodsSize scaled by 0.01; for example, 120 and 80 become 1.2 and 0.8.
            t_goodsInfo._size = new[]
            {
                _shelvesComponent.goodsSize.Value[0] * 0.01f,
                _shelvesComponent.goodsSize.Value[1] * 0.01f
            };

            // Goods move back under the shared model root and take its layer before the fork
            // stacker receives them.
            t_goodsInfo._GoodsObj
                .SetParent(Singleton<PoolsManager>.Instance.modelRootObj);
            Singleton<PoolsManager>.Instance.SetModelObjLayerMask(t_goodsInfo._GoodsObj.gameObject,
                Singleton<PoolsManager>.Instance.modelRootObj
                    .gameObject.layer);
            _forkStackerMotion.Call_IntoGoodsToTheEquipment(t_MotionPath._PathName.Value, t_goodsInfo);

            // Both parallel lists drop their last entry, which belongs to the goods just handed
            // over.
            _goodsInfos.RemoveAt(_goodsInfos.Count - 1);
            _goodsGridIndex.RemoveAt(_goodsGridIndex.Count - 1);

            return true;
        }
        
        private Vector3 GetThePosOfNullGrid()
        {
            // Starts from the model position and shifts sideways by half of (shelf interval + grid
            // depth) × 0.01, toward the side given by _shelvesIndex. It then moves along forward
            // to the column and seat, and finally vertically to the row.
            Vector3 t_pos = _transformC.GetTheModelsPos();
            _recvGridIndex = GetTheNullGridIndex();
            if (_recvGridIndex._shelvesIndex == 0)
            {
                t_pos -= _transformC.Owner.ModelTrans.right *
                         ((_shelvesComponent._shelvesInterval.Value + _shelvesComponent.gridSize.Value.y) * 0.005f);
            }
            else
            {
                t_pos += _transformC.Owner.ModelTrans.right *
                         ((_shelvesComponent._shelvesInterval.Value + _shelvesComponent.gridSize.Value.y) * 0.005f);
            }

            // Columns are centred on the model. With 3 columns, column 0 is one grid width behind
            // the centre, column 1 is at it, and column 2 is one width ahead.
            t_pos -= _shelvesComponent.gridSize.Value.x * 0.01f *
                     ((_shelvesComponent.gridTable.Value.x - 1) * 0.5f - _recvGridIndex._girdCol) *
                     _transformC.Owner.ModelTrans.forward;
            // Seat 0 sits a quarter of a grid width back and seat 1 a quarter forward; for
            // example, gridSize.x 100 gives -0.25 and +0.25.
            t_pos += _transformC.Owner.ModelTrans.forward *
                     ((_recvGridIndex._positionIndex * 2 - 1) * _shelvesComponent.gridSize.Value.x * 0.0025f);

            // Drops half the model height, then rises by legs height plus row × grid height,
            // scaled by 0.01.
            t_pos -= (_transformC.GetTheModelsSize().y * 0.5f - (_shelvesComponent.shelvesLegsHeight.Value +
                _recvGridIndex._girdRow * _shelvesComponent.gridSize.Value.z) * 0.01f) *
                     _transformC.Owner.ModelTrans.up;
            
            return t_pos;
        }
        #endregion

        #region Shelves

        /// <summary>
        /// 生成存储信息
        /// </summary>
        /// <param name="t_shelvesC"></param>
        /// <param name="goodsNum"></param>
        public void GenerateShelvesGridInfos(Shelves_DefComponent t_shelvesC,
            int goodsNum)
        {
            // Rebuilds the slot list from scratch.
            if (_goodsGridIndex.Count > 0)
            {
                _goodsGridIndex.Clear();
            }

            // The seed depends only on grid size and owner ID, so the same shelf gets the same
            // layout every time. For example, a 3 × 2 grid with ID 7 gives 3 + 2000 + 700000 =
            // 702003.
            int seed = t_shelvesC.gridTable.Value.x +
                       t_shelvesC.gridTable.Value.y * 1000 +
                       (int)t_shelvesC.Owner.ID * 100000;
            // Tracks taken slots so that each goods gets a distinct (row, column, seat, side)
            // tuple.
            HashSet<Tuple<int, int, int, int>> tupleSet = new HashSet<Tuple<int, int, int, int>>();
            _random = new Random(seed);
            for (int i = 0; i < goodsNum; i++)
            {
                Tuple<int, int, int, int> tuple;
                bool isUnique;
                // Each tuple gets as many tries as there are slots; if the random draws run out of
                // tries, the first free slot in row, column, seat, side order is taken instead.
                int maxAttempts = t_shelvesC.gridTable.Value.y * t_shelvesC.gridTable.Value.x * 4;
                int attempts = 0;

                // 持续生成随机四元组，直到生成一个唯一的四元组
                do
                {
                    tuple = new Tuple<int, int, int, int>(
                        _random.Next(0, t_shelvesC.gridTable.Value.y),
                        _random.Next(0, t_shelvesC.gridTable.Value.x),
                        _random.Next(0, 2),
                        _random.Next(0, 2)
                    );
                    isUnique = tupleSet.Add(tuple);
                    attempts++;
                } while (!isUnique && attempts < maxAttempts);

                if (!isUnique)
                {
                    tuple = Shelves_DefComponent.TakeFirstFreeSlot(tupleSet, t_shelvesC.gridTable.Value);
                    isUnique = tuple != null;
                }

                // When neither the random draws nor the fallback yield a free slot, layout
                // generation stops with an exception.
                if (!isUnique)
                {
                    throw new InvalidOperationException("无法为所有商品找到唯一的货架位置索引。");
                }

                // Tuple items map to row, column, seat and side, in that order.
                _goodsGridIndex.Add(new Shelves_DefComponent.ShelvesGridInfo
                {
                    _girdRow = tuple.Item1,
                    _girdCol = tuple.Item2,
                    _positionIndex = tuple.Item3,
                    _shelvesIndex = tuple.Item4
                });
            }
        }

        /// <summary>
        /// 将模型上的货物缓存到_goodsInfos中
        /// </summary>
        private void GenerateGoodsInfosOfShelves()
        {
            if (_goodsInfos.Count > 0)
            {
                _goodsInfos.Clear();
            }

            // Every child of the goods root becomes a goods entry facing positive z; the ith child
            // pairs with the ith slot in _goodsGridIndex.
            for (int i = 0; i < _goodsRoot.childCount; i++)
            {
                AnimatorSystem.GoodsInfo tempGoodsInfo = new AnimatorSystem.GoodsInfo
                {
                    _GoodsObj = _goodsRoot.GetChild(i),
                    _goodsDir = AnimatorSystem.GoodsInfo.GoodsDir.TheZAxisDirIsPostive
                };
                _goodsInfos.Add(tempGoodsInfo);
            }
        }

        /// <summary>
        /// Same placement math as GetThePosOfNullGrid, applied to an explicit slot.
        /// </summary>
        private Vector3 GetThePosByGrid(int t_row, int t_col, int t_seatOffset, int t_shelvesIndex)
        {
            Vector3 t_pos = new Vector3();
            if (t_shelvesIndex == 0)
            {
                t_pos = _transformC.GetTheModelsPos() - _transformC.Owner.ModelTrans.right *
                    ((_shelvesComponent._shelvesInterval.Value + _shelvesComponent.gridSize.Value.y) * 0.005f);
            }
            else
            {
                t_pos = _transformC.GetTheModelsPos() + _transformC.Owner.ModelTrans.right *
                    ((_shelvesComponent._shelvesInterval.Value + _shelvesComponent.gridSize.Value.y) * 0.005f);
            }

            t_pos -= _shelvesComponent.gridSize.Value.x * 0.01f *
                     ((_shelvesComponent.gridTable.Value.x - 1) * 0.5f - t_col) *
                     _transformC.Owner.ModelTrans.forward;
            t_pos += _transformC.Owner.ModelTrans.forward *
                     ((t_seatOffset * 2 - 1) * _shelvesComponent.gridSize.Value.x * 0.0025f);
            t_pos -= (_transformC.GetTheModelsSize().y * 0.5f - (_shelvesComponent.shelvesLegsHeight.Value +
                t_row * _shelvesComponent.gridSize.Value.z) * 0.01f) * _transformC.Owner.ModelTrans.up;
            return t_pos;
        }

        /// <summary>
        /// 将模型上的货物根据数量共多退少补
        /// </summary>
        private void ResetTheGoodsActionsOfShelves()
        {
            // Regenerates the layout with the same seed, so goods return to the slots they held
            // when the motion started.
            string t_goodsName = _shelvesComponent.goodsName.Value;
            int t_numOfGoods =
                Mathf.RoundToInt(_shelvesComponent.gridTable.Value.x * _shelvesComponent.gridTable.Value.y *
                                 _shelvesComponent.goodsRetentionRate.Value * 0.04f);
            GenerateShelvesGridInfos(_shelvesComponent, t_numOfGoods);

            // With too few children, the existing ones move into the first slots. Pooled goods are
            // then added under the goods root, with colliders off, for the remaining slots.
            if (t_numOfGoods > _goodsRoot.childCount)
            {
                int i = 0;
                Shelves_DefComponent.ShelvesGridInfo t_girdIndex;
                Transform t_goodsTrans;
                for (; i < _goodsRoot.childCount; i++)
                {
                    t_girdIndex = _goodsGridIndex[i];
                    t_goodsTrans = _goodsRoot.GetChild(i);
                    t_goodsTrans.position = GetThePosByGrid(t_girdIndex._girdRow, t_girdIndex._girdCol,
                        t_girdIndex._positionIndex, t_girdIndex._shelvesIndex);
                    t_goodsTrans.rotation = Quaternion.identity;
                    t_goodsTrans.localScale = Vector3.one;
                }

                for (; i < t_numOfGoods; i++)
                {
                    t_girdIndex = _goodsGridIndex[i];
                    t_goodsTrans = Singleton<PoolsManager>.Instance
                        .GetObjFromAssetBundle(t_goodsName, _goodsRoot);
                    Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(false, t_goodsTrans);
                    t_goodsTrans.position = GetThePosByGrid(t_girdIndex._girdRow, t_girdIndex._girdCol,
                        t_girdIndex._positionIndex, t_girdIndex._shelvesIndex);
                    t_goodsTrans.rotation = Quaternion.identity;
                    t_goodsTrans.localScale = Vector3.one;
                }
            }
            else
            {
                // With enough or too many children, the extras go back to the pool from the last
                // index down. The first t_numOfGoods children are then placed.
                for (int i = _goodsRoot.childCount - 1; i > t_numOfGoods - 1; i--)
                {
                    Singleton<PoolsManager>.Instance.PushObj(_goodsRoot.GetChild(i));
                }

                for (int i = 0; i < t_numOfGoods; i++)
                {
                    Transform t_goodsTrans = (_goodsRoot.GetChild(i));
                    Shelves_DefComponent.ShelvesGridInfo t_gridIndex = _goodsGridIndex[i];
                    t_goodsTrans.position = GetThePosByGrid(t_gridIndex._girdRow, t_gridIndex._girdCol,
                        t_gridIndex._positionIndex, t_gridIndex._shelvesIndex);
                    t_goodsTrans.rotation = Quaternion.identity;
                    t_goodsTrans.localScale = Vector3.one;
                }
            }
        }

        private Shelves_DefComponent.ShelvesGridInfo GetTheNullGridIndex()
        {
            Shelves_DefComponent.ShelvesGridInfo tempGridIndex = new Shelves_DefComponent.ShelvesGridInfo();
            // Draws are repeated until the slot is absent from _goodsGridIndex.
            do
            {
                tempGridIndex._shelvesIndex = _random.Next(0, 2);
                tempGridIndex._girdCol = _random.Next(0, _shelvesComponent.gridTable.Value.x);
                tempGridIndex._girdRow = _random.Next(0, _shelvesComponent.gridTable.Value.y);
                tempGridIndex._positionIndex = _random.Next(0, 2);
            } while (_goodsGridIndex.Contains(tempGridIndex));

            return tempGridIndex;
        }
        #endregion
        #endregion

        /// <summary>
        /// Returns the shared interface of the UI architecture for IController.
        /// </summary>
        public IArchitecture GetArchitecture()
        {
            return Architecture<UIArch>.Interface;
        }
    }
}
