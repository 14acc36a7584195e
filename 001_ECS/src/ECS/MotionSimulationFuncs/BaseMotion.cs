/*
 * BaseMotion is the per-entity base for equipment that carries goods along motion paths.
 * OnInitializedMotion must run first. It creates the lists, takes the adsorption, interaction and
 * animator systems from the Coordinator singleton, and looks up this entity's components.
 * Call_BindTheMotionPath and Call_RemoveTheMotionPath keep _motionPathInfos and _pathInfos
 * parallel by index, and they register or unregister the motion with the animator system as the
 * first path arrives or the last one leaves. Goods enter through Call_IsCanIntoGoods, whose queue
 * of path names lets one path feed at a time. Accepted goods are then stored in _goodsInfos with
 * _IndexOfPath pointing into the parallel path lists.
 */
using ECS.MotionSimulationFuncs;
using System.Collections.Generic;
using UnityEngine;


namespace ECS.MotionSimulationFuncs
{
    /// <summary>
    /// The update, delivery and head/tail hooks only return defaults here (empty bodies or true),
    /// so subclasses override them to give real behaviour.
    /// </summary>
    public class BaseMotion
    {
        public uint _EntityID;   //实体ID
        protected AdsorptionSystem _adsorptionSystem;
        protected InteractionsSystem _interactionsSystem;
        /// <summary>
        /// OnInitializedMotion fills this from AdsorptionSystem.entitys, and it stays null when
        /// that system has no entry for the entity.
        /// </summary>
        protected AdsorptionSystem.AdsorptionInfo _adsorptionInfo;
        protected AnimatorSystem _animatorSystem;
        protected AnimatorComponent _animatorComponent;
        protected TransformComponent _transformC;

        protected bool _isRunning;  //是否在动作
        /// <summary>
        /// Index i of this list and of _pathInfos describe the same bound path, so the two are
        /// always added and removed together.
        /// </summary>
        protected List<MotionSimulationSystem.MotionPathInfo> _motionPathInfos;  //路径信息
        protected List<AnimatorSystem.PathPointInfo> _pathInfos; //自己的路径信息数据
        /// <summary>
        /// Each entry's _IndexOfPath is an index into the two parallel path lists, and it is
        /// shifted down when an earlier path is removed.
        /// </summary>
        protected List<AnimatorSystem.GoodsInfo> _goodsInfos; //货品信息
        protected List<string> _waitReceiveGoodsQueue; //等待接收货物的路径队列
        protected string _receivingPathName; //正在接收货物的路径
        /// <summary>
        /// The values are indices into _goodsInfos, not path indices.
        /// </summary>
        protected List<int> _waitingIntoGoods; //等待进料
        /// <summary>
        /// Call_IsCanIntoGoods compares _goodsInfos.Count against this cap.
        /// </summary>
        protected int _maxNumOfGoods;  //一个路径最多有几个货物

        /// <summary>
        /// Goods receive a per-frame step of _moveSpeed * Time.deltaTime when they enter the
        /// equipment.
        /// </summary>
        protected float _moveSpeed; //货品移动速度
        /// <summary>
        /// This flag separates an explicit pause from simply not running, so resuming only restores
        /// _isRunning after a real pause.
        /// </summary>
        protected bool _pauseRunning;

        /// <summary>
        /// It must run before any other member, because every list is created here. _maxNumOfGoods
        /// is set first since it sizes _waitingIntoGoods, and each TryGetValue leaves its component
        /// null when the entity is absent.
        /// </summary>
        public virtual void OnInitializedMotion(uint t_entityID)
        {
            _maxNumOfGoods = 1;

            _EntityID = t_entityID;
            _motionPathInfos = new List<MotionSimulationSystem.MotionPathInfo>(4);
            _pathInfos = new List<AnimatorSystem.PathPointInfo>(4);
            _goodsInfos = new List<AnimatorSystem.GoodsInfo>(1);
            _waitingIntoGoods = new List<int>(_maxNumOfGoods);
            _adsorptionSystem = Singleton<Coordinator>.Instance.GetSystem<AdsorptionSystem>();
            _interactionsSystem = Singleton<Coordinator>.Instance.GetSystem<InteractionsSystem>();
            _animatorSystem = Singleton<Coordinator>.Instance.GetSystem<AnimatorSystem>();
            _waitReceiveGoodsQueue = new List<string>(2);
            _adsorptionInfo = null;

            _adsorptionSystem.entitys.TryGetValue(_EntityID, out _adsorptionInfo);
            _animatorSystem.Entities.TryGetValue(_EntityID, out _animatorComponent);
            _interactionsSystem.Entities.TryGetValue(_EntityID, out _transformC);
        }
        #region 基础函数

