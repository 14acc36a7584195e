/*
 * Base list item for the editor UI. It anchors itself to the parent's left and top edges at 50 by
 * 30, remembers that size, and registers a pointer-click trigger that passes its index to the
 * callback set by ResetBindUIEvent. Subclasses override the layout and the enter and switch hooks.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace EditorMode.UI.Resource
{
    public class UIItem_Base : MonoBehaviour
    {
        protected RectTransform _rectTransform;

        protected Vector2 _itemDefaultSize;

        protected int _btnIndex;

        // 左键单击事件
        protected System.Action<int> _clickAction;

        public virtual void OnInitializedUI( )
        {
            _rectTransform = GetComponent<RectTransform>();
            _rectTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0, 50);
            _rectTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, 30);
            _itemDefaultSize = _rectTransform.sizeDelta;

            Singleton<EventManager>.Instance.AddEventTriggerForObj(gameObject, UnityEngine.EventSystems.EventTriggerType.PointerClick, Event_OnClick);
        }

        public virtual void OnEnterUI( )
        {

        }

        /// <summary>
        /// 重置绑定事件
        /// </summary>
        /// <param name="_action"></param>
        public virtual void ResetBindUIEvent( System.Action<int> t_action )
        {
            _clickAction = t_action;
        }

        /// <summary>
        /// 重置索引
        /// </summary>
        /// <param name="_index"></param>
        public virtual void ResetBtnIndex( int t_index )
        {
            _btnIndex = t_index;
        }

        /// <summary>
        /// 重置索引
        /// </summary>
        /// <param name="_index"></param>
        public virtual void ResetBtnIndex( int t_index, Vector2 t_posOffset )
        {
            _btnIndex = t_index;

            float height = 2;

            // Items stack downward with a 2-unit gap: with the 50 by 30 size, index 2 gives x 25
            // and y (−0.5 − 2) × 30 − 2 × 2 = −79, before the offset is added.
            Vector2 _targetPos = new Vector2( (_itemDefaultSize.x * 0.5f), (-0.5f - _btnIndex) * _itemDefaultSize.y - _btnIndex * height );
            _rectTransform.anchoredPosition = _targetPos + t_posOffset;
        }

        public int Call_GetBtnIndex( )
        {
            return _btnIndex;
        }

        protected virtual void Event_OnClick( UnityEngine.EventSystems.BaseEventData eventData )
        {
            // Without a bound callback, a click is ignored.
            if( _clickAction == null )
            {
                return;
            }
            _clickAction( _btnIndex );
        }

        public virtual void Event_OnSwitchToOther( )
        {

        }
    }
}
