/*
 * Snaps an entity that can change orientation into the footprint of an entity that can contain
 * characters, using a point-in-rectangle test instead of a distance test. Prepare stores half of
 * the selected model's X and Z size. On each drag step, the selected position plus the drag is
 * checked against each candidate's rotated rectangle. The rectangle test writes the point's
 * offsets into _ProjectionLength, and the snap then places the selected model on the candidate's
 * right axis at that sideways offset, so the test must run just before the placement that reads
 * it. The rotation tally in the system's _rotateAngle is negated and handed back on release.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ECS.AdsorptionFuncs {
    public class CanNestedInsideMatch_Adsorption : SpecialMatch_Adsorption {
        /// <summary>
        /// 投影距离 x 宽度  y 长度
        /// </summary>
        protected Vector2 _ProjectionLength;

        /// <summary>
        /// Half of the selected model's X and Z size; x is used as the half-extent along the
        /// candidate's forward axis and y as the half-extent along its right axis.
        /// </summary>
        private Vector2 _selfSizeRect;

        /// <summary>
        /// Does not call the base initializer; it builds a larger list itself and takes its bits
        /// from CtrlCapability instead of OverMatchType.
        /// </summary>
        public override void OnInitialized (AdsorptionSystem t_adsorptionS) {
            _waitCheckInfos = new List<AdsorptionSystem.AdsorptionInfo> (20);
            _adsorptionSystem = t_adsorptionS;
            _selfMatch = GlobalMath.ModifyBit (0, (int) CtrlCapability.CanChangeOrientation, 1);
            _targetMatch = GlobalMath.ModifyBit (0, (int) CtrlCapability.CanBeContainingCharacters, 1);
        }

        /// <summary>
        /// The size is read only when the base accepts the selection; otherwise false is returned
        /// and _selfSizeRect keeps its previous value.
        /// </summary>
        public override bool OnPreparatMatching (AdsorptionSystem.AdsorptionInfo t_selected) {
            _isAttached = false;
            if (base.OnPreparatMatching (t_selected)) {
                TransformComponent t_transC = Singleton<Coordinator>.Instance.GetComponent<TransformComponent> (t_selected._AdsorptionComponent.Owner);
                // Example: a model size of (4, 1, 2) gives (4, 2), which is halved to (2, 1).
                _selfSizeRect = new Vector2 (t_transC.GetTheModelsSize ().x, t_transC.GetTheModelsSize ().z);
                _selfSizeRect *= 0.5f;
                return true;
            }
            return false;
        }

        public override bool OnCalculateTheNewDragVec3 (Vector3 t_targetPos, Vector3 t_centerPos, ref Vector3 t_dragVec3, ref int t_angle) {
            if (_isAttached) { //判断是否脱离吸附
                // While attached, the drag target itself is retested against the same candidate's
                // rectangle, and leaving that rectangle releases the snap.
                _isAttached = CheckIsInTheModelArea (_unSelectedTransC, _tempUnSelectedAds, t_targetPos);
                if (_isAttached) { //吸附状态中，根据吸附面判断自身这个坐标点是否吸附
                    Transform t_unselectedTran = _unSelectedTransC.Owner.ModelTrans;
                    // Each held step rebuilds the drag from the latest _ProjectionLength.x: the
                    // candidate center plus that sideways offset along its right axis, minus the
                    // selected position. This lets the model slide along one line while the y of
                    // the drag is kept.
                    Vector3 t_targetVec3 = Vector3.zero;
                    //吸附点 + 投影宽度长度  - 目标矩形中心的点 => 最终点坐标
                    t_targetVec3 = t_unselectedTran.position + _ProjectionLength.x * t_unselectedTran.right - _tempSelectedAds._AdsorptionComponent.Owner.ModelTrans.position;
                    t_targetVec3.y = t_dragVec3.y; // 保持y轴一致
                    t_dragVec3 = t_targetVec3;
                    t_angle = 0; //吸附保持当前角度
                } else {
                    _adsorptionSystem.Call_SetInterfaceToDisconnect (_tempSelectedAds, _tempUnSelectedAds);
                    t_angle = -_adsorptionSystem._rotateAngle; //关闭吸附立即里的角度
                    _adsorptionSystem._rotateAngle = 0;
                }
                return true;
            }
            t_dragVec3 = t_targetPos - t_centerPos;
            // The candidate test point is the selected position plus the raw drag.
            if (IsCanAttachByCheck (t_dragVec3, ref _tempUnSelectedAds)) { // 与其他接口吸附
                Transform t_selfTrans = _tempSelectedAds._AdsorptionComponent.Owner.ModelTrans;
                // IsCanAttachByCheck left _unSelectedTransC on the candidate that matched, so this
                // transform belongs to that candidate.
                Transform t_unselfTrans = _unSelectedTransC.Owner.ModelTrans;
                Vector3 t_targetVec3 = Vector3.zero;
                // Turns the selected forward to lie along the candidate's right axis in either
                // direction, whichever turn is smaller.
                t_angle = GetTheRotateAngleOfAttach_Perpendicular (t_selfTrans, t_unselfTrans); //计算旋转角度(绝对值小的为吸附角度)
                //吸附点 + 投影宽度长度  - 目标矩形中心的点 => 最终点坐标
                t_targetVec3 = t_unselfTrans.position + _ProjectionLength.x * t_unselfTrans.right - t_selfTrans.position;
                _adsorptionSystem._rotateAngle += t_angle; //记录拥有吸附能力接口的旋转角度
                // Keeps the y of the raw drag instead of zeroing it.
                t_targetVec3.y = t_dragVec3.y; // 保持y轴一致
                t_dragVec3 = t_targetVec3;
                // Links are written both ways, with the candidate's ID read from its
                // TransformComponent owner.
                _tempSelectedAds._InterfaceLinkedID.Add (_unSelectedTransC.Owner.ID);
                _tempUnSelectedAds._InterfaceLinkedID.Add (_tempSelectedAds._AdsorptionComponent.Owner.ID);
                _isAttached = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取目标需要旋转的角度(平行)
        /// </summary>
        /// <param name="_selectedObj">选中的对象</param>
        /// <param name="_UnselectedObj">未选中的对象</param>
        /// <returns></returns>
        private int GetTheRotateAngleOfAttach (Transform _selectedObj, Transform _UnselectedObj) {
            // Picks the smaller turn toward the candidate's forward or backward direction; for
            // example, 150 versus -30 returns -30.
            Vector3 t_selectBaseDir = _selectedObj.forward;
            t_selectBaseDir.y = 0;
            Vector3 t_unselectBaseDir = _UnselectedObj.forward;
            t_unselectBaseDir.y = 0;
            int t_angle = Mathf.RoundToInt (Vector3.SignedAngle (t_selectBaseDir, t_unselectBaseDir, Vector3.up));
            int t_angle2 = Mathf.RoundToInt (Vector3.SignedAngle (t_selectBaseDir, -t_unselectBaseDir, Vector3.up));
            t_angle = Mathf.Abs (t_angle) > Mathf.Abs (t_angle2) ? t_angle2 : t_angle;
            return t_angle;
        }

        /// <summary>
        /// 获取目标需要旋转的角度(垂直)
        /// </summary>
        /// <param name="_selectedObj">选中的对象</param>
        /// <param name="_UnselectedObj">未选中的对象</param>
        /// <returns></returns>
        private int GetTheRotateAngleOfAttach_Perpendicular (Transform _selectedObj, Transform _UnselectedObj) { //默认都是整90度状态
            // Example: if the selected forward is 100 degrees from the candidate's right, it is
            // -80 degrees from its left, so -80 is returned.
            Vector3 t_selectBaseDir = _selectedObj.forward;
            t_selectBaseDir.y = 0;
            Vector3 t_unselectBaseDir = _UnselectedObj.right;
            t_unselectBaseDir.y = 0;
            int t_angle = Mathf.RoundToInt (Vector3.SignedAngle (t_selectBaseDir, t_unselectBaseDir, Vector3.up));
            int t_angle2 = Mathf.RoundToInt (Vector3.SignedAngle (t_selectBaseDir, -t_unselectBaseDir, Vector3.up));
            t_angle = Mathf.Abs (t_angle) > Mathf.Abs (t_angle2) ? t_angle2 : t_angle;
            return t_angle;
        }

        /// <summary>
        /// 判断是否可以吸附
        /// </summary>
        /// <param name="t_dragVec3">拖拽向量</param>
        /// <param name="t_unselectedAds">未选中的可以吸附的对象</param>
        /// <returns></returns>
        private bool IsCanAttachByCheck (Vector3 t_dragVec3, ref AdsorptionSystem.AdsorptionInfo t_unselectedAds) {
            bool _isCanAttach = false;
            foreach (AdsorptionSystem.AdsorptionInfo t_info in _waitCheckInfos) {
                // _unSelectedTransC is overwritten for each candidate and, on success, is left on
                // the matching one for the caller to use.
                _unSelectedTransC = Singleton<Coordinator>.Instance.GetComponent<TransformComponent> (t_info._AdsorptionComponent.Owner);
                _isCanAttach = CheckIsInTheModelArea (_unSelectedTransC, t_info, t_dragVec3 + _tempSelectedAds._AdsorptionComponent.Owner.ModelTrans.position);
                if (_isCanAttach) {
                    t_unselectedAds = t_info;
                    return _isCanAttach;
                }
            }
            return _isCanAttach;
        }

        private bool CheckIsInTheModelArea (TransformComponent t_targetTransC, AdsorptionSystem.AdsorptionInfo t_unselectedInfo, Vector3 t_CheckPoint) {
            // The rectangle is centered on the candidate's model position and aligned with its
            // forward and right axes, but it is sized by the selected model's half extents.
            return IsPointInTheRectangle (t_CheckPoint, t_targetTransC.Owner.ModelTrans.position, _selfSizeRect.x, t_targetTransC.Owner.ModelTrans.forward, _selfSizeRect.y, t_targetTransC.Owner.ModelTrans.right);
        }

        /// <summary>
        /// 判断点是否在矩形中
        /// </summary>
        /// <param name="t_point">要判断的点</param>
        /// <param name="t_ractCenter">判定矩形的中心点</param>
        /// <param name="t_halfLength">长的一半</param>
        /// <param name="t_lengthDir">长的方向</param>
        /// <param name="t_halfWidth">宽的一半</param>
        /// <param name="t_widthDir">宽的方向</param>
        public bool IsPointInTheRectangle (Vector3 t_point, Vector3 t_ractCenter, float t_halfLength, Vector3 t_lengthDir, float t_halfWidth, Vector3 t_widthDir) {
            // A point is rejected before any projection when the inherited height check returns
            // more than 1.
            if (CheckTheInterfaceHighDistanceIsMatch (t_point, t_ractCenter) > 1f) {
                return false; //判定高度和距离
            }
            t_point -= t_ractCenter;
            // .y is written whenever the height check passes, but .x only when the first axis
            // fits, so after a miss on the first axis .x keeps its earlier value.
            _ProjectionLength.y = Vector3.Dot (t_point, t_lengthDir);
            // The bounds are strict. With a half-length of 2 and a half-width of 1, projections of
            // (1.5, 0.5) are inside, while a first projection of exactly 2 is outside.
            if (Mathf.Abs (_ProjectionLength.y) < t_halfLength) {
                _ProjectionLength.x = Vector3.Dot (t_point, t_widthDir);
                if (Mathf.Abs (_ProjectionLength.x) < t_halfWidth) {
                    return true;
                }
            }
            return false;
        }
    }
}
