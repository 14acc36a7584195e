/*
 * Drives one stacker crane model through a pick-and-place cycle by swapping the per-frame handler
 * held in _animatorFunc, which Call_OnUpdateFunc runs once per frame. A pickup task moves the
 * crane along its forward axis and the loading dock along its up axis at the same time, then
 * extends the forks empty. A placement task then lifts the dock with the goods, retracts the
 * forks, carries the goods to the end target, extends the forks again, lowers the dock and
 * retracts the forks empty. The stage fields (_targetPos, _moveDelta, _moveDelta2, _target2Vec)
 * are overwritten at each stage, so stages must run in this order. ForkStackingMotionMgr hands out
 * and reuses instances based on _isUseless.
 */
using System;
using UnityEngine;

namespace ECS.MotionSimulationFuncs
{
    /// <summary>
    /// 堆垛机数据基类，包含基础的运动表现
    /// </summary>
    public class BaseStackerMotion
    {
        /// <summary>
        /// Set to true by Call_OnExitFunc and to false by Call_OnEnterFunc; ForkStackingMotionMgr
        /// hands out an instance again only while this is true.
        /// </summary>
        public bool _isUseless;
        /// <summary>
        /// Table 堆垛机的实体ID
        /// </summary>
        protected int _stackerID;//堆垛机id
        /// <summary>
        /// Table 是否空闲
        /// </summary>
        protected bool _IsIdle;
        /// <summary>
        /// Upstream equipment given with the placement task; it is set running once the goods are
        /// on the forks, or when the task is removed while it is paused, and is cleared after the
        /// first of these.
        /// </summary>
        protected BaseMotion _lastMotion;

        /// <summary>
        /// Multicast per-frame step. During combined crane and dock travel it holds two handlers
        /// that each unsubscribe when done, so a null result after unsubscribing means both moves
        /// have finished.
        /// </summary>
        protected Action _animatorFunc;
        /// <summary>
        /// Invoked when the forks finish retracting empty, which ends both the pickup stage and the
        /// placement stage.
        /// </summary>
        protected Action<BaseStackerMotion> _callbackEvent;
        /// <summary>
        /// 是否是去取货回程
        /// </summary>
        protected bool _isReceiving;

        /// <summary>
        /// Table 货物抬起的高度
        /// </summary>
        protected float _liftDis;

        /// <summary>
        /// Local 取靠近货物时候的偏移值，为了看起来不会真正的接触到模型
        /// </summary>
        protected float _touchGoodsOffset;
        /// <summary>
        /// Table 堆垛机的模型
        /// </summary>
        protected Transform _stackerObj;
        /// <summary>
        /// Reference 货叉物体索引
        /// </summary>
        private Transform[] _forkObjs;
        /// <summary>
        /// Reference 载货台
        /// </summary>
        protected Transform _liftingObj;

        /// <summary>
        /// Local 影响的货叉等部件的索引
        /// </summary>
        protected int _movePartsIndex;
        /// <summary>
        /// Per-frame step for crane travel or for the two middle forks; also reused as scratch for
        /// the final snap correction.
        /// </summary>
        private Vector3 _moveDelta;
        /// <summary>
        /// Per-frame step for the dock, or for the two outer forks, which move twice as far as the
        /// middle ones.
        /// </summary>
        private Vector3 _moveDelta2;
        /// <summary>
        /// Offset from the dock to the target, expressed in the crane's own axes: z is travel along
        /// forward, y is dock height including _touchGoodsOffset, and x is fork reach along right.
        /// </summary>
        private Vector3 _target2Vec;

        /// <summary>
        /// 当前目标位置
        /// </summary>
        protected Vector3 _targetPos;
        /// <summary>
        /// Final target of the current task; after the goods are lifted it is reused as the travel
        /// target for the placement leg.
        /// </summary>
        protected Vector3 _endTargetPos;


