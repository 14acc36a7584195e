/*
 * Side button with a pop-out label. Child 1 is the background image holding the icon. Child 0 is a
 * text panel that slides right by its own width when the pointer enters the background, and back
 * when it leaves. The slide runs from LateUpdate through the _popAnim delegate, which points to
 * UpdateTheSliderPos while moving and to the empty Update_Null when idle. The icon shows the
 * pressed sprite after OnEnterUI and returns to the normal one on Event_OnSwitchToOther.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace EditorMode.UI.Resource
{
    public class UIItem_SidePopText : UIItem_Base
    {
        private Image _imageBG;

        private Image _image_icon;

        private Sprite _sprite_Icon;

        private Sprite _sprite_IconPress;


        private RectTransform _popObj;

        private TextMeshProUGUI _text;

        private Vector2 _popDefaultPos;

        private Vector2 _popOpenPos;

        /// <summary>
        /// 弹窗目标位置
        /// </summary>
        private Vector2 _popTargetPos;

        /// <summary>
        /// 移动方向增量
        /// </summary>
        private float _popMoveDirDelta;

        /// <summary>
        /// 弹窗动画移动方向
        /// </summary>
        private int _popMoveDir;

        /// <summary>
        /// 弹窗动画UI更新函数
        /// </summary>
        private System.Action _popAnim;


        public override void OnInitializedUI( )
        {
            // 用来锚定子物体的
            _rectTransform = GetComponent<RectTransform>();
            _rectTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0, 30);
            _rectTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, 30);
            _itemDefaultSize = _rectTransform.sizeDelta;

            // 获取图标
            _imageBG = transform.GetChild(1).GetComponent<Image>();

            _image_icon = _imageBG.transform.GetChild(0).GetComponent<Image>();

            _popMoveDir = 1;

            // 获取弹窗
            _popObj = transform.GetChild(0).GetComponent<RectTransform>();
            _text = _popObj.transform.GetChild(0).GetComponent<TextMeshProUGUI>();

            _popDefaultPos = _popObj.anchoredPosition;
            // Each frame moves the panel 5% of its width: a 200-wide panel moves 10 per frame,
            // opens 200 to the right of its start, and takes about 20 frames.
            _popMoveDirDelta = _popObj.sizeDelta.x * 0.05f;

            _popOpenPos = _popDefaultPos + Vector2.right * _popObj.sizeDelta.x;

            // 将事件绑定到图片上
            Singleton<EventManager>.Instance.AddEventTriggerForObj(_imageBG.gameObject, UnityEngine.EventSystems.EventTriggerType.PointerClick, Event_OnClick);

            Singleton<EventManager>.Instance.AddEventTriggerForObj(_imageBG.gameObject, UnityEngine.EventSystems.EventTriggerType.PointerEnter, Event_OnEnterUI);

            Singleton<EventManager>.Instance.AddEventTriggerForObj(_imageBG.gameObject, UnityEngine.EventSystems.EventTriggerType.PointerExit, Event_OnExitUI);

            _popAnim = Update_Null;
        }

        public override void OnEnterUI( )
        {
            base.OnEnterUI();

            _image_icon.sprite = _sprite_IconPress;
        }

        private void LateUpdate( )
        {
            _popAnim();
        }

        public override void ResetBtnIndex( int t_index, Vector2 t_posOffset )
        {
            base.ResetBtnIndex(t_index, t_posOffset);
            float height = 2;
            // Recomputes the same stacked position as the base, with a 2-unit gap; for the 30 by
            // 30 item, index 1 gives (15, −47) plus the offset.
            Vector2 _targetPos = new Vector2((_itemDefaultSize.x * 0.5f), (-0.5f - _btnIndex) * _itemDefaultSize.y - _btnIndex * height);
            _rectTransform.anchoredPosition = _targetPos + t_posOffset;
        }


        /// <summary>
        /// 重置UI
        /// </summary>
        /// <param name="_name"></param>
        public void ResetTheUI( string t_txt, Sprite t_icon, Sprite t_iconPress )
        {
            _text.text = t_txt;
            _image_icon.sprite = t_icon;

            _sprite_Icon = t_icon;
            _sprite_IconPress = t_iconPress;

            // Resetting also snaps the panel closed and stops any slide in progress.
            _popObj.anchoredPosition = _popDefaultPos;

            _popAnim = Update_Null;
        }

        protected override void Event_OnClick( UnityEngine.EventSystems.BaseEventData eventData )
        {
            if( _clickAction == null )
            {
                return;
            }
            _clickAction( _btnIndex );
        }

        protected void Event_OnEnterUI( UnityEngine.EventSystems.BaseEventData eventData )
        {
            // Enter and exit only set the target and direction, so a slide reverses from wherever
            // the panel currently is.
            _popTargetPos = _popOpenPos;
            _popMoveDir = 1;
            _popAnim = UpdateTheSliderPos;
        }

        protected void Event_OnExitUI( UnityEngine.EventSystems.BaseEventData eventData )
        {
            _popTargetPos = _popDefaultPos;
            _popMoveDir = -1;
            _popAnim = UpdateTheSliderPos;
        }

        public override void Event_OnSwitchToOther( )
        {
            _image_icon.sprite = _sprite_Icon;
        }

        /// <summary>
        /// Finishes when less than one step remains; without this check, the fixed step would pass
        /// the target and keep going. UpdateTheSliderPos then snaps to the exact target.
        /// </summary>
        private bool IsCompletePopAnim( )
        {
            // 当目标点与 弹窗的位置差 小于 移动方向Delta值时 为 true
            return Mathf.Abs(_popTargetPos.x - _popObj.anchoredPosition.x) < _popMoveDirDelta;
        }


        private void UpdateTheSliderPos( )
        {
            if( IsCompletePopAnim() )
            {
                _popObj.anchoredPosition = _popTargetPos;
                // Switching back to Update_Null ends the per-frame work until the next enter or
                // exit.
                _popAnim = Update_Null;
                return;
            }

            _popObj.anchoredPosition += _popMoveDir * Vector2.right * _popMoveDirDelta;
        }

        private void Update_Null( )
        {

        }
    }
}
