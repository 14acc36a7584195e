/*
 * Builds and refreshes the right toolbar's property panel from the current selection of equipment
 * and models. With exactly one entity selected, that entity is told to fill the panel and is
 * refreshed every fixed step; otherwise one read-only name row is listed per selected entity. Rows
 * are pooled per row type, reused in list order and stacked downward by a running vertical offset.
 * Selection-count events rebuild the panel while it is active and hide or show the whole toolbar.
 */
using System;
using System.Collections.Generic;
using EditorMode.Model;
using EditorMode.UI.Resource;
using EditorMode.UI.RightTools;
using SyvoZo;
using UnityEngine;
using UnityEngine.UI;

namespace EditorMode.UI
{
    /// <summary>
    /// 右工具栏控制
    /// 1.参数界面
    /// 2.状态界面
    /// 3.数据界面
    /// </summary>
    public class RightToolBarControl : BaseToolBarControl
    {
        #region 成员
        //变形控制器
        public TransformGizmos _TransformGizmos;

        //物品界面的节点
        private Transform _itemsRoot;
        /// <summary>
        /// 普通编辑标题与文本
        /// </summary>
        private List<SimpleTitle_UIEditorItem> _simpleTitleItems;
        /// <summary>
        /// 普通编辑标题与编辑输入
        /// </summary>
        private List<SimpleTitleInput_UIEditorItem> _simpleTitleInputItems;

        /// <summary>
        /// 普通编辑标题与文本显示
        /// </summary>
        private List<SimpleTitleText_UIEditorItem> _simpleTitleTextItems;

        /// <summary>
        /// 普通编辑标题与文本显示
        /// </summary>
        private List<SimpleTitleInputText_UIEditorItem> _simpleTitleInputTextItems;
        //右工具栏的更新事件
        private System.Action ToolsBarUpdateEvent;

        //当前选中的唯一模型
        private BaseModel _model;

        //各个组件相对于界面最上面的距离
        private float _toTopSide;
        #endregion

        public override void OnInitializedUI(UIManager t)
        {
            base.OnInitializedUI(t);
            //获取节点
            _itemsRoot = transform.Find("Property");

            //初始化 List
            _simpleTitleItems = new List<SimpleTitle_UIEditorItem>(2);
            // Four pools, one per row type. Each holds its active rows at the front of the list
            // and its hidden rows after them.
            _simpleTitleInputItems = new List<SimpleTitleInput_UIEditorItem>();
            _simpleTitleTextItems = new List<SimpleTitleText_UIEditorItem>(2);
            _simpleTitleInputTextItems = new List<SimpleTitleInputText_UIEditorItem>(1);
            // Both handlers listen to the same selection-count event. The payload is used as an
            // int count.
            Singleton<EventManager>
                .Instance
                .Register(EventManager.EventEnum.TheSelectedEntityNumIsChanged, Event_SelecedChange);
            // This second handler toggles the whole toolbar object by that count, whether or not
            // the panel is active.
            Singleton<EventManager>
                .Instance
                .Register(EventManager.EventEnum.TheSelectedEntityNumIsChanged, Event_SelecedModelNumChange);
            //更新事件默认为多模型，选中切换之后自动修改
            ToolsBarUpdateEvent = UpdateShowInfosOfTheMulModel;
        }

        /// <summary>
        /// 当工具栏激活时
        /// </summary>
        public override void OnEnterUI()
        {
            base.OnEnterUI();
            // Entering the panel always resets it to the property tab and hides the data
            // interface.
            Toggle t = transform.Find("Title").Find("PropertyToggle").gameObject.GetComponent<Toggle>();
            if (t)
                t.isOn = true;
            transform.Find("DataInterface").gameObject.Hide();
            //重新按当前选中构建属性界面
            int t_count = _UIManager._GameMainMgr._EquipmentManager.GetTheSelectedEquipments().Count
                          + _UIManager._GameMainMgr._ModelManager.GetTheSelectedModels().Count;
            // The count adds selected equipment and selected models together. Exactly 1 picks the
            // single-entity layout; 0 or 2 and more pick the list layout.
            ClearTheAllUIItemsOfRightTools();
            if (t_count == 1)
            {
                SelectedTheSingleModel();
                ToolsBarUpdateEvent = UpdateShowInfosOfTheSingleModel;
            }
            else
            {
                SelectedTheMulModels();
                ToolsBarUpdateEvent = UpdateShowInfosOfTheMulModel;
            }
        }

        public override void OnFixedUpdateUI()
        {
            // base is not called. Each fixed step runs only the delegate chosen by the last
            // rebuild.
            ToolsBarUpdateEvent();
        }

        /// <summary>
        /// 有编辑工具栏时，执行离开界面
        /// </summary>
        public override void OnExitUI()
        {
            // Rows are hidden before base exit, so no row stays visible while the panel is
            // inactive.
            ClearTheAllUIItemsOfRightTools();
            base.OnExitUI();
        }

