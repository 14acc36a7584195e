/*
 * Snaps the long edge of an entity carrying the Edge bit against a free interface child on another
 * entity, instead of against that entity's center. Prepare caches the selected entity's
 * TransformComponent and a half-size rectangle. On each drag step, every free interface slot of
 * each candidate is scanned, and the first one that faces the selected model's side and lies
 * beside its edge becomes the snap target. The edge test writes the sideways offset into
 * _ProjectionLength, which the snap reads right afterwards, so the test and the placement must
 * stay adjacent. OnAutoBind links free interfaces that already sit at the edge without any drag.
 */
using UnityEngine;

namespace ECS.AdsorptionFuncs {
    public class EdgeToPosMatch_Adsorption : SpecialMatch_Adsorption {
        private InteractionsSystem _interactionsSystem;
        private TransformComponent _selfTransC;
        /// <summary>
        /// 投影距离 x 宽度  y 长度
        /// </summary>
        protected Vector2 _ProjectionLength;
        /// <summary>
        /// x is half the model's X size; y is half of the Z size minus the X size.
        /// </summary>
        private Vector2 _selfSizeRect;
        /// <summary>
        /// Child index of the matched interface under InterfaceRoot, which is also its slot index
        /// in _InterfaceLinkedID.
        /// </summary>
        private int _temUnselectedInterfaceIndex;

        public override void OnInitialized (AdsorptionSystem t_adsorptionS) {
            base.OnInitialized (t_adsorptionS);
            _interactionsSystem = Singleton<Coordinator>.Instance.GetSystem<InteractionsSystem> ();
            _selfMatch = GlobalMath.ModifyBit (0, (int) OverMatchType.Edge, 1);
            // The target mask is the literal 1 rather than a bit set with ModifyBit.
            _targetMatch = 1;
        }

        public override bool OnPreparatMatching (AdsorptionSystem.AdsorptionInfo t_selected) {
            _isAttached = false;
            // Cached for each selection, because every edge test and OnAutoBind read _selfTransC
            // and _selfSizeRect.
            _selfTransC = Singleton<Coordinator>.Instance.GetComponent<TransformComponent> (t_selected._AdsorptionComponent.Owner);
            _selfSizeRect = Vector2.zero;
            _selfSizeRect.x = _selfTransC.GetTheModelsSize ().x;
            // Example: an X size of 2 and a Z size of 6 give (2, 4), which is halved to (1, 2).
            _selfSizeRect.y = _selfTransC.GetTheModelsSize ().z - _selfSizeRect.x;
            _selfSizeRect *= 0.5f;
            return base.OnPreparatMatching (t_selected);
        }

