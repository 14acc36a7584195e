/*
 * Base for popups whose buttons each run a caller-supplied action and then hide the window.
 * Subclasses fill in content through OnOpenWindow. OpenPopWindow calls it, stores the actions and,
 * on first use, wires every Button under buttonGroup to Close with its position index. Button i
 * runs the i-th action from the latest open, and buttons beyond the action count just hide the
 * window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MainInterfaceUI
{
    public abstract class UI_PopWindow : MonoBehaviour
    {
        /// <summary>
        /// Actions from the most recent OpenPopWindow. The button listeners read this list at click
        /// time, not when they were wired.
        /// </summary>
        List<UnityAction> uas;
        List<Button> buttons;
        public GameObject buttonGroup;
        /// <summary>
        /// 是否已初始化
        /// </summary>
        bool isInit;
        public abstract void OnOpenWindow(string title, string information);

        public void Start()
        {
        }

        void InitButton()
        {
            // Buttons are collected and wired only once, so buttons added to buttonGroup
            // afterwards get no listener.
            if (!isInit)
            {
                GetButton();

                if (buttons != null)
                {
                    for (int i = 0; i < buttons.Count; i++)
                    {
                        int save = i;
                        // save copies i, so each button closes with its own index.
                        buttons[i].onClick.AddListener(() => { Close(save); });
                    }
                }
                isInit = true;
            }
        }

        void GetButton()
        {
            var ckis = buttonGroup.GetComponentsInChildren<Button>();
            buttons = ckis == null ? null : new List<Button>(ckis);
        }


        /// <param name="title">标题</param>
        /// <param name="information">信息</param>
        /// <param name="actions">动作</param>
        public void OpenPopWindow(string title, string information, params UnityAction[] actions)
        {
            //开窗
            OnOpenWindow(title, information);
            //获取动作委托（默认索引为0，多个需要自增）
            //委托数量不能大于按钮数量
            uas = actions == null ? null : new List<UnityAction>(actions);
            InitButton();
        }

        void Close(int i)
        {
            // A null entry in the list still closes the window, because Close(UnityAction) skips a
            // null action.
            if (uas != null && uas.Count > i)
            {
                Close(uas[i]);
            }
            else
            {
                Close();
            }
        }

        void Close(UnityAction action = null)
        {
            action?.Invoke();

            OnlyClose();
        }

        public void OnlyClose()
        {
            gameObject.SetActive(false);
        }
    }
}
