/*
 * Keeps the scene's motion paths as a list of MotionPathInfo records and lets callers create,
 * select, edit, play, stop and delete them by name. One path at a time can be held in
 * _selectedMotion. Selecting it moves its entities onto the Outline layer and places pooled,
 * numbered markers above its path points. While a path is being edited, clickEntity_Action is
 * switched between a first-click handler and the 输送线 or AGV add-point handlers, and
 * Call_ClickTheEntity sends each click to whichever handler is current. Candidate next entities
 * are collected into the _tempEntityIDs buckets and shown on the Warn layer, using the interface
 * links that AdsorptionSystem holds. Playing a path hands its record to AnimatorSystem, and
 * stopping a path removes it from AnimatorSystem again.
 */
using LitJson;
using SyvoZo;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace ECS
{
    /// <summary>
    /// 仿真运动系统：主要处理运动路径的增删改查，
    /// </summary>
    public class MotionSimulationSystem : BaseSystem, IController
    {
        /// <summary>
        /// 路径类型
        /// </summary>
        public enum E_PathType: int
        {
            /// <summary>
            /// 输送线 has value 0 and AGV has value 1. Every play method requires at least two route
            /// entities for 输送线 paths and at least three for AGV paths before it passes a path to
            /// the animator.
            /// </summary>
            输送线,
            AGV,
        }

        /// <summary>
        /// Serializable record for one path. Its reactive fields let UI code observe name, size,
        /// list and state changes. _PathPointIDs holds the clicked entities in click order.
        /// _PathEntityIDs holds the route's entities, including devices between clicked points that
        /// the 输送线 handler adds from a candidate chain. _Playing is true only after AnimatorSystem
        /// has accepted the path.
        /// </summary>
        [Serializable]
        public class MotionPathInfo
        {
            /// <summary>
            /// 路径类型
            /// </summary>
            public E_PathType _PathType;
            /// <summary>
            /// 路径名字
            /// </summary>
            public StringReactiveProperty _PathName = new StringReactiveProperty("");
            /// <summary>
            /// 货物
            /// </summary>
            public string _GoodsName = "木托盘";
            /// <summary>
            /// 货物尺寸
            /// </summary>
            public Vector3IntReactiveProperty _GoodsSize = new Vector3IntReactiveProperty(new Vector3Int(100, 15, 120));
            /// <summary>
            /// 货物的结束隐藏
            /// </summary>
            public bool _IsHideInEnd = true;
            /// <summary>
            /// 载具加载频率
            /// </summary>
            public int _LoadingHZ = 10;
            /// <summary>
            /// 路径点
            /// </summary>
            public ListUintReactiveProperty _PathPointIDs = new ListUintReactiveProperty();
            /// <summary>
            /// 路线中的设备
            /// </summary>
            public ListUintReactiveProperty _PathEntityIDs = new ListUintReactiveProperty();
            /// <summary>
            /// 并被选中
            /// </summary>
            public BoolReactiveProperty _Selected = new BoolReactiveProperty();
            /// <summary>
            /// 正在被编辑
            /// </summary>
            public BoolReactiveProperty _Editor = new BoolReactiveProperty();
            /// <summary>
            /// 是否已经播放
            /// </summary>
            public BoolReactiveProperty _Playing = new BoolReactiveProperty();
            /// <summary>
            /// 是否已经完全结束
            /// </summary>
            public BoolReactiveProperty _IsExitTotally = new BoolReactiveProperty(false);
        }

        /// <summary>
        /// 保存当前场景内的所有路径信息
        /// 如果有额外的需要保存的信息可以直接添加到原json文件中，
        /// 防止出现问题可以添加一些安全判断
        /// </summary>
        public List<MotionPathInfo> _MotionInfos = null;
        /// <summary>
        /// 被选中的路径
        /// </summary>
        MotionPathInfo _selectedMotion = null;

        //管理
        AdsorptionSystem _adsorptionSystem = null;
        InteractionsSystem _interactionsSystem = null;


        //编辑用临时数据
        int _modelLayer = 0;
        /// <summary>
        /// Layer indices are looked up by name in OnInitialized. Entities move between the Model,
        /// Outline and Warn layers to show three states: normal, part of the selected route, and
        /// clickable candidate. Raycaster masks are built from these same indices with 1 &lt;&lt;
        /// layer.
        /// </summary>
        int _selectedLayer = 0;
        int _waitSelectedLayer = 0;
        /// <summary>
        /// Holds the raycaster mask saved when editing begins, and it is restored on exit. Zero
        /// means nothing is saved. For that reason EditorTheMotionPath captures the mask only while
        /// this is zero, and ExitTheEditorStateOfMotionPath resets it to zero after restoring.
        /// </summary>
        int _raycasterTempLayer = 0;
        /// <summary>
        /// 点击设备时的处理方法
        /// </summary>
        private Action<TransformComponent> clickEntity_Action = null;
        /// <summary>
        /// 被选中设备的关联设备
        /// </summary>
        private List<uint>[] _tempEntityIDs;
        /// <summary>
        /// 路径点的缓存标记对象
        /// </summary>
        List<Transform> _pathPointObj = null;
        /// <summary>
        /// 进入编辑前的路径点个数
        /// 如果小于1，新路径，那么直接取消；
        /// </summary>
        int _tempID_BeforeEditingThePath = 0;

        /// <summary>
        /// 是否播放了全部路径
        /// </summary>
        public bool IsPlayAllThePath { get; private set; } = false;

        #region 初始化/清理
        /// <summary>
        /// 初始化
        /// </summary>
        public override void OnInitialized()
        {
            // The layer lookups, the buckets and the two system references set up here are used
            // without null checks by almost every other method. This method must therefore run
            // before any path is created or clicked.
            base.OnInitialized();
            this._MotionInfos = new List<MotionPathInfo>(20);
            _modelLayer = LayerMask.NameToLayer("Model");
            _selectedLayer = LayerMask.NameToLayer("Outline");
            _waitSelectedLayer = LayerMask.NameToLayer("Warn");
            // Twenty reusable candidate buckets, with each bucket holding one chain of devices
            // that leads away from the current end point. The fixed length caps how many branches
            // can be offered at once. The buckets are cleared and refilled in place, never
            // reallocated.
            this._tempEntityIDs = new List<uint>[20];
            for (int i = 0; i < this._tempEntityIDs.Length; i++)
            {
                this._tempEntityIDs[i] = new List<uint>(50);
            }
            this._pathPointObj = new List<Transform>(20);
            // Both systems are fetched once and kept. Later lookups of entities, transform
            // components and adsorption links all go through these two references.
            this._adsorptionSystem = Singleton<Coordinator>.Instance.GetSystem<AdsorptionSystem>();
            this._interactionsSystem = Singleton<Coordinator>.Instance.GetSystem<InteractionsSystem>();
            IsPlayAllThePath = false;
        }
        /// <summary>
        /// 重载，当开启新路线时清理数据
        /// </summary>
        public override void ClearData()
        {
            // Stops every playing path and clears the selected path's highlights before the list
            // is emptied. Without this step, AnimatorSystem could still hold records that are no
            // longer in _MotionInfos.
            base.ClearData();
            ExitTheMotionSimulationSystem();
            this._MotionInfos.Clear();
        }
        /// <summary>
        /// 关闭提示中，正在播放的路径信息
        /// </summary>
        public void CloseTheMotionPathIsHavePlay()
        {
            // Only the first playing path found in list order is stopped. If several paths are
            // playing, the others keep running.
            var temp = this._MotionInfos.FirstOrDefault(info => info._Playing.Value);
            if (temp != null)
            {
                StopPlayTheMotionPath(temp._PathName.Value);
            }
        }
        /// <summary>
        /// 检查路径当中是否有正在编辑的路线
        /// </summary>
        /// <returns></returns>
        public bool CheckTheMotionPathHaveEditor() 
        {
            // True as soon as any path has its _Editor flag set. HavePathEditor performs the same
            // test with > 0.
            return _MotionInfos.Count(info => info._Editor.Value) != 0;
        }
        /// <summary>
        /// 检查路径当中是否有正在播放的路线
        /// </summary>
        /// <returns></returns>
        public bool CheckTheMotionPathHavePlay()
        {
            return _MotionInfos.Count(info => info._Playing.Value) != 0;
        }
        /// <summary>
        /// 检查当前系统中是否有冲突的路径名索引
        /// </summary>
        /// <returns></returns>
        public bool IsExistsOfTheMotionPathName(string t_pathName)
        {
            // The comparison is exact and case-sensitive through string.Equals. The first match
            // returns true, and an empty list returns false. A path whose name is null would throw
            // here.
            foreach (var temp in _MotionInfos)
            {
                if (temp._PathName.Value.Equals(t_pathName))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 创建一个运动路径对象，并设置为当前状态
        /// </summary>
        public MotionPathInfo CreateTheNewMotion(E_PathType t_pathType, string t_motionName)
        {
            // Raises the global change flag before anything else, so the change is recorded even
            // though the name is not checked for duplicates here. IsExistsOfTheMotionPathName is
            // the separate check for an existing name.
            GlobalData.isChanged = true;
            // When a path is already selected, its highlights and markers are cleared and every
            // playing path is removed from the animator before the new path takes over the
            // selection. When nothing is selected, paths that are playing are left running.
            if (this._selectedMotion != null)
            {
                this.ClearTheSelectedEffect();
                AnimatorSystem animatorSys = Coordinator.Instance.GetSystem<AnimatorSystem>();
                foreach (var temp in this._MotionInfos)
                {
                    if (temp._Playing.Value)
                    {
                        animatorSys.Call_RemoveTheMotionPathFromAnimator(temp);
                        temp._Playing.Value = false;
                    }
                }
                this._selectedMotion._Selected.Value = false;
            }
            // Fresh reactive lists with preset capacities (15 points, 50 entities) replace the
            // initializer defaults. The remaining fields keep their declared defaults: goods name,
            // a 100×15×120 size, hide at end, and a loading rate of 10.
            this._selectedMotion = new MotionPathInfo()
            {
                _PathType = t_pathType,
                _PathName = new StringReactiveProperty(t_motionName),
                _PathPointIDs = new ListUintReactiveProperty(new List<uint>(15)),
                _PathEntityIDs = new ListUintReactiveProperty(new List<uint>(50))
            };
            this._MotionInfos.Add(this._selectedMotion);
            this._selectedMotion._Selected.Value = true;
            // Sends the new path's name to the panel title through the UI architecture, the same
            // event the selection methods send.
            UIArch.Interface.SendEvent(new UI.UIEvents.UpdateModelIFPanelTitleStr()
            {
                Title = this._selectedMotion._PathName.Value
            });

            return this._selectedMotion;
        }
        /// <summary>
        /// 选择了目标路径
        /// </summary>
        /// <param name="t_pathName"></param>
        public void SelectedTheTargetMotionPath(string t_pathName)
        {
            if (this._selectedMotion != null)
            {
                // Selecting the path that is already selected only re-raises its flag and title.
                // Its markers and layers are left as they are.
                if (t_pathName == this._selectedMotion._PathName.Value)
                {
                    this._selectedMotion._Selected.Value = true;
                    UIArch.Interface.SendEvent(new UI.UIEvents.UpdateModelIFPanelTitleStr()
                    {
                        Title = this._selectedMotion._PathName.Value
                    });
                    return;
                }
                // The previous path's entities, candidates and markers are reset before another
                // path is looked up. This order matters because ClearTheSelectedEffect reads
                // _selectedMotion.
                this.ClearTheSelectedEffect();
                this._selectedMotion._Selected.Value = false;
            }

            // Searches from the end of the list, so when names are duplicated the most recently
            // added match is chosen. If no name matches, _selectedMotion keeps the previous path,
            // and the block below marks that path selected again and resends its title.
            for (int i = this._MotionInfos.Count - 1; i > -1; i--)
            {
                if (this._MotionInfos[i]._PathName.Value.Equals(t_pathName))
                {
                    this._selectedMotion = this._MotionInfos[i];
                    // Resizes and repositions the markers to match the path's point count before
                    // its entities are moved onto the Outline layer.
                    this.ResetThePathPointModelParm(this._MotionInfos[i]);
                    this.SetTheAllEntityOfSelected(this._selectedMotion, this._selectedLayer);
                    break;
                }
            }
            if (this._selectedMotion != null)
            {
                this._selectedMotion._Selected.Value = true;
                UIArch.Interface.SendEvent(new UI.UIEvents.UpdateModelIFPanelTitleStr()
                {
                    Title = this._selectedMotion._PathName.Value
                });
            }
        }
        /// <summary>
        /// 反选当前的路径
        /// </summary>
        public void UnSelectedTheTargetMotionPath()
        {
            // Highlights must be cleared while _selectedMotion is still set, because
            // ClearTheSelectedEffect returns early when it is null. An empty title is then sent
            // and the selection is dropped.
            this.ClearTheSelectedEffect();
            if (this._selectedMotion != null)
            {
                this._selectedMotion._Selected.Value = false;
                UIArch.Interface.SendEvent(new UI.UIEvents.UpdateModelIFPanelTitleStr()
                {
                    Title = string.Empty
                });
                this._selectedMotion = null;
            }
        }
        /// <summary>
        /// 编辑目标路径
        /// </summary>
        public void EditorTheMotionPath(string t_pathName)
        {
            GlobalData.isChanged = true;
            // Editing a path that is not the current selection selects it first, so the markers
            // and Outline layers are in place before the click handlers run.
            if (this._selectedMotion == null || t_pathName != this._selectedMotion._PathName.Value)
            {//选择路径
                this.SelectedTheTargetMotionPath(t_pathName);
            }

            // Stores the point count at entry so that a cancelled edit can trim the path back to
            // it. A value of zero marks a new path, and cancelling such a path removes all of its
            // points.
            this._tempID_BeforeEditingThePath = _selectedMotion._PathPointIDs.Count;

            // Keeps the raycaster mask that was active before editing so that
            // ExitTheEditorStateOfMotionPath can restore it. Repeated calls do not overwrite the
            // saved mask.
            if (this._raycasterTempLayer == 0)
            {
                this._raycasterTempLayer = Singleton<StatesManager>.Instance.SortRaycaster.GetTheLastRayCheckLayer();
            }
            Singleton<StatesManager>.Instance.Call_EnterTheTargetState(StatesManager.E_StateType.State_ClickSelected);

            if (this._selectedMotion != null)
            {
                // For an empty path, the raycaster sees only the Model layer and the click handler
                // waits for a start entity. A path with points instead resumes from its existing
                // route.
                if (this._selectedMotion._PathPointIDs.Count == 0)
                {
                    Singleton<StatesManager>.Instance.SortRaycaster.ResetTheLastRayCheckLayer(1 << this._modelLayer);
                    Singleton<StatesManager>.Instance.SortRaycaster.OnDisable();
                    Singleton<StatesManager>.Instance.SortRaycaster.SetRaycasterType(false);
                    this.clickEntity_Action = Event_FirstClick;
                }
                else
                {
                    // To resume a 输送线 path, candidates are computed from the adsorption links of
                    // its last clicked point. If that entity has no adsorption record, the method
                    // returns after entering the click state but without setting a handler, so
                    // clicks are ignored.
                    if (this._selectedMotion._PathType == E_PathType.输送线)
                    {
                        Entity tempEntity = GetTheEntity(this._selectedMotion._PathPointIDs[this._selectedMotion._PathPointIDs.Count - 1]);
                        AdsorptionSystem.AdsorptionInfo adsInfo = null;
                        if (!this._adsorptionSystem.entitys.TryGetValue(tempEntity.ID, out adsInfo))
                        {
                            return;
                        }

                        // The mask combines Warn and Outline, so only offered candidates and
                        // entities already on the route can be hit by the raycaster.
                        Singleton<StatesManager>.Instance.SortRaycaster.ResetTheLastRayCheckLayer(1 << this._waitSelectedLayer | 1 << _selectedLayer);
                        this.clickEntity_Action = this.Event_AddThePathPoint_MouseClick;
                        TransformComponent tempTransC = null;
                        this._interactionsSystem.Entities.TryGetValue(tempEntity.ID, out tempTransC);
                        this.SetTheCanBeLinkEntityToWaitingLayer(adsInfo, tempTransC);
                    }
                    else
                    {
                        // To resume an AGV path, candidates are computed around the first route
                        // entity, _PathEntityIDs[0], rather than around the last point.
                        Singleton<StatesManager>.Instance.SortRaycaster.ResetTheLastRayCheckLayer(1 << this._waitSelectedLayer | 1 << _selectedLayer);
                        this.clickEntity_Action = this.Event_AddTheAGVPathPoint_MouseClick;
                        TransformComponent tempTransC = null;
                        this._interactionsSystem.Entities.TryGetValue(this._selectedMotion._PathEntityIDs[0], out tempTransC);
                        this.SetTheCanBeLinkAGVStopsToWaitingLayer(tempTransC);
                    }
                }
            }
        }
        /// <summary>
        /// 检查是否处于路径编辑状态
        /// </summary>
        /// <returns></returns>
        public bool HavePathEditor()
        {
            return this._MotionInfos.Count(path => path._Editor.Value) > 0;
        }
        /// <summary>
        /// 退出路径编辑状态
        /// </summary>
        public void ExitTheEditorStateOfMotionPath(bool t_IsSaved = true)
        {
            // All running states are left and the simulate-motion state is entered before the
            // raycaster is disabled. Saved and cancelled edits both pass through these steps.
            Singleton<StatesManager>.Instance.Call_ExitTheAllRunningState();
            Singleton<StatesManager>.Instance.Call_EnterTheTargetState(StatesManager.E_StateType.State_SimulateMotion);
            Singleton<StatesManager>.Instance.SortRaycaster.OnDisable();
            // When the edit is saved, the route is kept and only the candidate highlights return
            // to the Model layer.
            if (t_IsSaved)
            {
                ClearTheWaitingEntity(this._modelLayer);
            }
            else
            {
                // A cancelled edit of a new path (entry count 0), or of a path that now has fewer
                // points than it had at entry, clears the route's layers and both ID lists
                // entirely.
                if (this._tempID_BeforeEditingThePath == 0 || this._tempID_BeforeEditingThePath > this._selectedMotion._PathPointIDs.Count)
                {
                    this.ClearTheSelectedEffect();
                    this._selectedMotion._PathEntityIDs.Clear();
                    this._selectedMotion._PathPointIDs.Clear();
                }
                else
                {
                    // Otherwise the route is rolled back to the last point that existed before
                    // editing. For example, a path entered with 3 points and extended to 5 loses
                    // points 4 and 3. Its entity list is then cut back to that third point's
                    // entity.
                    uint enityTemp = this._selectedMotion._PathPointIDs[this._tempID_BeforeEditingThePath - 1];

                    // Points and markers are removed together from the end. This relies on
                    // _pathPointObj[i] being the marker for _PathPointIDs[i].
                    for (int i = this._selectedMotion._PathPointIDs.Count - 1; i >= this._tempID_BeforeEditingThePath; i--)
                    {
                        this._selectedMotion._PathPointIDs.RemoveAt(i);
                        Singleton<PoolsManager>.Instance.PushObj(this._pathPointObj[i]);
                        this._pathPointObj.RemoveAt(i);
                    }
                    // Walks backwards through the entity list, dropping entries until it reaches
                    // the last occurrence of the kept point's ID. That entry and everything before
                    // it remain.
                    for (int i = this._selectedMotion._PathEntityIDs.Count - 1; i >= 0; i--)
                    {
                        if (this._selectedMotion._PathEntityIDs[i] == enityTemp)
                        {
                            break;
                        }
                        this._selectedMotion._PathEntityIDs.RemoveAt(i);
                    }
                }
            }
            // Puts back the raycaster mask saved by EditorTheMotionPath, re-enables its raycaster
            // type, and marks the slot as empty again.
            if (this._raycasterTempLayer != 0)
            {
                Singleton<StatesManager>.Instance.SortRaycaster.ResetTheLastRayCheckLayer(this._raycasterTempLayer);
                Singleton<StatesManager>.Instance.SortRaycaster.SetRaycasterType(true);
                this._raycasterTempLayer = 0;
            }
            // With no handler set, Call_ClickTheEntity ignores clicks until editing starts again.
            this.clickEntity_Action = null;
        }
        /// <summary>
        /// 删除目标路径
        /// </summary>
        /// <param name="t_pathName"></param>
        /// <returns></returns>
        public bool DeleteTheMotionPath(string t_pathName)
        {
            // Returns true when a path with the given name was found and removed. Only one match
            // is removed, searching from the end. Deleting the selected path also clears its
            // highlights and drops the selection, while deleting any other path leaves the
            // selection alone.
            GlobalData.isChanged = true;
            if (this._selectedMotion == null)
            {
                for (int i = this._MotionInfos.Count - 1; i > -1; i--)
                {
                    if (this._MotionInfos[i]._PathName.Value.Equals(t_pathName))
                    {
                        // Both ID lists are emptied before the record is removed from the list, so
                        // any other holder of the record sees empty lists.
                        this._MotionInfos[i]._PathEntityIDs.Clear();
                        this._MotionInfos[i]._PathPointIDs.Clear();
                        this._MotionInfos.RemoveAt(i);
                        return true;
                    }
                }
            }
            else
            {
                if (t_pathName == this._selectedMotion._PathName.Value)
                {
                    this._selectedMotion._Selected.Value = false;
                    this.ClearTheSelectedEffect();
                    this._selectedMotion._PathEntityIDs.Clear();
                    this._selectedMotion._PathPointIDs.Clear();
                    this._MotionInfos.Remove(this._selectedMotion);
                    this._selectedMotion = null;
                    return true;
                }
                for (int i = this._MotionInfos.Count - 1; i > -1; i--)
                {
                    if (this._MotionInfos[i]._PathName.Value.Equals(t_pathName))
                    {
                        this._MotionInfos[i]._PathEntityIDs.Clear();
                        this._MotionInfos[i]._PathPointIDs.Clear();
                        this._MotionInfos.RemoveAt(i);
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 播放目标路径,播放所有路径
        /// </summary>
        public void PlayAllTheMotionPath()
        {
            // Walks the list from the end. Paths that are already playing are skipped, and paths
            // below the minimum entity count are skipped without a tip. A failed animator add
            // leaves _Playing false and shows tip 20011, but the loop still continues with the
            // remaining paths.
            AnimatorSystem animatorSys = Coordinator.Instance.GetSystem<AnimatorSystem>();
            for (int i = this._MotionInfos.Count - 1; i > -1; i--)
            {
                MotionPathInfo tempInfo = this._MotionInfos[i];

                if (!tempInfo._Playing.Value)
                {
                    //输送线路径至少需要两个设备
                    if (tempInfo._PathType == E_PathType.输送线 && tempInfo._PathEntityIDs.Count < 2)
                    {
                        continue;
                    }
                    //AGV路径至少需要三个设备
                    if (tempInfo._PathType == E_PathType.AGV && tempInfo._PathEntityIDs.Count < 3)
                    {
                        continue;
                    }
                    bool t_resule = animatorSys.Call_AddTheMotionPathToAnimator(tempInfo);
                    tempInfo._Playing.Value = t_resule;
                    if (!t_resule)
                    {
                        this.SendMsgTipCom(20011, ShowStyleEnum.Info_Console);
                    }
                }
            }

            // The flag is set even when no path could start. While it is true, Call_ClickTheEntity
            // ignores clicks until StopPlayAllTheMotionPath clears it.
            this.IsPlayAllThePath = true;
            // The selected path's entities return to the Model layer, and then the selection is
            // dropped along with its markers.
            if (this._selectedMotion != null)
            {
                this.SetTheAllEntityOfSelected(this._selectedMotion, this._modelLayer);
                this.UnSelectedTheTargetMotionPath();
            }

        }
        /// <summary>
        /// Only paths with at least one entity are touched. Each of these gets _IsExitTotally set
        /// to true, and the playing ones have _Playing set to false before they are removed from
        /// the animator. The IsPlayAllThePath flag is cleared last.
        /// </summary>
        public void StopPlayAllTheMotionPath()
        {
            AnimatorSystem animatorSys = Coordinator.Instance.GetSystem<AnimatorSystem>();
            for (int i = this._MotionInfos.Count - 1; i > -1; i--)
            {
                if (this._MotionInfos[i]._PathEntityIDs.Count != 0)
                {
                    this._MotionInfos[i]._IsExitTotally.Value = true;
                    if (this._MotionInfos[i]._Playing.Value)
                    {
                        this._MotionInfos[i]._Playing.Value = false;
                        animatorSys.Call_RemoveTheMotionPathFromAnimator(this._MotionInfos[i]);
                    }
                }
            }
            this.IsPlayAllThePath = false;
        }
        /// <summary>
        /// 播放目标路径
        /// </summary>
        /// <param name="t_pathName"></param>
        /// <returns></returns>
        public bool PlayTheMotionPath(string t_pathName)
        {
            // Checks the selected path first, then searches the list from the end. Too few
            // entities gives tip 20012, a rejected animator add gives tip 20011, and a name with
            // no match returns false with no tip. Any exception is logged, shown as tip 20013, and
            // rethrown.
            bool t_resule = false;
            try
            {
                AnimatorSystem animatorSys = Coordinator.Instance.GetSystem<AnimatorSystem>();

                if (this._selectedMotion != null)
                {
                    // The shortcut for the selected path returns the animator result directly,
                    // without searching the list.
                    if (this._selectedMotion._PathName.Value.Equals(t_pathName))
                    {
                        if (this._selectedMotion._PathType == E_PathType.输送线 && this._selectedMotion._PathEntityIDs.Count < 2)
                        {
                            this.SendMsgTipCom(20012, ShowStyleEnum.Info_Console);
                            return false;
                        }
                        if (this._selectedMotion._PathType == E_PathType.AGV && this._selectedMotion._PathEntityIDs.Count < 3)
                        {
                            this.SendMsgTipCom(20012, ShowStyleEnum.Info_Console);
                            return false;
                        }

                        t_resule = animatorSys.Call_AddTheMotionPathToAnimator(this._selectedMotion);
                        this._selectedMotion._Playing.Value = t_resule;
                        if (!t_resule)
                        {
                            this.SendMsgTipCom(20011, ShowStyleEnum.Info_Console);
                        }
                        return t_resule;
                    }
                    // If the name is not the selected path, the first match from the end is
                    // validated and played. The selection is left unchanged.
                    for (int i = this._MotionInfos.Count - 1; i > -1; i--)
                    {
                        var tempInfo = this._MotionInfos[i];
                        if (tempInfo._PathName.Value.Equals(t_pathName))
                        {
                            if (tempInfo._PathType == E_PathType.输送线 && tempInfo._PathEntityIDs.Count < 2)
                            {
                                this.SendMsgTipCom(20012, ShowStyleEnum.Info_Console);
                                return false;
                            }
                            if (tempInfo._PathType == E_PathType.AGV && tempInfo._PathEntityIDs.Count < 3)
                            {
                                this.SendMsgTipCom(20012, ShowStyleEnum.Info_Console);
                                return false;
                            }
                            t_resule = animatorSys.Call_AddTheMotionPathToAnimator(tempInfo);
                            tempInfo._Playing.Value = t_resule;
                            // Breaking here means only one path with the name is played, even when
                            // names are duplicated.
                            if (t_resule)
                            {
                                break;
                            }
                            else
                            {
                                this.SendMsgTipCom(20011, ShowStyleEnum.Info_Console);
                                return false;
                            }
                        }
                    }
                }
                else
                {
                    for (int i = this._MotionInfos.Count - 1; i > -1; i--)
                    {
                        var tempInfo = this._MotionInfos[i];
                        if (tempInfo._PathName.Value.Equals(t_pathName))
                        {
                            if (tempInfo._PathType == E_PathType.输送线 && tempInfo._PathEntityIDs.Count < 2)
                            {
                                this.SendMsgTipCom(20012, ShowStyleEnum.Info_Console);
                                return false;
                            }
                            if (tempInfo._PathType == E_PathType.AGV && tempInfo._PathEntityIDs.Count < 3)
                            {
                                this.SendMsgTipCom(20012, ShowStyleEnum.Info_Console);
                                return false;
                            }
                            t_resule = animatorSys.Call_AddTheMotionPathToAnimator(this._MotionInfos[i]);
                            this._MotionInfos[i]._Playing.Value = t_resule;
                            if (t_resule)
                            {
                                break;
                            }
                            else
                            {
                                this.SendMsgTipCom(20011, ShowStyleEnum.Info_Console);
                                return false;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Logs the exception, shows the tip, and rethrows it, so callers still see the
                // exception after the tip has been shown.
                SepLog.Log(LogCategory.Error, string.Format("播放路径失败:{0}", e));
                this.SendMsgTipCom(20013, ShowStyleEnum.Info_Console);
                throw;
            }
            return t_resule;
        }

        /// <summary>
        /// 停止播放目标路径
        /// </summary>
        /// <param name="t_pathName"></param>
        public void StopPlayTheMotionPath(string t_pathName)
        {
            // Uses the same lookup as DeleteTheMotionPath: the selected path first, then the first
            // name match from the end. A name with no match returns without any effect.
            AnimatorSystem animatorSys = Coordinator.Instance.GetSystem<AnimatorSystem>();
            if (this._selectedMotion == null)
            {
                for (int i = this._MotionInfos.Count - 1; i > -1; i--)
                {
                    if (this._MotionInfos[i]._PathName.Value.Equals(t_pathName))
                    {
                        animatorSys.Call_RemoveTheMotionPathFromAnimator(this._MotionInfos[i]);
                        this._MotionInfos[i]._Playing.Value = false;
                        return;
                    }
                }
            }
            else
            {
                if (this._selectedMotion._PathName.Value == t_pathName)
                {
                    animatorSys.Call_RemoveTheMotionPathFromAnimator(this._selectedMotion);
                    this._selectedMotion._Playing.Value = false;
                    return;
                }
                for (int i = this._MotionInfos.Count - 1; i > -1; i--)
                {
                    if (this._MotionInfos[i]._PathName.Value.Equals(t_pathName))
                    {
                        animatorSys.Call_RemoveTheMotionPathFromAnimator(this._MotionInfos[i]);
                        this._MotionInfos[i]._Playing.Value = false;
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// 读取货物的默认尺寸
        /// </summary>
        /// <param name="t_goodsName"></param>
        /// <returns></returns>
        public Vector3Int GetTheGoodsDefaultSize(string t_goodsName)
        {
            // Doubles single quotes so the name can sit inside the single-quoted filter string.
            // For example, A'B becomes A''B, which gives the filter NAME = 'A''B'. A null name
            // becomes an empty name.
            string t_safeName = (t_goodsName ?? string.Empty).Replace("'", "''");
            var modelRows = Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.Models).Select("NAME = '" + t_safeName + "'");
            if (modelRows == null || modelRows.Length == 0)
            {
                this.SendMsgTipCom(20014, ShowStyleEnum.Info_Console);
                return Vector3Int.one;
            }
            // Only the first matching model row is used. Its ID column is then looked up as the
            // key of the TransformComponent table.
            string tableID = modelRows[0]["ID"].ToString();
            var transformRow = Singleton<CsvReader>.Instance.ReadCsvFile(CsvReader.TableType.TransformComponent).Rows.Find(tableID);
            if (transformRow == null)
            {
                this.SendMsgTipCom(20014, ShowStyleEnum.Info_Console);
                return Vector3Int.one;
            }

            // A missing model row or transform row shows tip 20014 and returns (1,1,1). A size
            // field that fails to parse becomes 0, because int.TryParse writes 0 when it fails.
            Vector3Int t_size = Vector3Int.one;
            int t_int = 0;
            int.TryParse(transformRow["SizeX"].ToString(), out t_int);
            t_size.x = t_int;
            int.TryParse(transformRow["SizeY"].ToString(), out t_int);
            t_size.y = t_int;
            int.TryParse(transformRow["SizeZ"].ToString(), out t_int);
            t_size.z = t_int;

            return t_size;
        }

        /// <summary>
        /// 外部调用方法
        /// </summary>
        /// <param name="t_transformC"></param>
        public void Call_ClickTheEntity(TransformComponent t_transformC)
        {
            // Clicks are ignored while all paths are playing, or when no edit handler is set. Only
            // a dispatched click raises the change flag.
            if (this.IsPlayAllThePath)
                return;
            if (this.clickEntity_Action == null)
            {
                return;
            }
            GlobalData.isChanged = true;
            this.clickEntity_Action(t_transformC);
        }
        /// <summary>
        /// 退出运动仿真系统
        /// </summary>
        public void ExitTheMotionSimulationSystem()
        {
            // Clears the selected path's highlights and markers, removes every playing path from
            // the animator, and drops the selection. The path list and IsPlayAllThePath are left
            // as they are.
            ClearTheSelectedEffect();

            AnimatorSystem animatorSys = Coordinator.Instance.GetSystem<AnimatorSystem>();
            foreach (var temp in this._MotionInfos)
            {
                if (temp._Playing.Value)
                {
                    animatorSys.Call_RemoveTheMotionPathFromAnimator(temp);
                    temp._Playing.Value = false;
                }
            }
            this._selectedMotion = null;
        }
        /// <summary>
        /// 判断设备是否添加到了路径队列中
        /// </summary>
        /// <param name="t_entityID"></param>
        /// <returns></returns>
        public bool Call_WhetherTheEntityIsInTheMotionPath(uint t_entityID)
        {
            // A linear scan over every path's entity list. It returns true on the first path that
            // contains the ID.
            for (int i = this._MotionInfos.Count - 1; i >= 0; i--)
            {
                if (this._MotionInfos[i]._PathEntityIDs.Contains(t_entityID))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 当设备收到改变时，设备在路径队列中移除
        /// </summary>
        /// <param name="t_entityID"></param>
        public void Call_TheEntityIsChange(uint t_entityID)
        {
            // Removes every path that contains the entity as a whole record, not just the entity's
            // ID. Iterating from the end keeps the remaining indices valid while items are
            // removed.
            for (int i = this._MotionInfos.Count - 1; i >= 0; i--)
            {
                if (this._MotionInfos[i]._PathEntityIDs.Contains(t_entityID))
                {
                    this._MotionInfos.RemoveAt(i);
                    continue;
                }
            }
        }

        /// <summary>
        /// Supplies the UI architecture for IController, the same interface object the title events
        /// are sent through.
        /// </summary>
        public IArchitecture GetArchitecture()
        {
            return UIArch.Interface;
        }
        #endregion

        #region 过程方法
        /// <summary>
        /// Handles the click that sets a path's start point. On success, the entity becomes both
        /// the first point and the first route entity, gets a marker, moves to the Outline layer,
        /// and the handler switches to the add-point handler for the path's type with candidates
        /// highlighted. Exceptions are logged with tip 20020 and rethrown.
        /// </summary>
        private void Event_FirstClick(TransformComponent t_transformC)
        {
            AdsorptionSystem.AdsorptionInfo t_clickAdsInfo = null;
            try
            {
                if (this._selectedMotion._PathType == E_PathType.AGV)//AGV
                {
                    // An AGV start must pass CanLinkTheAgvCar. When the entity has an adsorption
                    // record with interfaces, at least one of the scanned interfaces must also be
                    // free.
                    if (this.CanLinkTheAgvCar(t_transformC.Owner))
                    {
                        //剩余接口信息
                        this._adsorptionSystem.entitys.TryGetValue(t_transformC.Owner.ID, out t_clickAdsInfo);
                        if (t_clickAdsInfo != null && t_clickAdsInfo._AdsorptionComponent.InterfaceNum != 0)
                        {
                            int t_index = 0;

                            if (t_clickAdsInfo._AdsorptionComponent.InterfaceType == (int)WasteNetFormat.AdsorptionSystem.InterfaceTypeEnum.Single_Line)
                            {
                                // For Single_Line devices, the scan starts at the middle. For
                                // example, InterfaceNum 5 starts at 3 and checks 3 and 4, while
                                // InterfaceNum 4 starts at 2 and checks 2 and 3. Other types scan
                                // from 0.
                                t_index = (t_clickAdsInfo._AdsorptionComponent.InterfaceNum + 1) / 2;
                            }

                            for (; t_index < t_clickAdsInfo._AdsorptionComponent.InterfaceNum; t_index++)
                            {
                                // A link slot holding GlobalData.MaxEntity counts as free, so the
                                // scan stops at the first unused interface.
                                if (t_clickAdsInfo._InterfaceLinkedID[t_index] == GlobalData.MaxEntity)
                                {
                                    break;
                                }
                            }
                            // If the loop ran to the end without finding a free slot, every
                            // scanned interface is taken, so tip 20015 is shown and no point is
                            // added.
                            if (t_index == t_clickAdsInfo._AdsorptionComponent.InterfaceNum)
                            {
                                this.SendMsgTipCom(20015, ShowStyleEnum.Info_Console);
                                return;
                            }
                        }
                    }
                    else
                    {
                        // An entity that CanLinkTheAgvCar rejects cannot start an AGV path, so tip
                        // 20016 is shown.
                        this.SendMsgTipCom(20016, ShowStyleEnum.Info_Console);
                        return;
                    }
                    // The marker's label comes from the marker list count, so the first marker of
                    // an empty path reads 0.
                    Transform tempObj = this.CreateThePathPointModel(this._selectedMotion._PathPointIDs.Count).transform;
                    this.SetThePathPointModelPos(tempObj, t_transformC);
                    //创建的路径点
                    this._selectedMotion._PathPointIDs.Add(t_transformC.Owner.ID);
                    this._selectedMotion._PathEntityIDs.Add(t_transformC.Owner.ID);
                    Entity currentEntity = t_transformC.Owner;
                    this.SetModelObjLayerMask(currentEntity.ModelTrans.gameObject, this._selectedLayer);
                    Singleton<StatesManager>.Instance.SortRaycaster.ResetTheLastRayCheckLayer(1 << this._waitSelectedLayer | 1 << _selectedLayer);
                    this.clickEntity_Action = this.Event_AddTheAGVPathPoint_MouseClick;
                    this.SetTheCanBeLinkAGVStopsToWaitingLayer(t_transformC);
                }
                else//输送线
                {
                    // A 输送线 start needs an adsorption record, because candidates are derived from
                    // its interface links. Without one, tip 20017 is shown.
                    if (!this._adsorptionSystem.entitys.TryGetValue(t_transformC.Owner.ID, out t_clickAdsInfo))
                    {
                        this.SendMsgTipCom(20017, ShowStyleEnum.Info_Console);
                        return;
                    }
                    //处理货架原地
                    if (this.IsTheShelves(t_clickAdsInfo._AdsorptionComponent.Owner))
                    {
                        // A shelf start is recorded in the same way as any other device here. The
                        // shelf-specific rule applies when candidates are computed: a shelf that
                        // is the sole point offers only its directly linked devices.
                        Entity currentEntity = t_transformC.Owner;
                        Transform tempObj = this.CreateThePathPointModel(this._selectedMotion._PathPointIDs.Count).transform;
                        this.SetThePathPointModelPos(tempObj, t_transformC);
                        //创建的路径点
                        this._selectedMotion._PathPointIDs.Add(t_transformC.Owner.ID);
                        //货架一定会参与路径流动的主体
                        this._selectedMotion._PathEntityIDs.Add(t_transformC.Owner.ID);
                        this.SetModelObjLayerMask(currentEntity.ModelTrans.gameObject, this._selectedLayer);
                    }
                    else
                    {
                        Transform tempObj = this.CreateThePathPointModel(this._selectedMotion._PathPointIDs.Count).transform;
                        this.SetThePathPointModelPos(tempObj, t_transformC);
                        //创建的路径点
                        this._selectedMotion._PathPointIDs.Add(t_transformC.Owner.ID);
                        this._selectedMotion._PathEntityIDs.Add(t_transformC.Owner.ID);
                        Entity currentEntity = t_transformC.Owner;
                        this.SetModelObjLayerMask(currentEntity.ModelTrans.gameObject, this._selectedLayer);

                    }
                    // Switches to 输送线 add mode. Candidates come from the start device's links and,
                    // for devices that pass IsTheDeviceCanDockingRoboticArm, from a nearby robotic
                    // arm.
                    Singleton<StatesManager>.Instance.SortRaycaster.ResetTheLastRayCheckLayer(1 << this._waitSelectedLayer | 1 << _selectedLayer);
                    this.clickEntity_Action = this.Event_AddThePathPoint_MouseClick;
                    this.SetTheCanBeLinkEntityToWaitingLayer(t_clickAdsInfo, t_transformC);
                }
            }
            catch (Exception e)
            {
                SepLog.Log(LogCategory.Error, string.Format("创建路径失败:{0}", e));
                this.SendMsgTipCom(20020, ShowStyleEnum.Info_Console);
                throw;
            }
        }

        /// <summary>
        /// Adds a clicked 输送线 point. Clicking an Outline entity goes to ClickTheSelectedModel,
        /// which undoes the last step when that entity is the end point. For any other click, a
        /// marker is added and the point is recorded, then the candidate buckets are searched for
        /// the clicked ID.
        /// </summary>
        private void Event_AddThePathPoint_MouseClick(TransformComponent t_transformC)
        {
            if (t_transformC.Owner.ModelTrans.gameObject.layer == this._selectedLayer)
            {
                //点击了过程中的某个路径点，将其设置为当前的终点
                this.ClickTheSelectedModel(t_transformC);
                return;
            }
            Transform tempObj = this.CreateThePathPointModel(this._selectedMotion._PathPointIDs.Count).transform;
            this.SetThePathPointModelPos(tempObj, t_transformC);
            //创建的路径点
            this._selectedMotion._PathPointIDs.Add(t_transformC.Owner.ID);
            int i = 0;
            bool isFind1 = false;
            bool isNeedCreateNewLine = false;
            // Buckets before the one that holds the click are reset to the Model layer and cleared
            // as they are scanned. Once the click is found, every later bucket is reset and
            // cleared as well.
            for (; i < this._tempEntityIDs.Length; i++)
            {
                if (isFind1)//上一个被选中了点击了终点
                {
                    for (int j = 0; j < this._tempEntityIDs[i].Count; j++)
                    {
                        Entity temp = GetTheEntity(this._tempEntityIDs[i][j]);
                        if (temp != null)
                        {
                            this.SetModelObjLayerMask(temp.ModelTrans.gameObject, this._modelLayer);
                        }
                    }
                    this._tempEntityIDs[i].Clear();
                }
                else//上一个没点击了终点
                {
                    int j = 0;
                    for (; j < this._tempEntityIDs[i].Count; j++)
                    {
                        if (t_transformC.Owner.ID == this._tempEntityIDs[i][j])//如果找到了
                        {
                            int t_tempIndex = 0;
                            Entity t_tempEntity = null;
                            // Every ID from the bucket start up to and including the clicked one
                            // joins the route and moves to the Outline layer. For example, with
                            // bucket [A,B,C] and a click on B, A and B are appended to
                            // _PathEntityIDs.
                            for (; t_tempIndex < j + 1; t_tempIndex++)
                            {
                                this._selectedMotion._PathEntityIDs.Add(this._tempEntityIDs[i][t_tempIndex]);
                                t_tempEntity = GetTheEntity(this._tempEntityIDs[i][t_tempIndex]);
                                if (t_tempEntity != null)
                                {
                                    this.SetModelObjLayerMask(t_tempEntity.ModelTrans.gameObject, this._selectedLayer);
                                }
                            }

                            // If the clicked entity is the bucket's last ID and is not a shelf,
                            // the chain ended there, so new candidates must be computed from it
                            // below.
                            if (j == this._tempEntityIDs[i].Count - 1)
                            {
                                if (!IsTheShelves(t_tempEntity))
                                {
                                    isNeedCreateNewLine = true;
                                }
                            }

                            // Leftover IDs stay offered through bucket 0. For bucket 0 itself,
                            // [A,B,C] with a click on B becomes [C]. For a later bucket, [D,E,F]
                            // with a click on E moves F into bucket 0, which the scan had already
                            // cleared.
                            if (i == 0)
                            {
                                this._tempEntityIDs[i].RemoveRange(0, j + 1);
                            }
                            else
                            {
                                for (; t_tempIndex < this._tempEntityIDs[i].Count; t_tempIndex++)
                                {
                                    this._tempEntityIDs[0].Add(this._tempEntityIDs[i][t_tempIndex]);
                                }
                                this._tempEntityIDs[i].Clear();
                            }

                            isFind1 = true;

                            break;
                        }
                    }
                    if (!isFind1)
                    {
                        for (j = 0; j < this._tempEntityIDs[i].Count; j++)
                        {
                            Entity temp = GetTheEntity(this._tempEntityIDs[i][j]);
                            if (temp != null)
                            {
                                this.SetModelObjLayerMask(temp.ModelTrans.gameObject, this._modelLayer);
                            }
                        }
                        this._tempEntityIDs[i].Clear();
                    }
                }
            }

            // A robotic arm end point gets candidates from a proximity search, signalled by
            // passing null adsorption info. Other devices get candidates from their adsorption
            // links, and a device with no adsorption record gets no candidates.
            if (isNeedCreateNewLine)
            {
                if (this.IsTheRoboticArm(t_transformC.Owner))
                {
                    this.SetTheCanBeLinkEntityToWaitingLayer(null, t_transformC);
                }
                else
                {
                    AdsorptionSystem.AdsorptionInfo t_tempAdsInfo = null;
                    this._adsorptionSystem.entitys.TryGetValue(t_transformC.Owner.ID, out t_tempAdsInfo);
                    if (t_tempAdsInfo != null)
                    {
                        this.SetTheCanBeLinkEntityToWaitingLayer(t_tempAdsInfo, t_transformC);
                    }
                }
            }
            else if (isFind1)
            {
                // If the click landed mid-chain, the leftover chain in bucket 0 is marked as Warn
                // again, so it stays clickable as the continuation.
                for (i = 0; i < this._tempEntityIDs[0].Count; i++)
                {
                    Entity temp = GetTheEntity(this._tempEntityIDs[0][i]);
                    if (temp != null)
                    {
                        this.SetModelObjLayerMask(temp.ModelTrans.gameObject, this._waitSelectedLayer);
                    }
                }//选择路线之前用旧数据


                AdsorptionSystem.AdsorptionInfo t_tempAdsInfo1 = null;
                this._adsorptionSystem.entitys.TryGetValue(t_transformC.Owner.ID, out t_tempAdsInfo1);

                // A device that can dock a robotic arm also offers the first robotic arm within
                // 2.5 units of a point half a unit behind its last interface. The arm is offered
                // only while it is on the Model layer, and it is placed in bucket 1.
                if (this.IsTheDeviceCanDockingRoboticArm(t_transformC.Owner))
                {
                    float t_distance = 2.5f;
                    TransformComponent t_roboticArm = null;
                    Transform rootT = t_tempAdsInfo1._AdsorptionComponent.InterfaceRoot;
                    // The last child of InterfaceRoot is taken as the exit interface. The point
                    // then moves 0.5 units against the root's forward direction.
                    Vector3 t_pos = rootT.GetChild(rootT.childCount - 1).position;
                    t_pos -= rootT.forward * 0.5f;
                    if (this.IsHasRoboticArmInCircularArea(t_pos, t_distance, ref t_roboticArm))
                    {
                        if (t_roboticArm.Owner.ModelTrans.gameObject.layer == this._modelLayer)
                        {
                            this._tempEntityIDs[1].Add(t_roboticArm.Owner.ID);
                            this.SetModelObjLayerMask(t_roboticArm.Owner.ModelTrans.gameObject, this._waitSelectedLayer);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Adds a clicked AGV point to both lists and moves it to the Outline layer. New candidates
        /// are computed only when this makes the second point. An AGV route therefore goes start,
        /// then car, then stop, and after the third point nothing more is highlighted.
        /// </summary>
        private void Event_AddTheAGVPathPoint_MouseClick(TransformComponent t_transformC)
        {
            if (t_transformC.Owner.ModelTrans.gameObject.layer == this._selectedLayer)
            {
                //点击了过程中的某个路径点，将其设置为当前的终点
                this.ClickTheSelectedModel(t_transformC);
                return;
            }
            Transform tempObj = this.CreateThePathPointModel(this._selectedMotion._PathPointIDs.Count).transform;
            this.SetThePathPointModelPos(tempObj, t_transformC);
            //创建的路径点
            this._selectedMotion._PathPointIDs.Add(t_transformC.Owner.ID);
            this._selectedMotion._PathEntityIDs.Add(t_transformC.Owner.ID);
            this.SetModelObjLayerMask(t_transformC.Owner.ModelTrans.gameObject, this._selectedLayer);

            for (int i = 0; i < this._tempEntityIDs[0].Count; i++)
            {
                Entity temp = GetTheEntity(this._tempEntityIDs[0][i]);
                // Every other candidate in bucket 0 returns to the Model layer. The clicked ID is
                // skipped because it was just moved to the Outline layer.
                if (this._tempEntityIDs[0][i] != t_transformC.Owner.ID)
                {
                    this.SetModelObjLayerMask(temp.ModelTrans.gameObject, this._modelLayer);
                }
            }
            this._tempEntityIDs[0].Clear();

            // With two points, SetTheCanBeLinkAGVStopsToWaitingLayer sees two route entities and
            // offers stops and ground stacking around the chosen car.
            if (this._selectedMotion._PathPointIDs.Count == 2)
            {
                this.SetTheCanBeLinkAGVStopsToWaitingLayer(t_transformC);
            }
        }

        #endregion

        #region ValidatePage 
        /// <summary>
        /// 给模型Obj的所有节点设置Layer
        /// </summary>
        protected void SetModelObjLayerMask(GameObject modelObj, int layerMask)
        {
            // The layerMask parameter receives a layer index such as _modelLayer, not a bitmask.
            // The method recurses through every descendant, so the whole model hierarchy ends up
            // on that one layer.
            if (modelObj.layer != layerMask)
            {
                modelObj.layer = layerMask;
            }
            for (int i = 0; i < modelObj.transform.childCount; i++)
            {
                this.SetModelObjLayerMask(modelObj.transform.GetChild(i).gameObject, layerMask);
            }
        }

        /// <summary>
        /// 外部导入数据进行一次默认值校验
        /// </summary>
        private void SetTheMotionInfoToDefaultValue(MotionPathInfo t_motionInfo)
        {
            // Forces imported records onto the 输送线 type, the goods name 标准托盘, and hide at end.
            // Fields already at those values are left untouched.
            if (t_motionInfo._PathType != E_PathType.输送线)
            {
                t_motionInfo._PathType = E_PathType.输送线;
            }
            if (t_motionInfo._GoodsName != "标准托盘")
            {
                t_motionInfo._GoodsName = "标准托盘";
            }
            if (!t_motionInfo._IsHideInEnd)
            {
                t_motionInfo._IsHideInEnd = true;
            }

            if (!t_motionInfo._IsHideInEnd)
            {
                t_motionInfo._IsHideInEnd = true;
            }
        }

        /// <summary>
        /// 点击了路径节点
        /// </summary>
        private void ClickTheSelectedModel(TransformComponent t_transformC)
        {
            // Only a click on the current end point has any effect. Clicking an earlier route
            // entity changes nothing. The first step drops all candidate highlights.
            if (t_transformC.Owner.ID == this._selectedMotion._PathPointIDs[this._selectedMotion._PathPointIDs.Count - 1])
            {
                int i = 0, j = 0;
                Entity entityTemp;
                for (; i < this._tempEntityIDs.Length; i++)
                {
                    for (j = 0; j < this._tempEntityIDs[i].Count; j++)
                    {
                        entityTemp = GetTheEntity(this._tempEntityIDs[i][j]);
                        if (entityTemp != null)
                        {
                            this.SetModelObjLayerMask(entityTemp.ModelTrans.gameObject, this._modelLayer);
                        }
                    }
                    this._tempEntityIDs[i].Clear();
                }

                // When the path has a single point, the start is undone entirely. The path goes
                // back to first-click mode, with the raycaster seeing only the Model layer.
                if (this._selectedMotion._PathPointIDs.Count == 1)//重置整个路径选择
                {
                    entityTemp = GetTheEntity(this._selectedMotion._PathEntityIDs[0]);
                    if (entityTemp != null)
                    {
                        this.SetModelObjLayerMask(entityTemp.ModelTrans.gameObject, this._modelLayer);
                    }

                    Singleton<StatesManager>.Instance.SortRaycaster.ResetTheLastRayCheckLayer(1 << this._modelLayer);
                    this.clickEntity_Action = this.Event_FirstClick;
                    // The point is removed first, so the count becomes 0 and indexes marker 0 for
                    // return to the pool.
                    this._selectedMotion._PathPointIDs.RemoveAt(0);
                    for (i = this._selectedMotion._PathEntityIDs.Count - 1; i >= 0; i--)
                    {
                        this._selectedMotion._PathEntityIDs.RemoveAt(i);
                    }
                    Singleton<PoolsManager>.Instance.PushObj("路径点", this._pathPointObj[this._selectedMotion._PathPointIDs.Count]);
                    this._pathPointObj.RemoveAt(this._selectedMotion._PathPointIDs.Count);
                    return;
                }
                else//重置路径选择到上一节点
                {
                    // With more points, the path steps back to the previous point. Entities after
                    // the last occurrence of that point's ID are reset and removed, and index 0 is
                    // never removed. For example, entities [A,B,C,D] with points [A,D] are cut
                    // back to [A].
                    uint t_lastID = this._selectedMotion._PathPointIDs[this._selectedMotion._PathPointIDs.Count - 2];
                    for (i = this._selectedMotion._PathEntityIDs.Count - 1; i > 0; i--)
                    {
                        uint same = this._selectedMotion._PathEntityIDs[i];
                        if (same == t_lastID)
                        {
                            break;
                        }
                        entityTemp = GetTheEntity(this._selectedMotion._PathEntityIDs[i]);
                        if (entityTemp != null)
                        {
                            this.SetModelObjLayerMask(entityTemp.ModelTrans.gameObject, this._modelLayer);
                        }
                        this._selectedMotion._PathEntityIDs.RemoveAt(i);
                    }
                    // Removes the last point, then returns the marker at the new count. For
                    // example, 3 points become 2, and marker index 2 goes back to the pool.
                    this._selectedMotion._PathPointIDs.RemoveAt(this._selectedMotion._PathPointIDs.Count - 1);
                    Singleton<PoolsManager>.Instance.PushObj("路径点", this._pathPointObj[this._selectedMotion._PathPointIDs.Count]);
                    this._pathPointObj.RemoveAt(this._selectedMotion._PathPointIDs.Count);

                    // Candidates are recomputed from the previous point, the same way they would
                    // be after clicking it. 输送线 paths use its adsorption links, and AGV paths use
                    // the stop search.
                    if (this._selectedMotion._PathType == E_PathType.输送线)
                    {
                        AdsorptionSystem.AdsorptionInfo t_lastAdsInfo = null;
                        this._adsorptionSystem.entitys.TryGetValue(t_lastID, out t_lastAdsInfo);
                        this._interactionsSystem.Entities.TryGetValue(t_lastID, out t_transformC);
                        this.SetTheCanBeLinkEntityToWaitingLayer(t_lastAdsInfo, t_transformC);
                    }
                    else
                    {
                        this._interactionsSystem.Entities.TryGetValue(t_lastID, out t_transformC);
                        this.SetTheCanBeLinkAGVStopsToWaitingLayer(t_transformC);
                    }
                }
            }
        }
        /// <summary>
        /// 清理被选中的特效
        /// </summary>
        private void ClearTheSelectedEffect()
        {
            // Does nothing when no path is selected. Otherwise it resets route entities and
            // candidates to the Model layer, empties the buckets, and returns every marker to the
            // pool.
            if (this._selectedMotion == null)
            {
                return;
            }
            this.SetTheAllEntityOfSelected(this._selectedMotion, this._modelLayer);

            this.ClearTheWaitingEntity(this._modelLayer);

            for (int i = this._pathPointObj.Count - 1; i >= 0; i--)
            {
                Singleton<PoolsManager>.Instance.PushObj(this._pathPointObj[i]);
            }
            this._pathPointObj.Clear();
        }
        /// <summary>
        /// 给目标运动路径中的所有entity节点设置layers
        /// </summary>
        /// <param name="t_targetMotionInfo"></param>
        /// <param name="t_layer"></param>
        private void SetTheAllEntityOfSelected(MotionPathInfo t_targetMotionInfo, int t_layer)
        {
            // Applies the layer to every entity on the route, including intermediate devices that
            // were never clicked.
            foreach (var temp in t_targetMotionInfo._PathEntityIDs)
            {
                Entity entityTemp = GetTheEntity(temp);
                this.SetModelObjLayerMask(entityTemp.ModelTrans.gameObject, t_layer);
            }
        }

        private void ClearTheWaitingEntity(int t_layer)
        {
            // Resets every bucket's entities to the given layer and empties each bucket, so the
            // next candidate search starts with no entries.
            foreach (var temp in this._tempEntityIDs)
            {
                foreach (var tempID in temp)
                {
                    Entity tempEntity = GetTheEntity(tempID);
                    this.SetModelObjLayerMask(tempEntity.ModelTrans.gameObject, t_layer);
                }
                temp.Clear();
            }
        }

        /// <summary>
        /// Resolves an ID through InteractionsSystem's transform components. It returns null when
        /// no component is registered for the ID.
        /// </summary>
        private Entity GetTheEntity(uint t_entityID)
        {
             TransformComponent temp = null;
            this._interactionsSystem.Entities.TryGetValue(t_entityID, out temp);
            if (temp == null)
            {
                return null;
            }
            return temp.Owner;
        }

        /// <summary>
        /// Does the same as the overload above, but also hands the found transform component back
        /// through the ref parameter.
        /// </summary>
        private Entity GetTheEntity(uint t_entityID,ref TransformComponent t_transC)
        {
            this._interactionsSystem.Entities.TryGetValue(t_entityID, out t_transC);
            if(t_transC==null)
            {
                return null;
            }
            return t_transC.Owner;
        }

        /// <summary>
        /// 设置路径点的位置
        /// </summary>
        private void SetThePathPointModelPos(Transform t_pathPointObj, TransformComponent t_clickObj)
        {
            // Places the marker above the model: its centre plus half its height plus 1.1 units
            // upward. For example, a model with a y size of 2 gets a marker 2.1 units above its
            // centre.
            t_pathPointObj.position = t_clickObj.GetTheModelsPos() + (1.1f + t_clickObj.GetTheModelsSize().y * 0.5f) * Vector3.up;
        }

        /// <summary>
        /// Takes a marker from the pool under the key 路径点 and the resource path Model/路径点标注, then
        /// resets its scale and rotation. The label is the marker count before the add.
        /// </summary>
        private Transform CreateThePathPointModel(int t_index)
        {
            Transform tempObj = Singleton<PoolsManager>.Instance.GetObjFromResources("路径点", "Model/路径点标注", true);
            tempObj.localScale = new Vector3(0.2f, 0.2f, 0.2f);
            tempObj.rotation = Quaternion.identity;
            tempObj.GetChild(0).GetComponent<TMPro.TextMeshPro>().text = (this._pathPointObj.Count).ToString();
            this._pathPointObj.Add(tempObj);
            return tempObj;
        }
        /// <summary>
        /// 当重新选择运动路径时，重置路径点编号显示
        /// </summary>
        /// <param name="t_motionInfo"></param>
        private void ResetThePathPointModelParm(MotionPathInfo t_motionInfo)
        {
            // Grows or shrinks the marker list to match the path's point count. For example, 2
            // markers for a 5-point path creates markers 2 to 4, and 5 markers for a 2-point path
            // returns markers 4 to 2 to the pool.
            int tempCount1 = this._pathPointObj.Count;
            int tempCount2 = t_motionInfo._PathPointIDs.Count;
            if (tempCount2 > tempCount1)
            {
                for (int i = tempCount1; i < tempCount2; i++)
                {
                    this.CreateThePathPointModel(i);
                }
            }
            else
            {
                for (int i = tempCount1 - 1; i >= tempCount2; i--)
                {
                    Singleton<PoolsManager>.Instance.PushObj(this._pathPointObj[i]);
                    this._pathPointObj.RemoveAt(i);
                }
            }
            // Repositions each marker over its point's entity. A point whose entity has no
            // transform component keeps the marker's previous position.
            for (int i = 0; i < tempCount2; i++)
            {
                TransformComponent tempTransC = null;
                if (this._interactionsSystem.Entities.TryGetValue(t_motionInfo._PathPointIDs[i], out tempTransC))
                {
                    this.SetThePathPointModelPos(this._pathPointObj[i], tempTransC);
                }
            }
        }
        /// <summary>
        /// 将可添加的目标设备设置特效
        /// </summary>
        private void SetTheCanBeLinkEntityToWaitingLayer(AdsorptionSystem.AdsorptionInfo t_selectedAdsInfo, TransformComponent t_clickTransC)
        {
            // Rebuilds the candidate buckets for the current 输送线 end point. With no adsorption
            // info, only a robotic arm gets candidates. With adsorption info, each linked
            // neighbour on the Model layer seeds its own bucket, and the three-argument overload
            // follows the chain onward from there.
            int i = 0;
            for (; i < this._tempEntityIDs.Length; i++)
            {
                this._tempEntityIDs[i].Clear();
            }
            if (t_selectedAdsInfo == null)
            {
                // For a robotic arm, candidates are Model-layer devices that pass
                // IsTheDeviceCanDockingRoboticArm and have an interface within 2.5 units on the XZ
                // plane. Each device is placed in its own bucket.
                if (IsTheRoboticArm(t_clickTransC.Owner))
                {
                    int index = 0;
                    float t_offset = 2.5f;
                    float t_squareOffset = t_offset * t_offset;
                    Vector3 t_curPos = t_clickTransC.GetTheModelsPos();
                    Vector3 t_otherPos = Vector3.zero;
                    foreach (var temp in this._adsorptionSystem.entitys.Values)
                    {
                        AdsorptionComponent t_otherData = temp._AdsorptionComponent;
                        //对类型做一次校验
                        if (t_otherData.Owner.ModelTrans.gameObject.layer == _modelLayer &&
                            this.IsTheDeviceCanDockingRoboticArm(t_otherData.Owner))
                        {
                            if (t_otherData.InterfaceType == (int)WasteNetFormat.AdsorptionSystem.InterfaceTypeEnum.Single_Line)
                            {
                                // Single_Line devices check only the first half of their
                                // interfaces, using the interface plus 0.5 along the root's
                                // forward direction. Other devices check every interface, using
                                // the interface minus 0.5 along that interface's own forward
                                // direction.
                                int t_halfInterfaceNum = t_otherData.InterfaceNum / 2;
                                for (i = 0; i < t_halfInterfaceNum; i++)
                                {
                                    Transform t_inTran = t_otherData.InterfaceRoot;
                                    t_otherPos = t_otherData.InterfaceRoot.GetChild(i).position + t_inTran.forward * 0.5f;
                                    t_otherPos = t_curPos - t_otherPos;
                                    // The two absolute-value checks form a quick box test before
                                    // the squared-distance circle test. For example, an offset of
                                    // (2, 2) passes the box test but gives 8 ≥ 6.25, so it is
                                    // rejected.
                                    if ((Mathf.Abs(t_otherPos.x) < t_offset) &&
                                        (Mathf.Abs(t_otherPos.z) < t_offset) &&
                                        (((t_otherPos.x) * (t_otherPos.x)) + ((t_otherPos.z) * (t_otherPos.z)) < t_squareOffset))
                                    {
                                        this._tempEntityIDs[index].Add(t_otherData.Owner.ID);
                                        this.SetModelObjLayerMask(t_otherData.Owner.ModelTrans.gameObject, this._waitSelectedLayer);
                                        index++;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                for (i = 0; i < t_otherData.InterfaceNum; i++)
                                {
                                    Transform t_inTran = t_otherData.InterfaceRoot.GetChild(i);
                                    t_otherPos = t_inTran.position - t_inTran.forward * 0.5f;
                                    t_otherPos = t_otherPos - t_curPos;
                                    if ((Mathf.Abs(t_otherPos.x) < t_offset) &&
                                        (Mathf.Abs(t_otherPos.z) < t_offset) &&
                                        (((t_otherPos.x) * (t_otherPos.x)) + ((t_otherPos.z) * (t_otherPos.z)) < t_squareOffset))
                                    {
                                        this._tempEntityIDs[index].Add(t_otherData.Owner.ID);
                                        this.SetModelObjLayerMask(t_otherData.Owner.ModelTrans.gameObject, this._waitSelectedLayer);
                                        index++;
                                        break;
                                    }
                                }
                            }
                        }
                        // Stops scanning once all twenty buckets hold a device, since there is no
                        // bucket left for another candidate.
                        if (index == this._tempEntityIDs.Length)
                        {
                            break;
                        }
                    }
                    return;
                }
            }
            else
            {
                Entity t_otherEntity = null;
                int m = 0;
                //双向链表中设备可变换的接点可以被设置，那么输入输出端只可以被处理为一个，不可能都被选中
                if (t_selectedAdsInfo._AdsorptionComponent.InterfaceType == (int)WasteNetFormat.AdsorptionSystem.InterfaceTypeEnum.Single_Line)
                {
                    // For Single_Line devices, the second half of the interfaces holds the
                    // outgoing links. For example, InterfaceNum 4 scans indices 2 and 3.
                    i = t_selectedAdsInfo._AdsorptionComponent.InterfaceNum / 2;
                    for (; i < t_selectedAdsInfo._InterfaceLinkedID.Count; i++)
                    {
                        if (t_selectedAdsInfo._InterfaceLinkedID[i] < GlobalData.MaxEntity)
                        {
                            AdsorptionSystem.AdsorptionInfo t_otherAds = null;
                            if (this._adsorptionSystem.entitys.TryGetValue(t_selectedAdsInfo._InterfaceLinkedID[i], out t_otherAds))
                            {
                                t_otherEntity = t_otherAds._AdsorptionComponent.Owner;
                                // Neighbours already on the Outline or Warn layer are skipped
                                // before m advances, so they do not use up a bucket.
                                if (t_otherEntity.ModelTrans.gameObject.layer != _modelLayer)
                                {
                                    continue;
                                }
                                uint t_skipID = t_selectedAdsInfo._AdsorptionComponent.Owner.ID;
                                this.SetTheCanBeLinkEntityToWaitingLayer(t_otherAds, t_skipID, ref this._tempEntityIDs[m]);
                            }

                            // m advances for every linked ID, including one with no adsorption
                            // record. Such a neighbour leaves its bucket empty.
                            m++;
                        }
                    }
                }
                else
                {
                    i = 0;
                    // A shelf offers candidates only when it is the path's sole point. Beyond that
                    // it returns without candidates and skips the robotic-arm check.
                    if(IsTheShelves(t_selectedAdsInfo._AdsorptionComponent.Owner))
                    {
                        if (this._selectedMotion._PathPointIDs.Count == 1)//货架起点只能放在堆垛机上
                        {
                            for (; i < t_selectedAdsInfo._InterfaceLinkedID.Count; i++)
                            {
                                if (t_selectedAdsInfo._InterfaceLinkedID[i] < GlobalData.MaxEntity)
                                {
                                    t_otherEntity = GetTheEntity(t_selectedAdsInfo._InterfaceLinkedID[i]);
                                    if (t_otherEntity.ModelTrans.gameObject.layer != _modelLayer)
                                    {
                                        continue;
                                    }
                                    AdsorptionSystem.AdsorptionInfo t_otherAds = null;
                                    if (this._adsorptionSystem.entitys.TryGetValue(t_otherEntity.ID, out t_otherAds))
                                    {
                                        uint t_skipID = t_selectedAdsInfo._AdsorptionComponent.Owner.ID;
                                        //判断不双向链表中的方向重合
                                        if (t_otherAds._AdsorptionComponent.InterfaceType == (int)WasteNetFormat.AdsorptionSystem.InterfaceTypeEnum.Single_Line)
                                        {
                                            int t_pos2 = t_otherAds._AdsorptionComponent.InterfaceNum / 2;
                                            for (; t_pos2 < t_otherAds._AdsorptionComponent.InterfaceNum; t_pos2++)
                                            {
                                                if (t_otherAds._InterfaceLinkedID[t_pos2] == t_skipID)
                                                {
                                                    break;
                                                }
                                            }
                                            if (t_pos2 < t_otherAds._AdsorptionComponent.InterfaceNum)
                                            {
                                                continue;
                                            }
                                        }

                                        this.SetTheCanBeLinkEntityToWaitingLayer(t_otherAds, t_skipID, ref this._tempEntityIDs[m]);
                                    }

                                    m++;
                                }
                            }
                        }
                        return;
                    }
                    else
                    {
                        for (; i < t_selectedAdsInfo._InterfaceLinkedID.Count; i++)
                        {
                            if (t_selectedAdsInfo._InterfaceLinkedID[i] < GlobalData.MaxEntity)
                            {
                                AdsorptionSystem.AdsorptionInfo t_otherAds = null;
                                if (this._adsorptionSystem.entitys.TryGetValue(t_selectedAdsInfo._InterfaceLinkedID[i], out t_otherAds))
                                {
                                    t_otherEntity = t_otherAds._AdsorptionComponent.Owner;
                                    if (t_otherEntity.ModelTrans.gameObject.layer != _modelLayer)
                                    {
                                        continue;
                                    }
                                    uint t_skipID = t_selectedAdsInfo._AdsorptionComponent.Owner.ID;
                                    //判断不双向链表中的方向重合
                                    if (t_otherAds._AdsorptionComponent.InterfaceType == (int)WasteNetFormat.AdsorptionSystem.InterfaceTypeEnum.Single_Line)
                                    {
                                        int t_pos2 = t_otherAds._AdsorptionComponent.InterfaceNum / 2;
                                        for (; t_pos2 < t_otherAds._AdsorptionComponent.InterfaceNum; t_pos2++)
                                        {
                                            if (t_otherAds._InterfaceLinkedID[t_pos2] == t_skipID)
                                            {
                                                break;
                                            }
                                        }
                                        if (t_pos2 < t_otherAds._AdsorptionComponent.InterfaceNum)
                                        {
                                            continue;
                                        }
                                    }

                                    this.SetTheCanBeLinkEntityToWaitingLayer(t_otherAds, t_skipID, ref this._tempEntityIDs[m]);
                                }

                                m++;
                            }
                        }
                    }
                }

                // A device that can dock a robotic arm offers one more bucket, holding the nearest
                // arm found, but only while m is still below the bucket count.
                if (this.IsTheDeviceCanDockingRoboticArm(t_clickTransC.Owner))
                {
                    if (m < this._tempEntityIDs.Length)
                    {
                        float t_distance = 2.5f;
                        TransformComponent t_roboticArm = null;
                        Transform rootT = t_selectedAdsInfo._AdsorptionComponent.InterfaceRoot;
                        // The position is the last interface moved 0.5 units back along the root's
                        // forward direction, the same point the add handler uses.
                        Vector3 t_pos = rootT.GetChild(rootT.childCount - 1).position;
                        t_pos -= rootT.forward * 0.5f;
                        if (this.IsHasRoboticArmInCircularArea(t_pos, t_distance, ref t_roboticArm))
                        {
                            if (t_roboticArm.Owner.ModelTrans.gameObject.layer == this._modelLayer)
                            {
                                this._tempEntityIDs[m].Add(t_roboticArm.Owner.ID);
                                this.SetModelObjLayerMask(t_roboticArm.Owner.ModelTrans.gameObject, this._waitSelectedLayer);
                                m++;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 将可添加的目标设备设置特效
        /// </summary>
        /// <param name="t_selectedAdsInfo"></param>
        /// <param name="t_skipID">排除该id</param>
        /// <param name="t_tempIDs"></param>
        private void SetTheCanBeLinkEntityToWaitingLayer(AdsorptionSystem.AdsorptionInfo t_selectedAdsInfo, uint t_skipID, ref List<uint> t_tempIDs)
        {
            // Appends the device to the bucket and marks it Warn, then follows the chain. Among
            // its Model-layer neighbours, other than the one it was reached from, exactly one that
            // can take flow from it continues the chain through recursion. With none, or with two
            // or more, the chain stops so that the next click picks the branch.
            Entity tempEntity = t_selectedAdsInfo._AdsorptionComponent.Owner;
            int unEqual = 0;
            int index = 0;
            int i = 0;
            if (t_selectedAdsInfo._AdsorptionComponent.InterfaceType == (int)WasteNetFormat.AdsorptionSystem.InterfaceTypeEnum.Single_Line)
            {
                i = t_selectedAdsInfo._AdsorptionComponent.InterfaceNum / 2;
            }
            t_tempIDs.Add(tempEntity.ID);
            this.SetModelObjLayerMask(tempEntity.ModelTrans.gameObject, this._waitSelectedLayer);
            // After the shelf has been added the count is above zero, so a shelf always ends its
            // chain here.
            if (IsTheShelves(tempEntity))
            {
                if (t_tempIDs.Count > 0)
                {
                    return;
                }
            }
            uint tempID = 0;
            AdsorptionSystem.AdsorptionInfo tempInfo1 = null;
            AdsorptionSystem.AdsorptionInfo tempInfo2 = null;
            for (; i < t_selectedAdsInfo._InterfaceLinkedID.Count; i++)
            {
                tempID = t_selectedAdsInfo._InterfaceLinkedID[i];
                if (tempID < GlobalData.MaxEntity && tempID != t_skipID)
                {
                    this._adsorptionSystem.entitys.TryGetValue(tempID, out tempInfo2);
                    if (GetTheEntity(tempID).ModelTrans.gameObject.layer != this._modelLayer)
                    {
                        continue;
                    }
                    // Neighbours whose InterfaceType is 2 are counted without any direction check.
                    if (tempInfo2._AdsorptionComponent.InterfaceType == 2)
                    {
                        index = i;
                        unEqual++;
                        if (unEqual == 2)
                        {
                            break;
                        }
                        tempInfo1 = tempInfo2;
                    }
                    else
                    {
                        // Other neighbours are counted only when their outgoing half does not
                        // already link to this device. For example, with InterfaceNum 4, slots 2
                        // and 3 are checked.
                        int t_pos = tempInfo2._AdsorptionComponent.InterfaceNum / 2;
                        for (; t_pos < tempInfo2._AdsorptionComponent.InterfaceNum; t_pos++)
                        {
                            if (tempInfo2._InterfaceLinkedID[t_pos] == t_selectedAdsInfo._AdsorptionComponent.Owner.ID)
                            {
                                break;
                            }
                        }
                        if (t_pos == tempInfo2._AdsorptionComponent.InterfaceNum)
                        {
                            index = i;
                            unEqual++;
                            if (unEqual == 2)
                            {
                                break;
                            }
                            tempInfo1 = tempInfo2;
                        }
                    }
                }
            }
            // Recursion continues only with one counted neighbour whose link index lies below the
            // interface count. For example, index 3 with InterfaceNum 4 continues into that
            // neighbour, with this device as the skip ID.
            if (unEqual == 1 && index < t_selectedAdsInfo._AdsorptionComponent.InterfaceNum)
            {
                this.SetTheCanBeLinkEntityToWaitingLayer(tempInfo1, tempEntity.ID, ref t_tempIDs);
            }
        }
        /// <summary>
        /// 当处于选中AGV编辑路径状态时，按顺序更新可选中实体的layers-AGV在输送线上需要处理，在场地上需要处理
        /// </summary>
        private void SetTheCanBeLinkAGVStopsToWaitingLayer(TransformComponent t_centerTrans)
        {
            // Clears every bucket, then fills bucket 0 only, based on how many route entities the
            // AGV path has. Two entities give stops and ground stacking near the centre entity.
            // One entity gives AGV cars near it. Any other count leaves nothing offered.
            int i = 0;
            for (; i < this._tempEntityIDs.Length; i++)
            {
                this._tempEntityIDs[i].Clear();
            }
            Vector3 t_pos = t_centerTrans.GetTheModelsPos();

            //输送线上需要处理
            if (this._selectedMotion._PathEntityIDs.Count == 2)
            {
                foreach (var temp in this._adsorptionSystem.entitys.Values)
                {
                    if (IsTheStopsOfAgv(temp._AdsorptionComponent.Owner))
                    {
                        if (temp._AdsorptionComponent.Owner.ModelTrans.gameObject.layer == this._modelLayer)
                        {
                            TransformComponent tempTransC = null;
                            this._interactionsSystem.Entities.TryGetValue(temp._AdsorptionComponent.Owner.ID, out tempTransC);
                            if (tempTransC.CanInteractions)
                            {
                                // Scans from the last interface down. For Single_Line devices it
                                // scans only the first half, so InterfaceNum 5 gives indices 2, 1
                                // and 0.
                                i = temp._AdsorptionComponent.InterfaceNum - 1;
                                if (temp._AdsorptionComponent.InterfaceType == (int)WasteNetFormat.AdsorptionSystem.InterfaceTypeEnum.Single_Line)
                                {
                                    i = (temp._AdsorptionComponent.InterfaceNum + 1) / 2 - 1;
                                }
                                for (; i >= 0; i--)
                                {
                                    if (temp._InterfaceLinkedID[i] == GlobalData.MaxEntity)
                                    {
                                        Transform inTransform = temp._AdsorptionComponent.InterfaceRoot.GetChild(i);
                                        // A stop counts when it is interactable, on the Model
                                        // layer, and has a free interface whose position lies
                                        // within the area test of extent 50 around the centre.
                                        if (this.CheckThePointIsInTheArea(inTransform.position, t_pos, 50))
                                        {
                                            this._tempEntityIDs[0].Add(tempTransC.Owner.ID);
                                            this.SetModelObjLayerMask(tempTransC.Owner.ModelTrans.gameObject, this._waitSelectedLayer);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                //场地上需要处理
                foreach (var tempEntity in this._interactionsSystem.Entities.Values)
                {
                    if (tempEntity.CanInteractions)
                    {
                        if (this.IsTheGroundStacking(tempEntity.Owner))
                        {
                            if (tempEntity.Owner.ModelTrans.gameObject.layer == this._modelLayer)
                            {
                                if (this.CheckThePointIsInTheArea(tempEntity.GetTheModelsPos(), t_pos, 50))
                                {
                                    this._tempEntityIDs[0].Add(tempEntity.Owner.ID);
                                    this.SetModelObjLayerMask(tempEntity.Owner.ModelTrans.gameObject, this._waitSelectedLayer);
                                }
                            }
                        }
                    }
                }
            }
            else if (this._selectedMotion._PathEntityIDs.Count == 1)
            {
                //场地上需要处理
                foreach (var tempEntity in this._interactionsSystem.Entities.Values)
                {
                    if (tempEntity.CanInteractions)
                    {
                        if (this.IsTheAgvCar(tempEntity.Owner))
                        {
                            if (tempEntity.Owner.ModelTrans.gameObject.layer == this._modelLayer)
                            {
                                if (this.CheckThePointIsInTheArea(tempEntity.GetTheModelsPos(), t_pos, 50))
                                {
                                    this._tempEntityIDs[0].Add(tempEntity.Owner.ID);
                                    this.SetModelObjLayerMask(tempEntity.Owner.ModelTrans.gameObject, this._waitSelectedLayer);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 检查点是否处于区域中XZ坐标系到告诉区域矩形的中点
        /// </summary>
        /// <param name="t_point"></param>
        /// <param name="t_AreaTransC"></param>
        /// <returns></returns>
        private bool CheckThePointIsInTheArea(Vector3 t_point, TransformComponent t_AreaTransC)
        {
            // The rectangle is centred on the area's model position, with half its Z size along
            // its forward direction and half its X size along its right direction.
            return GlobalMath.IsPointInTheRectangle(t_point,
                                                    t_AreaTransC.GetTheModelsPos(),
                                                    t_AreaTransC.GetTheModelsSize().z * 0.5f,
                                                    t_AreaTransC.Owner.ModelTrans.forward,
                                                    t_AreaTransC.GetTheModelsSize().x * 0.5f,
                                                    t_AreaTransC.Owner.ModelTrans.right);
        }

        private bool CheckThePointIsInTheArea(Vector3 t_point, Vector3 t_centerPos, float t_distance = 50)
        {
            // Passes t_distance as both extent arguments, with no axes supplied. The AGV stop
            // search calls this with 50.
            return GlobalMath.IsPointInTheRectangle(t_point,
                                                    t_centerPos,
                                                    t_distance,
                                                    t_distance);
        }
        /// <summary>
        /// 检查仿真设备某个角度是否处于区域，XZ坐标系到区域矩形的中点
        /// </summary>
        /// <param name="t_modelC"></param>
        /// <param name="t_AreaTransC"></param>
        /// <returns></returns>
        private bool CheckTheModelsIsInTheArea(TransformComponent t_modelC, TransformComponent t_AreaTransC)
        {
            // Tests two opposite corners of the model, front-right and back-left, and returns true
            // only when both lie inside the area's rectangle.
            Vector3 distanceForward = t_modelC.Owner.ModelTrans.forward * (t_modelC.GetTheModelsSize().z * 0.5f);
            Vector3 distancerRtight = t_modelC.Owner.ModelTrans.right * (t_modelC.GetTheModelsSize().x * 0.5f);
            Vector3 t_modelAngle = t_modelC.GetTheModelsPos() + distanceForward + distancerRtight;
            if (this.CheckThePointIsInTheArea(t_modelAngle, t_AreaTransC))
            {
                t_modelAngle = t_modelC.GetTheModelsPos() - distanceForward - distancerRtight;
                if (this.CheckThePointIsInTheArea(t_modelAngle, t_AreaTransC))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 点击某个坐标下是否处于某个agv区域中，用于区域中的AGV随机小车扩散计算申请路径时
        /// </summary>
        /// <param name="t_point"></param>
        /// <returns></returns>
        private TransformComponent GetTheAreaBoxOfThePoint(Vector3 t_point)
        {
            // Returns null when no DeformationSystem is registered. Otherwise it returns the first
            // entity with model table ID "48" whose rectangle contains the point, in dictionary
            // order.
            if (Coordinator.Instance.GetSystem<DeformationSystem>() == null)
            {
                return null;
            }
            foreach (var temp in this._interactionsSystem.Entities.Values)
            {
                if (temp.Owner.ModelTableID == "48")
                {
                    if (this.CheckThePointIsInTheArea(t_point, temp))
                    {
                        return temp;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// 另一个模型是否处于AgvArea区域内
        /// </summary>
        /// <param name="t_selectedObj"></param>
        /// <returns></returns>
        private TransformComponent GetTheAreaBoxOfOtherModel(TransformComponent t_selectedObj)
        {
            // Applies the same two-corner test as CheckTheModelsIsInTheArea against every entity
            // that IsTheAreaBox accepts, and returns the first one that contains both corners.
            if (Coordinator.Instance.GetSystem<DeformationSystem>() == null)
            {
                return null;
            }
            foreach (var temp in this._interactionsSystem.Entities.Values)
            {
                if (IsTheAreaBox(temp.Owner))
                {
                    Vector3 distanceForward = t_selectedObj.Owner.ModelTrans.forward * (t_selectedObj.GetTheModelsSize().z * 0.5f);
                    Vector3 distancerRtight = t_selectedObj.Owner.ModelTrans.right * (t_selectedObj.GetTheModelsSize().x * 0.5f);
                    //assert 1
                    Vector3 t_pos = t_selectedObj.GetTheModelsPos() + distanceForward + distancerRtight;
                    if (this.CheckThePointIsInTheArea(t_pos, temp))
                    {
                        //assert 2
                        t_pos = t_selectedObj.GetTheModelsPos() - distanceForward - distancerRtight;
                        if (this.CheckThePointIsInTheArea(t_pos, temp))
                        {
                            return temp;
                        }
                    }

                }

            }
            return null;
        }
        #endregion

        #region 判断设备类型
        /// <summary>
        /// True when the entity's model table ID matches any of the four shelf groups below.
        /// </summary>
        bool IsTheShelves(Entity t_entity)
        {
            return this.IsTheForkShelves(t_entity.ModelTableID) ||
                   this.IsTheMulDirShelves(t_entity.ModelTableID) ||
                   this.IsTheMum_ChildShelves(t_entity.ModelTableID) ||
                   this.IsTheMulRgvShelves(t_entity.ModelTableID);
        }
        /// <summary>
        /// 判断是否是堆垛机货叉式货架
        /// </summary>
        /// <param name="t_modelTableID"></param>
        /// <returns></returns>
        protected bool IsTheForkShelves(string t_modelTableID)
        {
            // Model table IDs are compared as strings, so "35" and "67" match here.
            return t_modelTableID == "35" || t_modelTableID == "67";
        }

        protected bool IsTheMulDirShelves(string t_modelTableID)
        {
            return t_modelTableID == "34";
        }

        protected bool IsTheMum_ChildShelves(string t_modelTableID)
        {
            return t_modelTableID == "66";
        }

        protected bool IsTheMulRgvShelves(string t_modelTableID)
        {
            return t_modelTableID == "68";
        }

        /// <summary>
        /// IsHasRoboticArmInCircularArea and the proximity search use this check to pick out arms.
        /// </summary>
        private bool IsTheRoboticArm(Entity t_entity)
        {
            return t_entity.ModelTableID == "61";
        }
        /// <summary>
        /// 输送线设备是否能和机械手配对
        /// </summary>
        /// <returns></returns>
        private bool IsTheDeviceCanDockingRoboticArm(Entity t_entity)
        {
            //直接输送线[8]--eJK.8.IK、8.EK.IJ、8.IJ.EK
            //升降转向模块(单向)[9]--eJK.9.IK、IJ.9.EK
            //升降机[11]--IK.11.eJK
            //顶升机[12]--eJK.12.IK、12.eJK、12.IK
            //通用转向模块(单向)[13]--eJK.13.IK、IJ.13.EK、IK.13.EJ   ：：已修改
            //水平平移车-单向[17]--eJK.17.IK、IJ.17.EK   ：：已修改
            //升降转移机(单向)[22]--eJK.22.IK ：：已修改
            //升降机(双向)[23]--IK.23.eJK
            //提升机(双向)[24]--eJK.24.IK
            return t_entity.ModelTableID == "8" ||
                t_entity.ModelTableID == "9" ||
                t_entity.ModelTableID == "11" ||

                t_entity.ModelTableID == "12" ||
                 t_entity.ModelTableID == "13" ||
                 t_entity.ModelTableID == "17" ||
                 t_entity.ModelTableID == "22" ||
                 t_entity.ModelTableID == "23" ||
                 t_entity.ModelTableID == "24";
        }

        /// <summary>
        /// 圆形区域中是否存在机械手
        /// </summary>
        private bool IsHasRoboticArmInCircularArea(Vector3 t_pos, float t_Radius, ref TransformComponent t_RoboticArm)
        {
            // Circle test on the XZ plane with a vertical tolerance of 4 units. For example, an
            // arm 3 units higher and 2 units away on X passes with radius 2.5. The first match in
            // dictionary order is returned.
            float t_squareR = t_Radius * t_Radius;
            Vector3 t_pos1;
            foreach (var temp in this._interactionsSystem.Entities.Values)
            {
                if (this.IsTheRoboticArm(temp.Owner))
                {
                    t_pos1 = t_pos - temp.GetTheModelsPos();
                    //上下误差在4米以内才算进去
                    if ((Mathf.Abs(t_pos1.y) <= 4)&&
                        Mathf.Abs(t_pos1.x) < t_Radius &&
                        Mathf.Abs(t_pos1.z) < t_Radius &&
                        t_pos1.x * t_pos1.x + t_pos1.z * t_pos1.z < t_squareR)
                    {
                        t_RoboticArm = temp;
                        return true;
                    }
                }
            }

            return false;
        }

        private bool IsTheGroundStacking(Entity t_entity)
        {
            // Ground stacking entities can start an AGV path, and they are also offered as targets
            // after the car has been chosen.
            return t_entity.ModelTableID == "60" || t_entity.ModelTableID == "63";
        }

        private bool IsTheAgvCar(Entity t_entity)
        {
            // AGV cars are offered only while exactly one route entity exists.
            return t_entity.ModelTableID == "15" || t_entity.ModelTableID == "2" || t_entity.ModelTableID == "64";
        }

        private bool IsTheAreaBox(Entity t_entity)
        {
            return t_entity.ModelTableID == "48";
        }
        /// <summary>
        /// AGV能不能链接某个设备
        /// </summary>
        private bool CanLinkTheAgvCar(Entity t_entity)
        {
            // Decides which entities Event_FirstClick accepts as an AGV start point.
            return this.IsThePickGoodsPosOfAgv(t_entity) || this.IsTheGroundStacking(t_entity);
        }
        /// <summary>
        /// 是否是AGV的停靠设备
        /// </summary>
        /// <param name="t_entity"></param>
        /// <returns></returns>
        private bool IsTheStopsOfAgv(Entity t_entity)
        {
            // IDs "8", "11" and "12" also appear in IsThePickGoodsPosOfAgv. "18" appears only
            // here, and "20" appears only there.
            return t_entity.ModelTableID == "8" ||
                t_entity.ModelTableID == "12" ||
                t_entity.ModelTableID == "11" ||
                t_entity.ModelTableID == "18";
        }
        /// <summary>
        /// 是否是小车拾取货物的位置
        /// </summary>
        private bool IsThePickGoodsPosOfAgv(Entity t_entity)
        {
            return t_entity.ModelTableID == "8" ||
                t_entity.ModelTableID == "12" ||
                t_entity.ModelTableID == "11" ||
                t_entity.ModelTableID == "20";
        }
        #endregion
    }
}
