/*
 * Shared base for selection tools. At initialize it makes the tool interactable, hides the
 * transform gizmos and takes the model and equipment managers from the game main manager for
 * subclasses.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using EditorMode.Model;

namespace EditorMode.UI.TopTools
{
    public class Selection_UITopTool : BaseUITopTool
    {
        public TransformGizmos _TransformGizmos;

        protected ModelManager _modelManager;

        protected EquipmentManager _equipmentManager;

        public override void OnInitializedUI(TopToolBarControl t)
        {
            base.OnInitializedUI(t);

            _interactable = true;

            _TransformGizmos.gameObject.SetActive(false);

            _modelManager = _toolBarControl._UIManager._GameMainMgr._ModelManager;
            _equipmentManager = _toolBarControl._UIManager._GameMainMgr._EquipmentManager;
        }
    }
}
