// Stand-in for UnityEngine.Events: UnityEvent keeps its runtime listeners and calls them in order on Invoke.
// A persistent call (what a prefab or scene wires in the inspector) names an object and its method (with the event's
// argument, an int set with it, or none); it is
// serialized with the event, so Instantiate's copy calls the copied object, and runs before the runtime listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        readonly List<Delegate> listeners = new List<Delegate>();
        List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        [Serializable]
        sealed class PersistentCall
        {
            public Object target;
            public string methodName;
            public int argCount;
            public bool hasArgument;
            public int argument;
        }

        protected void AddDelegate(Delegate call) { if (call != null) listeners.Add(call); }

        // Removes every registration of the same target and method.
        protected void RemoveDelegate(Delegate call) => listeners.RemoveAll(d => d.Equals(call));

        // A copy, so a listener may add or remove listeners while the event runs.
        protected Delegate[] Listeners() => listeners.ToArray();

        public void RemoveAllListeners() => listeners.Clear();

        /// <summary>What the editor's UnityEventTools.AddPersistentListener does: wires a public method of a Unity object.</summary>
        protected void AddPersistent(Delegate call) =>
            m_PersistentCalls.Add(new PersistentCall { target = (Object)call.Target, methodName = call.Method.Name, argCount = call.Method.GetParameters().Length });

        /// <summary>What UnityEventTools.AddIntPersistentListener does: wires a public method with the int set in the inspector.</summary>
        public void AddPersistentListener(UnityAction<int> call, int argument) =>
            m_PersistentCalls.Add(new PersistentCall { target = (Object)call.Target, methodName = call.Method.Name, argCount = 1, hasArgument = true, argument = argument });

        public int GetPersistentEventCount() => m_PersistentCalls.Count;
        public Object GetPersistentTarget(int index) => m_PersistentCalls[index].target;
        public string GetPersistentMethodName(int index) => m_PersistentCalls[index].methodName;

        // the persistent calls, then the runtime listeners; a call whose target is gone is skipped, as Unity does
        protected void Call(Action<Delegate> runtime, params object[] args)
        {
            foreach (var call in m_PersistentCalls.ToArray())
            {
                if (!Object.IsAlive(call.target)) continue;
                var method = call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .First(m => m.Name == call.methodName && m.GetParameters().Length == call.argCount);
                try { method.Invoke(call.target, call.hasArgument ? new object[] { call.argument } : args.Take(call.argCount).ToArray()); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
            foreach (var d in Listeners()) runtime(d);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddDelegate(call);
        public void RemoveListener(UnityAction call) => RemoveDelegate(call);
        public void AddPersistentListener(UnityAction call) => AddPersistent(call);
        public void Invoke() => Call(d => ((UnityAction)d)());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveDelegate(call);
        public void AddPersistentListener(UnityAction<T0> call) => AddPersistent(call);
        public void AddPersistentListener(UnityAction call) => AddPersistent(call);
        public void Invoke(T0 arg0) => Call(d => ((UnityAction<T0>)d)(arg0), arg0);
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveDelegate(call);
        public void AddPersistentListener(UnityAction<T0, T1> call) => AddPersistent(call);
        public void Invoke(T0 arg0, T1 arg1) => Call(d => ((UnityAction<T0, T1>)d)(arg0, arg1), arg0, arg1);
    }
}
