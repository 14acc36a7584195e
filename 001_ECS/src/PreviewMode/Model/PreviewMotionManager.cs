/*
 * Plays one conveying path in preview mode. Paths come in through Call_AddTheHispitalMotionData
 * before OnEnter. OnEnter picks the path whose last model is a 货架, or else the longest path, binds
 * each equipment's motion to it, and switches the fixed-step delegate from a no-op to
 * Update_Motion. Each fixed step advances every equipment's animation and, on a timer, puts new
 * goods from the goods pool into the path's first equipment.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace PreviewMode.Model
{
    public class PreviewMotionManager : MotionManagerInterface
    {
        List<ConveyingMotionPath> _motionPaths;
        EquipmentManager _equipmentManager;
        GoodsManager _goodsManager;
        /// <summary>
        /// Swapped between Update_Null and Update_Motion. It is unset until OnEnter runs, so
        /// OnEnter must come before OnFixedUpdate.
        /// </summary>
        Action _updateMotion;

        /// <summary>
        /// A Time.time threshold; at 0 the first goods spawn on the first fixed step that the first
        /// equipment accepts them.
        /// </summary>
        float _timeBirthGoods = 0;
        ConveyingMotionPath _currSelectedMotionPath;

        public void OnInitialized(PreviewModelsManager t_previewMgr)
        {
            this._equipmentManager = t_previewMgr._EquipmentManager;
            this._goodsManager = t_previewMgr._GoodsManager;
        }
        public void OnEnter()
        {
            _currSelectedMotionPath = null;
            if (_motionPaths == null || _motionPaths.Count == 0)
            {
                _updateMotion = Update_Null;
                return;
            }
            for (int i = 0; i < _motionPaths.Count; i++)
            {
                ConveyingMotionPath t_ = _motionPaths[i];
                // Only the last model of each path is checked, and the first matching path is
                // taken.
                if (t_._PathModels[t_._PathModels.Count - 1].IsTheModel("货架"))
                {
                    _currSelectedMotionPath = _motionPaths[i];
                    break;
                }
            }
            if(_currSelectedMotionPath == null)
            {
                // With no 货架 path, the longest path wins and ties keep the earlier one: lengths 3,
                // 5, 5 pick index 1.
                int t_maxCount = _motionPaths[0]._PathModels.Count;
                _currSelectedMotionPath = _motionPaths[0];
                for (int i = 1; i < _motionPaths.Count; i++)
                {
                    if (t_maxCount < _motionPaths[i]._PathModels.Count)
                    {
                        t_maxCount = _motionPaths[i]._PathModels.Count;
                        _currSelectedMotionPath = _motionPaths[i];
                    }
                }
            }
            // A path shorter than two models is refused with a warning.
            Call_PlayTheMotionPath(_motionPaths.IndexOf(_currSelectedMotionPath));
            _timeBirthGoods = 0;
            _updateMotion = Update_Motion;
        }
        public void OnFixedUpdate()
        {
            _updateMotion();
        }

        public void OnExit()
        {
        }

        void Update_Null()
        {
        }

        void Update_Motion()
        {
            // Runs from the end of the path to its start, so downstream equipment updates before
            // the equipment that feeds it.
            for (int i = _currSelectedMotionPath._PathModels.Count - 1; i > -1; i--)
            {
                _currSelectedMotionPath._PathModels[i]._EquipmentMotion.OnFixedUpdateTheMotionAnim();
            }

            if (Time.time > _timeBirthGoods)
            {
                // When the first equipment refuses goods, the timer is not moved, so spawning is
                // tried again on the next step.
                if (_currSelectedMotionPath._PathModels[0]._EquipmentMotion.Call_IsCanIntoGoods(null, null))
                {
                    BaseGoods t_goods = _goodsManager.Call_GetTheUselessGoods();
                    t_goods.selfObj.transform.position = _currSelectedMotionPath._PathModels[0]._EquipmentMotion.Call_GetTheCanIntoGoodsPos(_currSelectedMotionPath);
                    t_goods.selfObj.transform.rotation = _currSelectedMotionPath._PathModels[0].selfObj.transform.rotation;
                    // Goods are turned 90 degrees about the up axis unless the first equipment is
                    // a 链式机.
                    if (!_currSelectedMotionPath._PathModels[0].IsTheModel("链式机"))
                    {
                        t_goods.selfObj.transform.Rotate(Vector3.up, 90);
                    }

                    _currSelectedMotionPath._PathModels[0]._EquipmentMotion.Call_IntoGoodsToTheEquipment(null, t_goods);
                    // _birthSpeed reads as goods per minute: at 30 the next spawn is 60 / 30 = 2
                    // seconds later. A zero speed pushes the spawn time to infinity, stopping
                    // spawning.
                    _timeBirthGoods = Time.time + 60f / _currSelectedMotionPath._birthSpeed;
                }
            }
        }


        public virtual bool Call_PlayTheMotionPath(int t_targetItemIndex)
        {
            // Paths with fewer than two models are refused and nothing is bound.
            if (_motionPaths[t_targetItemIndex]._PathModels.Count < 2)
            {
                SepLog.Log(LogCategory.Warning, "播放失败，路径长度过短！");
                return false;
            }
            ConveyingMotionPath t_path = _motionPaths[t_targetItemIndex];
            for (int i = t_path._PathModels.Count - 1; i > -1; i --)
            {
                // Each equipment is told its index in the path and this manager, which it can call
                // back through MotionManagerInterface.
                t_path._PathModels[i]._EquipmentMotion.BindTheMotionPath(t_path, i, this);
            }
            t_path._IsPlayingAnim = true;
            // Writing the path back keeps the _IsPlayingAnim change if ConveyingMotionPath is a
            // value type.
            _motionPaths[t_targetItemIndex] = t_path;
            return true;
        }

        #region MotionManagerInterface
        /// <summary>
        /// Preview keeps no active-equipment list, so adding and removing do nothing.
        /// </summary>
        public void Call_AddEquipmentToActiveList(BaseEquipmentMotion t_motion)
        {
        }

        public void Call_RemoveEquipmentFromActiveList(BaseEquipmentMotion t_motion)
        {
        }

        /// <summary>
        /// Returns finished goods to the goods manager's pool of unused goods.
        /// </summary>
        public void Call_SetTheGoodsIsUseless(BaseGoods t_goods)
        {
            _goodsManager.Call_SetTheGoodsToUselessGoods(t_goods);
        }

        public void Call_AddTheHispitalMotionData(List<ConveyingMotionPath> t_paths)
        {
            // Keeps the caller's list itself, not a copy. OnEnter reads it on each entry.
            _motionPaths = t_paths;
        }

        public List<ConveyingMotionPath> Call_GetAllTheMotionPath()
        {
            return _motionPaths;
        }

        public BaseEquipment Call_GetTheEquipmentByIndex(int t_index)
        {
            return _equipmentManager._Equipments[t_index];
        }
        #endregion
    }
}
