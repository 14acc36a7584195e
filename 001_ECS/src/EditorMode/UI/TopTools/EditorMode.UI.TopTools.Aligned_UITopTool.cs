/*
 * Base for one-shot alignment buttons. In one fixed update it moves all selected equipment and
 * models so each matches the first item's boundary value, then exits. Subclasses choose the
 * boundary through GetTheBoundaryPos and the movement axis through GetTheAlignetDir. The reference
 * is the first equipment if any is selected, otherwise the first model. Afterwards the transform
 * gizmo is rebound to the mean position of everything involved.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EditorMode.UI.TopTools
{
    public class Aligned_UITopTool : BaseUITopTool
    {
        public TransformGizmos _TransformGizmos;

        protected GameMainMgr _gameMainMgr;
        /// <summary>
        /// The reference boundary value, taken from the first selected item.
        /// </summary>
        protected float _boundaryPosOfModel;
        protected Vector3 _boundaryPos;

        public override void OnInitializedUI(TopToolBarControl t)
        {
            // An empty list, so this tool excludes no other tools.
            _RepelToolType = new TopToolType[] { };
            base.OnInitializedUI(t);
            _gameMainMgr = _toolBarControl._UIManager._GameMainMgr;
            // Starts grey, the disabled look, until selection changes call
            // Call_SetTheToolsInteractable.
            _image.color = Color.gray;
        }

        /// <summary>
        /// Acts as a push button: the alignment runs once, then OnExitUI deactivates the tool.
        /// </summary>
        public override void OnFixedUpdateUI()
        {
            base.OnFixedUpdateUI();
            OnApplyAligned();
            OnExitUI();
        }

        public override void Call_OnSelectdChanged(int t_ModelsNum)
        {
            // Alignment needs at least two selected items.
            Call_SetTheToolsInteractable(t_ModelsNum > 1);
        }

        protected virtual void OnApplyAligned()
        {
            List<BaseEquipment> t_equipments = _gameMainMgr._EquipmentManager.GetTheSelectedEquipments();
            List<BaseModel> t_moldes = _gameMainMgr._ModelManager.GetTheSelectedModels();
            Transform t_firstTransform;
            if (t_equipments.Count > 0)
            {
                _boundaryPosOfModel = GetTheBoundaryPos(t_equipments[0]);
                t_firstTransform = t_equipments[0].selfObj.transform;
            }
            else if (t_moldes.Count > 0)
            {
                _boundaryPosOfModel = GetTheBoundaryPos(t_moldes[0]);
                t_firstTransform = t_moldes[0].selfObj.transform;
            }
            else
            {
                // With nothing selected, no item is moved and the gizmo is left unchanged.
                return;
            }
            
            Vector3 t_sumOfModelsPos = t_firstTransform.position;
            // Starts at 1 because the equipment at index 0 is the reference. Each moved equipment
            // is unbound from its interfaces first.
            for (var i = 1; i < t_equipments.Count; i++)
            {
                Singleton<ModelInterfaceManager>.Instance.UnBindModelInterface(t_equipments[i]);
                // The shift is the reference boundary minus this item's boundary, along the
                // alignment axis. Example: a reference left edge at x = 2 and an item's edge at x
                // = 5 moves the item by -3 along x.
                t_equipments[i].selfObj.transform.position +=
                    (_boundaryPosOfModel - GetTheBoundaryPos(t_equipments[i])) * GetTheAlignetDir();
                t_sumOfModelsPos += t_equipments[i].selfObj.transform.position;
            }
      
            // Models are all aligned unless the first of them is the reference.
            for (var i = t_equipments.Count > 0 ? 0 : 1; i < t_moldes.Count; i++)
            {
                t_moldes[i].selfObj.transform.position += (_boundaryPosOfModel - GetTheBoundaryPos(t_moldes[i])) * GetTheAlignetDir();
                t_sumOfModelsPos += t_moldes[i].selfObj.transform.position;
            }
            
            // The sum includes the reference, so the divisor is the full count, which is at least
            // 1 here.
            _TransformGizmos.Call_ResetBindTrandform(t_sumOfModelsPos / (t_moldes.Count + t_equipments.Count));
        }

        protected virtual float GetTheBoundaryPos(BaseModel t_model)
        {
            return t_model.selfObj.transform.position.x;
        }

        protected virtual Vector3 GetTheAlignetDir()
        {
            return Vector3.forward;
        }
    }
}
