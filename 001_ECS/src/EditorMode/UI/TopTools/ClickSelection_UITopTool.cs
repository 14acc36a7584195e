/*
 * Click-selection top tool, with BoxSelection as its repelled tool type. It listens for
 * SwitchSelectedModel and updates the selected models and equipment held by ModelManager and
 * EquipmentManager. While Left Ctrl is held, as tracked in OnUpdateUI, a click toggles an entity
 * in or out of the selection. Otherwise a click makes the clicked entity the only selection. After
 * each change it publishes the combined count through TheSelectedEntityNumIsChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EditorMode.UI.TopTools
{
    public class ClickSelection_UITopTool : Selection_UITopTool
    {
        private bool _isAccumulating;

        public override void OnInitializedUI(TopToolBarControl t)
        {
            _ToolType = TopToolType.ClickSelection;
            // The tool type and repelled types are set before base initialization, so they are in
            // place when it runs.
            _RepelToolType = new TopToolType[1] {
            TopToolType.BoxSelection
        };

            base.OnInitializedUI(t);

            // The handler stays registered and returns early while the tool is inactive.
            Singleton<EventManager>.Instance.Register(EventManager.EventEnum.SwitchSelectedModel, Event_SwitchSelectedModel);
        }

        public override void OnEnterUI()
        {
            base.OnEnterUI();

            _isAccumulating = false;
        }

        public override void OnUpdateUI()
        {
            base.OnUpdateUI();

            // Ctrl state follows key-down and key-up edges seen during OnUpdateUI, and enter and
            // exit reset it. A Ctrl key already held on entering is therefore not counted until it
            // is pressed again.
            if (_isAccumulating)
            {
                if (Input.GetKeyUp(KeyCode.LeftControl))
                {
                    _isAccumulating = false;
                }
            }
            else
            {
                if (Input.GetKeyDown(KeyCode.LeftControl))
                {
                    _isAccumulating = true;
                }
            }
        }

        public override void OnExitUI()
        {
            base.OnExitUI();

            _isAccumulating = false;
        }

        private void Event_SwitchSelectedModel(object obj)
        {
            if (_IsActive == false)
            {
                return;
            }

            BaseModel t_switchModel = (BaseModel)obj;
            #region MyRegion
            List<BaseModel> bs = _modelManager.GetTheSelectedModels();

            List<BaseEquipment> es = _equipmentManager.GetTheSelectedEquipments();

            if (_isAccumulating)
            {
                // Ctrl-click toggles: an entity already selected is removed, otherwise it is
                // added. With two models selected, Ctrl-clicking a third makes three, and
                // Ctrl-clicking one of the two leaves one.
                bool t_isContain = false;

                foreach (BaseModel b in bs)
                {
                    if (_modelManager.IsTheSameModel(b, t_switchModel))
                    {
                        // Stops right after the removal, so the loop does not go on over the list
                        // once it has changed.
                        _modelManager.RemoveSelectedModel(b);

                        t_isContain = true;
                        break;
                    }
                }

                if (t_isContain == false)
                {
                    foreach (BaseEquipment e in es)
                    {
                        // Equipment is matched with the model manager's comparer as well.
                        if (_modelManager.IsTheSameModel(e, t_switchModel))
                        {
                            _equipmentManager.RemoveSelectedEquipment(e);

                            t_isContain = true;
                            break;
                        }
                    }
                }


                if (t_isContain == false)
                {
                    if (t_switchModel._ModelType == ModelType.model)
                    {
                        _modelManager.AddTheSelectedModel(t_switchModel);
                    }
                    else
                    {
                        // Anything whose _ModelType is not model is cast to BaseEquipment, so it
                        // must be one.
                        _equipmentManager.AddTheSelectedEquipment((BaseEquipment)obj);
                    }
                }
            }
            else
            {
                // Plain click: clears the other kind's selection, then leaves only the clicked
                // entity. If several are selected they are cleared before adding, if none are
                // selected the entity is added, and if exactly one is selected it is replaced in
                // slot 0.
                if (t_switchModel._ModelType == ModelType.model)
                {
                    _equipmentManager.ResetTheSelectedModels();

                    if (bs.Count > 1)
                    {
                        _modelManager.ResetTheSelectedModels();
                        _modelManager.AddTheSelectedModel(t_switchModel);
                    }
                    else if (bs.Count == 0)
                    {
                        _modelManager.AddTheSelectedModel(t_switchModel);
                    }
                    else
                    {
                        _modelManager.ReplaceTheSelectedModel(t_switchModel, 0);
                    }
                }
                else
                {
                    _modelManager.ResetTheSelectedModels();

                    if (es.Count > 1)
                    {
                        _equipmentManager.ResetTheSelectedModels();
                        _equipmentManager.AddTheSelectedEquipment((BaseEquipment)obj);
                    }
                    else if (es.Count == 0)
                    {
                        _equipmentManager.AddTheSelectedEquipment((BaseEquipment)obj);
                    }
                    else
                    {
                        _equipmentManager.ReplaceTheSelectedEquipment((BaseEquipment)obj, 0);
                    }
                }
            }
            #endregion

            // The lists are read again after the change, so the published count reflects the new
            // selection.
            bs = _modelManager.GetTheSelectedModels();

            es = _equipmentManager.GetTheSelectedEquipments();

            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.TheSelectedEntityNumIsChanged, bs.Count + es.Count);
        }
    }
}