        /// <summary>
        /// 判断一个动作能否作为首段派遣，你可以新写一个继承该动作实体
        /// </summary>
        /// <returns></returns>
        public virtual bool Call_CanPlayMotionAsHead(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            return true;
        }
        /// <summary>
        /// 判断一个动作能否作为尾端派遣，你可以新写一个继承该动作实体
        /// </summary>
        /// <returns></returns>
        public virtual bool Call_CanPlayMotionAsTail(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            return true;
        }
        protected virtual void PlayMotion_Enter()
        {
            // PlayMotion_Exit reverses this registration.
            _animatorSystem.Call_AddTheMotionToTheUpdateSystem(this);
            if (_animatorComponent != null)
                _moveSpeed = _animatorComponent.Speeds[0] * 0.01f;
            _isRunning = true;
            // Entering a motion also clears any earlier pause.
            _pauseRunning = false;
        }
        public virtual void PlayMotion_Update()
        {

        }
        public virtual void PlayMotion_FixedUpdate()
        {

        }
        /// <summary>
        /// 退出
        /// </summary>
        protected virtual void PlayMotion_Exit()
        {
            _animatorSystem.Call_RemoveTheMotionToTheUpdateSystem(this);
            _isRunning = false;
        }
        /// <summary>
        /// 拿到路径根据路径开始行动
        /// </summary>
        /// <param name="t_motionInfo"></param>
        public virtual void Call_BindTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            // Only the first bound path enters the motion, and later paths share the running state
            // it sets.
            if (_pathInfos.Count == 0)
            {
                PlayMotion_Enter();
            }

            AnimatorSystem.PathPointInfo pathPointInfo = null;
            // The owner ID of this entity's adsorption component is searched for in the path to
            // find this entity's position along it.
            uint entityID = _adsorptionInfo._AdsorptionComponent.Owner.ID;
            for (int i = 0; i < t_motionInfo._PathEntityIDs.Count; i++)
            {
                if (t_motionInfo._PathEntityIDs[i] == entityID)
                {
                    pathPointInfo = new AnimatorSystem.PathPointInfo
                    {
                        _IndexInThePath = i,
                        _TargetPosInThePath = new[] { Vector3.zero, Call_GetTheTargetPos(t_motionInfo, i) }
                    };

                    // Both target slots end up holding the same handover point. For the path's
                    // last index that point is this entity's interface root, otherwise it is the
                    // next entity's handover position.
                    pathPointInfo._TargetPosInThePath[0] = pathPointInfo._TargetPosInThePath[1];
                    break;
                }
            }
            // The new path gets the same index in both lists, namely _pathInfos.Count - 1.
            _pathInfos.Add(pathPointInfo);
            _motionPathInfos.Add(t_motionInfo);

