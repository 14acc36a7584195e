/*
 * Tracks entities that have a TransformComponent and manages which of them are selected in the
 * editor, keeping both sets as dictionaries keyed by entity ID. Every selection change moves the
 * model between the Outline and Model layers, raises the selected-count event and informs
 * StatesManager, so layers and listeners follow selectedEntities. When exactly one entity ends up
 * selected, DeformationSystem receives it and the property panel opens; other counts close the
 * panel. Mouse events drive selection and hover tinting, while panel callbacks move or rotate the
 * selection and record each edit in OperationHistoryMgr.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ECS
{
    public class InteractionsSystem : BaseSystem
    {
        /// <summary>
        /// Every entity this system tracks, mapped from its ID to its TransformComponent; AddEntity
        /// fills it, and the ID-based selection methods only accept IDs found here.
        /// </summary>
        public Dictionary<uint, TransformComponent> Entities;

        /// <summary>
        /// Currently selected subset of Entities with the same keys and values; each entry's model
        /// sits on outlineLayer while it is in here and goes back to modelLayer when it leaves. The
        /// initial capacity is 50 entries.
        /// </summary>
        public Dictionary<uint, TransformComponent> selectedEntities;
        /// <summary>
        /// Layer indices resolved by name in OnInitialized; LayerMask.NameToLayer returns -1 when a
        /// name is not defined in the project's layer settings.
        /// </summary>
        protected int modelLayer;
        protected int outlineLayer;
        /// <summary>
        /// Tint applied to every material of a hovered model; OnInitialized sets it to cyan.
        /// </summary>
        private Color highlightedColor;
        /// <summary>
        /// True while _areaRingObj is parented under a selected model, false while it sits under
        /// the pool object; every branch that moves the ring updates this flag with it.
        /// </summary>
        private bool isEnableRing;
        /// <summary>
        /// The single area ring instance, created once by GetTheAreaRingObj and moved between the
        /// pool object and the one selected model whose ModelTableID is "61".
        /// </summary>
        private Transform _areaRingObj;
        /// <summary>
        /// Editor panel used by ShowTheTransformC and UpdateTheTransformC; it stays null until
        /// RegisterTheEditorUI is called, so those methods need that registration first.
        /// </summary>
        private MainInterfaceUI.UI_ModeEditorRightWindowsControl rightUIControl;


        /// <summary>
        /// Creates both dictionaries, updates Signature through GlobalMath.ModifyBit at the
        /// Transform system ID with value 1, resolves the two layers and prepares the area ring.
        /// </summary>
        public override void OnInitialized()
        {
            // Entities is created before base.OnInitialized, so the dictionary already exists
            // while the base initialization runs.
            Entities = new System.Collections.Generic.Dictionary<uint, TransformComponent>();
            base.OnInitialized();
            selectedEntities = new Dictionary<uint, TransformComponent>(50);
            //组建专属的签名
            Signature = (GlobalMath.ModifyBit(Signature, (int)ConstStruct.SystemIDType.Transform, 1));
            modelLayer = LayerMask.NameToLayer("Model");
            outlineLayer = LayerMask.NameToLayer("Outline");
            highlightedColor = Color.cyan;
            isEnableRing = false;
            // Creates or reuses the ring at scale (5, 1, 5), then parents it under the pool object
            // so it starts detached from every model with isEnableRing false.
            GetTheAreaRingObj(new Vector3(5, 1, 5));
            _areaRingObj.SetParent(PoolsManager.Instance.poolObj);
        }
        public override bool IsContainsTheEntity(uint t_entityID)
        {
            return Entities.ContainsKey(t_entityID);

        }

        /// <summary>
        /// 把Entity添加到该系统
        /// </summary>
        public override void AddEntity(Entity t_entity)
        {
            // An entity without a TransformComponent is ignored; TryAdd leaves an already
            // registered ID untouched, so adding the same entity twice keeps the first component.
            TransformComponent transComp = Coordinator.Instance.GetComponent<TransformComponent>(t_entity);
            if (transComp==null)
            {
                return;
            }
            Entities.TryAdd(t_entity.ID, transComp);
        }
        /// <summary>
        /// Removal runs in three steps: the 面片 child goes back to the pool if the entity has one, a
        /// selected entity is deselected so its layer, events, panel and ring are updated, and only
        /// then is it dropped from Entities.
        /// </summary>
        public override void RemoveEntity(Entity t_entity)
        {           //如果实体含有方向平面的显示物体
            // The indexer requires the ID to be in Entities; an unknown ID throws
            // KeyNotFoundException before any other step runs.
            if (Entities[t_entity.ID].IsHadTheMoveDir == 1)
            {
                // Children are scanned from last to first, and only the first child found with the
                // name 面片 is pushed back to the pool.
                Transform ob = null;
                //查找是否存在该选中物体
                for (int i = t_entity.ModelTrans.childCount - 1; i >= 0; i--)
                {
                    ob = t_entity.ModelTrans.GetChild(i);
                    if (ob.name.Equals("面片"))
                    {
                        //将该射线对象 放入对象池返回
                        PoolsManager.Instance.PushObj(ob);
                        break;
                    }
                }
            }
            // Deselecting through RemoveEntityFromSelected restores the model layer and refreshes
            // the panel and ring before the entity disappears from Entities.
            if (selectedEntities.ContainsKey(t_entity.ID))
            {
                RemoveEntityFromSelected(t_entity);
                Entities.Remove(t_entity.ID);
                return;
            }
            if (Entities.ContainsKey(t_entity.ID))
            {
                Entities.Remove(t_entity.ID);
            }
        }
        /// <summary>
        /// Adds one component to the selection; null or already selected components return with no
        /// layer change and no events. OnEvent_MouseClick calls this for a Ctrl-click.
        /// </summary>
        public void AddEntityToSelected(TransformComponent t_TransComp)
        {
            if (t_TransComp == null)
            {
                return;
            }
            if (selectedEntities.ContainsKey(t_TransComp.Owner.ID)) return;
            // The layer changes before the dictionary insert, so the listeners fired below see
            // both the outline layer and the new count.
            PoolsManager.Instance.SetModelObjLayerMask(t_TransComp.Owner.ModelTrans.gameObject, outlineLayer);

            selectedEntities.Add(t_TransComp.Owner.ID, t_TransComp);
            //触发 选中实体个数改变 的事件 让UI界面进行刷新
            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.TheSelectedEntityNumIsChanged, selectedEntities.Count);
            //通知状态管理器 实体个数发生了改变
            StatesManager.Instance.Call_OnSelectdNumChanged(selectedEntities.Count);

            //只选中了一个模型
            if (selectedEntities.Count == 1)
            {
                // With exactly one selected entity, DeformationSystem receives it and the property
                // panel opens for its owner; this overload leaves the area ring where it is.
                Coordinator.Instance.GetSystem<DeformationSystem>().OnEvent_MouseClick(t_TransComp);
                //set the statte of the PropertyUI
                OpenThePropertyUI(t_TransComp.Owner);
            }
            else if(selectedEntities.Count == 2)
            {
                // Reaching exactly 2 is the step from a single to a multiple selection, so the
                // panel is closed here; higher counts do not call either panel method in this
                // overload.
                CloseThePropertyUI();
            }
        }
        /// <summary>
        /// ID-based add: the ID must be in Entities, otherwise the call returns before any layer
        /// change or event. Unlike the component overload, it also places or parks the area ring.
        /// </summary>
        public void AddEntityToSelected(uint t_entityID)
        {
            if (selectedEntities.ContainsKey(t_entityID)) return;
            TransformComponent transComp = null;
            // TryGetValue leaves transComp null for an unknown ID, which the check below catches.
            Entities.TryGetValue(t_entityID, out transComp);
            
            if (transComp == null)
            {
                return;
            }
            //更新图层
            PoolsManager.Instance.SetModelObjLayerMask(
                transComp.Owner.ModelTrans.gameObject, outlineLayer);

            selectedEntities.Add(t_entityID, transComp);
            //触发 选中实体个数改变 的事件 让UI界面进行刷新
            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.TheSelectedEntityNumIsChanged, selectedEntities.Count);
            //通知状态管理器 实体个数发生了改变
            StatesManager.Instance.Call_OnSelectdNumChanged(selectedEntities.Count);

            //只选中了一个模型
            if (selectedEntities.Count == 1)
            {
                Coordinator.Instance.GetSystem<DeformationSystem>().OnEvent_MouseClick(transComp);
                //set the statte of the PropertyUI
                OpenThePropertyUI(transComp.Owner);
                // Only a model whose ModelTableID equals "61" gets the ring: it is reparented
                // under that model, its world rotation is reset, and it is placed at local
                // position (0, -1.5, 0) under the model.
                if (transComp.Owner.ModelTableID == "61")
                {
                    isEnableRing = true;
                    _areaRingObj.SetParent(transComp.Owner.ModelTrans);
                    _areaRingObj.rotation = Quaternion.identity;
                    _areaRingObj.localPosition = new Vector3(0, -1.5f, 0);
                }
                else
                {
                    // Selecting any other single model sends a ring that is still attached
                    // elsewhere back to the pool object.
                    if (isEnableRing)
                    {
                        _areaRingObj.SetParent(PoolsManager.Instance.poolObj);
                        isEnableRing = false;
                    }
                }
            }
            else
            {
                //set the statte of the PropertyUI
                CloseThePropertyUI();
                //如果存在区域圆环物体
                if (isEnableRing)
                {
                    _areaRingObj.SetParent(PoolsManager.Instance.poolObj);
                    isEnableRing = false;
                }
            }
        }
        /// <summary>
        /// Batch add by Entity: each component is fetched from the Coordinator rather than from
        /// Entities, already selected entities are skipped, and the events fire once after the loop
        /// with the final count.
        /// </summary>
        public void AddEntityToSelected(Entity[] t_entitys)
        {
            foreach (var item in t_entitys)
            {

                if (selectedEntities.ContainsKey(item.ID)) continue;
                TransformComponent transComp = Coordinator.Instance.GetComponent<TransformComponent>(item);
                if (transComp == null)
                {
                    return;
                }
                //更新图层
                PoolsManager.Instance.SetModelObjLayerMask(
                    item.ModelTrans.gameObject, outlineLayer);

                selectedEntities.Add(item.ID, transComp);
            }
            //触发 选中实体个数改变 的事件 让UI界面进行刷新
            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.TheSelectedEntityNumIsChanged, selectedEntities.Count);
            //通知状态管理器 实体个数发生了改变
            StatesManager.Instance.Call_OnSelectdNumChanged(selectedEntities.Count);

            //只选中了一个模型
            if (selectedEntities.Count == 1)
            {
                // The loop reads the only value in the dictionary and stops; this overload opens
                // or closes the panel but does not move the area ring.
                foreach (var item in selectedEntities.Values)
                {
                    Coordinator.Instance.GetSystem<DeformationSystem>().OnEvent_MouseClick(item);
                    //set the statte of the PropertyUI
                    OpenThePropertyUI(item.Owner);
                    break;
                }
            }
            else
            {
                //set the statte of the PropertyUI
                CloseThePropertyUI();
            }
        }
        /// <summary>
        /// Batch add by ID: unknown or already selected IDs are skipped, the rest are outlined and
        /// added, then the events and the single-versus-many panel and ring update run once, even
        /// when nothing new was added.
        /// </summary>
        public void AddEntityToSelected(uint[] t_entitysID)
        {
            foreach (uint id in t_entitysID)
            {

                if (selectedEntities.ContainsKey(id)) continue;
                TransformComponent transComp = null;
                Entities.TryGetValue(id, out transComp);
                if (transComp == null)
                {
                    continue;
                }
                //更新图层
                PoolsManager.Instance.SetModelObjLayerMask(
                    transComp.Owner.ModelTrans.gameObject, outlineLayer);

                selectedEntities.Add(id, transComp);
            }
            //触发 选中实体个数改变 的事件 让UI界面进行刷新
            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.TheSelectedEntityNumIsChanged, selectedEntities.Count);
            //通知状态管理器 实体个数发生了改变
            StatesManager.Instance.Call_OnSelectdNumChanged(selectedEntities.Count);

            //只选中了一个模型
            if (selectedEntities.Count == 1)
            {
                foreach (var item in selectedEntities.Values)
                {
                    Coordinator.Instance.GetSystem<DeformationSystem>().OnEvent_MouseClick(item);
                    //set the statte of the PropertyUI
                    OpenThePropertyUI(item.Owner);
                    if (item.Owner.ModelTableID == "61")
                    {
                        isEnableRing = true;
                        _areaRingObj.SetParent(item.Owner.ModelTrans);
                        _areaRingObj.rotation = Quaternion.identity;
                        _areaRingObj.localPosition = new Vector3(0, -1.5f, 0);
                    }
                    else
                    {
                        if (isEnableRing)
                        {
                            isEnableRing = false;
                            _areaRingObj.SetParent(PoolsManager.Instance.poolObj);
                        }
                    }
                    break;
                }
            }
            else
            {
                //set the statte of the PropertyUI
                CloseThePropertyUI();
                if (isEnableRing)
                {
                    isEnableRing = false;
                    _areaRingObj.SetParent(PoolsManager.Instance.poolObj);
                }
            }
        }
        /// <summary>
        /// Selects every tracked entity that is not yet selected and records all of them as one
        /// AddSelectedEntity history entry.
        /// </summary>
        public void SelectAllEntity()
        {
            // Example: with 5 tracked and 2 selected, the array holds 3 ID strings; when the
            // counts are equal there is nothing to add, and the method returns with no history
            // entry or events.
            int tempInteger = Entities.Count - selectedEntities.Count;
            if (tempInteger == 0)
                return;
            string[] tempArray = new string[tempInteger];
            tempInteger = 0;
            foreach (var item in Entities.Values)
            {
                // A model already on the outline layer counts as selected and is skipped; this
                // relies on the selection methods keeping layers and selectedEntities in step.
                if (item.Owner.ModelTrans.gameObject.layer == outlineLayer)
                    continue;
                // The history entry takes the IDs as strings, so each ID is converted as it is
                // added.
                tempArray[tempInteger] = item.Owner.ID.ToString();
                tempInteger++;
                //更新图层
                PoolsManager.Instance.SetModelObjLayerMask(
                    item.Owner.ModelTrans.gameObject, outlineLayer);

                selectedEntities.Add(item.Owner.ID, item);
            }
            //保存操作数据
            OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.AddSelectedEntity,
                tempArray);
            // The transform gizmo state is refreshed before the count events fire.
            StatesManager.Instance.Call_UpdateTheTransformGizmosActive();
            //触发 选中实体个数改变 的事件 让UI界面进行刷新
            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.TheSelectedEntityNumIsChanged, selectedEntities.Count);
            //通知状态管理器 实体个数发生了改变
            StatesManager.Instance.Call_OnSelectdNumChanged(selectedEntities.Count);

            //只选中了一个模型
            if (selectedEntities.Count == 1)
            {
                foreach (var item in selectedEntities.Values)
                {
                    Coordinator.Instance.GetSystem<DeformationSystem>().OnEvent_MouseClick(item);
                    //set the statte of the PropertyUI
                    OpenThePropertyUI(item.Owner);
                    if (item.Owner.ModelTableID == "61")
                    {
                        isEnableRing = true;
                        _areaRingObj.SetParent(item.Owner.ModelTrans);
                        _areaRingObj.rotation = Quaternion.identity;
                        _areaRingObj.localPosition = new Vector3(0, -1.5f, 0);
                    }
                    else
                    {
                        //如果存在区域圆环物体
                        if (isEnableRing)
                        {
                            _areaRingObj.SetParent(PoolsManager.Instance.poolObj);
                            isEnableRing = false;
                        }
                    }
                    break;
                }
            }
            else
            {
                //set the statte of the PropertyUI
                CloseThePropertyUI();
                //如果存在区域圆环物体
                if (isEnableRing)
                {
                    isEnableRing = false;
                    _areaRingObj.SetParent(PoolsManager.Instance.poolObj);
                }
            }
        }

        /// <summary>
        /// Deselects one entity: restores its model layer, removes it, then fires the count events.
        /// The panel closes only when the selection becomes empty, while a single remaining entity
        /// gets the panel opened for it and the ring placed by its ModelTableID.
        /// </summary>
        public void RemoveEntityFromSelected(Entity t_entity)
        {
            if (selectedEntities.ContainsKey(t_entity.ID) == false) return;
            //更新图层
            PoolsManager.Instance.SetModelObjLayerMask(
                t_entity.ModelTrans.gameObject, modelLayer);

            // The layer reset above uses the passed entity's own ModelTrans; the ID check only
            // decides whether anything happens.
            selectedEntities.Remove(t_entity.ID);
            //触发 选中实体个数改变 的事件 让UI界面进行刷新
            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.TheSelectedEntityNumIsChanged, selectedEntities.Count);
            //通知状态管理器 实体个数发生了改变
            StatesManager.Instance.Call_OnSelectdNumChanged(selectedEntities.Count);

            //只选中了一个模型
            if (selectedEntities.Count == 1)
            {
                foreach (var item in selectedEntities.Values)
                {
                    Coordinator.Instance.GetSystem<DeformationSystem>().OnEvent_MouseClick(item);
                    //set the statte of the PropertyUI
                    OpenThePropertyUI(item.Owner);
                    if (item.Owner.ModelTableID == "61")
                    {
                        isEnableRing = true;
                        _areaRingObj.SetParent(item.Owner.ModelTrans);
                        _areaRingObj.rotation = Quaternion.identity;
                        _areaRingObj.localPosition = new Vector3(0, -1.5f, 0);
                    }
                    else
                    {
                        if (isEnableRing)
                        {
                            isEnableRing = false;
                            _areaRingObj.SetParent(PoolsManager.Instance.poolObj);
                        }
                    }
                    break;
                }
            }
            else
            {
                //set the statte of the PropertyUI
                if (selectedEntities.Count == 0)
                    CloseThePropertyUI();


                //如果存在区域圆环物体
                if (isEnableRing)
                {
                    _areaRingObj.SetParent(PoolsManager.Instance.poolObj);
                    isEnableRing = false;
                }
            }
        }
        /// <summary>
        /// ID variant of the single removal; the model is reached through the stored component
        /// because no Entity is passed in.
        /// </summary>
        public void RemoveEntityFromSelected(uint t_entityID)
        {
            if (selectedEntities.ContainsKey(t_entityID) == false) return;
            //更新图层
            PoolsManager.Instance.SetModelObjLayerMask(
                selectedEntities[t_entityID].Owner.ModelTrans.gameObject, modelLayer);

            selectedEntities.Remove(t_entityID);
            //触发 选中实体个数改变 的事件 让UI界面进行刷新
            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.TheSelectedEntityNumIsChanged, selectedEntities.Count);
            //通知状态管理器 实体个数发生了改变
            StatesManager.Instance.Call_OnSelectdNumChanged(selectedEntities.Count);

            //只选中了一个模型
            if (selectedEntities.Count == 1)
            {
                foreach (var item in selectedEntities.Values)
                {
                    Coordinator.Instance.GetSystem<DeformationSystem>().OnEvent_MouseClick(item);
                    //set the statte of the PropertyUI
                    OpenThePropertyUI(item.Owner);
                    if (item.Owner.ModelTableID == "61")
                    {
                        isEnableRing = true;
                        _areaRingObj.SetParent(item.Owner.ModelTrans);
                        _areaRingObj.rotation = Quaternion.identity;
                        _areaRingObj.localPosition = new Vector3(0, -1.5f, 0);
                    }
                    else
                    {
                        if (isEnableRing)
                        {
                            isEnableRing = false;
                            _areaRingObj.SetParent(PoolsManager.Instance.poolObj);
                        }
                    }
                    break;
                }
            }
            else
            {
                //set the statte of the PropertyUI
                if (selectedEntities.Count == 0)
                    CloseThePropertyUI();


                //如果存在区域圆环物体
                if (isEnableRing)
                {
                    _areaRingObj.SetParent(PoolsManager.Instance.poolObj);
                    isEnableRing = false;
                }
            }
        }
        /// <summary>
        /// Batch removal: every listed selected model is restored to modelLayer first, then the
        /// count events and the panel and ring update run once for the final count.
        /// </summary>
        public void RemoveEntityFromSelected(uint[] t_entitysID)
        {
            foreach (uint id in t_entitysID)
            {

                // IDs that are not selected are skipped, and the remaining IDs are still processed.
                if (selectedEntities.ContainsKey(id) == false) continue;
                //更新图层
                PoolsManager.Instance.SetModelObjLayerMask(
                    selectedEntities[id].Owner.ModelTrans.gameObject, modelLayer);

                selectedEntities.Remove(id);
            }
            //触发 选中实体个数改变 的事件 让UI界面进行刷新
            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.TheSelectedEntityNumIsChanged, selectedEntities.Count);
            //通知状态管理器 实体个数发生了改变
            StatesManager.Instance.Call_OnSelectdNumChanged(selectedEntities.Count);

            //只选中了一个模型
            if (selectedEntities.Count == 1)
            {
                foreach (var item in selectedEntities.Values)
                {
                    Coordinator.Instance.GetSystem<DeformationSystem>().OnEvent_MouseClick(item);
                    //set the statte of the PropertyUI
                    OpenThePropertyUI(item.Owner);
                    if (item.Owner.ModelTableID == "61")
                    {
                        isEnableRing = true;
                        _areaRingObj.SetParent(item.Owner.ModelTrans);
                        _areaRingObj.rotation = Quaternion.identity;
                        _areaRingObj.localPosition = new Vector3(0, -1.5f, 0);
                    }
                    else
                    {
                        if (isEnableRing)
                        {
                            isEnableRing = false;
                            _areaRingObj.SetParent(PoolsManager.Instance.poolObj);
                        }
                    }
                    break;
                }
            }
            else
            {
                //set the statte of the PropertyUI
                if (selectedEntities.Count == 0)
                    CloseThePropertyUI();


                //如果存在区域圆环物体
                if (isEnableRing)
                {
                    _areaRingObj.SetParent(PoolsManager.Instance.poolObj);
                    isEnableRing = false;
                }
            }
        }




        /// <summary>
        /// Clears the whole selection: restores every model layer, reports a count of 0 and closes
        /// the panel; an already empty selection returns early with no events.
        /// </summary>
        public void RemoveAllEntityFromSelected()
        {
            if (selectedEntities.Count == 0) return;
            foreach (var item in selectedEntities.Values)
            {
                //更新图层
                PoolsManager.Instance.SetModelObjLayerMask(
                    item.Owner.ModelTrans.gameObject, modelLayer);
            }
            selectedEntities.Clear();

            // The count is passed as the literal 0 because the dictionary was cleared just above.
            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.TheSelectedEntityNumIsChanged, 0);
            StatesManager.Instance.Call_OnSelectdNumChanged(0);
            CloseThePropertyUI();

            if (isEnableRing)
            {
                isEnableRing = false;
                _areaRingObj.SetParent(PoolsManager.Instance.poolObj);
            }

        }



        /// <summary>
        /// Replaces the selection with the given entities: old models go back to modelLayer, the
        /// dictionary is cleared, and only entities present in Entities are added. The input must
        /// not repeat an entity, since Dictionary.Add throws on a duplicate key. No history is
        /// written here; OnEvent_MouseClick records it before calling this.
        /// </summary>
        public void ReplaceAllEntityFromSelected(params Entity[] t_newEntitys)
        {
            foreach (var item in selectedEntities.Values)
            {
                PoolsManager.Instance.SetModelObjLayerMask(
                    item.Owner.ModelTrans.gameObject, modelLayer);
            }
            selectedEntities.Clear();

            //添加新的
            foreach (var item in t_newEntitys)
            {
                TransformComponent transComp = null;

                // Entities that this system does not track are skipped, so the new selection can
                // be smaller than the argument list.
                if (Entities.TryGetValue(item.ID, out transComp))
                {
                    PoolsManager.Instance.SetModelObjLayerMask(
                        item.ModelTrans.gameObject, outlineLayer);

                    selectedEntities.Add(item.ID, transComp);
                }
            }

            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.TheSelectedEntityNumIsChanged,
                selectedEntities.Count);
            StatesManager.Instance.Call_OnSelectdNumChanged(selectedEntities.Count);
            // An empty argument list reaches the else branch with a count of 0, which closes the
            // panel and parks the ring.
            if (selectedEntities.Count == 1)
            {
                foreach (var item in selectedEntities.Values)
                {
                    Coordinator.Instance.GetSystem<DeformationSystem>().OnEvent_MouseClick(item);
                    //set the statte of the PropertyUI
                    OpenThePropertyUI(item.Owner);
                    if (item.Owner.ModelTableID == "61")
                    {
                        isEnableRing = true;
                        _areaRingObj.SetParent(item.Owner.ModelTrans);
                        _areaRingObj.rotation = Quaternion.identity;
                        _areaRingObj.localPosition = new Vector3(0, -1.5f, 0);
                    }
                    else
                    {
                        if (isEnableRing)
                        {
                            isEnableRing = false;
                            _areaRingObj.SetParent(PoolsManager.Instance.poolObj);
                        }
                    }
                    break;
                }
            }
            else
            {
                //set the statte of the PropertyUI
                CloseThePropertyUI();
                //如果存在区域圆环物体
                if (isEnableRing)
                {
                    _areaRingObj.SetParent(PoolsManager.Instance.poolObj);
                    isEnableRing = false;
                }
            }
        }

        /// <summary>
        /// Same replacement keyed by ID; IDs not in Entities are dropped, so a list of only unknown
        /// IDs clears the selection, and the count events still fire.
        /// </summary>
        public void ReplaceAllEntityFromSelected(params uint[] t_newEntityIDs)
        {
            foreach (var item in selectedEntities.Values)
            {
                PoolsManager.Instance.SetModelObjLayerMask(
                    item.Owner.ModelTrans.gameObject, modelLayer);
            }
            selectedEntities.Clear();

            //添加新的
            foreach (var item in t_newEntityIDs)
            {
                TransformComponent transComp = null;

                // The model is reached through the stored component because only the ID is passed
                // in.
                if (Entities.TryGetValue(item, out transComp))
                {
                    PoolsManager.Instance.SetModelObjLayerMask(
                        transComp.Owner.ModelTrans.gameObject, outlineLayer);

                    selectedEntities.Add(item, transComp);
                }
            }

            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.TheSelectedEntityNumIsChanged,
                selectedEntities.Count);
            StatesManager.Instance.Call_OnSelectdNumChanged(selectedEntities.Count);
            if (selectedEntities.Count == 1)
            {
                foreach (var item in selectedEntities.Values)
                {
                    Coordinator.Instance.GetSystem<DeformationSystem>().OnEvent_MouseClick(item);
                    //set the statte of the PropertyUI
                    OpenThePropertyUI(item.Owner);
                    if (item.Owner.ModelTableID == "61")
                    {
                        isEnableRing = true;
                        _areaRingObj.SetParent(item.Owner.ModelTrans);
                        _areaRingObj.rotation = Quaternion.identity;
                        _areaRingObj.localPosition = new Vector3(0, -1.5f, 0);
                    }
                    else
                    {
                        if (isEnableRing)
                        {
                            isEnableRing = false;
                            _areaRingObj.SetParent(PoolsManager.Instance.poolObj);
                        }
                    }
                    break;
                }
            }
            else
            {
                //set the statte of the PropertyUI
                CloseThePropertyUI();
                //如果存在区域圆环物体
                if (isEnableRing)
                {
                    _areaRingObj.SetParent(PoolsManager.Instance.poolObj);
                    isEnableRing = false;
                }
            }
        }


        /// <summary>
        /// 注册编辑器UI相关组件（用于刷新和显示模型信息）
        /// </summary>
        public void RegisterTheEditorUI(MainInterfaceUI.UI_ModeEditorRightWindowsControl t_RightWindowsControl)
        {
            // Stored for the later CreateSelect and SetSelect calls; a second registration
            // replaces the first.
            rightUIControl = t_RightWindowsControl;
        }
        /// <summary>
        /// 刷新选中模型在编辑器UI的信息
        /// </summary>
        public void UpdateTheEntityInfoToUI()
        {
        }
        /// <summary>
        /// The panel opens and closes only through EventManager events, with the entity or null as
        /// the payload, so this system holds no reference to the panel itself.
        /// </summary>
        void OpenThePropertyUI(Entity t_entity)
        {
            //set the statte of the PropertyUI
            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.OpenThePropertyUI, t_entity);
        }
        void CloseThePropertyUI()
        {
            //set the statte of the PropertyUI
            Singleton<EventManager>.Instance.TriggerEvent(EventManager.EventEnum.CloseThePropertyUI, null);
        }
        /// <summary>
        /// Builds the position, rotation and size rows in the editor panel for one entity.
        /// Positions are rounded to two decimals: x = 1.23456 gives RoundToInt(123.456) = 123, then
        /// 1.23, shown as "1.23".
        /// </summary>
        void ShowTheTransformC(Entity t_entity)
        {
            int currentValue = Mathf.RoundToInt(t_entity.ModelTrans.position.x * 100);
            float atuallyvalue = currentValue * 0.01f;
            rightUIControl.CreateSelect(MainInterfaceUI._UIEditorItemType.textType, "窗口1", "属性", null, "坐标");
            rightUIControl.CreateSelect(MainInterfaceUI._UIEditorItemType.inputType, "窗口1", "属性", CallBack_PosX, "X坐标", atuallyvalue.ToString("f2"), "", TMPro.TMP_InputField.ContentType.DecimalNumber.ToString());

            // The row labelled Y shows the world z value and the row labelled Z shows y, here and
            // for the rotation rows below; each row is wired to the callback of the axis it shows.
            currentValue = Mathf.RoundToInt(t_entity.ModelTrans.position.z * 100);
            atuallyvalue = currentValue * 0.01f;
            rightUIControl.CreateSelect(MainInterfaceUI._UIEditorItemType.inputType, "窗口1", "属性",CallBack_PosZ, "Y坐标", atuallyvalue.ToString("f2"), "", TMPro.TMP_InputField.ContentType.DecimalNumber.ToString());

            currentValue = Mathf.RoundToInt(t_entity.ModelTrans.position.y * 100);
            atuallyvalue = currentValue * 0.01f;
            rightUIControl.CreateSelect(MainInterfaceUI._UIEditorItemType.inputType, "窗口1", "属性", CallBack_PosY, "Z坐标", atuallyvalue.ToString("f2"), "", TMPro.TMP_InputField.ContentType.DecimalNumber.ToString());

            // Euler angles arrive in the range 0 to 360 and are folded to a signed value: 350
            // becomes -10, while 180 stays 180 because only values above 180 are shifted.
            currentValue = Mathf.RoundToInt(t_entity.ModelTrans.eulerAngles.x);
            currentValue = currentValue > 180 ? currentValue - 360 : currentValue;

            rightUIControl.CreateSelect(MainInterfaceUI._UIEditorItemType.textType, "窗口1", "属性", null, "旋转");
            rightUIControl.CreateSelect(MainInterfaceUI._UIEditorItemType.inputType, "窗口1", "属性", CallBack_RotateX, "X轴", currentValue.ToString(), "°", TMPro.TMP_InputField.ContentType.IntegerNumber.ToString());

            currentValue = Mathf.RoundToInt(t_entity.ModelTrans.eulerAngles.z);
            currentValue = currentValue > 180 ? currentValue - 360 : currentValue;

            rightUIControl.CreateSelect(MainInterfaceUI._UIEditorItemType.inputType, "窗口1", "属性", CallBack_RotateZ, "Y轴", currentValue.ToString(), "°", TMPro.TMP_InputField.ContentType.IntegerNumber.ToString());

            currentValue = Mathf.RoundToInt(t_entity.ModelTrans.eulerAngles.y);
            currentValue = currentValue > 180 ? currentValue - 360 : currentValue;

            rightUIControl.CreateSelect(MainInterfaceUI._UIEditorItemType.inputType, "窗口1", "属性", CallBack_RotateY, "Z轴", currentValue.ToString(), "°", TMPro.TMP_InputField.ContentType.IntegerNumber.ToString());


            // Size components are integers shown with a cm unit; length reads z, width x and
            // height y. Size is read through .Value, so it must be set before this runs.
            TransformComponent transComp = Coordinator.Instance.GetComponent<TransformComponent>(t_entity);

            rightUIControl.CreateSelect(MainInterfaceUI._UIEditorItemType.textType, "窗口1", "属性", null, "尺寸");
            currentValue = transComp.Size.Value.z;
            rightUIControl.CreateSelect(MainInterfaceUI._UIEditorItemType.inputType, "窗口1", "属性",CallBack_SizeZ, "长度", currentValue.ToString(), "cm", TMPro.TMP_InputField.ContentType.IntegerNumber.ToString());

            currentValue = transComp.Size.Value.x;
            rightUIControl.CreateSelect(MainInterfaceUI._UIEditorItemType.inputType, "窗口1", "属性", CallBack_SizeX, "宽度", currentValue.ToString(), "cm", TMPro.TMP_InputField.ContentType.IntegerNumber.ToString());

            currentValue = transComp.Size.Value.y;
            rightUIControl.CreateSelect(MainInterfaceUI._UIEditorItemType.inputType, "窗口1", "属性",CallBack_SizeY, "高度", currentValue.ToString(), "cm", TMPro.TMP_InputField.ContentType.IntegerNumber.ToString());
        }
        /// <summary>
        /// Refreshes the same rows by label instead of creating them, using the same rounding,
        /// angle folding and axis mapping as ShowTheTransformC; the size rows are not refreshed
        /// here.
        /// </summary>
        void UpdateTheTransformC(Entity t_entity)
        {
            int currentValue = Mathf.RoundToInt(t_entity.ModelTrans.position.x * 100);
            float atuallyvalue = currentValue * 0.01f;
            rightUIControl.SetSelect("窗口1", "属性", "X坐标", atuallyvalue.ToString("f2"));

            currentValue = Mathf.RoundToInt(t_entity.ModelTrans.position.z * 100);
            atuallyvalue = currentValue * 0.01f;
            rightUIControl.SetSelect("窗口1", "属性", "Y坐标", atuallyvalue.ToString("f2"));

            currentValue = Mathf.RoundToInt(t_entity.ModelTrans.position.y * 100);
            atuallyvalue = currentValue * 0.01f;
            rightUIControl.SetSelect("窗口1", "属性", "Z坐标", atuallyvalue.ToString("f2"));

            currentValue = Mathf.RoundToInt(t_entity.ModelTrans.eulerAngles.x);
            currentValue = currentValue > 180 ? currentValue - 360 : currentValue;

            rightUIControl.SetSelect("窗口1", "属性", "X轴", currentValue.ToString());

            currentValue = Mathf.RoundToInt(t_entity.ModelTrans.eulerAngles.z);
            currentValue = currentValue > 180 ? currentValue - 360 : currentValue;

            rightUIControl.SetSelect("窗口1", "属性", "Y轴", currentValue.ToString());

            currentValue = Mathf.RoundToInt(t_entity.ModelTrans.eulerAngles.y);
            currentValue = currentValue > 180 ? currentValue - 360 : currentValue;

            rightUIControl.SetSelect("窗口1", "属性", "Z轴", currentValue.ToString());

        }


        /// <summary>
        /// 设置实体中方向平面的激活状态
        /// </summary>
        /// <param name="t_state"></param>
        public void SetTheActiveOfDirPlaneObj(bool t_state)
        {
            // Toggles the 面片 child of every tracked entity, not only the selected ones; entities
            // without such a child are left alone, and only the last matching child in sibling
            // order changes.
            int i = 0;

            foreach (var item in Entities.Values)
            {
                Transform ob = null;
                //查找是否存在该选中物体
                for (i = item.Owner.ModelTrans.childCount - 1; i >= 0; i--)
                {
                    ob = item.Owner.ModelTrans.GetChild(i);
                    if (ob.name.Equals("面片"))
                    {
                        ob.gameObject.SetActive(t_state);
                        break;
                    }
                }
            }


        }


        /// <summary>
        /// The typed X value replaces only x of the gizmo's current position; if parsing fails,
        /// TryParse writes 0, so x becomes 0. Only the first selected model in enumeration order is
        /// set to the new position, then the loop stops.
        /// </summary>
        private void CallBack_PosX(string t_value)
        {
            Vector3 targetPos = GameGizmos.Instance.TransformGizmos.transform.position;

            float.TryParse(t_value, out targetPos.x);

            foreach (var item in selectedEntities.Values)
            {
                item.Owner.ModelTrans.position = targetPos;



                break;
            }
            //record the operationHistroy
            OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.DragMove, null,
                GlobalMath.TransformVec3ToString(targetPos -
                                                 GameGizmos.Instance.TransformGizmos.transform.position));

            // The gizmo moves last because the history entry above is the offset from its old
            // position; moving it first would record a zero offset. Example: gizmo at (1, 0, 2)
            // and a typed 4 give an offset of (3, 0, 0).
            GameGizmos.Instance.TransformGizmos.transform.position = targetPos;
        }
        /// <summary>
        /// Y version of CallBack_PosX, bound to the panel row labelled Z.
        /// </summary>
        private void CallBack_PosY(string t_value)
        {
            Vector3 targetPos = GameGizmos.Instance.TransformGizmos.transform.position;

            float.TryParse(t_value, out targetPos.y);

            foreach (var item in selectedEntities.Values)
            {

                item.Owner.ModelTrans.position = targetPos;



                break;
            }
            //record the operationHistroy
            OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.DragMove, null,
                GlobalMath.TransformVec3ToString(targetPos -
                                                 GameGizmos.Instance.TransformGizmos.transform.position));

            GameGizmos.Instance.TransformGizmos.transform.position = targetPos;
        }
        /// <summary>
        /// Z version of CallBack_PosX, bound to the panel row labelled Y.
        /// </summary>
        private void CallBack_PosZ(string t_value)
        {
            Vector3 targetPos = GameGizmos.Instance.TransformGizmos.transform.position;

            float.TryParse(t_value, out targetPos.z);

            foreach (var item in selectedEntities.Values)
            {
                item.Owner.ModelTrans.position = targetPos;



                break;
            }
            //record the operationHistroy
            OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.DragMove, null,
                GlobalMath.TransformVec3ToString(targetPos -
                                                 GameGizmos.Instance.TransformGizmos.transform.position));

            GameGizmos.Instance.TransformGizmos.transform.position = targetPos;
        }

        /// <summary>
        /// Sets the first selected model's Euler x to the typed value and records the rotation as
        /// an axis plus an angle change. After the loop, targetValue holds old minus new: old 30
        /// and typed 45 give -15. The axis stored is the model's right vector, read after the
        /// rotation is applied.
        /// </summary>
        private void CallBack_RotateX(string t_value)
        {
            float targetValue = 0;

            float.TryParse(t_value, out targetValue);
            // With nothing selected, the loop does not run, so the record holds a zero axis and
            // the typed value itself.
            Vector3 emtpy = Vector3.zero;
            foreach (var item in selectedEntities.Values)
            {
                emtpy = item.Owner.ModelTrans.eulerAngles;
                emtpy.x = targetValue;
                //计算差值
                targetValue = item.Owner.ModelTrans.eulerAngles.x - targetValue;

                item.Owner.ModelTrans.eulerAngles = emtpy;
                emtpy = item.Owner.ModelTrans.right;
                break;
            }
            //record the operationHistroy
            string tempStr = GlobalMath.TransformVec3ToString(emtpy) + "," + targetValue.ToString();
            // The history string is the axis text from GlobalMath.TransformVec3ToString, a comma,
            // then the angle difference.
            OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.DragRotate,
                null, tempStr);
        }
        /// <summary>
        /// Y version of CallBack_RotateX: it records the model's up vector and is bound to the
        /// panel row labelled Z.
        /// </summary>
        private void CallBack_RotateY(string t_value)
        {

            float targetValue = 0;

            float.TryParse(t_value, out targetValue);
            Vector3 emtpy = Vector3.zero;
            foreach (var item in selectedEntities.Values)
            {
                emtpy = item.Owner.ModelTrans.eulerAngles;
                emtpy.y = targetValue;
                //计算差值
                targetValue = item.Owner.ModelTrans.eulerAngles.y - targetValue;

                item.Owner.ModelTrans.eulerAngles = emtpy;
                emtpy = item.Owner.ModelTrans.up;
                break;
            }

            //record the operationHistroy
            string tempStr = GlobalMath.TransformVec3ToString(emtpy) + "," + targetValue.ToString();
            OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.DragRotate,
                null, tempStr);
        }
        /// <summary>
        /// Z version of CallBack_RotateX: it records the model's forward vector and is bound to the
        /// panel row labelled Y.
        /// </summary>
        private void CallBack_RotateZ(string t_value)
        {

            float targetValue = 0;

            float.TryParse(t_value, out targetValue);
            Vector3 emtpy = Vector3.zero;
            foreach (var item in selectedEntities.Values)
            {
                emtpy = item.Owner.ModelTrans.eulerAngles;
                emtpy.z = targetValue;
                //计算差值
                targetValue = item.Owner.ModelTrans.eulerAngles.z - targetValue;

                item.Owner.ModelTrans.eulerAngles = emtpy;
                emtpy = item.Owner.ModelTrans.forward;
                break;
            }

            //record the operationHistroy
            string tempStr = GlobalMath.TransformVec3ToString(emtpy) + "," + targetValue.ToString();
            OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.DragRotate,
                null, tempStr);
        }
        private void CallBack_SizeX(string t_value)
        {

        }
        private void CallBack_SizeY(string t_value)
        {

        }
        private void CallBack_SizeZ(string t_value)
        {

        }
        /// <summary>
        /// 设置实体某个材质对应属性的参数
        /// </summary>
        /// <param name="targetMats"></param>
        public void SetColorOfModelmaterials(List<Material> targetMats, List<Color> targetColors)
        {
            // Pairs materials and colors by index, so targetColors needs at least as many entries
            // as targetMats; each color is written to the shader property _AlbedoColor.
            for (int i = 0; i < targetMats.Count; i++)
            {
                targetMats[i].SetColor("_AlbedoColor", targetColors[i]);
            }

        }
        /// <summary>
        /// Writes one color to the _AlbedoColor property of every material; OnEvent_MouseEnter uses
        /// this for the hover tint.
        /// </summary>
        public void SetColorOfModelmaterials(List<Material> targetMat, Color targetColor)
        {
            for (int i = 0; i < targetMat.Count; i++)
            {
                targetMat[i].SetColor("_AlbedoColor", targetColor);
            }

        }
        /// <summary>
        /// A click takes one of three paths: Ctrl held in Editor mode toggles the clicked entity, a
        /// click on the only selected entity does nothing, and any other click replaces the
        /// selection with the clicked entity. Each path that changes the selection saves its
        /// history entry before the change.
        /// </summary>
        public void OnEvent_MouseClick(TransformComponent t_TransComp)
        {
            //匹配ctrl
            if (Input.GetKey(KeyCode.LeftControl) && GlobalConfig.GetPlayMode == PlayMode.Editor)
            {

                //如果该组件代表的实体已经存在 那么该实体将会去除选中状态
                if (selectedEntities.ContainsKey(t_TransComp.Owner.ID))
                {
                    //重置layer成Model
                    PoolsManager.Instance.SetModelObjLayerMask(
                        t_TransComp.Owner.ModelTrans.gameObject, modelLayer);
                    //保存操作数据
                    OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.RemoveSelectedEntity,
                        null, t_TransComp.Owner.ID.ToString());
                    //通过状态管理器 把按钮变灰
                    RemoveEntityFromSelected(t_TransComp.Owner.ID);
                    return;
                }

                //保存操作数据
                string[] tempStr = new[] { t_TransComp.Owner.ID.ToString() };

                // The history entry carries the ID as a one-element array, and only then does
                // AddEntityToSelected outline the model and fire the events.
                OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.AddSelectedEntity,
                    tempStr);
                //将新实体加入选中组
                AddEntityToSelected(t_TransComp);
                return;
            }

            // A click on the sole selected entity returns before any history is saved, so repeated
            // clicks add no history entries.
            if (selectedEntities.Count == 1 && selectedEntities.ContainsKey(t_TransComp.Owner.ID))
            {
                return;
            }


            //保存操作数据
            OperationHistoryMgr.Instance.SaveOperationDataToBin(OperationHistoryMgr.E_OperationType.SelectedEntity, 
                null, t_TransComp.Owner.ID.ToString());
            // After the replacement, DeformationSystem and then AppearanceSystem are handed the
            // clicked component.
            ReplaceAllEntityFromSelected(t_TransComp.Owner);
            //ReplaceSF的作用是先去除所有选中状态，再设置该实体为选中状态


            Coordinator.Instance.GetSystem<DeformationSystem>().OnEvent_MouseClick(t_TransComp);

            Coordinator.Instance.GetSystem<AppearanceSystem>().OnEvent_MouseClick(t_TransComp);
        }
        /// <summary>
        /// 当关联物体被高亮
        /// </summary>
        /// <param name="t_Comp"></param>
        public void OnEvent_MouseEnter(TransformComponent t_Comp)
        {
            //ste the hightedColor
            SetColorOfModelmaterials(t_Comp.SelfMaterials, highlightedColor);
        }
        /// <summary>
        /// 当关联物体结束被高亮
        /// </summary>
        /// <param name="t_Comp"></param>
        public void OnEvent_MouseExit(TransformComponent t_Comp)
        {
            //set the originalColors
            SetColorOfModelmaterials(t_Comp.SelfMaterials, t_Comp.selfDefaultColors);
        }

        /// <summary>
        /// Loads the ring through PoolsManager on the first call and reuses that instance
        /// afterwards; every call sets its scale to t_areaSize and its world rotation to identity.
        /// </summary>
        Transform GetTheAreaRingObj(Vector3 t_areaSize)
        {
            if (_areaRingObj == null)
            {
                _areaRingObj = PoolsManager.Instance.GetObjFromResources("区域圆环", "Model/AreaRing", true, null);
            }
            // Scale is applied on every call, so a later call with a different size resizes the
            // same shared ring.
            _areaRingObj.localScale = t_areaSize;
            _areaRingObj.rotation = Quaternion.identity;

            return _areaRingObj;
        }
    }
}
