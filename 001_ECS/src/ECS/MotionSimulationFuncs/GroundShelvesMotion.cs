/*
 * Simulates a ground shelf rack that takes goods in and sends goods out through left and right
 * slots on either side of each aisle, with every good parented under one goods root. Each bound
 * path gets one entry in four parallel lists: path info, path point, a ready flag and a pending
 * object. Binding the first path runs PlayMotion_Enter, which derives capacity and layout
 * distances from the shelf component. Removing the last path runs PlayMotion_Exit, which restores
 * the default goods count. Incoming goods get a slot position from Call_GetTheHandoverPosOfGoods,
 * and outgoing goods are picked by child index in Call_BirthGoodsToAnimatorSystem. Both methods
 * step the same cursor, made of aisleIndex, isleftGoodsPos and shelvesGoodsNum.
 */
using System.Collections.Generic;
using UnityEngine;
using SyvoZo;

namespace ECS.MotionSimulationFuncs
{
    public class GroundShelvesMotion : BaseMotion,IController
    {
        /// <summary>
        /// Shelf configuration read by PlayMotion_Enter and ResetTheGoodsActionsOfShelves; its
        /// sizes are multiplied by 0.01 wherever they become positions.
        /// </summary>
        private CommonShelves_DefComponent _shelvesComponent;

        //接收到的当前未使用的货架网格的索引
        private Shelves_DefComponent.ShelvesGridInfo _recvGridIndex;

        /// <summary>
        /// Motion of the entity at index 1 of an outbound path, fetched again on every
        /// Call_BirthGoodsToAnimatorSystem call.
        /// </summary>
        private BaseMotion _agvAreaMotion;

        //复位与AGV区对接的接货点位
        private List<bool> _isResetDeliverPos;

        /// <summary>
        /// Per bound path, the good already detached from the goods root but not yet accepted by
        /// the next node, or null. Together with _isResetDeliverPos (true means a new good may be
        /// picked), it shares its indices with _motionPathInfos and _pathInfos.
        /// </summary>
        private List<Transform> _deliverObj;

        //用于循环的变量
        private int _loopIndex;
        /// <summary>
        /// Parent of every stored good: its childCount is the stock level used by the capacity
        /// checks, and the outbound index arithmetic relies on its child order.
        /// </summary>
        private Transform _goodsRoot;
        //从左到右每列存放的货物的数量
        private int shelvesGoodsNum;
        //从左到右每列存放的货物的数量
        private int shelvesDefauleGoodsNum;
        //通道索引
        private int aisleIndex;
        //是否为左侧货位
        private bool isleftGoodsPos;

        //货架与货架之间的间距
        private float _shelvesPadding;
        //排面之间的距离偏移
        private float shelvesPosDictance;
        //存放位置偏移
        private float goodsPosOffset;
        //是否为双排货架
        private bool isDoubleRow;

        /// <summary>
        /// Local position on the centre line of the first aisle, at the model's negative corner in
        /// y and z; every slot position is an offset from it.
        /// </summary>
        private Vector3 firstAisleBackPos;

        /// <summary>
        /// Must run before any other call: it creates the per-path lists, then looks up the
        /// transform component by entity ID, and from its owner the shelf component and the goods
        /// root.
        /// </summary>
        public override void OnInitializedMotion(uint t_entityID)
        {
            _EntityID = t_entityID;

            _motionPathInfos = new List<MotionSimulationSystem.MotionPathInfo>(4);
            _pathInfos = new List<AnimatorSystem.PathPointInfo>(4);
            _adsorptionSystem = Singleton<Coordinator>.Instance.GetSystem<AdsorptionSystem>();
            _interactionsSystem = Singleton<Coordinator>.Instance.GetSystem<InteractionsSystem>();
            _animatorSystem = Singleton<Coordinator>.Instance.GetSystem<AnimatorSystem>();

            _isResetDeliverPos = new List<bool>(2);
            _deliverObj = new List<Transform>(2);

            _interactionsSystem.Entities.TryGetValue(_EntityID, out _transformC);
            _shelvesComponent = Singleton<Coordinator>.Instance.GetComponent<CommonShelves_DefComponent>(_transformC.Owner);

            // Transform.Find returns null when the model has no child of that name.
            _goodsRoot = _shelvesComponent.Owner.ModelTrans.Find("存货点");
            // Gap between neighbouring shelves, added into the aisle step in PlayMotion_Enter.
            _shelvesPadding = 0.06f;
        }

