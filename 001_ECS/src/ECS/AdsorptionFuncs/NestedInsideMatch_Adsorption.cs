/*
 * Snaps a selected model inside another model's footprint. While the dragged position lies within
 * a candidate's rectangle, the selected model is moved onto that candidate's forward axis and
 * turned so its forward lines up with the candidate's right or left. IsPointInTheRectangle stores
 * the point's projections in _ProjectionLength, and OnCalculateTheNewDragVec3 reads the forward
 * projection right after each successful check, so the two calls must stay paired. The rotation
 * applied is summed in the adsorption system's _rotateAngle and undone on release.
 */
using UnityEngine;

namespace ECS.AdsorptionFuncs
{
    public class NestedInsideMatch_Adsorption : SpecialMatch_Adsorption
    {
        /// <summary>
        /// Offset of the last tested point from the target's center: x along its right, y along its
        /// forward.
        /// </summary>
        protected Vector2 _ProjectionLength;
        public override void OnInitialized(AdsorptionSystem t_adsorptionS)
        {
            base.OnInitialized(t_adsorptionS);
            // Match masks built from one capability bit each, for this model and for the target.
            _selfMatch = GlobalMath.ModifyBit(0, (int)CtrlCapability.CanChangeOrientation, 1);
            _targetMatch = GlobalMath.ModifyBit(0, (int)CtrlCapability.CanBeContainingCharacters, 1);
        }

