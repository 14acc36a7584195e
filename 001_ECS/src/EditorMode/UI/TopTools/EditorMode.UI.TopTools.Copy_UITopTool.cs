/*
 * One-shot duplication. It clones each selected model and equipment, places each clone (1,0,1)
 * from its source and replaces the selection entry at that index with it. It then auto-links the
 * new equipment interfaces and broadcasts the selection count. Finally it rebinds the transform
 * gizmo to the mean of the summed positions. It is enabled whenever anything is selected.
 */
using EditorMode.Model;
using UnityEngine;

namespace EditorMode.UI.TopTools
{
    public class Copy_UITopTool : BaseUITopTool
    {
        public TransformGizmos _TransformGizmos;

        protected ModelManager _modelManager;
        protected EquipmentManager _equipmentManager;
        /// <summary>
        /// Fixed world offset, set during initialisation, between each source and its clone.
        /// </summary>
        private Vector3 _cloneOffset;

        public override void OnInitializedUI(TopToolBarControl t)
        {
            _ToolType = TopToolType.Copy;
            _RepelToolType = new TopToolType[] { };
            base.OnInitializedUI(t);
            _modelManager = _toolBarControl._UIManager._GameMainMgr._ModelManager;
            _equipmentManager = _toolBarControl._UIManager._GameMainMgr._EquipmentManager;
            _cloneOffset = new Vector3(1, 0, 1);
            _image.color = Color.gray;
        }

        public override void OnFixedUpdateUI()
        {
            base.OnFixedUpdateUI();
            Vector3 t_sumOfModelsPos = Vector3.zero;
            Transform t_bindTrans = null;


            CloneTheSelectedModels(ref t_sumOfModelsPos, ref t_bindTrans);
            CloneTheSelectedEquipments(ref t_sumOfModelsPos, ref t_bindTrans);
            // Counts are read after the replacements and are both broadcast and used as the
            // divisor for the gizmo's position.
            var t_num = _equipmentManager.GetTheSelectedEquipments().Count + _modelManager.GetTheSelectedModels().Count;
            
            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.TheSelectedEntityNumIsChanged, t_num);
            //tranformgizmos
            _TransformGizmos.Call_ResetBindTrandform(t_sumOfModelsPos/t_num);
            // Exits at once, so the button acts as a single action.
            OnExitUI();
        }

        private void CloneTheSelectedModels(ref Vector3 t_sumOfModelsPos, ref Transform t_bindTrans)
        {
            var t_selectedModels = _modelManager.GetTheSelectedModels();
            if (t_selectedModels.Count == 0)
            {
                return;
            }

            // The loop index is also the slot passed to ReplaceTheSelectedModel, so each clone
            // takes its source's place in the selection.
            for (int i = 0; i < t_selectedModels.Count; i++)
            {
                BaseModel t_newModel = _modelManager.Call_CloneTheModel(t_selectedModels[i]);
                t_newModel.selfObj.transform.position = _cloneOffset +
                                                        t_selectedModels[i].selfObj.transform.position;
                _modelManager.ReplaceTheSelectedModel(t_newModel, i);
            }

            foreach (var t_model in t_selectedModels)
            {
                t_sumOfModelsPos += t_model.selfObj.transform.position;
            }

            t_bindTrans = t_selectedModels[0].selfObj.transform;
        }

        private void CloneTheSelectedEquipments(ref Vector3 t_sumOfModelsPos, ref Transform t_bindTrans)
        {
            var t_selectedEquipments = _equipmentManager.GetTheSelectedEquipments();
            if (t_selectedEquipments.Count == 0)
            {
                return;
            }

            // Records the interface count before cloning, so AutoLinkInterface starts from the
            // first interface index added afterwards. It is passed 0.04f.
            int t_interfaceStartIndex = Singleton<ModelInterfaceManager>.Instance.AllTheInterfaces.Count;
            for (int i = 0; i < t_selectedEquipments.Count; i++)
            {
                BaseEquipment t_newEquipment = _equipmentManager.Call_CloneTheEquipment(t_selectedEquipments[i]);
                t_newEquipment.selfObj.transform.position = _cloneOffset +
                                                            t_selectedEquipments[i].selfObj.transform.position;
                _equipmentManager.ReplaceTheSelectedEquipment(t_newEquipment, i);
            }


            foreach (var t_model in t_selectedEquipments)
            {
                t_sumOfModelsPos += t_model.selfObj.transform.position;
            }

            t_bindTrans = t_selectedEquipments[0].selfObj.transform;
            Singleton<ModelInterfaceManager>.Instance.AutoLinkInterface(t_interfaceStartIndex, 0.04f);
        }


        public override void Call_OnSelectdChanged(int t_ModelsNum)
        {
            // Copying needs at least one selected item.
            Call_SetTheToolsInteractable(t_ModelsNum != 0);
        }
    }
}
