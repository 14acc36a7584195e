// Stand-in for the engine's script messages: Awake/OnEnable/OnDisable/OnDestroy sent on the state changes Unity sends them on.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> s_Methods = new ConcurrentDictionary<(Type, string, int), MethodInfo>();

        // the most derived method of that name and arity, of any access, below the engine's own base classes
        internal static MethodInfo FindMethod(Type type, string name, int args = 0) => s_Methods.GetOrAdd((type, name, args), k =>
        {
            for (var t = k.Item1; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == k.Item2 && m.GetParameters().Length == k.Item3 && !m.IsGenericMethodDefinition) return m;
            return null;
        });

        internal static Action Bind(object target, string name)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null || m.ReturnType != typeof(void)) return m == null ? null : () => m.Invoke(target, null);
            return (Action)m.CreateDelegate(typeof(Action), target);
        }

        // sends a message; an exception is logged and the caller goes on, as in Unity
        internal static void Send(Object target, string name)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null) return;
            try
            {
                var r = m.Invoke(target, null);
                if (r is IEnumerator e && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
        }

        internal static void Call(Action a, Object context)
        {
            try { a(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, context); }
            catch (Exception e) { Debug.LogException(e, context); }
        }

        // a new component: registered with the loop, Awake/OnEnable if its object is active
        internal static void Added(Component c)
        {
            if (c is MonoBehaviour mb) { Register(mb); Refresh(mb); }
        }

        internal static void Register(MonoBehaviour mb)
        {
            if (mb.m_Registered) return;
            mb.m_Registered = true;
            mb.m_Update = Bind(mb, "Update");
            mb.m_LateUpdate = Bind(mb, "LateUpdate");
            mb.m_FixedUpdate = Bind(mb, "FixedUpdate");
            EngineHost.s_Behaviours.Add(mb);
        }

        // brings Awake and the OnEnable/OnDisable state in line with the object's state
        internal static void Refresh(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || mb.gameObject == null) return;
            if (!mb.m_Awoken)
            {
                if (!mb.gameObject.activeInHierarchy) return;
                mb.m_Awoken = true;
                Send(mb, "Awake");
                if (mb.m_Destroyed) return;
            }
            bool want = mb.isActiveAndEnabled;
            if (want == mb.m_EnableSent) return;
            mb.m_EnableSent = want;
            Send(mb, want ? "OnEnable" : "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b is MonoBehaviour mb && mb.m_Registered) Refresh(mb);
        }

        // after SetActive or SetParent: messages for every script below whose active state changed
        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            if (go.activeInHierarchy == wasActive) return;
            foreach (var g in go.Walk(true))
                foreach (var c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb)
                    {
                        Refresh(mb);
                        if (!g.activeInHierarchy) mb.StopAllCoroutines();
                    }
        }

        internal static void Destroyed(MonoBehaviour mb)
        {
            if (mb.m_EnableSent) { mb.m_EnableSent = false; Send(mb, "OnDisable"); }
            if (mb.m_Awoken) Send(mb, "OnDestroy");
            mb.StopAllCoroutines();
            mb.CancelInvoke();
        }
    }
}
