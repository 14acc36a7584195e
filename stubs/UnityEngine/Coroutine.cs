// Stand-in for UnityEngine.Coroutine: a running IEnumerator with its nested routines, resumed by the host's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal string m_MethodName;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        object m_Wait;
        int m_WaitFrame;
        float m_WaitUntil;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_Stack.Push(routine);
        }

        internal void Stop()
        {
            m_Done = true;
            EngineHost.s_Coroutines.Remove(this);
        }

        // Is this coroutine due in the given phase of the frame?
        internal bool Due(CoroutinePhase phase)
        {
            if (m_Done) return false;
            switch (m_Wait)
            {
                case WaitForFixedUpdate _: return phase == CoroutinePhase.Fixed;
                case WaitForEndOfFrame _: return phase == CoroutinePhase.EndOfFrame && Time.frameCount >= m_WaitFrame;
                case WaitForSeconds _: return phase == CoroutinePhase.Update && Time.frameCount > m_WaitFrame && Time.time >= m_WaitUntil;
                case Coroutine c: return phase == CoroutinePhase.Update && c.m_Done;
                case AsyncOperation op: return phase == CoroutinePhase.Update && op.isDone;
                default: return phase == CoroutinePhase.Update && Time.frameCount > m_WaitFrame;
            }
        }

        // Runs the routine up to its next yield (nested IEnumerators run at once, inside it).
        internal void Advance()
        {
            while (!m_Done)
            {
                var top = m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, m_Owner); Stop(); return; }
                if (!moved)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0) { Stop(); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { m_Stack.Push(nested); continue; }
                m_Wait = y;
                m_WaitFrame = Time.frameCount;
                if (y is WaitForSeconds w) m_WaitUntil = Time.time + w.m_Seconds;
                return;
            }
        }
    }

    internal enum CoroutinePhase { Fixed, Update, EndOfFrame }
}
