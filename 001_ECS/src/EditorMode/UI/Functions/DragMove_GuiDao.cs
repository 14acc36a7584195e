/*
 * Fits the single bound equipment onto an unselected equipment whose IsTheModel check matches
 * "货架", using the same match, hold and release cycle as the other match strategies. The inherited
 * area test uses the target's own rectangle. A match centers the equipment on the target and
 * requests a z size 4 units longer than the target's.
 */
using UnityEngine;

namespace EditorMode.UI.Functions
{
    public class DragMove_GuiDao : DragMove_MatchModel
    {
        public override void OnInitialized(Model.ModelManager t_modelMgr, Model.EquipmentManager t_equipmentMgr
            , DragMove_AttachToInterface t_AttachToInterface,DragMove_ImplictMatch t_ImplictMatch)
        {
            base.OnInitialized(t_modelMgr, t_equipmentMgr, t_AttachToInterface, t_ImplictMatch);
            _implicitMatchModel = "货架";
        }

        protected override bool IsAttraction()
        {
            if (_isAttachToRectLine)
            {
                if (_implictMatch.OnUpdateDragMove_Match(_transformGizmos.transform.position))
                {
                    MatchTheModelToTarget();
                    return _isAttachToRectLine;
                }
                else
                {
                    // Leaving the target's area restores the gizmo's pose and returns true, so the
                    // offset is skipped for that frame.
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

        /// <summary>
        /// Unlike projection-based placement, where the check point lies inside the area is ignored
        /// and only the target's center is used. Example: a target Size.z of 10 gives a requested z
        /// size of 14.
        /// </summary>
        private void MatchTheModelToTarget()
        {
            _bindEquipment.selfObj.transform.position = _implictMatch._MatchEquipment.selfObj.transform.position;
            Vector3 t_newSize = _bindEquipment.Size;
            t_newSize.z = _implictMatch._MatchEquipment.Size.z + 4.0f;
            _bindEquipment.Call_ResetTheModelSize(t_newSize);
        }

        private void MatchTheModelRotate()
        {
            // Measured before the copy; a negative value flips the copied rotation half a turn, so
            // the forward ends up as either the target's forward or its reverse.
            float t_dotAngle = Vector3.Dot(_bindEquipment.selfObj.transform.forward, _implictMatch._MatchEquipment.selfObj.transform.right);
            _bindEquipment.selfObj.transform.rotation = _implictMatch._MatchEquipment.selfObj.transform.rotation;
            if (t_dotAngle < 0)
            {
                _bindEquipment.selfObj.transform.Rotate(Vector3.up, 180);
            }
        }
    }
}
