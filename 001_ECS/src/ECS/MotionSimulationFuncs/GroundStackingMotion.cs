/*
 * Simulates a floor stacking area that holds goods in a 3D grid of columns, rows and layers under
 * one goods root, and passes them in and out along bound motion paths. Binding the first path runs
 * PlayMotion_Enter, which sets capacity to the grid volume and starts the incoming slot counter at
 * the current stock. Removing the last path runs PlayMotion_Exit, which rebuilds the stock to a
 * retention percentage and lays every good out again. Incoming goods reserve the next slot index
 * in Call_GetTheHandoverPosOfGoods, and outgoing goods are taken from the last child in
 * Call_BirthGoodsToAnimatorSystem. GetThePosByGridIndex and UpdateTheGoodsPos map slot index k to
 * the same position, so child order is stacking order.
 */
using System.Collections.Generic;
using UnityEngine;
using SyvoZo;

namespace ECS.MotionSimulationFuncs
{
    public class GroundStackingMotion : BaseMotion,IController
    {
        /// <summary>
        /// Stacking configuration: gridTable holds the column, row and layer counts, goodsSize and
        /// _goodsInterval are scaled by 0.01 into positions, and goodsDir turns the goods about y.
        /// </summary>
        private GroundStacking_DefComponent _groundStackingC;

        /// <summary>
        /// Motion of the entity at index 1 of an outbound path, fetched again on each outbound
        /// call.
        /// </summary>
        private BaseMotion _agvAreaMotion;

        //复位与AGV区对接的接货点位
        private List<bool> _isResetDeliverPos;

        /// <summary>
        /// Per bound path, the good detached for delivery but not yet accepted, or null; it shares
        /// its indices with _isResetDeliverPos and the path lists.
        /// </summary>
        private List<Transform> _deliverObj;

        //接收到的当前未使用的货架网格的索引
        private Vector3Int _recvGridIndex;

        //用于循环的变量
        private int _loopIndex;

        /// <summary>
        /// Parent of every stacked good; child k occupies slot k of the grid.
        /// </summary>
        private Transform _goodsRoot;

        //释放货物的位置
        private int _releaseGoodsIndex;

        /// <summary>
        /// Must run before any other call: it creates the per-path lists, then resolves the
        /// component and the goods root from the entity's transform component.
        /// </summary>
        public override void OnInitializedMotion(uint t_entityID)
        {
            _EntityID = t_entityID;

            _motionPathInfos = new List<MotionSimulationSystem.MotionPathInfo>(2);
            _pathInfos = new List<AnimatorSystem.PathPointInfo>(2);
            _adsorptionSystem = Singleton<Coordinator>.Instance.GetSystem<AdsorptionSystem>();
            _interactionsSystem = Singleton<Coordinator>.Instance.GetSystem<InteractionsSystem>();
            _animatorSystem = Singleton<Coordinator>.Instance.GetSystem<AnimatorSystem>();
            _isResetDeliverPos = new List<bool>(2);
            _deliverObj = new List<Transform>(2);

            _adsorptionInfo = null;

            _interactionsSystem.Entities.TryGetValue(_EntityID, out _transformC);
            _groundStackingC = Singleton<Coordinator>.Instance.GetComponent<GroundStacking_DefComponent>(_transformC.Owner);
            // The goods root is the model's second child (index 1).
            _goodsRoot = _groundStackingC.Owner.ModelTrans.GetChild(1);
        }

