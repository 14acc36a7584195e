/*
 * Default drag behaviour for the drag strategies: each update adds the same offset to every
 * selected model and every selected equipment. Subclasses override the hooks to snap or match
 * instead. At this level the area checks return false and binding does nothing, so a plain drag
 * never attracts.
 */
using EditorMode.Model;
using UnityEngine;

namespace EditorMode.UI.Functions
{
    public class DragMove_Base
    {
        protected ModelManager _modelManager;
        protected EquipmentManager _equipmentManager;
        protected TransformGizmos _transformGizmos;

        /// <summary>
        /// The attach and match helpers are not stored here; subclasses that use them keep their
        /// own references. The gizmo is taken from the model manager, so that manager must already
        /// hold it.
        /// </summary>
        public virtual void OnInitialized(ModelManager t_modelMgr, EquipmentManager t_equipmentMgr
            , DragMove_AttachToInterface t_AttachToInterface ,DragMove_ImplictMatch t_ImplictMatch)
        {
            _modelManager = t_modelMgr;
            _equipmentManager = t_equipmentMgr;
            _transformGizmos = _modelManager._TransformGizmos;
        }

        public virtual void OnStartDragMove()
        {
        }

        public virtual void OnUpdateDragMove(Vector3 t_offset)
        {
            foreach (BaseModel equipment in _modelManager.GetTheSelectedModels())
            {
                equipment.selfObj.transform.position += t_offset;
            }
            foreach(BaseEquipment equipment in _equipmentManager.GetTheSelectedEquipments())
            {
                equipment.selfObj.transform.position += t_offset;
            }
        }

        public virtual bool Call_OnCheckIsInTheModelArea(BaseEquipment t_targetEquipment, Vector3 t_CheckPoint)
        {
            return false;
        }

        public virtual bool Call_OnCheckIsInTneModelArea(BaseEquipment t_baseEquipment,BaseEquipment t_targetEquipment)
        {
            return false;
        }

        public virtual void SetTheBindEquipment(BaseEquipment t_baseEquipment)
        {

        }
    }
}
