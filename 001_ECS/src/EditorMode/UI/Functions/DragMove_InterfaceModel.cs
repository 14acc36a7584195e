/*
 * Drag strategy for equipment that connects through interfaces. Each update first lets
 * DragMove_AttachToInterface snap, hold or release the selection, and applies the plain offset
 * only when that returns false. The first selected equipment becomes the bound equipment that
 * subclasses position, so OnStartDragMove needs a non-empty selection.
 */
using EditorMode.Model;
using UnityEngine;

namespace EditorMode.UI.Functions
{
    public class DragMove_InterfaceModel : DragMove_Base
    {
        protected DragMove_AttachToInterface _attachToInterface;
        protected BaseEquipment _bindEquipment;

        public override void OnInitialized(ModelManager t_modelMgr, EquipmentManager t_equipmentMgr
            , DragMove_AttachToInterface t_AttachToInterface, DragMove_ImplictMatch t_ImplictMatch)
        {
            base.OnInitialized(t_modelMgr, t_equipmentMgr, t_AttachToInterface, t_ImplictMatch);
            _attachToInterface = t_AttachToInterface;
        }

        public override void OnStartDragMove()
        {
            base.OnStartDragMove();
            _bindEquipment = _equipmentManager.GetTheSelectedEquipments()[0];
            // Runs after the bound equipment is chosen, and it snapshots the same selection for
            // the interface search.
            _attachToInterface.OnStartDragMove();
        }

        public override void OnUpdateDragMove(Vector3 t_offset)
        {
            if (IsAttraction())
            {
                return;
            }
            base.OnUpdateDragMove(t_offset);
        }

        public override bool Call_OnCheckIsInTneModelArea(BaseEquipment t_baseEquipment, BaseEquipment t_targetEquipment)
        {
            // Delegates to IsCanBeAttach, which also resets the helper's threshold fields and
            // overwrites its stored distance.
            return _attachToInterface.IsCanBeAttach(t_baseEquipment, t_targetEquipment);
        }

        public override void SetTheBindEquipment(BaseEquipment t_baseEquipment)
        {
            _bindEquipment = t_baseEquipment;
        }

        protected virtual bool IsAttraction()
        {
            return _attachToInterface.OnUpdateDragMove();
        }
    }
}
