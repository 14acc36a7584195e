// Stand-in for UnityEngine.MonoBehaviour: script messages found by name as Unity does, coroutines and Invoke on the host's frame loop.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started, m_EnableSent, m_Registered;
        internal Action m_Update, m_LateUpdate, m_FixedUpdate;

        public MonoBehaviour() { }

        public bool useGUILayout { get; set; } = true;
        public bool runInEditMode { get; set; }
        public static void print(object message) => Debug.Log(message);

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            EngineHost.s_Coroutines.Add(c);
            c.Advance();
            return c;
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Lifecycle.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) { Debug.LogError($"Coroutine '{methodName}' couldn't be started!"); return null; }
            var c = StartCoroutine((IEnumerator)m.Invoke(this, value == null ? null : new[] { value }));
            if (c != null) c.m_MethodName = methodName;
            return c;
        }
        public Coroutine StartCoroutine_Auto(IEnumerator routine) => StartCoroutine(routine);
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in EngineHost.s_Coroutines.ToArray()) if (c.m_Owner == this && c.m_Routine == routine) c.Stop();
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.m_Owner == this) routine.Stop(); }
        public void StopCoroutine(string methodName)
        {
            foreach (var c in EngineHost.s_Coroutines.ToArray()) if (c.m_Owner == this && c.m_MethodName == methodName) c.Stop();
        }
        public void StopAllCoroutines()
        {
            foreach (var c in EngineHost.s_Coroutines.ToArray()) if (c.m_Owner == this) c.Stop();
        }

        // ---- Invoke ----
        public void Invoke(string methodName, float time) => EngineHost.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineHost.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => EngineHost.s_Invokes.RemoveAll(i => i.Owner == this);
        public void CancelInvoke(string methodName) => EngineHost.s_Invokes.RemoveAll(i => i.Owner == this && i.Method == methodName);
        public bool IsInvoking() => EngineHost.s_Invokes.Exists(i => i.Owner == this);
        public bool IsInvoking(string methodName) => EngineHost.s_Invokes.Exists(i => i.Owner == this && i.Method == methodName);
    }
}
