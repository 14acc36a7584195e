/*
 * Base class for matchers that are not point-to-point: it holds the shared AdsorptionSystem, a
 * candidate list and the snap pair, and supplies default steps for subclasses to override.
 * OnPreparatMatching with a selection checks its SelfMatchType against _selfMatch and records it
 * as _tempSelectedAds. It then rebuilds candidates through the virtual UpdateTheWaitLinkInfos and
 * resets the shared rotation. OnOverMatching runs OnAutoBind only after a snap and always empties
 * the candidate list; the base drag step never snaps.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ECS.AdsorptionFuncs
{
    public class SpecialMatch_Adsorption : IBaseMatch_Adsorption
    {
        /// <summary>
        /// Bit values tested against SelfMatchType; this class leaves them at zero, and subclasses
        /// assign them in OnInitialized.
        /// </summary>
        protected int _selfMatch;
        protected int _targetMatch;

        protected AdsorptionSystem _adsorptionSystem;    //吸附组件系统

        protected List<AdsorptionSystem.AdsorptionInfo> _waitCheckInfos; //等待检测的实体信息

        protected TransformComponent _unSelectedTransC;  //实际选中物

        protected bool _isAttached;   //表示是否在匹配过程中吸附了

        /// <summary>
        /// 临时选中的物体的吸附组件容器
        /// </summary>
        protected AdsorptionSystem.AdsorptionInfo _tempSelectedAds;
        /// <summary>
        /// 临时未选中的物体的吸附组件容器
        /// </summary>
        protected AdsorptionSystem.AdsorptionInfo _tempUnSelectedAds;



        /// <summary>
        /// 初始化
        /// </summary>
        public virtual void OnInitialized(AdsorptionSystem t_adsorptionS)
        {
            _waitCheckInfos = new List<AdsorptionSystem.AdsorptionInfo>(20);
            _adsorptionSystem = t_adsorptionS;
        }
        /// <summary>
        /// 开始进行匹配前
        /// </summary>
        public virtual bool OnPreparatMatching()
        {
            _isAttached = false;
            // The parameterless form never starts matching in this class.
            return false;
        }

        /// <summary>
        /// 开始进行匹配前
        /// </summary>
        public virtual bool OnPreparatMatching(AdsorptionSystem.AdsorptionInfo t_selected)
        {
            _isAttached = false;
            //自己不支匹配
            if (!GlobalMath.IsMatchByBit(t_selected._AdsorptionComponent.SelfMatchType, _selfMatch))
                return false;

            _waitCheckInfos.Clear();
            // Recorded before the refresh because UpdateTheWaitLinkInfos removes this entity's
            // links.
            _tempSelectedAds = t_selected;
            UpdateTheWaitLinkInfos();

            _adsorptionSystem._rotateAngle = 0;

            //其中一个类型数量为0，都匹配不了
            if (_waitCheckInfos.Count == 0)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// 检测引导线是否能吸附 能吸附的返回真
        /// </summary>
        public virtual bool OnCalculateTheNewDragVec3(Vector3 t_targetPos, Vector3 t_centerPos, ref Vector3 t_dragVec3, ref int t_angle)
        {
            return false;
        }

        /// <summary>
        /// 进行自动绑定
        /// </summary>
        public virtual void OnAutoBind()
        {
        }
        /// <summary>
        /// 结束匹配
        /// </summary>
        public bool OnOverMatching()
        {
            if (_isAttached)
            {
                OnAutoBind();
                _waitCheckInfos.Clear();
                return true;
            }
            // Cleared on both paths, so candidates never outlive one drag.
            _waitCheckInfos.Clear();
            return _isAttached;
        }

        /// <summary>
        /// 只更新未被交互监听后的吸附信息
        /// </summary>
        protected virtual void UpdateTheWaitLinkInfos()
        {
            // Removes all of the selected entity's links before collecting targets.
            _adsorptionSystem.Call_RemoveAllTheConnectByInterface(_tempSelectedAds);

            foreach (AdsorptionSystem.AdsorptionInfo t_adsorption in _adsorptionSystem.entitys.Values)
            {
                // A target must match _targetMatch and hold fewer entries in _InterfaceLinkedID
                // than its MaxMatchNum.
                if (GlobalMath.IsMatchByBit(t_adsorption._AdsorptionComponent.SelfMatchType, _targetMatch) &&
                    t_adsorption._InterfaceLinkedID.Count < t_adsorption._AdsorptionComponent.MaxMatchNum)
                {
                    _waitCheckInfos.Add(t_adsorption);
                }
            }


        }

        /// <summary>
        /// 检查两个接口是否相匹配
        /// </summary>
        protected virtual bool CheckTheInterfaceDistanceIsMatch(Vector3 t_interface1Pos, Vector3 t_interface2Pos, float t_matchLength = 0.3f)
        {
            // The default radius of 0.3 matches the point-to-point matcher; this check has no
            // height test.
            return GlobalMath.CalculateDistanceSquareXZ(t_interface1Pos, t_interface2Pos) < t_matchLength;
        }

        /// <summary>
        /// 检查接口间的高度距离是否匹配
        /// </summary>
        protected float CheckTheInterfaceHighDistanceIsMatch(Vector3 t_interface1Pos, Vector3 t_interface2Pos)
        {
            return Mathf.Abs(t_interface1Pos.y - t_interface2Pos.y);
        }

        protected bool IsMatchOfDistanceAndHight(Vector3 t_interface1Pos, Vector3 t_interface2Pos,
            float t_highDistance = 1.0f, float t_matchLength = 0.3f)
        {
            // For example, with the default values a pair passes when the XZ value is under 0.3
            // and the heights differ by less than 1.0.
            return CheckTheInterfaceDistanceIsMatch(t_interface1Pos, t_interface2Pos, t_matchLength) &&
                CheckTheInterfaceHighDistanceIsMatch(t_interface1Pos, t_interface2Pos) < t_highDistance;
        }

    }
}