        /// <summary>
        /// 抓取的货物
        /// </summary>
        protected AnimatorSystem.GoodsInfo _pickedGoods;

        /// <summary>
        /// 绑定的流水线路线的名称
        /// </summary>
        protected string _bindPathName;


        /// <summary>
        /// Table 堆垛机移动速度
        /// </summary>
        protected float _stackerMoveSpeed;
        /// <summary>
        /// Table 载货台升降速度
        /// </summary>
        protected float _goodsDockSpeed;
        /// <summary>
        /// Table 货叉伸缩速度
        /// </summary>
        protected float _forkSpeed;
        /// <summary>
        /// Table 抓取后的货物运动速度
        /// </summary>
        protected float _pickSpeed;
        /// <summary>
        /// Table 当前堆垛机的波次
        /// </summary>
        protected byte _animatorLevel;

        /// <summary>
        /// 获取堆垛机的实体ID
        /// </summary>
        public int GetTheStackerID()
        {
            return _stackerID;
        }
        /// <summary>
        /// 获取货物绑定的物流路线
        /// </summary>
        public string GetPathNameOfTheStacker()
        {
            return _bindPathName;
        }
        /// <summary>
        /// 获取堆垛机的空闲状态
        /// </summary>
        public bool IsIdle()
        {
            return _IsIdle;
        }

        /// <summary>
        /// Assumes a goods object is held; _pickedGoods is null before a placement task and after
        /// placement or removal.
        /// </summary>
        public void SetParentsOfTheGoods(Transform t_goodsRoot)
        {
            _pickedGoods._GoodsObj.SetParent(t_goodsRoot);
        }

        /// <summary>
        /// 获取货物对象
        /// </summary>
        /// <returns></returns>
        public AnimatorSystem.GoodsInfo GetTheGoods()
        {
            return _pickedGoods;
        }

        #region 外部方法-ECSsystems
        /// <summary>
        /// Must run before any task, because it resolves the dock and forks and sets _animatorFunc
        /// to a no-op so Call_OnUpdateFunc can be called safely.
        /// </summary>
        public virtual void Call_OnEnterFunc(Transform t_stackerObj, float t_moveSpeed, float t_dockLiftingSpeed, float t_forkMoveSpeed, float t_liftDis,float t_touchOffset, int stackerId)
        {
            _liftDis = t_liftDis;
            _stackerObj = t_stackerObj;
            _IsIdle = true;
            // The dock is found by child name, and the forks are then looked up by name under the
            // dock.
            _liftingObj = _stackerObj.Find("载货台");
            ResetTheFork(_liftingObj);
            // Children of the crane from index 4 onward are the parts moved together during travel
            // and reset on exit.
            _movePartsIndex = 4;
            _touchGoodsOffset = t_touchOffset;
            _isUseless = false;
            _animatorFunc = Animator_Null;

            //Table 属性配置
            _stackerMoveSpeed = t_moveSpeed;
            _goodsDockSpeed = t_dockLiftingSpeed;
            _forkSpeed = t_forkMoveSpeed;
            // The speed for lifting and lowering goods reuses the dock speed, not a separate
            // setting.
            _pickSpeed = _goodsDockSpeed;

            _stackerID = stackerId;
        }

        /// <summary>
        /// Invokes whatever stage handler is current; with Animator_Null installed nothing moves.
        /// </summary>
        public void Call_OnUpdateFunc()
        {
            _animatorFunc();
        }

