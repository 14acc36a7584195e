/*
 * Snaps a dragged entity onto a candidate entity's footprint rectangle and slides it along one of
 * the candidate's horizontal axes. A drag starts with OnPreparatMatching(selected), which removes
 * the selection's connections, caches its x/z size and gathers candidates.
 * OnCalculateTheNewDragVec3 then runs on each drag update, and OnOverMatching ends the drag and
 * empties the candidate list. The rectangle test writes the point's offsets into
 * _ProjectionLength, and the caller reuses them at once to place the drag vector, so the test must
 * run before that field is read. Each turn applied while attaching is added to the system's
 * _rotateAngle so that detaching can undo it.
 */
using System.Collections.Generic;
using System.Security.Policy;
using UnityEngine;
namespace ECS.AdsorptionFuncs
{
    /// <summary>
    /// 安全围栏
    /// </summary>
    public class PosToSizeSlideMatch_Adsorption : IBaseMatch_Adsorption
    {
        /// <summary>
        /// Offset of the last tested point from a candidate's centre: x along the candidate's right
        /// axis, y along its forward axis. IsPointInTheRectangle writes it, and it is read right
        /// after a successful test.
        /// </summary>
        protected Vector2 _ProjectionLength;
        /// <summary>
        /// Values passed to IsMatchByBit. Candidates must pass the _targetMatch test, and the
        /// dragged entity must pass the _selectedMatch test before matching starts.
        /// </summary>
        protected int _targetMatch;
        protected int _selectedMatch;

