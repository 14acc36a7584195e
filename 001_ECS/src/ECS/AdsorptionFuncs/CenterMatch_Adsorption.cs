/*
 * Snap rule for an entity carrying the EdgeCharacter bit onto entities carrying the
 * CenterCharacter bit, with the inherited distance check run at a threshold of 2.5. On each drag
 * step it either tests candidates against the selected position moved by the raw drag, holds an
 * existing snap, or releases it and hands back the negated rotation tally kept in the system's
 * _rotateAngle. Preparation and the building of the candidate list are inherited.
 */
using UnityEngine;

namespace ECS.AdsorptionFuncs {
    public class CenterMatch_Adsorption : SpecialMatch_Adsorption {
        public override void OnInitialized (AdsorptionSystem t_adsorptionS) {
            base.OnInitialized (t_adsorptionS);
            // CanCenterMatch_Adsorption uses these same two bits swapped, so the pair covers both
            // directions of a match.
            _selfMatch = GlobalMath.ModifyBit (0, (int) OverMatchType.EdgeCharacter, 1);
            _targetMatch = GlobalMath.ModifyBit (0, (int) OverMatchType.CenterCharacter, 1);
        }

        public override bool OnCalculateTheNewDragVec3 (Vector3 t_targetPos, Vector3 t_centerPos, ref Vector3 t_dragVec3, ref int t_angle) {
            if (_isAttached) { //判断是否脱离吸附
                // The hold test uses the same 2.5 threshold as attaching; once the target and the
                // center drift past it, the snap is released.
                _isAttached = CheckTheInterfaceDistanceIsMatch(t_targetPos, t_centerPos, 2.5f);
                if (_isAttached) {
                    t_dragVec3 = Vector3.zero;
                    t_angle = 0;
                } else {
                    _adsorptionSystem.Call_SetInterfaceToDisconnect (_tempSelectedAds, _tempUnSelectedAds);
                    // The negated tally turns the model back by every snap rotation made since
                    // prepare.
                    t_angle = -_adsorptionSystem._rotateAngle; //关闭吸附立即里的角度
                    _adsorptionSystem._rotateAngle = 0;
                }
                return true;
            }
            // The raw drag is kept as the result whenever no candidate matches.
            t_dragVec3 = t_targetPos - t_centerPos;
            if (IsCanAttachByCheck (t_dragVec3, ref _tempUnSelectedAds)) { // 与其他接口吸附
                Transform t_selfTrans = _tempSelectedAds._AdsorptionComponent.Owner.ModelTrans;
                Transform t_unselfTrans = _tempUnSelectedAds._AdsorptionComponent.Owner.ModelTrans;
                // Signed turn around Y, rounded to whole degrees, that brings the selected forward
                // onto the candidate forward.
                t_angle = GetTheRotateAngleOfAttach (t_selfTrans, t_unselfTrans); //计算旋转角度(绝对值小的为吸附角度)

                // Example: with the center at the origin, self at (0,0,1) and an angle of -90, the
                // turned point is (-1,0,0); a candidate at (-2,0,0.5) then gives a drag of
                // (-1,0,0.5), with y zeroed.
                Vector3 t_dir = t_selfTrans.position - t_centerPos;
                Vector3 t_newDir = Quaternion.AngleAxis(t_angle, Vector3.up) * t_dir;
                t_newDir += t_centerPos;
                t_dragVec3 = t_unselfTrans.position - t_newDir;
                t_dragVec3.y = 0; // 保持y轴一致

                _adsorptionSystem._rotateAngle += t_angle; //记录拥有吸附能力接口的旋转角度
                // Both entities record each other's ID.
                _tempSelectedAds._InterfaceLinkedID.Add (_tempUnSelectedAds._AdsorptionComponent.Owner.ID);
                _tempUnSelectedAds._InterfaceLinkedID.Add(_tempSelectedAds._AdsorptionComponent.Owner.ID);
                _isAttached = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取目标需要旋转的角度
        /// </summary>
        /// <param name="_selectedObj">选中的对象</param>
        /// <param name="_UnselectedObj">未选中的对象</param>
        /// <returns></returns>
        private int GetTheRotateAngleOfAttach (Transform _selectedObj, Transform _UnselectedObj) {
            Vector3 t_selectBaseDir = _selectedObj.forward;
            t_selectBaseDir.y = 0;
            Vector3 t_unselectBaseDir = _UnselectedObj.forward;
            t_unselectBaseDir.y = 0;
            // The result is in the range -180 to 180, with y flattened first so that tilt is
            // ignored.
            return Mathf.RoundToInt (Vector3.SignedAngle (t_selectBaseDir, t_unselectBaseDir, Vector3.up));
        }

        /// <summary>
        /// 判断是否可以吸附(组件自身坐标系)
        /// </summary>
        /// <param name="t_dragVec3">拖拽向量</param>
        /// <param name="t_unselectedAds">未选中的可以吸附的对象</param>
        /// <returns></returns>
        private bool IsCanAttachByCheck (Vector3 t_dragVec3, ref AdsorptionSystem.AdsorptionInfo t_unselectedAds) {
            // Returns on the first passing candidate in list order; the ref argument is left
            // unchanged when none passes.
            bool _isCanAttach = false;
            foreach (AdsorptionSystem.AdsorptionInfo t_info in _waitCheckInfos) {
                _isCanAttach = IsCanAttachTo (_tempSelectedAds._AdsorptionComponent.Owner.ModelTrans, t_dragVec3, t_info._AdsorptionComponent.Owner.ModelTrans);
                if (_isCanAttach) {
                    t_unselectedAds = t_info;
                    return _isCanAttach;
                }
            }
            return _isCanAttach;
        }

        /// <summary>
        /// 判断是否可以吸附(自身坐标系)
        /// </summary>
        /// <param name="t_interface1"></param>
        /// <param name="t_interface2"></param>
        /// <returns></returns>
        private bool IsCanAttachTo (Transform t_interface1, Transform t_interface2) {
            // Checks the current positions with no drag, at the 2.5 threshold.
            return CheckTheInterfaceDistanceIsMatch (t_interface1.position, t_interface2.position, 2.5f);
        }

        /// <summary>
        /// 判断是否可以吸附 加速计算(自身坐标系)
        /// </summary>
        /// <param name="t_interface1"></param>
        /// <param name="t_interface2"></param>
        /// <returns></returns>
        private bool IsCanAttachTo (Transform t_interface1, Vector3 t_dragVec3, Transform t_interface2) {
            // Offsets the first position by the drag before the 2.5 check.
            return CheckTheInterfaceDistanceIsMatch (t_interface1.position + t_dragVec3, t_interface2.position, 2.5f);
        }
    }

}