        public override bool OnCalculateTheNewDragVec3(Vector3 t_targetPos, Vector3 t_centerPos, ref Vector3 t_dragVec3, ref int t_angle)
        {
            if (_isAttached)
            {
                // Re-tested against the same target with the raw target point; leaving its
                // rectangle releases the attachment.
                _isAttached = CheckIsInTheModelArea(_unSelectedTransC, _tempUnSelectedAds, t_targetPos);
                if (_isAttached)
                {
                    Transform _unselectedModel = _unSelectedTransC.Owner.ModelTrans;

                    Vector3 _targetPos = Vector3.zero;
                    // Places the selected model on the target's forward axis at the projected
                    // distance, dropping the sideways offset and keeping the drag's y.
                    _targetPos = _unselectedModel.position + _ProjectionLength.y * _unselectedModel.forward - _tempSelectedAds._AdsorptionComponent.Owner.ModelTrans.position;
                    _targetPos.y = t_dragVec3.y;
                    t_dragVec3 = _targetPos;

                    t_angle = 0;
                }
                else
                {
                    _adsorptionSystem.Call_SetInterfaceToDisconnect(_tempSelectedAds, _tempUnSelectedAds);

                    // Returns the negated total to undo the rotation, then resets the total.
                    t_angle = -_adsorptionSystem._rotateAngle;
                    _adsorptionSystem._rotateAngle = 0;
                }

                return true;
            }

            t_dragVec3 = t_targetPos - t_centerPos;
            if (IsCanAttachByCheck(t_dragVec3, ref _tempUnSelectedAds))
            {
                Transform _selectedModel = _tempSelectedAds._AdsorptionComponent.Owner.ModelTrans;
                Transform _unselectedModel = _unSelectedTransC.Owner.ModelTrans;

                Vector3 _targetPos = Vector3.zero;
                // The same angle is both returned in t_angle and added to the shared total.
                _adsorptionSystem._rotateAngle += t_angle = GetTheRotateAngleOfAttach_Perpendicular(_selectedModel, _unselectedModel);

                // _ProjectionLength here is the one IsCanAttachByCheck left for this candidate,
                // since it returns at the first hit.
                _targetPos = _unselectedModel.position + _ProjectionLength.y * _unselectedModel.forward - _selectedModel.position;
                _targetPos.y = t_dragVec3.y;
                t_dragVec3 = _targetPos;

                _tempSelectedAds._InterfaceLinkedID.Add(_unSelectedTransC.Owner.ID);
                _tempUnSelectedAds._InterfaceLinkedID.Add(_tempSelectedAds._AdsorptionComponent.Owner.ID);

                _isAttached = true;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Nested matches bind nothing automatically.
        /// </summary>
        public override void OnAutoBind()
        {

        }

        /// <summary>
        /// Rounded yaw that aligns the selected forward with the other's forward or its reverse,
        /// whichever turn is smaller; 100 against -80 picks -80.
        /// </summary>
        private int GetTheRotateAngleOfAttach(Transform _selectedObj, Transform _UnselectedObj)
        {
            Transform _selectedInterface = _selectedObj;
            Transform _UnselectedInterface = _UnselectedObj;

            Vector3 _selectedInterfaceDir = _selectedInterface.forward;
            _selectedInterfaceDir.y = 0;

            Vector3 _UnselectedInterfaceDir = _UnselectedInterface.forward;
            _UnselectedInterfaceDir.y = 0;

            int _angle1 = Mathf.RoundToInt(Vector3.SignedAngle(_selectedInterfaceDir, _UnselectedInterfaceDir, Vector3.up));
            int _angle2 = Mathf.RoundToInt(Vector3.SignedAngle(_selectedInterfaceDir, -_UnselectedInterfaceDir, Vector3.up));
            _angle1 = (Mathf.Abs(_angle1) > Mathf.Abs(_angle2)) ? _angle2 : _angle1;
            return _angle1;
        }

        /// <summary>
        /// Same choice against the other's right axis, so the selected forward ends up across the
        /// target.
        /// </summary>
        private int GetTheRotateAngleOfAttach_Perpendicular(Transform _selectedObj, Transform _UnselectedObj)
        {
            Transform _selectedInterface = _selectedObj;
            Transform _UnselectedInterface = _UnselectedObj;

            Vector3 _selectedInterfaceDir = _selectedInterface.forward;
            _selectedInterfaceDir.y = 0;

            Vector3 _UnselectedInterfaceDir = _UnselectedInterface.right;
            _UnselectedInterfaceDir.y = 0;

            int _angle1 = Mathf.RoundToInt(Vector3.SignedAngle(_selectedInterfaceDir, _UnselectedInterfaceDir, Vector3.up));
            int _angle2 = Mathf.RoundToInt(Vector3.SignedAngle(_selectedInterfaceDir, -_UnselectedInterfaceDir, Vector3.up));
            _angle1 = (Mathf.Abs(_angle1) > Mathf.Abs(_angle2)) ? _angle2 : _angle1;
            return _angle1;
        }

        /// <summary>
        /// Returns the first candidate whose rectangle holds the dragged position; after a failed
        /// search _unSelectedTransC names the last candidate tried.
        /// </summary>
        private bool IsCanAttachByCheck(Vector3 t_dragVec3, ref AdsorptionSystem.AdsorptionInfo t_unselectedAds)
        {
            bool t_bool = false;
            foreach (var _unselectedObj in _waitCheckInfos)
            {
                _unSelectedTransC = Coordinator.Instance.GetComponent<TransformComponent>(_unselectedObj._AdsorptionComponent.Owner);

                t_bool = CheckIsInTheModelArea(_unSelectedTransC, _unselectedObj,
                    t_dragVec3 + _tempSelectedAds._AdsorptionComponent.Owner.ModelTrans.position);

                if (t_bool)
                {
                    t_unselectedAds = _unselectedObj;
                    return t_bool;
                }
            }

            return t_bool;
        }

        private bool CheckIsInTheModelArea(TransformComponent t_targetTransC, AdsorptionSystem.AdsorptionInfo t_unselectedInfo, Vector3 t_CheckPoint)
        {
            return IsPointInTheRectangle(t_CheckPoint, t_targetTransC.Owner.ModelTrans.position,
                t_targetTransC.GetTheModelsSize().z * 0.5f, t_targetTransC.Owner.ModelTrans.forward,
                t_targetTransC.GetTheModelsSize().x * 0.5f, t_targetTransC.Owner.ModelTrans.right);
        }

        /// <summary>
        /// A height difference over 1 fails at once; inside means strictly within both half
        /// extents, e.g. half length 2, half width 1 and a point 1.5 ahead and 0.5 right give true
        /// with _ProjectionLength (0.5, 1.5). The x projection is only written once the length test
        /// passes.
        /// </summary>
        public bool IsPointInTheRectangle(Vector3 t_point, Vector3 t_ractCenter, float t_halfLength, Vector3 t_lengthDir, float t_halfWidth, Vector3 t_widthDir)
        {
            if (CheckTheInterfaceHighDistanceIsMatch(t_point, t_ractCenter) > 1f)
                return false;

            t_point -= t_ractCenter;
            _ProjectionLength.y = Vector3.Dot(t_point, t_lengthDir);
            if (Mathf.Abs(_ProjectionLength.y) < t_halfLength)
            {
                _ProjectionLength.x = Vector3.Dot(t_point, t_widthDir);
                if (Mathf.Abs(_ProjectionLength.x) < t_halfWidth)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
