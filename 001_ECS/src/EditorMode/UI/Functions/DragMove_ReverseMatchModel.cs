/*
 * A match strategy with the roles reversed in the area test: it asks whether the target's center
 * lies inside the bound equipment's rectangle, rather than whether the check point lies inside the
 * target's. Drag start and update follow the DragMove_MatchModel flow. The bound equipment is the
 * first selected one unless SetTheBindEquipment replaces it.
 */
using EditorMode.Model;
using UnityEngine;

namespace EditorMode.UI.Functions
{
    public class DragMove_ReverseMatchModel : DragMove_MatchModel
    {
        public override void OnInitialized(ModelManager t_modelMgr, EquipmentManager t_equipmentMgr
            , DragMove_AttachToInterface t_AttachToInterface, DragMove_ImplictMatch t_ImplictMatch)
        {
            base.OnInitialized(t_modelMgr, t_equipmentMgr, t_AttachToInterface, t_ImplictMatch);
            _implictMatch = t_ImplictMatch;
        }

        public override void OnStartDragMove()
        {
            base.OnStartDragMove();
            _bindEquipment = _equipmentManager.GetTheSelectedEquipments()[0];
            _implictMatch.OnStartDragMove(_implicitMatchModel, this);
            _isAttachToRectLine = false;
        }

        public override void OnUpdateDragMove(Vector3 t_offset)
        {
            if (IsAttraction())
            {
                return;
            }
            base.OnUpdateDragMove(t_offset);
        }

        protected virtual bool IsAttraction()
        {
            return false;
        }

        public override bool Call_OnCheckIsInTheModelArea(BaseEquipment t_targetEquipment, Vector3 t_CheckPoint)
        {
            // t_CheckPoint is not used. The tested point is the target's position, and the
            // rectangle is the bound equipment's, with half its z size along its forward and half
            // its x size along its right. _ProjectionLength therefore describes the target
            // relative to the bound equipment.
            return _implictMatch.IsPointInTheRectangle(t_targetEquipment.selfObj.transform.position, _bindEquipment.selfObj.transform.position
                , _bindEquipment.Size.z*0.5f, _bindEquipment.selfObj.transform.forward
                , _bindEquipment.Size.x* 0.5f, _bindEquipment.selfObj.transform.right);
        }

        public override bool Call_OnCheckIsInTneModelArea(BaseEquipment t_baseEquipment, BaseEquipment t_targetEquipment)
        {
            // Binds the first argument only for this check, so the rectangle used is its own,
            // then restores the previous binding.
            var previousBind = _bindEquipment;
            SetTheBindEquipment(t_baseEquipment);
            bool isInArea = Call_OnCheckIsInTheModelArea(t_targetEquipment, t_baseEquipment.selfObj.transform.position);
            _bindEquipment = previousBind;
            return isInArea;
        }
    }
}