        /// <summary>
        /// Marks the instance reusable and idle, then puts the forks and the travelling parts back
        /// toward their local origin.
        /// </summary>
        public virtual void Call_OnExitFunc()
        {
            _isUseless = true;
            _IsIdle = true;
            Vector3 t_tempPos;
            //先将第一层的货叉去掉变化
            if (_animatorLevel == 2)
            {
                // Only when the forks are out (level 2) is their local x reset to zero, retracting
                // them at once.
                for (int i = 0; i < _forkObjs.Length; ++i)
                {
                    Transform t_forkObj = _forkObjs[i];
                    t_tempPos = t_forkObj.localPosition;
                    t_tempPos.x = 0;
                    t_forkObj.localPosition = t_tempPos;
                }
            }
            // Shifts every travelling part by the negative of the dock's local z, so the dock
            // returns to local z zero while the parts keep their spacing; dock height is not reset
            // here.
            float t_changeZ = -_liftingObj.localPosition.z;
            for (int i = _movePartsIndex; i < _stackerObj.childCount; ++i)
            {
                Transform t_movePartOfLadder = _stackerObj.GetChild(i);
                t_tempPos = t_movePartOfLadder.localPosition;
                t_tempPos.z += t_changeZ;

                t_movePartOfLadder.localPosition = t_tempPos;

            }
        }

        #region 任务部分
        /// <summary>
        /// Starts the empty leg to the pickup point. _isReceiving stays true until the forks have
        /// carried the goods back, which sends the later fork-extension stage down the carry
        /// branch.
        /// </summary>
        public void Call_Task_ToPickupGoods(Action<BaseStackerMotion> t_callback, Vector3 t_pickupPos, string t_pathName)
        {
            _bindPathName = t_pathName;
            _animatorLevel = 1;
            _isReceiving = true;
            _IsIdle = false;

            _callbackEvent = t_callback;
            _endTargetPos = t_pickupPos;

            // Chooses the NoGoods handler pair when _pickedGoods is null, which is the case after
            // Call_OnEnterFunc, after a completed placement and after Call_RemoveTask.
            SetMoveingTargetOfTheLifting(_endTargetPos);
        }

        /// <summary>
        /// Starts the placement leg from the pickup position. The first stage raises the dock and
        /// goods by _liftDis, then the forks retract, and only after that does the crane travel
        /// toward t_placementPos.
        /// </summary>
        public void Call_Task_ToPlacementGoods(Action<BaseStackerMotion> t_callback, Vector3 t_placementPos,
            AnimatorSystem.GoodsInfo t_pickupGoods,BaseMotion t_lastMotion)
        {
            _pickedGoods = t_pickupGoods;

            _callbackEvent = t_callback;
            _endTargetPos = t_placementPos;

            // The lift target is the current dock position plus _liftDis along the crane's up
            // axis; the step is _pickSpeed times the current frame time.
            _targetPos = _liftDis * _stackerObj.up;
            _targetPos += _liftingObj.position;
            _moveDelta2 = _liftingObj.up * (_pickSpeed * Time.deltaTime);
            _animatorFunc = Animator_LiftGoodsDock;
            _lastMotion = t_lastMotion;
        }


        /// <summary>
        /// 移除当前任务
        /// </summary>
        /// <param name="t_pathName"></param>
        /// <returns></returns>
        public bool Call_RemoveTask(string t_pathName)
        {
            // A task is only cancelled by the path it was bound to; any other name leaves the
            // crane running and returns false.
            if (_bindPathName == t_pathName)
            {
                _animatorFunc = Animator_Null;

                #region 
                //先将第一层的货叉去掉变化
                if (_animatorLevel == 2)
                {
                    Vector3 t_tempPos;
                    for (int i = 0; i < _forkObjs.Length; ++i)
                    {
                        Transform t_forkObj = _forkObjs[i];
                        t_tempPos = t_forkObj.localPosition;
                        t_tempPos.x = 0;
                        t_forkObj.localPosition = t_tempPos;
                    }

                    // If the upstream equipment was paused waiting for this crane, it is restarted
                    // so it does not stay blocked after the cancel.
                    if (_lastMotion != null && _lastMotion.Call_IsPauseOfTheMotion())
                    {
                        _lastMotion.Call_SetThisEquipmentToRunning();
                    }
                }
                #endregion

                _IsIdle = true;

                // Held goods go back to the object pool and the reference is cleared, so the next
                // pickup uses the NoGoods chain.
                if (null != _pickedGoods)
                {
                    Singleton<PoolsManager>.Instance.PushObj(_pickedGoods._GoodsObj);
                    _pickedGoods = null;
                }

                return true;
            }

            return false;
        }

