/*
 * Base for toolbar panels: entering shows the GameObject and exiting hides it, with _isActive
 * following that state. The frame hooks do nothing, and OnClearData is an empty hook for
 * subclasses.
 */
using UnityEngine;

namespace EditorMode.UI
{
    public class BaseToolBarControl : UIBase<UIManager>
    {
        public UIManager _UIManager;
        protected bool _isActive;
        public override void OnInitializedUI(UIManager t) { _UIManager = t; }
        public override void OnEnterUI() {
            _isActive = true;
            this.gameObject.SetActive(_isActive);   
        }


        public override void OnUpdateUI() { }
        public override void OnLateUpdateUI() { }
        public override void OnFixedUpdateUI() { }
        public override void OnExitUI()
        {
            _isActive = false;
            this.gameObject.SetActive(_isActive);
        }
        public virtual void OnClearData() { }
    }
}