        private AdsorptionSystem _adsorptionSystem;
        /// <summary>
        /// Candidates gathered at drag start. The list is filled without being cleared, so
        /// OnOverMatching must run between drags to empty it.
        /// </summary>
        private List<AdsorptionSystem.AdsorptionInfo> _waitCheckInfos;
        private AdsorptionSystem.AdsorptionInfo _selectedInfo;
        /// <summary>
        /// Transform component of the candidate that IsCanAttachByCheck visited last. After a hit,
        /// it belongs to the attached candidate.
        /// </summary>
        private TransformComponent _unSelectedTransC;
        /// <summary>
        /// True while snapped. It is reset at each drag start and returned by OnOverMatching.
        /// </summary>
        private bool _isAttached = false;
        private AdsorptionSystem.AdsorptionInfo _tempUnSelectedAds;
        /// <summary>
        /// Dragged entity's model size as (x, z), cached at drag start for the catch-area
        /// enlargement.
        /// </summary>
        private Vector2 _selfSizeRect;
        /// <summary>
        /// Scratch value: the candidate's size, enlarged by the dragged size and then halved.
        /// </summary>
        private Vector2 _temMaxSizeRect;
        /// <summary>
        /// Must run before any other call, because it creates the candidate list and sets both
        /// match values.
        /// </summary>
        public void OnInitialized(AdsorptionSystem t_adsorptionS)
        {
            _waitCheckInfos = new List<AdsorptionSystem.AdsorptionInfo> (20);
            _adsorptionSystem = t_adsorptionS;

            _targetMatch = 8;
            _selectedMatch = 2;
        }
        /// <summary>
        /// This entry point, which takes no selection, never starts matching. It only clears the
        /// attached flag and reports false.
        /// </summary>
        public bool OnPreparatMatching()
        {
            _isAttached = false;
            return false;
        }
        public bool OnPreparatMatching(AdsorptionSystem.AdsorptionInfo t_selected)
        {
            _isAttached = false;
            // Entities that fail the _selectedMatch test are not handled by this matcher.
            if (!t_selected._AdsorptionComponent.SelfMatchType.IsMatchByBit(_selectedMatch))
                return false;
            _selectedInfo = t_selected;
            var transC = Coordinator.Instance.GetComponent<TransformComponent>(_selectedInfo._AdsorptionComponent.Owner);
            _selfSizeRect = new Vector2(transC.GetTheModelsSize().x, transC.GetTheModelsSize().z);
            // Must follow the _selectedInfo assignment and the size caching, because gathering
            // reads the selection and the later rectangle tests read the cached size.
            UpdateTheWaitLinkInfos();
            // Starts a fresh rotation total for this drag.
            _adsorptionSystem._rotateAngle = 0;
            if (_waitCheckInfos.Count == 0)
            {
                return false;
            }

            return true;
        }
        public bool OnCalculateTheNewDragVec3(Vector3 t_targetPos,Vector3 t_centerPos, ref Vector3 t_dragVec3,ref int t_angle)
        {
            // Once snapped, the raw target point is tested again against the same candidate. If it
            // still fits, the drag is pinned again to the candidate's axis. If it does not, the
            // link is removed and the summed turn is returned negated, so the caller turns the
            // entity back.
            if (_isAttached)
            {
                _isAttached = CheckIsInTheModelArea(_unSelectedTransC, _tempUnSelectedAds, t_targetPos);
                if (_isAttached)
                {
                    
                    var tr2 = _unSelectedTransC.Owner.ModelTrans;
                    var newTargetPos = Vector3.zero;
                    // Right-axis branch: only the sideways offset is kept, so the entity slides
                    // along the candidate's right axis through its centre.
                    if (_tempUnSelectedAds._AdsorptionComponent.SelfMatchType.IsMatchByBit(_targetMatch))
                        newTargetPos = tr2.position + _ProjectionLength.x * tr2.right - t_centerPos;
                    else
                        newTargetPos = tr2.position + _ProjectionLength.y * tr2.forward - t_centerPos;
                    // Height stays as dragged; only x and z snap.
                    newTargetPos.y = t_dragVec3.y;
                    t_dragVec3 = newTargetPos;
                    // No further turn while the entity stays attached.
                    t_angle = 0;
                }
                else
                {
                    _adsorptionSystem.Call_SetInterfaceToDisconnect(_selectedInfo, _tempUnSelectedAds);
                    // Example: if attaching turned the entity by -10, this returns 10 and resets
                    // the total to 0.
                    t_angle = -_adsorptionSystem._rotateAngle;
                    _adsorptionSystem._rotateAngle = 0;
                }
                return true;
            }
            // Unsnapped case: the drag is the plain offset from the entity's centre to the pointer
            // target.
            t_dragVec3 = t_targetPos - t_centerPos;

            // The test point is the selected model's position shifted by this drag. On a hit,
            // _tempUnSelectedAds and _unSelectedTransC name the candidate, and _ProjectionLength
            // holds the offset.
            if (IsCanAttachByCheck(t_dragVec3, ref _tempUnSelectedAds))
            {
                var tr1 = _selectedInfo._AdsorptionComponent.Owner.ModelTrans;//selecteInfo
                var tr2 = _unSelectedTransC.Owner.ModelTrans;//_unSelectedTransC
                var newTargetPos = Vector3.zero;

                if (_tempUnSelectedAds._AdsorptionComponent.SelfMatchType.IsMatchByBit(_targetMatch))
                {
                    t_angle = GetTheRotateAngleOfAttach_Perpendicular(tr1, tr2);
                    newTargetPos = tr2.position + _ProjectionLength.x * tr2.right - t_centerPos;
  
                }
                else
                {
                    // For a forward-axis candidate, a selected entity that passes the target test
                    // is turned toward the candidate's right axis. Any other selected entity is
                    // turned toward its forward axis.
                    if (_selectedInfo._AdsorptionComponent.SelfMatchType.IsMatchByBit(_targetMatch))
                    {
                        t_angle = GetTheRotateAngleOfAttach_Perpendicular(tr1,tr2);
                    }
                    else
                    {
                        t_angle = GetTheRotateAngleOfAttach(tr1,tr2);
                    }
                    
                    // Only the forward offset is kept, so the entity slides along the candidate's
                    // forward axis.
                    newTargetPos = tr2.position + _ProjectionLength.y * tr2.forward - t_centerPos;

                }
                // The turn is summed so that a later detach can reverse every turn made during
                // this drag.
                _adsorptionSystem._rotateAngle += t_angle;
                newTargetPos.y = t_dragVec3.y;
                t_dragVec3 = newTargetPos;

                // Both sides record the link by owner ID. The candidate's new entry counts against
                // its InterfaceNum the next time candidates are gathered.
                _selectedInfo._InterfaceLinkedID.Add(_unSelectedTransC.Owner.ID);
                _tempUnSelectedAds._InterfaceLinkedID.Add(_selectedInfo._AdsorptionComponent.Owner.ID);
                _isAttached = true;
                return true;
            }
            return false;
        }

