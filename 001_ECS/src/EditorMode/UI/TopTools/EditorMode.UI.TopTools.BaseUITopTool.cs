/*
 * Base toolbar button. Initialisation binds pointer-down to Event_OnClick, which forwards to the
 * toolbar only while the tool is interactable. OnEnterUI and OnExitUI toggle _IsActive and the
 * press or white colour. Call_SetTheToolsInteractable switches between enabled and grey.
 * Subclasses override Call_OnSelectdChanged to decide enablement from the selection count.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EditorMode.UI.TopTools
{
    public class BaseUITopTool : UIBase<TopToolBarControl>
    {
        /// <summary>
        /// Subclasses set this before calling the base OnInitializedUI.
        /// </summary>
        public TopToolType _ToolType;

        public TopToolType[] _RepelToolType; //作为UI的TopToolType排斥容器

        //act类型的UI绑定状态，如果为true则被列为UITopToolBarControl.actState，后续会受到UITopToolBarControl.canState的限制
        public bool _IsActive;
        /// <summary>
        /// A light green, set during initialisation and shown while active.
        /// </summary>
        protected Color _PressColor;
        protected TopToolBarControl _toolBarControl;
        /// <summary>
        /// Fetched from this object, so an Image component is required.
        /// </summary>
        protected Image _image;
        protected bool _interactable; //是否可交互的

        public override void OnInitializedUI(TopToolBarControl t)
        {
            _toolBarControl = t;
            _image = transform.GetComponent<Image>();
            // Fires on pointer down, not on release.
            Singleton<EventManager>.Instance.AddEventTriggerForObj(gameObject, EventTriggerType.PointerDown,
                                                                   Event_OnClick);
            // Every tool starts inactive and non-interactable.
            _IsActive = false;
            _interactable = false;
            _PressColor = new Color(0.5f, 1f, 0.5f, 1f);
        }

        public override void OnEnterUI()
        {
            _IsActive = true;
            _image.color = _PressColor;
        }

        public override void OnUpdateUI()
        {
        }

        public override void OnLateUpdateUI()
        {
        }

        public override void OnFixedUpdateUI()
        {
        }

        public override void OnExitUI()
        {
            _IsActive = false;
            _image.color = Color.white;
        }
        
        protected void Event_OnClick(BaseEventData eventData)
        {
            if (_interactable)
                _toolBarControl.Event_OnToolBtnClick(this);
        }

        /// <summary>
        /// No-op by default, so a tool that does not override it keeps its state when the selection
        /// changes.
        /// </summary>
        public virtual void Call_OnSelectdChanged(int t_ModelsNum)
        {
        }

        /// <summary>
        /// 设置该工具是否可用，工具类可重写
        /// </summary>
        /// <param name="t_state"></param>
        public virtual void Call_SetTheToolsInteractable(bool t_state)
        {
            //打开，恢复上次的开关
            if (t_state)
            {
                // Enabling an active tool leaves its colour and state untouched.
                if (_IsActive)
                {
                    return;
                }

                _image.color = Color.white;
                _interactable = true;
                return;
            }

            // Disabling an active tool first runs OnExitUI, including any subclass exit logic such
            // as hiding a gizmo.
            if (_IsActive)
            {
                OnExitUI();
            }

            _image.color = new Color(0.7f, 0.7f, 0.7f, 1f);
            _interactable = false;
        }
    }
}
