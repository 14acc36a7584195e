/*
 * One-shot deletion. It removes every selected model and equipment through their managers, clears
 * both selection lists and hides the transform gizmo. On exit it broadcasts a selection count of
 * 0.
 */
using EditorMode.Model;
using UnityEngine;

namespace EditorMode.UI.TopTools
{
    public class Delete_UITopTool : BaseUITopTool
    {
        public TransformGizmos _TransformGizmos;

        protected ModelManager _modelManager;
        protected EquipmentManager _equipmentManager;

        public override void OnInitializedUI(TopToolBarControl t)
        {
            _ToolType = TopToolType.Delete;
            _RepelToolType = new TopToolType[] { };
            base.OnInitializedUI(t);
            _modelManager = _toolBarControl._UIManager._GameMainMgr._ModelManager;
            _equipmentManager = _toolBarControl._UIManager._GameMainMgr._EquipmentManager;
            _image.color = Color.gray;
        }

        public override void OnFixedUpdateUI()
        {
            base.OnFixedUpdateUI();
            DeleteTheSelectedModels();
            OnExitUI();
        }

        /// <summary>
        /// The count-zero broadcast also fires when an active tool is disabled, because the base
        /// calls OnExitUI in that case.
        /// </summary>
        public override void OnExitUI()
        {
            base.OnExitUI();
            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.TheSelectedEntityNumIsChanged, 0);
        }

        private void DeleteTheSelectedModels()
        {
            var t_selectedEntityContainer = _modelManager.GetTheSelectedModels();

            if (t_selectedEntityContainer.Count != 0)
            {
                foreach (var t_model in t_selectedEntityContainer)
                {
                    _modelManager.Call_RemoveModel(t_model);
                }
                // Clearing comes after the loop, so the list is not changed while it is being
                // enumerated here.
                t_selectedEntityContainer.Clear();
            }

            var t_selectedEquipmentContainer = _equipmentManager.GetTheSelectedEquipments();
            if (t_selectedEquipmentContainer.Count != 0)
            {
                foreach (var t_equipment in t_selectedEquipmentContainer)
                {
                    _equipmentManager.Call_RemoveEquipment(t_equipment);
                }
                t_selectedEquipmentContainer.Clear();
            }
            
            // With nothing left selected, the gizmo is hidden.
            _TransformGizmos.gameObject.SetActive( false );
        }

        public override void Call_OnSelectdChanged(int t_ModelsNum)
        {
            Call_SetTheToolsInteractable(t_ModelsNum != 0);
        }
    }
}
