// Stand-in for UnityEngine (Unity 4 engine API): MonoBehaviour, coroutines and yield instructions.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_started;
        internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            for (System.Type t = GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
                if (m != null) return StartCoroutine((IEnumerator)m.Invoke(this, null));
            }
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in m_coroutines)
                if (co.m_routine == routine) co.m_done = true;
            m_coroutines.RemoveAll(c => c.m_done);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in m_coroutines) co.m_done = true;
            m_coroutines.Clear();
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal bool m_done;
        internal object m_wait;          // 当前等待的对象
        internal float m_until;          // WaitForSeconds 的到期时间 (缩放时间)
        internal bool m_endOfFrame;
        internal int m_yieldFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_routine = routine;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_seconds;

        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_isDone;

        public bool isDone { get { return m_isDone; } }
        public float progress { get { return m_isDone ? 1f : 0f; } }
    }
}
