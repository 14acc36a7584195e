/*
 * Keeps one multicast Action per EventTriggerType. Registering combines a callback into that
 * type's delegate, sending invokes the combined delegate, and removing subtracts one callback.
 * Each Entity owns an instance, and ModelEvent's pointer handlers are what send the signals. The
 * bool results report whether anything was registered, sent or removed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ECS
{
    public class SignalSystem
    {
        #region 信号内容脚本

        //事件类型，信号动作
        private Dictionary<EventTriggerType, Action> _signalActions = new Dictionary<EventTriggerType, Action>(2);
        
        /// <summary>
        /// 注册某一个事件的回调
        /// </summary>
        public bool RegisterSignalAction(EventTriggerType t_eventType, Action t_callBack)
        {
            // A null callback is refused with a warning and a false result.
            if (t_callBack == null)
            {
                SepLog.Log(LogCategory.Warning, "信号注册警告");
                return false;
            }
            
            if (_signalActions.ContainsKey(t_eventType))
            {
                // Registering the same callback twice adds it twice, so one signal then calls it
                // twice.
                _signalActions[t_eventType] += t_callBack;
            }
            else
            {
                _signalActions.Add(t_eventType, t_callBack);
            }

            return true;
        }
        
        /// <summary>
        /// 发送信号
        /// </summary>
        public bool SendSignal(EventTriggerType t_eventType)
        {
            //判断字典是否存在，若不存在返回false
            if (_signalActions.ContainsKey(t_eventType) == false)
            {
                return false;
            }

            //判断字典内对应事件类型的信号委托的数量，若为空则返回false
            if (_signalActions[t_eventType] == null || _signalActions[t_eventType].GetInvocationList().Length == 0)
            {
                return false;
            }

            _signalActions[t_eventType]();
            return true;
        }
        
        /// <summary>
        /// 移除某一个事件的回调
        /// </summary>
        /// <param name="t_eventType">事件类型</param>
        /// <param name="t_callBack">回调</param>
        public bool RemoveTheSignalCallBack(EventTriggerType t_eventType, Action t_callBack)
        {
            if (_signalActions.ContainsKey(t_eventType) == false)
            {
                return false;
            };
            if (_signalActions[t_eventType] == null || _signalActions[t_eventType].GetInvocationList().Length == 0)
            {
                return false;
            };

            // Subtracting a callback that was never added leaves the delegate unchanged, yet the
            // method still returns true.
            _signalActions[t_eventType] -= t_callBack;
            return true;
        }        
        
        /// <summary>
        /// 取消当前委托对应事件类型下的所有回调
        /// </summary>
        public bool UnregisterSignalHandle(EventTriggerType t_eventType)
        {
            if (_signalActions.ContainsKey(t_eventType) == false)
            {
                return false;
            }
            else
            {
                _signalActions.Remove(t_eventType);
                return true;
            }
        }

        /// <summary>
        /// 清除所有事件委托
        /// </summary>
        public void ClearSignalActions()
        {
            _signalActions.Clear();
        }

        #endregion
    }
}