        #region 内容部分
        /// <summary>
        /// The array is allocated once and refilled on each enter. Order matters: indices 0 and 1
        /// move at half the speed of 2 and 3, and index 3 is the fork whose position decides when
        /// extension is complete.
        /// </summary>
        protected virtual void ResetTheFork(Transform t_liftingObj)
        {
            if (null == _forkObjs)
            {
                _forkObjs = new Transform[4];
            }

            _forkObjs[0] = t_liftingObj.Find("前中货叉");
            _forkObjs[1] = t_liftingObj.Find("后中货叉");
            _forkObjs[2] = t_liftingObj.Find("前外货叉");
            _forkObjs[3] = t_liftingObj.Find("后外货叉");
        }

        /// <summary>
        /// Splits the world offset from the dock to the target into the crane's forward, right and
        /// up components and sets up the combined travel and dock move.
        /// </summary>
        private void SetMoveingTargetOfTheLifting(Vector3 t_targetPos)
        {
            _moveDelta = t_targetPos - _liftingObj.position;
            _target2Vec.z = Vector3.Dot(_moveDelta, _stackerObj.forward);
            _target2Vec.x = Vector3.Dot(_moveDelta, _stackerObj.right);
            _target2Vec.y = Vector3.Dot(_moveDelta, _stackerObj.up);
            // The touch offset is added to the height so the dock stops short of the goods model
            // rather than meeting it exactly.
            _target2Vec.y += _touchGoodsOffset;

            // The first target leaves out the right (fork) component; it is added only when the
            // forks extend.
            _targetPos = _liftingObj.position;
            _targetPos += _target2Vec.z * _stackerObj.forward +
                _target2Vec.y * _stackerObj.up;

            // Steps are fixed from Time.deltaTime at the moment of the call. For example, speed 2
            // and deltaTime 0.02 give 0.04 per frame, negated when the target lies behind.
            _moveDelta = _stackerObj.forward * (_stackerMoveSpeed * Time.deltaTime);
            _moveDelta *= _target2Vec.z > 0f ? 1 : -1;

            _moveDelta2 = _stackerObj.up * (_goodsDockSpeed * Time.deltaTime);
            _moveDelta2 *= _target2Vec.y > 0f ? 1 : -1;

            // With goods held, the handlers also move the goods object by the same steps so that
            // it rides along.
            if (null == _pickedGoods)
            {
                _animatorFunc = Animator_StackerMove_NoGoods;
                _animatorFunc += Animator_GoodsDockMove_NoGoods;
            }
            else
            {
                _animatorFunc = Animator_StackerMove;
                _animatorFunc += Animator_GoodsDockMove;
            }
        }

        protected void Animator_Null()
        {

        }

