/*
 * A MonoBehaviour placed on each spawned model that ties Unity pointer events on the model's
 * objects to its entity's signals. OnInitialized runs when the component is first added. It stores
 * the entity, turns colliders on, and binds enter, click and exit triggers through EventManager.
 * Imported models are bound on every MeshRenderer object, and table models on collider-bearing
 * objects. Later reuses only call ResetTheEntity, so the existing bindings stay and now fire the
 * new entity's signals. The three Event_ handlers pass the matching EventTriggerType to
 * Entity.InvokeTheSignalAction.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace ECS
{
    public class ModelEvent : MonoBehaviour
    {
        /// <summary>
        /// The pointer handlers dereference this field, so triggers rely on OnInitialized or
        /// ResetTheEntity having set it first.
        /// </summary>
        private Entity entity;
        
        public void OnInitialized(Entity t_entity, bool t_isCustomModel)
        {
            ResetTheEntity(t_entity);
            
            if (t_isCustomModel)
            {
                BindTheCustomModelEvent();
            }
            else
            {
                BindColliderEvent();
            }
        }

        public void ResetTheEntity(Entity t_entity)
        {
            entity = t_entity;
            
            // Colliders are switched back on every time an entity is attached.
            Call_SetTheColliderOfEntity(true);
        }

        /// <summary>
        /// 当物体激活时绑定相关的事件
        /// </summary>
        private void BindColliderEvent()
        {
            //为所有子物体重新添加ModelEvent事件
            Call_AddTheNewChildObj(gameObject);
        }

        private void BindTheCustomModelEvent()
        {
            // Imported models are bound per MeshRenderer object rather than by searching for
            // colliders. GetComponentsInChildren also returns the root object itself if it has a
            // renderer.
            var renders = gameObject.GetComponentsInChildren<MeshRenderer>();
            foreach (var render in renders)
            {
                Singleton<EventManager>.Instance.ResetTheEventTrigger(render.gameObject, EventTriggerType.PointerEnter,
                    Event_MouseEnter);
                Singleton<EventManager>.Instance.ResetTheEventTrigger(render.gameObject, EventTriggerType.PointerClick,
                    Event_ClickModel);
                Singleton<EventManager>.Instance.ResetTheEventTrigger(render.gameObject, EventTriggerType.PointerExit,
                    Event_MouseExit);
            }
        }

        /// <summary>
        /// Sets enabled on the root collider if there is one; otherwise it checks direct children
        /// only, one level deep. The loop returns at the first child collider already in the wanted
        /// state. For example, with children A (enabled) and B (disabled) and t_enable true, it
        /// stops at A and B is not visited.
        /// </summary>
        public void Call_SetTheColliderOfEntity(bool t_enable)
        {
            // Does nothing until an entity has been attached.
            if (entity == null)
            {
                return;
            }
            
            //注意格式化遍历
            Collider tCollider = gameObject.GetComponent<Collider>();
            if (tCollider != null)
            {
                if (tCollider.enabled == t_enable)
                {
                    return;
                }

                tCollider.enabled = t_enable;
            }
            else
            {
                for (int i = 0; i < gameObject.transform.childCount; i++)
                {
                    tCollider = gameObject.transform.GetChild(i).gameObject.GetComponent<Collider>();
                    if (tCollider != null)
                    {
                        if (tCollider.enabled == t_enable)
                        {
                            return;
                        }

                        tCollider.enabled = t_enable;
                    }
                }
            }
        }

        /// <summary>
        /// 为子物体添加模型事件
        /// </summary>
        public void Call_AddTheNewChildObj(GameObject t_childObj)
        {
            // If the given object has its own collider, only that object is bound. Otherwise its
            // direct children that have colliders are bound, and deeper descendants are not
            // searched.
            if (t_childObj.GetComponent<Collider>())
            {
                Singleton<EventManager>.Instance.ResetTheEventTrigger(t_childObj,
                    EventTriggerType.PointerEnter, Event_MouseEnter);
                Singleton<EventManager>.Instance.ResetTheEventTrigger(t_childObj,
                    EventTriggerType.PointerClick, Event_ClickModel);
                Singleton<EventManager>.Instance.ResetTheEventTrigger(t_childObj,
                    EventTriggerType.PointerExit, Event_MouseExit);
            }
            else
            {
                //子物体需要进行事件重新绑定
                for (int i = 0; i < t_childObj.transform.childCount; i++)
                {
                    GameObject child = t_childObj.transform.GetChild(i).gameObject;
                    if ((child.GetComponent<Collider>() == null))
                    {
                        continue;
                    }

                    Singleton<EventManager>.Instance.ResetTheEventTrigger(child,
                        EventTriggerType.PointerEnter, Event_MouseEnter);
                    Singleton<EventManager>.Instance.ResetTheEventTrigger(child,
                        EventTriggerType.PointerClick, Event_ClickModel);
                    Singleton<EventManager>.Instance.ResetTheEventTrigger(child,
                        EventTriggerType.PointerExit, Event_MouseExit);
                }
            }
        }

        /// <summary>
        /// 为子物体清除模型事件
        /// </summary>
        public void Call_ClearTheEventOfChildObj(GameObject t_childObj)
        {
            // Uses the same search as Call_AddTheNewChildObj, so the objects cleared are the ones
            // that method binds.
            if (t_childObj.GetComponent<Collider>())
            {
                Singleton<EventManager>.Instance.ClearEventTriggerOfTheObj(t_childObj);
            }
            else
            {
                for (int i = 0; i < t_childObj.transform.childCount; i++)
                {
                    GameObject child = t_childObj.transform.GetChild(i).gameObject;
                    if (child.GetComponent<Collider>() == null)
                    {
                        continue;
                    }

                    Singleton<EventManager>.Instance.ClearEventTriggerOfTheObj(child);
                }
            }
        }

        /// <summary>
        /// 模型的Obj子物体上添加相关的事件
        /// </summary>
        public void Call_AddColliderEventToObj(GameObject t_obj)
        {
            // The object takes the model's layer even when it has no collider and gets no
            // triggers.
            t_obj.layer = gameObject.layer;
            
            if (t_obj.GetComponent<Collider>() != null)
            {
                Singleton<EventManager>.Instance.ResetTheEventTrigger(t_obj,
                    EventTriggerType.PointerEnter, Event_MouseEnter);
                Singleton<EventManager>.Instance.ResetTheEventTrigger(t_obj,
                    EventTriggerType.PointerClick, Event_ClickModel);
                Singleton<EventManager>.Instance.ResetTheEventTrigger(t_obj,
                    EventTriggerType.PointerExit, Event_MouseExit);
            }
        }
        
        /// <summary>
        /// 模型的Obj子物体上移除相关的事件
        /// </summary>
        public void Call_RemoveColliderEventToObj(GameObject t_obj)
        {
            if (t_obj.GetComponent<Collider>() != null)
            {
                Singleton<EventManager>.Instance.ClearEventTriggerOfTheObj(t_obj);
            }
        }
        
        /// <summary>
        /// Only the event type is passed on, because SignalSystem callbacks take no arguments; the
        /// BaseEventData is not used.
        /// </summary>
        public virtual void Event_MouseEnter(BaseEventData eventData)
        {
            entity.InvokeTheSignalAction(EventTriggerType.PointerEnter);
        }
        
        protected virtual void Event_ClickModel(BaseEventData eventData)
        {
            entity.InvokeTheSignalAction(EventTriggerType.PointerClick);
        }

        public virtual void Event_MouseExit(BaseEventData eventData)
        {
            entity.InvokeTheSignalAction(EventTriggerType.PointerExit);
        }
    }
}