        #region Event

        /// <summary>
        /// 模型选中通知
        /// </summary>
        /// <param name="t_obj"></param>
        private void Event_SelecedChange(object t_obj)
        {
            // While the panel is inactive, selection changes are ignored. OnEnterUI rebuilds from
            // the live selection instead.
            if (!_isActive)
            {
                return;
            }
            //1.隐藏当前编辑器展示(如果是多模型，不会激活任何编辑器，直接清除)
            ClearTheAllUIItemsOfRightTools();

            // The payload must be a boxed int, or the cast throws.
            if ((int)t_obj == 1)
            {
                //显示单模型
                SelectedTheSingleModel();
                ToolsBarUpdateEvent = UpdateShowInfosOfTheSingleModel;
            }
            else
            {
                //显示多模型
                SelectedTheMulModels();
                ToolsBarUpdateEvent = UpdateShowInfosOfTheMulModel;
            }

        }
        private void Event_SelecedModelNumChange(object t_obj)
        {
            // A count of 0 hides the entire right toolbar. Any other count shows it again if it
            // was hidden.
            if ((int)t_obj == 0)
            {
                gameObject.SetActive(false);
            }
            else
            {
                if (!gameObject.activeSelf)
                {
                    gameObject.SetActive(true);
                }
            }
        }
        /// <summary>
        /// 选取单模型
        /// </summary>
        private void SelectedTheSingleModel()
        {
            // The offset starts at 0, so rows added through AddTheUIItemToRightToolsBar stack from
            // the top of the panel.
            _toTopSide = 0;
            //是否为设备
            if (_UIManager._GameMainMgr._EquipmentManager.GetTheSelectedEquipments().Count > 0)
            {
                // When equipment is selected, the first piece of equipment takes precedence over
                // any selected model.
                _model = _UIManager._GameMainMgr._EquipmentManager.GetTheSelectedEquipments()[0];
            }
            else
            {
                _model = _UIManager._GameMainMgr._ModelManager.GetTheSelectedModels()[0];
            }
            // The chosen entity receives this control, and it is also the one refreshed each fixed
            // step through UpdateShowInfosOfTheSingleModel.
            _model.Call_OnSelectedTheModel(this);
        }

        /// <summary>
        /// Exposes the running vertical offset, so callers can read or shift where the next row is
        /// placed.
        /// </summary>
        public float TheCurrItemsToTopSide
        {
            get { return _toTopSide; }
            set { _toTopSide = value; }
        }
        #endregion

        #region  接口
        /// <summary>
        /// UIItems 类型
        /// </summary>
        public enum _UIEditorItemType
        {
            title = 0,
            titleText = 1,
            titleInput = 2,
            titleInputText = 3
        }
        /// <summary>
        /// Adds one row of the given type below the previous rows and advances _toTopSide. t_values
        /// are forwarded to the row as its text.
        /// </summary>
        public Base_UIEditorItem AddTheUIItemToRightToolsBar(_UIEditorItemType t_itemType,
                                                                Action<string> Event_CallBack,
                                                                params string[] t_values)
        {
            // An enum value outside the four cases leaves this null, and null is returned.
            Base_UIEditorItem t_item = null;

            // Title and title-text rows are display-only. Only the two input types bind
            // Event_CallBack.
            switch (t_itemType)
            {
                case _UIEditorItemType.title:
                    t_item = ResetEditorUIItemOfTheSingleModel<SimpleTitle_UIEditorItem>(_simpleTitleItems, "UI/UIEditorItem/SimpleTitle", ref _toTopSide, t_values);
                    break;
                case _UIEditorItemType.titleText:
                    t_item = ResetEditorUIItemOfTheSingleModel<SimpleTitleText_UIEditorItem>(_simpleTitleTextItems, @"UI/UIEditorItem/SimpleTitleText", ref _toTopSide, t_values);
                    break;
                case _UIEditorItemType.titleInput:
                    t_item = ResetEditorUIItemOfTheSingleModel<SimpleTitleInput_UIEditorItem>(_simpleTitleInputItems, @"UI/UIEditorItem/SimpleTitleInput", ref _toTopSide, t_values);
                    t_item.BindTheUIItemEvent(Event_CallBack);
                    break;
                case _UIEditorItemType.titleInputText:
                    t_item = ResetEditorUIItemOfTheSingleModel<SimpleTitleInputText_UIEditorItem>(_simpleTitleInputTextItems, @"UI/UIEditorItem/SimpleTitleInputText", ref _toTopSide, t_values);
                    t_item.BindTheUIItemEvent(Event_CallBack);
                    break;
            }
            return t_item;
        }
        #endregion

        #region 不同模型下的界面展示