        /// <summary>
        /// Moves the travelling children and the goods by one forward step each frame until the
        /// dock passes the target, then snaps them back by the remaining horizontal difference.
        /// </summary>
        protected void Animator_StackerMove()
        {
            // Completion reads the dock position, so it can only finish if the dock moves with the
            // children shifted here.
            if (IsCompleteTheMove(_liftingObj.position, _targetPos, _moveDelta))
            {
                _moveDelta = _targetPos - _liftingObj.position;
                // Height is zeroed so the snap only corrects travel and does not change the dock
                // height, which the dock handler owns.
                _moveDelta.y = 0f;
                _pickedGoods._GoodsObj.position += _moveDelta;
                for (int i = _movePartsIndex; i < _stackerObj.childCount; ++i)
                {
                    _stackerObj.GetChild(i).position += _moveDelta;
                }

                _animatorFunc -= Animator_StackerMove;
                // Null means the dock handler has already unsubscribed, so this handler sets up
                // fork extension toward the side component of the target.
                if (null == _animatorFunc)
                {
                    _targetPos += _target2Vec.x * _stackerObj.right;

                    _moveDelta = _stackerObj.right * (_forkSpeed * Time.deltaTime);
                    _moveDelta *= _target2Vec.x > 0f ? 1 : -1;
                    // Outer forks step twice as far as middle forks, so at full reach the middle
                    // forks are halfway out.
                    _moveDelta2 = _moveDelta * 2;
                    _animatorFunc = Animator_ExtendTheForks;
                    _animatorLevel = 2;
                }
            }
            else
            {
                _pickedGoods._GoodsObj.position += _moveDelta;
                for (int i = _movePartsIndex; i < _stackerObj.childCount; ++i)
                {
                    _stackerObj.GetChild(i).position += _moveDelta;
                }
            }
        }

        protected void Animator_StackerMove_NoGoods()
        {
            if (IsCompleteTheMove(_liftingObj.position, _targetPos, _moveDelta))
            {
                _moveDelta = _targetPos - _liftingObj.position;
                _moveDelta.y = 0f;

                for (int i = _movePartsIndex; i < _stackerObj.childCount; ++i)
                {
                    _stackerObj.GetChild(i).position += _moveDelta;
                }

                _animatorFunc -= Animator_StackerMove_NoGoods;
                if (null == _animatorFunc)
                {
                    _targetPos += _target2Vec.x * _stackerObj.right;

                    _moveDelta = _stackerObj.right * (_forkSpeed * Time.deltaTime);
                    _moveDelta *= _target2Vec.x > 0f ? 1 : -1;
                    _moveDelta2 = _moveDelta * 2;
                    _animatorFunc = Animator_ExtendTheForks_NoGoods;
                    _animatorLevel = 2;
                }
            }
            else
            {
                for (int i = _movePartsIndex; i < _stackerObj.childCount; ++i)
                {
                    _stackerObj.GetChild(i).position += _moveDelta;
                }
            }
        }

        /// <summary>
        /// Raises or lowers the dock and goods until the dock passes the target height, then snaps
        /// the height exactly; whichever of the two handlers finishes last starts the forks.
        /// </summary>
        protected void Animator_GoodsDockMove()
        {
            if (IsCompleteTheMove_Y(_liftingObj.position, _targetPos, _moveDelta2))
            {
                _moveDelta2 = _targetPos - _liftingObj.position;
                // Only y is kept, so the snap cannot undo horizontal travel made by the crane
                // handler in the same frame.
                _moveDelta2.x = 0f;
                _moveDelta2.z = 0f;

                _pickedGoods._GoodsObj.position += _moveDelta2;
                _liftingObj.position += _moveDelta2;

                _animatorFunc -= Animator_GoodsDockMove;
                if (null == _animatorFunc)
                {
                    _targetPos += _target2Vec.x * _stackerObj.right;
                    _moveDelta = _stackerObj.right * (_forkSpeed * Time.deltaTime);
                    _moveDelta *= _target2Vec.x > 0f ? 1 : -1;
                    _moveDelta2 = _moveDelta * 2;
                    _animatorFunc = Animator_ExtendTheForks;
                    _animatorLevel = 2;
                }
            }
            else
            {
                _liftingObj.position += _moveDelta2;
                _pickedGoods._GoodsObj.position += _moveDelta2;
            }
        }

