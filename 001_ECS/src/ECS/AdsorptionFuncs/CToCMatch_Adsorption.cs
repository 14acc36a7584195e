/*
 * Snaps a dragged entity onto another entity whose match bits fit, using a proximity test with a
 * threshold of 1 between their model positions. OnInitialized stores the system and creates the
 * candidate list. OnPreparatMatching checks the selected entity's bits, clears its links and fills
 * the list. OnCalculateTheNewDragVec3 then runs on each drag step and either snaps, holds or
 * releases, and OnOverMatching empties the list and reports the final state. The snap rotation is
 * summed in the system's _rotateAngle, which is zeroed on prepare and undone on release, so the
 * calls must come in that order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ECS.AdsorptionFuncs {
    public class CToCMatch_Adsorption : IBaseMatch_Adsorption {
        /// <summary>
        /// 物体吸附系统
        /// </summary>
        private AdsorptionSystem _adsorptionSystem;

        /// <summary>
        /// 匹配类型
        /// </summary>
        protected int _selfMatch;

        /// <summary>
        /// 匹配类型
        /// </summary>
        protected int _targetMatch;

        /// <summary>
        /// 待检测的目标集合
        /// </summary>
        private List<AdsorptionSystem.AdsorptionInfo> _waitCheckInfos;

        /// <summary>
        /// 选中对象
        /// </summary>
        private AdsorptionSystem.AdsorptionInfo _selectedInfo;

        /// <summary>
        /// 是否吸附中
        /// </summary>
        private bool _isAttached = false;

        /// <summary>
        /// 未选中吸附对象
        /// </summary>
        private AdsorptionSystem.AdsorptionInfo _tempUnSelectedAds;

        /// <summary>
        /// Must run before any other call, since every later method reads the system reference and
        /// the candidate list created here.
        /// </summary>
        public void OnInitialized (AdsorptionSystem t_adsorptionS) {
            _waitCheckInfos = new List<AdsorptionSystem.AdsorptionInfo> (10);
            _adsorptionSystem = t_adsorptionS;
        }

        /// <summary>
        /// 预匹配
        /// </summary>
        /// <returns></returns>
        public bool OnPreparatMatching () {
            // The parameterless form only clears the attached flag and reports no match, so no
            // candidate list is built after it.
            _isAttached = false;
            return false;
        }

        /// <summary>
        /// Returns false even when the selected entity qualifies; its effect is the state it sets
        /// up for the drag calls that follow.
        /// </summary>
        public bool OnPreparatMatching (AdsorptionSystem.AdsorptionInfo t_selected) {
            _isAttached = false;
            // A selected entity that fails the _selfMatch bit test leaves _selectedInfo and the
            // candidate list as they were.
            if (!GlobalMath.IsMatchByBit (t_selected._AdsorptionComponent.SelfMatchType, _selfMatch)) {
                return false;
            }
            _selectedInfo = t_selected;
            UpdateTheWaitLinkInfos ();
            // Starts the rotation tally at zero so that a later release undoes only the turns made
            // during this drag.
            _adsorptionSystem._rotateAngle = 0;
            return false;
        }

        /// <summary>
        /// 吸附判定修正计算
        /// </summary>
        /// <param name="t_targetPos"> 目标点坐标 </param>
        /// <param name="t_centerPos"> 物体中心点 </param>
        /// <param name="t_dragVec3"> 修正向量值 </param>
        /// <param name="t_angle"> 旋转角度 </param>
        /// <returns> 是否进行吸附 </returns>
        public bool OnCalculateTheNewDragVec3 (Vector3 t_targetPos, Vector3 t_centerPos, ref Vector3 t_dragVec3, ref int t_angle) {
            // While attached, the snap holds as long as the drag target stays within the same
            // proximity test of the center; true is returned both when holding and when releasing.
            if (_isAttached) { //判断是否脱离吸附
                _isAttached = CheckTheInterfaceDistanceIsMatch(t_targetPos, t_centerPos);
                if (_isAttached) {
                    t_dragVec3 = Vector3.zero;
                    t_angle = 0;
                } else {
                    _adsorptionSystem.Call_SetInterfaceToDisconnect (_selectedInfo, _tempUnSelectedAds);
                    // The caller receives the negated tally, for example -90 after a 90 degree
                    // snap, which turns the model back to where it started.
                    t_angle = -_adsorptionSystem._rotateAngle; //关闭吸附立即里的角度
                    _adsorptionSystem._rotateAngle = 0;
                }
                return true;
            }
            // When not snapped, the raw drag is the target minus the center, and candidates are
            // tested as if the selected model had already moved by it.
            t_dragVec3 = t_targetPos - t_centerPos;
            if (IsCanAttachByCheck (t_dragVec3, ref _tempUnSelectedAds)) { // 与其他接口吸附
                Transform t_selfTrans = _selectedInfo._AdsorptionComponent.Owner.ModelTrans;
                Transform t_unselfTrans = _tempUnSelectedAds._AdsorptionComponent.Owner.ModelTrans;
                // Signed turn around Y, rounded to whole degrees, that brings the selected forward
                // onto the candidate's forward.
                t_angle = GetTheRotateAngleOfAttach (t_selfTrans, t_unselfTrans); //计算旋转角度(绝对值小的为吸附角度)

                // Rotates the selected model's offset from the center by that angle to find where
                // its position lands after turning, then drags that point onto the candidate.
                // Example: with the center at the origin, self at (1,0,0) and an angle of 90, the
                // point lands at (0,0,-1), so a candidate at (0,0,-3) gives a drag of (0,0,-2).
                Vector3 t_dir = t_selfTrans.position - t_centerPos;
                Vector3 t_newDir = Quaternion.AngleAxis(t_angle, Vector3.up) * t_dir;
                t_newDir += t_centerPos;
                t_dragVec3 = t_unselfTrans.position - t_newDir;
                // Zeroing y means the snap never raises or lowers the model.
                t_dragVec3.y = 0; // 保持y轴一致

                _adsorptionSystem._rotateAngle += t_angle; //记录拥有吸附能力接口的旋转角度
                // Links are written on both sides so that each entity's list names the other.
                _selectedInfo._InterfaceLinkedID.Add (_tempUnSelectedAds._AdsorptionComponent.Owner.ID);
                _tempUnSelectedAds._InterfaceLinkedID.Add(_selectedInfo._AdsorptionComponent.Owner.ID);
                _isAttached = true;
                return true;
            }
            // No candidate passed, so t_dragVec3 keeps the raw drag and false tells the caller
            // that nothing snapped.
            return false;
        }

        public void OnAutoBind () {
        }

        public bool OnOverMatching () {
            // Clearing here keeps the next prepare from appending to an old candidate list.
            _waitCheckInfos.Clear (); //吸附检测目标集合释放机
            return _isAttached;
        }

        /// <summary>
        /// 更新待检查的对象
        /// </summary>
        private void UpdateTheWaitLinkInfos () {
            // The selected entity's existing links are removed first, so a new drag starts
            // unlinked.
            _adsorptionSystem.Call_RemoveAllTheConnectByInterface (_selectedInfo);
            // The selected entity is skipped, so it is never a candidate for itself.
            foreach (AdsorptionSystem.AdsorptionInfo t_info in _adsorptionSystem.entitys.Values) {
                if (t_info._AdsorptionComponent.Owner.ID == _selectedInfo._AdsorptionComponent.Owner.ID) {
                    continue;
                }
                // Only entities whose SelfMatchType passes the _targetMatch bit test become
                // candidates.
                if (GlobalMath.IsMatchByBit (t_info._AdsorptionComponent.SelfMatchType, _targetMatch)) {
                    _waitCheckInfos.Add (t_info);
                }
            }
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
            // SignedAngle gives a value from -180 to 180 around Y; y is flattened first so that
            // tilt does not change the result.
            return Mathf.RoundToInt (Vector3.SignedAngle (t_selectBaseDir, t_unselectBaseDir, Vector3.up));
        }

        /// <summary>
        /// 判断是否可以吸附(组件自身坐标系)
        /// </summary>
        /// <param name="t_dragVec3">拖拽向量</param>
        /// <param name="t_unselectedAds">未选中的可以吸附的对象</param>
        /// <returns></returns>
        private bool IsCanAttachByCheck (Vector3 t_dragVec3, ref AdsorptionSystem.AdsorptionInfo t_unselectedAds) {
            // Returns the first candidate in list order that passes, not the nearest one;
            // t_unselectedAds is left untouched when none passes.
            bool _isCanAttach = false;
            foreach (AdsorptionSystem.AdsorptionInfo t_info in _waitCheckInfos) {
                _isCanAttach = IsCanAttachTo (_selectedInfo._AdsorptionComponent.Owner.ModelTrans, t_dragVec3, t_info._AdsorptionComponent.Owner.ModelTrans);
                if (_isCanAttach) {
                    t_unselectedAds = t_info;
                    return _isCanAttach;
                }
            }
            return _isCanAttach;
        }

        /// <summary>
        /// Tests the two current positions with no drag offset.
        /// </summary>
        private bool IsCanAttachTo (Transform t_interface1, Transform t_interface2) {
            return CheckTheInterfaceDistanceIsMatch (t_interface1.position, t_interface2.position);
        }

        /// <summary>
        /// Shifts the first position by the drag before testing, so the check reflects where the
        /// model would be.
        /// </summary>
        private bool IsCanAttachTo (Transform t_interface1, Vector3 t_dragVec3, Transform t_interface2) {
            return CheckTheInterfaceDistanceIsMatch (t_interface1.position + t_dragVec3, t_interface2.position);
        }

        /// <summary>
        /// 看接口距离是否匹配
        /// </summary>
        /// <param name="t_interface1Pos">接口1位置</param>
        /// <param name="t_interface2Pos">接口2位置</param>
        /// <returns> 水平距离在1以内 </returns>
        private bool CheckTheInterfaceDistanceIsMatch (Vector3 t_interface1Pos, Vector3 t_interface2Pos) {
            // The value from GlobalMath.CalculateDistanceSquareXZ must be below 1; this one test
            // decides both snapping and staying attached.
            return GlobalMath.CalculateDistanceSquareXZ (t_interface1Pos, t_interface2Pos) < 1f;
        }
    }
}
