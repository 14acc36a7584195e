/*
 * Base for one row of the right toolbar's editor panel. Each subclass sets _ItemType before
 * calling this initialize, which stores the toolbar and gives every row a height of 30. Rows are
 * stacked by chaining SetPosOfTheUIItem, whose return value is the top of the next row. Entering
 * shows the row and exiting hides it. BindTheUIItemEvent stores the string callback that input
 * rows call on edits.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace EditorMode.UI.RightTools
{
    public class Base_UIEditorItem : UIBase<RightToolBarControl>
    {
        public RightToolBarControl._UIEditorItemType _ItemType;

        protected RightToolBarControl _toolBarControl;

        protected float _selfHight;

        protected Action<string> _event_CallBack;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="t"></param>
        public override void OnInitializedUI(RightToolBarControl t)
        {
            _toolBarControl = t;

            // Every row type shown here keeps this height, so each step in the stack is 30.
            _selfHight = 30.0f;
        }


        /// <summary>
        /// 每次进入前都会调用
        /// </summary>
        public override void OnEnterUI()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// 每帧调用
        /// </summary>
        public override void OnUpdateUI()
        {
        }

        /// <summary>
        /// 每帧的最后进行调用
        /// </summary>
        public override void OnLateUpdateUI()
        {
        }

        /// <summary>
        /// 每次物理帧调用
        /// </summary>
        public override void OnFixedUpdateUI()
        {
        }

        /// <summary>
        /// 每次退出前都会调用
        /// </summary>
        public override void OnExitUI()
        {
            gameObject.SetActive(false);
        }


        /// <summary>
        /// 设置开启后的UI项目位置,并且返回下一个UI项目的位置
        /// </summary>
        /// <param name="t_toTopSide">toTopSide:距离顶部的距离;必须是负数</param>
        public virtual float SetPosOfTheUIItem(float t_toTopSide)
        {
            // The next row's top is this row's top minus the height; a row at -50 returns -80.
            return t_toTopSide - _selfHight;
        }

        /// <summary>
        /// 设置UI的值
        /// </summary>
        /// <param name="t_values"></param>
        public virtual void SetTheValueOfUIItem(params string[] t_values)
        {
        }

        /// <summary>
        /// 设置UI的值
        /// </summary>
        /// <param name="t_values"></param>
        public virtual void SetTheValueOfUIItem(int t_index, params string[] t_values)
        {
        }

        /// <summary>
        /// 绑定UI项目事件
        /// </summary>
        /// <param name="t_callBack"></param>
        public virtual void BindTheUIItemEvent(Action<string> t_callBack)
        {
            // A later bind replaces the earlier callback; only one is kept.
            _event_CallBack = t_callBack;
        }
    }
}
