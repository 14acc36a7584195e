/*
 * Lays the single bound equipment along an unselected equipment whose IsTheModel check matches
 * "轨道". On each update IsAttraction does one of three things: keeps the equipment matched by
 * sliding it along the target's forward axis and copying its z size, finds a new target, or
 * releases it back onto the gizmo. While IsAttraction returns true the inherited offset is not
 * applied. The area test widens the target's rectangle sideways by half the bound equipment's
 * width.
 */
using UnityEngine;

namespace EditorMode.UI.Functions
{
    public class DragMove_DuiDuoJi : DragMove_MatchModel
    {
        public override void OnInitialized(Model.ModelManager t_modelMgr, Model.EquipmentManager t_equipmentMgr
            , DragMove_AttachToInterface t_AttachToInterface, DragMove_ImplictMatch t_ImplictMatch)
        {
            base.OnInitialized(t_modelMgr, t_equipmentMgr, t_AttachToInterface, t_ImplictMatch);
            // Must be set before OnStartDragMove, which passes this name to the shared matcher to
            // collect the candidates.
            _implicitMatchModel = "轨道";
        }

        protected override bool IsAttraction()
        {
            if (_isAttachToRectLine)
            {
                // While matched, only the current target is rechecked. Leaving its area drops the
                // match and restores the gizmo's pose, returning true so no offset is added on
                // that frame.
                if (_implictMatch.OnUpdateDragMove_Match(_transformGizmos.transform.position))
                {
                    MatchTheModelToTarget();
                    return _isAttachToRectLine;
                }
                else
                {
                    _isAttachToRectLine = false;
                    _bindEquipment.selfObj.transform.rotation = _transformGizmos.transform.rotation;
                    _bindEquipment.selfObj.transform.position = _transformGizmos.transform.position;
                    return true;
                }
            }
            else
            {
                if (_implictMatch.OnUpdateDragMove_UnMatch(_transformGizmos.transform.position))
                {
                    MatchTheModelToTarget();
                    MatchTheModelRotate();
                    _isAttachToRectLine = true;
                    return _isAttachToRectLine;
                }
            }

            return _isAttachToRectLine;
        }

        public override bool Call_OnCheckIsInTheModelArea(BaseEquipment t_targetEquipment, Vector3 t_CheckPoint)
        {
            // Rectangle centered on the target, with half length Size.z / 2 along its forward and
            // half width (target Size.x + bound Size.x) / 2 along its right. Example: target
            // Size.x 2, Size.z 10 and bound Size.x 1 give a half length of 5 and a half width of
            // 1.5.
            return _implictMatch.IsPointInTheRectangle(t_CheckPoint, t_targetEquipment.selfObj.transform.position
                , t_targetEquipment.Size.z * 0.5f, t_targetEquipment.selfObj.transform.forward
                , (t_targetEquipment.Size.x + _bindEquipment.Size.x) * 0.5f, t_targetEquipment.selfObj.transform.right);
        }

        public override bool Call_OnCheckIsInTneModelArea(BaseEquipment t_baseEquipment, BaseEquipment t_targetEquipment)
        {
            return Call_OnCheckIsInTheModelArea(t_targetEquipment, t_baseEquipment.selfObj.transform.position);
        }

        /// <summary>
        /// Relies on _ProjectionLength.y from the area test run just before, so the equipment sits
        /// on the target's center line at the check point's distance along the target's forward.
        /// Example: a projection of 3 puts it 3 units ahead of the target's center.
        /// </summary>
        private void MatchTheModelToTarget()
        {
            Vector3 t_vec3 = _implictMatch._MatchEquipment.selfObj.transform.position
                + _implictMatch._MatchEquipment.selfObj.transform.forward * _implictMatch._ProjectionLength.y;
            _bindEquipment.selfObj.transform.position = t_vec3;
            Vector3 t_newSize = _bindEquipment.Size;
            t_newSize.z = _implictMatch._MatchEquipment.Size.z;
            _bindEquipment.Call_ResetTheModelSize(t_newSize);
        }

        /// <summary>
        /// The dot product is taken before the rotation is copied. After copying, the forward
        /// equals the target's forward, and a negative dot with the target's right turns it half a
        /// turn about its own up axis.
        /// </summary>
        private void MatchTheModelRotate()
        {
            float t_dotAngle = Vector3.Dot(_bindEquipment.selfObj.transform.forward, _implictMatch._MatchEquipment.selfObj.transform.right);
            _bindEquipment.selfObj.transform.rotation = _implictMatch._MatchEquipment.selfObj.transform.rotation;
            if (t_dotAngle < 0)
            {
                _bindEquipment.selfObj.transform.Rotate(Vector3.up, 180);
            }
        }
    }
}