        protected void Animator_GoodsDockMove_NoGoods()
        {
            if (IsCompleteTheMove_Y(_liftingObj.position, _targetPos, _moveDelta2))
            {
                _moveDelta2 = _targetPos - _liftingObj.position;
                _moveDelta2.x = 0f;
                _moveDelta2.z = 0f;

                _liftingObj.position += _moveDelta2;

                _animatorFunc -= Animator_GoodsDockMove_NoGoods;
                if (null == _animatorFunc)
                {
                    _targetPos += _target2Vec.x * _stackerObj.right;
                    _moveDelta = _stackerObj.right * (_forkSpeed * Time.deltaTime);
                    _moveDelta *= _target2Vec.x > 0f ? 1 : -1;
                    _moveDelta2 = _moveDelta * 2;
                    _animatorFunc = Animator_ExtendTheForks_NoGoods;
                    _animatorLevel = 2;
                }
            }
            else
            {
                _liftingObj.position += _moveDelta2;
            }
        }

        /// <summary>
        /// Moves the forks and goods along right until fork index 3 passes _targetPos, then snaps
        /// the outer forks by the remaining side distance and the middle forks by half of it.
        /// </summary>
        protected void Animator_ExtendTheForks()
        {
            if (IsCompleteTheMove(_forkObjs[_forkObjs.Length - 1].position, _targetPos, _moveDelta2))
            {
                _moveDelta = _targetPos - _forkObjs[_forkObjs.Length - 1].position;
                // Only the component along right is used for the snap. For example, 0.06 remaining
                // gives 0.06 for the outer forks and 0.03 for the middle forks.
                float t_Val = Vector3.Dot(_moveDelta, _stackerObj.right);
                _moveDelta2 = _stackerObj.right * t_Val;
                _moveDelta = _moveDelta2 * 0.5f;
                _forkObjs[0].position += _moveDelta;
                _forkObjs[1].position += _moveDelta;
                _forkObjs[2].position += _moveDelta2;
                _forkObjs[3].position += _moveDelta2;
                _pickedGoods._GoodsObj.position += _moveDelta2;

                // When the forks have come back carrying the goods from the pickup point, the
                // crane starts the travel to the placement target with the goods, and the upstream
                // equipment is released.
                if (_isReceiving)
                {
                    _isReceiving = false;
                    _animatorLevel = 1;
                    SetMoveingTargetOfTheLifting(_endTargetPos);

                    //加入货物到堆垛车
                    if (null != _lastMotion)
                    {
                        _lastMotion.Call_SetThisEquipmentToRunning();
                        _lastMotion = null;
                    }
                }
                else
                {
                    // After placing, the dock is lowered by _liftDis without the goods, leaving
                    // them where they were set down.
                    _targetPos -= _liftDis * _stackerObj.up;
                    _moveDelta2 = -_stackerObj.up * (_pickSpeed * Time.deltaTime);
                    _animatorFunc = Animator_LiftGoodsDock_NoGoods;
                }
            }
            else
            {
                _forkObjs[0].position += _moveDelta;
                _forkObjs[1].position += _moveDelta;
                _forkObjs[2].position += _moveDelta2;
                _forkObjs[3].position += _moveDelta2;
                _pickedGoods._GoodsObj.position += _moveDelta2;
            }
        }

        /// <summary>
        /// The forks move without goods. On completion the stage handler is cleared and the
        /// callback runs; after a placement the crane is then reset to idle with no goods and no
        /// bound path.
        /// </summary>
        protected void Animator_ExtendTheForks_NoGoods()
        {
            if (IsCompleteTheMove(_forkObjs[_forkObjs.Length - 1].position, _targetPos, _moveDelta2))
            {
                _moveDelta = _targetPos - _forkObjs[_forkObjs.Length - 1].position;
                float t_Val = Vector3.Dot(_moveDelta, _stackerObj.right);
                _moveDelta2 = _stackerObj.right * t_Val;
                _moveDelta = _moveDelta2 * 0.5f;
                _forkObjs[0].position += _moveDelta;
                _forkObjs[1].position += _moveDelta;
                _forkObjs[2].position += _moveDelta2;
                _forkObjs[3].position += _moveDelta2;

                _animatorFunc = Animator_Null;
                // The callback runs before the idle reset below, so it still sees the bound path,
                // the goods and a non-idle state.
                _callbackEvent(this);

                if (!_isReceiving)
                {
                    _animatorLevel = 0;
                    _IsIdle = true;
                    _pickedGoods = null;
                    _bindPathName = "";
                }
            }
            else
            {
                _forkObjs[0].position += _moveDelta;
                _forkObjs[1].position += _moveDelta;
                _forkObjs[2].position += _moveDelta2;
                _forkObjs[3].position += _moveDelta2;
            }
        }

