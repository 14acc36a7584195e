// Stand-in for UnityEngine.Events: UnityEvent keeps its runtime listeners and calls them in order on Invoke.
// A persistent call (what a prefab or scene wires in the inspector) names an object and its method (with the event's
// argument, an argument of its own, or none); it is serialized with the event, so Instantiate's copy calls the copied
// object, and runs before the runtime listeners.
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
            public bool fixedArgument;
            public object argument;
            public string signature;    // the parameter types, which tell overloads apart
        }

        static string Signature(MethodInfo method) => string.Join(",", method.GetParameters().Select(p => p.ParameterType.FullName));

        protected void AddDelegate(Delegate call) { if (call != null) listeners.Add(call); }

        // Removes every registration of the same target and method.
        protected void RemoveDelegate(Delegate call) => listeners.RemoveAll(d => d.Equals(call));

        // A copy, so a listener may add or remove listeners while the event runs.
        protected Delegate[] Listeners() => listeners.ToArray();

        public void RemoveAllListeners() => listeners.Clear();

        /// <summary>What the editor's UnityEventTools.AddPersistentListener does: wires a public method of a Unity object.</summary>
        protected void AddPersistent(Delegate call, bool fixedArgument = false, object argument = null) =>
            m_PersistentCalls.Add(new PersistentCall { target = (Object)call.Target, methodName = call.Method.Name, fixedArgument = fixedArgument, argument = argument, signature = Signature(call.Method) });

        /// <summary>What UnityEventTools.AddIntPersistentListener / AddObjectPersistentListener do: the method is called with the argument given here.</summary>
        public void AddPersistentListener<A>(UnityAction<A> call, A argument) => AddPersistent(call, true, argument);

        // the persistent calls, then the runtime listeners; a call whose target is gone is skipped, as Unity does
        protected void Call(Action<Delegate> runtime, params object[] args)
        {
            foreach (var call in m_PersistentCalls.ToArray())
            {
                if (!Object.IsAlive(call.target)) continue;
                var method = call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .First(m => m.Name == call.methodName && Signature(m) == call.signature);
                try { method.Invoke(call.target, call.fixedArgument ? new[] { call.argument } : args.Take(method.GetParameters().Length).ToArray()); }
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
