/*
 * Base animator for AGVs: it binds to a device's transform and animator components, remembers the
 * pose to restore when the task is removed, and holds the last and next motions around its path.
 * UpdateAnimator either advances the base animation or, while waiting, polls the next motion every
 * few calls until it can take the goods. Forward raycasts from the front face of the model detect
 * blocking objects, and the result also sets how often the check repeats.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace ECS.MotionSimulationFuncs.Animators
{
    public class BaseAGV_Animator : AnimatorBase
    {
        /// <summary>
        /// AGVAnimatorsMgr compares this when choosing a pooled animator; only subclasses can set
        /// it.
        /// </summary>
        public AGV_Type _AgvType { get;protected set; }

        protected TransformComponent _selfComponent;
        AnimatorComponent _selfAnimatorC;

        protected BaseMotion _lastMotion;
        protected BaseMotion _nextMotion;

        protected Vector3 _agvDefaultPos;
        protected Quaternion _agvDefaultRotate;
        protected float _goodsSize;

        protected List<Vector3> _pathPoints;

        /// <summary>
        /// _avoidCheckDelta is the interval and _currAvoidDelta the counter. With an interval of
        /// 40, the counter climbs 0 to 40 on skipped calls, and the call that finds them equal
        /// resets it and runs the check, so checks run once every 41 calls. Both start at 0, so the
        /// first call checks at once.
        /// </summary>
        protected byte _avoidCheckDelta = 0;
        protected byte _currAvoidDelta = 0;

        protected Vector3 _avoidLightDir;
        protected Vector3 _afterTurnDir;
        protected Vector3 _checkStartPos;

        protected float _turnCheckLength;
        protected bool _isAvoiding;
        protected float _avoidLightLenght;
        protected bool _isNeedAvoiding;
        protected int _modelLayer;
        protected RaycastHit _hitinfo;

        protected float _roundRadius;
        protected Vector3 _roundCenterPos;
        protected float _roundAngleDelta;

        public override void OnInitialized()
        {
            base.OnInitialized();

            // Bit mask of the Model and Outline layers, so the raycasts below only hit objects on
            // those two layers.
            _modelLayer = 1 << LayerMask.NameToLayer("Model") | 1 << LayerMask.NameToLayer("Outline");

            // Default forward ray length used by UpdateTheAGVIsBeBlocked.
            _avoidLightLenght = 1.0f;
            _goodsSize = 0.6f;
        }

        public void SetThePathName(string t_pathName)
        {
            _pathName = t_pathName;
        }

        /// <summary>
        /// Must run before the AGV moves: it binds the components, takes the owner's model
        /// transform as the device and captures its current pose as the default that
        /// RemoveTheAnimatorTask restores.
        /// </summary>
        public virtual void OnResetTheDeviceObj(TransformComponent t_transC, AnimatorComponent t_animatorC)
        {
            _selfComponent = t_transC;
            _selfAnimatorC = t_animatorC;

            _deviceObj = t_transC.Owner.ModelTrans;

            _agvDefaultPos = _deviceObj.position;
            _agvDefaultRotate = _deviceObj.rotation;

            // Speeds needs at least two entries. The first is scaled by 0.01 (150 becomes 1.5);
            // the second is used as is.
            _moveSpeed = _selfAnimatorC.Speeds[0] * 0.01f;
            _pullingSpeed = _selfAnimatorC.Speeds[1];
        }

        public virtual void OnResetTheLastAndNextMotion(BaseMotion t_lastMotion, BaseMotion t_nextMotion, string t_pathName)
        {
            _lastMotion = t_lastMotion;
            _nextMotion = t_nextMotion;
            _pathName = t_pathName;
        }

        public string GetThePathName()
        {
            return _pathName;
        }

        /// <summary>
        /// Length is the model size along z. Turning radius is _roundRadius, which stays 0 unless a
        /// subclass sets it.
        /// </summary>
        public virtual (float carLength, float turningRad) GetLengthAndTurningRadOfTheAGV()
        {
            return (_selfComponent.GetTheModelsSize().z, _roundRadius);
        }

        public override void RemoveTheAnimatorTask()
        {
            base.RemoveTheAnimatorTask();
            // Clearing the path name is what lets AGVAnimatorsMgr reuse this animator. The pose is
            // restored only if a device was bound.
            _pathName = "";
            if (_deviceObj != null)
            {
                _deviceObj.position = _agvDefaultPos;
                _deviceObj.rotation = _agvDefaultRotate;
            }
        }

        public BaseMotion GetTheAgvLastMotion()
        {
            return _lastMotion;
        }

        public BaseMotion GetTheAgvNextMotion()
        {
            return _nextMotion;
        }

        protected bool _isWaiting;
        /// <summary>
        /// While waiting, the base animation does not advance. IsCanRunning is polled once per
        /// interval of _avoidCheckDelta calls, and waiting ends when it returns true.
        /// </summary>
        public override void UpdateAnimator()
        {
            if (_isWaiting)
            {
                if (_currAvoidDelta == _avoidCheckDelta)
                    _currAvoidDelta = 0;
                else
                {
                    _currAvoidDelta++;
                    return;
                }
                _isWaiting = !IsCanRunning();
            }
            else
            {
                base.UpdateAnimator();
            }
        }

        protected virtual bool IsCanRunning()
        {
            // Requires _nextMotion and _goodsInfo with its goods object to be set before waiting
            // starts.
            return _nextMotion.Call_IsCanIntoGoods(_targetPos, _pathName, _goodsInfo._GoodsObj.name);
        }

        public virtual void SetTheWorkPath(List<Vector3> t_paths)
        {
            _pathPoints = t_paths;
        }

        public override void SetTheAnimatorTask(Vector3 t_targetPos, string t_pathName, Transform t_deviceObj, int t_deviceIndex, 
            float t_moveSpeed, float t_pullingSpeed, AnimatorSystem.GoodsInfo t_goodsInfo, Action<string> t_callBack)
        {
            base.SetTheAnimatorTask(t_targetPos, t_pathName, t_deviceObj, t_deviceIndex, t_moveSpeed, t_pullingSpeed, t_goodsInfo, t_callBack);
            // A new task starts with no pending avoidance and not waiting, so a waiting state from
            // an earlier task does not carry over.
            _isNeedAvoiding = false;
            _isWaiting = false;
        }

        public override void SetTheAnimatorTask(Vector3 t_targetPos, string t_pathName, Transform t_deviceObj, int t_deviceIndex,
            float t_moveSpeed, float t_pullingSpeed, Action<string> t_callBack)
        {
            base.SetTheAnimatorTask(t_targetPos, t_pathName, t_deviceObj, t_deviceIndex, t_moveSpeed, t_pullingSpeed, t_callBack);
            _isNeedAvoiding = false;
            _isWaiting = false;
        }

        /// <summary>
        /// Casts three parallel rays forward from the front face, at the centre and at half the
        /// model width to each side. For a model 2 long, the rays start 1 unit ahead of its
        /// position. Any hit on the mask counts as blocked, whatever its tag. Stores the direction
        /// for later UpdateTheAGVIsBeBlocked calls.
        /// </summary>
        public virtual bool CheckTheAvoidStateOfAGV(float t_lightLength)
        {
            _avoidLightDir = _deviceObj.forward;
            Vector3 startPos = _deviceObj.position + _avoidLightDir * (_selfComponent.GetTheModelsSize().z * 0.5f);

            if (Physics.Raycast(startPos, _avoidLightDir, t_lightLength, _modelLayer))
            {
                return true;
            }
            if (Physics.Raycast(startPos - _deviceObj.right * (_selfComponent.GetTheModelsSize().x * 0.5f), _avoidLightDir, t_lightLength, _modelLayer))
            {
                return true;
            }
            if (Physics.Raycast(startPos + _deviceObj.right * (_selfComponent.GetTheModelsSize().x * 0.5f), _avoidLightDir, t_lightLength, _modelLayer))
            {
                return true;
            }
            return false;
        }

        public virtual bool CheckTheAvoidStateOfAGV(Vector3 t_startPos,Vector3 t_rayVec,float t_lightLength)
        {
            // Only a hit tagged Movable counts. A hit sets the check interval to 120 calls and a
            // clear ray sets it to 40, so a blocked AGV rechecks less often.
            if(Physics.Raycast(t_startPos, t_rayVec, out _hitinfo, t_lightLength, _modelLayer)
                &&_hitinfo.transform.tag == "Movable")
            {
                _isAvoiding = true;
                _avoidCheckDelta = 120;
                return _isAvoiding;
            }
            _isAvoiding = false;
            _avoidCheckDelta = 40;
            return _isAvoiding;
        }

        /// <summary>
        /// Rate-limited by the same counter as the waiting poll. Between checks, _isAvoiding keeps
        /// its last value.
        /// </summary>
        protected virtual void UpdateTheAGVIsBeBlocked()
        {
            if (_currAvoidDelta == _avoidCheckDelta)
                _currAvoidDelta = 0;
            else
            {
                _currAvoidDelta++;
                return;
            }

            // Uses _avoidLightDir from the last CheckTheAvoidStateOfAGV(float) call, not the
            // current forward, so it assumes that overload has run.
            Vector3 startPos = _deviceObj.position + _avoidLightDir * (_selfComponent.GetTheModelsSize().z * 0.5f);

            // The first of the three rays to hit a Movable-tagged object sets _isAvoiding and
            // stops the check. If none does, it is cleared.
            if (Physics.Raycast(startPos, _avoidLightDir, out _hitinfo, _avoidLightLenght, _modelLayer)
                && _hitinfo.transform.tag == "Movable")
            {
                _isAvoiding = true;
                return;
            }
            if (Physics.Raycast(startPos - _deviceObj.right * (_selfComponent.GetTheModelsSize().x * 0.5f), _avoidLightDir, out _hitinfo, _avoidLightLenght, _modelLayer)
                && _hitinfo.transform.tag == "Movable")
            {
                _isAvoiding = true;
                return;
            }
            if (Physics.Raycast(startPos + _deviceObj.right * (_selfComponent.GetTheModelsSize().x * 0.5f), _avoidLightDir, out _hitinfo, _avoidLightLenght, _modelLayer)
                && _hitinfo.transform.tag == "Movable")
            {
                _isAvoiding = true;
                return;
            }
            _isAvoiding = false;
        }
    }

}