        public override bool OnCalculateTheNewDragVec3 (Vector3 t_targetPos, Vector3 t_centerPos, ref Vector3 t_dragVec3, ref int t_angle) {
            if (_isAttached) { //判断是否脱离吸附
                // While attached, the hold test uses
                // GlobalData.EdgeInterfaceCharacteristicDistance instead of a fixed number.
                _isAttached = CheckTheInterfaceDistanceIsMatch(t_targetPos, t_centerPos, GlobalData.EdgeInterfaceCharacteristicDistance);
                if (_isAttached) {
                    t_dragVec3 = Vector3.zero;
                    t_angle = 0;
                } else {
                    _adsorptionSystem.Call_SetInterfaceToDisconnect (_tempSelectedAds, _tempUnSelectedAds);
                    t_angle = -_adsorptionSystem._rotateAngle; //关闭吸附立即里的角度
                    _adsorptionSystem._rotateAngle = 0;
                }
                return true;
            }
            t_dragVec3 = t_targetPos - t_centerPos;
            // On success, the check sets both the interface index and _tempUnSelectedAds.
            if (IsCanAttachByCheck (ref _temUnselectedInterfaceIndex, t_dragVec3)) { // 与其他接口吸附
                Transform t_selfTrans = _tempSelectedAds._AdsorptionComponent.Owner.ModelTrans;
                // The target transform is the matched interface child, not the candidate's model.
                Transform t_unselfTrans = _tempUnSelectedAds._AdsorptionComponent.InterfaceRoot.GetChild (_temUnselectedInterfaceIndex);
                Vector3 t_targetVec3 = Vector3.zero;
                // Turns the selected right axis onto the interface's forward in either direction,
                // whichever turn is smaller.
                t_angle = GetTheRotateAngleOfAttach (t_selfTrans, t_unselfTrans); //计算旋转角度(绝对值小的为吸附角度)
                // Converts the sideways projection into the gap between the interface and the
                // selected edge. With a half-width of 1, a projection of 1.2 gives 0.2 and -0.9
                // gives 0.1, and moving by that amount along right closes the gap.
                _ProjectionLength.x = _ProjectionLength.x > 0 ? _ProjectionLength.x - _selfSizeRect.x : _selfSizeRect.x + _ProjectionLength.x;
                // Added on top of the raw drag, so movement along the edge is kept.
                t_targetVec3 = _ProjectionLength.x * t_selfTrans.right + t_dragVec3;
                _adsorptionSystem._rotateAngle += t_angle; //记录拥有吸附能力接口的旋转角度
                t_targetVec3.y = t_dragVec3.y; // 保持y轴一致
                t_dragVec3 = t_targetVec3;
                _tempSelectedAds._InterfaceLinkedID.Add (_tempUnSelectedAds._AdsorptionComponent.Owner.ID);
                // The selected side appends the candidate's ID, while the candidate's slot for
                // this interface is overwritten with the selected ID, which removes the slot from
                // the free set for later scans.
                _tempUnSelectedAds._InterfaceLinkedID[_temUnselectedInterfaceIndex] = _tempSelectedAds._AdsorptionComponent.Owner.ID;
                _isAttached = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the selected model's current position with no drag. Because of the break, it binds
        /// at most one interface per candidate, but it can bind several candidates.
        /// </summary>
        public override void OnAutoBind () {
            Transform t_interfaceT;
            foreach (AdsorptionSystem.AdsorptionInfo t_info in _waitCheckInfos) {
                // Looked up by owner ID in InteractionsSystem.Entities.
                _unSelectedTransC = _interactionsSystem.Entities[t_info._AdsorptionComponent.Owner.ID];
                for (int i = 0; i < t_info._AdsorptionComponent.InterfaceNum; i++) {
                    // Slots equal to GlobalData.MaxEntity are treated as free, and linked slots
                    // are skipped.
                    if (t_info._InterfaceLinkedID[i] == GlobalData.MaxEntity) {
                        t_interfaceT = t_info._AdsorptionComponent.InterfaceRoot.GetChild (i);
                        if (IsCanAttachTo(_selfTransC.Owner.ModelTrans, _selfTransC.Owner.ModelTrans.position, t_interfaceT)) {
                            _tempSelectedAds._InterfaceLinkedID.Add (t_info._AdsorptionComponent.Owner.ID);
                            t_info._InterfaceLinkedID[i] = _tempSelectedAds._AdsorptionComponent.Owner.ID;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 更新待检查的对象
        /// </summary>
        protected override void UpdateTheWaitLinkInfos () {
            // The selected entity's existing links are cleared before the scan, so its own slots
            // can be free during this drag.
            _adsorptionSystem.Call_RemoveAllTheConnectByInterface (_tempSelectedAds);
            foreach (AdsorptionSystem.AdsorptionInfo t_info in _adsorptionSystem.entitys.Values) {
                if (GlobalMath.IsMatchByBit (t_info._AdsorptionComponent.SelfMatchType, _targetMatch)) {
                    for (int i = 0; i < t_info._AdsorptionComponent.InterfaceNum; i++) {
                        if (GlobalData.MaxEntity == t_info._InterfaceLinkedID[i]) {
                            // The break keeps an entity with several free slots from being listed
                            // more than once.
                            _waitCheckInfos.Add (t_info);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 判断是否可以吸附
        /// </summary>
        /// <param name="_interfaceIndex"> 匹配到的接口 </param>
        /// <param name="t_dragVec3">拖拽向量</param>
        /// <returns></returns>
        private bool IsCanAttachByCheck (ref int _interfaceIndex, Vector3 t_dragVec3) {
            bool _isCanAttach = false;
            Transform t_interfaceT;
            foreach (AdsorptionSystem.AdsorptionInfo t_info in _waitCheckInfos) {
                _unSelectedTransC = _interactionsSystem.Entities[t_info._AdsorptionComponent.Owner.ID];
                for (int i = 0; i < t_info._AdsorptionComponent.InterfaceNum; i++) {
                    if (t_info._InterfaceLinkedID[i] == GlobalData.MaxEntity) {
                        t_interfaceT = t_info._AdsorptionComponent.InterfaceRoot.GetChild (i);
                        // The test point is the selected position moved by the raw drag.
                        _isCanAttach = IsCanAttachTo (_selfTransC.Owner.ModelTrans, _selfTransC.Owner.ModelTrans.position + t_dragVec3, t_interfaceT);
                        if (_isCanAttach) {
                            _interfaceIndex = i;
                            _tempUnSelectedAds = t_info;
                            return _isCanAttach;
                        }
                    }
                }
            }
            return _isCanAttach;
        }

        private bool IsCanAttachTo (Transform t_sourceTrans, Vector3 t_targetPos, Transform t_targetTrans) {
            return CheckTheInterfaceDistanceIsMatch (t_sourceTrans, t_targetPos, t_targetTrans);
        }

        private int GetTheRotateAngleOfAttach (Transform _selectedObj, Transform _UnselectedObj) {
            Vector3 t_selectBaseDir = _selectedObj.right;
            t_selectBaseDir.y = 0;
            Vector3 t_unselectBaseDir = _UnselectedObj.forward;
            t_unselectBaseDir.y = 0;
            int t_angle = Mathf.RoundToInt (Vector3.SignedAngle (t_selectBaseDir, t_unselectBaseDir, Vector3.up));
            int t_angle2 = Mathf.RoundToInt (Vector3.SignedAngle (t_selectBaseDir, -t_unselectBaseDir, Vector3.up));
            // Example: 120 toward the forward and -60 toward the backward direction returns -60.
            t_angle = Mathf.Abs (t_angle) > Mathf.Abs (t_angle2) ? t_angle2 : t_angle;
            return t_angle;
        }

        private bool CheckTheInterfaceForwardIsMatch_Bidirectional (Transform t_interface1, Transform t_interface2) {
            // A magnitude above 0.97 means the two axes are within about 14 degrees of parallel or
            // antiparallel.
            return Mathf.Abs (Vector3.Dot (t_interface1.forward, t_interface2.right)) > 0.97f;
        }

        /// <summary>
        /// 看接口距离是否匹配
        /// </summary>
        /// <param name="t_sourceTransC">自身模型</param>
        /// <param name="t_targetPos">自身位置</param>
        /// <param name="t_targetTransC">目标接口</param>
        /// <returns> 是否匹配 </returns>
        private bool CheckTheInterfaceDistanceIsMatch (Transform t_sourceTransC, Vector3 t_targetPos, Transform t_targetTransC) {
            // The offset from the test point to the interface is split along the selected right
            // axis (x) and forward axis (y).
            t_targetPos = t_targetTransC.position - t_targetPos;
            _ProjectionLength.x = Vector3.Dot (t_targetPos, t_sourceTransC.right);
            // The interface must face back toward the model: on the left side, where x is
            // negative, its forward must point along right; on the right side, along -right. Both
            // cases need a dot product of at least 0.97.
            if (_ProjectionLength.x < 0) {
                if (Vector3.Dot (t_targetTransC.forward, t_sourceTransC.right) < 0.97f) {
                    return false;
                }
            } else {
                if (Vector3.Dot (t_targetTransC.forward, -t_sourceTransC.right) < 0.97f) {
                    return false;
                }
            }
            _ProjectionLength.y = Vector3.Dot (t_targetPos, t_sourceTransC.forward);
            // Negative when the interface lies within the straight part of the edge; with a
            // half-length of 2, a forward projection of 1.5 gives -0.5.
            float t_distance = Mathf.Abs (_ProjectionLength.y) - _selfSizeRect.y;
            // Distance of the interface from the edge line; with a half-width of 1, a projection
            // of -1.2 gives 0.2, which is under the 0.3 limit.
            float t_lateralSpacing = Mathf.Abs (Mathf.Abs (_ProjectionLength.x) - _selfSizeRect.x);
            // All three conditions must hold, including a height difference below 1.
            return t_distance < 0 && t_lateralSpacing < 0.3f && Mathf.Abs (t_targetPos.y) < 1f;
        }
    }
}