        public void OnAutoBind()
        {
             
        } 
        /// <summary>
        /// Ends a drag: empties the candidate list and reports whether the entity is still snapped.
        /// </summary>
        public bool OnOverMatching()
        {
            _waitCheckInfos.Clear();

            return _isAttached;
        }


        private void UpdateTheWaitLinkInfos()
        {
            _adsorptionSystem.Call_RemoveAllTheConnectByInterface(_selectedInfo);

            foreach (var item in _adsorptionSystem.entitys.Values)
            {
                // Candidate targets carry the target bit and hold fewer link entries than their
                // InterfaceNum.
                if (item._AdsorptionComponent.SelfMatchType.IsMatchByBit(_targetMatch) && item._InterfaceLinkedID.Count < item._AdsorptionComponent.InterfaceNum)
                    _waitCheckInfos.Add(item);
            }
        }

        /// <summary>
        /// Returns the smallest signed yaw, in whole degrees, that lines the selected forward axis
        /// up with the candidate's forward axis in either direction. Example: with the selected
        /// forward at 0° and the candidate's at 170°, angle1 is 170 and angle2 is -10, so -10 is
        /// returned. On a tie such as 90 and -90, the first value is kept.
        /// </summary>
        private int GetTheRotateAngleOfAttach(Transform _selectedObj,Transform _UnselectedObj)
        {
            var selectedDir = _selectedObj.forward;
            selectedDir.y = 0;
            var unSelectedDir = _UnselectedObj.forward;
            unSelectedDir.y = 0;
            int angle1 = Mathf.RoundToInt(Vector3.SignedAngle(selectedDir, unSelectedDir, Vector3.up));
            int angle2 = Mathf.RoundToInt(Vector3.SignedAngle(selectedDir, -unSelectedDir, Vector3.up));
            angle1 = Mathf.Abs(angle1) > Mathf.Abs(angle2) ? angle2 : angle1;
            return angle1;
        }
        /// <summary>
        /// Same choice, but measured against the candidate's right axis, so the selected forward
        /// ends up perpendicular to the candidate's forward.
        /// </summary>
        private int GetTheRotateAngleOfAttach_Perpendicular(Transform _selectedObj, Transform _UnselectedObj)
        {
            var selectedDir = _selectedObj.forward;
            selectedDir.y = 0;
            var unSelectedDir = _UnselectedObj.right;
            unSelectedDir.y = 0;
            int angle1 = Mathf.RoundToInt(Vector3.SignedAngle(selectedDir, unSelectedDir, Vector3.up));
            int angle2 = Mathf.RoundToInt(Vector3.SignedAngle(selectedDir, -unSelectedDir, Vector3.up));
            angle1 = Mathf.Abs(angle1) > Mathf.Abs(angle2) ? angle2 : angle1;
            return angle1;
        }
        /// <summary>
        /// Tests candidates in gathered order and stops at the first whose rectangle holds the
        /// point. _unSelectedTransC is reassigned for every candidate visited.
        /// </summary>
        private bool IsCanAttachByCheck(Vector3 t_dragVec3, ref AdsorptionSystem.AdsorptionInfo t_unselectedAds)
        {
            bool result = false;
            foreach (var item in _waitCheckInfos)
            {
                _unSelectedTransC = Coordinator.Instance.GetComponent<TransformComponent>(item._AdsorptionComponent.Owner);
                result = CheckIsInTheModelArea(_unSelectedTransC,item, t_dragVec3 + _selectedInfo._AdsorptionComponent.Owner.ModelTrans.position);
                if(result)
                {
                    t_unselectedAds = item;
                    return result;
                }
            }
            return result;
        }
        /// <summary>
        /// The rectangle is centred on the candidate, with half its enlarged z size along forward
        /// and half its enlarged x size along right.
        /// </summary>
        private bool CheckIsInTheModelArea(TransformComponent t_targetTransC ,AdsorptionSystem.AdsorptionInfo t_unselectedInfo, Vector3 t_CheckPoint)
        {
            UpdateTheMaxSizeRect(t_targetTransC, t_unselectedInfo);
            _temMaxSizeRect *= 0.5f;
            return IsPointInTheRectangle(t_CheckPoint, t_targetTransC.Owner.ModelTrans.position, 
                 _temMaxSizeRect.y, t_targetTransC.Owner.ModelTrans.forward,
                 _temMaxSizeRect.x, t_targetTransC.Owner.ModelTrans.right);
        }
        /// <summary>
        /// 判断点是否处于这个矩形中
        /// </summary>
        /// <param name="t_point">要检测的点</param>
        /// <param name="t_ractCenter">这个矩形中心点</param>
        /// <param name="t_halfLength">矩形长度的一半</param>
        /// <param name="t_lengthDir">矩形长度的方向</param>
        /// <param name="t_halfWidth">矩形宽度的一半</param>
        /// <param name="t_widthDir">矩形宽度的方向</param>
        public bool IsPointInTheRectangle(Vector3 t_point, Vector3 t_ractCenter, float t_halfLength, Vector3 t_lengthDir, float t_halfWidth, Vector3 t_widthDir)
        {
            // Points whose height differs from the centre by more than 1 are rejected before any
            // projection.
            if (CheckTheInterfaceHighDistanceIsMatch(t_point, t_ractCenter) > 1)//高度
                return false;
            t_point -= t_ractCenter;
            // The forward projection is stored even when the test fails, while x is refreshed only
            // once the forward test passes. Both bounds are strict.
            _ProjectionLength.y = Vector3.Dot(t_point, t_lengthDir);
            if (Mathf.Abs(_ProjectionLength.y) < t_halfLength)
            {
                // Example: an offset of (0.3, 0, 1.0) with forward +z, right +x, half length 1.5
                // and half width 0.5 passes both tests and leaves _ProjectionLength at (0.3, 1.0).
                _ProjectionLength.x = Vector3.Dot(t_point, t_widthDir);
                if (Mathf.Abs(_ProjectionLength.x) < t_halfWidth)
                {
                    return true;
                }
            }
            return false;
        }
        private float CheckTheInterfaceHighDistanceIsMatch(Vector3 t_interface1Pos, Vector3 t_interface2Pos)
        {
            return Mathf.Abs(t_interface1Pos.y - t_interface2Pos.y);
        }
        /// <summary>
        /// Each candidate axis is raised to at least the dragged entity's size on the crossed axis,
        /// so the catch area grows with the dragged model. Example: candidate (1, 1) and dragged
        /// (3, 0.5) give (max(1, 0.5), max(1, 3)) = (1, 3), which the caller halves to (0.5, 1.5).
        /// </summary>
        private void UpdateTheMaxSizeRect(TransformComponent t_targetTransC,AdsorptionSystem.AdsorptionInfo t_unselectedInfo)
        {
            _temMaxSizeRect.x = t_targetTransC.GetTheModelsSize().x;
            _temMaxSizeRect.y = t_targetTransC.GetTheModelsSize().z;

            _temMaxSizeRect.x = _temMaxSizeRect.x < _selfSizeRect.y ? _selfSizeRect.y : _temMaxSizeRect.x;
            _temMaxSizeRect.y = _temMaxSizeRect.y < _selfSizeRect.x ? _selfSizeRect.x : _temMaxSizeRect.y;
        }
    }
}