        /// <summary>
        /// 如果不是最后一个节点则可问
        /// </summary>
        /// <param name="t_motionInfo"></param>
        /// <returns></returns>
        public override bool Call_CanPlayMotionAsHead(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            // If this entity is the last node of any bound path, it is a receiving end and cannot
            // head another path; _pathInfos[i] and _motionPathInfos[i] describe the same path.
            for (int i = 0; i < _motionPathInfos.Count; i++)
            {
                if (_pathInfos[i]._IndexInThePath == _motionPathInfos[i]._PathEntityIDs.Count - 1)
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
                if (_pathInfos[i]._IndexInThePath == 0)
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
            // Enter runs before the entries below are added, so the way it clears the per-path
            // lists never drops this path.
            if (_pathInfos.Count == 0)
            {
                //播放动画时，才调用进入函数
                PlayMotion_Enter();
            }

            AnimatorSystem.PathPointInfo pathPointInfo = null;
            //本实体节点的路径点信息
            if (t_motionInfo._PathEntityIDs[0] == _EntityID)
            {
                // As the first node, this entity sends goods out, so its ready flag starts true
                // and Call_BirthGoodsToAnimatorSystem may pick a good at once; otherwise it is
                // taken as the last node and the flag starts false.
                pathPointInfo = new AnimatorSystem.PathPointInfo { _IndexInThePath = 0 };
                _isResetDeliverPos.Add(true);
            }
            else
            {
                pathPointInfo = new AnimatorSystem.PathPointInfo { _IndexInThePath = t_motionInfo._PathEntityIDs.Count - 1 };
                _isResetDeliverPos.Add(false);
            }
            // A null entry keeps _deliverObj aligned with the other lists.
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
            // If the name matches no bound path, nothing happens; otherwise all four parallel
            // lists lose the same index.
            if (GetTheMotionPathIndex(t_motionInfo._PathName.Value, ref lineIndex))
            {
                _motionPathInfos.RemoveAt(lineIndex);
                _pathInfos.RemoveAt(lineIndex);

                _isResetDeliverPos.RemoveAt(lineIndex);

                // A good that was detached for delivery but never accepted goes back to the pool.
                if (_deliverObj[lineIndex] != null)
                {
                    Singleton<PoolsManager>.Instance.PushObj(_deliverObj[lineIndex]);
                }
                _deliverObj.RemoveAt(lineIndex);

                // Removing the last path ends the motion and rebuilds the default stock.
                if (_motionPathInfos.Count == 0)
                {
                    PlayMotion_Exit();
                }
            }
        }



        protected override void PlayMotion_Enter()
        {
            base.PlayMotion_Enter();

            if (_isResetDeliverPos.Count > 0)
            {
                _isResetDeliverPos.Clear();
                _deliverObj.Clear();
            }



            isleftGoodsPos = false;
            // Capacity is rows × levels × positions per grid × aisles, doubled for the left and
            // right slot of each position: 2 rows, 3 levels, 2 positions and 2 aisles give 24 × 2
            // = 48.
            _maxNumOfGoods = _shelvesComponent.rowsNumber.Value * 
                _shelvesComponent.levelNumber.Value * 
                _shelvesComponent.posNumberOfGrid.Value * 
                _shelvesComponent.aisleNumber.Value;
            _maxNumOfGoods *= 2;

            // shelvesGoodsNum is the stock per aisle, and integer division drops any remainder.
            // shelvesDefauleGoodsNum keeps that value as the target for
            // ResetTheGoodsActionsOfShelves. The cursor starts on the right side of the last
            // aisle, so the first handover wraps to the left side of aisle 0.
            shelvesGoodsNum = _goodsRoot.childCount / _shelvesComponent.aisleNumber.Value;
            shelvesDefauleGoodsNum = shelvesGoodsNum;
            aisleIndex = _shelvesComponent.aisleNumber.Value - 1;

            // Starts from minus half the model size, then moves x past one grid width and half an
            // aisle.
            firstAisleBackPos = -_transformC.GetTheModelsSize() * 0.5f;
            firstAisleBackPos.x += (_shelvesComponent.gridSize.Value.x + _shelvesComponent.aisleWidth.Value * 0.5f) * 0.01f;

            // Any shelvesType other than the literal compared here counts as double row.
            isDoubleRow = _shelvesComponent.shelvesType.Value == "单伸" ? false : true;
            if(isDoubleRow)
            {
                // goodsPosOffset is the x distance from an aisle's centre line to a slot, and
                // shelvesPosDictance is the x step from one aisle to the next.
                goodsPosOffset = ((_shelvesPadding + _shelvesComponent.aisleWidth.Value * 0.5f + _shelvesComponent.gridSize.Value.x * 1.5f) * 0.01f);
                shelvesPosDictance = _shelvesComponent.aisleWidth.Value + _shelvesComponent.gridSize.Value.x * 4;
                shelvesPosDictance = shelvesPosDictance * 0.01f + _shelvesPadding * 3;
            }
            else
            {
                // Single-row example: aisle 100 and grid width 120 give an offset of (100 + 120) ×
                // 0.5 × 0.01 = 1.1 and a step of (100 + 240) × 0.01 + 0.06 = 3.46.
                goodsPosOffset = ((_shelvesComponent.aisleWidth.Value + _shelvesComponent.gridSize.Value.x) * 0.5f) * 0.01f;
                shelvesPosDictance = _shelvesComponent.aisleWidth.Value + _shelvesComponent.gridSize.Value.x * 2;
                shelvesPosDictance = shelvesPosDictance * 0.01f + _shelvesPadding;
            }
        }

        protected override void PlayMotion_Exit()
        {
            base.PlayMotion_Exit();
            ResetTheGoodsActionsOfShelves();
        }

        public override void Call_IntoGoodsToTheEquipment(string t_pathName, AnimatorSystem.GoodsInfo t_goods)
        {
            // Reparenting under the goods root raises childCount, which is the value the capacity
            // checks count.
            t_goods._GoodsObj.SetParent(_goodsRoot);
            Singleton<PoolsManager>.Instance.SetModelObjLayerMask(t_goods._GoodsObj.gameObject, _goodsRoot.gameObject.layer);

        }

        /// <summary>
        /// 判断货物是否可以进入或者货架满了
        /// </summary>
        /// <param name="t_targetPos">即将进入的位置</param>
        /// <param name="t_pathName">该节点所在的路线名称</param>
        /// <returns></returns>
        public override bool Call_IsCanIntoGoods(Vector3 t_targetPos, string t_pathName , string t_goodsName)
        {
            // Only the child count decides; the position, path and goods name play no part.
            if (_goodsRoot.childCount < _maxNumOfGoods)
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
            Vector3 returnPos = Vector3.zero;

            // A full shelf returns Vector3.zero and leaves the cursor unchanged.
            if (_goodsRoot.childCount >= _maxNumOfGoods)
            { return returnPos; }

            // The cursor moves to the left slot, then the right slot, of one aisle, then to the
            // next aisle. Starting from the Enter state with 2 aisles, the calls give aisle 0
            // left, aisle 0 right, aisle 1 left, aisle 1 right. shelvesGoodsNum grows by one,
            // after the position is computed, on each call that starts with the cursor on the last
            // aisle.
            if (aisleIndex == _shelvesComponent.aisleNumber.Value - 1)
            {
                if (!isleftGoodsPos)
                {
                    isleftGoodsPos = true;
                    aisleIndex = 0;
                }
                else
                {
                    isleftGoodsPos = false;
                }

                returnPos = GetThePosOfNullGrid();
                shelvesGoodsNum++;
            }
            else
            {
                if (!isleftGoodsPos)
                {
                    isleftGoodsPos = true;
                    aisleIndex++;
                }
                else
                {
                    isleftGoodsPos = false;
                }
                returnPos = GetThePosOfNullGrid();
            }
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
            // A true flag means nothing is pending for this path, so a new good is detached. A
            // false flag means the last offer was refused, and the same object is offered again
            // below.
            if (_isResetDeliverPos[lineIndex])
            {
                // An empty shelf reports success without sending anything.
                if (_goodsRoot.childCount == 0)
                {
                    return true;
                }
                //获取需要出去的货物Index
                int goodsIndex = shelvesGoodsNum * (aisleIndex + 1);
                // The index covers blocks of shelvesGoodsNum per aisle up to the current aisle,
                // minus 2 for the left slot or 1 for the right: shelvesGoodsNum 6 and aisleIndex 1
                // give child 10 or child 11.
                if (isleftGoodsPos)
                {
                    //左边位置的货物索引需要计算
                    goodsIndex -= 2;
                }
                else
                {
                    goodsIndex--;
                }

                // The flag is cleared before the next node is asked, so a refusal leaves this good
                // pending.
                _isResetDeliverPos[lineIndex] = false;
                goodsObj = _goodsRoot.GetChild(goodsIndex);
                //先把对象放到对象池的父级
                goodsObj.SetParent(Singleton<PoolsManager>.Instance.modelRootObj);
                _deliverObj[lineIndex] = goodsObj;

                // The cursor then steps back. Above aisle 0, aisleIndex just decreases. At aisle 0
                // the side flips, moving after the left side back to the last aisle, and
                // shelvesGoodsNum drops by one.
                if (aisleIndex == 0)
                {
                    if (!isleftGoodsPos)
                    {
                        isleftGoodsPos = true;
                    }
                    else
                    {
                        isleftGoodsPos = false;
                        aisleIndex = _shelvesComponent.aisleNumber.Value - 1;
                    }
                    shelvesGoodsNum--;
                }
                else
                {
                    aisleIndex--;
                }
            }

            //获取自身是为虚拟路线的最后一个节点的信息，如果出现问题则需要重写方法
            _agvAreaMotion = _animatorSystem.Call_GetTheTargetMotion(t_MotionPath._PathEntityIDs[1]);
            // If the next node refuses, false is returned and the good stays detached and pending
            // for the next call.
            if (!_agvAreaMotion.Call_IsCanIntoGoods(_deliverObj[lineIndex].position, t_MotionPath._PathName.Value, t_MotionPath._GoodsName))
            {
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
                _size = new float[2] { _shelvesComponent.goodsSize.Value.z * 0.01f, _shelvesComponent.goodsSize.Value.x * 0.01f },
                _moveDir = goodsObj.forward
            };
            // Clearing the flag and the slot lets the next call pick a fresh good. The good takes
            // the pool root's layer before the next motion receives it.
            _isResetDeliverPos[lineIndex] = true;
            _deliverObj[lineIndex] = null;
            Singleton<PoolsManager>.Instance.SetModelObjLayerMask(goodsObj.gameObject, Singleton<PoolsManager>.Instance.modelRootObj.gameObject.layer);
            _agvAreaMotion.Call_IntoGoodsToTheEquipment(t_MotionPath._PathName.Value, returnGoodsInfo);
            return true;
        }




        /// <summary>
        /// 获取货架上没有货物的网格的位置
        /// </summary>
        /// <returns></returns>
        private Vector3 GetThePosOfNullGrid()
        {
            // Left and right slots share a position, so half the count gives the position number;
            // levels fill first, then positions along z. Example: 3 levels and shelvesGoodsNum 7
            // give position 3, so posIndex 1 and levelIndex 0.
            int nullGoodIndex = shelvesGoodsNum / 2;
            int posIndex = nullGoodIndex / _shelvesComponent.levelNumber.Value;
            int levelIndex = nullGoodIndex % _shelvesComponent.levelNumber.Value;

            Vector3 returnPos = firstAisleBackPos;
            //x方向通道偏移
            returnPos.x += shelvesPosDictance * aisleIndex;
            //Y
            returnPos.y += levelIndex * _shelvesComponent.gridSize.Value.y * 0.01f;


            //Z
            float step = (_shelvesComponent.gridSize.Value.z * 0.01f / _shelvesComponent.posNumberOfGrid.Value);
            // Each grid is split into posNumberOfGrid steps along z, and the good sits in the
            // middle of its step: grid depth 120 with 2 positions gives a step of 0.6, so posIndex
            // 1 lands at 0.9.
            returnPos.z += step * (posIndex + 0.5f);

            //x只能存放在左侧或右侧
            if (isleftGoodsPos)
            {
                returnPos.x -= (goodsPosOffset);
            }
            else
            {
                returnPos.x += (goodsPosOffset);
            }

            // The local slot position is turned into world space through the goods root.
            returnPos = _goodsRoot.TransformPoint(returnPos);
            return returnPos;
        }

        /// <summary>
        /// 重置货架货物的动作
        /// </summary>
        private void ResetTheGoodsActionsOfShelves()
        {
            //计算货物数量
            string goodsName = _shelvesComponent.goodsName.Value;
            // The target stock is the per-aisle count recorded in PlayMotion_Enter times the
            // number of aisles.
            int needGoodsNum = shelvesDefauleGoodsNum * _shelvesComponent.aisleNumber.Value;

            if (needGoodsNum > _goodsRoot.childCount)
            {
                //生成货物，
                Vector3 _defaultScaleByInitial = Vector3.one;
                // With no good to copy, the scale is the configured goods size divided, axis by
                // axis, by the asset's default size; otherwise the first child's scale is reused.
                if (_goodsRoot.childCount == 0)
                {
                    //获取标准尺寸
                    Vector3Int goodsDefaultSize = _shelvesComponent.GetTheGoodsDefaultSize(goodsName);
                    _defaultScaleByInitial.x = _shelvesComponent.goodsSize.Value.x * 1.0f / goodsDefaultSize.x;
                    _defaultScaleByInitial.y = _shelvesComponent.goodsSize.Value.y * 1.0f / goodsDefaultSize.y;
                    _defaultScaleByInitial.z = _shelvesComponent.goodsSize.Value.z * 1.0f / goodsDefaultSize.z;
                }
                else
                {
                    _defaultScaleByInitial = _goodsRoot.GetChild(0).localScale;
                }


                // New goods are spawned under the goods root and turned 90 degrees about y; their
                // positions are not set here.
                for (int i = _goodsRoot.childCount; i < needGoodsNum; i++)
                {
                    Transform goodsObjRoot = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(goodsName, _goodsRoot);
                    goodsObjRoot.localEulerAngles = new Vector3(0, 90, 0);
                    goodsObjRoot.localScale = _defaultScaleByInitial;
                }
            }
            else
            {
                // Surplus goods go back to the pool from the last child down, so the lower indices
                // keep their order; equal counts remove nothing.
                for (int i = _goodsRoot.childCount - 1; i > needGoodsNum - 1; i--)
                {
                    Singleton<PoolsManager>.Instance.PushObj(_goodsRoot.GetChild(i));
                }
            }
        }

        /// <summary>
        /// 调整所有货物的布局
        /// </summary>
        /// <param name="t_rowNum">总排数</param>
        /// <param name="t_numOfNeedGoods_Single">每通道需要的货物数量</param>
        private void ResetPositionOfAllTheGoods_SingleRow(int t_rowNum, int t_numOfNeedGoods_Single)
        {
            //货物索引
            int goodsIndex = 0;
            int aisle, rowIndex, levelIndex;

            //货物布局的坐标
            Vector3 goodsLocalPos, goodsPos;

            float step = (_shelvesComponent.gridSize.Value.z * 0.01f / _shelvesComponent.posNumberOfGrid.Value);
            //通道起始偏移
            goodsLocalPos = -_transformC.GetTheModelsSize() * 0.5f;
            // The first aisle's centre line, half a z step in from the back.
            goodsLocalPos.x += _shelvesComponent.gridSize.Value.x * 0.01f + _shelvesComponent.aisleWidth.Value * 0.01f * 0.5f;
            goodsLocalPos.z += step * 0.5f;//起始偏移半格

            Vector3 tempGoodsLocalPos = goodsLocalPos;

            int numOfGoods = 0;
            // Children are placed in pairs, the left one at 2k and the right one at 2k+1, by
            // levels first, then rows along z, then aisles along x. numOfGoods counts pairs in the
            // current aisle; when it reaches t_numOfNeedGoods_Single, the goto leaves both inner
            // loops and moves on to the next aisle. The goods root needs at least twice as many
            // children as pairs placed, or GetChild throws.
            for (aisle = 0; aisle < _shelvesComponent.aisleNumber.Value; aisle++)
            {
                for (rowIndex = 0; rowIndex < t_rowNum; rowIndex++)
                {
                    for (levelIndex = 0; levelIndex < _shelvesComponent.levelNumber.Value; levelIndex++)
                    {
                        if (numOfGoods == t_numOfNeedGoods_Single)
                        {
                            numOfGoods = 0;
                            tempGoodsLocalPos.y = goodsLocalPos.y;
                            goto Check;
                        }
                        //左侧货位
                        goodsPos.x = tempGoodsLocalPos.x - goodsPosOffset;
                        goodsPos.y = tempGoodsLocalPos.y;
                        goodsPos.z = tempGoodsLocalPos.z;
                        _goodsRoot.GetChild(goodsIndex).localPosition = goodsPos;
                        goodsIndex++;
                        //右侧货位
                        goodsPos.x = tempGoodsLocalPos.x + goodsPosOffset;
                        _goodsRoot.GetChild(goodsIndex).localPosition = goodsPos;
                        goodsIndex++;
                        tempGoodsLocalPos.y += _shelvesComponent.gridSize.Value.y;
                        numOfGoods++;
                    }
                    tempGoodsLocalPos.y = goodsLocalPos.y;
                    tempGoodsLocalPos.z += step;
                }
                Check:
                tempGoodsLocalPos.z = goodsLocalPos.z;
                tempGoodsLocalPos.x += shelvesPosDictance;
            }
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