        /// <summary>
        /// Raises the dock with the goods, then targets the dock centre so the forks can retract
        /// with the goods on them.
        /// </summary>
        private void Animator_LiftGoodsDock()
        {
            if (IsCompleteTheMove_Y(_liftingObj.position, _targetPos, _moveDelta2))
            {
                _moveDelta = _targetPos - _liftingObj.position;
                _moveDelta.x = 0f;
                _moveDelta.z = 0f;
                _liftingObj.position += _moveDelta;
                _pickedGoods._GoodsObj.position += _moveDelta;

                _targetPos = _liftingObj.position;

                _moveDelta = _stackerObj.right * (_forkSpeed * Time.deltaTime);
                // The sign is the reverse of the extension sign from _target2Vec.x, so the forks
                // move back toward the dock.
                _moveDelta *= _target2Vec.x > 0f ? -1 : 1;
                _moveDelta2 = _moveDelta * 2;
                _animatorFunc = Animator_ExtendTheForks;
            }
            else
            {
                _pickedGoods._GoodsObj.position += _moveDelta2;
                _liftingObj.position += _moveDelta2;
            }
        }

        /// <summary>
        /// Lowers the empty dock, then retracts the forks empty toward the dock centre; the
        /// retraction end then fires the callback.
        /// </summary>
        private void Animator_LiftGoodsDock_NoGoods()
        {
            if (IsCompleteTheMove_Y(_liftingObj.position, _targetPos, _moveDelta2))
            {
                _moveDelta = _targetPos - _liftingObj.position;
                _moveDelta.x = 0f;
                _moveDelta.z = 0f;
                _liftingObj.position += _moveDelta;

                _targetPos = _liftingObj.position;

                _moveDelta = _stackerObj.right * (_forkSpeed * Time.deltaTime);
                _moveDelta *= _target2Vec.x > 0f ? -1 : 1;
                _moveDelta2 = _moveDelta * 2;
                _animatorFunc = Animator_ExtendTheForks_NoGoods;
            }
            else
            {
                _liftingObj.position += _moveDelta2;
            }
        }

        /// <summary>
        /// True once the position has passed the target on world x or z against the step direction,
        /// ignoring axes whose step is at most 0.0001. For example, target x 5, position 5.2 and
        /// step +0.1 give -0.2 × 0.1 &lt; 0, so the move is complete.
        /// </summary>
        private bool IsCompleteTheMove(Vector3 t_pos, Vector3 t_targetPos, Vector3 t_moveDelta)
        {
            t_targetPos.x -= t_pos.x;
            if (t_targetPos.x * t_moveDelta.x < 0 && Mathf.Abs(t_moveDelta.x) > 0.0001f)
            {
                return true;
            }
            t_targetPos.z -= t_pos.z;
            if (t_targetPos.z * t_moveDelta.z < 0 && Mathf.Abs(t_moveDelta.z) > 0.0001f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same overshoot test on y only, with no small-step guard, so a zero y step never reports
        /// completion.
        /// </summary>
        private bool IsCompleteTheMove_Y(Vector3 t_pos, Vector3 t_targetPos, Vector3 t_moveDelta)
        {
            t_targetPos.y -= t_pos.y;
            if (t_targetPos.y * t_moveDelta.y < 0)
            {
                return true;
            }
            return false;
        }
        #endregion

        #endregion

        #endregion
    }
}
