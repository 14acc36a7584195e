/*
 * Central event hub for the editor, reached through the shared Singleton instance so all keys and
 * listeners are program-wide. Listeners are registered against EventEnum keys, and each key lazily
 * gets one UnityEvent<object> that TriggerEvent invokes with an optional payload. A second group
 * of methods wires Unity EventTrigger components on scene objects so that pointer events reach
 * supplied handlers; SortRaycaster finds those entries by event type and invokes them.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using static UnityEngine.EventSystems.EventTrigger;

public class EventManager : Singleton<EventManager>
{
    public enum EventEnum 
    {
        //与Unity UI发生点击，拖拽事件,物体动作
        MouseClick, MouseStartDrag ,MouseDraging ,MouseEndDrag , RightMouseClick,

        RequestSwitchCamera,
        TheCameraFinishesSwitching,//确定当前相机已经切换(不是该方法为Request)
        SwitchSelectedModel,//切换当前选中模型
        TheSelectedEntityNumIsChanged,//选中模型发生改变

        //进入状态事件，退出当前状态事件(和进入状态的逻辑相反)
        UI_EnterState,
        UI_ExitStatus,
        
        //切换分辨率
        ChangeResolvingPower,

        //打开属性
        OpenThePropertyUI, CloseThePropertyUI,

        UndoAction,
        SaveTheProject,

        PlayerIsOperation,

        CompleteLoadSceneProject,

        SaveTheProjectByFileName,
        CompleteSaveSceneProject,
        CompleteCreateSceneProject
    }

    /// <summary>
    /// One EventMode per key, created on the first Register for that key; a key never registered
    /// has no entry at all.
    /// </summary>
    private Dictionary<EventEnum, EventMode> m_eventDictionary = new Dictionary<EventEnum, EventMode>();

    /// <summary>
    /// A concrete subclass is needed because UnityEvent&lt;T&gt; is abstract; every listener
    /// receives the single object passed to TriggerEvent.
    /// </summary>
    public class EventMode : UnityEvent<object> { }

    /// <summary>
    /// 添加监听(不推荐用这种方式添加监听)
    /// </summary>
    /// <param name="eventKey"></param>
    /// <param name="listener"></param>
    public void Register(EventEnum eventKey, UnityAction<object> listener)
    {
        EventMode eventMode = null;
        if (m_eventDictionary.TryGetValue(eventKey, out eventMode))
        {
            eventMode.AddListener(listener);
        }
        else
        {
            eventMode = new EventMode();
            eventMode.AddListener(listener);
            m_eventDictionary.Add(eventKey, eventMode);
        }
    }

    /// <summary>
    /// 取消监听
    /// </summary>
    /// <param name="eventKey"></param>
    /// <param name="listener">监听事件方法</param>
    public void RemoveListener(EventEnum eventKey, UnityAction<object> listener)
    {
        EventMode eventMode = null;
        // An unknown key does nothing, so removing before any Register is allowed.
        if (m_eventDictionary.TryGetValue(eventKey, out eventMode))
        {
            eventMode.RemoveListener(listener);
        }
    }
    /// <summary>
    /// 移除所有监听事件
    /// </summary>

    public void RemoveAllListeners(EventEnum eventKey)
    {
        EventMode eventMode = null;
        if (m_eventDictionary.TryGetValue(eventKey, out eventMode))
        {
            eventMode.RemoveAllListeners();
        }
    }

    public void RemoveAllListeners()
    {
        // Drops the EventMode objects themselves, not only their listeners; an EventMode fetched
        // earlier through GetTheEventMode keeps its listeners but is no longer reached by
        // TriggerEvent.
        m_eventDictionary.Clear();
    }

    /// <summary>
    /// 触发监听事件
    /// </summary>
    /// <param name="eventKey"></param>
    /// <param name="trigger">触发的参数 没有可为null</param>
    public void TriggerEvent(EventEnum eventKey, object trigger = null)
    {
        EventMode eventMode;
        // Triggering a key that was never registered does nothing, so senders need not check for
        // listeners first.
        if (m_eventDictionary.TryGetValue(eventKey, out eventMode))
        {
            eventMode.Invoke(trigger);
        }
    }

    public EventMode GetTheEventMode(EventEnum eventKey)
    {
        EventMode t_EventMode;

        // Returns null for a key that was never registered, since TryGetValue leaves the out value
        // at its default.
        m_eventDictionary.TryGetValue(eventKey, out t_EventMode);

        return t_EventMode;
    }

    public void SetTheEventMode(EventEnum eventKey,EventMode t_EventMode)
    {
        // Only an existing key is replaced; for an unregistered key the given EventMode is
        // discarded, so Register must have run for that key first.
        if (m_eventDictionary.ContainsKey(eventKey))
        {
            m_eventDictionary[eventKey] = t_EventMode;
        }
    }

    /// <summary>
    /// 为指定物体绑定事件
    /// </summary>
    /// <param name="colliderObj"></param>
    /// <param name="eventType"></param>
    /// <param name="eventData"></param>
   public void AddEventTriggerForObj(GameObject colliderObj, EventTriggerType eventType, UnityAction<BaseEventData> eventData)
    {
        var eventTrigger = colliderObj.GetComponent<EventTrigger>();
        if (eventTrigger == null)
        {
            eventTrigger = colliderObj.AddComponent<EventTrigger>();
        }
        // Each call appends a new entry even when one for the same event type exists. Binding
        // twice therefore makes both callbacks fire, because SortRaycaster.InvokeEvent runs every
        // entry whose eventID matches.
        if (eventTrigger.triggers.Count == 0)
        {
            eventTrigger.triggers = new List<Entry>();
        }

        var tiggerEvent = new TriggerEvent();
        tiggerEvent.AddListener(eventData);//添加方法
        var entry = new Entry();
        entry.eventID = eventType; //设置触发类型
        entry.callback = tiggerEvent; // 添加回调
        eventTrigger.triggers.Add(entry);//添加处理事件回调
    }

   /// <summary>
   /// 为指定物体绑键与index有关的事件
   /// </summary>
   /// <param name="colliderObj"></param>
   /// <param name="eventType"></param>
   /// <param name="eventData"></param>
   /// <param name="index"></param>
   public void AddEventTriggerForObj(GameObject colliderObj, EventTriggerType eventType, UnityAction<int> eventData, int index)
    {
        var eventTrigger = colliderObj.GetComponent<EventTrigger>();
        if (eventTrigger == null)
        {
            eventTrigger = colliderObj.AddComponent<EventTrigger>();
        }
        if (eventTrigger.triggers.Count == 0)
        {
            eventTrigger.triggers = new List<Entry>();
        }

        var tiggerEvent = new TriggerEvent();
        // The BaseEventData argument is ignored and index is captured by the closure, so one
        // handler bound to many objects still learns which one fired.
        tiggerEvent.AddListener((BaseEventData baseEventData) =>
        {
            eventData(index);
        });//添加方法

        var entry = new Entry();
        entry.eventID = eventType; //设置触发类型
        entry.callback = tiggerEvent; // 添加回调
        eventTrigger.triggers.Add(entry);//添加处理事件回调
    }

    /// <summary>
    /// Unlike AddEventTriggerForObj, this keeps a single handler for the event type: the first
    /// entry of that type has its listeners replaced, and a new entry is added only when none
    /// exists.
    /// </summary>
    public void ResetTheEventTrigger(GameObject colliderObj, EventTriggerType eventType, UnityAction<BaseEventData> eventData)
    {
        var eventTrigger = colliderObj.GetComponent<EventTrigger>();
        if (eventTrigger == null)
        {
            eventTrigger = colliderObj.AddComponent<EventTrigger>();
        }

        if (eventTrigger.triggers == null)
        {
            eventTrigger.triggers = new List<Entry>();
        }

        bool t_isAdd = false;

        for (int i = 0; i < eventTrigger.triggers.Count;i++)
        {
            var entry = eventTrigger.triggers[i];

            if (entry.eventID == eventType)
            {
                // Clearing first makes the supplied handler the only listener on this entry; any
                // later entry with the same type is left untouched.
                entry.callback.RemoveAllListeners();
                entry.callback.AddListener(eventData);
                t_isAdd = true;
                break;
            }
        }

        if (t_isAdd == false)
        {
            var entry = new Entry();
            entry.eventID = eventType; //设置触发类型
            entry.callback.AddListener(eventData); // 添加回调
            eventTrigger.triggers.Add(entry);//添加处理事件回调
        }
    }

    /// <summary>
    /// 清除指定物体
    /// </summary>
    /// <param name="colliderObj"></param>
    public void ClearEventTriggerOfTheObj(GameObject colliderObj)
    {
        var eventTrigger = colliderObj.GetComponent<EventTrigger>();

        if (eventTrigger == null)
        {
            return;
        }

        if (eventTrigger.triggers.Count == 0)
        {
            return;
        }

        // Only the entry list is emptied; the EventTrigger component stays on the object and can
        // be refilled by the add methods.
        eventTrigger.triggers.Clear();
    }
}
