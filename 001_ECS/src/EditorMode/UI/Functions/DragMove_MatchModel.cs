/*
 * Base for drag strategies that snap the single bound equipment to an unselected equipment of a
 * named kind. Subclasses set _implicitMatchModel in OnInitialized, before OnStartDragMove hands it
 * and this object to the shared matcher, and they override IsAttraction. At this level
 * IsAttraction is false, so every update applies the plain offset.
 */
using EditorMode.Model;
using UnityEngine;

namespace EditorMode.UI.Functions
{
    public class DragMove_MatchModel : DragMove_Base
    {
        protected DragMove_ImplictMatch _implictMatch;
        protected BaseEquipment _bindEquipment;
        protected string _implicitMatchModel;
        /// <summary>
        /// True while the bound equipment is matched; reset to false at each drag start.
        /// </summary>
        protected bool _isAttachToRectLine;

        public override void OnInitialized(ModelManager t_modelMgr, EquipmentManager t_equipmentMgr
            , DragMove_AttachToInterface t_AttachToInterface, DragMove_ImplictMatch t_ImplictMatch)
        {
            base.OnInitialized(t_modelMgr, t_equipmentMgr, t_AttachToInterface, t_ImplictMatch);
            _implictMatch = t_ImplictMatch;
        }

        public override void OnStartDragMove()
        {
            base.OnStartDragMove();
            // Expects at least one selected equipment; only the first one is matched.
            _bindEquipment = _equipmentManager.GetTheSelectedEquipments()[0];
            _implictMatch.OnStartDragMove(_implicitMatchModel, this);
            _isAttachToRectLine = false;
        }

        public override void OnUpdateDragMove(Vector3 t_offset)
        {
            // A true result means the strategy already placed the bound equipment this frame, so
            // the offset is not added on top.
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
            // The default area is the target's own rectangle: half its z size along its forward
            // and half its x size along its right.
            return _implictMatch.IsPointInTheRectangle(t_CheckPoint, t_targetEquipment.selfObj.transform.position
                , t_targetEquipment.Size.z * 0.5f, t_targetEquipment.selfObj.transform.forward
                , t_targetEquipment.Size.x * 0.5f, t_targetEquipment.selfObj.transform.right);
        }

        public override bool Call_OnCheckIsInTneModelArea(BaseEquipment t_baseEquipment, BaseEquipment t_targetEquipment)
        {
            // The base equipment's position serves as the check point.
            return Call_OnCheckIsInTheModelArea(t_targetEquipment, t_baseEquipment.selfObj.transform.position);
        }

        public override void SetTheBindEquipment(BaseEquipment t_baseEquipment)
        {
            _bindEquipment = t_baseEquipment;
        }
    }
}