        /// <summary>
        /// 如果不是最后一个节点则可问
        /// </summary>
        /// <param name="t_motionInfo"></param>
        /// <returns></returns>
        public override bool Call_CanPlayMotionAsHead(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            // Checked on entity IDs: if this entity is the last node of any bound path, it cannot
            // head a new one.
            for (int i = 0; i < _motionPathInfos.Count; i++)
            {
                if (_motionPathInfos[i]._PathEntityIDs[_motionPathInfos[i]._PathEntityIDs.Count-1] == _EntityID)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 如果不是第一个节点则尾部可插入
        /// </summary>
        /// <param name="t_motionInfo"></param>
        /// <returns></returns>
        public override bool Call_CanPlayMotionAsTail(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            // If this entity is the first node of any bound path, it cannot be used as a tail.
            for (int i = 0; i < _motionPathInfos.Count; i++)
            {
                if (_motionPathInfos[i]._PathEntityIDs[0] == _EntityID)
                    return false;
            }
            return true;
        }

        public override void PlayMotion_Update()
        {

        }

        /// <summary>
        /// 绑定路径信息
        /// </summary>
        /// <param name="t_motionInfo"></param>
        public override void Call_BindTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            // Enter runs before the entries below are added, so its clearing of the per-path lists
            // never drops this path.
            if (_pathInfos.Count == 0)
            {
                //播放动画时，才调用进入函数
                PlayMotion_Enter();
            }

            AnimatorSystem.PathPointInfo pathPointInfo = null;
            //本实体节点的路径点信息
            if (t_motionInfo._PathEntityIDs[0] == _EntityID)
            {
                // As the first node, this entity sends goods, so its ready flag starts true;
                // otherwise it is taken as the receiving last node with the flag false.
                pathPointInfo = new AnimatorSystem.PathPointInfo { _IndexInThePath = 0 };
                _isResetDeliverPos.Add(true);
            }
            else
            {
                pathPointInfo = new AnimatorSystem.PathPointInfo { _IndexInThePath = t_motionInfo._PathEntityIDs.Count - 1 };
                _isResetDeliverPos.Add(false);
            }
            _deliverObj.Add(null);

            //指向第一个节点
            pathPointInfo._TargetPosIndex = 0;

            _pathInfos.Add(pathPointInfo);
            _motionPathInfos.Add(t_motionInfo);
        }

        /// <summary>
        /// 移除路径信息
        /// </summary>
        /// <param name="t_motionInfo"></param>
        public override void Call_RemoveTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            int lineIndex = 0;
            // If the name matches no bound path, nothing happens; otherwise the four parallel
            // lists lose the same index, and a pending good goes back to the pool.
            if (GetTheMotionPathIndex(t_motionInfo._PathName.Value, ref lineIndex))
            {
                _motionPathInfos.RemoveAt(lineIndex);
                _pathInfos.RemoveAt(lineIndex);

                _isResetDeliverPos.RemoveAt(lineIndex);

                if (_deliverObj[lineIndex] != null)
                {
                    Singleton<PoolsManager>.Instance.PushObj(_deliverObj[lineIndex]);
                }
                _deliverObj.RemoveAt(lineIndex);

                // Removing the last path ends the motion and rebuilds the stock.
                if (_motionPathInfos.Count == 0)
                {
                    PlayMotion_Exit();
                }
            }
        }


        protected override void PlayMotion_Enter()
        {
            base.PlayMotion_Enter();

            //最大货物数量
            _maxNumOfGoods = _groundStackingC.gridTable.Value.x *
                _groundStackingC.gridTable.Value.y *
                _groundStackingC.gridTable.Value.z;

            if (_isResetDeliverPos.Count > 0)
            {
                _isResetDeliverPos.Clear();
                _deliverObj.Clear();
            }

            // Capacity is columns × rows × layers, e.g. 4 × 3 × 2 = 24. The incoming slot counter
            // starts at the current stock, so new goods fill the slot after the last existing
            // child.
            _releaseGoodsIndex = _goodsRoot.childCount;
        }

        protected override void PlayMotion_Exit()
        {
            base.PlayMotion_Exit();
            ResetTheGoodsActionsOfShelves();
        }


        public override void Call_IntoGoodsToTheEquipment(string t_pathName, AnimatorSystem.GoodsInfo t_goods)
        {
            // The good becomes part of the stack, and its collider is switched on like those of
            // the goods spawned in ResetTheGoodsActionsOfShelves.
            t_goods._GoodsObj.SetParent(_goodsRoot);
            Singleton<PoolsManager>.Instance.SetModelObjLayerMask(t_goods._GoodsObj.gameObject, _goodsRoot.gameObject.layer);
            Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(true, t_goods._GoodsObj);
        }

