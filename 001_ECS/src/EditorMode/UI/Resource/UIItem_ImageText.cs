/*
 * Image-and-text list item that works either as a click item or as a drag source. Its four event
 * triggers forward the item's index or drag progress to whichever callbacks were bound last, and
 * binding one kind clears the other. The label in the first child can sit at the top-left or
 * bottom-left, and the chosen anchor changes the vertical spacing used when items are laid out by
 * index. ResetText also swaps the image to a texture of the same name when Resources has one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

namespace EditorMode.UI.Resource
{
    public class UIItem_ImageText : UIItem_Base
    {
        public enum AnchorsType
        {
            LeftTop,
            LeftBottom
        }

        private RectTransform _rectTransform;

        private Image _image;

        private TextMeshProUGUI _text;

        private Vector2 _itemDefaultSize;

        private int _btnIndex;

        // 左键单击事件
        private System.Action<int> _clickAction;

        // 左键长按下事件
        private System.Action<int> _startDragAction;

        private System.Action _dragingAction;

        private System.Action _endDragAction;

        
        private AnchorsType _currTextAnchorsType;

        public override void OnInitializedUI( )
        {
            // Does not call the base setup; it applies the same 50 by 30 top-left sizing and
            // registers its own click and drag triggers.
            _rectTransform = GetComponent<RectTransform>();
            _rectTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0, 50);
            _rectTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, 30);

            _currTextAnchorsType = AnchorsType.LeftTop;

            _image = transform.GetComponent<Image>();

            // 添加单击事件
            Singleton<EventManager>.Instance.AddEventTriggerForObj(gameObject, UnityEngine.EventSystems.EventTriggerType.PointerClick, Event_OnClick);
            // 添加长按下开始拖拽事件
            Singleton<EventManager>.Instance.AddEventTriggerForObj(gameObject, UnityEngine.EventSystems.EventTriggerType.BeginDrag, Event_OnStartDrag);
            // 添加长按下拖拽事件
            Singleton<EventManager>.Instance.AddEventTriggerForObj(gameObject, UnityEngine.EventSystems.EventTriggerType.Drag, Event_OnDraging);
            // 添加长按下结束拖拽事件
            Singleton<EventManager>.Instance.AddEventTriggerForObj(gameObject, UnityEngine.EventSystems.EventTriggerType.EndDrag, Event_OnEndDrag);

            _text = transform.GetChild(0).GetComponent<TextMeshProUGUI>();
            // The default size is read after the sizing calls, so it starts at 50 by 30 until
            // ResetRectSize changes it.
            _itemDefaultSize = _rectTransform.sizeDelta;
        }

        public override void OnEnterUI( )
        {
            base.OnEnterUI();
            // The enter hook tints the image light blue; Event_OnSwitchToOther sets it back to
            // white.
            _image.color = new Color(0.6f, 0.9f, 1, 1);
        }

        /// <summary>
        /// 重置文本锚向位置
        /// </summary>
        /// <param name="t_type"></param>
        public void ResetTheTextAnchorPos( AnchorsType t_type )
        {
            // Re-applying the current anchor type is skipped, so the first LeftTop request after
            // setup does nothing.
            if( t_type == _currTextAnchorsType )
            {
                return;
            }

            _currTextAnchorsType = t_type;

            switch( _currTextAnchorsType )
            {
                case AnchorsType.LeftTop:
                    _text.rectTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0, _itemDefaultSize.x);
                    _text.rectTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, _itemDefaultSize.y);

                    // Top-left: the label fills the item's default size and is centred on it, for
                    // example at (25, −15) for 50 by 30.
                    _text.rectTransform.anchoredPosition = new Vector2(_itemDefaultSize.x, -_itemDefaultSize.y) * 0.5f;
                    break;

                case AnchorsType.LeftBottom:
                    _text.rectTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0, _itemDefaultSize.x );
                    // Bottom-left: the label keeps the item width but is 30 high along the bottom
                    // edge, and its position is set to (width / 2, −15).
                    _text.rectTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 0, 30);

                    _text.rectTransform.anchoredPosition = new Vector2(_itemDefaultSize.x, -30) * 0.5f;
                    break;
            }
        }


        /// <summary>
        /// 重置绑定事件
        /// </summary>
        /// <param name="_action"></param>
        public void ResetBindClickEvent( System.Action<int> t_action )
        {
            _clickAction = t_action;

            // Click and drag bindings exclude each other: binding a click clears all three drag
            // callbacks, and binding a drag clears the click callback.
            if( _startDragAction != null)
            {
                _startDragAction = null;
                _dragingAction = null;
                _endDragAction = null;
            }
        }

        /// <summary>
        /// 重置绑定事件
        /// </summary>
        /// <param name="_action"></param>
        public void ResetBindDragEvent( System.Action<int> t_startDrag, System.Action t_drag, System.Action t_endDrag )
        {
            _startDragAction = t_startDrag;
            _dragingAction = t_drag;
            _endDragAction = t_endDrag;

            if( _clickAction != null )
            {
                _clickAction = null;
            }
        }

        /// <summary>
        /// 重置文本内容
        /// </summary>
        /// <param name="_name"></param>
        public void ResetText( string t_txt )
        {
            _text.text = t_txt;

            // Resources.Load looks for the label text under UI/Texture. When nothing is found, the
            // current sprite is kept; otherwise a new Sprite covering the whole texture with a
            // centred pivot is made on each call.
            UnityEngine.Object tempObj = Resources.Load("UI/Texture/" + t_txt);
            if( tempObj )
            {
                Texture2D _tempTexture = tempObj as Texture2D;
                Sprite _sprite = Sprite.Create(_tempTexture, new Rect(0, 0, _tempTexture.width, _tempTexture.height), new Vector2(0.5f, 0.5f));
                _image.sprite = _sprite;
            }
        }

        /// <summary>
        /// 重置按钮大小
        /// </summary>
        /// <param name="_size"></param>
        public void ResetRectSize( Vector2 t_size )
        {
            _rectTransform.sizeDelta = t_size;
            // Updating the default size too makes later ResetBtnIndex and anchor changes use the
            // new size.
            _itemDefaultSize = t_size;
        }

        /// <summary>
        /// 重置索引
        /// </summary>
        /// <param name="_index"></param>
        public void ResetBtnIndex( int t_index )
        {
            _btnIndex = t_index;

            float height = 0;
            // The bottom-left label adds 32 units per index: with a 50 by 30 item, index 1 gives y
            // = −1.5 × 30 − 32 = −77. With the top-left label the gap is 0, and y = −45.
            if( _currTextAnchorsType == AnchorsType.LeftBottom )
            {
                height = 32;
            }

            Vector2 _targetPos = new Vector2( ( _itemDefaultSize.x * 0.5f ), ( -0.5f - _btnIndex ) * _itemDefaultSize.y - _btnIndex * height );
            _rectTransform.anchoredPosition = _targetPos;
        }

        /// <summary>
        /// 重置索引
        /// </summary>
        /// <param name="_index"></param>
        public void ResetBtnIndex( int t_index, Vector2 t_posOffset )
        {
            _btnIndex = t_index;

            float height = 0;
            if( _currTextAnchorsType == AnchorsType.LeftBottom )
            {
                height = 32;
            }

            Vector2 _targetPos = new Vector2( ( _itemDefaultSize.x * 0.5f ), ( -0.5f - _btnIndex ) * _itemDefaultSize.y - _btnIndex * height );
            _rectTransform.anchoredPosition = _targetPos + t_posOffset;
        }

        /// <summary>
        /// 获取索引
        /// </summary>
        /// <returns></returns>
        public int Call_GetBtnIndex( )
        {
            return _btnIndex;
        }

        protected void Event_OnClick( BaseEventData eventData )
        {
            if( _clickAction == null )
            {
                return;
            }
            _clickAction( _btnIndex );
        }

        protected void Event_OnStartDrag( BaseEventData eventData )
        {
            if( _startDragAction == null )
            {
                return;
            }

            _startDragAction( _btnIndex );
        }

        protected void Event_OnDraging( BaseEventData eventData )
        {
            if( _dragingAction == null )
            {
                return;
            }

            // Drag updates are dropped while the pointer is over an EventSystem object, so the
            // drag callback runs only while the pointer is off them.
            if( EventSystem.current.IsPointerOverGameObject() == true )
            {
                return;
            }

            _dragingAction();
        }

        protected void Event_OnEndDrag( BaseEventData eventData )
        {
            if( _endDragAction == null )
            {
                return;
            }
            _endDragAction();
        }

        public void Event_OnSwitchToOther( )
        {
            // Only click-bound items reset their tint; a drag-bound item keeps its colour.
            if( _clickAction == null )
            {
                return;
            }

            _image.color = Color.white;
        }
    }
}
