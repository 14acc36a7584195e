/*
 * Base for one tool inside a second-level left menu. It keeps a back-reference to the owning
 * BaseSecondLevelTool and remembers the image-text item it was entered with. On exit it tells that
 * item to switch away; the per-frame hooks do nothing until overridden.
 */
using UnityEngine;

namespace EditorMode.UI.LeftTools
{
    /// <summary>
    /// 二级菜单下的一个项目
    /// </summary>
    public class BaseUILeftThreeTool
    {
        /// <summary>
        /// Total height of this tool's buttons, as a negative number; BaseSecondLevelTool reads it
        /// to size its panel and scroll range.
        /// </summary>
        public float _AllBtnsSize;
        protected BaseSecondLevelTool _secondLevelTool;

        protected EditorMode.UI.Resource.UIItem_ImageText _uiItem;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="t"></param>
        public virtual void OnInitializedUI(BaseSecondLevelTool t)
        {
            _secondLevelTool = t;
        }


        /// <summary>
        /// 每次进入前都会调用
        /// </summary>
        public virtual void OnEnterUI(EditorMode.UI.Resource.UIItem_ImageText t_uiItem)
        {
            _uiItem = t_uiItem;

            _uiItem.OnEnterUI();
        }

        /// <summary>
        /// 每帧调用
        /// </summary>
        public virtual void OnUpdateUI()
        {

        }

        /// <summary>
        /// 每帧的最后进行调用
        /// </summary>
        public virtual void OnLateUpdateUI()
        {

        }

        /// <summary>
        /// 每次物理帧调用
        /// </summary>
        public virtual void OnFixedUpdateUI()
        {

        }

        /// <summary>
        /// 每次退出前都会调用
        /// </summary>
        public virtual void OnExitUI()
        {
            _uiItem.Event_OnSwitchToOther();

        }
    }
}