        /// <summary>
        /// 判断货物是否可以进入或者货架满了
        /// </summary>
        /// <param name="t_targetPos">即将进入的位置</param>
        /// <param name="t_pathName">该节点所在的路线名称</param>
        /// <returns></returns>
        public override bool Call_IsCanIntoGoods(Vector3 t_targetPos, string t_pathName, string t_goodsName)
        {
            // Capacity is measured in reserved slot indices, not children, so a slot handed out in
            // Call_GetTheHandoverPosOfGoods counts as taken before its good arrives.
            if (_releaseGoodsIndex < _maxNumOfGoods)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取货物的交接地点
        /// </summary>
        /// <param name="t_lastEntity">和本实体交互的实体对象</param>
        /// <param name="t_motionInfo"></param>
        /// <returns>没有机会了则会返回原点</returns>
        public override Vector3 Call_GetTheHandoverPosOfGoods(AdsorptionSystem.AdsorptionInfo t_lastEntity, MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            int lineIndex = 0;
            GetTheMotionPathIndex(t_motionInfo._PathName.Value, ref lineIndex);

            // A goodsDir whose remainder after % 180, taken absolute, is 90 (such as 90, 270 or
            // -90) swaps the footprint. The slot is reserved by advancing the counter after its
            // world position is computed.
            Vector3 returnPos = GetThePosByGridIndex(_releaseGoodsIndex, Mathf.Abs(_groundStackingC.goodsDir.Value % 180) == 90);

            returnPos = _goodsRoot.TransformPoint(returnPos);
            _releaseGoodsIndex++;
            return returnPos;
        }

        /// <summary>
        /// 出库口节点调用：从本实体节点的对象池里生成一个产品到动画系统中用于执行播放动画
        /// </summary>
        /// <param name="t_MotionPath">路线信息</param>
        public override bool Call_BirthGoodsToAnimatorSystem(MotionSimulationSystem.MotionPathInfo t_MotionPath)
        {
            int lineIndex = 0;
            GetTheMotionPathIndex(t_MotionPath._PathName.Value, ref lineIndex);

            Transform goodsObj = null;
            // A true flag means nothing is pending, so a new good is detached; a false flag
            // re-offers the good the next node refused last time.
            if (_isResetDeliverPos[lineIndex])
            {
                // An empty stack reports success without sending anything.
                if (_goodsRoot.childCount == 0)
                {
                    return true;
                }

                // Clearing the flag first leaves the good pending if the next node refuses. The
                // last child is taken because slots fill layer by layer in child order, which puts
                // the last child on top.
                _isResetDeliverPos[lineIndex] = false;
                //从顶部取货
                goodsObj = _goodsRoot.GetChild(_goodsRoot.childCount - 1);
                //先把对象放到对象池的父级
                goodsObj.SetParent(Singleton<PoolsManager>.Instance.modelRootObj);
                _deliverObj[lineIndex] = goodsObj;
            }

            //======获取下一节点相关信息======
            //获取自身是为虚拟路线的最后一个节点的信息，如果出现问题则需要重写方法
            _agvAreaMotion = _animatorSystem.Call_GetTheTargetMotion(t_MotionPath._PathEntityIDs[1]);
            //判断自己是否可以把货物送出去，(也可以提供出关键信息由本实体传过去)
            if (!_agvAreaMotion.Call_IsCanIntoGoods(_deliverObj[lineIndex].position,t_MotionPath._PathName.Value, t_MotionPath._GoodsName))
            {
                // On refusal the good stays detached and is offered again on the next call.
                return false;
            }

            // The size is passed as depth then width (goodsSize z, then x) scaled by 0.01, with
            // the good's forward vector as its move direction.
            goodsObj = _deliverObj[lineIndex];
            //将物体从货物节点移出来，交给动画系统
            AnimatorSystem.GoodsInfo returnGoodsInfo = new AnimatorSystem.GoodsInfo()
            {
                _GoodsObj = goodsObj,
                _goodsDir = AnimatorSystem.GoodsInfo.GoodsDir.TheZAxisDirIsPostive,
                _size = new float[2] { _groundStackingC.goodsSize.Value.z * 0.01f, _groundStackingC.goodsSize.Value.x * 0.01f },
                _moveDir = goodsObj.forward
            };
            // The pending state is cleared, and the good moves to the pool root's layer with its
            // collider off before the next motion takes it.
            _isResetDeliverPos[lineIndex] = true;
            _deliverObj[lineIndex] = null;
            Singleton<PoolsManager>.Instance.SetModelObjLayerMask(goodsObj.gameObject, Singleton<PoolsManager>.Instance.modelRootObj.gameObject.layer);
            Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(false, goodsObj);

            _agvAreaMotion.Call_IntoGoodsToTheEquipment(t_MotionPath._PathName.Value, returnGoodsInfo);


            return true;
        }

        /// <summary>
        /// 获取货架上没有货物的网格的位置
        /// </summary>
        /// <returns>空位置</returns>
        private Vector3 GetThePosOfNullGrid(int t_offsetIndex = 0)
        {
            // Position of the slot just past the current stock, shifted by t_offsetIndex.
            return GetThePosByGridIndex(_goodsRoot.childCount+ t_offsetIndex , Mathf.Abs(_groundStackingC.goodsDir.Value % 180) == 90);
        }

        /// <summary>
        /// 获取指定的网格索引中的
        /// </summary>
        /// <param name="t_gridIndex">存到的第几个位置，一维索引</param>
        /// <param name="t_isRotate">是否旋转180度产生偏移</param>
        private Vector3 GetThePosByGridIndex(int t_gridIndex, bool t_isRotate)
        {
            // The origin is the first cell's centre, and the offsets below use the same possibly
            // swapped footprint.
            Vector3 leftBottonPos = GetTheLeftBottonPosOfArea(
                _groundStackingC.gridTable.Value, 
                _groundStackingC.goodsSize.Value, 
                _groundStackingC._goodsInterval.Value, t_isRotate);
            // The 1D index splits into column i mod columns, raw row i / columns and layer i /
            // (columns × rows); the row is then taken within its layer. With 3 columns and 2 rows,
            // i = 7 gives column 1, raw row 2 and layer 1, so row 2 − 2 = 0.
            Vector3Int gridIndex = Vector3Int.zero;
            //=====计算索引方向======
            int index = t_gridIndex;
            //x
            gridIndex.x = index % _groundStackingC.gridTable.Value.x;
            //y
            gridIndex.y = index / _groundStackingC.gridTable.Value.x;
            gridIndex.z = index / (_groundStackingC.gridTable.Value.x* _groundStackingC.gridTable.Value.y);
            gridIndex.y -= (gridIndex.z) * _groundStackingC.gridTable.Value.y;
            // Columns step along x by footprint width plus gap, rows step along z by footprint
            // depth plus gap, and layers step along y by the good's height with no gap.
            return leftBottonPos + 
                (Vector3.right * (gridIndex.x* ((t_isRotate ? _groundStackingC.goodsSize.Value.z : _groundStackingC.goodsSize.Value.x)+ _groundStackingC._goodsInterval.Value) * 0.01f)) +
                (Vector3.forward * (gridIndex.y * ((t_isRotate ? _groundStackingC.goodsSize.Value.x : _groundStackingC.goodsSize.Value.z) + _groundStackingC._goodsInterval.Value) * 0.01f)) +
                (Vector3.up * (gridIndex.z* _groundStackingC.goodsSize.Value.y * 0.01f));
        }

        /// <summary>
        /// 重置货架货物的动作
        /// </summary>
        private void ResetTheGoodsActionsOfShelves()
        {
            //计算货物数量
            int needGoodsNum = Mathf.FloorToInt(_groundStackingC.gridTable.Value.x * 
                _groundStackingC.gridTable.Value.y * 
                _groundStackingC.gridTable.Value.z * _groundStackingC.goodsRetentionRate.Value*0.01f);

            
            // The target stock is the grid volume times goodsRetentionRate percent, floored: 24
            // slots at 50 give 12. Equal counts go straight to relaying positions.
            if (needGoodsNum != _goodsRoot.childCount)
            {
                // Surplus goods go back to the pool from the last child down, keeping the lower
                // slots filled.
                if (needGoodsNum < _goodsRoot.childCount)
                {
                    //释放掉
                    for (int i = _goodsRoot.childCount - 1; i >= needGoodsNum; i--)
                    {
                        Singleton<PoolsManager>.Instance.PushObj(_goodsRoot.GetChild(i));
                    }
                }
                else
                {
                    Transform goodsRoot;
                    // With no goods, the template comes from the asset bundle, reset to identity
                    // rotation and turned goodsDir degrees about its own up axis; otherwise the
                    // first child serves as the template for the copies.
                    if (_goodsRoot.childCount == 0)
                    {
                        goodsRoot = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(_groundStackingC.goodsName.Value, _goodsRoot);
                        Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(true, goodsRoot);

                        //设置模板
                        goodsRoot.rotation = Quaternion.identity;
                        goodsRoot.Rotate(Vector3.up, _groundStackingC.goodsDir.Value, Space.Self);
                    }
                    else
                    {
                        goodsRoot = _goodsRoot.GetChild(0);
                    }
                    //生成新的货物
                    int newGoodsNum = needGoodsNum - _goodsRoot.childCount;
                    // The count is taken after any template was added, so the template counts
                    // toward the target.
                    for (int i = 0; i < newGoodsNum; i++)
                    {
                        Transform goodsObjRoot = Singleton<PoolsManager>.Instance.GetObjByInstantiate(
                            _groundStackingC.goodsName.Value, goodsRoot, _goodsRoot);
                        Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(true, goodsObjRoot);
                    }
                }
            }

        
            // Every good is then placed by slot index, including the goods that were already
            // present.
            UpdateTheGoodsPos(_groundStackingC.gridTable.Value, _groundStackingC.goodsSize.Value, Mathf.Abs(_groundStackingC.goodsDir.Value % 180) == 90);
        }


        /// <summary>
        /// Walks layers, then rows, then columns, computing index x + y·columns + z·columns·rows,
        /// the same mapping as GetThePosByGridIndex, and stops once the index reaches childCount;
        /// children beyond the grid volume keep their old positions.
        /// </summary>
        private void UpdateTheGoodsPos(Vector3Int t_gridTabal, Vector3Int t_goodsSize, bool t_isRotate)
        {
            int index = 0;
            //获取原点坐标
            Vector3 leftBottonPos = GetTheLeftBottonPosOfArea(t_gridTabal, t_goodsSize, _groundStackingC._goodsInterval.Value, t_isRotate);
            //先按Z方向堆叠层计算
            for (int z = 0; z < t_gridTabal.z; z++)
            {
                //=========层的基坐标==========
                Vector3 zLayerPos = leftBottonPos + z * t_goodsSize.y * 0.01f * Vector3.up;
                //=========行基坐标=========
                for (int y = 0; y < t_gridTabal.y; y++)
                {

                    Vector3 yLinePos = zLayerPos + Vector3.forward * (y * ((t_isRotate ? t_goodsSize.x : t_goodsSize.z)  + _groundStackingC._goodsInterval.Value) * 0.01f);

                    //将第一列计算完，移动索引来快速划分
                    for (int x = 0; x < t_gridTabal.x; x++)
                    {
                        //先把第一列算出来
                        index = x + y * t_gridTabal.x + z * t_gridTabal.x * t_gridTabal.y;
                        //判断是否已经赋值完毕，跳出
                        if (index == _goodsRoot.childCount)
                            return;
                        _goodsRoot.GetChild(index).localPosition = yLinePos + Vector3.right * (x * ((t_isRotate ? t_goodsSize.z : t_goodsSize.x) + _groundStackingC._goodsInterval.Value) * 0.01f);
                    }

                }
            }
        }

        /// <summary>
        /// Returns the centre of the first cell relative to an area centred on the origin: half of
        /// (area minus one good) in metres, on the negative x and z sides. A 90-degree turn
        /// (an odd quarter turn of goodsDir) swaps the footprint. Example: 3 goods of 100 with gap 10 → area 320
        /// → offset -1.1.
        /// </summary>
        private Vector3 GetTheLeftBottonPosOfArea(Vector3Int t_gridTabal, Vector3Int t_goodsSize, int _goodsInterval, bool t_isRotate)
        {
            // Vector3Int is a struct, so swapping this copy leaves the caller's goodsSize
            // unchanged.
            int temp = 0;
            if (t_isRotate)
            {
                temp = t_goodsSize.x;
                t_goodsSize.x = t_goodsSize.z;
                t_goodsSize.z = temp;
            }
            //======计算出区域的尺寸=====
            Vector3Int areaSize = Vector3Int.zero;
            // X goods have X − 1 gaps between them, and rows along z follow the same rule.
            areaSize.x = ( t_goodsSize.x * t_gridTabal.x) + _goodsInterval*(t_gridTabal.x-1);
            areaSize.y = t_gridTabal.z * t_goodsSize.y;
            areaSize.z = ( t_goodsSize.z * t_gridTabal.y) + _goodsInterval * (t_gridTabal.y - 1);
            return -(areaSize.x - t_goodsSize.x)*0.005f*Vector3.right - (areaSize.z - t_goodsSize.z) * 0.005f * Vector3.forward;
        }

        /// <summary>
        /// IController hook returning the UIArch architecture interface.
        /// </summary>
        public IArchitecture GetArchitecture()
        {
            return Architecture<UIArch>.Interface;
        }
    }
}
