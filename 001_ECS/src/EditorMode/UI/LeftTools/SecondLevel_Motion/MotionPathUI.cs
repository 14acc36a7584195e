/*
 * Drives one row of the motion path list and relays its clicks to the owning path tool by row
 * index. The row keeps three flags, selected, playing and editing, and tints its background and
 * buttons to match them. OnEnterUI and OnExitUI set and clear the selected flag, and leaving a row
 * also ends its editing. Starting an edit stops playback first, and deleting first ends editing
 * and playback, so the tool hears those stops before the delete.
 */
using EditorMode.UI.Resource;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EditorMode.UI.LeftTools.SecondLevel_Motion
{
    public class MotionPathUI : MonoBehaviour
    {
        /// <summary>
        /// Path data shown by this row. It is set by OnResetTheUIPathName, which must run before a
        /// name edit writes to it.
        /// </summary>
        private ConveyingMotionPath _motionPath;
        /// <summary>
        /// Row position in the list, set by OnResetTheUIPathPos and passed to every tool call.
        /// </summary>
        private int _itemIndex;

        private Image _image_Item;
        private TMP_InputField _inputField_Name;
        private Image _image_EditorName;
        private Image _image_PlayMotion;
        private Image _image_EditorPath;

        private Button _btn_DeletePath;

        private bool _isSelected;
        private bool _isPlayMotion;
        private bool _isEditorPath;
        private BaseCreateMotion_ThreeLeftTool _conveyingMotion;

        public void OnInitializedTheUI(BaseCreateMotion_ThreeLeftTool t_conveyingMotion)
        {
            _conveyingMotion = t_conveyingMotion;

            // 获得自身组件
            _image_Item = this.transform.GetComponent<Image>();
            // Children are looked up by position, so the row must keep the name field and the
            // play, edit and delete controls as children 0 to 3.
            _inputField_Name = this.transform.GetChild(0).GetComponent<TMP_InputField>();
            _image_PlayMotion = this.transform.GetChild(1).GetComponent<Image>();
            _image_EditorPath = this.transform.GetChild(2).GetComponent<Image>();
            _btn_DeletePath = this.transform.GetChild(3).GetComponent<Button>();

            // 重置数据
            _isSelected = _isPlayMotion = _isEditorPath = false;

            // 绑定操作
            Singleton<EventManager>.Instance.AddEventTriggerForObj(
                gameObject,
                EventTriggerType.PointerDown,
                Event_OnClickSelectedItem
            );
            _inputField_Name.onValueChanged.AddListener(Event_OnClickEditorName);
            Singleton<EventManager>.Instance.AddEventTriggerForObj(
                _image_EditorPath.gameObject,
                EventTriggerType.PointerDown,
                Event_OnClickEditorTheMotionPath
            );
            Singleton<EventManager>.Instance.AddEventTriggerForObj(
                _image_PlayMotion.gameObject,
                EventTriggerType.PointerDown,
                Event_OnClickPlayTheMotionPath
            );
            _btn_DeletePath.onClick.AddListener(() => Event_OnClickDeleteTheMotionPath());
        }

        // 当鼠标悬浮在当前Item上
        public void OnEnterUI()
        {
            _image_Item.color = new Color(0.8f, 0.95f, 0.8f, 1f);
            _isSelected = true;
        }

        // 通知当前Item更新路径名
        public void OnResetTheUIPathName(ConveyingMotionPath t_pathData)
        {
            _motionPath = t_pathData;
            _inputField_Name.text = t_pathData._PathName;
            // Play state is copied from the path data, so a row rebound to a playing path shows as
            // playing.
            if (t_pathData._IsPlayingAnim)
            {
                _image_PlayMotion.color = new Color(0.5f, 0.8f, 0.5f, 1f);
                _isPlayMotion = true;
            }
            else
            {
                _image_PlayMotion.color = Color.white;
                _isPlayMotion = false;
            }
        }

        // 通知当前Item更新位置
        public void OnResetTheUIPathPos(int t_index)
        {
            _itemIndex = t_index;
            // Rows stack downward with a 2-unit gap: y = (-0.5 - index) * height - index * 2. With
            // height 40, row 2 sits at -2.5 * 40 - 4 = -104; x is half the row width.
            float tempIntervalWith = 2;
            Vector2 temPos = new Vector2(
                _image_Item.rectTransform.rect.width * 0.5f,
                (-0.5f - t_index) * _image_Item.rectTransform.rect.height - t_index * tempIntervalWith
            );
            _image_Item.rectTransform.anchoredPosition = temPos;
        }

        // 当鼠标移出当前Item
        public void OnExitUI()
        {
            // Does nothing for a row that is not selected, so a repeated exit does not notify the
            // tool twice.
            if (_isSelected == false) return;

            _isSelected = false;
            _image_Item.color = Color.white;
            if (_isEditorPath) // 如果正在编辑此路径
            {
                _isEditorPath = false;
                _image_EditorPath.color = Color.white;
                // Leaving the row switches editing off and tells the tool, so editing stops when
                // the row is left.
                _conveyingMotion.Call_OnEditorTheMotionPath(false);
            }
        }

        // 当选中当前Item时 --- 用于切换正在编辑的路径
        private void Event_OnClickSelectedItem(BaseEventData t_data)
        {
            // Clicking a row that is already selected does nothing; otherwise the tool switches to
            // this index.
            if (_isSelected) return;
            _conveyingMotion.Call_OnEnterTheTargetItem(_itemIndex);
        }

        // 进入编辑路径名模式
        private void Event_OnClickEditorName(string t_name)
        {
            // Runs on every change of the input field and writes the text straight into the path
            // data.
            _motionPath._PathName = t_name;
        }

        // 点击播放当前路径
        private void Event_OnClickPlayTheMotionPath(BaseEventData t_data)
        {
            if (_isPlayMotion)
            {
                _image_PlayMotion.color = Color.white;
                _isPlayMotion = false;
                _conveyingMotion.Call_StopTheMotionPath(_itemIndex);
            }
            else
            {
                // The playing tint and flag are set only when the tool reports that playback
                // started.
                if (_conveyingMotion.Call_PlayTheMotionPath(_itemIndex))
                {
                    _image_PlayMotion.color = new Color(0.5f, 0.8f, 0.5f, 1f);
                    _isPlayMotion = true;
                }
            }
        }

        // 点击开启/关闭路径编辑模式
        public void Event_OnClickEditorTheMotionPath(BaseEventData t_data)
        {
            if (_isEditorPath)
            {
                _image_EditorPath.color = Color.white;
                _isEditorPath = false;
                _conveyingMotion.Call_OnEditorTheMotionPath(_isEditorPath);
            }
            else
            {
                // Playback is stopped before editing starts, and the row is selected through the
                // tool first when it is not.
                if (_isPlayMotion) Event_OnClickPlayTheMotionPath(null);
                if (_isSelected == false)
                {
                    _conveyingMotion.Call_OnEnterTheTargetItem(_itemIndex);
                }

                _isEditorPath = true;
                _conveyingMotion.Call_OnEditorTheMotionPath(_isEditorPath);
                _image_EditorPath.color = new Color(0.5f, 0.8f, 0.5f, 1f);
            }
        }

        // 点击删除当前路径
        private void Event_OnClickDeleteTheMotionPath()
        {
            // Editing and playback are turned off first, so the tool receives those calls before
            // it deletes the path at this index.
            if (_isEditorPath) Event_OnClickEditorTheMotionPath(null);
            if (_isPlayMotion) Event_OnClickPlayTheMotionPath(null);
            _conveyingMotion.Call_DeleteTheMotionPath(_itemIndex);
        }
    }
}