            // When this entity heads the new path, goods that finished a path ending here without
            // hiding are moved onto the new path. Any waiting-intake entry for those goods resumes
            // running, and their old path leaves the receive queue.
            if (pathPointInfo._IndexInThePath == 0)
            {
                for (int i = 0; i < _goodsInfos.Count; i++)
                {
                    int indexOfPath = _goodsInfos[i]._IndexOfPath;
                    // The parameter is reused to hold the goods' current path, so the queue
                    // removal below matches that path's name rather than the newly bound one.
                    t_motionInfo = _motionPathInfos[indexOfPath];

                    if (_pathInfos[indexOfPath]._IndexInThePath == t_motionInfo._PathEntityIDs.Count - 1 && !t_motionInfo._IsHideInEnd)
                    {
                        _goodsInfos[i]._IndexOfPath = _pathInfos.Count - 1;

                        for (int j = 0; j < _waitingIntoGoods.Count; j++)
                        {
                            if (_waitingIntoGoods[j] == i)
                            {
                                _isRunning = true;
                                _waitingIntoGoods.RemoveAt(j);
                                break;
                            }
                        }
                        for (int j = 0; j < _waitReceiveGoodsQueue.Count; j++)
                        {
                            if (_waitReceiveGoodsQueue[j] == t_motionInfo._PathName.Value)
                            {
                                _waitReceiveGoodsQueue.RemoveAt(j);
                                break;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 移除路径信息
        /// </summary>
        /// <param name="t_motionInfo"></param>
        public virtual void Call_RemoveTheMotionPath(MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            // Removal drops waiting entries for this path's goods, returns their objects to the
            // pool, reindexes whatever remains, and finally deletes the path from both lists.
            int i = 0;
            if (GetTheMotionPathIndex(t_motionInfo._PathName.Value, ref i))
            {
                // This loop must come before the goods are removed, because _waitingIntoGoods
                // stores _goodsInfos indices that would otherwise go stale.
                for (int j = _waitingIntoGoods.Count - 1; j >= 0; j--)
                {
                    if (_goodsInfos[_waitingIntoGoods[j]]._IndexOfPath == i)
                    {
                        _waitingIntoGoods.RemoveAt(j);
                    }
                }

                // The loop walks backward so RemoveAt skips nothing. Removing goods at j shifts
                // waiting indices above j down one, and goods on later paths are decremented to
                // match the RemoveAt(i) below. For example, with paths A, B and C, removing B
                // (i=1) moves goods on C from index 2 to 1.
                for (int j = _goodsInfos.Count - 1; j >= 0; j--)
                {
                    if (_goodsInfos[j]._IndexOfPath == i)
                    {
                        Singleton<PoolsManager>.Instance.PushObj(_goodsInfos[j]._GoodsObj);
                        _goodsInfos.RemoveAt(j);
                        for (int k = 0; k < _waitingIntoGoods.Count; k++)
                        {
                            if (_waitingIntoGoods[k] > j)
                                _waitingIntoGoods[k]--;
                        }
                    }
                    else if (_goodsInfos[j]._IndexOfPath > i)
                    {
                        _goodsInfos[j]._IndexOfPath--;
                    }
                }

                // Clearing _receivingPathName to an empty string, not null, matters because Call_IsCanIntoGoods
                // reads _receivingPathName.Length.
                if (_receivingPathName == t_motionInfo._PathName.Value)
                    _receivingPathName = "";

                _motionPathInfos.RemoveAt(i);  //移除路径
                _pathInfos.RemoveAt(i);
                

                // The motion exits once no path remains bound.
                if (_motionPathInfos.Count == 0)
                {
                    PlayMotion_Exit();
                }
            }

            // This loop runs even when the path was never bound, so its queued name is still
            // cleared.
            for (int j = _waitReceiveGoodsQueue.Count - 1; j >= 0; j--)
            {
                if (_waitReceiveGoodsQueue[j] == t_motionInfo._PathName.Value)
                {
                    _waitReceiveGoodsQueue.RemoveAt(j);
                    break;
                }
            }
        }

        /// <summary>
        /// 货物进入装备
        /// </summary>
        public virtual void Call_IntoGoodsToTheEquipment(string t_pathName, AnimatorSystem.GoodsInfo t_goods)
        {
            int indexOfPath = 0;
            // When the path name is not bound, no goods are added, but the receive queue still
            // advances below.
            if (GetTheMotionPathIndex(t_pathName, ref indexOfPath))
            {
                MotionSimulationSystem.MotionPathInfo _motionPath = _motionPathInfos[indexOfPath];

                // If this entity is the last stop of the incoming path and goods stay visible
                // there, the goods switch to the first bound path that does not end at this
                // entity. When no path qualifies, they keep the incoming path's index.
                if (_pathInfos[indexOfPath]._IndexInThePath == _motionPath._PathEntityIDs.Count - 1 && !_motionPath._IsHideInEnd)
                {
                    MotionSimulationSystem.MotionPathInfo nextMotionPath = null;
                    for (int j = 0; j < _motionPathInfos.Count; j++)
                    {
                        nextMotionPath = _motionPathInfos[j];
                        if (nextMotionPath._PathEntityIDs[nextMotionPath._PathEntityIDs.Count - 1] != _transformC.Owner.ID)
                        {
                            indexOfPath = j;
                            break;
                        }
                    }
                }

                t_goods._IndexOfPath = indexOfPath;
                // The goods aim at slot 1 of the chosen path's target. If the absolute components
                // sum below 0.001, the model's forward axis is used instead, which avoids
                // normalizing a near-zero vector.
                t_goods._moveDir = _pathInfos[indexOfPath]._TargetPosInThePath[1] - t_goods._GoodsObj.position;  //计算靶向位置方向
                if (Mathf.Abs(t_goods._moveDir.x) + Mathf.Abs(t_goods._moveDir.y) + Mathf.Abs(t_goods._moveDir.z) < 0.001f)  //如果目标位置为Vector.zero
                {
                    t_goods._moveDir = _transformC.Owner.ModelTrans.forward;
                }
                else
                {
                    t_goods._moveDir.Normalize();
                }
                // The step is computed once, using the deltaTime of the frame that admitted the
                // goods.
                t_goods._moveDelta = t_goods._moveDir * (_moveSpeed * Time.deltaTime);

                _goodsInfos.Add(t_goods);  //添加货物
            }

            // After a path delivers, it leaves the receive queue and the next queued path, if any,
            // becomes _receivingPathName, so paths take turns feeding this equipment.
            for (int i = 0; i < _waitReceiveGoodsQueue.Count; i++)
            {
                if (_waitReceiveGoodsQueue[i] == t_pathName)
                {
                    //移除等待接收的路径
                    _waitReceiveGoodsQueue.RemoveAt(i);

                    // When the queue empties, _receivingPathName keeps its old value until
                    // CheckAndAddTheWaittingGoodsQueue sets a new first entry.
                    if (_waitReceiveGoodsQueue.Count <= 0)
                        break;

                    _receivingPathName = _waitReceiveGoodsQueue[0];
                    break;
                }
            }
        }
        #endregion

        #region 判断设施是否能进货
        /// <summary>
        /// The asking path is queued first, so a refused path still keeps its place in line. The
        /// method accepts only while running, only from the current receiving path, and only while
        /// goods are below _maxNumOfGoods. For example, with queue [A,B], receiver A, one goods
        /// held and a cap of 1, A is refused because it is full and B because it is not its turn.
        /// </summary>
        public virtual bool Call_IsCanIntoGoods(Vector3 t_targetPos, string t_pathName, string t_goodsName)
        {
            CheckAndAddTheWaittingGoodsQueue(t_pathName);

            if (_isRunning)
            {
                if (_waitReceiveGoodsQueue.Count == 0)
                    return true;

                // _receivingPathName starts null; this branch is only reached when the queue is not empty, and
                // CheckAndAddTheWaittingGoodsQueue has set _receivingPathName for the first entry.
                if (_receivingPathName.Length == 0)
                {
                    _receivingPathName = _waitReceiveGoodsQueue[0];
                }

                if (_receivingPathName != t_pathName)
                {
                    return false;
                }

                if (_goodsInfos.Count < _maxNumOfGoods)
                {
                    return true;
                }

                return false;
            }

            return false;
        }
        #endregion

        #region 货品相关操作系列函数
        /// <summary>
        /// 是否有货品存在
        /// </summary>
        /// <returns></returns>
        public bool Call_IsHadGoodsInTheEntity()
        {
            return _goodsInfos.Count != 0;
        }

        /// <summary>
        /// 获取接货物的路径名称
        /// </summary>
        /// <returns></returns>
        public string Call_GetThePathNameToRecGoods()
        {
            // The result is null before any path has queued, and it is an empty string after the
            // receiving path was removed.
            return _receivingPathName;
        }

        /// <summary>
        /// 设置动作为暂停
        /// </summary>
        public void Call_SetThisEquipmentToPause()
        {
            // A second pause does nothing.
            if (_pauseRunning)
                return;

            _pauseRunning = true;
            _isRunning = false;
        }

        /// <summary>
        /// 设置动作为运行
        /// </summary>
        public void Call_SetThisEquipmentToRunning()
        {
            // This only resumes after a pause, so it cannot start a motion that never entered.
            if (_pauseRunning == false)
                return;

            _pauseRunning = false;
            _isRunning = true;
        }

        /// <summary>
        /// 设置动作为运行
        /// </summary>
        public virtual void Call_SetThisEquipmentToRunning(string t_pathName)
        {
            // The base implementation ignores t_pathName.
            Call_SetThisEquipmentToRunning();
        }
        public bool Call_IsPauseOfTheMotion()
        {
            return _pauseRunning;
        }
        #endregion

        #region 获取交接的语句
        /// <summary>
        /// 获取这个路径下下一设施的交货位置
        /// </summary>
        /// <param name="t_motionInfo"></param>
        /// <param name="t_indexInPath"></param>
        /// <returns></returns>
        protected virtual Vector3 Call_GetTheTargetPos(MotionSimulationSystem.MotionPathInfo t_motionInfo, int t_indexInPath)
        {
            Vector3 handoverPos = Vector3.zero;

            // The last entity of a path hands goods over at its own interface root. Otherwise the
            // next entity's motion reports where it accepts goods from this one.
            if (t_indexInPath == t_motionInfo._PathEntityIDs.Count - 1)
            {
                 handoverPos = _adsorptionInfo._AdsorptionComponent.InterfaceRoot.position;  //获取接口位置
                return handoverPos;
            }
            uint entityID = t_motionInfo._PathEntityIDs[t_indexInPath + 1];
            handoverPos = _animatorSystem.Call_GetTheTargetMotion(entityID).Call_GetTheHandoverPosOfGoods(_adsorptionInfo, t_motionInfo);

            return handoverPos;
        }

        /// <summary>
        /// 获取货物交接的位置信息
        /// </summary>
        /// <param name="t_lastEntity"></param>
        /// <param name="t_motionInfo"></param>
        /// <returns></returns>
        public virtual Vector3 Call_GetTheHandoverPosOfGoods(AdsorptionSystem.AdsorptionInfo t_lastEntity, MotionSimulationSystem.MotionPathInfo t_motionInfo)
        {
            // An entity with no interfaces receives goods at the top centre of its model, meaning
            // its position plus half its height along the model's up axis.
            if (_adsorptionInfo._AdsorptionComponent.InterfaceNum == 0)
            {
                return _transformC.GetTheModelsPos() + _transformC.Owner.ModelTrans.up * (_transformC.GetTheModelsSize().y * 0.5f);
            }
            return _adsorptionInfo._AdsorptionComponent.InterfaceRoot.position;
        }
        #endregion

        #region 货物操作相关系列函数
        /// <summary>
        /// 从数据池里获取一个动态生成的货物进入装备
        /// </summary>
        /// <param name="t_MotionPath"></param>
        public virtual bool Call_BirthGoodsToAnimatorSystem(MotionSimulationSystem.MotionPathInfo t_MotionPath)
        {
            // The spawn point prefers the child with this name, then the interface root, then the
            // top centre of the model.
            Transform transform = _transformC.Owner.ModelTrans.Find("载货台");
            if (transform == null)
            {
                transform = _adsorptionInfo._AdsorptionComponent.InterfaceRoot;
            }

            Vector3 pos = Vector3.zero;
            if (transform == null)
            {
                pos = _transformC.GetTheModelsPos() + Vector3.up * (_transformC.GetTheModelsSize().y * 0.5f);
            }
            else
            {
                pos = transform.position;
            }

            // The admission check runs before anything is taken from the pool, so a refusal spawns
            // no object.
            if (Call_IsCanIntoGoods(pos, t_MotionPath._PathName.Value, t_MotionPath._GoodsName) == false)
            {
                return false;
            }

            Vector3Int defaultSize = _animatorSystem.Call_GetTheGoodsDefaultSize(t_MotionPath._GoodsName);
            // Each axis of the path's goods size is divided by the asset's default size. For
            // example, (200,100,50) over a default of (100,100,100) gives a scale of (2,1,0.5).
            Vector3 goodsSize = new Vector3(t_MotionPath._GoodsSize.Value.x * 1.0f / defaultSize.x, t_MotionPath._GoodsSize.Value.y * 1.0f / defaultSize.y, t_MotionPath._GoodsSize.Value.z * 1.0f / defaultSize.z);

            Transform obj = Singleton<PoolsManager>.Instance.GetObjFromAssetBundle(t_MotionPath._GoodsName, null);
            Singleton<PoolsManager>.Instance.Call_SetTheColliderOfObj(false, obj);
            obj.position = pos;
            // The goods are turned a quarter turn about the model's up axis, relative to the
            // model's own rotation.
            obj.rotation = _transformC.Owner.ModelTrans.rotation *Quaternion.AngleAxis(90, _transformC.Owner.ModelTrans.up);
            obj.localScale = goodsSize;

            AnimatorSystem.GoodsInfo goodsInfo = new AnimatorSystem.GoodsInfo()
            {
                _GoodsObj = obj,
                _goodsDir = 1
            };
            // _size reorders the goods size to z, x, y and scales each value by 0.01.
            goodsInfo._size = new[] { t_MotionPath._GoodsSize.Value.z * 0.01f, t_MotionPath._GoodsSize.Value.x * 0.01f, t_MotionPath._GoodsSize.Value.y * 0.01f };
            // This call also advances the receive queue past this path.
            Call_IntoGoodsToTheEquipment(t_MotionPath._PathName.Value, goodsInfo);
            return true;
        }

        public List<AnimatorSystem.GoodsInfo> Call_GetGoodsInfos()
        {
            // The caller gets the live list itself, so changes to it affect this motion.
            return _goodsInfos;
        }

        /// <summary>
        /// 将货品进料到下一设备
        /// </summary>
        /// <returns></returns>
        protected virtual bool DeliverGoods(int t_goodsIndex)
        {
            // The base implementation reports every delivery as successful.
            return true;
        }
        #endregion


        #region 工具函数
        // 判断一个队列中是否存在一个路径名称，如果不存在就添加进去
        protected virtual void CheckAndAddTheWaittingGoodsQueue(string t_targetPathName)
        {
            // Duplicate names are ignored, and the first name added to an empty queue becomes the
            // receiving path.
            if (!_waitReceiveGoodsQueue.Contains(t_targetPathName))
            {
                _waitReceiveGoodsQueue.Add(t_targetPathName);

                if (_waitReceiveGoodsQueue.Count == 1)
                {
                    _receivingPathName = t_targetPathName;
                }
            }
        }

        protected bool GetTheMotionPathIndex(string t_pathName, ref int t_index)
        {
            // The search scans from the end so the last match wins, and t_index is left unchanged
            // when nothing matches.
            for (int i = _motionPathInfos.Count - 1; i >= 0; i--)
            {
                if (_motionPathInfos[i]._PathName.Value == t_pathName)
                {
                    t_index = i;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// This uses the same backward search as above but returns the path itself, or null when
        /// none matches.
        /// </summary>
        protected MotionSimulationSystem.MotionPathInfo GetTheMotionPathInfo(string t_pathName)
        {
            for (int i = _motionPathInfos.Count - 1; i >= 0; i--)
            {
                if (_motionPathInfos[i]._PathName.Value == t_pathName)
                {
                    return _motionPathInfos[i];
                }
            }
            return null;
        }
        #endregion
    }
}
