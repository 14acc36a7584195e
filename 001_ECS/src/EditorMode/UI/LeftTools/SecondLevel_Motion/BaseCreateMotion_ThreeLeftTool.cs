/*
 * Manages conveyor motion paths in the editor: creating, selecting, editing, playing, stopping and
 * deleting them, and spawning goods on paths that are playing. Path data in _motionPaths and its
 * list entries in _motionPathUIs are kept index-aligned, so every add, delete or lookup touches
 * both lists at the same index. _currSelectedMotionPathIndex is -1 when no path is selected.
 * Playing a path binds each of its equipment models to it and, unless its first model is "货架",
 * adds the path to the parallel spawn lists _pathBirthEquipment and _timeOfBirthEquipment, which
 * are checked on each fixed tick. Equipment in _activedMotionEquipment is ticked before spawning,
 * and a side editor page shows the selected path's name and spawn speed.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using TMPro;

using EditorMode.UI.Functions;
using EditorMode.UI.LeftTools.SecondLevel_Motion;
using EditorMode.UI.Resource;
using EditorMode.Model;

namespace EditorMode.UI.LeftTools.SecondLevel_Motion {
    /// <summary>
    /// Implements MotionManagerInterface; Call_PlayTheMotionPath passes this object to every
    /// equipment motion it binds.
    /// </summary>
    public class BaseCreateMotion_ThreeLeftTool : BaseUILeftThreeTool, MotionManagerInterface {

        protected MotionPage_SecondLevelTool _motionPageSecondLevel;

        protected DragMoveManager _dragMoveManager;

        protected EquipmentManager _equipmentManager;

        protected GoodsManager _goodsManager;

        /// <summary>
        /// 当前选中的路径名称的Index
        /// </summary>
        protected int _currSelectedMotionPathIndex;
        /// <summary>
        /// Counts every path created or loaded and is passed to each new ConveyingMotionPath;
        /// deleting a path never lowers it.
        /// </summary>
        private int _createdNum;

        /// <summary>
        /// 与UI相对应的运动路径数据【列表长度与UI保持一致】
        /// </summary>
        protected List<ConveyingMotionPath> _motionPaths;
        /// <summary>
        /// 运动轨迹与UI的对应【列表长度与运动路径数据保持一致】
        /// </summary>
        protected List<MotionPathUI> _motionPathUIs;

        /// <summary>
        /// 当前正在使用的设备
        /// </summary>
        protected BaseEquipment _tempEquipment;

        /// <summary>
        /// 当前是否可以编辑路径
        /// </summary>
        protected bool _isCanEditorThePath;

        /// <summary>
        /// 当前正在运动中的设备数据
        /// </summary>
        protected List<BaseEquipmentMotion> _activedMotionEquipment;

        /// <summary>
        /// 当前正在播放流水线运动的路径数据
        /// </summary>
        protected List<ConveyingMotionPath> _pathBirthEquipment;

        /// <summary>
        /// 按顺序，各个设备出生生成货物的时间
        /// </summary>
        protected List<float> _timeOfBirthEquipment;
        private List<int> _interfacesIndex;

        /// <summary>
        /// 放置货物的池子
        /// </summary>
        protected Transform poolRootObj;

        private DragMove_Base _currDragMoveMethod;
        

        /// <summary>
        /// UI修改当前正在选中的MotionPath的数据
        /// </summary>
        protected Transform _EditorPageObj;
        protected TextMeshProUGUI _titleName;
        protected TMP_InputField _inputField;

        /// <summary>
        /// The path whose speed the input field edits; ResetTheMotionPath sets it when editing
        /// starts.
        /// </summary>
        private ConveyingMotionPath _currMotion;


        public virtual void OnInitializedUI(MotionPage_SecondLevelTool t) {
            _motionPageSecondLevel = t;

            base.OnInitializedUI(t);

            

            OnInitializedEdiorPathUI();

            _motionPathUIs = new List<MotionPathUI>(2);

            _activedMotionEquipment = new List<BaseEquipmentMotion>(4);

            _motionPaths = new List<ConveyingMotionPath>(2);
            _createdNum = 0;

            _pathBirthEquipment = new List<ConveyingMotionPath>(2);
            _timeOfBirthEquipment = new List<float>(2);

            // A scene object named PoolRoot must exist at initialization, otherwise reading its
            // transform fails.
            poolRootObj = GameObject.Find("PoolRoot").transform;
        }

        public override void OnEnterUI(UIItem_ImageText t_uiItem) {
            base.OnEnterUI(t_uiItem);

            // Manager references are fetched again from the main manager on every entry.
            _equipmentManager = _secondLevelTool._GameMainManager._EquipmentManager;
            _dragMoveManager = _secondLevelTool._GameMainManager._DragMoveManager;
            _goodsManager = _secondLevelTool._GameMainManager._GoodsManager;

            

            if(!_secondLevelTool._selfTransform.gameObject.activeSelf) {
                _secondLevelTool._selfTransform.gameObject.SetActive(true);
            }

            // Each entry starts with editing off and no path selected.
            _isCanEditorThePath = false;

            _currSelectedMotionPathIndex = -1;

            ResetTheSizeOfContentUI();
        }

        public override void OnFixedUpdateUI() {
            // Iterating from the end keeps the loop valid if the entry being ticked is removed
            // from the list during its tick.
            for(int i = _activedMotionEquipment.Count - 1; i > -1; i--) {
                _activedMotionEquipment[i].OnFixedUpdateTheMotionAnim();
            }

            // Spawning runs after this fixed step's animations.
            PlayingPlayMotion();
        }

        public override void OnExitUI() {
            base.OnExitUI();

            if(_currSelectedMotionPathIndex > -1) {
                _motionPathUIs[_currSelectedMotionPathIndex].OnExitUI();
            }

            _equipmentManager.ResetTheSelectedModels();

            Call_OnEditorTheMotionPath(false);

            _secondLevelTool._GameMainManager._UIManager._TopToolBarControl.Call_SetTheControlActive(true);
        }

        private void PlayingPlayMotion() {
            // Each _pathBirthEquipment entry has its due time at the same index in
            // _timeOfBirthEquipment. After a due entry, the next time is set 60 / _birthSpeed
            // seconds later; e.g. 30 goods per minute gives a 2 s gap, while a speed of 0 gives an
            // infinite time, so that path spawns no more.
            for(int i = _pathBirthEquipment.Count - 1; i > -1; i--) {
                // A due entry spawns only if its start equipment accepts goods, but the timer is
                // rescheduled either way, so a blocked start skips that slot instead of retrying
                // on the next tick.
                if(_timeOfBirthEquipment[i] < Time.time) {
                    if(_pathBirthEquipment[i]._PathModels[0]._EquipmentMotion.Call_IsCanIntoGoods(null, null)) {
                        //起点设备可放入货物时，生成一个货物放入
                        BaseGoods t_goods = _goodsManager.Call_GetTheUselessGoods();
                        // The goods are placed at the entry position the start equipment reports
                        // for this path, and are then handed to that equipment.
                        t_goods.selfObj.transform.position = _pathBirthEquipment[i]._PathModels[0]._EquipmentMotion.Call_GetTheCanIntoGoodsPos(_pathBirthEquipment[i]);
                        t_goods.selfObj.transform.rotation = _pathBirthEquipment[i]._PathModels[0].selfObj.transform.rotation;
                        // Goods take the start model's rotation, and unless the start is "链式机"
                        // they are turned a further 90 degrees about the Y axis.
                        if(!_pathBirthEquipment[i]._PathModels[0].IsTheModel("链式机")) {
                            t_goods.selfObj.transform.Rotate(Vector3.up, 90);
                        }

                        _pathBirthEquipment[i]._PathModels[0]._EquipmentMotion.Call_IntoGoodsToTheEquipment(null, t_goods);
                    }

                    //speed的单位是货物/分钟，这里换算为两次生成之间的秒数
                    _timeOfBirthEquipment[i] = Time.time + 60f / _pathBirthEquipment[i]._birthSpeed;
                }
            }
        }

        /// <summary>
        /// 重置Content控制栏的高度
        /// </summary>
        protected virtual void ResetTheSizeOfContentUI() {
            // Grows by -25 per path; e.g. 3 paths give -75.
            _AllBtnsSize = _motionPaths.Count * -25;
        }

        /// <summary>
        /// 匹配两个设备，用于【自动编辑设备路径功能】
        /// msg：该函数不实际修改DragMove相关数据【只是通过dragMove类的相关函数，借用checkMatch的计算】
        /// </summary>
        /// <param name="t_equipment"></param>
        private bool IsCanMatchByMatchModel(BaseEquipment t_equipment) {
            _currDragMoveMethod = null;
            string t_targetName = null;
            switch(t_equipment._EquipmentData._Name) {
                case "顶升移载机":
                #region ========顶升移载机与链式机互相匹配========
                _currDragMoveMethod = _dragMoveManager._dragMove_Methods[2];
                t_targetName = "链式机";

                break;
                #endregion ========


                case "链式机":
                #region ========链式机与顶升移载机比较匹配========
                _currDragMoveMethod = _dragMoveManager._dragMove_Methods[6];
                t_targetName = "顶升移载机";
                _currDragMoveMethod.SetTheBindEquipment(t_equipment);
                break;
                #endregion ========

                default:
                return false;
            }

            return IsCanMatchByMatchModel(t_targetName, t_equipment);
        }

        /// <summary>
        /// 匹配两个设备，用于【自动编辑设备路径功能】
        /// msg：该函数不实际修改DragMove相关数据【只是通过dragMove类的相关函数，借用checkMatch的计算】
        /// </summary>
        /// <param name="t_matchName"></param>
        /// <param name="t_equipment"></param>
        /// <returns></returns>
        private bool IsCanMatchByMatchModel(string t_matchName, BaseEquipment t_equipment) {
            _dragMoveManager._implictMatchFunc.OnStartDragMove(t_matchName, _currDragMoveMethod);

            return _dragMoveManager._implictMatchFunc.OnUpdateDragMove_UnMatch(t_equipment.selfObj.transform.position);
        }

        public virtual void Call_OnEnterTheTargetItem(int t_targetItemIndex) {
            // Before switching, the old entry is shown unselected and the equipment selection is
            // cleared.
            if(_currSelectedMotionPathIndex > -1) {
                _motionPathUIs[_currSelectedMotionPathIndex].OnExitUI();//1.上一个选中的按钮变为未选中状态；
                _equipmentManager.ResetTheSelectedModels();//2.本地选中的模型列表重置
            }

            _currSelectedMotionPathIndex = t_targetItemIndex;

            // The path's models become the selected equipment; an empty path selects nothing.
            if(_motionPaths[_currSelectedMotionPathIndex]._PathModels.Count > 0) {
                _equipmentManager.AddTheSelectedEquipments(_motionPaths[_currSelectedMotionPathIndex]._PathModels.ToArray());
            }

            _motionPathUIs[_currSelectedMotionPathIndex].OnEnterUI();//4.选中按钮切换成【选中状态】
        }

        /// <summary>
        /// 开始/结束路径编辑的事件，点击该按钮触发
        /// </summary>
        public virtual void Call_OnEditorTheMotionPath(bool t_isCanEditor) {
            // Turning editing on needs a selected path, because _currSelectedMotionPathIndex
            // indexes the list directly; the page then shows that path's name and speed.
            _isCanEditorThePath = t_isCanEditor;

            if(_isCanEditorThePath) {
                ResetTheMotionPath(_motionPaths[_currSelectedMotionPathIndex]);

                if(!_EditorPageObj.gameObject.activeSelf) {
                    _EditorPageObj.gameObject.SetActive(true);
                }
            } else {
                // Turning editing off clears the equipment selection and hides the page, whether
                // or not the page was shown.
                _equipmentManager.ResetTheSelectedModels();
                _EditorPageObj.gameObject.SetActive(false);
            }
        }

        public virtual bool Call_PlayTheMotionPath(int t_targetItemIndex) {
            // A path needs at least two models to play; shorter paths log a warning and return
            // false.
            if(_motionPaths[t_targetItemIndex]._PathModels.Count < 2) {
                SepLog.Log(LogCategory.Warning, "播放失败，路径长度过短！");

                return false;
            }

            _equipmentManager.ResetTheSelectedModels();
            // An open editor page is closed first, through the selected entry if there is one.
            if(_EditorPageObj.gameObject.activeSelf) {
                //强制关闭编辑界面
                Event_OnClickClose();
            }

            ConveyingMotionPath t_path = _motionPaths[t_targetItemIndex];

            // Each model's equipment motion is bound with this path, its position in the path and
            // this manager.
            for(int i = t_path._PathModels.Count - 1; i > -1; i--) {
                t_path._PathModels[i]._EquipmentMotion.BindTheMotionPath(t_path, i, this);
            }

            // Paths that start at "货架" spawn no goods. Other paths join the spawn lists with a due
            // time of 0, so their first goods come on the next fixed tick.
            if(!_motionPaths[t_targetItemIndex]._PathModels[0].IsTheModel("货架")) {
                _pathBirthEquipment.Add(_motionPaths[t_targetItemIndex]);
                _timeOfBirthEquipment.Add(0);
            }

            t_path._IsPlayingAnim = true;

            //播放的时候需要改变图标
            _motionPaths[t_targetItemIndex] = t_path;

            return true;
        }

        public virtual void Call_DeleteTheMotionPath(int t_targetItemIndex) {
            // Data and list entry are removed at the same index to keep both lists aligned, and
            // the entry goes back to the page's pool.
            _motionPaths.RemoveAt(t_targetItemIndex);
            _motionPathUIs[t_targetItemIndex].OnExitUI();
            _motionPageSecondLevel.Call_SetTheMotionUIToUseless(_motionPathUIs[t_targetItemIndex]);
            _motionPathUIs.RemoveAt(t_targetItemIndex);
            // Entries after the removed one move up, so each is repositioned to its new index.
            for(int i = 0; i < _motionPathUIs.Count; i++) {
                _motionPathUIs[i].OnResetTheUIPathPos(i);
            }
            ResetTheSizeOfContentUI();
            _secondLevelTool.ResetTheSecondLevelMenuSize();

            if(_currSelectedMotionPathIndex < t_targetItemIndex) {
                //当前选中的物体在被删除物体index之前，所以不需要修改index
                return;
            } else if(_currSelectedMotionPathIndex == t_targetItemIndex) {
                _equipmentManager.ResetTheSelectedModels();
                _currSelectedMotionPathIndex = -1;
                //当前选中的物体就是该物体，此时应该重置-1
            } else {
                // A selection after the deleted index moves up one; e.g. a selection of 3 becomes
                // 2 when path 1 is deleted.
                _currSelectedMotionPathIndex--;
            }
        }

        public virtual void Call_StopTheMotionPath(int t_targetItemIndex) {
            ConveyingMotionPath t_path = _motionPaths[t_targetItemIndex];

            // Every model's equipment motion is unbound from this path.
            for(int i = 0; i < t_path._PathModels.Count; i++) {
                t_path._PathModels[i]._EquipmentMotion.RemoveTheMotionPath(t_path);
            }

            // Spawn entries are matched by _PathName, so every entry with that name is removed
            // together with its due time.
            if(!_motionPaths[t_targetItemIndex]._PathModels[0].IsTheModel("货架")) {
                for(int i = _pathBirthEquipment.Count - 1; i > -1; i--) {
                    if(_pathBirthEquipment[i]._PathName == _motionPaths[t_targetItemIndex]._PathName) {
                        _pathBirthEquipment.RemoveAt(i);
                        _timeOfBirthEquipment.RemoveAt(i);
                    }
                }
            }

            t_path._IsPlayingAnim = false;

            //暂停的时候需要改变图标
            _motionPaths[t_targetItemIndex] = t_path;

            //没有正在播放的路径时，回收所有货物
            if(_pathBirthEquipment.Count == 0) {
                _goodsManager.Call_SetTheAllGoodsToUselessGoods();
            }
        }

        public void Call_AddEquipmentToActiveList(BaseEquipmentMotion t_motion) {
            _activedMotionEquipment.Add(t_motion);
        }

        public void Call_RemoveEquipmentFromActiveList(BaseEquipmentMotion t_motion) {
            for(int i = _activedMotionEquipment.Count - 1; i > -1; i--) {
                // Entries are compared by equipment instance ID, and only the last matching entry
                // is removed.
                if(_activedMotionEquipment[i].Call_GetTheInstanceIDOfEquipment() == t_motion.Call_GetTheInstanceIDOfEquipment()) {
                    _activedMotionEquipment.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// 添加轨迹方法
        /// </summary>
        /// <param name="t_paths"></param>
        public void Call_AddTheHispitalMotionData(List<ConveyingMotionPath> t_paths) {
            // Loaded paths are appended after existing ones; _currSelectedMotionPathIndex briefly
            // holds each new index for positioning and is reset to -1 afterwards.
            for(int i = 0; i < t_paths.Count; i++) {
                _currSelectedMotionPathIndex = _motionPaths.Count;

                ConveyingMotionPath t_path = t_paths[i];
                MotionPathUI t_pathUI = _motionPageSecondLevel.Call_GetTheUselessMotionUI();
                //先修改名字（确保位置是正确的）
                t_pathUI.OnResetTheUIPathPos(_currSelectedMotionPathIndex);
                t_pathUI.OnResetTheUIPathName(t_path);

                _motionPaths.Add(t_path);
                _motionPathUIs.Add(t_pathUI);

                // _createdNum rises with each loaded path, just as it does with a created one.
                _createdNum++;
            }

            //轨迹布局重置
            ResetTheSizeOfContentUI();

            //选择按钮取消选择
            _currSelectedMotionPathIndex = -1;
        }

        public List<ConveyingMotionPath> Call_GetAllTheMotionPath() {
            // Returns the internal list itself, not a copy, so changes made through it affect this
            // tool's paths.
            return _motionPaths;
        }

        public BaseEquipment Call_GetTheEquipmentByIndex(int t_index) {
            // The manager is fetched here as well, so the lookup works even before OnEnterUI has
            // run.
            _equipmentManager = _secondLevelTool._GameMainManager._EquipmentManager;
            return _equipmentManager._Equipments[t_index];
        }

        public void Call_SetTheGoodsIsUseless(BaseGoods t_goods) {
            _goodsManager.Call_SetTheGoodsToUselessGoods(t_goods);
        }

        public virtual void Event_OnClickCreateNewMotionPath() {
            //创建新轨迹，然后将UI修改为未选中状态
            if(_currSelectedMotionPathIndex > -1) {
                _motionPathUIs[_currSelectedMotionPathIndex].OnExitUI();
            }

            // The new path's index equals the current count and is used to position its entry; the
            // selection is cleared again at the end, so a new path starts unselected.
            _currSelectedMotionPathIndex = _motionPaths.Count;

            // Numbered from _createdNum, which keeps rising across deletions.
            ConveyingMotionPath t_path = new ConveyingMotionPath(_createdNum);

            //1.重置选中模型数据
            _equipmentManager.ResetTheSelectedModels();
            //2.新建一个轨迹UI，加载并设置位置、名称
            MotionPathUI t_pathUI = _motionPageSecondLevel.Call_GetTheUselessMotionUI();
            //先修改名字（确保位置是正确的）
            t_pathUI.OnResetTheUIPathPos(_currSelectedMotionPathIndex);
            t_pathUI.OnResetTheUIPathName(t_path);

            //3.将轨迹记录在列表中
            _motionPaths.Add(t_path);
            _motionPathUIs.Add(t_pathUI);

            _createdNum++;
            //4.修改contentUI高度
            ResetTheSizeOfContentUI();

            //5.重置滑条大小
            _secondLevelTool.ResetTheSecondLevelMenuSize();
            
            //6.还原当前选中状态
            _currSelectedMotionPathIndex = -1;
        }

        /// <summary>
        /// 当选中的模型数量改变时，就会回调该函数（只有在拖动轨迹时才会触发）【当前选中的模型个数改变，三级菜单栏的内容都应该重置】
        /// </summary>
        /// <param name="t_obj"></param>
        public virtual void Event_OnClickSelectedTheMotionEquipment(object t_obj) {

        }



        protected void OnInitializedEdiorPathUI() {
            // The editor page is child 3, two levels above the content area. Its header holds the
            // title text and the close button, and child 3 of the page holds the speed input.
            _EditorPageObj = _secondLevelTool._ContentObj.parent.parent.GetChild(3);
            _titleName = _EditorPageObj.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>();
            _EditorPageObj.GetChild(0).GetChild(1).GetComponent<Button>().onClick.AddListener(Event_OnClickClose);
            _inputField = _EditorPageObj.GetChild(3).GetChild(0).GetChild(0).GetComponent<TMP_InputField>();
            _inputField.onEndEdit.AddListener(Event_ChangeTheInputField);
        }

        protected void ResetTheMotionPath(ConveyingMotionPath t_motion) {
            _currMotion = t_motion;
            _titleName.text = t_motion._PathName;
            // The speed is shown as its integer text.
            _inputField.text = t_motion._birthSpeed.ToString();
        }

        protected void Event_OnClickClose() {
            if(_currSelectedMotionPathIndex > -1) {
                // With a path selected, closing goes through that entry's own edit toggle;
                // otherwise editing is ended directly.
                _motionPathUIs[_currSelectedMotionPathIndex].Event_OnClickEditorTheMotionPath(null);
            } else {
                Call_OnEditorTheMotionPath(false);
            }
        }

        protected void Event_ChangeTheInputField(string t_value) {
            // int.TryParse writes straight into the edited path's speed and stores 0 for text that
            // is not an integer. For example, "12" gives 12 goods per minute, one every 5 s, while
            // "abc" gives 0. ResetTheMotionPath must have set _currMotion first.
            int.TryParse(t_value, out _currMotion._birthSpeed);
        }
    }
}