        /// <summary>
        /// 更新单模型时的属性界面
        /// </summary>
        private void UpdateShowInfosOfTheSingleModel()
        {
            _model.Call_UpdateTheSelectedModel();
        }
        /// <summary>
        /// This takes a pooled or new row, writes the values and places it at t_toSide. The row's
        /// returned position becomes the new offset: for example, offset 0 places the first row at
        /// the top and returns where the second row goes.
        /// </summary>
        private Base_UIEditorItem ResetEditorUIItemOfTheSingleModel<T>(List<T> components, string t_prefabPath, ref float t_toTopSide, params string[] t_values) where T : Base_UIEditorItem
        {
            Base_UIEditorItem t_item = GetAndCreateComponent<T>(components, t_prefabPath);
            t_item.SetTheValueOfUIItem(t_values);
            t_toTopSide = t_item.SetPosOfTheUIItem(t_toTopSide);
            return t_item;
        }

        /// <summary>
        /// A local offset is used, so the list layout never changes _toTopSide. One title-text row
        /// is created per selected entity, equipment first and then models.
        /// </summary>
        private void SelectedTheMulModels()
        {
            //统计当前组件浮动
            float t_toSide = 0;
            foreach (var item in _UIManager._GameMainMgr._EquipmentManager.GetTheSelectedEquipments())
            {
                ResetEditorUIItemOfTheSingleModel(_simpleTitleTextItems, "UI/UIEditorItem/SimpleTitleText", ref t_toSide, "设备：", item._ModelData.name);
            }
            foreach (var item in _UIManager._GameMainMgr._ModelManager.GetTheSelectedModels())
            {
                ResetEditorUIItemOfTheSingleModel(_simpleTitleTextItems, "UI/UIEditorItem/SimpleTitleText", ref t_toSide, "设备：", item._ModelData.name);
            }
        }
        /// <summary>
        /// 更新多模型时的属性界面
        /// </summary>
        private void UpdateShowInfosOfTheMulModel()
        {

        }
        #endregion

        #region 组件删除
        /// <summary>
        /// 删除当前激活工具的所有组件
        /// </summary>
        private void ClearTheAllUIItemsOfRightTools()
        {
            // Each pool is hidden separately, so rows of all four types are cleared before a
            // rebuild.
            SetTheItemsListToDisable(_simpleTitleItems);
            SetTheItemsListToDisable(_simpleTitleInputItems);
            SetTheItemsListToDisable(_simpleTitleTextItems);
            SetTheItemsListToDisable(_simpleTitleInputTextItems);
        }
        /// <summary>
        ///  成员释放 - 设置这个成员列表中所有的属性为不可见
        /// </summary>
        /// <param name="components">物体</param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        private void SetTheItemsListToDisable<T>(List<T> components) where T : Base_UIEditorItem
        {
            //遍历
            for (int i = 0; i < components.Count; i++)
            {
                T t = components[i];
                // This stops at the first hidden row. That is correct only because active rows
                // always sit at the front, which GetAndCreateComponent keeps by reusing the
                // earliest hidden row.
                if (t.gameObject.activeSelf)
                {
                    t.gameObject.SetActive(false);
                }
                else
                {
                    break;
                }

            }
        }
        #endregion

        #region 创建与复用
        /// <summary>
        /// 成员创建 - 创建/激活 成员
        /// </summary>
        /// <param name="prefabPath">prefabPath</param>
        /// <param name="components">物体</param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        private T GetAndCreateComponent<T>(List<T> components, string prefabPath) where T : Base_UIEditorItem
        {
            //遍历 循环利用
            for (int i = 0; i < components.Count; i++)
            {
                T t = components[i];
                // The first hidden row in list order is reused, which keeps active rows at the
                // front of the list.
                if (!t.gameObject.activeSelf)
                {
                    t.gameObject.SetActive(true);
                    return t;
                }
            }

            //不存在可用UIItem => 根据路径加载UIItem游戏对象
            T t_gameObject = CreateUIComponent<T>(prefabPath);
            // A new row is appended only when every existing row is active.
            components.Add(t_gameObject);
            return t_gameObject;
        }


        private T CreateUIComponent<T>(string prefabPath) where T : Base_UIEditorItem
        {
            // The row's component is taken from the loaded object, or added when the prefab lacks
            // it.
            GameObject t_prefab = Singleton<ResourcesLoader>.Instance.ResourcesLoadObj<GameObject>(prefabPath);
            T t_ui = t_prefab.GetComponent<T>();
            if (t_ui == null)
            {
                t_ui = t_prefab.AddComponent<T>();
            }

            // Rows are initialized with this control and parented under the "Property" node found
            // at initialization.
            t_ui.OnInitializedUI(this);
            t_prefab.transform.SetParent(_itemsRoot);

            return t_ui;
        }
        #endregion
    }
}
