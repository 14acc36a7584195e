/*
 * Holds an entity's ID, component bitmask, spawned model Transform, table ID and name, and two
 * reactive strings for its name and ID. Each entity creates its own private SignalSystem in the
 * constructor, and the three signal methods forward to it, so pointer-event callbacks are kept
 * separately for each entity.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ECS
{
	public class Entity
	{
		public uint             ID;                  //实体ID
		public int              Signature;           //组件掩码
		public Transform        ModelTrans;          //实例化后物体的Transform组件，隐式指向动画或模型物体
		public string           ModelTableID;        //对应EntityComponentsTable中的ID字段
		public string           ModelTableName;      //实体的名字（动画物体、模型物体）
		public StringReactiveProperty modelName = new StringReactiveProperty();      
		public StringReactiveProperty modelID = new StringReactiveProperty();        //数字化的模型名字

		
		private SignalSystem signalSystem;      //信号系统
		
		public Entity()
		{
			signalSystem = new SignalSystem();
		}
		
		//信号系统
		public bool RegisterSignalAction(EventTriggerType t_eventType, Action t_callBack)
		{
			return signalSystem.RegisterSignalAction(t_eventType, t_callBack);
		}
		
		/// <summary>
		/// Returns false when no callback is registered for the event type, so callers can tell
		/// whether anything ran.
		/// </summary>
		public bool InvokeTheSignalAction(EventTriggerType t_eventType)
		{
			return signalSystem.SendSignal(t_eventType);
		}

		public void RemoveTheSignalAction(EventTriggerType t_eventType, Action t_callBack)
		{
			signalSystem.RemoveTheSignalCallBack(t_eventType, t_callBack);
		}
	}
}
