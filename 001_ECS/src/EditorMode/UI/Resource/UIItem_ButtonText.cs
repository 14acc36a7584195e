/*
 * Button list item with a text label in its first child. It adds a listener to its Button's
 * onClick on top of the base click trigger, and can change its text and size; its index layout
 * uses the current rect size.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace EditorMode.UI.Resource
{
    public class UIItem_ButtonText : UIItem_Base
    {
        private RectTransform _rectTransform;

        private TextMeshProUGUI _text;

        private int _btnIndex;

        private System.Action<int> _clickAction;

        public override void OnInitializedUI( )
        {
            base.OnInitializedUI();

            _rectTransform = GetComponent<RectTransform>();

            transform.GetComponent<Button>().onClick.AddListener(Event_OnClick);

            _text = transform.GetChild(0).GetComponent<TextMeshProUGUI>();
        }

        public void ResetText( string t_txt )
        {
            _text.text = t_txt;
        }

        public void ResetRectSize( Vector2 t_size )
        {
            _rectTransform.sizeDelta = t_size;
        }

        public override void ResetBtnIndex( int t_index )
        {
            base.ResetBtnIndex( t_index );
            // With a 200 by 30 rect, index 2 lands at (100, −75).
            _btnIndex = t_index;
            // Each step here is the item height, with no gap between items. This differs from
            // the base layout.
            Vector2 _targetPos = new Vector2( ( _rectTransform.sizeDelta.x * 0.5f ), ( -0.5f - _btnIndex ) * _rectTransform.sizeDelta.y );
            _rectTransform.anchoredPosition = _targetPos;
        }

        private void Event_OnClick( )
        {
            if( _clickAction == null )
            {
                return;
            }
            _clickAction( _btnIndex );
        }

    }
}
