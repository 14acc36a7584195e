/*
 * Tries interface attachment first and falls back to matching an unselected equipment whose
 * IsTheModel check matches "顶升移载机". After the interface step it runs the same match, hold and
 * release cycle as the match strategies. It places the bound equipment across the target instead:
 * the equipment slides along the target's right axis and is turned a quarter turn from the
 * target's rotation. Returning true from IsAttraction skips the inherited offset.
 */
using EditorMode.Model;
using UnityEngine;

namespace EditorMode.UI.Functions
{
    public class DragMove_LianShiJi : DragMove_InterfaceModel
    {
        private DragMove_ImplictMatch _implictMatch;
        /// <summary>
        /// Passed to the shared matcher at every drag start to choose the candidates.
        /// </summary>
        private string _implicitMatchModel = "顶升移载机" ;
        private bool _isAttachToRectLine;
        public override void OnInitialized(ModelManager t_modelMgr, EquipmentManager t_equipmentMgr
            , DragMove_AttachToInterface t_AttachToInterface, DragMove_ImplictMatch t_ImplictMatch)
        {
            base.OnInitialized(t_modelMgr, t_equipmentMgr, t_AttachToInterface, t_ImplictMatch);
            _implictMatch = t_ImplictMatch;
        }

        public override void OnStartDragMove()
        {
            base.OnStartDragMove();
            _implictMatch.OnStartDragMove(_implicitMatchModel, this);
            // Each drag starts unmatched, even if the previous drag ended matched.
            _isAttachToRectLine = false;
        }

        protected override bool IsAttraction()
        {
            // An interface snap or hold takes precedence, and the match state is left untouched on
            // those frames.
            if (base.IsAttraction())
            {
                return true;
            }
            if (_isAttachToRectLine)
            {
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
            // The half width is the absolute difference of the target's x size and the bound
            // equipment's z size, halved. Example: target Size.x 3 and bound Size.z 1 give 1.0;
            // equal sizes give 0, and the strict bound then rejects every point.
            return _implictMatch.IsPointInTheRectangle(t_CheckPoint, t_targetEquipment.selfObj.transform.position
                , t_targetEquipment.Size.z * 0.5f, t_targetEquipment.selfObj.transform.forward
                , Mathf.Abs(t_targetEquipment.Size.x - _bindEquipment.Size.z) * 0.5f, t_targetEquipment.selfObj.transform.right);
        }

        public override bool Call_OnCheckIsInTneModelArea(BaseEquipment t_baseEquipment, BaseEquipment t_targetEquipment)
        {
            return Call_OnCheckIsInTheModelArea(t_targetEquipment, t_baseEquipment.selfObj.transform.position);
        }

        /// <summary>
        /// Uses _ProjectionLength.x from the area test run just before, so the equipment is
        /// centered on the target along its forward and keeps the check point's sideways offset.
        /// Example: an x projection of -0.5 places it half a unit toward the target's left.
        /// </summary>
        private void MatchTheModelToTarget()
        {
            Vector3 t_vec3;
            t_vec3 = _implictMatch._MatchEquipment.selfObj.transform.position
                + _implictMatch._MatchEquipment.selfObj.transform.right * _implictMatch._ProjectionLength.x;
            _bindEquipment.selfObj.transform.position = t_vec3;
        }

        /// <summary>
        /// A positive turn about up swings forward toward right. So after the target's rotation is
        /// copied, +90 points the forward along the target's right and -90 along its left, and the
        /// side depends on which way the earlier forward pointed relative to the target's right.
        /// </summary>
        private void MatchTheModelRotate()
        {
            float t_dotAngle = Vector3.Dot(_bindEquipment.selfObj.transform.forward, _implictMatch._MatchEquipment.selfObj.transform.right);
            _bindEquipment.selfObj.transform.rotation = _implictMatch._MatchEquipment.selfObj.transform.rotation;
            if (t_dotAngle < 0)
            {
                _bindEquipment.selfObj.transform.Rotate(Vector3.up, -90);
            }
            else
            {
                _bindEquipment.selfObj.transform.Rotate(Vector3.up, 90);
            }
        }
    }
}
